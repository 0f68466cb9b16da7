/*
 * Fills a 1098-E template that holds one form per page, then returns the PDF as a stream or passes
 * the generated files to Render. Input objects are filtered to I_1098_E and each is converted to a
 * FieldData list. FillFormsData groups those lists into pages, which are applied in order to a
 * Generate created from the embedded resource. Because FORMS_PER_PAGE is 1, both grouping modes
 * give one page per recipient, with '#' names ending in 1.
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
    [Print("5187_L18EC-1098E-2022-FrVwng.pdf")]
    public class Print_5187_L18EC_1098E_2022_FrVwng : IPrint
    {
		public const string RESOURCE_NAME = "772c67ef-9fb9-4d12-9190-41b898f56aea";
		/// <summary>
		/// Passed to FillFormsData as the slot count; with 1, every '#' field name receives the
		/// suffix 1 and no two recipients share a page.
		/// </summary>
		public const int FORMS_PER_PAGE = 1;
		public List<I_1098_E> ExtractOperableItems(List<object> objects)
		{
			Type formType = typeof(I_1098_E);
			return objects.Where(q => formType.IsAssignableFrom(q.GetType())).Select(q => (I_1098_E)q).ToList();
		}
		public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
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
			// The draft flag and whether PrintType is OnDemand are fixed on the generator before
			// any page data is applied.
			Generate generator = new Generate(resource, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.OnDemand);

			foreach (var page in pages)
			{
				generator.ApplyDataToPage(page);

			}
			// The temporary file exists only for Save to write to; its bytes are copied into a
			// MemoryStream and the file is removed, so the caller gets a stream at position 0 that
			// needs no disk file.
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
			// Print stops at the generator's own files and gives them to Render with the
			// pre-printed offsets; unlike PrintToPDF, it returns nothing.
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
					// With one slot this loop runs once, so 3 recipients produce 3 pages, the same
					// result as the forms-first branch below.
					for (int slot = 1; slot <= numberOfFormsPerPage; slot++)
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
					// When the page's last slot is filled, the page is closed and slot is reset to 0
					// so the increment below starts the next page at slot 1.
					if (slot >= numberOfFormsPerPage)
					{
						slot = 0;
						ret.Add(page);
						page = new List<FieldData>();
						
					}
					slot++;

				}
				// With one slot every page closes inside the loop, so page is always empty here
				// and nothing further is added.
				if(page.Count > 0)
                {
					ret.Add(page);
                }
			}
			return ret;
		}
	}

}
