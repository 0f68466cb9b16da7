using System;
using System.IO;
using System.Linq;
using System.Reflection;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;
using System.Collections.Generic;

namespace LanviLor.Forms2022
{
    /// <summary>
    /// Printer for the 1099-CAP output template, with three form slots per page.
    /// </summary>
    [FormType("1099-CAP")]
    [FormYear(2022)]
    [Print("5197_LCAPA-1099CAP-2022-OUTPUT.pdf")]
    public class Print_5197_LCAPA_1099CAP_2022_OUTPUT : IPrint
    {
        public const string RESOURCE_NAME = "7bdd5f40-bb31-4abc-8536-802bbc7099a8";
        /// <summary>
        /// Three per page: combined mode writes three copies of each recipient, with '#' fields
        /// suffixed 1 to 3. The other mode groups recipients in threes.
        /// </summary>
        public const int FORMS_PER_PAGE = 3;

        public List<I_1099_CAP> ExtractOperableItems(List<object> objects)
        {
            var formType = typeof(I_1099_CAP);
            return objects.Where(q => formType.IsAssignableFrom(q.GetType())).Select(q => (I_1099_CAP)q).ToList();
        }

        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            List<I_1099_CAP> printableForms = ExtractOperableItems(forms);

            if (printableForms.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            var formsData = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                formsData.Add((form as RalriTo.Forms2022._1099_CAP).ToFieldData());
            }
            // Combined mode gives one page per recipient. Otherwise there are ceil(n/3) pages, so
            // 5 recipients give 2 pages.
            var pages = FillFormsData(formsData, FORMS_PER_PAGE, (parameters.FormKind == PrintParameters.FormKindEnum.Combined));

            Assembly assembly = Assembly.GetExecutingAssembly();
            // Load tax form from resource stream
            var baseStream = assembly.GetManifestResourceStream(RESOURCE_NAME);

            Generate generator = new Generate(baseStream, parameters.IsDraft, (parameters.PrintType == PrintParameters.PrintTypeEnum.Copy));
            foreach (var page in pages)
            {
                generator.ApplyDataToPage(page);
            }

            // The temp file is deleted only after its bytes are copied into the MemoryStream.
            var tempFile = Path.GetTempFileName();

            generator.Save(tempFile);
            var ms = new MemoryStream(File.ReadAllBytes(tempFile));
            ms.Position = 0;
            File.Delete(tempFile);

            return ms;
        }
        
        /// <summary>
        /// Sends the filled pages to the printer, using the offsets for pre-printed paper.
        /// </summary>
        public void Print(List<object> forms, PrintParameters parameters)
        {
            List<I_1099_CAP> printableForms = ExtractOperableItems(forms);

            if (printableForms.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            var formsData = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                formsData.Add((form as RalriTo.Forms2022._1099_CAP).ToFieldData());
            }
            var pages = FillFormsData(formsData, FORMS_PER_PAGE, (parameters.FormKind == PrintParameters.FormKindEnum.Combined));

            Assembly assembly = Assembly.GetExecutingAssembly();
            // Load tax form from resource stream
            var baseStream = assembly.GetManifestResourceStream(RESOURCE_NAME);

            Generate generator = new Generate(baseStream, parameters.IsDraft, (parameters.PrintType == PrintParameters.PrintTypeEnum.Copy));
            foreach (var page in pages)
            {
                generator.ApplyDataToPage(page);
            }
            
            List<string> files = generator.SaveToFiles();

            Render renderer = new Render(files, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            renderer.PrintPdf();
        }

        /// <summary>
        /// We have to somehow combine the data so that each form is just appended after the previous one
        /// The problem is that we have duplicated field names for example Name fields etc
        /// We would be changing the name of the duplicated fields instead of Name to Name1 etc
        /// </summary>
        /// <param name="data"></param>
        /// <param name="numberOfFormsPerPage"></param>
        /// <returns></returns>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            // Each page has numberOfFormsPerPage forms on it
            // Each form may have multiple copies on the same page for each of the recipient
            // The form is not changed in any way. 
            var res = new List<List<FieldData>>();
            // The fields have to be named appropriately though, since there definetly will be multiple fields withr the same name
            if (sameRecipientPerPage)
            {
                // Fill out all the copies for one recipient first
                foreach (var recipient in data)
                {
                    var copyPage = new List<FieldData>();
                    for (int i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        foreach (var field in recipient)
                        {
                            var clone = field.Clone();
                            if (clone.Name.Contains("#"))
                            {
                                // The suffix is the copy index 1 to 3, matching the template's
                                // numbered fields.
                                clone.Name = clone.Name + i;
                            }
                            copyPage.Add(clone);                            
                        }
                    }
                    res.Add(copyPage);
                }
            } else
            {
                // Fill out one of each recipient and start again
                int slot = 1;
                List<FieldData> currentPage = new List<FieldData>();
                foreach (var recipient in data)
                {
                    foreach (var field in recipient)
                    {
                        var clone = field.Clone();
                        if (clone.Name.Contains("#"))
                        {
                            // The suffix is the recipient's slot on this page, not its position in
                            // the whole list.
                            clone.Name = clone.Name + slot;
                        }
                        currentPage.Add(clone);
                    }
                    // slot is set to 0 and then incremented, so the next recipient starts at
                    // slot 1 on a new page.
                    if (slot >= numberOfFormsPerPage)
                    {
                        res.Add(currentPage);
                        slot = 0;
                        currentPage = new List<FieldData>();
                    }

                    slot++;
                }
                // Keeps a last page holding fewer than three recipients.
                if (currentPage.Count != 0)
                {
                    res.Add(currentPage);
                }
            }
            return res;
        }
    }
}
