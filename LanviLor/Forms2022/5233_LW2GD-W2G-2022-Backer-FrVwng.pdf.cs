/*
 * Fills a single-slot W-2G backer template with the given forms and produces either a PDF stream
 * or printed output. Both public methods filter the input to IW_2G objects, turn each one into a
 * field list, page those lists with FillFormsData, and apply each page to a Generate opened on the
 * embedded template. PrintToPDF then saves through a temporary file into a memory stream, while
 * Print hands Generate's saved files to Render for the printer.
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
    [Print("5233_LW2GD-W2G-2022-Backer-FrVwng.pdf")]
    [FormType("W-2G")]
    [FormYear(2022)]
    public class Print_5233_LW2GD_W2G_2022_Backer_FrVwng : IPrint
    {
        /// <summary>
        /// Name of the embedded template resource read through the executing assembly.
        /// </summary>
        public const string RESOURCE_NAME = "c2201010-11b1-4aac-99f5-193771a7cd0e";
        /// <summary>
        /// At one slot per page, FillFormsData gives each recipient its own page whether or not
        /// Copy B is requested.
        /// </summary>
        public const int FORMS_PER_PAGE = 1;
        /// <summary>
        /// Filters by runtime type, so any class implementing IW_2G passes, in the original order;
        /// the result may be empty but is never null.
        /// </summary>
        public List<IW_2G> ExtractOperableItems(List<object> objects)
        {
            var formType = typeof(IW_2G);
            return objects.Where(q => formType.IsAssignableFrom(q.GetType())).Select(q => (IW_2G)q).ToList();
        }

         public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
        var printableForms = ExtractOperableItems(forms);
            // Throws before any template work is done if the list holds no W-2G objects.
            if (printableForms.Count == 0)
                throw new Exception("No printable forms found");


            var formsData = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                formsData.Add((form as W_2G).ToFieldData());
            }


  // The Copy B flag chooses FillFormsData's one-recipient-per-page mode; with a single slot both
  // modes make one page per form.
  var pagesOfData = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.CopyB);

            var assembly = Assembly.GetExecutingAssembly();
            // Opens the template embedded in this assembly; the last Generate argument is true
            // only when the print type is Printing.
            var pdfStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            var generator = new Generate(pdfStream, parameters.IsDraft,
                parameters.PrintType == PrintParameters.PrintTypeEnum.Printing);
            foreach (var page in pagesOfData)
            {
generator.ApplyDataToPage(page);
}

             // GetTempFileName creates an empty file with a unique name; Save writes the PDF
             // there, and its bytes are copied into memory before the file is deleted.
             var fileName = Path.GetTempFileName();
            
            generator.Save(fileName);
            var outputStream = new MemoryStream(File.ReadAllBytes(fileName));
            // Sets the stream back to the start so the caller reads the PDF from its first byte.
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


// Print returns nothing; the generated files and the offset settings go to Render, which sends
// them to the printer.
var files = generator.SaveToFiles();
var render = new Render(files, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
render.PrintPdf();

        }
     
        /// <summary>
        /// Builds the list of pages, each a flat list of cloned fields; names containing "#" get
        /// the slot number added to them.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            var res = new List<List<FieldData>>();
 if (sameRecipientPerPage)
            {
                foreach (var recipient in data)
                {
 var pageRecipient = new List<FieldData>();
                    // Copy B path: the recipient's fields are repeated once per slot, with
                    // suffixes 1 to numberOfFormsPerPage.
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
                // Shared-page path: slot is the position of the next recipient on the current
                // page, starting at 1.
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

                    // A page is full once the slot just used equals the limit; with a limit of 1
                    // this holds for every recipient.
                    if (slot >= numberOfFormsPerPage)
                    {
                        res.Add(pageData);
                        slot = 0;
                        pageData = new List<FieldData>();
                    }

                    slot++;
                }

                // Keeps a trailing partly filled page; with one slot per page this list is always
                // empty by this point.
                if (pageData.Count > 0)
                    res.Add(pageData);
            }

            return res;

        }

    }
}
