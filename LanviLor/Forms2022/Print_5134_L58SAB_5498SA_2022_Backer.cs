/*
 * Prints 5498-SA forms onto an embedded template. This class uses FORMS_PER_PAGE set to 0. Like
 * its sibling classes, it keeps the I_5498_SA objects, converts them to field lists, groups them
 * with FillFormsData, fills the template through Generate, and then either returns a memory stream
 * or prints saved files through Render.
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
	[Print("5134_L58SAB-5498SA-2022-Backer.pdf")]
	public class Print_5134_L58SAB_5498SA_2022_Backer : IPrint
	{
		/// <summary>
		/// Manifest resource name of the template that Generate fills.
		/// </summary>
		public const string RESOURCE_NAME = "931ff691-d8c5-4f27-865a-ad1a59c611fd";
		/// <summary>
		/// With 0 here, the Recipient branch of FillFormsData adds no fields, and the other branch
		/// still puts one form on each page.
		/// </summary>
		public const int FORMS_PER_PAGE = 0;
		public List<I_5498_SA> ExtractOperableItems(List<Object> objects)
		{
			Type type = typeof(I_5498_SA);
			// Objects of other types are dropped without error.
			return objects.Where(q => type.IsAssignableFrom(q.GetType())).Select(q => (I_5498_SA)q).ToList();
		}
		public System.IO.Stream PrintToPDF(List<Object> forms, PrintParameters parameters)
		{
			var printableForms = ExtractOperableItems(forms);
			// Throws when filtering leaves nothing to print.
			if (printableForms.Count == 0)
			{
				throw new Exception("No printable forms found");
			}
			var fieldsDataList = new List<List<FieldData>>();
			foreach (var form in printableForms)
			{
				fieldsDataList.Add((form as RalriTo.Forms2022._5498_SA).ToFieldData());
			}
			// Recipient kind selects the branch where the slot loop depends on FORMS_PER_PAGE.
			var groupedForms = FillFormsData(fieldsDataList, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Recipient);
			Assembly assembly = Assembly.GetExecutingAssembly();
			var stream = assembly.GetManifestResourceStream(RESOURCE_NAME);
			var generator = new Generate(stream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.HighRes);
			foreach (var dataForAPage in groupedForms)
			{
				generator.ApplyDataToPage(dataForAPage);
			}
			// The PDF is written to a temporary file, read into memory, and the file is deleted
			// before returning.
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
			// Render receives the saved files along with the pre-printed offsets.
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
			if (sameRecipientPerPage)
			{
				foreach (var person in data)
				{
					var page = new List<FieldData>();
					// With 0 slots this loop never runs, so each person adds an empty field list
					// as their page.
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
					// A slot of 1 is always at least 0, so each form closes its own page and its
					// "#" fields end in "1".
					if (slot >= numberOfFormsPerPage)
					{
						//add list to returnData
						returnData.Add(page);
						// Reset to 0 so the increment below makes the next form's slot 1.
						slot = 0;
						page = new List<FieldData>();
					}
					slot++;
				}
				//still something there, add to the end
				if (page.Count > 0)
				{
					// By this point the page was just closed, so it is empty unless the input had
					// no people.
					returnData.Add(page);
				}
			}
			return returnData;
		}
	}
}
