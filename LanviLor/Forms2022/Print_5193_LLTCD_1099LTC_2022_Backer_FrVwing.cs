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
    /// Printer for the 1099-LTC 2022 backer layout, one form per page of its embedded template.
    /// </summary>
    [FormType("1099-LTC")]
    [FormYear(2022)]
    [Print("5193_LLTCD-1099LTC-2022-Backer-FrVwing.pdf")]
    public class Print_5193_LLTCD_1099LTC_2022_Backer_FrVwing: IPrint
    {
        /// <summary>
        /// Manifest resource name of the embedded PDF template; it must match the resource name
        /// exactly or the template stream comes back null.
        /// </summary>
        public const string RESOURCE_NAME = "39902a92-0293-4ce9-99b2-86fabd205a77";
        /// <summary>
        /// With one form per page every field containing "#" gets the suffix 1, in either grouping
        /// mode.
        /// </summary>
        public const int FORMS_PER_PAGE = 1;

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
            // Each inner list is one page's field data; here every page carries exactly one form.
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
        /// Groups per-form field lists into per-page lists, appending the slot number to every
        /// field name containing "#" so each copy fills its own slot on the template.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            List<List<FieldData>> formsToPrint = new List<List<FieldData>>();
            if (sameRecipientPerPage)
            {
                foreach (var r in data)
                {
                    var formInstances = new List<FieldData>();
                    for(int i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        foreach (var d in r)
                        {
                            // Fields are cloned so renaming never alters the caller's field data.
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
                    // With one form per page this is true for every form, so each form becomes its
                    // own page.
                    if(counter >= numberOfFormsPerPage)
                    {
                        formsToPrint.Add(formInstances);
                        counter = 0;
                        formInstances = new List<FieldData>();
                    }
                    counter++;
                }
                // Flushes a partly filled page; an empty input yields no pages.
                if(formInstances.Count > 0)
                {
                    formsToPrint.Add(formInstances);
                }
            }
            return formsToPrint;
        }
    }
}
