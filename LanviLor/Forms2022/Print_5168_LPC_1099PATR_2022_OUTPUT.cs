/*
 * Fills a three-per-page 1099-PATR template embedded in the assembly and either returns the PDF as
 * a stream or prints it through Render. PrintToPDF and Print share the same preparation:
 * ExtractOperableItems filters the input objects, ToFieldData flattens each form, and
 * FillFormsData arranges the results into pages with slot-numbered field names. Each page is then
 * applied to a Generate created from the template stream. The methods differ only in how the
 * result leaves: copied into memory, or saved to files for Render.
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
    [Print("5168_LPC-1099PATR-2022-OUTPUT.pdf")]
    public class Print_5168_LPC_1099PATR_2022_OUTPUT : IPrint
    {
        /// <summary>
        /// Embedded resource name of the template PDF; a name not present in the assembly makes
        /// GetManifestResourceStream return null.
        /// </summary>
        public const string RESOURCE_NAME = "b9fba20d-b8b3-4b9f-ada4-ad90ad94370f";
        /// <summary>
        /// Three slots per page: slotted fields get suffixes 1, 2 and 3, and in the mixed-recipient
        /// mode a page closes after every third recipient.
        /// </summary>
        public const int FORMS_PER_PAGE = 3;

        /// <summary>
        /// Keeps input order and only items assignable to I_1099_PATR; a null entry in objects
        /// throws when GetType is called.
        /// </summary>
        public List<I_1099_PATR> ExtractOperableItems(List<object> objects)
        {
            Type formType = typeof(I_1099_PATR);
            return objects.Where(q => formType.IsAssignableFrom(q.GetType()))
                .Select(q => (I_1099_PATR)q)
                .ToList();
        }

        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            var printableForms = ExtractOperableItems(forms);
            // Rejects input that has no 1099-PATR items before any template is loaded.
            if (printableForms.Count == 0)
                throw new Exception("No printable forms found");
            
            List<List<FieldData>> formsData = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                // Depends on each filtered item being a _1099_PATR; the as-cast gives null for
                // other I_1099_PATR implementations and ToFieldData then fails.
                formsData.Add((form as _1099_PATR).ToFieldData());
            }            
            // The page layout comes from FormKind, while whether the generator treats output as
            // multiple forms per page comes separately from PrintType.
            List<List<FieldData>> pages = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.ONE_RECIPIENT_PER_PAGE);
            
            var assembly = Assembly.GetExecutingAssembly();
            var stream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            
            Generate generator = new Generate(stream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.MULTIPLE_FORMS_PER_PAGE);
            foreach (var page in pages)
            {
                generator.ApplyDataToPage(page);
            }
            // Save needs a path, so the output goes to a temporary file and its full contents are
            // loaded into a MemoryStream before the file is deleted.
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

            // The printing path passes the file list from SaveToFiles to Render with the
            // pre-printed offsets instead of returning a stream.
            List<string> tempFiles = generator.SaveToFiles();
            Render render = new Render(tempFiles, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }

        /// <summary>
        /// Arranges recipients into page field lists. In the same-recipient mode, every recipient
        /// gets a page holding three clones of its fields, with "#" names suffixed 1, 2 and 3. In
        /// the other mode, recipients share pages in arrival order. Five recipients take slots 1,
        /// 2, 3 on the first page and 1, 2 on the second, and that page is added after the loop.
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
                        // Set to 0 because the slot++ below brings it back to 1 for the next
                        // page.
                        slot = 0;
                        // A fresh list is needed because the completed page object now lives in
                        // arrangedData; reusing it would alter the page already stored.
                        page = new List<FieldData>();
                    }

                    slot++;
                }
                // Only a page with at least one field is added, so a recipient count divisible by
                // three adds no blank trailing page.
                if (page.Count > 0)
                {
                    arrangedData.Add(page);
                }
                
            }

            return arrangedData;
        }
    }
}
