/*
 * Produces the one-form-per-page 1099-PATR PDF from an embedded template. ExtractOperableItems
 * selects the usable forms, ToFieldData turns each into field values, and FillFormsData arranges
 * them into per-page lists with numbered slot fields. A Generate built from the resource stream
 * receives each page in order. PrintToPDF returns the result as a memory stream, while Print hands
 * the saved files to Render along with the offsets from PrintParameters.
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
    [Print("5168_LPC-1099PATR-2022-FrVwng.pdf")]
    public class Print_5168_LPC_1099PATR_2022_FrVwng : IPrint
    {
        /// <summary>
        /// Looked up with GetManifestResourceStream on the executing assembly; the name must match
        /// the embedded resource exactly or the stream is null.
        /// </summary>
        public const string RESOURCE_NAME = "1eb5f7bf-7286-436c-8fdd-5b906fcc0895";
        /// <summary>
        /// Drives the slot numbering in FillFormsData; here only slot 1 exists, so one recipient is
        /// printed per page.
        /// </summary>
        public const int FORMS_PER_PAGE = 1;

        /// <summary>
        /// Filters by assignability to I_1099_PATR, so subclasses and other implementers pass as
        /// well; null entries throw because GetType is called on them.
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
            // Throws a plain Exception when the filtered list is empty.
            if (printableForms.Count == 0)
                throw new Exception("No printable forms found");

            List<List<FieldData>> formsData = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                // Each filtered form must actually be a _1099_PATR, since the as-cast yields null
                // otherwise and ToFieldData would throw.
                formsData.Add((form as _1099_PATR).ToFieldData());
            }
            // FormKind picks the grouping mode here, independently of the PrintType flag given to
            // Generate.
            List<List<FieldData>> pages = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.ONE_RECIPIENT_PER_PAGE);
            
            var assembly = Assembly.GetExecutingAssembly();
            var stream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            
            Generate generator = new Generate(stream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.MULTIPLE_FORMS_PER_PAGE);
            foreach (var page in pages)
            {
                generator.ApplyDataToPage(page);
            }
            // Routes the output through a temporary file, because Save takes a path; the file's
            // bytes are copied into memory and the file is deleted.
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

            // Unlike PrintToPDF, this path keeps the saved files and gives their paths to Render,
            // together with PrePrintedOffset and PrePrintedSizeOffset.
            List<string> tempFiles = generator.SaveToFiles();
            Render render = new Render(tempFiles, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }

        /// <summary>
        /// Returns a list of pages, each a flat list of cloned fields whose "#" names end in their
        /// slot number. In the same-recipient branch, each recipient's fields are repeated once per
        /// slot. In the other branch, a page closes when slot reaches the slot count. With a count
        /// of 1, two recipients give two pages, both using suffix 1.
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
                        // Reset together with the new page list below, so the next recipient
                        // starts a fresh page at slot 1 after the increment.
                        slot = 0;
                        page = new List<FieldData>();
                    }

                    slot++;
                }
                // Catches a final page that did not reach the full slot count; an empty list is
                // skipped so no blank page is generated.
                if (page.Count > 0)
                {
                    arrangedData.Add(page);
                }
                
            }

            return arrangedData;
        }
    }
}
