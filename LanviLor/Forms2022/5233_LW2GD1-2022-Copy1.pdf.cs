/*
 * Fills a two-forms-per-page W-2G Copy 1 template and delivers it either as an in-memory PDF or to
 * a printer. Both public methods share one pipeline: ExtractOperableItems keeps the IW_2G inputs,
 * each becomes a field list, FillFormsData places the lists into two-slot pages, and each page is
 * applied in order to a Generate opened on the embedded template. PrintToPDF then returns the
 * saved bytes through a temporary file, and Print passes Generate's files to Render.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using RalriTo.Forms2022;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;

namespace LanviLor.Forms2022
{
    [Print("5233_LW2GD1-2022-Copy1.pdf")]
    [FormType("W-2G")]
    [FormYear(2022)]
    public class Print_5233_LW2GD1_2022_Copy1 : IPrint
    {
        /// <summary>
        /// Name under which the template PDF is embedded in this assembly.
        /// </summary>
        public const string RESOURCE_NAME = "d77d0d97-7075-4f4e-84b1-855375ee8607";
        /// <summary>
        /// Two slots per page, so "#" field names receive suffix 1 or 2 depending on the slot.
        /// </summary>
        public const int FORMS_PER_PAGE = 2;
        /// <summary>
        /// Keeps each input whose runtime type is assignable to IW_2G, in order; other objects are
        /// skipped without error.
        /// </summary>
        public List<IW_2G> ExtractOperableItems(List<object> objects)
        {
            var formType = typeof(IW_2G);
            return objects.Where(q => formType.IsAssignableFrom(q.GetType())).Select(q => (IW_2G)q).ToList();
        }

         public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
        var printableForms = ExtractOperableItems(forms);
            // Throws before opening the template if no input is a W-2G.
            if (printableForms.Count == 0)
                throw new Exception("No printable forms found");


            var formsData = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                formsData.Add((form as W_2G).ToFieldData());
            }


  // Copy B keeps each recipient on its own page, filling both slots with it; otherwise recipients
  // fill the slots in turn, so five recipients make three pages with the last half empty.
  var pagesOfData = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.CopyB);

            var assembly = Assembly.GetExecutingAssembly();
            var pdfStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            var generator = new Generate(pdfStream, parameters.IsDraft,
                parameters.PrintType == PrintParameters.PrintTypeEnum.Printing);
            foreach (var page in pagesOfData)
            {
generator.ApplyDataToPage(page);
}

             // Save writes to a path, so a temporary file holds the PDF until its bytes are read
             // into memory and the file is deleted.
             var fileName = Path.GetTempFileName();
            
            generator.Save(fileName);
            var outputStream = new MemoryStream(File.ReadAllBytes(fileName));
            // Puts the position at zero so the caller reads the PDF from the beginning.
            outputStream.Position = 0;

            File.Delete(fileName);
            return outputStream;
        }

        public void Print(List<object> forms, PrintParameters parameters)
        {
            var printableForms = ExtractOperableItems(forms);
if (printableForms.Count == 0)
                throw new Exception("No printable forms found");

var formsData = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                formsData.Add((form as W_2G).ToFieldData());
            }
var pagesOfData = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.CopyB);


 var assembly = Assembly.GetExecutingAssembly();
            var pdfStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            var generator = new Generate(pdfStream, parameters.IsDraft,
                parameters.PrintType == PrintParameters.PrintTypeEnum.Printing);
foreach (var page in pagesOfData)
         {
generator.ApplyDataToPage(page);
}


// Printing passes Generate's saved files and the pre-printed position and size offsets to Render.
var files = generator.SaveToFiles();
var render = new Render(files, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
render.PrintPdf();

        }
     
        /// <summary>
        /// Produces one field list per page; a name containing "#" gets the slot number appended so
        /// the same template field can be filled separately in each slot.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            var res = new List<List<FieldData>>();
 if (sameRecipientPerPage)
            {
                foreach (var recipient in data)
                {
 var pageRecipient = new List<FieldData>();
                    // Copy B path: the recipient's fields go in twice, with suffixes 1 and 2,
                    // filling both slots with one recipient.
                    for (var i = 1; i <= numberOfFormsPerPage; i++)
                    {
foreach(var field in recipient)
 {
 var clone = field.Clone();
  if (clone.Name.Contains("#"))
                                clone.Name += i;
 pageRecipient.Add(clone);
}
}
res.Add(pageRecipient);
}
}
else
            {
                // slot is the 1-based position of the next recipient on the current page,
                // alternating between 1 and 2.
                var slot = 1;
                var pageData = new List<FieldData>();
                foreach (var recipient in data)
                {
                    foreach (var field in recipient)
                    {
                        var clone = field.Clone();
                        if (clone.Name.Contains("#"))
                            clone.Name += slot;
                        pageData.Add(clone);
                    }

                    // Once slot 2 has been filled the page is complete and is stored in res.
                    if (slot >= numberOfFormsPerPage)
                    {
                        res.Add(pageData);
                        // Resets to 0 because the slot++ below brings the next page back to slot 1.
                        slot = 0;
                        pageData = new List<FieldData>();
                    }

                    slot++;
                }

                // Adds a last page holding one recipient when the count is odd; with five
                // recipients the fifth ends up here in slot 1.
                if (pageData.Count > 0)
                    res.Add(pageData);
            }

            return res;

        }

    }
}
