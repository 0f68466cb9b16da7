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
    /// <summary>
    /// Registers this class as the printer for one embedded W-2G 2022 template that holds two form
    /// slots per page.
    /// </summary>
    [Print("5233_LW2GD1-2022-Copy1.pdf")]
    [FormType("W-2G")]
    [FormYear(2022)]
    public class Print_5233_LW2GD1_2022_Copy1 : IPrint
    {
        public const string RESOURCE_NAME = "d77d0d97-7075-4f4e-84b1-855375ee8607";
        public const int FORMS_PER_PAGE = 2;
        /// <summary>
        /// Keeps only objects that implement IW_2G and ignores anything else in the list, so a
        /// mixed list is accepted.
        /// </summary>
        public List<IW_2G> ExtractOperableItems(List<object> objects)
        {
            var formType = typeof(IW_2G);
            return objects.Where(q => formType.IsAssignableFrom(q.GetType())).Select(q => (IW_2G)q).ToList();
        }

         public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
        // An input with no IW_2G items throws rather than producing an empty PDF.
        var printableForms = ExtractOperableItems(forms);
            if (printableForms.Count == 0)
                throw new Exception("No printable forms found");


            var formsData = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                W_2G pForm = form as W_2G;
                formsData.Add(pForm.ToFieldData());
            }


  // For CopyB, every recipient gets a page of their own, repeated in both slots. Otherwise
  // recipients are packed two to a page.
  var pagesOfData = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.CopyB);

            var asm = Assembly.GetExecutingAssembly();
            var pdfStream = asm.GetManifestResourceStream(RESOURCE_NAME);
            var gen = new Generate(pdfStream, parameters.IsDraft,
                parameters.PrintType == PrintParameters.PrintTypeEnum.Printing);
            foreach (var page in pagesOfData)
            {
gen.ApplyDataToPage(page);
}

             // The generator writes to a file, so the result is saved to a temp file, read back
             // into memory and then deleted. The caller gets a stream that no file depends on.
             var fileName = Path.GetTempFileName();
            
            gen.Save(fileName);
            var res = new MemoryStream(File.ReadAllBytes(fileName));
            // Rewinds the stream so the caller reads it from the first byte.
            res.Position = 0;

            File.Delete(fileName);
            return res;
        }

        public void Print(List<object> forms, PrintParameters parameters)
        {
            var printableForms = ExtractOperableItems(forms);
if (printableForms.Count == 0)
                throw new Exception("No printable forms found");

var formsData = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                W_2G pForm = form as W_2G;
                formsData.Add(pForm.ToFieldData());
            }
// The paging rules match PrintToPDF, so printed output and PDF output have the same layout.
var pagesOfData = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.CopyB);


 var asm = Assembly.GetExecutingAssembly();
            var pdfStream = asm.GetManifestResourceStream(RESOURCE_NAME);
            var gen = new Generate(pdfStream, parameters.IsDraft,
                parameters.PrintType == PrintParameters.PrintTypeEnum.Printing);
foreach (var page in pagesOfData)
         {
gen.ApplyDataToPage(page);
}


var files = gen.SaveToFiles();
// The preprinted offsets shift the output to line up with forms already printed on the paper.
var render = new Render(files, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
render.PrintPdf();

        }
     
        /// <summary>
        /// Field names containing "#" get a slot number (1..numberOfFormsPerPage) appended, so each
        /// copy lands in its own slot on the page.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            var res = new List<List<FieldData>>();
 if (sameRecipientPerPage)
            {
                foreach (var recipient in data)
                {
 var pageRecipient = new List<FieldData>();
                    for (var i = 1; i <= numberOfFormsPerPage; i++)
                    {
foreach(var rec in recipient)
 {
 var pcopy = rec.Clone();
  if (pcopy.Name.Contains("#"))
                                pcopy.Name += i;
 pageRecipient.Add(pcopy);
}
}
res.Add(pageRecipient);
}
}
else
            {
                var idx = 1;
                var pageData = new List<FieldData>();
                foreach (var recipient in data)
                {
                    foreach (var fd in recipient)
                    {
                        var pcopy = fd.Clone();
                        if (pcopy.Name.Contains("#"))
                            pcopy.Name += idx;
                        pageData.Add(pcopy);
                    }

                    // With 2 per page and recipients A, B, C: page 1 holds A in slot 1 and B in
                    // slot 2, and page 2 holds C alone in slot 1.
                    if (idx >= numberOfFormsPerPage)
                    {
                        res.Add(pageData);
                        // Resets to 0 because the idx++ below brings the next page back to slot 1.
                        idx = 0;
                        pageData = new List<FieldData>();
                    }

                    idx++;
                }

                // Emits a final page that is only partly filled.
                if (pageData.Count > 0)
                    res.Add(pageData);
            }

            return res;

        }

    }
}
