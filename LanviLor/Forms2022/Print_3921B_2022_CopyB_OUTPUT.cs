using System;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;
using RalriTo.Forms2022;

namespace LanviLor.Forms2022
{
	/// <summary>
	/// These attributes tie this printer to its template file name, form type and year.
	/// </summary>
	[Print("3921B_2022-CopyB-OUTPUT.pdf")]
	[FormType("3921")]
	[FormYear(2022)]
	public class Print_3921B_2022_CopyB_OUTPUT : IPrint
	{
		/// <summary>
		/// This must match the embedded PDF's folder path with dots as separators. Otherwise no
		/// template stream is found.
		/// </summary>
		public const string RESOURCE_NAME = "Forms2022.INTERNAL.3921B_2022-CopyB-OUTPUT.PrintForm.3921B_2022-CopyB-OUTPUT.pdf";
        /// <summary>
        /// The template holds three record slots per page, and fields containing "#" are suffixed 1
        /// to 3.
        /// </summary>
        public const int FORMS_PER_PAGE = 3;

        /// <summary>
        /// Keeps only the objects that implement I_3921, in their input order. Any other object is
        /// dropped without an error.
        /// </summary>
        public List<I_3921> ExtractOperableItems(List<object> objects)
		{
			var type = typeof(I_3921);
			var forms = objects.Where(q => type.IsAssignableFrom(q.GetType())).Select(q => (I_3921)q).ToList();

			return forms;
		}

        public System.IO.Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            var iforms = ExtractOperableItems(forms);
            // Throws when nothing is printable, so no empty PDF is produced.
            if (iforms.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            var data = new List<List<FieldData>>();
            foreach (var iform in iforms)
            {
                _3921 form = iform as _3921;
                data.Add(form.ToFieldData());
            }

            // Combine repeats each record in all three slots of its own page. Otherwise records
            // fill the slots in turn.
            var filledData = FillFormsData(data, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Combine);

            var assembly = Assembly.GetExecutingAssembly();
            var baseStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            var generate = new Generate(baseStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Overlay);
            foreach (var pageData in filledData)
            {
                generate.ApplyDataToPage(pageData);
            }

            // The generated document is saved to a path. Its bytes are read into memory, and the
            // file is deleted before returning.
            var tempFile = System.IO.Path.GetTempFileName();
            generate.Save(tempFile);
            var stream = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(tempFile));
            // Rewinds the stream so the caller reads it from the first byte.
            stream.Position = 0;
            System.IO.File.Delete(tempFile);
            return stream;
        }

		public void Print(List<object> forms, PrintParameters parameters)
		{
			var iforms = ExtractOperableItems(forms);
			if (iforms.Count == 0)
			{
				throw new Exception("No printable forms found");
			}

			var data = new List<List<FieldData>>();
			foreach (var iform in iforms)
			{
				_3921 form = iform as _3921;
				data.Add(form.ToFieldData());
			}

			var filledData = FillFormsData(data, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Combine);

			var assembly = Assembly.GetExecutingAssembly();
			var baseStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
			var generate = new Generate(baseStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Overlay);
			foreach (var pageData in filledData)
			{
				generate.ApplyDataToPage(pageData);
			}

			// Pages go to the printer, shifted by the pre-printed offsets, rather than being
			// returned.
			var tempFiles = generate.SaveToFiles();
			var render = new Render(tempFiles, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
			render.PrintPdf();
		}

		/// <summary>
		/// Returns one field list per page. Only names containing "#" get the slot number appended,
		/// so "a#" in slot 2 becomes "a#2".
		/// </summary>
		private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
		{
			List<List<FieldData>> result = new List<List<FieldData>>();
			if (sameRecipientPerPage)
			{
				foreach (var formData in data)
				{
					List<FieldData> newFormData = new List<FieldData>();
					// Slots are numbered from 1, matching the suffixes on the template.
					for (var i = 1; i <= numberOfFormsPerPage; i++)
					{
						foreach (var fieldData in formData)
						{
							FieldData newFieldData = fieldData.Clone();
							if (newFieldData.Name.Contains("#"))
							{
								newFieldData.Name = newFieldData.Name + i;
							}
							newFormData.Add(newFieldData);
						}
					}
					result.Add(newFormData);
				}
			}
			else
			{
				int recipientCounter = 1;
				List<FieldData> newFormData = new List<FieldData>();
				foreach (var formData in data)
				{
					foreach (var fieldData in formData)
					{
						FieldData newFieldData = fieldData.Clone();
						if (newFieldData.Name.Contains("#"))
						{
							newFieldData.Name = newFieldData.Name + recipientCounter;
						}
						newFormData.Add(newFieldData);
					}

					// With 7 records, the pages hold records 1–3, then 4–6, then 7.
					if (recipientCounter >= numberOfFormsPerPage)
					{
						result.Add(newFormData);
						// Set to 0 because the increment below makes it 1 for the next page.
						recipientCounter = 0;
						newFormData = new List<FieldData>();
					}

					recipientCounter++;
				}

				// Adds a partly filled last page. An empty list is never added here.
				if (newFormData.Count > 0)
				{
					result.Add(newFormData);
				}
			}
			return result;
		}
	}
}
