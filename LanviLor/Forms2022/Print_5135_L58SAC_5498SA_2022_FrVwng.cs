/*
 * Fills an embedded 5498-SA template with form data and either returns the PDF as a stream or
 * prints it. Input objects are filtered to the 5498-SA interface, each is converted to FieldData,
 * and FillFormsData groups them into pages that Generate applies one page at a time. PrintToPDF
 * ends by saving one file and loading it into memory. Print instead saves several files and hands
 * their paths to Render along with the pre-printed offsets from the parameters.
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
    [Print("5135_L58SAC-5498SA-2022-FrVwng.pdf")]
    public class Print_5135_L58SAC_5498SA_2022_FrVwng : IPrint
    {
        /// <summary>
        /// Manifest resource name under which the PDF template is embedded in this assembly.
        /// </summary>
        public const string RESOURCE_NAME = "2c6b6912-e46d-4b56-ab34-d819b0cbc54f";
        /// <summary>
        /// Copies per page; at 1, both branches of FillFormsData yield one page per form, with '#'
        /// fields suffixed 1.
        /// </summary>
        public const int FORMS_PER_PAGE = 1;


        /// <summary>
        /// The type test uses the runtime type of each object, so subclasses and any other
        /// implementers of I_5498_SA are kept.
        /// </summary>
        public List<I_5498_SA> ExtractOperableItems(List<object> objects)
        {
            var formType = typeof(I_5498_SA);
            return objects.Where(q => formType.IsAssignableFrom(q.GetType())).Select(q => (I_5498_SA)q).ToList();
        }
        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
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
            // The draft flag and the high-resolution choice come straight from the parameters, and
            // the template stream is handed to the generator.
            Generate generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.HighRes);

            foreach (var fieldData in pages)
            {
                generator.ApplyDataToPage(fieldData);
            }

            var tempFile = System.IO.Path.GetTempFileName();
            generator.Save(tempFile);

            var ms = new MemoryStream(System.IO.File.ReadAllBytes(tempFile));
            // Rewinds so the caller reads the PDF from its first byte.
            ms.Position = 0;
            System.IO.File.Delete(tempFile);
            return ms;
        }

        public void Print(List<object> forms, PrintParameters parameters)
        {
            // Print repeats the same preparation as PrintToPDF, so a change to filtering or paging
            // must be made in both methods.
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

            // Unlike PrintToPDF, the output is left as a list of files that Render consumes,
            // adjusted by the pre-printed offset and size offset.
            List<string> fileList = generator.SaveToFiles();
            Render render = new Render(fileList, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }
        /// <summary>
        /// Returns one field list per page. Only names containing '#' are numbered, so fields
        /// without it repeat unchanged when several copies share a page.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            List<List<FieldData>> pages = new List<List<FieldData>>();

            if (sameRecipientPerPage)
            {
                foreach (var recipient in data)
                {
                    var page = new List<FieldData>();
                    // Each recipient is copied into every slot, numbered 1 through
                    // numberOfFormsPerPage, so one page shows the same form several times.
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
                        // Reset to 0 because the increment below brings the next form back to slot
                        // 1.
                        slot = 0;
                        page = new List<FieldData>();
                    }
                    slot++;
                }

                // Skipped when the last page closed exactly, which avoids adding an empty trailing
                // page.
                if(page.Count > 0)
                    pages.Add(page);

            }
            return pages;
        }
    }
}
