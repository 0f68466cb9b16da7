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
    /// Printer for the LCAPB backer template variant, with one form per page.
    /// </summary>
    [FormType("1099-CAP")]
    [FormYear(2022)]
    [Print("5198_LCAPB-1099CAP-2022-Backer-FrVwing.pdf")]
    public class Print_5198_LCAPB_1099CAP_2022_Backer_FrVwing : IPrint
    {
        public const string RESOURCE_NAME = "86f59614-01f5-4296-808e-28f4e59885b9";
        /// <summary>
        /// One per page: combined mode writes a single copy with '#' fields suffixed 1. The other
        /// mode puts each recipient on its own page.
        /// </summary>
        public const int FORMS_PER_PAGE = 1;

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
            // Both modes give one page per recipient with the same field names.
            var pages = FillFormsData(formsData, FORMS_PER_PAGE, (parameters.FormKind == PrintParameters.FormKindEnum.Combined));

            Assembly assembly = Assembly.GetExecutingAssembly();
            // Load tax form from resource stream
            var baseStream = assembly.GetManifestResourceStream(RESOURCE_NAME);

            Generate generator = new Generate(baseStream, parameters.IsDraft, (parameters.PrintType == PrintParameters.PrintTypeEnum.Copy));
            foreach (var page in pages)
            {
                generator.ApplyDataToPage(page);
            }

            // Uses a temp file because the generator saves to a path. The bytes are copied into
            // memory before the file is deleted.
            var tempFile = Path.GetTempFileName();

            generator.Save(tempFile);
            var ms = new MemoryStream(File.ReadAllBytes(tempFile));
            ms.Position = 0;
            File.Delete(tempFile);

            return ms;
        }
        
        /// <summary>
        /// Same page building, sent to the printer with the pre-printed paper offsets.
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
                            clone.Name = clone.Name + slot;
                        }
                        currentPage.Add(clone);
                    }
                    // With one per page this is true for every recipient, so the page is emitted
                    // immediately.
                    if (slot >= numberOfFormsPerPage)
                    {
                        res.Add(currentPage);
                        slot = 0;
                        currentPage = new List<FieldData>();
                    }

                    slot++;
                }
                // Never true with one per page, since every page was already added.
                if (currentPage.Count != 0)
                {
                    res.Add(currentPage);
                }
            }
            return res;
        }
    }
}
