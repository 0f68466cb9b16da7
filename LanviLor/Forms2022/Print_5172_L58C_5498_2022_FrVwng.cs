/*
 * Fills the embedded 2022 template for form 5498 with one form per page and returns a PDF stream
 * or prints through Render. Both public methods run the same preparation: filter to 5498 forms,
 * gather each form's field list, build per-page lists in FillFormsData and apply them in order to
 * a Generate created from the template. Afterwards PrintToPDF reads a temporary file into memory,
 * and Print sends saved files with the pre-printed offsets to Render.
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
    /// template bytes come from RESOURCE_NAME.
    /// </summary>
    [FormType("5498")]
    [FormYear(2022)]
    [Print("5172_L58C-5498-2022-FrVwng.pdf")]
    public class Print_5172_L58C_5498_2022_FrVwng : IPrint
    {
        public const string RESOURCE_NAME = "87e92170-07a8-4be5-9ed2-a7ebcf2c6542";
        public const int FORMS_PER_PAGE = 1;

        /// <summary>
        /// Returns, in input order, the entries whose runtime type is assignable to I_5498; since
        /// GetType is called on each one, entries must not be null.
        /// </summary>
        public List<I_5498> ExtractOperableItems(List<object> objects)
        {
            var formType = typeof(I_5498);
            return objects.Where(q => formType.IsAssignableFrom(q.GetType())).Select(q => (I_5498)q).ToList();
        }

        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            var operableForms = ExtractOperableItems(forms);
            // Input holding no 5498 forms is rejected before any template is loaded.
            if (operableForms.Count == 0)
                throw new Exception("No printable forms found");

            var data = new List<List<FieldData>>();
            foreach (var form in operableForms)
            {
                data.Add((form as RalriTo.Forms2022._5498).ToFieldData());
            }

            // FORMS_PER_PAGE is 1, so the form kind flag chosen here does not change the pages
            // FillFormsData returns.
            var filledData = FillFormsData(data,  FORMS_PER_PAGE, (parameters.FormKind == PrintParameters.FormKindEnum.Single));
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            Stream input = assembly.GetManifestResourceStream(RESOURCE_NAME);

            var generator = new Generate(input, parameters.IsDraft, (parameters.PrintType == PrintParameters.PrintTypeEnum.PrePrinted));
            
            foreach (var page in filledData)
                generator.ApplyDataToPage(page);

            var tempFile = System.IO.Path.GetTempFileName();
            generator.Save(tempFile);

            // The caller gets an in-memory copy positioned at 0, independent of the temporary file
            // deleted below.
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
                            // so every slot starts from the name as it is in data.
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

                    // With one slot per page this is true after every recipient, so each form
                    // closes its own page with its '#' fields ending in 1.
                    if (slot >= numberOfFormsPerPage)
                    {
                        pages.Add(page);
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
