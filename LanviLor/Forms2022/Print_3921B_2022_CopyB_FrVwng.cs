/*
 * Turns the I_3921 items in a mixed object list into filled pages of the embedded 3921B CopyB
 * FrVwng PDF template. The result is either returned as an in-memory PDF stream or passed to
 * Render for printing. PrintToPDF and Print follow the same path: filter the input with
 * ExtractOperableItems, convert each item to a FieldData list, group those lists into pages with
 * FillFormsData, then apply each page to a Generate built over the template resource. Only the
 * output step differs between the two.
 */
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
	[Print("3921B_2022-CopyB-FrVwng.pdf")]
	[FormType("3921")]
	[FormYear(2022)]
	public class Print_3921B_2022_CopyB_FrVwng : IPrint
	{
		public const string RESOURCE_NAME = "Forms2022.INTERNAL.3921B_2022-CopyB-FrVwng.PrintForm.3921B_2022-CopyB-FrVwng.pdf";
        /// <summary>
        /// With one form per page, both FillFormsData modes give each recipient its own page, and
        /// every "#" field name ends in 1.
        /// </summary>
        public const int FORMS_PER_PAGE = 1;

        /// <summary>
        /// Keeps, in input order, the elements whose runtime type implements I_3921. A null element
        /// would throw at GetType.
        /// </summary>
        public List<I_3921> ExtractOperableItems(List<object> objects)
		{
			var type = typeof(I_3921);
			return objects.Where(q => type.IsAssignableFrom(q.GetType())).Select(q => (I_3921)q).ToList();
		}

        public System.IO.Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            var printableForms = ExtractOperableItems(forms);
            // Input with no matching items is rejected before the template resource is opened.
            if (printableForms.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            var data = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                data.Add((form as _3921).ToFieldData());
            }

            // The Combine form kind picks the FillFormsData mode that fills every slot on a page
            // from a single recipient.
            var filledData = FillFormsData(data, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Combine);

            var assembly = Assembly.GetExecutingAssembly();
            var baseStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            // The flags are draft mode and, when the print type is Overlay, overlay output.
            var generator = new Generate(baseStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Overlay);
            foreach (var pageData in filledData)
            {
                generator.ApplyDataToPage(pageData);
            }

            var tempFile = System.IO.Path.GetTempFileName();
            generator.Save(tempFile);
            // The whole file is read into memory before it is deleted, so the returned stream does
            // not depend on it. Position is set so the caller reads from the first byte.
            var stream = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(tempFile));
            stream.Position = 0;
            System.IO.File.Delete(tempFile);
            return stream;
        }

		public void Print(List<object> forms, PrintParameters parameters)
		{
			var printableForms = ExtractOperableItems(forms);
			if (printableForms.Count == 0)
			{
				throw new Exception("No printable forms found");
			}

			var data = new List<List<FieldData>>();
			foreach (var form in printableForms)
			{
				data.Add((form as _3921).ToFieldData());
			}

			var filledData = FillFormsData(data, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Combine);

			var assembly = Assembly.GetExecutingAssembly();
			var baseStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
			var generator = new Generate(baseStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Overlay);
			foreach (var pageData in filledData)
			{
				generator.ApplyDataToPage(pageData);
			}

			// Here the generator writes files instead, and Render receives them along with the
			// pre-printed position and size offsets.
			var tempFiles = generator.SaveToFiles();
			var render = new Render(tempFiles, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
			render.PrintPdf();
		}

		/// <summary>
		/// Builds one FieldData list per page. A field whose name contains "#" gets its slot number
		/// appended, so each copy on a page fills its own field. Other fields are added once per
		/// copy under their unchanged names.
		/// </summary>
		private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
		{
			List<List<FieldData>> result = new List<List<FieldData>>();
			if (sameRecipientPerPage)
			{
				foreach (var recipient in data)
				{
					List<FieldData> page = new List<FieldData>();
					// Here this loop runs once, so a field named "X#" becomes "X#1".
					for (var i = 1; i <= numberOfFormsPerPage; i++)
					{
						foreach (var field in recipient)
						{
							FieldData clone = field.Clone();
							if (clone.Name.Contains("#"))
							{
								clone.Name = clone.Name + i;
							}
							page.Add(clone);
						}
					}
					result.Add(page);
				}
			}
			else
			{
				// Packs recipients onto pages in order, with slot counting from 1 up to
				// numberOfFormsPerPage on the current page.
				int slot = 1;
				List<FieldData> page = new List<FieldData>();
				foreach (var recipient in data)
				{
					foreach (var field in recipient)
					{
						FieldData clone = field.Clone();
						if (clone.Name.Contains("#"))
						{
							clone.Name = clone.Name + slot;
						}
						page.Add(clone);
					}

					// A full page is closed. Slot becomes 0 so the increment below restarts it at
					// 1.
					if (slot >= numberOfFormsPerPage)
					{
						result.Add(page);
						slot = 0;
						page = new List<FieldData>();
					}

					slot++;
				}

				// Adds a partly filled last page. With one form per page, every page is closed
				// inside the loop, so nothing is left here.
				if (page.Count > 0)
				{
					result.Add(page);
				}
			}
			return result;
		}
	}
}
