/*
 * Fills the embedded 1099-SA template from a list of mixed objects and returns a PDF stream or
 * passes the result to a renderer. Both entry points keep the I_1099_SA items, convert each one to
 * FieldData, group the results into pages with FillFormsData, and apply each page to a Generate
 * built from the template. FORMS_PER_PAGE is 0, so the grouping produces one page per recipient in
 * either mode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using RalriTo.Forms2022;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;

namespace LanviLor.Forms2022
{
    /// <summary>
    /// The attributes record form type, year and a PDF file name, but the template actually loaded
    /// is the embedded resource named by RESOURCE_NAME.
    /// </summary>
    [FormType("1099-SA")]
    [FormYear(2022)]
    [Print("5124_LSAA_B-1099SA-2022-Backer.pdf")]
    public class Print_5124_LSAA_B_1099SA_2022_Backer : IPrint
    {
        public const string RESOURCE_NAME = "43eb20d9-8537-4f0f-af74-0cd6d46295a5";
        /// <summary>
        /// With 0 here, same-recipient mode clones no fields, and mixed mode closes a page after
        /// every recipient.
        /// </summary>
        public const int FORMS_PER_PAGE = 0;

        public List<I_1099_SA> ExtractOperableItems(List<object> objects)
        {
            var type = typeof(I_1099_SA);
            // GetType is called on every element, so a null entry in objects throws here.
            return objects.Where(q => type.IsAssignableFrom(q.GetType())).Select(q => (I_1099_SA)q).ToList();
        }

       

        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            var printableForms = ExtractOperableItems(forms);
            if (printableForms.Count == 0) throw new Exception("No printable forms found");

            var data = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                // Each item must be a concrete _1099_SA; any other I_1099_SA implementation
                // becomes null under 'as', and ToFieldData then throws.
                data.Add((form as _1099_SA).ToFieldData());
            }
            var pages = FillFormsData(data, FORMS_PER_PAGE,parameters.FormKind == PrintParameters.FormKindEnum.SameRecipientPerPage);
            
            var assembly = Assembly.GetExecutingAssembly();
            // Returns null if this assembly embeds no resource with that name.
            var resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            var generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Typed);
            foreach (var page in pages)
                generator.ApplyDataToPage(page);

            var temp = Path.GetTempFileName();
            generator.Save(temp);

            // The saved file is read fully into memory so the temp file can be deleted before the
            // stream is returned.
            var outputStream = new MemoryStream(File.ReadAllBytes(temp));
            outputStream.Position = 0;
            File.Delete(temp);
            return outputStream;
        }

        public void Print(List<object> forms, PrintParameters parameters)
        {
            var printableForms = ExtractOperableItems(forms);
            if (printableForms.Count == 0) throw new Exception("No printable forms found");

            var data = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                data.Add((form as _1099_SA).ToFieldData());
            }
            var pages = FillFormsData(data, FORMS_PER_PAGE,parameters.FormKind == PrintParameters.FormKindEnum.SameRecipientPerPage);

            var assembly = Assembly.GetExecutingAssembly();
            var resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            var generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Typed);
            foreach (var page in pages)
                generator.ApplyDataToPage(page);

            var tempFiles = generator.SaveToFiles();

            // Unlike PrintToPDF, output goes through SaveToFiles and Render with the pre-printed
            // offsets, and nothing is returned.
            var render = new Render(tempFiles, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }

        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            var ret = new List<List<FieldData>>();

            // Same-recipient mode clones the fields once per slot. With a slot count of 0 the loop
            // below never runs, so each recipient adds one empty page.
            if (sameRecipientPerPage)
            {
                foreach (var recipient in data)
                {
                    var page = new List<FieldData>();
                    for (var i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        foreach (var fieldData in recipient)
                        {
                            var clone = fieldData.Clone();
                            if (clone.Name.Contains("#"))
                                clone.Name = clone.Name + i;
                            page.Add(clone);
                        }
                    }

                    ret.Add(page);
                }
            }
            else
            {
                // Mixed mode: since slot 1 is already at least 0, every recipient closes its own
                // page, and any name containing '#' gets 1 appended.
                var slot = 1;
                var page = new List<FieldData>();
                foreach (var recipient in data)
                {
                    foreach (var fieldData in recipient)
                    {
                        var clone = fieldData.Clone();
                        if (clone.Name.Contains("#"))
                            clone.Name = clone.Name + slot;
                        page.Add(clone);
                    }

                    // A full page is closed here, and slot is set to 0 so the increment below
                    // restarts it at 1.
                    if (slot >= numberOfFormsPerPage)
                    {
                        ret.Add(page);
                        slot = 0;
                        page = new List<FieldData>();
                    }
                    
                    slot++;
                }

                // A page is added here only if fields remain after the loop; with a slot count of
                // 0 the loop has already closed every page.
                if (page.Count > 0) ret.Add(page);
            }


            return ret;
        }

    }
}
