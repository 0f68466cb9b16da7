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
    /// Single-slot layout, so each record produces exactly one page.
    /// </summary>
    [FormType("1099-PATR")]
    [FormYear(2022)]
    [Print("5168_LPC-1099PATR-2022-FrVwng.pdf")]
    public class Print_5168_LPC_1099PATR_2022_FrVwng : IPrint
    {
        /// <summary>
        /// Manifest resource name of the embedded template. If it matches no resource, the stream
        /// is null.
        /// </summary>
        public const string RESOURCE_NAME = "1eb5f7bf-7286-436c-8fdd-5b906fcc0895";
        /// <summary>
        /// One slot per page. Names containing "#" always end with the suffix 1.
        /// </summary>
        public const int FORMS_PER_PAGE = 1;

        /// <summary>
        /// Filters the input down to I_1099_PATR items without raising errors, keeping their
        /// original order.
        /// </summary>
        public List<I_1099_PATR> ExtractOperableItems(List<object> objects)
        {
            Type t = typeof(I_1099_PATR);
            return objects.Where(q => t.IsAssignableFrom(q.GetType()))
                .Select(q => (I_1099_PATR)q)
                .ToList();
        }

        /// <summary>
        /// Produces the complete PDF in memory, rewound to the start. Throws if nothing printable
        /// is passed in.
        /// </summary>
        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            var items = ExtractOperableItems(forms);
            if (items.Count == 0)
                throw new Exception("No printable forms found");

            List<List<FieldData>> pagesData = new List<List<FieldData>>();
            foreach (var record in items)
            {
                // The record must be the concrete _1099_PATR class, since ToFieldData is called
                // through that type.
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
            // The document passes through a temp file because Generate saves to a path. The file
            // is deleted once its bytes are in memory.
            string tempFile = System.IO.Path.GetTempFileName();
            g.Save(tempFile);
            var memory = new MemoryStream(File.ReadAllBytes(tempFile));
            memory.Position = 0;
            System.IO.File.Delete(tempFile);
            return memory;
        }

        /// <summary>
        /// Output goes to the printer with offsets that align it to preprinted stock.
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
        /// Groups fields into pages and appends the slot number to names containing "#". Clones
        /// keep the source field lists unrenamed.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            List<List<FieldData>> arrangedData = new List<List<FieldData>>();
            if (sameRecipientPerPage)
            {
                foreach (List<FieldData> record in data)
                {
                    List<FieldData> pageData = new List<FieldData>();
                    // With one slot, one-recipient mode and the other mode produce identical
                    // pages.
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
                // The slot counter starts at 1. With one slot, every record fills and closes its
                // own page.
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
                        // Reset to 0, because the following increment brings it back to 1.
                        index = 0;
                        pageData = new List<FieldData>();
                    }

                    index++;
                }
                // Catches a partly filled last page. With one slot, this list is already empty.
                if (pageData.Count > 0)
                {
                    arrangedData.Add(pageData);
                }
                
            }

            return arrangedData;
        }
    }
}
