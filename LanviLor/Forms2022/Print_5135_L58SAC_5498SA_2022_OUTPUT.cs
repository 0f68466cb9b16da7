/*
 * Collects the 5498-SA objects from a mixed list, converts each to field data and packs the field
 * lists three to a page before filling an embedded PDF template through Generate. PrintToPDF and
 * Print share the same ordered steps (filter, convert, page, load template, apply each page) and
 * differ only in output. One copies a saved temporary PDF into memory; the other saves files for
 * Render to print. In Recipient mode one recipient's fields fill all three slots of its page,
 * otherwise consecutive recipients share a page.
 */
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace LanviLor.Forms2022
{
	[FormType("5498-SA")]
	[FormYear(2022)]
	[Print("5135_L58SAC-5498SA-2022-OUTPUT.pdf")]
	public class Print_5135_L58SAC_5498SA_2022_OUTPUT : IPrint
	{
		/// <summary>
		/// Both public methods open the template by this manifest resource name, and
		/// GetManifestResourceStream returns null if it is absent.
		/// </summary>
		public const string RESOURCE_NAME = "53f4d727-2e32-4a1a-b9a2-52187d393103";
		/// <summary>
		/// This is the slot count passed to FillFormsData; names containing "#" get suffix 1, 2 or
		/// 3 depending on the slot.
		/// </summary>
		public const int	FORMS_PER_PAGE = 3;

		public List<I_5498_SA> ExtractOperableItems(List<Object> objects)
		{
			var type = typeof(I_5498_SA);
            
			// Filters by whether the runtime type implements I_5498_SA and keeps input order; a
			// null entry throws at GetType.
			return objects
				.Where(q => type.IsAssignableFrom(q.GetType()))
				.Select(q => (I_5498_SA)q)
				.ToList();
		}
        
		public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
		{
			var printableForms = ExtractOperableItems(forms);
			// Input with no 5498-SA object fails here, before any template work.
			if (printableForms.Count == 0) throw new Exception("No printable forms found");
			var fields = new List<List<FieldData>>();
			foreach(var form in printableForms)
			{
				// Items must be the concrete RalriTo.Forms2022._5498_SA, since the as-cast turns
				// any other I_5498_SA into null and ToFieldData then throws.
				fields.Add((form as RalriTo.Forms2022._5498_SA).ToFieldData());
			}
			var allData = FillFormsData(fields, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Recipient);

			Assembly assembly = Assembly.GetExecutingAssembly();
			var resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);

			Generate generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.HighRes);
			foreach (var data in allData)
				generator.ApplyDataToPage(data);

			var tempPath = System.IO.Path.GetTempFileName();
			generator.Save(tempPath);

			// The stream holds its own copy of the bytes, which is why the temporary file can be
			// deleted right after.
			var outputStream = new MemoryStream(File.ReadAllBytes(tempPath));
			outputStream.Position = 0;
			File.Delete(tempPath);
			return outputStream;
		}

		public void Print(List<Object> forms, PrintParameters parameters)
		{
			var printableForms = ExtractOperableItems(forms);
			if (printableForms.Count == 0) throw new Exception("No printable forms found");
			var fields = new List<List<FieldData>>();
			foreach (var form in printableForms)
			{
				fields.Add((form as RalriTo.Forms2022._5498_SA).ToFieldData());
			}

			var allData = FillFormsData(fields, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Recipient);

			Assembly assembly = Assembly.GetExecutingAssembly();
			var resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);

			Generate generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.HighRes);
			foreach (var data in allData)
				generator.ApplyDataToPage(data);

			// Here the pages stay as saved files, which Render prints with the caller's
			// pre-printed position and size offsets.
			var outputPaths = generator.SaveToFiles();
			var render = new Render(outputPaths, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
			render.PrintPdf();
		}

		/// <summary>
		/// Fills the data for the forms.  Since there are multiple forms per page,
		/// we need to create a list of fields for each form, and then combine them into 
		/// a single list of fields for each page .. with different names to keep them separate.
		/// </summary>
		private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
		{
			List<List<FieldData>> output = new List<List<FieldData>>();
			if (sameRecipientPerPage)
			{
				foreach (var recipient in data)
				{
					var recipientPage = new List<FieldData>();
					// Adds three copies of the same recipient's fields to one page, suffixing "#"
					// names with 1, 2 and 3, so "Box#" appears as "Box#1", "Box#2" and "Box#3".
					for (int i = 1; i <= numberOfFormsPerPage; i++)
					{
						foreach (var field in recipient)
						{
							var clone = field.Clone();
							if (clone.Name.Contains("#"))
								clone.Name = clone.Name + i;
							recipientPage.Add(clone);
						}
					}
					output.Add(recipientPage);
				}
			}
			else
			{
				int slot = 1;
				var page = new List<FieldData>();
				foreach (var recipient in data)
				{
					foreach (var field in recipient)
					{
						var clone = field.Clone();
						if (clone.Name.Contains("#"))
							clone.Name = clone.Name + slot;
						page.Add(clone);
					}
					// The page is closed at the third slot, and the reset to 0 plus the increment
					// make the next recipient slot 1. For five recipients, recipients 1–3 fill
					// page one and 4–5 take slots 1–2 of page two.
					if (slot >= numberOfFormsPerPage)
					{
						output.Add(page);
						slot = 0;
						page = new List<FieldData>();
					}
					slot++;
				}
				// This adds the partly filled last page, such as the two-recipient page in the
				// five-recipient case.
				if (page.Count > 0)
					output.Add(page);
			}
			return output;
		}
	}
}
