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
    /// Printer for this 1099-CAP backer template. FORMS_PER_PAGE is 0, so FillFormsData puts no
    /// recipient fields on a combined page and starts a new page after every recipient otherwise.
    /// </summary>
    [FormType("1099-CAP")]
    [FormYear(2022)]
    [Print("5198_LCAPB-1099CAP-2022-Backer.pdf")]
    public class Print_5198_LCAPB_1099CAP_2022_Backer : IPrint
    {
        public const string RESOURCE_NAME = "f3a985c4-6be9-43b8-b211-023d314281ff";
        /// <summary>
        /// With 0, the combined loop runs no copies and each recipient gives an empty page. In the
        /// other mode slot &gt;= 0 is always true, so each recipient gets a page of its own.
        /// </summary>
        public const int FORMS_PER_PAGE = 0;

        public List<I_1099_CAP> ExtractOperableItems(List<object> objects)
        {
            var formType = typeof(I_1099_CAP);
            // Forms that don't implement I_1099_CAP are dropped silently. A null element throws
            // here, because GetType is called on it.
            return objects.Where(q => formType.IsAssignableFrom(q.GetType())).Select(q => (I_1099_CAP)q).ToList();
        }

        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            // The check below only ensures at least one I_1099_CAP exists. The cast to _1099_CAP
            // can still yield null for another implementation, and ToFieldData would then throw.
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
            // Combined puts every copy of one recipient on a page. Otherwise pages are filled with
            // successive recipients.
            var pages = FillFormsData(formsData, FORMS_PER_PAGE, (parameters.FormKind == PrintParameters.FormKindEnum.Combined));

            Assembly assembly = Assembly.GetExecutingAssembly();
            // Load tax form from resource stream
            var baseStream = assembly.GetManifestResourceStream(RESOURCE_NAME);

            // The last argument is true only for PrintTypeEnum.Copy. IsDraft is passed through
            // unchanged.
            Generate generator = new Generate(baseStream, parameters.IsDraft, (parameters.PrintType == PrintParameters.PrintTypeEnum.Copy));
            foreach (var page in pages)
            {
                generator.ApplyDataToPage(page);
            }

            // Save writes to a path, so the PDF goes through a temp file. It is read fully into
            // memory before the delete, so the returned stream does not depend on the file.
            var tempFile = Path.GetTempFileName();

            generator.Save(tempFile);
            var ms = new MemoryStream(File.ReadAllBytes(tempFile));
            // Rewinds to the start so callers read the whole PDF.
            ms.Position = 0;
            File.Delete(tempFile);

            return ms;
        }
        
        /// <summary>
        /// Same page building as PrintToPDF, but the pages go to per-page files and then to the
        /// printer. The pre-printed offsets only affect this path.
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
                    // Each page holds all copies of one recipient. Copy i renames every '#' field
                    // to end in i, so with 3 per page "Name#" becomes "Name#1", "Name#2" and
                    // "Name#3".
                    var copyPage = new List<FieldData>();
                    for (int i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        foreach (var field in recipient)
                        {
                            var clone = field.Clone();
                            // Only names containing '#' get a slot number. Other fields are added
                            // once per copy under the same name.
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
                // slot is the 1-based position of the current recipient on the page. It resets to 0
                // and then increments to 1 when a page is closed.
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
                    // A page is emitted once it holds numberOfFormsPerPage recipients. With 3 per
                    // page and 7 recipients, the pages hold 3, 3 and 1.
                    if (slot >= numberOfFormsPerPage)
                    {
                        res.Add(currentPage);
                        slot = 0;
                        currentPage = new List<FieldData>();
                    }

                    slot++;
                }
                // Flushes a partly filled last page. The Count check avoids adding an empty page
                // when the recipients divide evenly.
                if (currentPage.Count != 0)
                {
                    res.Add(currentPage);
                }
            }
            return res;
        }
    }
}
