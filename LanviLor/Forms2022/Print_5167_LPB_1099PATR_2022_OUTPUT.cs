/*
 * Turns 1099-PATR form objects into a filled PDF with three forms per template page, either as an
 * in-memory stream or handed to Render for printing. PrintToPDF and Print take the same path:
 * ExtractOperableItems filters the input, each form's ToFieldData list is collected, FillFormsData
 * groups those lists into pages and numbers the slotted fields, and a Generate built from the
 * embedded template fills one page per group. Only the last step differs between the two public
 * methods.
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
    [Print("5167_LPB-1099PATR-2022-OUTPUT.pdf")]
    public class Print_5167_LPB_1099PATR_2022_OUTPUT : IPrint
    {
        /// <summary>
        /// Name of the manifest resource in this assembly that holds the PDF template;
        /// GetManifestResourceStream returns null when no resource has exactly this name.
        /// </summary>
        public const string RESOURCE_NAME = "eff3226d-991b-45a0-acf5-1b19b95ee3d4";
        /// <summary>
        /// Number of form slots on one template page; FillFormsData numbers slotted fields from 1
        /// up to this value.
        /// </summary>
        public const int FORMS_PER_PAGE = 3;

        /// <summary>
        /// Keeps the items whose runtime type implements I_1099_PATR, in input order; a null entry
        /// makes q.GetType() throw a NullReferenceException.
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
            // Stops here when nothing matched, so no empty PDF is produced.
            if (printableForms.Count == 0)
                throw new Exception("No printable forms found");
            
            List<List<FieldData>> formsData = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                // Expects every filtered item to be a _1099_PATR; for any other implementation of
                // the interface the as-cast gives null and the call throws.
                formsData.Add((form as _1099_PATR).ToFieldData());
            }            
            // How pages are grouped depends on FormKind, while the Generate constructor below gets
            // its own flag from PrintType.
            List<List<FieldData>> pages = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.ONE_RECIPIENT_PER_PAGE);
            
            var assembly = Assembly.GetExecutingAssembly();
            var stream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            
            Generate generator = new Generate(stream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.MULTIPLE_FORMS_PER_PAGE);
            foreach (var page in pages)
            {
                generator.ApplyDataToPage(page);
            }
            // Generate saves to a file path, so the PDF goes through a temporary file. Its bytes
            // are copied into memory before the file is deleted, so the returned stream does not
            // depend on the file.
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

            List<string> tempFiles = generator.SaveToFiles();
            Render render = new Render(tempFiles, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }

        /// <summary>
        /// Builds one field list per output page. With sameRecipientPerPage, each recipient fills
        /// every slot of its own page: with 3 slots, a field named "X#" becomes "X#1", "X#2" and
        /// "X#3", and fields without "#" are added three times unchanged. Otherwise recipients fill
        /// the slots in turn and a page closes after every third: four recipients give one page
        /// with slots 1 to 3 and a second page with slot 1 only.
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
                        slot = 0;
                        // A new list is created instead of clearing page, because the finished
                        // page is already referenced from arrangedData and clearing it would empty
                        // that entry too.
                        page = new List<FieldData>();
                    }

                    slot++;
                }
                // Adds the last, partly filled page; when the recipient count is a multiple of the
                // page size, page is empty here and nothing more is added.
                if (page.Count > 0)
                {
                    arrangedData.Add(page);
                }
                
            }

            return arrangedData;
        }
    }
}
