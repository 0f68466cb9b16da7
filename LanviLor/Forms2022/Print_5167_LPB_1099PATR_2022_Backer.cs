/*
 * Filters the 1099-PATR records out of a mixed object list and fills an embedded PDF template with
 * them. The result is either returned as an in-memory stream or saved to files and handed to a
 * renderer. Both public methods share one pipeline: ExtractOperableItems filters the list, each
 * record becomes a field list, FillFormsData groups those lists into pages, and every page is
 * applied in order to a generator built from the embedded resource. The class keeps no state
 * between calls; its two constants pick the template and the per-page form count.
 */
using System.Collections.Generic;
using System.Linq;
using RalriTo.Forms2022;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;
using System;
using System.IO;
using System.Reflection;
using LanviLor;

namespace LanviLor.Forms2022
{
    [FormType("1099-PATR")]
    [FormYear(2022)]
    [Print("5167_LPB-1099PATR-2022-Backer.pdf")]
    public class Print_5167_LPB_1099PATR_2022_Backer : IPrint
    {
        /// <summary>
        /// Manifest resource name of the template; both output methods load it through
        /// GetManifestResourceStream, so it must match the embedded resource name exactly.
        /// </summary>
        public const string RESOURCE_NAME = "7dd06b98-d16a-42b3-93a5-9b9d3e3eab5a";
        /// <summary>
        /// With 0, the mixed-form branch of FillFormsData closes a page after every form, so each
        /// form gets its own page and its "#" fields all end in 1.
        /// </summary>
        public const int FORMS_PER_PAGE = 0;

        /// <summary>
        /// Keeps the items whose runtime type implements I_1099_PATR, in input order, and drops the
        /// rest without error; a null entry makes q.GetType() throw.
        /// </summary>
        public List<I_1099_PATR> ExtractOperableItems(List<object> objects)
        {
            //run through all the items and separat whats printable here from whats not 
            var type = typeof(I_1099_PATR);
            return objects.Where(q => type.IsAssignableFrom(q.GetType())).Select(q=> (I_1099_PATR)q).ToList(); 
        }

        public System.IO.Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            //extract data
            var printableForms = ExtractOperableItems(forms);
            // Input with no matching items stops here, before any template is loaded or any file
            // is written.
            if (printableForms.Count == 0) throw new System.Exception("No printable forms found");
            List<List<FieldData>> fieldsList = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                // ToFieldData belongs to the concrete _1099_PATR class, so each interface
                // reference is cast back to it; this gives one field list per form, in input
                // order.
                fieldsList.Add((form as _1099_PATR).ToFieldData());
            }
            // Recipient copies repeat one form on each page; every other form kind places
            // different forms in successive slots.
            var pages = FillFormsData(fieldsList, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.RecipientCopy);

            //print to stream
            var assembly = Assembly.GetExecutingAssembly();
            var resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            var generator = new Generate(resourceStream, parameters.IsDraft, (parameters.PrintType == PrintParameters.PrintTypeEnum.Web));
            foreach (var page in pages)
            {
                generator.ApplyDataToPage(page);
            }
            var tempFile = System.IO.Path.GetTempFileName();
            generator.Save(tempFile);
            //turn into safe memory stream 
            MemoryStream outputStream = new MemoryStream(System.IO.File.ReadAllBytes(tempFile));
            // The PDF bytes were copied into memory, so the returned stream does not depend on the
            // temp file deleted next; the position is reset so reading starts at the first byte.
            outputStream.Position = 0;
            System.IO.File.Delete(tempFile);
            return outputStream;
        }

        /// <summary>
        /// Follows the same steps as PrintToPDF up to applying the pages, but writes through
        /// SaveToFiles and passes the paths, with the parameters' pre-printed offset and size
        /// offset, to Render; nothing is returned.
        /// </summary>
        public void Print(List<object> forms, PrintParameters parameters)
        {
            //extract data
            var printableForms = ExtractOperableItems(forms);
            if (printableForms.Count == 0) throw new System.Exception("No printable forms found");
            List<List<FieldData>> fieldsList = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                fieldsList.Add((form as _1099_PATR).ToFieldData());
            }
            var pages = FillFormsData(fieldsList, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.RecipientCopy);

            //print to file 
            var assembly = Assembly.GetExecutingAssembly();
            var resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            var generator = new Generate(resourceStream, parameters.IsDraft, (parameters.PrintType == PrintParameters.PrintTypeEnum.Web));
            foreach (var page in pages)
            {
                generator.ApplyDataToPage(page);
            }
            var paths = generator.SaveToFiles();
            //print to printer
            var render = new Render(paths, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }

        /// <summary>
        /// Any field whose name contains "#" gets the slot number appended, e.g. "Box#" in slot 2
        /// becomes "Box#2", so the copies on one page have distinct names; other names are copied
        /// unchanged.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            List<List<FieldData>> output = new List<List<FieldData>>();
            // Each form yields exactly one page holding numberOfFormsPerPage copies of its fields,
            // numbered from 1.
            if (sameRecipientPerPage)
            {
                //here we have multiple formsets per page, all the same
                foreach (var recipient in data)
                {
                    var page = new List<FieldData>();
                    for (int i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        foreach (var field in recipient)
                        {
                            // Each copy is cloned so renaming one slot never changes the source
                            // field or another copy.
                            var clone = field.Clone();
                            if (clone.Name.Contains("#"))
                            {
                                clone.Name = clone.Name + i.ToString();
                            }
                            page.Add(clone);
                        }
                    }
                    output.Add(page);
                }
            }
            else
            {
                int slot = 1;
                var page = new List<FieldData>();
                foreach (var recipient in data)
                {
                    //here we have multiple formsets per page, all different
                    foreach (var field in recipient)
                    {
                        var clone = field.Clone();
                        if (clone.Name.Contains("#"))
                        {
                            clone.Name = clone.Name + slot.ToString();
                        }
                        page.Add(clone);
                    }
                    // slot is the one just filled. When it reaches the per-page count the page is
                    // closed and counting restarts at 1. With a count of 0 or 1 this is true for
                    // every form.
                    if (slot >= numberOfFormsPerPage)
                    {
                        output.Add(page);
                        // Set to 0 because the slot++ below raises it to 1 for the next form.
                        slot = 0;
                        page = new List<FieldData>();
                    }
                    slot++;
                }
                //add last page if avaliable (non-full page)
                if (page.Count > 0)
                {
                    // Only a partly filled page can remain here; with a count of 0 every page was
                    // already closed in the loop, so nothing is added.
                    output.Add(page);
                }
            }
            return output;
        }
    }
}
