/*
 * Fills a W-2G template that holds one form per page and either returns the result as an in-memory
 * PDF or prints it. Both public entry points share the same preparation: select the IW_2G inputs,
 * convert each to field data, group the field lists into pages with FillFormsData, and apply the
 * pages one by one to a Generate built on the embedded template. Only the output step differs,
 * with a temporary file for the stream version and Render for the printer version.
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
    [Print("5233_LW2GD-W2G-2022-FrVwng.pdf")]
    [FormType("W-2G")]
    [FormYear(2022)]
    public class Print_5233_LW2GD_W2G_2022_FrVwng : IPrint
    {
        /// <summary>
        /// Resource name passed to GetManifestResourceStream to load this template.
        /// </summary>
        public const string RESOURCE_NAME = "a19449d9-6090-4515-854b-d457520cb8d4";
        /// <summary>
        /// Used as numberOfFormsPerPage; a value of 1 means every "#" field name ends in "1".
        /// </summary>
        public const int FORMS_PER_PAGE = 1;
        /// <summary>
        /// Returns the inputs whose runtime type can be assigned to IW_2G, cast to that interface,
        /// in their original order.
        /// </summary>
        public List<IW_2G> ExtractOperableItems(List<object> objects)
        {
            var formType = typeof(IW_2G);
            return objects.Where(q => formType.IsAssignableFrom(q.GetType())).Select(q => (IW_2G)q).ToList();
        }

         public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
        var printableForms = ExtractOperableItems(forms);
            // Rejects an input that holds no W-2G objects with a general Exception.
            if (printableForms.Count == 0)
                throw new Exception("No printable forms found");


            var formsData = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                formsData.Add((form as W_2G).ToFieldData());
            }


  // True only for Copy B, which keeps one recipient per page; with one slot both branches of
  // FillFormsData give the same pages.
  var pagesOfData = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.CopyB);

            var assembly = Assembly.GetExecutingAssembly();
            // The template stream and the draft flag go to Generate, which then takes each page's
            // fields in order.
            var pdfStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            var generator = new Generate(pdfStream, parameters.IsDraft,
                parameters.PrintType == PrintParameters.PrintTypeEnum.Printing);
            foreach (var page in pagesOfData)
            {
generator.ApplyDataToPage(page);
}

             // The PDF is written to a temporary file because Save takes a path; its bytes are
             // loaded into memory and the file is removed before returning.
             var fileName = Path.GetTempFileName();
            
            generator.Save(fileName);
            var outputStream = new MemoryStream(File.ReadAllBytes(fileName));
            // Rewinds to the start so the caller's first read begins at the PDF header.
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


// Instead of one PDF, Generate's saved files go to Render together with the pre-printed position
// and size offsets.
var files = generator.SaveToFiles();
var render = new Render(files, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
render.PrintPdf();

        }
     
        /// <summary>
        /// Turns per-recipient field lists into per-page lists; fields whose names contain "#" get
        /// the slot number appended so each slot fills its own template field.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            var res = new List<List<FieldData>>();
 if (sameRecipientPerPage)
            {
                foreach (var recipient in data)
                {
 var pageRecipient = new List<FieldData>();
                    // Repeats one recipient's fields for each slot on the page; for example, with
                    // one slot each "#" field is added once with suffix 1.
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
                // Tracks which slot the next recipient goes into; it starts at 1 because the
                // suffixes are 1-based.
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

                    // Closes the page once the last slot is used, then clears slot so the
                    // increment below starts the next page at 1.
                    if (slot >= numberOfFormsPerPage)
                    {
                        res.Add(pageData);
                        slot = 0;
                        pageData = new List<FieldData>();
                    }

                    slot++;
                }

                // Appends an unfinished last page; at one slot per page the loop has already
                // closed every page.
                if (pageData.Count > 0)
                    res.Add(pageData);
            }

            return res;

        }

    }
}
