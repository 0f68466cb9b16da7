using FireFormCode;
using RalriTo.Forms2022;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace LanviLor.Forms2022
{
    /// <summary>
    /// The Print attribute names the PDF template file, but the template is loaded from the
    /// assembly through RESOURCE_NAME.
    /// </summary>
    [FormType("1099-PATR")]
    [FormYear(2022)]
    [Print("5168_LPC-1099PATR-2022-OUTPUT.pdf")]
    public class Print_5168_LPC_1099PATR_2022_OUTPUT : IPrint
    {
        /// <summary>
        /// Manifest resource name of the embedded template. If no resource has this name,
        /// GetManifestResourceStream returns null and Generate gets no template.
        /// </summary>
        public const string RESOURCE_NAME = "b9fba20d-b8b3-4b9f-ada4-ad90ad94370f";
        /// <summary>
        /// Number of form slots on one template page. Fields for slot n carry the suffix n,
        /// numbered 1 to 3.
        /// </summary>
        public const int FORMS_PER_PAGE = 3;

        /// <summary>
        /// Keeps only objects that implement I_1099_PATR and drops the rest without an error. The
        /// input order is kept, and that order becomes the order of slots and pages.
        /// </summary>
        public List<I_1099_PATR> ExtractOperableItems(List<object> objects)
        {
            Type t = typeof(I_1099_PATR);
            return objects.Where(q => t.IsAssignableFrom(q.GetType()))
                .Select(q => (I_1099_PATR)q)
                .ToList();
        }

        /// <summary>
        /// Builds the whole PDF in memory and returns it positioned at the start. Throws if no
        /// 1099-PATR records are present.
        /// </summary>
        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            var items = ExtractOperableItems(forms);
            if (items.Count == 0)
                throw new Exception("No printable forms found");
            
            List<List<FieldData>> pagesData = new List<List<FieldData>>();
            foreach (var record in items)
            {
                // ToFieldData is called on the concrete _1099_PATR type, so every record must be
                // that class and not only the interface.
                var rec = record as _1099_PATR;
                pagesData.Add(rec.ToFieldData());
            }            
            // Records are grouped into page-sized field lists here, before any page is drawn.
            List<List<FieldData>> data = FillFormsData(pagesData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.ONE_RECIPIENT_PER_PAGE);
            
            var thisAssembly = Assembly.GetExecutingAssembly();
            var stream = thisAssembly.GetManifestResourceStream(RESOURCE_NAME);
            
            Generate g = new Generate(stream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.MULTIPLE_FORMS_PER_PAGE);
            foreach (var pageData in data)
            {
                g.ApplyDataToPage(pageData);
            }
            // Generate saves only to a path, so the output goes through a temp file. The bytes are
            // copied into memory first, which lets the file be deleted before returning.
            string tempFile = System.IO.Path.GetTempFileName();
            g.Save(tempFile);
            var memory = new MemoryStream(File.ReadAllBytes(tempFile));
            // Rewinds the stream so callers read from the first byte.
            memory.Position = 0;
            System.IO.File.Delete(tempFile);
            return memory;
        }

        /// <summary>
        /// Sends the pages to the printer. PrePrintedOffset and PrePrintedSizeOffset shift the
        /// output to line up with preprinted paper.
        /// </summary>
        public void Print(List<object> forms, PrintParameters parameters)
        {
            var items = ExtractOperableItems(forms);
            if (items.Count == 0)
                throw new Exception("No printable forms found");
            List<List<FieldData>> pagesData = new List<List<FieldData>>();
            foreach (var record in items)
            {
                var rec = record as _1099_PATR;
                pagesData.Add(rec.ToFieldData());
            }            
            List<List<FieldData>> data = FillFormsData(pagesData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.ONE_RECIPIENT_PER_PAGE);

            var thisAssembly = Assembly.GetExecutingAssembly();            
            var stream = thisAssembly.GetManifestResourceStream(RESOURCE_NAME);

            Generate g = new Generate(stream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.MULTIPLE_FORMS_PER_PAGE);
            foreach (var pageData in data)
            {
                g.ApplyDataToPage(pageData);
            }

            List<string> pdfFilesNames = g.SaveToFiles();
            Render r = new Render(pdfFilesNames, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            r.PrintPdf();
        }

        /// <summary>
        /// Turns per-record field lists into per-page field lists. Only field names containing "#"
        /// get the slot number appended; other fields are copied unchanged to every slot. Clones
        /// are used so the source lists are never renamed.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            List<List<FieldData>> arrangedData = new List<List<FieldData>>();
            if (sameRecipientPerPage)
            {
                foreach (List<FieldData> record in data)
                {
                    List<FieldData> pageData = new List<FieldData>();
                    // One-recipient mode fills every slot on the page with the same record. With 3
                    // slots, 2 records give 2 pages, each holding three copies.
                    for (int i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        foreach (FieldData field in record)
                        {
                            FieldData recordField = field.Clone();
                            if (recordField.Name.Contains("#"))
                            {
                                recordField.Name = $"{recordField.Name}{i}";
                            }
                            pageData.Add(recordField);
                        }
                    }
                    arrangedData.Add(pageData);
                }
            }
            else
            {
                // Slot numbers run from 1. With 3 slots, 7 records give pages of 3, 3 and 1
                // records.
                int index = 1;
                List<FieldData> pageData = new List<FieldData>();
                foreach (List<FieldData> record in data)
                {

                    foreach (FieldData field in record)
                    {
                        FieldData recordField = field.Clone();
                        if (recordField.Name.Contains("#"))
                        {
                            recordField.Name = $"{recordField.Name}{index}";
                        }
                        pageData.Add(recordField);

                    }
                    if (index >= numberOfFormsPerPage)
                    {
                        arrangedData.Add(pageData);
                        // Set to 0 because the index++ below brings it back to 1 for the next
                        // page.
                        index = 0;
                        pageData = new List<FieldData>();
                    }

                    index++;
                }
                // Adds the last, partly filled page. When the record count divides evenly, this
                // list is empty and is skipped.
                if (pageData.Count > 0)
                {
                    arrangedData.Add(pageData);
                }
                
            }

            return arrangedData;
        }
    }
}
