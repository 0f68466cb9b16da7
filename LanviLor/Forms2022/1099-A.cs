/*
 * Three print layouts for 1099-A forms share one pipeline. Each layout differs only in its
 * embedded template resource name and its number of form slots per page: three for the output
 * layout, one for the two front-view layouts. The pipeline keeps the input objects that implement
 * I_1099_A and converts each one to a field list through _1099_A.ToFieldData. FillFormsData groups
 * those lists into pages. Each page is applied in order to a Generate built on the template.
 * PrintToPDF returns the result as an in-memory stream, while Print saves it to files and sends
 * them to Render for printing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FireFormCode;
using RalriTo;
using RalriTo.Forms2022;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;
using LanviLor;
using LanviLor.Forms2022;

namespace LanviLor.Forms2022
{
    //
    // 5147_LAB
    //
    [FormType("1099-A")]
    [FormYear(2022)]
    [Print("5147_LAB-1099A-2022-OUTPUT.pdf")]
    public class Print_5147_LAB_1099A_2022_OUTPUT: IPrint
    {
        /// <summary>
        /// GetManifestResourceStream looks up this exact name in the executing assembly. If no
        /// embedded resource has this name, the stream passed to Generate is null.
        /// </summary>
        public const string RESOURCE_NAME = "4e65b030-1e5b-47c5-8e5e-b2377834a93c";

        /// <summary>
        /// This is the slot count per page that FillFormsData receives. Slots are numbered 1
        /// through 3, and that number is appended to every field name containing '#'.
        /// </summary>
        public const int FORMS_PER_PAGE = 3;

        /// <summary>
        /// Keeps only the objects whose runtime type implements I_1099_A, in their original order.
        /// A null entry in the list throws at q.GetType() before any filtering happens.
        /// </summary>
        public List<I_1099_A> ExtractOperableItems (List<object> objects)
        {
            Type formType = typeof(I_1099_A);
            return objects.Where(q => formType.IsAssignableFrom(q.GetType())).Select(q=> (I_1099_A)q).ToList();
        }

        /// <summary>
        /// Builds the whole PDF in memory without printing it. The steps run in a fixed order:
        /// filter, convert, paginate, apply each page to the generator, save to a temporary file,
        /// then read the file back.
        /// </summary>
        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            List<I_1099_A> operableItems = ExtractOperableItems(forms);
            // Stops here so that an empty input never reaches the generator. Non-1099-A objects
            // are dropped silently, so a list made only of them also throws.
            if (operableItems.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            // Now convert each item to it's fieldData
            List<List<FieldData>> allRecipients = new List<List<FieldData>>();
            // The recipient order here sets the page order and the slot order in the PDF.
            foreach (var operableItem in operableItems)
            {
                // Every item must be a concrete _1099_A; any other I_1099_A casts to null here.
                allRecipients.Add((operableItem as _1099_A).ToFieldData());
            }
            // Generate 3 copies for each recipient
            List<List<FieldData>> adjustedList = FillFormsData(allRecipients, FORMS_PER_PAGE,
                parameters.FormKind == PrintParameters.FormKindEnum.CopyA);

            // Assemble the PDF
            Assembly assembly = Assembly.GetExecutingAssembly();
            // The stream is handed straight to Generate. Whether it is disposed, and when, depends
            // on Generate.
            Stream inputStream = assembly.GetManifestResourceStream(RESOURCE_NAME);

            // The second argument is the draft flag. The third argument is true only when the
            // print type is IRS.
            Generate generator = new Generate(inputStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.IRS);
            foreach (var page in adjustedList)
            {
                // Each call receives one page's fields. Pages are applied in the order
                // FillFormsData produced them.
                generator.ApplyDataToPage(page);
            }
            // Return the memory Stream
            string tempFile = Path.GetTempFileName();
            // Path.GetTempFileName has already created an empty file at this path, and Save writes
            // the generated document into it.
            generator.Save(tempFile);

            // File.ReadAllBytes loads the whole file into memory, so the temporary file can be
            // deleted before the stream is returned.
            MemoryStream stream = new MemoryStream(File.ReadAllBytes(tempFile));
            // Callers read from the start of the stream.
            stream.Position = 0;

            // If any earlier step throws, this line is never reached and the temporary file stays
            // on disk.
            File.Delete(tempFile);
            return stream;
        }

        /// <summary>
        /// Follows the same filtering, conversion and pagination steps as PrintToPDF, but sends the
        /// output to a printer instead of returning a stream.
        /// </summary>
        public void Print(List<object> forms, PrintParameters parameters)
        {
            List<I_1099_A> operableItems = ExtractOperableItems(forms);
            if (operableItems.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            // Now convert each item to it's fieldData
            List<List<FieldData>> allRecipients = new List<List<FieldData>>();
            foreach (var operableItem in operableItems)
            {
                allRecipients.Add((operableItem as _1099_A).ToFieldData());
            }

            // Generate 3 copies for each recipient
            List<List<FieldData>> adjustedList = FillFormsData(allRecipients, FORMS_PER_PAGE,
                parameters.FormKind == PrintParameters.FormKindEnum.CopyA);


            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream inputStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            Generate generator = new Generate(inputStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.IRS);
            foreach (var page in adjustedList)
            {
                generator.ApplyDataToPage(page);
            }
            // Here the generator writes its output to one or more files and returns their paths.
            // Render uses those paths.
            List<string> files = generator.SaveToFiles();

            // The pre-printed position offset and size offset from the parameters are passed to
            // Render along with the files.
            Render render = new Render(files, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }

        /// <summary>
        /// Turns the per-recipient field lists into per-page field lists. When sameRecipientPerPage
        /// is true (the CopyA case), each recipient fills every slot of its own page. Otherwise
        /// recipients are packed into consecutive slots, numberOfFormsPerPage per page. An empty
        /// data list yields no pages.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            List<List<FieldData>> adjustedList = new List<List<FieldData>>();
            if (sameRecipientPerPage)
            {
                foreach (var recipient in data)
                {

                    List<FieldData> page = new List<FieldData>();
                    // Same-recipient mode with 3 slots and fields "Name#" and "Amt" produces one
                    // page containing Name#1, Amt, Name#2, Amt, Name#3, Amt.
                    for (int slot = 1; slot <= numberOfFormsPerPage; ++slot)
                    {
                        foreach (var field in recipient)
                        {
                            FieldData newField = field.Clone();
                            // Only names containing '#' get a slot number. Other fields are added
                            // unchanged once per slot, so a page can hold the same name several
                            // times.
                            if (newField.Name.Contains("#"))
                            {
                                newField.Name = newField.Name + slot;
                            }
                            page.Add(newField);
                        }
                    }
                    adjustedList.Add(page);
                }
            }
            else
            {
                // Slot numbering starts at 1 to match the 1-based suffixes used in the
                // same-recipient branch.
                int slot = 1;
                List<FieldData> page = new List<FieldData>();
                foreach (var recipient in data)
                {
                    foreach (var field in recipient)
                    {
                        FieldData newField = field.Clone();
                        if (newField.Name.Contains("#"))
                        {
                            newField.Name = newField.Name + slot;
                        }
                        page.Add(newField);
                    }
                    // With 3 slots and 4 recipients, recipients 1 to 3 take slots 1, 2 and 3, and
                    // the page is closed. The slot is then set to 0 and incremented back to 1, so
                    // recipient 4 starts a new page in slot 1.
                    if (slot >= numberOfFormsPerPage)
                    {
                        adjustedList.Add(page);
                        slot = 0;
                        page = new List<FieldData>();
                    }
                    slot++;
                }
                // A partly filled last page is kept, such as the page holding only recipient 4 in
                // the example above. A page is never added twice, because a closed page is
                // replaced by a new empty list.
                if (page.Count > 0)
                {
                    adjustedList.Add(page);
                }
            }
            return adjustedList;
        }
    }

    //
    // 5147-LAB - Back View
    //
    [FormType("1099-A")]
    [FormYear(2022)]
    [Print("5147_LAB-1099A-Backer-2022-FrVwng.pdf")]
    public class Print_5147_LAB_1099A_Backer_2022_FrVwng : IPrint
    {
        /// <summary>
        /// This is the template for the back-view layout, looked up the same way as in the
        /// three-slot class.
        /// </summary>
        public const string RESOURCE_NAME = "8c2a274f-b74a-4325-8f4b-8ba47d2282b8";

        /// <summary>
        /// With one slot per page, both FillFormsData modes give each recipient its own page, and
        /// every '#' field gets the suffix 1.
        /// </summary>
        public const int FORMS_PER_PAGE = 1;

        public List<I_1099_A> ExtractOperableItems(List<object> objects)
        {
            Type formType = typeof(I_1099_A);
            return objects.Where(q => formType.IsAssignableFrom(q.GetType())).Select(q => (I_1099_A)q).ToList();
        }

        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            // Filters the input the same way as in the other layouts. Objects that are not 1099-A
            // forms are dropped, and an empty result throws.
            List<I_1099_A> operableItems = ExtractOperableItems(forms);
            if (operableItems.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            // Now convert each item to it's fieldData
            List<List<FieldData>> allRecipients = new List<List<FieldData>>();
            foreach (var operableItem in operableItems)
            {
                allRecipients.Add((operableItem as _1099_A).ToFieldData());
            }
            // Generate 1 copy for each recipient
            List<List<FieldData>> adjustedList = FillFormsData(allRecipients, FORMS_PER_PAGE,
                parameters.FormKind == PrintParameters.FormKindEnum.CopyA);

            // Assemble the PDF
            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream inputStream = assembly.GetManifestResourceStream(RESOURCE_NAME);

            // The generator flags are taken from the parameters in the same way as in the
            // three-slot layout.
            Generate generator = new Generate(inputStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.IRS);
            foreach (var page in adjustedList)
            {
                generator.ApplyDataToPage(page);
            }
            // Return the memory Stream
            string tempFile = Path.GetTempFileName();
            // The same temporary-file round trip as the three-slot layout. A failure before the
            // delete leaves the file behind.
            generator.Save(tempFile);

            MemoryStream stream = new MemoryStream(File.ReadAllBytes(tempFile));
            stream.Position = 0;

            File.Delete(tempFile);
            return stream;
        }

        public void Print(List<object> forms, PrintParameters parameters)
        {
            List<I_1099_A> operableItems = ExtractOperableItems(forms);
            if (operableItems.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            // Now convert each item to it's fieldData
            List<List<FieldData>> allRecipients = new List<List<FieldData>>();
            foreach (var operableItem in operableItems)
            {
                allRecipients.Add((operableItem as _1099_A).ToFieldData());
            }

            // Generate 1 copy for each recipient
            List<List<FieldData>> adjustedList = FillFormsData(allRecipients, FORMS_PER_PAGE,
                parameters.FormKind == PrintParameters.FormKindEnum.CopyA);


            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream inputStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            Generate generator = new Generate(inputStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.IRS);
            foreach (var page in adjustedList)
            {
                generator.ApplyDataToPage(page);
            }
            // Each saved file path is passed on to Render for printing.
            List<string> files = generator.SaveToFiles();

            Render render = new Render(files, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }

        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            List<List<FieldData>> adjustedList = new List<List<FieldData>>();
            if (sameRecipientPerPage)
            {
                foreach (var recipient in data)
                {

                    List<FieldData> page = new List<FieldData>();
                    // Here the loop runs once, because FORMS_PER_PAGE is 1.
                    for (int slot = 1; slot <= numberOfFormsPerPage; ++slot)
                    {
                        foreach (var field in recipient)
                        {
                            FieldData newField = field.Clone();
                            if (newField.Name.Contains("#"))
                            {
                                newField.Name = newField.Name + slot;
                            }
                            page.Add(newField);
                        }
                    }
                    adjustedList.Add(page);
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
                        FieldData newField = field.Clone();
                        if (newField.Name.Contains("#"))
                        {
                            newField.Name = newField.Name + slot;
                        }
                        page.Add(newField);
                    }
                    // With one slot, this test is true for every recipient, so each page is closed
                    // as soon as it is filled. The check after the loop then finds an empty page.
                    if (slot >= numberOfFormsPerPage)
                    {
                        adjustedList.Add(page);
                        slot = 0;
                        page = new List<FieldData>();
                    }
                    slot++;
                }
                if (page.Count > 0)
                {
                    adjustedList.Add(page);
                }
            }
            return adjustedList;
        }
    }

    //
    // 5147-LAB
    //
    [FormType("1099-A")]
    [FormYear(2022)]
    [Print("5147_LAB-1099A-2022-FrVwng.pdf")]
    public class Print_5147_LAB_1099A_2022_FrVwng : IPrint
    {
        /// <summary>
        /// This is the template for the single-slot front-view layout, looked up the same way as in
        /// the other layouts.
        /// </summary>
        public const string RESOURCE_NAME = "2e1e2523-8097-424a-935a-313546ee2538";

        /// <summary>
        /// One slot per page gives one recipient per page, and '#' fields get the suffix 1.
        /// </summary>
        public const int FORMS_PER_PAGE = 1;


        /// <summary>
        /// Same filter as in the other layouts: it keeps I_1099_A implementers in order and throws
        /// on a null entry.
        /// </summary>
        public List<I_1099_A> ExtractOperableItems(List<object> objects)
        {
            Type formType = typeof(I_1099_A);
            return objects.Where(q => formType.IsAssignableFrom(q.GetType())).Select(q => (I_1099_A)q).ToList();
        }

        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            List<I_1099_A> operableItems = ExtractOperableItems(forms);
            if (operableItems.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            // Now convert each item to it's fieldData
            List<List<FieldData>> allRecipients = new List<List<FieldData>>();
            foreach (var operableItem in operableItems)
            {
                allRecipients.Add((operableItem as _1099_A).ToFieldData());
            }
            // Generate 1 copy for each recipient
            List<List<FieldData>> adjustedList = FillFormsData(allRecipients, FORMS_PER_PAGE,
                parameters.FormKind == PrintParameters.FormKindEnum.CopyA);

            // Assemble the PDF
            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream inputStream = assembly.GetManifestResourceStream(RESOURCE_NAME);

            // The generator is built from the template stream, the draft flag and the IRS flag,
            // just as in the other two layouts.
            Generate generator = new Generate(inputStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.IRS);
            foreach (var page in adjustedList)
            {
                generator.ApplyDataToPage(page);
            }
            // Return the memory Stream
            string tempFile = Path.GetTempFileName();
            // The document is written to a temporary file, read back into memory and then deleted.
            generator.Save(tempFile);

            MemoryStream stream = new MemoryStream(File.ReadAllBytes(tempFile));
            stream.Position = 0;

            File.Delete(tempFile);
            return stream;
        }

        public void Print(List<object> forms, PrintParameters parameters)
        {
            List<I_1099_A> operableItems = ExtractOperableItems(forms);
            if (operableItems.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            // Now convert each item to it's fieldData
            List<List<FieldData>> allRecipients = new List<List<FieldData>>();
            foreach (var operableItem in operableItems)
            {
                allRecipients.Add((operableItem as _1099_A).ToFieldData());
            }

            // Generate 1 copy for each recipient
            List<List<FieldData>> adjustedList = FillFormsData(allRecipients, FORMS_PER_PAGE,
                parameters.FormKind == PrintParameters.FormKindEnum.CopyA);


            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream inputStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            Generate generator = new Generate(inputStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.IRS);
            foreach (var page in adjustedList)
            {
                generator.ApplyDataToPage(page);
            }
            // The paths of the saved output are passed on to Render for printing.
            List<string> files = generator.SaveToFiles();

            Render render = new Render(files, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }

        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            List<List<FieldData>> adjustedList = new List<List<FieldData>>();
            if (sameRecipientPerPage)
            {
                foreach (var recipient in data)
                {

                    List<FieldData> page = new List<FieldData>();
                    // This runs a single time per recipient, because FORMS_PER_PAGE is 1.
                    for (int slot = 1; slot <= numberOfFormsPerPage; ++slot)
                    {
                        foreach (var field in recipient)
                        {
                            FieldData newField = field.Clone();
                            if (newField.Name.Contains("#"))
                            {
                                newField.Name = newField.Name + slot;
                            }
                            page.Add(newField);
                        }
                    }
                    adjustedList.Add(page);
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
                        FieldData newField = field.Clone();
                        if (newField.Name.Contains("#"))
                        {
                            newField.Name = newField.Name + slot;
                        }
                        page.Add(newField);
                    }
                    // With one slot, every recipient closes its own page here.
                    if (slot >= numberOfFormsPerPage)
                    {
                        adjustedList.Add(page);
                        slot = 0;
                        page = new List<FieldData>();
                    }
                    slot++;
                }
                if (page.Count > 0)
                {
                    adjustedList.Add(page);
                }
            }
            return adjustedList;
        }
    }
}
