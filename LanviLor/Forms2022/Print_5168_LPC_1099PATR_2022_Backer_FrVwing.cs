/*
 * Fills the embedded 1099-PATR template with one form per page, returning the PDF as a stream or
 * sending the saved pages to Render. Both public methods filter the input with
 * ExtractOperableItems, turn each form into a FieldData list, and group the lists into pages with
 * FillFormsData. They then apply each page to a Generate made from the template resource.
 * PrintToPDF copies the saved file into memory, while Print passes the files from SaveToFiles to
 * Render.
 */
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
    [FormType("1099-PATR")]
    [FormYear(2022)]
    [Print("5168_LPC-1099PATR-2022-Backer-FrVwing.pdf")]
    public class Print_5168_LPC_1099PATR_2022_Backer_FrVwing : IPrint
    {
        /// <summary>
        /// Manifest resource name for this class's template, read from the executing assembly; no
        /// match there gives a null stream.
        /// </summary>
        public const string RESOURCE_NAME = "253fdd1d-7e7c-4f80-90fc-3a311504f0c2";
        /// <summary>
        /// With a single slot, every field whose name contains "#" gets the suffix 1 in both
        /// FillFormsData modes, and each recipient ends up on its own page.
        /// </summary>
        public const int FORMS_PER_PAGE = 1;

        public List<I_1099_PATR> ExtractOperableItems(List<object> objects)
        {
            Type formType = typeof(I_1099_PATR);
            // Tests the runtime type of each item against I_1099_PATR and keeps the matches in
            // order; a null item throws at q.GetType().
            return objects.Where(q => formType.IsAssignableFrom(q.GetType()))
                .Select(q => (I_1099_PATR)q)
                .ToList();
        }

        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            var printableForms = ExtractOperableItems(forms);
            // An input without any 1099-PATR item is treated as an error rather than giving an
            // empty document.
            if (printableForms.Count == 0)
                throw new Exception("No printable forms found");

            List<List<FieldData>> formsData = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                // The as-cast to _1099_PATR gives null for an item that only implements the
                // interface, and calling ToFieldData on it then throws.
                formsData.Add((form as _1099_PATR).ToFieldData());
            }
            List<List<FieldData>> pages = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.ONE_RECIPIENT_PER_PAGE);
            
            var assembly = Assembly.GetExecutingAssembly();
            var stream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            
            Generate generator = new Generate(stream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.MULTIPLE_FORMS_PER_PAGE);
            foreach (var page in pages)
            {
                generator.ApplyDataToPage(page);
            }
            // The PDF is written to a temporary file, its bytes are read into a MemoryStream, and
            // the file is removed before the stream is returned.
            string tempFile = System.IO.Path.GetTempFileName();
            generator.Save(tempFile);
            var outputStream = new MemoryStream(File.ReadAllBytes(tempFile));
            outputStream.Position = 0;
            System.IO.File.Delete(tempFile);
            return outputStream;
        }

        public void Print(List<object> forms, PrintParameters parameters)
        {
            var printableForms = ExtractOperableItems(forms);
            if (printableForms.Count == 0)
                throw new Exception("No printable forms found");
            List<List<FieldData>> formsData = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                formsData.Add((form as _1099_PATR).ToFieldData());
            }
            List<List<FieldData>> pages = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.ONE_RECIPIENT_PER_PAGE);

            var assembly = Assembly.GetExecutingAssembly();            
            var stream = assembly.GetManifestResourceStream(RESOURCE_NAME);

            Generate generator = new Generate(stream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.MULTIPLE_FORMS_PER_PAGE);
            foreach (var page in pages)
            {
                generator.ApplyDataToPage(page);
            }

            // Print saves through SaveToFiles, which returns a list of file paths, and passes them
            // to Render together with the pre-printed position and size offsets.
            List<string> tempFiles = generator.SaveToFiles();
            Render render = new Render(tempFiles, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }

        /// <summary>
        /// Maps recipients' field lists to page field lists, cloning each field and adding the slot
        /// number to names containing "#". With one slot per page, both branches give one page per
        /// recipient. For example, three recipients give three pages, each with its "#" fields
        /// ending in 1.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            List<List<FieldData>> arrangedData = new List<List<FieldData>>();
            if (sameRecipientPerPage)
            {
                foreach (List<FieldData> recipient in data)
                {
                    List<FieldData> page = new List<FieldData>();
                    for (int i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        foreach (FieldData field in recipient)
                        {
                            FieldData clone = field.Clone();
                            if (clone.Name.Contains("#"))
                            {
                                clone.Name = $"{clone.Name}{i}";
                            }
                            page.Add(clone);
                        }
                    }
                    arrangedData.Add(page);
                }
            }
            else
            {
                int slot = 1;
                List<FieldData> page = new List<FieldData>();
                foreach (List<FieldData> recipient in data)
                {

                    foreach (FieldData field in recipient)
                    {
                        FieldData clone = field.Clone();
                        if (clone.Name.Contains("#"))
                        {
                            clone.Name = $"{clone.Name}{slot}";
                        }
                        page.Add(clone);

                    }
                    if (slot >= numberOfFormsPerPage)
                    {
                        arrangedData.Add(page);
                        // Set to 0 so the slot++ below brings it back to 1 for the next page.
                        slot = 0;
                        page = new List<FieldData>();
                    }

                    slot++;
                }
                // With one slot the page is always emptied right after each recipient is added, so
                // this check normally finds nothing left; it matters only when the slot count is
                // larger.
                if (page.Count > 0)
                {
                    arrangedData.Add(page);
                }
                
            }

            return arrangedData;
        }
    }
}
