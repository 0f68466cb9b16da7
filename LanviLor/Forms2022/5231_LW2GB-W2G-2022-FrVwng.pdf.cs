/*
 * Fills a one-form-per-page W-2G PDF template from the objects passed in, and either returns the
 * filled PDF as a stream or sends it to a printer. Both public methods run the same steps in the
 * same order: ExtractOperableItems keeps the IW_2G objects, each one becomes a field list,
 * FillFormsData groups those lists into pages, and a Generate built on the embedded template
 * receives each page. They differ only at the end, where PrintToPDF saves to a temporary file and
 * reads it back, while Print passes Generate's files to Render.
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
    [Print("5231_LW2GB-W2G-2022-FrVwng.pdf")]
    [FormType("W-2G")]
    [FormYear(2022)]
    public class Print_5231_LW2GB_W2G_2022_FrVwng : IPrint
    {
        /// <summary>
        /// Manifest resource name of the template PDF; GetManifestResourceStream returns null when
        /// no embedded resource has this name.
        /// </summary>
        public const string RESOURCE_NAME = "b15cdd1f-1500-4ba7-83a7-6f9cf0f3094a";
        /// <summary>
        /// Passed to FillFormsData as the slot count per page; at 1, both grouping modes give one
        /// page per recipient.
        /// </summary>
        public const int FORMS_PER_PAGE = 1;
        /// <summary>
        /// Keeps, in input order, every object whose runtime type implements or derives from IW_2G
        /// and drops the rest; a null element makes GetType throw NullReferenceException.
        /// </summary>
        public List<IW_2G> ExtractOperableItems(List<object> objects)
        {
            var formType = typeof(IW_2G);
            return objects.Where(q => formType.IsAssignableFrom(q.GetType())).Select(q => (IW_2G)q).ToList();
        }

         public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
        var printableForms = ExtractOperableItems(forms);
            // An input with no W-2G objects stops here, before any template stream is opened.
            if (printableForms.Count == 0)
                throw new Exception("No printable forms found");


            var formsData = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                formsData.Add((form as W_2G).ToFieldData());
            }


  // Copy B gives each recipient a page of its own; otherwise recipients fill pages in turn, which
  // at one form per page yields the same layout.
  var pagesOfData = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.CopyB);

            var assembly = Assembly.GetExecutingAssembly();
            var pdfStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            var generator = new Generate(pdfStream, parameters.IsDraft,
                parameters.PrintType == PrintParameters.PrintTypeEnum.Printing);
            foreach (var page in pagesOfData)
            {
generator.ApplyDataToPage(page);
}

             // Generate saves to a path, so the PDF goes through a temporary file that is read
             // fully into memory and deleted before the stream is returned.
             var fileName = Path.GetTempFileName();
            
            generator.Save(fileName);
            var outputStream = new MemoryStream(File.ReadAllBytes(fileName));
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


// Printing uses the files Generate writes rather than a single saved PDF, and Render also receives
// the pre-printed offsets.
var files = generator.SaveToFiles();
var render = new Render(files, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
render.PrintPdf();

        }
     
        /// <summary>
        /// Returns one field list per page; a field name containing "#" gets its slot number
        /// appended, so a field named "A#" is filled as "A#1" in slot 1.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            var res = new List<List<FieldData>>();
 if (sameRecipientPerPage)
            {
                foreach (var recipient in data)
                {
 var pageRecipient = new List<FieldData>();
                    // Adds the same recipient's fields once for each slot, so every slot on the
                    // page shows that recipient.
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
                // slot runs from 1 to numberOfFormsPerPage within the current page; when it
                // reaches the limit the page is closed and numbering starts again at 1.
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

                    if (slot >= numberOfFormsPerPage)
                    {
                        res.Add(pageData);
                        slot = 0;
                        pageData = new List<FieldData>();
                    }

                    slot++;
                }

                // Adds a last, partly filled page; at one form per page every page is already
                // closed inside the loop, so nothing is added here.
                if (pageData.Count > 0)
                    res.Add(pageData);
            }

            return res;

        }

    }
}
