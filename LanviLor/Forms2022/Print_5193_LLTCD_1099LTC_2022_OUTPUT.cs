/*
 * Renders 2022 1099-LTC data into the embedded output template at three forms per page, returning
 * a PDF stream or printing through Render. Each call filters its input to I_1099_LTC objects and
 * converts them to FieldData lists. FillFormsData then decides which recipient fills which of the
 * three slots on each page before a Generate instance applies the pages; only the final output
 * step differs between PrintToPDF and Print.
 */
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
    [FormType("1099-LTC")]
    [FormYear(2022)]
    [Print("5193_LLTCD-1099LTC-2022-OUTPUT.pdf")]
    public class Print_5193_LLTCD_1099LTC_2022_OUTPUT: IPrint
    {
        public const string RESOURCE_NAME = "3c79a23a-a939-40db-96f2-7430c25d3140";
        /// <summary>
        /// Slot count per page; it bounds both the copy loop in the same-recipient mode and the
        /// slot counter in the packing mode.
        /// </summary>
        public const int FORMS_PER_PAGE = 3;

        public List<FireFormInterfaces.Forms2022.I_1099_LTC> ExtractOperableItems(List<object> objects)
        {
            var type = typeof(FireFormInterfaces.Forms2022.I_1099_LTC);
            return objects.Where(q => type.IsAssignableFrom(q.GetType()))
            .Select(q => (FireFormInterfaces.Forms2022.I_1099_LTC)q).ToList();
        }

        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            var printableForms = ExtractOperableItems(forms);
            // Thrown when filtering leaves nothing, which also covers an empty input list.
            if (printableForms.Count == 0)
                throw new Exception("No printable forms found");

            var formsData = new List<List<FieldData>>();

            foreach (var form in printableForms)
            {
                formsData.Add((form as RalriTo.Forms2022._1099_LTC).ToFieldData());
            }
            // SameRecipientPerPage gives each recipient a page filled three times over; otherwise
            // recipients share pages in input order.
            var pages = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.SameRecipientPerPage);
            var assembly = Assembly.GetExecutingAssembly();
           
            var pdfTemplate = assembly.GetManifestResourceStream(RESOURCE_NAME);
            Generate generator = new Generate(pdfTemplate, parameters.IsDraft, (parameters.PrintType == PrintParameters.PrintTypeEnum.Form));
            foreach (var page in pages)
            {
                generator.ApplyDataToPage(page);
            }
            // Output passes through a temporary file: Save writes it, its bytes become a
            // MemoryStream at position 0, and the file is deleted.
            string tempFile = Path.GetTempFileName();
            generator.Save(tempFile);
            var returnStream = new MemoryStream(File.ReadAllBytes(tempFile));
            returnStream.Position = 0;
            File.Delete(tempFile);
            return returnStream;
        }

        public void Print(List<object> forms, PrintParameters parameters)
        {
            var printableForms = ExtractOperableItems(forms);
            if (printableForms.Count == 0)
                throw new Exception("No printable forms found");

            var formsData = new List<List<FieldData>>();

            foreach (var form in printableForms)
            {
                formsData.Add((form as RalriTo.Forms2022._1099_LTC).ToFieldData());
            }
            var pages = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.SameRecipientPerPage);
            var assembly = Assembly.GetExecutingAssembly();
           
            var pdfTemplate = assembly.GetManifestResourceStream(RESOURCE_NAME);
            Generate generator = new Generate(pdfTemplate, parameters.IsDraft, (parameters.PrintType == PrintParameters.PrintTypeEnum.Form));
            foreach (var page in pages)
            {
                generator.ApplyDataToPage(page);
            }
            // For printing, the generated pages are written to files whose names Render takes
            // along with PrePrintedOffset and PrePrintedSizeOffset.
            var filenames = generator.SaveToFiles();
            Render render = new Render(filenames, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        
        }

        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            List<List<FieldData>> pages = new List<List<FieldData>>();
            if (sameRecipientPerPage)
            {
                foreach (var recipient in data)
                {
                    var page = new List<FieldData>();
                    // For one recipient, its full field list is added three times, and a name
                    // containing "#" comes out with 1, 2 and 3 appended.
                    for(int i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        foreach (var field in recipient)
                        {
                            var clone = field.Clone();
                            // The new name is assigned on Clone's result, not on field; names
                            // without "#" repeat unchanged in every slot.
                            if (clone.Name.Contains("#"))
                            {
                                clone.Name = clone.Name + i;
                            }
                            page.Add(clone);   
                        }  
                    }
                    pages.Add(page);
                }
            }
            else
            {
                int slot = 1;
                var page = new List<FieldData>();
                foreach(var recipient in data)
                {
                    foreach(var field in recipient)
                    {
                        var clone = field.Clone();
                        if(clone.Name.Contains("#"))
                        {
                            clone.Name = clone.Name + slot;
                        }
                        page.Add(clone); 
                    }
                    // For example, with four recipients, the third fills slot 3 and closes page
                    // one. Slot is set to 0 and incremented to 1, and the fourth goes into slot 1
                    // of page two.
                    if(slot >= numberOfFormsPerPage)
                    {
                        pages.Add(page);
                        slot = 0;
                        page = new List<FieldData>();
                    }
                    slot++;
                }
                // Appends the unfinished page, which in the four-recipient case is page two
                // holding one recipient; a page that got no fields is not appended.
                if(page.Count > 0)
                {
                    pages.Add(page);
                }
            }
            return pages;
        }
    }
}
