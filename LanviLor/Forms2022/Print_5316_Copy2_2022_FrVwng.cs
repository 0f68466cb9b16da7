/*
 * Builds a filled W-2C PDF from an embedded template, returned as a stream by PrintToPDF or
 * printed through Render by Print. Both methods filter the inputs to IW_2C and convert each form
 * to FieldData. They paginate with FillFormsData and then feed every page to a single Generate
 * before the output step. FORMS_PER_PAGE and the FormKind parameter together decide how forms map
 * onto pages and how "#" field names are numbered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;

namespace LanviLor.Forms2022
{
	[FormType("W-2C")]
	[FormYear(2022)]
	[Print("5316_Copy2-2022-FrVwng.pdf")]
	public class Print_5316_Copy2_2022_FrVwng : IPrint
	{
		/// <summary>
		/// Name of the embedded template looked up with GetManifestResourceStream in both output
		/// methods.
		/// </summary>
		public const string RESOURCE_NAME = "60500134-2e38-4155-8b0f-42ba7db8e1ae";
		public const int FORMS_PER_PAGE = 1;

		public List<IW_2C> ExtractOperableItems(List<object> objects)
		{
			var interfaceType = typeof(IW_2C);
			return objects.Where(q => interfaceType.IsAssignableFrom(q.GetType())).Select(q => (IW_2C)q).ToList();
		}

		public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
		{
			var printableForms = ExtractOperableItems(forms);

			if (printableForms.Count == 0)
				throw new Exception("No printable forms found");



			var allData = new List<List<FieldData>>();

			foreach (var form in printableForms)
			{
				allData.Add((form as RalriTo.Forms2022.W_2C).ToFieldData());
			}

			// A FormKind of Fill selects the branch that repeats one recipient across every slot
			// of its own page; any other kind packs consecutive recipients into the slots instead.
			var allDataFormatted = FillFormsData(allData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Fill);

			Assembly assembly = Assembly.GetExecutingAssembly();
			Stream resource = assembly.GetManifestResourceStream(RESOURCE_NAME);

			// Generate receives the template stream, the draft flag, and whether PrintType is
			// Image; every page is then applied to this same instance before anything is saved.
			var generator = new Generate(resource, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Image);

			foreach (var page in allDataFormatted)
				generator.ApplyDataToPage(page);

			//Save in a temp location and return as a stream.
			var tempName = Path.GetTempFileName();

			generator.Save(tempName);
			// The whole file is read into memory so it can be deleted here, and the returned
			// stream starts at position 0.
			var resultStream = new MemoryStream(File.ReadAllBytes(tempName));
			resultStream.Position = 0;
			File.Delete(tempName);
			return resultStream;
		}

		public void Print(List<object> forms, PrintParameters parameters)
		{
			var printableForms = ExtractOperableItems(forms);

			if (printableForms.Count == 0)
				throw new Exception("No printable forms found");



			var allData = new List<List<FieldData>>();

			foreach (var form in printableForms)
			{
				allData.Add((form as RalriTo.Forms2022.W_2C).ToFieldData());
			}

			var allDataFormatted = FillFormsData(allData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Fill);

			Assembly assembly = Assembly.GetExecutingAssembly();
			Stream resource = assembly.GetManifestResourceStream(RESOURCE_NAME);

			var generator = new Generate(resource, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Image);

			foreach (var page in allDataFormatted)
				generator.ApplyDataToPage(page);

			//Save in a temp location and then save the file paths for the Render
			var files = generator.SaveToFiles();

			// Render takes the file paths from SaveToFiles together with both pre-printed offsets
			// from the parameters, and PrintPdf performs the printing.
			var render = new Render(files, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
			render.PrintPdf();

		}

		private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
		{
			var result = new List<List<FieldData>>();
			if (sameRecipientPerPage)
			{
				foreach (var recipient in data)
				{
					var recipientPage = new List<FieldData>();
					// Slot numbers run from 1 to numberOfFormsPerPage, so with 2 per page a
					// recipient's fields appear twice, once suffixed 1 and once suffixed 2.
					for (int i = 1; i <= numberOfFormsPerPage; i++)
					{
						foreach (var fd in recipient)
						{
							var clone = fd.Clone();
							if (clone.Name.Contains("#"))
								clone.Name += i;
							recipientPage.Add(clone);
						}
					}
					result.Add(recipientPage);
				}

				return result;
			}

			var slot = 1;
			var page = new List<FieldData>();
			foreach (var recipient in data)
			{
				foreach (var fd in recipient)
				{
					var clone = fd.Clone();
					if (clone.Name.Contains("#"))
						clone.Name += slot;
					page.Add(clone);
				}

				// The page is only closed once the last slot is used; until then the slot counter
				// advances and the next recipient continues the same page.
				if (slot < numberOfFormsPerPage)
				{
					slot++;
					continue;
				}

				result.Add(page);
				slot = 1;
				page = new List<FieldData>();
			}

			if (page.Count > 0)
				result.Add(page);

			return result;
		}
	}
}
