/*
 * Turns 5498-SA form objects into a filled PDF built on an embedded template, and either returns
 * it as an in-memory stream or sends it to a printer. PrintToPDF and Print follow the same path.
 * ExtractOperableItems filters the input, each form becomes a list of FieldData, FillFormsData
 * groups those lists into pages, and a Generate instance applies each page to the template. They
 * differ only at the end: PrintToPDF saves one file and reads it back, while Print saves to
 * several files and passes them to Render.
 */
using RalriTo.Forms2022;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace LanviLor.Forms2022
{
    [FormType("5498-SA")]
    [FormYear(2022)]
    [Print("5135_L58SAC-5498SA-2022-Backer-FrVwing.pdf")]
    public class Print_5135_L58SAC_5498SA_2022_Backer_FrVwing : IPrint
    {
        /// <summary>
        /// Name of the manifest resource in the executing assembly that holds the PDF template;
        /// both output methods load it.
        /// </summary>
        public const string RESOURCE_NAME = "28981fbc-b01f-42f6-a1c7-da85b90ef7f2";
        /// <summary>
        /// Number of form copies placed on one page; with the value 1, each recipient fills one
        /// page and every field name containing '#' gets the suffix 1.
        /// </summary>
        public const int FORMS_PER_PAGE = 1;


        /// <summary>
        /// Keeps only objects whose runtime type implements I_5498_SA, in input order; anything
        /// else is dropped silently rather than raising an error.
        /// </summary>
        public List<I_5498_SA> ExtractOperableItems(List<object> objects)
        {
            var formType = typeof(I_5498_SA);
            return objects.Where(q => formType.IsAssignableFrom(q.GetType())).Select(q => (I_5498_SA)q).ToList();
        }
        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            var operableItems = ExtractOperableItems(forms);

            // An empty result, including input with no 5498-SA objects at all, stops here before
            // the template is opened.
            if (operableItems.Count == 0)
                throw new System.Exception("No printable forms found");

            List<List<FieldData>> formsData = new List<List<FieldData>>();

            foreach (var item in operableItems)
            {
                // The cast expects each item to be the concrete _5498_SA type, since ToFieldData
                // is called on the result.
                formsData.Add((item as _5498_SA).ToFieldData());
            }

            // Recipient copies take the branch that repeats one form across the page; any other
            // form kind packs successive forms into slots.
            var pages = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Recipient);
            var resourceAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            var resourceStream = resourceAssembly.GetManifestResourceStream(RESOURCE_NAME);
            Generate generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.HighRes);

            foreach (var fieldData in pages)
            {
                generator.ApplyDataToPage(fieldData);
            }

            // The generator writes to a path, so the output goes through a temporary file that is
            // read fully into memory and then deleted, leaving the returned stream independent of
            // disk.
            var tempFile = System.IO.Path.GetTempFileName();
            generator.Save(tempFile);

            var ms = new MemoryStream(System.IO.File.ReadAllBytes(tempFile));
            ms.Position = 0;
            System.IO.File.Delete(tempFile);
            return ms;
        }

        public void Print(List<object> forms, PrintParameters parameters)
        {
            var operableItems = ExtractOperableItems(forms);

            if (operableItems.Count == 0)
                throw new System.Exception("No printable forms found");

            List<List<FieldData>> formsData = new List<List<FieldData>>();

            foreach (var item in operableItems)
            {
                formsData.Add((item as _5498_SA).ToFieldData());
            }

            var pages = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Recipient);
            var resourceAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            var resourceStream = resourceAssembly.GetManifestResourceStream(RESOURCE_NAME);
            Generate generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.HighRes);

            foreach (var fieldData in pages)
            {
                generator.ApplyDataToPage(fieldData);
            }

            List<string> fileList = generator.SaveToFiles();
            Render render = new Render(fileList, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }
        /// <summary>
        /// Builds the per-page field lists, cloning each field so that renaming never alters the
        /// lists returned by ToFieldData. In the recipient branch with 2 per page, a field 'Name#'
        /// appears as both 'Name#1' and 'Name#2' on the same page.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            List<List<FieldData>> pages = new List<List<FieldData>>();

            if (sameRecipientPerPage)
            {
                foreach (var recipient in data)
                {
                    var page = new List<FieldData>();
                    for (var i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        foreach (var item in recipient)
                        {
                            var field = item.Clone();
                            if (field.Name.Contains("#"))
                                field.Name += i;
                            page.Add(field);
                        }
                    }
                    pages.Add(page);
                }
            }
            else
            {
                // Slot counts the position on the current page, starting at 1. With 2 per page and
                // forms A, B and C: A takes slot 1, B takes slot 2 and closes the page, and C
                // restarts at slot 1.
                int slot = 1;
                List<FieldData> page = new List<FieldData>();
                foreach (var recipient in data)
                {
                    foreach (var item in recipient)
                    {
                        var field = item.Clone();
                        if (field.Name.Contains("#"))
                            field.Name += slot;
                        page.Add(field);
                    }

                    if (slot >= numberOfFormsPerPage)
                    {
                        pages.Add(page);
                        slot = 0;
                        page = new List<FieldData>();
                    }
                    slot++;
                }

                // Adds a last, partly filled page, such as the one holding only C in that example.
                if(page.Count > 0)
                    pages.Add(page);

            }
            return pages;
        }
    }
}
