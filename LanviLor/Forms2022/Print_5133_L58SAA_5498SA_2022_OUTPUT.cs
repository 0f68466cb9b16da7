/*
 * Prints 5498-SA forms onto an embedded PDF template that has three form slots per page. Both
 * entry points keep only the I_5498_SA objects and turn each into a field list. FillFormsData then
 * packs those lists into pages, numbering the "#" fields by slot, and Generate fills the template
 * page by page. PrintToPDF returns the result as a memory stream, while Print saves files for
 * Render to print.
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
	[Print("5133_L58SAA-5498SA-2022-OUTPUT.pdf")]
	public class Print_5133_L58SAA_5498SA_2022_OUTPUT : IPrint
	{
		/// <summary>
		/// Manifest resource name of the template passed to Generate.
		/// </summary>
		public const string RESOURCE_NAME = "b7fe20aa-5476-4eac-9cb3-f752f1a95eb2";
		/// <summary>
		/// Three slots per page, so "#" field names get the suffixes 1 to 3.
		/// </summary>
		public const int FORMS_PER_PAGE = 3;
		public List<I_5498_SA> ExtractOperableItems(List<Object> objects)
		{
			Type type = typeof(I_5498_SA);
			// Non-matching objects are skipped silently.
			return objects.Where(q => type.IsAssignableFrom(q.GetType())).Select(q => (I_5498_SA)q).ToList();
		}
		public System.IO.Stream PrintToPDF(List<Object> forms, PrintParameters parameters)
		{
			var printableForms = ExtractOperableItems(forms);
			// Throws only when no object implements I_5498_SA.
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
			// The temporary file exists only until its bytes are copied into the returned stream.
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
			// Saved files are printed by Render using the pre-printed offsets from the parameters.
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
			// Recipient kind copies each person three times onto a page of their own.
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
				// Other kinds share pages between people: with 5 forms, forms 1 to 3 fill page one
				// in slots 1, 2 and 3, and forms 4 and 5 take slots 1 and 2 of page two.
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
					// Once the third slot is filled, the page is closed and a new one started.
					if (slot >= numberOfFormsPerPage)
					{
						//add list to returnData
						returnData.Add(page);
						// Set to 0 because the increment that follows restarts numbering at 1.
						slot = 0;
						page = new List<FieldData>();
					}
					slot++;
				}
				//still something there, add to the end
				if (page.Count > 0)
				{
					// Adds the partly filled final page, such as the two-form page in the 5-form
					// case.
					returnData.Add(page);
				}
			}
			return returnData;
		}
	}
}
