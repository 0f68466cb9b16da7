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
    // L18EB, AKA: BACKER
    [FormType("1098-E")]
    [FormYear(2022)]
    [Print("5186_L18EB-1098E-2022-Backer.pdf")]
    public class Print_5186_L18EB_1098E_2022_Backer : IPrint
    {
        /// <summary>
        /// Manifest resource name of the embedded template; it must match the embedded resource
        /// name exactly or the template stream cannot be found.
        /// </summary>
        public const string RESOURCE_NAME = "c111a8f8-21b1-40df-a8d0-e9f09b706514";
        /// <summary>
        /// With 0, same-recipient mode adds no copies, so every page list is empty; grouped mode
        /// puts each record on its own page and suffixes its "#" fields with 1.
        /// </summary>
        public const int FORMS_PER_PAGE = 0;

        /// <summary>
        /// Takes a list of random objects and extract only the items that are acceptable to the printer
        /// </summary>
        public List<I_1098_E> ExtractOperableItems(List<object> objects)
        {
            // Keeps any object whose runtime type implements I_1098_E, including subclasses, and
            // drops everything else without an error, so mixed form lists can be passed in.
            Type interfaceType = typeof(I_1098_E);
            return objects.Where(q => interfaceType.IsAssignableFrom(q.GetType())).Select(q => (I_1098_E)q).ToList();
        }

        public System.IO.Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            List<I_1098_E> printableItems = ExtractOperableItems(forms);
            // Thrown after filtering, so a list holding only other form types fails here as well
            // as an empty one.
            if (printableItems.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            List<List<FieldData>> consolidatedData = new List<List<FieldData>>();
            foreach (I_1098_E form in printableItems)
            {
                // ToFieldData belongs to the concrete _1098_E, so each record is cast from the
                // interface before its fields are read.
                consolidatedData.Add((form as _1098_E).ToFieldData());
            }


            // The template has FORMS_PER_PAGE slots, and FormKind decides whether a page repeats
            // one recipient or holds different recipients.
            List<List<FieldData>> filledFormsData = FillFormsData(consolidatedData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.SameRecipientPerPage);

            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            // The template stream, draft flag and service print type are given to the generator
            // before any page is filled.
            Generate generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Service);

            foreach (List<FieldData> pageData in filledFormsData)
            {
                // Each inner list becomes one page, in the order FillFormsData produced.
                generator.ApplyDataToPage(pageData);
            }

            // The generator saves to a path, so the PDF goes through a temp file and is read back
            // into memory.
            var tempFile = System.IO.Path.GetTempFileName();
            generator.Save(tempFile);
            var ms = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(tempFile));
            ms.Position = 0; // must rewind or else you won't get any data from it
            // The temp file is deleted only after its bytes are copied into the stream; the
            // returned stream does not depend on the file.
            System.IO.File.Delete(tempFile);
            return ms;
        }

        public void Print(List<object> forms, PrintParameters parameters)
        {
            List<I_1098_E> printableItems = ExtractOperableItems(forms);
            if (printableItems.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            List<List<FieldData>> consolidatedData = new List<List<FieldData>>();
            foreach (I_1098_E form in printableItems)
            {
                consolidatedData.Add((form as _1098_E).ToFieldData());
            }


            List<List<FieldData>> filledFormsData = FillFormsData(consolidatedData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.SameRecipientPerPage);

            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            Generate generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Service);

            foreach (List<FieldData> pageData in filledFormsData)
            {
                generator.ApplyDataToPage(pageData);
            }

            // Direct printing renders the saved files instead of returning a stream.
            List<string> pdfPaths = generator.SaveToFiles();

            // Render the PDFs
            Render render = new Render(pdfPaths, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            // The pre-printed offsets shift the output so fields line up with the boxes on
            // pre-printed stock.
            render.PrintPdf();

        }

        /// <summary>
        /// Fills out the multi-page recipient forms and the multi-form data entries to print the required amount of forms on a single page
        /// </summary>
        /// <param name="data">a list of data entries (which may have multiple form layout pages)</param>
        /// <returns>a collection of "pages" that have one layout per page combined with data FORMS_PER_PAGE times</returns>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            List<List<FieldData>> internalData = new List<List<FieldData>>(); // WIP data will be built here

            if (sameRecipientPerPage)
            {
                // means [Recipient A] is directly related to fields 1234 and so on, form Page 1
                //       [Recipient B] is directly related to fields 1234 and so on, form Page 2
                foreach (List<FieldData> row in data)
                {
                    // get one full page with the numberOfFormsPerPage * row.Count
                    List<FieldData> copies = new List<FieldData>();

                    // Slot numbers run from 1 to numberOfFormsPerPage, so they match field
                    // suffixes #1, #2 and so on; a page of 2 slots with 5 fields gets 10 cells.
                    for (int i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        // duplicate the row for N forms in a single page
                        foreach (FieldData cell in row)
                        {
                            // Each cell is cloned so that renaming it leaves the source record's
                            // fields unchanged.
                            FieldData clone = cell.Clone();
                            // Only names containing "#" are slot-specific and get the slot number;
                            // other fields are shared by the whole page and keep their name.
                            if (clone.Name.Contains("#"))
                            {
                                clone.Name = clone.Name + i;
                            }
                            copies.Add(clone);
                        }
                    }

                    internalData.Add(copies);
                }
            }
            else
            {
                // means that [Recipient A], [Recipient B], [Recipient C], [Recipient D] each have 
                // respective fill locations
                int slot = 1;
                // Collects the cells for the page being built until it reaches
                // numberOfFormsPerPage records.
                List<FieldData> page = new List<FieldData>();
                foreach (List<FieldData> row in data)
                {
                    foreach (FieldData cell in row)
                    {
                        FieldData clone = cell.Clone();
                        if (clone.Name.Contains("#"))
                        {
                            clone.Name = clone.Name + slot;
                        }
                        page.Add(clone);
                    }

                    // A page closes once it holds numberOfFormsPerPage records. The index is set
                    // to 0 so the increment below starts the next page at slot 1.
                    if (slot >= numberOfFormsPerPage)
                    {
                        // reset run
                        // don't forget to push the row data into the internal data object as a group
                        internalData.Add(page);
                        slot = 0;
                        page = new List<FieldData>();
                    }
                    slot++;
                }
                // place the final batch of forms into the return group data for processing
                if (page.Count > 0)
                {
                    internalData.Add(page);
                }
            }

            return internalData;
        }
    }

    // L18EB, AKA: FR VW NG
    [FormType("1098-E")]
    [FormYear(2022)]
    [Print("5186_L18EB-1098E-2022-FrVwng.pdf")]
    public class Print_5186_L18EB_1098E_2022_FrVwng : IPrint
    {
        /// <summary>
        /// Manifest resource name of this layout's embedded template; it must match the embedded
        /// resource exactly.
        /// </summary>
        public const string RESOURCE_NAME = "cab958db-91e2-4b76-9faf-ed837e6aa5ae";
        /// <summary>
        /// One record per sheet, so every page gets suffix 1 in either mode; same-recipient mode
        /// gives one copy per page.
        /// </summary>
        public const int FORMS_PER_PAGE = 1;

        /// <summary>
        /// Takes a list of random objects and extract only the items that are acceptable to the printer
        /// </summary>
        public List<I_1098_E> ExtractOperableItems(List<object> objects)
        {
            Type interfaceType = typeof(I_1098_E);
            // Only objects implementing I_1098_E are kept; other form types are skipped silently.
            return objects.Where(q => interfaceType.IsAssignableFrom(q.GetType())).Select(q => (I_1098_E)q).ToList();
        }

        public System.IO.Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            List<I_1098_E> printableItems = ExtractOperableItems(forms);
            // No matching records means no pages, so this is raised rather than producing an empty
            // document.
            if (printableItems.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            List<List<FieldData>> consolidatedData = new List<List<FieldData>>();
            foreach (I_1098_E form in printableItems)
            {
                // The record is cast to the concrete _1098_E to reach ToFieldData.
                consolidatedData.Add((form as _1098_E).ToFieldData());
            }


            // FormKind selects between repeating one recipient and filling slots with successive
            // recipients.
            List<List<FieldData>> filledFormsData = FillFormsData(consolidatedData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.SameRecipientPerPage);

            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            Generate generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Service);

            foreach (List<FieldData> pageData in filledFormsData)
            {
                generator.ApplyDataToPage(pageData);
            }

            // The generator writes only to a file path, so the bytes pass through a temp file.
            var tempFile = System.IO.Path.GetTempFileName();
            generator.Save(tempFile);
            var ms = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(tempFile));
            ms.Position = 0; // must rewind or else you won't get any data from it
            // The temp file is removed once its bytes are in memory.
            System.IO.File.Delete(tempFile);
            return ms;
        }

        public void Print(List<object> forms, PrintParameters parameters)
        {
            List<I_1098_E> printableItems = ExtractOperableItems(forms);
            if (printableItems.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            List<List<FieldData>> consolidatedData = new List<List<FieldData>>();
            foreach (I_1098_E form in printableItems)
            {
                consolidatedData.Add((form as _1098_E).ToFieldData());
            }


            List<List<FieldData>> filledFormsData = FillFormsData(consolidatedData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.SameRecipientPerPage);

            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            Generate generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Service);

            foreach (List<FieldData> pageData in filledFormsData)
            {
                generator.ApplyDataToPage(pageData);
            }

            List<string> pdfPaths = generator.SaveToFiles();

            // Render the PDFs
            Render render = new Render(pdfPaths, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();

        }

        /// <summary>
        /// Fills out the multi-page recipient forms and the multi-form data entries to print the required amount of forms on a single page
        /// </summary>
        /// <param name="data">a list of data entries (which may have multiple form layout pages)</param>
        /// <returns>a collection of "pages" that have one layout per page combined with data FORMS_PER_PAGE times</returns>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            List<List<FieldData>> internalData = new List<List<FieldData>>(); // WIP data will be built here

            if (sameRecipientPerPage)
            {
                // means [Recipient A] is directly related to fields 1234 and so on, form Page 1
                //       [Recipient B] is directly related to fields 1234 and so on, form Page 2
                foreach (List<FieldData> row in data)
                {
                    // get one full page with the numberOfFormsPerPage * row.Count
                    List<FieldData> copies = new List<FieldData>();

                    for (int i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        // duplicate the row for N forms in a single page
                        foreach (FieldData cell in row)
                        {
                            // Cloning keeps the renamed copy separate from the record's own field
                            // list.
                            FieldData clone = cell.Clone();
                            // "#" marks a per-slot field; here the suffix is always 1.
                            if (clone.Name.Contains("#"))
                            {
                                clone.Name = clone.Name + i;
                            }
                            copies.Add(clone);
                        }
                    }

                    internalData.Add(copies);
                }
            }
            else
            {
                // means that [Recipient A], [Recipient B], [Recipient C], [Recipient D] each have 
                // respective fill locations
                int slot = 1;
                List<FieldData> page = new List<FieldData>();
                foreach (List<FieldData> row in data)
                {
                    foreach (FieldData cell in row)
                    {
                        FieldData clone = cell.Clone();
                        if (clone.Name.Contains("#"))
                        {
                            clone.Name = clone.Name + slot;
                        }
                        page.Add(clone);
                    }

                    // With one slot, this is true for every record, so each record closes its own
                    // page.
                    if (slot >= numberOfFormsPerPage)
                    {
                        // reset run
                        // don't forget to push the row data into the internal data object as a group
                        internalData.Add(page);
                        // The index is set to 0 so the increment below restarts it at 1.
                        slot = 0;
                        page = new List<FieldData>();
                    }
                    slot++;
                }
                // place the final batch of forms into the return group data for processing
                if (page.Count > 0)
                {
                    internalData.Add(page);
                }
            }

            return internalData;
        }
    }
}
