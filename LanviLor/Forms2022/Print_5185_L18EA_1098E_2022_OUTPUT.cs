/*
 * Fills a 1098-E template with data taken from a list of mixed objects, then either returns the
 * result as an in-memory PDF or hands it on to Render. PrintToPDF and Print run the same pipeline:
 * they keep only I_1098_E items, turn each into a FieldData list, and group the lists into pages
 * with FillFormsData. Each page is then applied in order to a Generate built from the embedded
 * resource. FORMS_PER_PAGE sets how many form slots one page holds.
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
    [Print("5185_L18EA-1098E-2022-OUTPUT.pdf")]
    public class Print_5185_L18EA_1098E_2022_OUTPUT : IPrint
    {
		public const string RESOURCE_NAME = "bef2acfc-4b0a-4658-a5c8-c408cc9cbfb8";
		public const int FORMS_PER_PAGE = 3;
		/// <summary>
		/// Keeps, in input order, only objects whose runtime type implements I_1098_E; other
		/// objects are dropped without error, so callers may pass a mixed list.
		/// </summary>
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
			Generate generator = new Generate(resource, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.OnDemand);

			foreach (var page in pages)
			{
				generator.ApplyDataToPage(page);

			}
			// The generator saves to a path, so the PDF goes through a temporary file whose bytes
			// are copied into memory; the file is deleted before returning, and the caller gets a
			// stream at position 0.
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
			var files = generator.SaveToFiles();
			var render = new Render(files, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
			render.PrintPdf();

		}

		/// <summary>
		/// Returns one field list per page; a field whose name contains '#' gets its slot number
		/// appended, so the same field is aimed at slot 1, 2 or 3 of the template, while other
		/// names are kept as they are.
		/// </summary>
		private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
		{
			List<List<FieldData>> ret = new List<List<FieldData>>();
			if (sameRecipientPerPage)
			{
				//Receipient first
				foreach (var recipient in data)
				{
					var page = new List<FieldData>();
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
				// Example with 4 recipients and 3 per page: recipients 1 to 3 take slots 1, 2 and
				// 3 and close the first page; recipient 4 takes slot 1 of a second page, which
				// only the check after the loop adds.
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
					// A full page is emitted and slot reset to 0; the increment below restarts slots
					// at 1.
					if (slot >= numberOfFormsPerPage)
					{
						slot = 0;
						ret.Add(page);
						page = new List<FieldData>();
						
					}
					slot++;

				}
				if(page.Count > 0)
                {
					ret.Add(page);
                }
			}
			return ret;
		}
	}

}
