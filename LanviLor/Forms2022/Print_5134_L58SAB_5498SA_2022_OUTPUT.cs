using System;
using System.Collections.Generic;
using System.Linq;
using FireFormInterfaces;
using System.IO;
using FireFormInterfaces.Forms2022;
using System.Reflection;
namespace LanviLor.Forms2022
{
	/// <summary>
	/// Print layout for the 5498-SA form that puts three copies on each page. The Print attribute
	/// names the template, and RESOURCE_NAME is the manifest resource that holds it.
	/// </summary>
	[FormType("5498-SA")]
	[FormYear(2022)]
	[Print("5134_L58SAB-5498SA-2022-OUTPUT.pdf")]
	public class Print_5134_L58SAB_5498SA_2022_OUTPUT : IPrint
	{
		public const string RESOURCE_NAME = "65aaece8-60c5-45e0-a57a-e25e1c92a0b8";
		public const int FORMS_PER_PAGE = 3;
		/// <summary>
		/// Keeps only the items that implement I_5498_SA and drops the rest without error. A null
		/// entry throws here, because GetType is called on every item.
		/// </summary>
		public List<I_5498_SA> ExtractOperableItems(List<Object> objects)
		{
			Type type = typeof(I_5498_SA);
			return objects.Where(q => type.IsAssignableFrom(q.GetType())).Select(q => (I_5498_SA)q).ToList();
		}
		public System.IO.Stream PrintToPDF(List<Object> forms, PrintParameters parameters)
		{
			var printableForms = ExtractOperableItems(forms);
			if (printableForms.Count == 0)
			{
				throw new Exception("No printable forms found");
			}
			var fieldsDataList = new List<List<FieldData>>();
			foreach (var form in printableForms)
			{
				// Only the concrete _5498_SA class gets through this cast. Any other I_5498_SA
				// implementation becomes null and then fails on ToFieldData.
				fieldsDataList.Add((form as RalriTo.Forms2022._5498_SA).ToFieldData());
			}
			var groupedForms = FillFormsData(fieldsDataList, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Recipient);
			Assembly assembly = Assembly.GetExecutingAssembly();
			// GetManifestResourceStream returns null if the resource name does not match a
			// resource embedded in this assembly.
			var stream = assembly.GetManifestResourceStream(RESOURCE_NAME);
			var generator = new Generate(stream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.HighRes);
			foreach (var dataForAPage in groupedForms)
			{
				generator.ApplyDataToPage(dataForAPage);
			}
			// The PDF is saved to a temp file, copied into memory and then deleted. The returned
			// stream therefore does not hold the file open.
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
			var tempPdfs = generator.SaveToFiles();
			// The offsets move the output so it lines up with pre-printed paper.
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
			// Recipient kind: each recipient gets a page of their own, and every copy slot repeats that
			// recipient's data. Fields whose name contains "#" get the slot number added, so "X#"
			// becomes "X#1", "X#2" and "X#3".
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
					// A page is closed once the slot number reaches the limit. With three per
					// page, seven recipients give pages of 3, 3 and 1.
					if (slot >= numberOfFormsPerPage)
					{
						//add list to returnData
						returnData.Add(page);
						slot = 0;
						page = new List<FieldData>();
					}
					slot++;
				}
				//still something there, add to the end
				if (page.Count > 0)
				{
					returnData.Add(page);
				}
			}
			return returnData;
		}
	}
}
