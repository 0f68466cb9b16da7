/*
 * Prints 5498-SA forms onto an embedded PDF template that has one form slot per page. Both entry
 * points do the same first steps. They keep only the I_5498_SA objects, turn each into a field
 * list, group those lists into pages with FillFormsData, and apply every page to a Generate built
 * from the template resource. PrintToPDF then returns the filled document as an in-memory stream.
 * Print instead saves it to files and hands them to Render for printing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FireFormInterfaces;
using System.IO;
using FireFormInterfaces.Forms2022;
using System.Reflection;
namespace LanviLor.Forms2022
{
	[FormType("5498-SA")]
	[FormYear(2022)]
	[Print("5133_L58SAA-5498SA-2022-INPUT.pdf")]
	public class Print_5133_L58SAA_5498SA_2022_INPUT : IPrint
	{
		/// <summary>
		/// Manifest resource name of the template whose stream Generate fills.
		/// </summary>
		public const string RESOURCE_NAME = "8f38f2a1-35e8-4c52-9faf-5387d06038bd";
		/// <summary>
		/// Slot count passed to FillFormsData; with 1, each page holds one form and "#" fields end
		/// in "1".
		/// </summary>
		public const int FORMS_PER_PAGE = 1;
		public List<I_5498_SA> ExtractOperableItems(List<Object> objects)
		{
			Type type = typeof(I_5498_SA);
			// Objects that do not implement I_5498_SA are dropped without error, so mixed lists
			// are accepted.
			return objects.Where(q => type.IsAssignableFrom(q.GetType())).Select(q => (I_5498_SA)q).ToList();
		}
		public System.IO.Stream PrintToPDF(List<Object> forms, PrintParameters parameters)
		{
			var printableForms = ExtractOperableItems(forms);
			// Throws when nothing matched, so no empty document is ever produced.
			if (printableForms.Count == 0)
			{
				throw new Exception("No printable forms found");
			}
			var fieldsDataList = new List<List<FieldData>>();
			foreach (var form in printableForms)
			{
				fieldsDataList.Add((form as RalriTo.Forms2022._5498_SA).ToFieldData());
			}
			// Recipient kind selects the branch that repeats one person's data in every slot of a
			// page.
			var groupedForms = FillFormsData(fieldsDataList, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Recipient);
			Assembly assembly = Assembly.GetExecutingAssembly();
			var stream = assembly.GetManifestResourceStream(RESOURCE_NAME);
			var generator = new Generate(stream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.HighRes);
			foreach (var dataForAPage in groupedForms)
			{
				generator.ApplyDataToPage(dataForAPage);
			}
			// Generate saves to a path, so the PDF passes through a temporary file that is copied
			// into memory and deleted before returning.
			var tempPdf = Path.GetTempFileName();
			generator.Save(tempPdf);
			MemoryStream ms = new MemoryStream(File.ReadAllBytes(tempPdf));
			ms.Position = 0;
			File.Delete(tempPdf);
			return ms;
		}
		public void Print(List<Object> forms, PrintParameters parameters)
		{
			var printableForms = ExtractOperableItems(forms);
			if (printableForms.Count == 0)
			{
				throw new Exception("No printable forms found");
			}
			var fieldsDataList = new List<List<FieldData>>();
			foreach (var form in printableForms)
			{
				fieldsDataList.Add((form as RalriTo.Forms2022._5498_SA).ToFieldData());
			}
			var groupedForms = FillFormsData(fieldsDataList, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Recipient);
			Assembly assembly = Assembly.GetExecutingAssembly();
			var stream = assembly.GetManifestResourceStream(RESOURCE_NAME);
			var generator = new Generate(stream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.HighRes);
			foreach (var dataForAPage in groupedForms)
			{
				generator.ApplyDataToPage(dataForAPage);
			}
			// The saved files go to Render together with the pre-printed position and size
			// offsets.
			var tempPdfs = generator.SaveToFiles();
			var render = new Render(tempPdfs,parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
			render.PrintPdf();
		}
		/// <summary>
		/// cuts the raw data of one person filling items per page into list of items, each of which has a page
		/// </summary>
		/// <param name="data">Raw field data, one list per form</param>
		/// <param name="numberOfFormsPerPage">Items per page</param>
		/// <returns></returns>
		private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, Int32 numberOfFormsPerPage, Boolean sameRecipientPerPage)
		{
			// corrects fields according the number of forms on the page
			var returnData = new List<List<FieldData>>();
			// With FORMS_PER_PAGE 1 the inner loop runs once, so each person yields one page.
			if (sameRecipientPerPage)
			{
				foreach (var person in data)
				{
					var page = new List<FieldData>();
					for (Int32 i = 1; i <= numberOfFormsPerPage; i++)
					{
						foreach (var field in person)
						{
							var clone = field.Clone();
							if (clone.Name.Contains("#"))
							{
								clone.Name += i.ToString();
							}
							page.Add(clone);
						}
					}
					returnData.Add(page);
				}
			}
			else
			{
				// forms per page different
				int slot = 1;
				var page = new List<FieldData>();
				foreach (var person in data)
				{
					//form data
					foreach (var field in person)
					{
						var clone = field.Clone();
						if (clone.Name.Contains("#"))
						{
							clone.Name += slot.ToString();
						}
						page.Add(clone);
					}
					// With 1 slot this is true after every person, so each form closes its own
					// page.
					if (slot >= numberOfFormsPerPage)
					{
						//add list to returnData
						returnData.Add(page);
						// Set to 0 because the increment below brings it to 1 for the next page.
						slot = 0;
						page = new List<FieldData>();
					}
					slot++;
				}
				//still something there, add to the end
				if (page.Count > 0)
				{
					// Keeps a last page not filled to FORMS_PER_PAGE; with 1 slot the page is
					// already empty here.
					returnData.Add(page);
				}
			}
			return returnData;
		}
	}
}
