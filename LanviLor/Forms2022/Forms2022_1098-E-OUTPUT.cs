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
    // L18EC, AKA: BACKER
    [FormType("1098-E")]
    [FormYear(2022)]
    [Print("5187_L18EC-1098E-2022-Backer.pdf")]
    public class Print_5187_L18EC_1098E_2022_Backer : IPrint
    {
        /// <summary>
        /// Manifest resource name of the embedded template; a mismatch means the template stream
        /// cannot be found.
        /// </summary>
        public const string RESOURCE_NAME = "3ae16925-4178-478a-adf9-c7fc16123d2e";
        /// <summary>
        /// With 0, same-recipient pages carry no fields, and grouped mode gives one page per record
        /// with "#" fields suffixed 1.
        /// </summary>
        public const int FORMS_PER_PAGE = 0;

        /// <summary>
        /// Takes a list of random objects and extract only the items that are acceptable to the printer
        /// </summary>
        public List<I_1098_E> ExtractOperableItems(List<object> objects)
        {
            Type interfaceType = typeof(I_1098_E);
            // Filters by runtime type against I_1098_E; objects of other types are dropped without
            // an error.
            return objects.Where(q => interfaceType.IsAssignableFrom(q.GetType())).Select(q => (I_1098_E)q).ToList();
        }

        public System.IO.Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            List<I_1098_E> printableItems = ExtractOperableItems(forms);
            // Raised both for an empty input and for one with no 1098-E records.
            if (printableItems.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            List<List<FieldData>> consolidatedData = new List<List<FieldData>>();
            foreach (I_1098_E form in printableItems)
            {
                // Fields come from the concrete _1098_E, reached by casting the interface
                // reference.
                consolidatedData.Add((form as _1098_E).ToFieldData());
            }


            // Groups records into pages before the template is opened.
            List<List<FieldData>> filledFormsData = FillFormsData(consolidatedData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.SameRecipientPerPage);

            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            Generate generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Service);

            foreach (List<FieldData> pageData in filledFormsData)
            {
                generator.ApplyDataToPage(pageData);
            }

            // The PDF is saved to a temp file and read back because the generator writes to a
            // path.
            var tempFile = System.IO.Path.GetTempFileName();
            generator.Save(tempFile);
            var ms = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(tempFile));
            ms.Position = 0; // must rewind or else you won't get any data from it
            // The file is deleted only after its bytes are copied into the returned stream.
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

                    // Slot i fills fields whose names end in #i, from 1 up to
                    // numberOfFormsPerPage.
                    for (int i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        // duplicate the row for N forms in a single page
                        foreach (FieldData cell in row)
                        {
                            FieldData clone = cell.Clone();
                            // Only "#" fields are per-slot; any other field appears once per copy
                            // under its original name.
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

                    // A page is pushed once it holds numberOfFormsPerPage records.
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

    // L18EC, AKA: OUTPUT
    [FormType("1098-E")]
    [FormYear(2022)]
    [Print("5187_L18EC-1098E-2022-OUTPUT.pdf")]
    public class Print_5187_L18EC_1098E_2022_OUTPUT : IPrint
    {
        /// <summary>
        /// Manifest resource name of the three-slot template; it must match the embedded resource
        /// exactly.
        /// </summary>
        public const string RESOURCE_NAME = "0c986d05-c799-463f-bf71-c8dfe3787e9c";
        /// <summary>
        /// Three records per sheet. Example: with 7 records in grouped mode, the pages hold 3, 3
        /// and 1 records, with "#" suffixes 1,2,3 / 1,2,3 / 1.
        /// </summary>
        public const int FORMS_PER_PAGE = 3;

        /// <summary>
        /// Takes a list of random objects and extract only the items that are acceptable to the printer
        /// </summary>
        public List<I_1098_E> ExtractOperableItems(List<object> objects)
        {
            Type interfaceType = typeof(I_1098_E);
            // Keeps only objects implementing I_1098_E, so other form types passed in are ignored.
            return objects.Where(q => interfaceType.IsAssignableFrom(q.GetType())).Select(q => (I_1098_E)q).ToList();
        }

        public System.IO.Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            List<I_1098_E> printableItems = ExtractOperableItems(forms);
            // An input with no 1098-E records stops here instead of producing an empty PDF.
            if (printableItems.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            List<List<FieldData>> consolidatedData = new List<List<FieldData>>();
            foreach (I_1098_E form in printableItems)
            {
                // ToFieldData lives on the concrete _1098_E, hence the cast.
                consolidatedData.Add((form as _1098_E).ToFieldData());
            }


            // In same-recipient mode each record fills all 3 slots of its own sheet; otherwise 3
            // different records share a sheet.
            List<List<FieldData>> filledFormsData = FillFormsData(consolidatedData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.SameRecipientPerPage);

            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            Generate generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Service);

            foreach (List<FieldData> pageData in filledFormsData)
            {
                generator.ApplyDataToPage(pageData);
            }

            // The generator saves to a path, so a temp file carries the bytes into memory.
            var tempFile = System.IO.Path.GetTempFileName();
            generator.Save(tempFile);
            var ms = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(tempFile));
            ms.Position = 0; // must rewind or else you won't get any data from it
            // The file is removed once its contents are in memory.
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

                    // Produces 3 copies of one record, named #1, #2 and #3, on a single page.
                    for (int i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        // duplicate the row for N forms in a single page
                        foreach (FieldData cell in row)
                        {
                            // The clone is renamed per slot so the source fields keep their
                            // original names across copies.
                            FieldData clone = cell.Clone();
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
                            // slot is this record's slot (1 to 3) on the current page.
                            clone.Name = clone.Name + slot;
                        }
                        page.Add(clone);
                    }

                    // On the third record the page is full and is pushed.
                    if (slot >= numberOfFormsPerPage)
                    {
                        // reset run
                        // don't forget to push the row data into the internal data object as a group
                        internalData.Add(page);
                        // The index is set to 0 so the increment below brings it to 1 for the next
                        // page.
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
