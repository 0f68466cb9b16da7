/*
 * Extracts the 5498-SA objects from a mixed list, builds each one's field data, arranges those
 * field lists into pages and fills an embedded PDF template through Generate. PrintToPDF and Print
 * run the same sequence (filter, convert, page, load template, apply pages) and differ only in the
 * output: a memory stream built from a saved temporary file, or saved files printed by Render. The
 * page size here is 0, so in Recipient mode the per-recipient copy loop never runs, and in the
 * other mode each recipient still lands alone on a page.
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
	[Print("5135_L58SAC-5498SA-2022-Backer.pdf")]
	public class Print_5135_L58SAC_5498SA_2022_Backer : IPrint
	{
		/// <summary>
		/// This is the name used to look up the embedded template; a missing resource makes
		/// GetManifestResourceStream return null.
		/// </summary>
		public const string RESOURCE_NAME = "b6f1acf2-a4ed-484f-a007-eaba2f118773";
		/// <summary>
		/// Passed to FillFormsData as the slot count: at 0 the Recipient branch adds an empty field
		/// list per recipient, and the other branch closes a page after each recipient.
		/// </summary>
		public const int	FORMS_PER_PAGE = 0;

		public List<I_5498_SA> ExtractOperableItems(List<Object> objects)
		{
			var type = typeof(I_5498_SA);
            
			// Only objects whose runtime type implements I_5498_SA pass, and their order is kept;
			// a null item throws on GetType.
			return objects
				.Where(q => type.IsAssignableFrom(q.GetType()))
				.Select(q => (I_5498_SA)q)
				.ToList();
		}
        
		public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
		{
			var printableForms = ExtractOperableItems(forms);
			// When nothing matches, this throws before any conversion or template work.
			if (printableForms.Count == 0) throw new Exception("No printable forms found");
			var fields = new List<List<FieldData>>();
			foreach(var form in printableForms)
			{
				// Items must be RalriTo.Forms2022._5498_SA; for another I_5498_SA type the as-cast
				// is null and ToFieldData throws.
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

			// Once the bytes are in memory, the temporary file is no longer needed and is deleted
			// before returning.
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

			// Instead of a stream, this path saves files and has Render print them using the
			// caller's pre-printed offsets.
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
					// With a size of 0 the condition i <= 0 is false at once, so recipientPage is
					// added with no fields.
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
					// Since slot starts at 1, the test slot >= 0 passes after every recipient.
					// Each page then holds one recipient whose "#" names end in 1, and the reset
					// plus the increment puts the next one at slot 1 again; two recipients give
					// two pages.
					if (slot >= numberOfFormsPerPage)
					{
						output.Add(page);
						slot = 0;
						page = new List<FieldData>();
					}
					slot++;
				}
				// After the loop, any page that still has fields is added so it is not dropped.
				if (page.Count > 0)
					output.Add(page);
			}
			return output;
		}
	}
}
