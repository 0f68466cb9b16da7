/*
 * Turns form objects into filled PDF pages for three print layouts. Each layout is a class with
 * the same logic, differing only in its Print attribute, embedded template name and forms per
 * page. ExtractOperableItems keeps the I_3921 items from a mixed list, each is flattened with
 * ToFieldData, and FillFormsData groups those field lists into pages whose "#" fields get slot
 * numbers. The pages are applied to a Generate built over the embedded template; PrintToPDF then
 * returns the result as an in-memory stream, while Print hands saved files to Render. No state is
 * kept between calls, and every call reloads the template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using FireFormCode;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;

namespace LanviLor.Forms2022
{
    /// <summary>
    /// Single-slot layout: with FORMS_PER_PAGE at 1, each recipient lands on its own page and every
    /// "#" field gets the suffix "1", whichever copy kind is asked for.
    /// </summary>
    [FormType("3921")]
    [FormYear(2022)]
    [Print("3921D_2022-CopyD-Backer-FrVwng.pdf")]
    public class Print_3921D_2022_CopyD_Backer_FrVwng : IPrint
    {
        /// <summary>
        /// Manifest name of the embedded template read by both print methods; it must match the
        /// resource's name in this assembly exactly.
        /// </summary>
        public const string RESOURCE_NAME = "7a257761-e1d4-46fb-8936-1c5d7860a143";
        public const int FORMS_PER_PAGE = 1;
        /// <summary>
        /// Filters by runtime type, so objects of other types are dropped without error; kept items
        /// stay in input order, which later fixes the page order.
        /// </summary>
        public List<I_3921> ExtractOperableItems(List<object> objects)
        {
            Type formType = typeof(I_3921);
            return objects.Where(q => formType.IsAssignableFrom(q.GetType()))
                .Select(q => (I_3921)q).ToList();
        }

        /// <summary>
        /// Runs a fixed sequence: filter, flatten, lay out pages, load the template, apply the
        /// pages, then save.
        /// </summary>
        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            var printableForms = ExtractOperableItems(forms);
            // Checked before any template is loaded, so input with no I_3921 item fails at once
            // instead of producing an empty document.
            if(printableForms.Count == 0) { throw new Exception("No printable forms found"); }

            List<List<FieldData>> formGroups = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                formGroups.Add((form as RalriTo.Forms2022._3921).ToFieldData());
            }
            // REGULAR_COPY makes FillFormsData repeat one recipient across every slot of its page;
            // any other kind packs different recipients into consecutive slots.
            List<List<FieldData>> pages = FillFormsData(formGroups, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.REGULAR_COPY);

            Assembly assembly = Assembly.GetExecutingAssembly();
            // A fresh stream is opened on each call, since each call builds its own generator and
            // document.
            Stream resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);

            Generate generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.PRINT_IMAGE);

            // Every page must be applied before Save, which writes whatever the generator holds at
            // that moment.
            foreach (var page in pages)
            {
                generator.ApplyDataToPage(page);
            }

            // GetTempFileName creates a unique empty file for Save to write into.
            string resultPath = Path.GetTempFileName();
            generator.Save(resultPath);

            // The bytes are read fully into memory before the file is deleted, so the returned
            // stream does not depend on the temporary file; the caller owns it.
            var result = new MemoryStream(File.ReadAllBytes(resultPath));
            result.Position = 0;
            File.Delete(resultPath);

            return result;
        }

        /// <summary>
        /// Prepares pages exactly as PrintToPDF does, but the generator's output goes to files that
        /// Render prints instead of being returned.
        /// </summary>
        public void Print(List<object> forms, PrintParameters parameters)
        {
            var printableForms = ExtractOperableItems(forms);
            if(printableForms.Count == 0) { throw new Exception("No printable forms found"); }

            List<List<FieldData>> formGroups = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                formGroups.Add((form as RalriTo.Forms2022._3921).ToFieldData());
            }
            List<List<FieldData>> pages = FillFormsData(formGroups, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.REGULAR_COPY);

            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);

            Generate generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.PRINT_IMAGE);
            
            foreach (var page in pages)
            {
                generator.ApplyDataToPage(page);
            }

            var paths = generator.SaveToFiles();
            // The pre-printed offsets are passed straight from the parameters and are used only on
            // this printing path, not in PrintToPDF.
            Render render = new Render(paths, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }

        /// <summary>
        /// Each inner list of data is one recipient, and a field whose name contains "#" gets its
        /// slot number appended, so each slot on a page has distinct names. For example, with 3 per
        /// page and sameRecipientPerPage, a recipient with fields "Amt#" and "Year" yields one page
        /// holding "Amt#1", "Amt#2", "Amt#3" and "Year" three times.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            List<List<FieldData>> allData = new List<List<FieldData>>();
            if (sameRecipientPerPage)
            {
                foreach (var recipient in data)
                {
                    List<FieldData> page = new List<FieldData>();
                    for (int slot = 1; slot <= numberOfFormsPerPage; slot++)
                    {
                        foreach (var field in recipient)
                        {
                            // The suffix goes onto the value returned by Clone, not onto field
                            // itself, so the same recipient field can be reused for the next slot.
                            FieldData clone = field.Clone();
                            if (clone.Name.Contains("#"))
                            {
                                clone.Name += slot;
                            }
                            page.Add(clone);
                        }
                    }
                    allData.Add(page);
                }
            }
            else
            {
                // Packing mode: slot is the recipient's position on the current page, running from
                // 1 to numberOfFormsPerPage.
                int slot = 1;
                List<FieldData> page = new List<FieldData>();
                foreach (var recipient in data)
                {
                    foreach (var field in recipient)
                    {
                        FieldData clone = field.Clone();
                        if (clone.Name.Contains("#"))
                        {
                            clone.Name += slot;
                        }
                        page.Add(clone);
                    }
                    // A full page is flushed, and slot is set to 0 so the increment below starts
                    // the next page at 1.
                    if (slot >= numberOfFormsPerPage)
                    {
                        allData.Add(page);
                        slot = 0;
                        page = new List<FieldData>();
                    }
                    slot++;
                }
                // Keeps a last, partly filled page; for example, 5 recipients at 3 per page give
                // one page with slots 1-3 and one with slots 1-2.
                if (page.Count > 0)
                {
                    allData.Add(page);
                }
            }
            return allData;
        }
    }
    /// <summary>
    /// Another single-slot layout over its own embedded template; apart from the resource name and
    /// Print attribute, its code matches the class above.
    /// </summary>
    [FormType("3921")]
    [FormYear(2022)]
    [Print("3921D_2022-CopyD-FrVwng.pdf")]
    public class Print_3921D_2022_CopyD_FrVwng : IPrint
    {
        /// <summary>
        /// Embedded template for this layout, loaded fresh by each print call.
        /// </summary>
        public const string RESOURCE_NAME = "127bfc82-5ece-4f9a-a291-a7c55d091f5f";
        public const int FORMS_PER_PAGE = 1;
        public List<I_3921> ExtractOperableItems(List<object> objects)
        {
            Type formType = typeof(I_3921);
            return objects.Where(q => formType.IsAssignableFrom(q.GetType()))
                .Select(q => (I_3921)q).ToList();
        }

        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            var printableForms = ExtractOperableItems(forms);
            if(printableForms.Count == 0) { throw new Exception("No printable forms found"); }

            List<List<FieldData>> formGroups = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                formGroups.Add((form as RalriTo.Forms2022._3921).ToFieldData());
            }
            // With FORMS_PER_PAGE at 1, both layout modes yield one page per recipient, so the
            // copy kind only changes which branch builds it.
            List<List<FieldData>> pages = FillFormsData(formGroups, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.REGULAR_COPY);

            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);

            Generate generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.PRINT_IMAGE);

            foreach (var page in pages)
            {
                generator.ApplyDataToPage(page);
            }

            // The temporary file only receives Save's output; it is read back and deleted before
            // the method returns.
            string resultPath = Path.GetTempFileName();
            generator.Save(resultPath);

            var result = new MemoryStream(File.ReadAllBytes(resultPath));
            result.Position = 0;
            File.Delete(resultPath);

            return result;
        }

        public void Print(List<object> forms, PrintParameters parameters)
        {
            var printableForms = ExtractOperableItems(forms);
            if(printableForms.Count == 0) { throw new Exception("No printable forms found"); }

            List<List<FieldData>> formGroups = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                formGroups.Add((form as RalriTo.Forms2022._3921).ToFieldData());
            }
            List<List<FieldData>> pages = FillFormsData(formGroups, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.REGULAR_COPY);

            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);

            Generate generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.PRINT_IMAGE);
            
            foreach (var page in pages)
            {
                generator.ApplyDataToPage(page);
            }

            // The written files are handed to Render as a set of paths; up to this point the steps
            // match PrintToPDF.
            var paths = generator.SaveToFiles();
            Render render = new Render(paths, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }

        /// <summary>
        /// Each class carries its own copy of this layout logic, so a change to slot numbering has
        /// to be made in all three.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            List<List<FieldData>> allData = new List<List<FieldData>>();
            if (sameRecipientPerPage)
            {
                foreach (var recipient in data)
                {
                    List<FieldData> page = new List<FieldData>();
                    for (int slot = 1; slot <= numberOfFormsPerPage; slot++)
                    {
                        foreach (var field in recipient)
                        {
                            FieldData clone = field.Clone();
                            if (clone.Name.Contains("#"))
                            {
                                clone.Name += slot;
                            }
                            page.Add(clone);
                        }
                    }
                    allData.Add(page);
                }
            }
            else
            {
                int slot = 1;
                List<FieldData> page = new List<FieldData>();
                foreach (var recipient in data)
                {
                    foreach (var field in recipient)
                    {
                        // Slot is the recipient's position on the page, which is always 1 for this
                        // layout.
                        FieldData clone = field.Clone();
                        if (clone.Name.Contains("#"))
                        {
                            clone.Name += slot;
                        }
                        page.Add(clone);
                    }
                    if (slot >= numberOfFormsPerPage)
                    {
                        allData.Add(page);
                        slot = 0;
                        page = new List<FieldData>();
                    }
                    slot++;
                }
                if (page.Count > 0)
                {
                    allData.Add(page);
                }
            }
            return allData;
        }
    }
    /// <summary>
    /// Three-slot layout, the only one where the copy kind changes the result: a regular copy
    /// repeats one recipient in all three slots, otherwise up to three recipients share a page.
    /// </summary>
    [FormType("3921")]
    [FormYear(2022)]
    [Print("3921D_2022-CopyD-OUTPUT.pdf")]
    public class Print_3921D_2022_CopyD_OUTPUT : IPrint
    {
        public const string RESOURCE_NAME = "4a564b0f-4577-4595-95b0-3cf25f44b9fb";
        /// <summary>
        /// Drives FillFormsData: slot suffixes on "#" fields run from 1 to this value.
        /// </summary>
        public const int FORMS_PER_PAGE = 3;
        public List<I_3921> ExtractOperableItems(List<object> objects)
        {
            Type formType = typeof(I_3921);
            return objects.Where(q => formType.IsAssignableFrom(q.GetType()))
                .Select(q => (I_3921)q).ToList();
        }

        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            var printableForms = ExtractOperableItems(forms);
            if(printableForms.Count == 0) { throw new Exception("No printable forms found"); }

            List<List<FieldData>> formGroups = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                // The cast below relies on every I_3921 item here being the concrete
                // RalriTo.Forms2022._3921 type.
                formGroups.Add((form as RalriTo.Forms2022._3921).ToFieldData());
            }
            // For example, 4 recipients that are not a regular copy give two pages, the first with
            // slots 1-3 and the second with slot 1; a regular copy gives four pages, each holding
            // one recipient's fields three times.
            List<List<FieldData>> pages = FillFormsData(formGroups, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.REGULAR_COPY);

            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);

            Generate generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.PRINT_IMAGE);

            foreach (var page in pages)
            {
                generator.ApplyDataToPage(page);
            }

            string resultPath = Path.GetTempFileName();
            generator.Save(resultPath);

            var result = new MemoryStream(File.ReadAllBytes(resultPath));
            // Rewinds the stream so a reader starts at the first byte.
            result.Position = 0;
            File.Delete(resultPath);

            return result;
        }

        public void Print(List<object> forms, PrintParameters parameters)
        {
            var printableForms = ExtractOperableItems(forms);
            if(printableForms.Count == 0) { throw new Exception("No printable forms found"); }

            List<List<FieldData>> formGroups = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                formGroups.Add((form as RalriTo.Forms2022._3921).ToFieldData());
            }
            // Uses the same paging as PrintToPDF, so printed and returned output lay out
            // recipients alike.
            List<List<FieldData>> pages = FillFormsData(formGroups, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.REGULAR_COPY);

            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);

            Generate generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.PRINT_IMAGE);
            
            foreach (var page in pages)
            {
                generator.ApplyDataToPage(page);
            }

            var paths = generator.SaveToFiles();
            Render render = new Render(paths, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }

        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            List<List<FieldData>> allData = new List<List<FieldData>>();
            if (sameRecipientPerPage)
            {
                foreach (var recipient in data)
                {
                    List<FieldData> page = new List<FieldData>();
                    // Regular copy: the same recipient's fields are cloned into every slot, so the
                    // page carries numberOfFormsPerPage copies of that recipient.
                    for (int slot = 1; slot <= numberOfFormsPerPage; slot++)
                    {
                        foreach (var field in recipient)
                        {
                            FieldData clone = field.Clone();
                            if (clone.Name.Contains("#"))
                            {
                                clone.Name += slot;
                            }
                            page.Add(clone);
                        }
                    }
                    allData.Add(page);
                }
            }
            else
            {
                int slot = 1;
                List<FieldData> page = new List<FieldData>();
                foreach (var recipient in data)
                {
                    foreach (var field in recipient)
                    {
                        FieldData clone = field.Clone();
                        if (clone.Name.Contains("#"))
                        {
                            clone.Name += slot;
                        }
                        page.Add(clone);
                    }
                    // With 3 per page, recipients 1, 2 and 3 get slots 1, 2 and 3; after the
                    // third, the page is stored and the fourth recipient starts a new page at slot
                    // 1.
                    if (slot >= numberOfFormsPerPage)
                    {
                        allData.Add(page);
                        slot = 0;
                        page = new List<FieldData>();
                    }
                    slot++;
                }
                // A page with no fields is not added, so trailing recipients whose field lists are
                // empty leave no blank page.
                if (page.Count > 0)
                {
                    allData.Add(page);
                }
            }
            return allData;
        }
    }
}
