/*
 * Fills the embedded 2022 template for form 5498 with two forms per page, producing either a PDF
 * stream or a print job through Render. Both public methods filter the input, collect each form's
 * field list in input order and let FillFormsData build per-page lists with slot-numbered names.
 * Each page is applied in turn to a Generate built from the template; PrintToPDF copies a
 * temporary file into memory, while Print passes saved files to Render.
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

    /// <summary>
    /// The attributes mark this printer for form type 5498, year 2022 and the named PDF; the
    /// template itself is loaded by RESOURCE_NAME.
    /// </summary>
    [FormType("5498")]
    [FormYear(2022)]
    [Print("5171_L58B-5498-2022-OUTPUT.pdf")]
    public class Print_5171_L58B_5498_2022_OUTPUT : IPrint
    {
        public const string RESOURCE_NAME = "a33dba66-a7f9-482f-9270-a464d06039be";
        public const int FORMS_PER_PAGE = 2;

        public List<I_5498> ExtractOperableItems(List<object> objects)
        {
            var formType = typeof(I_5498);
            return objects.Where(q => formType.IsAssignableFrom(q.GetType())).Select(q => (I_5498)q).ToList();
        }

        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            var operableForms = ExtractOperableItems(forms);
            // Rejects input containing no 5498 forms, so FillFormsData never runs on an empty
            // list.
            if (operableForms.Count == 0)
                throw new Exception("No printable forms found");

            var data = new List<List<FieldData>>();
            foreach (var form in operableForms)
            {
                // Adds one field list per form, in the order ExtractOperableItems returned them;
                // that order decides each form's slot and page.
                data.Add((form as RalriTo.Forms2022._5498).ToFieldData());
            }

            var filledData = FillFormsData(data,  FORMS_PER_PAGE, (parameters.FormKind == PrintParameters.FormKindEnum.Single));
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            Stream input = assembly.GetManifestResourceStream(RESOURCE_NAME);

            var generator = new Generate(input, parameters.IsDraft, (parameters.PrintType == PrintParameters.PrintTypeEnum.PrePrinted));
            
            foreach (var page in filledData)
                generator.ApplyDataToPage(page);

            var tempFile = System.IO.Path.GetTempFileName();
            generator.Save(tempFile);

            var outStream = new MemoryStream(File.ReadAllBytes(tempFile));
            // The caller receives an in-memory copy starting at position 0; the temporary file is
            // removed before returning.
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

            var files = generator.SaveToFiles();
            var renderer = new Render(files, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            renderer.PrintPdf();
       
        }

        /// <summary>
        /// Builds one FieldData list per output page; names containing '#' get the slot number
        /// appended so each copy addresses its own position, and empty data yields no pages.
        /// </summary>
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
                    var page = new List<FieldData>();

                    //how many times this needs to be repeated
                    for (int i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        foreach (var field in recipient)
                        {
                            // The suffix is added to the clone and never assigned back to field,
                            // so the next slot starts from the name as it is in data.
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

                    // Once the page holds numberOfFormsPerPage recipients it is closed; with 2 per
                    // page, recipients A, B, C give pages [A as slot 1, B as slot 2] and [C as
                    // slot 1].
                    if (slot >= numberOfFormsPerPage)
                    {
                        pages.Add(page);
                        slot = 0;
                        page = new List<FieldData>();
                    }

                    slot++;
                }

                // Adds a partly filled last page; when the recipients fill the final page exactly,
                // that page was already added and page is empty here, so no blank page results.
                if (page.Count > 0)
                    pages.Add(page);
            }

            return pages;
        }
    }
}
