/*
 * Fills the embedded 2022 template for form 5498 with two forms per page, then either returns the
 * result as a PDF stream or prints it through Render. PrintToPDF and Print share one path:
 * ExtractOperableItems filters the input, and each form's ToFieldData list is collected in order.
 * FillFormsData then groups and renames those fields per page, and a Generate built from the
 * template receives the pages in order. Only the final output step differs.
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
    [Print("5170_L58A-5498-2022-OUTPUT.pdf")]
    public class Print_5170_L58A_5498_2022_OUTPUT : IPrint
    {
        public const string RESOURCE_NAME = "d0cbb649-3810-431c-9028-b05357048b86";
        public const int FORMS_PER_PAGE = 2;

        /// <summary>
        /// Keeps, in input order, the entries whose runtime type is assignable to I_5498; GetType
        /// is called on each entry, so entries must not be null.
        /// </summary>
        public List<I_5498> ExtractOperableItems(List<object> objects)
        {
            var formType = typeof(I_5498);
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

            // The Single form kind puts copies of one recipient on each page; any other kind packs
            // successive recipients onto shared pages.
            var filledData = FillFormsData(data,  FORMS_PER_PAGE, (parameters.FormKind == PrintParameters.FormKindEnum.Single));
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            Stream input = assembly.GetManifestResourceStream(RESOURCE_NAME);

            var generator = new Generate(input, parameters.IsDraft, (parameters.PrintType == PrintParameters.PrintTypeEnum.PrePrinted));
            
            foreach (var page in filledData)
                generator.ApplyDataToPage(page);

            var tempFile = System.IO.Path.GetTempFileName();
            generator.Save(tempFile);

            // The bytes are read into memory before the temporary file is deleted, so the returned
            // stream does not depend on that file.
            var outStream = new MemoryStream(File.ReadAllBytes(tempFile));
            outStream.Position = 0;

            System.IO.File.Delete(tempFile);
            return outStream;
        }

        /// <summary>
        /// Prepares pages exactly as PrintToPDF does, then hands the saved files to Render with the
        /// pre-printed position and size offsets.
        /// </summary>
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

            var files = generator.SaveToFiles();
            var renderer = new Render(files, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            renderer.PrintPdf();
       
        }

        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data,  int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            var pages = new List<List<FieldData>>();

            if (sameRecipientPerPage)
            {
                /*
                 * A, A, A
                 */
                foreach (var recipient in data)
                {
                    // Single mode makes one page per recipient holding numberOfFormsPerPage
                    // copies; with 2 per page, a field 'Box#' appears as 'Box#1' and 'Box#2',
                    // while a field without '#' is added twice unchanged.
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

                    // Trace with 2 per page and recipients A, B, C: A gets suffix 1 and slot
                    // becomes 2; B gets 2 and closes page [A, B]; C gets 1 and stays on the open
                    // page, which is flushed after the loop.
                    if (slot >= numberOfFormsPerPage)
                    {
                        pages.Add(page);
                        // Set to 0 because the slot++ below runs after every recipient, returning
                        // it to 1 for the next page.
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
