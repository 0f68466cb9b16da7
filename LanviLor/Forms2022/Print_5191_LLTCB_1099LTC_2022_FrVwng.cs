/*
 * Produces 1099-LTC output from an embedded PDF template with one form per page, returning it
 * either as an in-memory PDF stream or as saved files handed to Render for printing. Both public
 * methods run the same pipeline: type filtering in ExtractOperableItems, field extraction through
 * ToFieldData, page grouping in FillFormsData, and then applying each page in order to a Generate
 * built from the template. Since a page holds one slot, the form kind makes no difference to the
 * pages produced.
 */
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
    [FormType("1099-LTC"), FormYear(2022), Print("5191_LLTCB-1099LTC-2022-FrVwng.pdf")]
    public class Print_5191_LLTCB_1099LTC_2022_FrVwng : IPrint
    {
        /// <summary>
        /// Exact manifest resource name of this template; a mismatch makes
        /// GetManifestResourceStream return null, and that null is what reaches Generate.
        /// </summary>
        public const string RESOURCE_NAME = "5d692332-1144-425b-a24a-1b6e6fc16f04";

        /// <summary>
        /// One slot per page means each recipient gets exactly one page, and '#' field names always
        /// end in 1.
        /// </summary>
        public const int FORMS_PER_PAGE = 1;

        /// <summary>
        /// Returns, in their original order, the objects assignable to I_1099_LTC and ignores
        /// everything else; elements must be non-null because GetType is called on each.
        /// </summary>
        public List<I_1099_LTC> ExtractOperableItems(List<object> objects)
        {
            var formType = typeof(I_1099_LTC);
            return objects.Where(q => formType.IsAssignableFrom(q.GetType())).Select(q => (I_1099_LTC)q).ToList();
        }

        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            var printableForms = ExtractOperableItems(forms);

            // Throws before the template is loaded when nothing qualifies.
            if (printableForms.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            List<List<FieldData>> formsData = new List<List<FieldData>>();
            foreach (I_1099_LTC form in printableForms)
            {
                // The as cast returns null for any I_1099_LTC implementation other than _1099_LTC,
                // so only that class can supply field data here.
                formsData.Add((form as _1099_LTC).ToFieldData());
            }
            // In Original kind each recipient's fields are copied numberOfFormsPerPage times (here
            // once); otherwise recipients are packed one per page.
            List<List<FieldData>> pages = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Original);


            var assembly = Assembly.GetExecutingAssembly();
            Stream stream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            Generate generator = new Generate(stream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Centered);
            foreach (var page in pages)
            {
                generator.ApplyDataToPage(page);
            }
            // The PDF goes through a temporary file, is loaded into a MemoryStream positioned at
            // the start, and the file is deleted before the stream is returned.
            var tempFile = Path.GetTempFileName();
            generator.Save(tempFile);
            var outputStream = new MemoryStream(File.ReadAllBytes(tempFile));
            outputStream.Position = 0;
            File.Delete(tempFile);
            return outputStream;
        }

        public void Print(List<object> forms, PrintParameters parameters)
        {
            var printableForms = ExtractOperableItems(forms);

            if (printableForms.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            List<List<FieldData>> formsData = new List<List<FieldData>>();
            foreach (I_1099_LTC form in printableForms)
            {
                formsData.Add((form as _1099_LTC).ToFieldData());
            }
            List<List<FieldData>> pages = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Original);


            var assembly = Assembly.GetExecutingAssembly();
            Stream stream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            Generate generator = new Generate(stream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Centered);
            foreach (var page in pages)
            {
                generator.ApplyDataToPage(page);
            }
            var pdfFiles = generator.SaveToFiles();
            Render render = new Render(pdfFiles, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }


        #region Pdf Utils
        /// <summary>
        /// Clones every field so the caller's lists stay unchanged, and appends the slot index to
        /// names containing '#' so each copy of the fields has distinct names on the page.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            List<List<FieldData>> finalData = new List<List<FieldData>>();
            if (sameRecipientPerPage)
            {
                foreach (List<FieldData> recipient in data)
                {
                    List<FieldData> pageData = new List<FieldData>();
                    for (int i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        foreach (FieldData field in recipient)
                        {
                            var clonedField = field.Clone();
                            if (clonedField.Name.Contains("#"))
                                clonedField.Name += i;
                            pageData.Add(clonedField);
                        }
                    }
                    finalData.Add(pageData);
                }
            }
            else
            {
                // For three recipients at one per page, each turns slot 1 >= 1 true, flushes its
                // own page, and resets the counter.
                int slot = 1;
                List<FieldData> pageData = new List<FieldData>();
                foreach (List<FieldData> recipient in data)
                {
                    foreach (FieldData field in recipient)
                    {
                        var clonedField = field.Clone();
                        if (clonedField.Name.Contains("#"))
                            clonedField.Name += slot;
                        pageData.Add(clonedField);
                    }
                    if (slot >= numberOfFormsPerPage)
                    {
                        finalData.Add(pageData);
                        // The following slot++ raises this back to 1 before the next recipient.
                        slot = 0;
                        pageData = new List<FieldData>();
                    }
                    slot++;
                }
                // A non-empty leftover page is kept; with one slot per page nothing is left over
                // here.
                if (pageData.Count > 0)
                    finalData.Add(pageData);
            }

            return finalData;
        }
        #endregion
    }
}
