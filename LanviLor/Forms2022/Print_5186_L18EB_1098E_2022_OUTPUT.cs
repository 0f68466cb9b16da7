/*
 * Produces filled 1098-E output from the template stored under RESOURCE_NAME, either as a returned
 * PDF stream or through Render. Both public methods check the input and build one FieldData list
 * per I_1098_E item. FillFormsData then groups those lists into pages of up to three slots, and
 * the pages are applied in order to a single Generate instance before saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FireFormCode;
using RalriTo.Forms2022;
using System.Reflection;
using System.IO;
using System.Drawing.Printing;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;

namespace LanviLor.Forms2022
{
    [FormType("1098-E")]
    [FormYear(2022)]
    [Print("5186_L18EB-1098E-2022-OUTPUT.pdf")]
    public class Print_5186_L18EB_1098E_2022_OUTPUT : IPrint
    {
		public const string RESOURCE_NAME = "57e993f7-154e-4ef9-9ee0-15a5272b5620";
		public const int FORMS_PER_PAGE = 3;
		public List<I_1098_E> ExtractOperableItems(List<object> objects)
		{
			Type formType = typeof(I_1098_E);
			return objects.Where(q => formType.IsAssignableFrom(q.GetType())).Select(q => (I_1098_E)q).ToList();
		}
		public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
			var printableForms = ExtractOperableItems(forms);

			// Covers both an empty input list and one with no 1098-E items; neither reaches the
			// template or the generator.
			if (printableForms.Count == 0)
			{
				throw new Exception("No printable forms found");
			}
			List<List<FieldData>> data = new List<List<FieldData>>();

			foreach (var form in printableForms)
			{
				data.Add((form as RalriTo.Forms2022._1098_E).ToFieldData());

			}

			// SameRecipientPerPage repeats each recipient in every slot of its own page; any other
			// FormKind packs consecutive recipients into the slots instead.
			List<List<FieldData>> pages = FillFormsData(data, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.SameRecipientPerPage);
			Assembly assembly = Assembly.GetExecutingAssembly();
			Stream resource = assembly.GetManifestResourceStream(RESOURCE_NAME);
			Generate generator = new Generate(resource, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.OnDemand);

			foreach (var page in pages)
			{
				generator.ApplyDataToPage(page);

			}
			var tempFile = Path.GetTempFileName();

			generator.Save(tempFile);
			var outputStream = new MemoryStream(File.ReadAllBytes(tempFile));
			outputStream.Position = 0;
			File.Delete(tempFile);

			return outputStream;
		}
		public void Print(List<object> forms, PrintParameters parameters)
        {
			var printableForms = ExtractOperableItems(forms);

			if (printableForms.Count == 0)
			{
				throw new Exception("No printable forms found");
			}
			List<List<FieldData>> data = new List<List<FieldData>>();

			foreach (var form in printableForms)
			{
				data.Add((form as RalriTo.Forms2022._1098_E).ToFieldData());

			}

			List<List<FieldData>> pages = FillFormsData(data, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.SameRecipientPerPage);
			Assembly assembly = Assembly.GetExecutingAssembly();
			Stream resource = assembly.GetManifestResourceStream(RESOURCE_NAME);
			Generate generator = new Generate(resource, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.OnDemand);

			foreach (var page in pages)
			{
				generator.ApplyDataToPage(page);

			}
			// Print differs from PrintToPDF only from here: the generator writes its own files,
			// and Render receives them with the pre-printed offsets from the parameters; nothing
			// is returned.
			var files = generator.SaveToFiles();
			var render = new Render(files, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
			render.PrintPdf();

		}

		private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
		{
			List<List<FieldData>> ret = new List<List<FieldData>>();
			if (sameRecipientPerPage)
			{
				//Receipient first
				foreach (var recipient in data)
				{
					var page = new List<FieldData>();
					// Each recipient fills all three slots of its own page, so 2 recipients give 2
					// pages, each holding three renamed copies of one recipient's fields.
					for (int slot = 1; slot <= numberOfFormsPerPage; slot++)
					{
						foreach (var field in recipient)
						{

							// The suffix is added to the object returned by Clone, never to field
							// itself, which is read again for each later slot.
							var clone = field.Clone();
							if (clone.Name.Contains("#"))
							{
								clone.Name += slot;
							}
							page.Add(clone);

						}
					}
					ret.Add(page);
				}
			}
			else
			{
				//forms first
				int slot = 1;
				var page = new List<FieldData>();
				foreach (var recipient in data)
				{
					
					foreach (var field in recipient)
					{

						var clone = field.Clone();
						if (clone.Name.Contains("#"))
						{
							clone.Name += slot;
						}
						page.Add(clone);
					}
					// After slot 3 the page is closed and slot is set to 0, so the increment below
					// makes the next recipient slot 1.
					if (slot >= numberOfFormsPerPage)
					{
						slot = 0;
						ret.Add(page);
						page = new List<FieldData>();
						
					}
					slot++;

				}
				// A last page with fewer than three recipients is added here; when the recipient
				// count is a multiple of three, the page is empty and skipped.
				if(page.Count > 0)
                {
					ret.Add(page);
                }
			}
			return ret;
		}
	}

}
