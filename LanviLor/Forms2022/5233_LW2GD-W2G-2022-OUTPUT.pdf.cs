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
    /// Registers this class as the printer for the two-slot W-2G 2022 output template.
    /// </summary>
    [Print("5233_LW2GD-W2G-2022-OUTPUT.pdf")]
    [FormType("W-2G")]
    [FormYear(2022)]
    public class Print_5233_LW2GD_W2G_2022_OUTPUT : IPrint
    {
        public const string RESOURCE_NAME = "49e9214d-e6bb-491e-991a-17128ec370b2";
        public const int FORMS_PER_PAGE = 2;
        /// <summary>
        /// Selects only IW_2G items. Other objects are ignored rather than rejected.
        /// </summary>
        public List<IW_2G> ExtractOperableItems(List<object> objects)
        {
            var formType = typeof(IW_2G);
            return objects.Where(q => formType.IsAssignableFrom(q.GetType())).Select(q => (IW_2G)q).ToList();
        }

         public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
        // Throws if no IW_2G items are present, so an empty PDF is never produced.
        var printableForms = ExtractOperableItems(forms);
            if (printableForms.Count == 0)
                throw new Exception("No printable forms found");


            var formsData = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                W_2G pForm = form as W_2G;
                formsData.Add(pForm.ToFieldData());
            }


  // For CopyB, each recipient is repeated in both slots of its own page. Otherwise two recipients
  // share a page.
  var pagesOfData = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.CopyB);

            var asm = Assembly.GetExecutingAssembly();
            var pdfStream = asm.GetManifestResourceStream(RESOURCE_NAME);
            var gen = new Generate(pdfStream, parameters.IsDraft,
                parameters.PrintType == PrintParameters.PrintTypeEnum.Printing);
            foreach (var page in pagesOfData)
            {
gen.ApplyDataToPage(page);
}

             // The generator saves to a path, so the PDF goes through a temp file that is deleted
             // after its bytes are copied into memory.
             var fileName = Path.GetTempFileName();
            
            gen.Save(fileName);
            var res = new MemoryStream(File.ReadAllBytes(fileName));
            // Rewinds the stream so the caller starts reading at byte 0.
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
// Uses paging identical to PrintToPDF, so the printed result matches the PDF.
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
// The preprinted offsets shift the fields to line up with the pre-printed form on the paper.
var render = new Render(files, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
render.PrintPdf();

        }
     
        /// <summary>
        /// Appends a slot number to field names containing "#", so that two copies on one page do
        /// not share a field.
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

                    // Five recipients at two per page give three pages: A and B, then C and D,
                    // then E alone in slot 1.
                    if (idx >= numberOfFormsPerPage)
                    {
                        res.Add(pageData);
                        // Set to 0 so that the following increment starts the next page at slot 1.
                        idx = 0;
                        pageData = new List<FieldData>();
                    }

                    idx++;
                }

                // Adds a trailing page that is only half full.
                if (pageData.Count > 0)
                    res.Add(pageData);
            }

            return res;

        }

    }
}
