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
    /// <summary>
    /// Prints one 1098-E copy per page from the embedded template; FillFormsData is called with 1,
    /// matching FORMS_PER_PAGE.
    /// </summary>
    [FormType("1098-E")]
    [FormYear(2022)]
    [FireFormInterfaces.Print("5187_L18EC-1098E-2022-FrVwng.pdf")]
    public class Print_5187_L18EC_1098E_2022_FrVwng : IPrint
    {
		public const string RESOURCE_NAME = "772c67ef-9fb9-4d12-9190-41b898f56aea";
		public const int FORMS_PER_PAGE = 1;
		public List<I_1098_E> ExtractOperableItems(List<object> objects)
		{
			Type t = typeof(I_1098_E);
			var forms = objects.Where(q => t.IsAssignableFrom(q.GetType())).Select(q => (I_1098_E)q).ToList();
			return forms;
		}
		public Stream PrintToPDF(List<object> forms, FireFormInterfaces.PrintParameters parameters)
        {
			var printer = this;
			var fforms = printer.ExtractOperableItems(forms);

			if (fforms.Count == 0)
			{
				throw new Exception("No printable forms found");
			}
			List<List<FieldData>> data = new List<List<FieldData>>();

			foreach (var f in fforms)
			{
				_1098_E form = f as RalriTo.Forms2022._1098_E;
				data.Add(form.ToFieldData());

			}

			// With one copy per page both layouts give one page per recipient, and every "#" field
			// gets suffix 1.
			List<List<FieldData>> fillForms = printer.FillFormsData(data, 1, parameters.FormKind == PrintParameters.FormKindEnum.SameRecipientPerPage);
			Assembly assembly = Assembly.GetExecutingAssembly();
			Stream resource = assembly.GetManifestResourceStream(RESOURCE_NAME);
			Generate generator = new Generate(resource, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.OnDemand);

			foreach (var row in fillForms)
			{
				generator.ApplyDataToPage(row);

			}
			// Generate writes to a path, so the PDF goes through a temp file and is copied into
			// memory before the file is deleted.
			var tempFile = Path.GetTempFileName();

			generator.Save(tempFile);
			var ret = new MemoryStream(File.ReadAllBytes(tempFile));
			ret.Position = 0;
			File.Delete(tempFile);

			return ret;
		}
		public void Print(List<object> forms, FireFormInterfaces.PrintParameters parameters)
        {
			var printer = this;
			var fforms = printer.ExtractOperableItems(forms);

			if (fforms.Count == 0)
			{
				throw new Exception("No printable forms found");
			}
			List<List<FieldData>> data = new List<List<FieldData>>();

			foreach (var f in fforms)
			{
				_1098_E form = f as RalriTo.Forms2022._1098_E;
				data.Add(form.ToFieldData());

			}

			List<List<FieldData>> fillForms = printer.FillFormsData(data, 1, parameters.FormKind == PrintParameters.FormKindEnum.SameRecipientPerPage);
			Assembly assembly = Assembly.GetExecutingAssembly();
			Stream resource = assembly.GetManifestResourceStream(RESOURCE_NAME);
			Generate generator = new Generate(resource, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.OnDemand);

			foreach (var row in fillForms)
			{
				generator.ApplyDataToPage(row);

			}
			var files = generator.SaveToFiles();
			var render = new Render(files, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
			render.PrintPdf();

		}

		/// <summary>
		/// Returns one field list per page; a field whose name contains "#" gets the copy's 1-based
		/// slot number appended, e.g. "Name#" becomes "Name#2".
		/// </summary>
		private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
		{
			List<List<FieldData>> ret = new List<List<FieldData>>();
			if (sameRecipientPerPage)
			{
				//Receipient first
				foreach (var recipient in data)
				{
					var page = new List<FireFormInterfaces.FieldData>();
					for (int i = 1; i <= numberOfFormsPerPage; i++)
					{
						foreach (var d in recipient)
						{

							// Each copy gets a clone so the renamed fields never change the
							// recipient's shared field list.
							var field = d.Clone();
							if (field.Name.Contains("#"))
							{
								field.Name += i;
							}
							page.Add(field);

						}
					}
					ret.Add(page);
				}
			}
			else
			{
				//forms first
				int i = 1;
				var page = new List<FireFormInterfaces.FieldData>();
				foreach (var recipient in data)
				{
					
					foreach (var d in recipient)
					{

						var field = d.Clone();
						if (field.Name.Contains("#"))
						{
							field.Name += i;
						}
						page.Add(field);
					}
					// When the page's last slot is filled, the page is closed and i is reset to 0
					// so the increment below starts the next page at slot 1.
					if (i >= numberOfFormsPerPage)
					{
						i = 0;
						ret.Add(page);
						page = new List<FireFormInterfaces.FieldData>();
						
					}
					i++;

				}
				// A final partly filled page is still emitted; its unused slots get no fields.
				if(page.Count > 0)
                {
					ret.Add(page);
                }
			}
			return ret;
		}
	}

}
