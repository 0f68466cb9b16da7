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
    /// Three-slot layout, filled either with consecutive records or with one record repeated.
    /// </summary>
    [FormType("1099-PATR")]
    [FormYear(2022)]
    [Print("5167_LPB-1099PATR-2022-OUTPUT.pdf")]
    public class Print_5167_LPB_1099PATR_2022_OUTPUT : IPrint
    {
        /// <summary>
        /// Manifest resource name of the embedded template. A mismatch gives a null stream.
        /// </summary>
        public const string RESOURCE_NAME = "eff3226d-991b-45a0-acf5-1b19b95ee3d4";
        /// <summary>
        /// Three slots per page, so field names containing "#" get the suffix 1, 2 or 3.
        /// </summary>
        public const int FORMS_PER_PAGE = 3;

        /// <summary>
        /// Keeps only I_1099_PATR objects, in input order. That order decides which slot each
        /// record lands in.
        /// </summary>
        public List<I_1099_PATR> ExtractOperableItems(List<object> objects)
        {
            Type t = typeof(I_1099_PATR);
            return objects.Where(q => t.IsAssignableFrom(q.GetType()))
                .Select(q => (I_1099_PATR)q)
                .ToList();
        }

        /// <summary>
        /// Returns the filled PDF as a stream at position 0. Throws when no 1099-PATR records are
        /// present.
        /// </summary>
        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            var items = ExtractOperableItems(forms);
            if (items.Count == 0)
                throw new Exception("No printable forms found");
            
            List<List<FieldData>> pagesData = new List<List<FieldData>>();
            foreach (var record in items)
            {
                // ToFieldData is reached through the concrete _1099_PATR class, so records must be
                // of that type.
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
            // Generate saves to a path. The file's bytes are loaded into memory, and then the file
            // is deleted.
            string tempFile = System.IO.Path.GetTempFileName();
            g.Save(tempFile);
            var memory = new MemoryStream(File.ReadAllBytes(tempFile));
            memory.Position = 0;
            System.IO.File.Delete(tempFile);
            return memory;
        }

        /// <summary>
        /// Sends the pages to the printer, shifted by the preprinted position and size offsets.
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
        /// Builds per-page field lists. The slot number is appended to names containing "#", on
        /// clones, so the input is never changed.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            List<List<FieldData>> arrangedData = new List<List<FieldData>>();
            if (sameRecipientPerPage)
            {
                foreach (List<FieldData> record in data)
                {
                    List<FieldData> pageData = new List<FieldData>();
                    // Repeats one record in all three slots. N records give N pages.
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
                // Slot numbering starts at 1. For example, 4 records give one page with slots 1 to
                // 3 and a second page holding only slot 1.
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
                        // Reset to 0 because the increment below makes it 1 for the next page.
                        index = 0;
                        pageData = new List<FieldData>();
                    }

                    index++;
                }
                // Adds the unfinished last page. It is skipped when the record count is a multiple
                // of three.
                if (pageData.Count > 0)
                {
                    arrangedData.Add(pageData);
                }
                
            }

            return arrangedData;
        }
    }
}
