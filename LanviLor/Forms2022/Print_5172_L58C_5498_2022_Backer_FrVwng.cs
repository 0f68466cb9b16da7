/*
 * Fills the embedded 2022 template for form 5498 with one form per page, then either returns it as
 * a PDF stream or prints it through Render. Both public methods filter the input with
 * ExtractOperableItems, collect each form's ToFieldData list, let FillFormsData lay the fields out
 * per page, and apply the pages in order to a Generate built from the template. PrintToPDF then
 * copies a temporary file into memory, while Print passes saved files and the pre-printed offsets
 * to Render.
 */
namespace LanviLor.Forms2022
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;

    using FireFormCode;
    using FireFormInterfaces;
    using FireFormInterfaces.Forms2022;

    [FormType("5498")]
    [FormYear(2022)]
    [Print("5172_L58C-5498-2022-Backer-FrVwng.pdf")]
    public class Print_5172_L58C_5498_2022_Backer_FrVwng : IPrint
    {
        public const string RESOURCE_NAME = "c6411458-f8e5-4d1a-97cb-0f6e951a89ff";
        /// <summary>
        /// With one slot per page, FillFormsData gives every form its own page and appends '1' to
        /// each '#' field, whichever form kind is requested.
        /// </summary>
        public const int FORMS_PER_PAGE = 1;

        public List<I_5498> ExtractOperableItems(List<object> objects)
        {
            var formType = typeof(I_5498);
            // Input order is kept and non-5498 entries are dropped silently; a null entry throws
            // at GetType.
            return objects.Where(q => formType.IsAssignableFrom(q.GetType())).Select(q => (I_5498)q).ToList();
        }

        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            var operableForms = ExtractOperableItems(forms);
            if (operableForms.Count == 0)
                throw new Exception("No printable forms found");

            var data = new List<List<FieldData>>();
            foreach (var form in operableForms)
            {
                data.Add((form as RalriTo.Forms2022._5498).ToFieldData());
            }

            var filledData = FillFormsData(data,  FORMS_PER_PAGE, (parameters.FormKind == PrintParameters.FormKindEnum.Single));
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            // The template bytes come from the manifest resource named by RESOURCE_NAME in this
            // assembly.
            Stream input = assembly.GetManifestResourceStream(RESOURCE_NAME);

            // IsDraft and the pre-printed choice are passed to Generate unchanged.
            var generator = new Generate(input, parameters.IsDraft, (parameters.PrintType == PrintParameters.PrintTypeEnum.PrePrinted));
            
            foreach (var page in filledData)
                generator.ApplyDataToPage(page);

            // Generate saves to a path, so the PDF passes through a temporary file that is deleted
            // once its bytes are in memory.
            var tempFile = System.IO.Path.GetTempFileName();
            generator.Save(tempFile);

            var outStream = new MemoryStream(File.ReadAllBytes(tempFile));
            outStream.Position = 0;

            System.IO.File.Delete(tempFile);
            return outStream;
        }

        public void Print(List<object> forms, PrintParameters parameters)
        {
            var operableForms = ExtractOperableItems(forms);
            if (operableForms.Count == 0)
                throw new Exception("No printable forms found");

            var data = new List<List<FieldData>>();
            foreach (var form in operableForms)
            {
                data.Add((form as RalriTo.Forms2022._5498).ToFieldData());
            }

            var filledData = FillFormsData(data, FORMS_PER_PAGE, (parameters.FormKind == PrintParameters.FormKindEnum.Single));
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            Stream input = assembly.GetManifestResourceStream(RESOURCE_NAME);

            var generator = new Generate(input, parameters.IsDraft, (parameters.PrintType == PrintParameters.PrintTypeEnum.PrePrinted));

            foreach (var page in filledData)
                generator.ApplyDataToPage(page);

            // Print saves the pages as files and passes them to Render with the pre-printed
            // position and size offsets.
            var files = generator.SaveToFiles();
            var renderer = new Render(files, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            renderer.PrintPdf();
       
        }

        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data,  int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            var pages = new List<List<FieldData>>();

            // Here both branches give the same pages: the single branch loops once with i = 1, and
            // the other branch closes the page after every recipient, so forms A, B give pages [A
            // as 1] and [B as 1].
            if (sameRecipientPerPage)
            {
                /*
                 * A, A, A
                 */
                foreach (var recipient in data)
                {
                    var page = new List<FieldData>();

                    //how many times this needs to be repeated
                    for (int i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        foreach (var field in recipient)
                        {
                            var clone = field.Clone();
                            if (clone.Name.Contains("#"))
                                clone.Name += i;

                            page.Add(clone);
                        }
                    }
                    pages.Add(page);
                }
            }
            else
            {
                /*
                 * A, B, A, B
                 */

                //this is the position of the form on the current page
                int slot = 1;
                List<FieldData> page = new List<FieldData>();

                foreach (var recipient in data)
                {
                    foreach (var field in recipient)
                    {
                        var clone = field.Clone();
                        if (clone.Name.Contains("#"))
                            clone.Name += slot;

                        page.Add(clone);
                    }

                    if (slot >= numberOfFormsPerPage)
                    {
                        pages.Add(page);
                        // Reset to 0 so that the slot++ which follows restores 1 before the next
                        // recipient.
                        slot = 0;
                        page = new List<FieldData>();
                    }

                    slot++;
                }

                if (page.Count > 0)
                    pages.Add(page);
            }

            return pages;
        }
    }
}
