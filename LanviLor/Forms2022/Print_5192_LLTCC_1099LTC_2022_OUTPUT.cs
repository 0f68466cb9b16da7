using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FireFormCode;
using RalriTo;
using FireFormInterfaces;

namespace LanviLor.Forms2022
{
    /// <summary>
    /// Printer for the 1099-LTC 2022 layout that places up to three forms on each page of its
    /// embedded template.
    /// </summary>
    [FormType("1099-LTC")]
    [FormYear(2022)]
    [Print("5192_LLTCC-1099LTC-2022-OUTPUT.pdf")]
    public class Print_5192_LLTCC_1099LTC_2022_OUTPUT: IPrint
    {
        /// <summary>
        /// Manifest resource name of the embedded PDF template; it must match the resource name
        /// exactly or the template stream comes back null.
        /// </summary>
        public const string RESOURCE_NAME = "76a073f6-35ac-493a-b961-2032869d90f2";
        public const int FORMS_PER_PAGE = 3;

        public List<FireFormInterfaces.Forms2022.I_1099_LTC> ExtractOperableItems(List<object> objects)
        {
            var type = typeof(FireFormInterfaces.Forms2022.I_1099_LTC);
            var ofType = objects.Where(q => type.IsAssignableFrom(q.GetType()))
            .Select(q => (FireFormInterfaces.Forms2022.I_1099_LTC)q);
            return ofType.ToList();
        }

        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            var operableForms = ExtractOperableItems(forms);
            if (operableForms.Count == 0)
                throw new Exception("No printable forms found");

            var dataBundles = new List<List<FieldData>>();

            foreach (var form in operableForms)
            {
                RalriTo.Forms2022._1099_LTC f = form as RalriTo.Forms2022._1099_LTC;
                dataBundles.Add(f.ToFieldData());
            }
            // Each inner list is one page's field data, grouped by FORMS_PER_PAGE.
            var formsToPrint = FillFormsData(dataBundles, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.SameRecipientPerPage);
            var assembly = Assembly.GetExecutingAssembly();
           
            var pdfTemplate = assembly.GetManifestResourceStream(RESOURCE_NAME);
            Generate p = new Generate(pdfTemplate, parameters.IsDraft, (parameters.PrintType == PrintParameters.PrintTypeEnum.Form));
            foreach (var form in formsToPrint)
            {
                p.ApplyDataToPage(form);
            }
            // The generator saves to a path, so the PDF goes through a temporary file whose bytes
            // are copied into memory before the file is deleted.
            string tempFile = Path.GetTempFileName();
            p.Save(tempFile);
            var returnStream = new MemoryStream(File.ReadAllBytes(tempFile));
            // Rewound so the caller reads from the start.
            returnStream.Position = 0;
            File.Delete(tempFile);
            return returnStream;
        }

        public void Print(List<object> forms, PrintParameters parameters)
        {
            var operableForms = ExtractOperableItems(forms);
            if (operableForms.Count == 0)
                throw new Exception("No printable forms found");

            var dataBundles = new List<List<FieldData>>();

            foreach (var form in operableForms)
            {
                RalriTo.Forms2022._1099_LTC f = form as RalriTo.Forms2022._1099_LTC;
                dataBundles.Add(f.ToFieldData());
            }
            var formsToPrint = FillFormsData(dataBundles, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.SameRecipientPerPage);
            var assembly = Assembly.GetExecutingAssembly();
           
            var pdfTemplate = assembly.GetManifestResourceStream(RESOURCE_NAME);
            Generate p = new Generate(pdfTemplate, parameters.IsDraft, (parameters.PrintType == PrintParameters.PrintTypeEnum.Form));
            foreach (var form in formsToPrint)
            {
                p.ApplyDataToPage(form);
            }
            var filenames = p.SaveToFiles();
            Render render = new Render(filenames, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        
        }

        /// <summary>
        /// Groups per-form field lists into per-page lists, appending a slot number
        /// (1..numberOfFormsPerPage) to every field name containing "#" so each copy fills its own
        /// slot on the template.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            List<List<FieldData>> formsToPrint = new List<List<FieldData>>();
            // Same-recipient mode gives each form its own page, repeated in every slot; with 3 per
            // page, "Box#" becomes "Box#1", "Box#2" and "Box#3".
            if (sameRecipientPerPage)
            {
                foreach (var r in data)
                {
                    var formInstances = new List<FieldData>();
                    for(int i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        foreach (var d in r)
                        {
                            // Fields are cloned so renaming never alters the caller's field data
                            // or another slot's copy.
                            var c = d.Clone();
                            if (c.Name.Contains("#"))
                            {
                                c.Name = c.Name + i;
                            }
                            formInstances.Add(c);   
                        }  
                    }
                    formsToPrint.Add(formInstances);
                }
            }
            else
            {
                // The counter runs 1..numberOfFormsPerPage; after a full page it drops to 0 and
                // the increment below brings it back to 1.
                int counter = 1;
                var formInstances = new List<FieldData>();
                foreach(var r in data)
                {
                    foreach(var d in r)
                    {
                        var c = d.Clone();
                        if(c.Name.Contains("#"))
                        {
                            c.Name = c.Name + counter;
                        }
                        formInstances.Add(c); 
                    }
                    // With 3 per page, 7 forms give pages of 3, 3 and 1, the last page using only
                    // slot 1.
                    if(counter >= numberOfFormsPerPage)
                    {
                        formsToPrint.Add(formInstances);
                        counter = 0;
                        formInstances = new List<FieldData>();
                    }
                    counter++;
                }
                // Flushes the last, partly filled page; an empty input yields no pages.
                if(formInstances.Count > 0)
                {
                    formsToPrint.Add(formInstances);
                }
            }
            return formsToPrint;
        }
    }
}
