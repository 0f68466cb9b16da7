/*
 * Fills a two-forms-per-page W-2G output template and returns the result either as a PDF stream or
 * as a print job. PrintToPDF and Print share the same pipeline: ExtractOperableItems keeps the
 * IW_2G inputs, each becomes a field list, FillFormsData arranges the lists into pages of two
 * slots, and each page is applied to a Generate opened on the embedded template. The stream
 * version saves through a temporary file; the print version sends Generate's files to Render.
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
    [Print("5233_LW2GD-W2G-2022-OUTPUT.pdf")]
    [FormType("W-2G")]
    [FormYear(2022)]
    public class Print_5233_LW2GD_W2G_2022_OUTPUT : IPrint
    {
        /// <summary>
        /// Manifest resource holding the template PDF; an unknown name makes
        /// GetManifestResourceStream return null.
        /// </summary>
        public const string RESOURCE_NAME = "49e9214d-e6bb-491e-991a-17128ec370b2";
        /// <summary>
        /// Two slots per page: FillFormsData puts two recipients on a page, or the same recipient
        /// twice for Copy B.
        /// </summary>
        public const int FORMS_PER_PAGE = 2;
        /// <summary>
        /// Type test on each object's runtime type, so only inputs implementing IW_2G go on to
        /// printing.
        /// </summary>
        public List<IW_2G> ExtractOperableItems(List<object> objects)
        {
            var formType = typeof(IW_2G);
            return objects.Where(q => formType.IsAssignableFrom(q.GetType())).Select(q => (IW_2G)q).ToList();
        }

         public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
        var printableForms = ExtractOperableItems(forms);
            // Stops with an exception when none of the inputs is a W-2G.
            if (printableForms.Count == 0)
                throw new Exception("No printable forms found");


            var formsData = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                formsData.Add((form as W_2G).ToFieldData());
            }


  // For example, with three recipients A, B and C, Copy B gives three pages, one per recipient
  // with each recipient in both slots, and any other kind gives two pages: A and B, then C alone.
  var pagesOfData = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.CopyB);

            var assembly = Assembly.GetExecutingAssembly();
            var pdfStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            var generator = new Generate(pdfStream, parameters.IsDraft,
                parameters.PrintType == PrintParameters.PrintTypeEnum.Printing);
            foreach (var page in pagesOfData)
            {
generator.ApplyDataToPage(page);
}

             // Save needs a file path, so the PDF is written to a temporary file, copied into
             // memory, and the file is deleted.
             var fileName = Path.GetTempFileName();
            
            generator.Save(fileName);
            var outputStream = new MemoryStream(File.ReadAllBytes(fileName));
            // Rewinds so the returned stream is read from its start.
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


// Print returns nothing; Render prints Generate's files using the pre-printed offsets.
var files = generator.SaveToFiles();
var render = new Render(files, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
render.PrintPdf();

        }
     
        /// <summary>
        /// Each returned list is one page; "#" field names get the slot number 1 or 2 appended so
        /// the two halves of the page fill separate template fields.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            var res = new List<List<FieldData>>();
 if (sameRecipientPerPage)
            {
                foreach (var recipient in data)
                {
 var pageRecipient = new List<FieldData>();
                    // Copy B: the recipient's fields are added twice, once with suffix 1 and once
                    // with suffix 2, so both slots show the same recipient.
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
                // slot alternates between 1 and 2 as recipients are placed on the current page.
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

                    // After the second slot is used the page is stored and slot returns to 1
                    // through the increment below; for A, B and C, the page with A and B closes
                    // here.
                    if (slot >= numberOfFormsPerPage)
                    {
                        res.Add(pageData);
                        slot = 0;
                        pageData = new List<FieldData>();
                    }

                    slot++;
                }

                // Stores a page holding only the last recipient, as with C when the number of
                // recipients is odd.
                if (pageData.Count > 0)
                    res.Add(pageData);
            }

            return res;

        }

    }
}
