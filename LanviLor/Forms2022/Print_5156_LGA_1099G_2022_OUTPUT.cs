/*
 * Fills an embedded PDF template with 1099-G form data and either returns the result as a stream
 * or sends it to a printer. PrintToPDF and Print follow the same path. ExtractOperableItems
 * filters the input, and each form becomes a field list. FillFormsData groups those lists into
 * pages with slot-numbered field names, and a Generate instance applies every page to the
 * template. Only the last step differs: PrintToPDF reads back a saved temp file, while Print hands
 * saved files to Render.
 */
using RalriTo.Forms2022;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;

namespace LanviLor.Forms2022
{
	[FormType("1099-G")]
	[FormYear(2022)]
	[Print("5156_LGA-1099G-2022-OUTPUT.pdf")]
	public class Print_5156_LGA_1099G_2022_OUTPUT : IPrint
	{
		/// <summary>
		/// Exact manifest resource name of the PDF template that GetManifestResourceStream looks up
		/// in this assembly.
		/// </summary>
		public const string RESOURCE_NAME = "d68eefc1-70b2-4c5d-aaa0-645f826a98e7";
		/// <summary>
		/// Number of form copies per template page, and so the highest slot number appended to "#"
		/// field names.
		/// </summary>
		public const int FORMS_PER_PAGE = 3;

		

		/// <summary>
		/// Keeps, in input order, only the objects whose runtime type implements I_1099_G; all
		/// others are dropped without error.
		/// </summary>
		public List<I_1099_G> ExtractOperableItems(List<object> objects)
		{
			var interfaceType = typeof(I_1099_G);
			return objects.Where(q => interfaceType.IsAssignableFrom(q.GetType()))

				.Select(q => (I_1099_G)q )
				.ToList();
		}
		public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
		{	 
            var printableForms = ExtractOperableItems(forms);

			
			// Fails before any template work when nothing matched, so an empty job raises an
			// exception rather than producing a blank PDF.
			if (printableForms.Count < 1) { throw new Exception("No printable forms found"); }
            var packagedData = new List<List<FieldData>>();

			foreach(var entry in printableForms)
			{
				packagedData.Add((entry as _1099_G).ToFieldData());
				
			}
            
			// ByRecipient repeats each form in every slot of its own page; any other FormKind
			// packs successive forms into successive slots.
			var pages = FillFormsData(packagedData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.ByRecipient);
            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream pdfStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            var generator = new Generate(pdfStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.DIRECT_TO_PRINTER);

			
            foreach (var page in pages)
             {  generator.ApplyDataToPage(page); }

			// Save takes a path, so the PDF passes through a temp file that is read fully into
			// memory and then deleted.
			var tmp = Path.GetTempFileName();
			generator.Save(tmp);
            var memStream = new MemoryStream(File.ReadAllBytes(tmp));
            memStream.Position = 0;
            File.Delete(tmp);

			return memStream;
		}

		public void Print(List<object> forms, PrintParameters parameters)
		{
            var printableForms = ExtractOperableItems(forms);

			
			if (printableForms.Count < 1) { throw new Exception("No printable forms found"); }
            var packagedData = new List<List<FieldData>>();

			foreach(var entry in printableForms)
			{
				packagedData.Add((entry as _1099_G).ToFieldData());
				
			}
            
			var pages = FillFormsData(packagedData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.ByRecipient);
            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream pdfStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            
            var generator = new Generate(pdfStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.DIRECT_TO_PRINTER);

			
            foreach (var page in pages)
             {  generator.ApplyDataToPage(page); }

			// The output stays on disk as files for Render, which receives the pre-printed
			// position and size offsets before printing.
			var tempFiles = generator.SaveToFiles();
			var render = new Render(tempFiles,parameters.PrePrintedOffset,parameters.PrePrintedSizeOffset);
			render.PrintPdf();
		}
        
        /// <summary>
        /// Produces one field list per page; appending the slot number only to names containing "#"
        /// lets each copy on a page fill its own fields.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            var returnData = new List<List<FieldData>>();
            if (sameRecipientPerPage)
            {
                foreach (var recipient in data)
                {
                    var pageData= new List<FieldData>();
                    // With 3 per page, a field "Amt#" is added as "Amt#1", "Amt#2" and "Amt#3",
                    // while a name without "#" is added three times unchanged.
                    for (int i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        foreach (var field in recipient)
                        {
                            var newFieldData = field.Clone();
                            if (newFieldData.Name.Contains("#"))
                            {
                                newFieldData.Name += i;
                            }
                            pageData.Add(newFieldData);
                        }
                    }
                    returnData.Add(pageData);
                }
            }
            else
            {
                // Slots run from 1 to numberOfFormsPerPage; hitting the limit flushes the page and
                // sets slot to 0 so the increment restarts it at 1. For example, 7 forms at 3 per
                // page give pages of forms 1-3, 4-6 and 7.
                int slot = 1;
	            var page= new List<FieldData>();
                foreach (var form in data)
                {
                    foreach (var field in form)
                    {
                        var newFieldData = field.Clone();
                        if (newFieldData.Name.Contains("#"))
                        {
                            newFieldData.Name += slot;
                        }
	                    page.Add(newFieldData);
                    }
                    if (slot >= numberOfFormsPerPage)
                    {
                        returnData.Add(page);
                        slot = 0;
                        page= new List<FieldData>();
                    }
                    slot++;
               
                }
                // Adds the trailing partial page; after an exact fill, page is a fresh empty list,
                // so nothing is added twice.
                if (page.Count > 0) returnData.Add(page);
            }

            return returnData;
        }

    }
	
}
