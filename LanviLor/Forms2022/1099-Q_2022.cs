/*
 * Four print handlers for 2022 1099-Q forms turn form objects into PDF pages, each bound by its
 * attributes to one PDF layout and an embedded template resource. Each handler keeps the incoming
 * objects that implement I_1099_Q and converts each one to a list of FieldData. FillFormsData then
 * groups those lists into pages, appending a slot number to fields whose names contain "#". The
 * pages go one by one into a Generate built from the template stream, the draft flag and a
 * corrected-print flag. PrintToPDF returns the result as an in-memory stream, while Print saves it
 * to files and hands them to Render; the four classes differ only in attributes, RESOURCE_NAME and
 * FORMS_PER_PAGE.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;

using System.Linq;
using FireFormInterfaces.Forms2022;

namespace LanviLor.Forms2022
{
    #region 5195_LQB-1099Q-2022-FrVwng.pdf
    /// <summary>
    /// Handler for the 5195_LQB FrVwng template. With FORMS_PER_PAGE of 1, every page holds one
    /// recipient, and that recipient's "#" fields end in 1.
    /// </summary>
    [FormType("1099-Q")]
    [FormYear(2022)]
    [Print("5195_LQB-1099Q-2022-FrVwng.pdf")]
    public class Print_5195_LQB_1099Q_2022_FrVwng : IPrint
    {
        /// <summary>
        /// Name of the manifest resource holding this layout's PDF template.
        /// GetManifestResourceStream looks it up by this exact string in the executing assembly.
        /// </summary>
        public const string RESOURCE_NAME = "c639ce14-d93e-48c6-b6b0-1a813015c6a3";
        /// <summary>
        /// Number of form slots the template has on one page. FillFormsData uses it as the copies
        /// per recipient in Copy mode and as the recipients per page otherwise.
        /// </summary>
        public const int FORMS_PER_PAGE = 1;
        /// <summary>
        /// Keeps only the objects whose runtime type implements I_1099_Q, in input order, and drops
        /// the rest silently. A null element in the list throws at GetType.
        /// </summary>
        public List<I_1099_Q> ExtractOperableItems(List<object> objects)
        {
            Type type = typeof(I_1099_Q);

            return objects.Where(q=> type.IsAssignableFrom(q.GetType())).Select(q => (I_1099_Q)q).ToList();
        }
        /// <summary>
        /// Builds the whole document in memory and returns it as a readable stream.
        /// </summary>
        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            List<I_1099_Q> printableForms = ExtractOperableItems(forms);
            // An input with no I_1099_Q objects, including an empty list, stops here before any
            // template is loaded.
            if (printableForms.Count == 0) throw new Exception("No printable forms found");
            List<List<FieldData>> formsData = new List<List<FieldData>>();
            foreach (I_1099_Q form in printableForms)
            {
                // Each form must be the concrete RalriTo.Forms2022._1099_Q type. For any other
                // I_1099_Q implementation the as cast yields null, and the ToFieldData call then
                // throws.
                formsData.Add((form as RalriTo.Forms2022._1099_Q).ToFieldData());
            }
            // Only the Copy form kind selects the FillFormsData branch that repeats one recipient
            // across every slot of a page; every other kind packs recipients into slots.
            List<List<FieldData>> filledData = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Copy);

            Assembly assembly = Assembly.GetExecutingAssembly();

            Stream resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            // The second argument is the draft flag. The third is true only for the CORRECT print
            // type.
            Generate generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.CORRECT);
            // Pages are applied in the order FillFormsData produced them, which follows the input
            // order of the forms.
            foreach (List<FieldData> page in filledData)
            {
                generator.ApplyDataToPage(page);
            }

            // GetTempFileName creates an empty file with a unique name, and Save writes the
            // document into it. The bytes are copied into memory so the file can be deleted before
            // the stream is returned.
            string tempFileName = System.IO.Path.GetTempFileName();
            generator.Save(tempFileName);
            MemoryStream stream = new MemoryStream(File.ReadAllBytes(tempFileName));
            // Leaves the stream at its first byte for the caller.
            stream.Position = 0;
            File.Delete(tempFileName);
            return stream;
        }
        /// <summary>
        /// Prepares the pages exactly as PrintToPDF does, but sends the output through Render
        /// instead of returning it.
        /// </summary>
        public void Print(List<object> forms, PrintParameters parameters)
        {
            List<I_1099_Q> printableForms = ExtractOperableItems(forms);
            if (printableForms.Count == 0) throw new Exception("No printable forms found");
            List<List<FieldData>> formsData = new List<List<FieldData>>();
            foreach (I_1099_Q form in printableForms)
            {
                formsData.Add((form as RalriTo.Forms2022._1099_Q).ToFieldData());
            }
            List<List<FieldData>> filledData = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Copy);

            Assembly assembly = Assembly.GetExecutingAssembly();

            Stream resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            Generate generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.CORRECT);
            foreach (List<FieldData> page in filledData)
            {
                generator.ApplyDataToPage(page);
            }
            // SaveToFiles returns file paths, and Render consumes them. No file is deleted in this
            // method.
            List<String> tempFiles = generator.SaveToFiles();
            // The pre-printed offset and size offset come straight from the parameters; this class
            // does not interpret them.
            Render render = new Render(tempFiles, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }

        /// <summary>
        /// Turns one field list per recipient into one field list per page. Every field placed on a
        /// page is a clone. Fields whose names contain "#" get the 1-based slot number appended,
        /// which matches them to a slot in the template.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            List<List<FieldData>> allPagesData = new List<List<FieldData>>();

            // Copy mode gives each recipient its own page and repeats its fields once per slot.
            // With 2 slots, a field named "Amount#" would appear as "Amount#1" and "Amount#2";
            // with this class's 1 slot, only "Amount#1" appears.
            if (sameRecipientPerPage)
            {

                foreach (List<FieldData> recipient in data)
                {
                    List<FieldData> page = new List<FieldData>();

                    for (int i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        foreach (FieldData fieldData in recipient)
                        {
                            // The suffix is set on the Clone result. The loop relies on this so
                            // that the field from ToFieldData keeps its unsuffixed name for the
                            // next pass of i.
                            FieldData clonedField = fieldData.Clone();

                            // Only names containing "#" belong to a particular slot. Other fields
                            // go onto the page unchanged, once for each pass.
                            if (clonedField.Name.Contains("#"))
                            {
                                clonedField.Name = clonedField.Name + i;
                            }

                            page.Add(clonedField);
                        }
                    }

                    allPagesData.Add(page);
                }
            }
            else
            {

                // Packing mode places recipients in consecutive slots. Slot is the 1-based number
                // of the slot the current recipient takes.
                int slot = 1;

                List<FieldData> page = new List<FieldData>();

                //for each recipient
                foreach (List<FieldData> recipient in data)
                {
                    foreach (FieldData fieldData in recipient)
                    {
                        FieldData clonedField = fieldData.Clone();

                        //append copy n to names containing #
                        if (clonedField.Name.Contains("#"))
                        {
                            // The number is simply appended, so "Amount#" in slot 3 would become
                            // "Amount#3".
                            clonedField.Name = clonedField.Name + slot;
                        }

                        page.Add(clonedField);
                    }

                    // A full page is flushed, and slot is set to 0 so the increment below makes it
                    // 1 for the next page. Tracing 2 slots with recipients A, B and C: A takes
                    // suffix 1, B takes suffix 2 and closes page one, then C takes suffix 1 on a
                    // new page.
                    if (slot >= numberOfFormsPerPage)
                    {

                        allPagesData.Add(page);
                        slot = 0;
                        page = new List<FieldData>();
                    }

                    slot++;

                }

                // Flushes a partly filled last page, such as the page holding C in that trace. An
                // empty data list yields no pages.
                if (page.Count > 0) allPagesData.Add(page);
            }
            return allPagesData;
        }
    }
    #endregion

    #region 5196_LQC-1099Q-2022-Backer-FrVwing.pdf
    /// <summary>
    /// Handler for the 5196_LQC Backer-FrVwing template, with one slot per page. Its code matches
    /// the 5195 handler above; only the attributes and RESOURCE_NAME differ.
    /// </summary>
    [FormType("1099-Q")]
    [FormYear(2022)]
    [Print("5196_LQC-1099Q-2022-Backer-FrVwing.pdf")]
    public class Print_5196_LQC_1099Q_2022_Backer_FrVwing : IPrint
    {
        /// <summary>
        /// Manifest resource name for this template. It must match an embedded resource of the
        /// executing assembly.
        /// </summary>
        public const string RESOURCE_NAME = "7b11175c-560d-4168-872a-e88d2f4a615b";
        public const int FORMS_PER_PAGE = 1;
        public List<I_1099_Q> ExtractOperableItems(List<object> objects)
        {
            Type type = typeof(I_1099_Q);

            // Same filter as in the other handlers: only I_1099_Q implementations pass, and input
            // order is kept.
            return objects.Where(q=> type.IsAssignableFrom(q.GetType())).Select(q => (I_1099_Q)q).ToList();
        }
        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            List<I_1099_Q> printableForms = ExtractOperableItems(forms);
            if (printableForms.Count == 0) throw new Exception("No printable forms found");
            List<List<FieldData>> formsData = new List<List<FieldData>>();
            foreach (I_1099_Q form in printableForms)
            {
                // Relies on the same concrete-type cast as the other handlers. A form of another
                // type makes ToFieldData throw here.
                formsData.Add((form as RalriTo.Forms2022._1099_Q).ToFieldData());
            }
            List<List<FieldData>> filledData = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Copy);

            Assembly assembly = Assembly.GetExecutingAssembly();

            Stream resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            // The draft and corrected flags are derived exactly as in the other handlers.
            Generate generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.CORRECT);
            foreach (List<FieldData> page in filledData)
            {
                generator.ApplyDataToPage(page);
            }

            // The temporary file exists only until its bytes are read back into the MemoryStream.
            string tempFileName = System.IO.Path.GetTempFileName();
            generator.Save(tempFileName);
            MemoryStream stream = new MemoryStream(File.ReadAllBytes(tempFileName));
            stream.Position = 0;
            File.Delete(tempFileName);
            return stream;
        }
        public void Print(List<object> forms, PrintParameters parameters)
        {
            List<I_1099_Q> printableForms = ExtractOperableItems(forms);
            if (printableForms.Count == 0) throw new Exception("No printable forms found");
            List<List<FieldData>> formsData = new List<List<FieldData>>();
            foreach (I_1099_Q form in printableForms)
            {
                formsData.Add((form as RalriTo.Forms2022._1099_Q).ToFieldData());
            }
            List<List<FieldData>> filledData = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Copy);

            Assembly assembly = Assembly.GetExecutingAssembly();

            Stream resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            Generate generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.CORRECT);
            foreach (List<FieldData> page in filledData)
            {
                generator.ApplyDataToPage(page);
            }
            List<String> tempFiles = generator.SaveToFiles();
            // Render receives the files from SaveToFiles together with the pre-printed offsets.
            Render render = new Render(tempFiles, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }

        /// <summary>
        /// Same paging rules as the first handler. With FORMS_PER_PAGE of 1, both branches give one
        /// recipient per page with suffix 1.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            List<List<FieldData>> allPagesData = new List<List<FieldData>>();

            if (sameRecipientPerPage)
            {

                foreach (List<FieldData> recipient in data)
                {
                    List<FieldData> page = new List<FieldData>();

                    for (int i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        foreach (FieldData fieldData in recipient)
                        {
                            FieldData clonedField = fieldData.Clone();

                            if (clonedField.Name.Contains("#"))
                            {
                                clonedField.Name = clonedField.Name + i;
                            }

                            page.Add(clonedField);
                        }
                    }

                    allPagesData.Add(page);
                }
            }
            else
            {

                // Slot starts at 1 so that the first recipient's "#" fields end in 1.
                int slot = 1;

                List<FieldData> page = new List<FieldData>();

                //for each recipient
                foreach (List<FieldData> recipient in data)
                {
                    foreach (FieldData fieldData in recipient)
                    {
                        FieldData clonedField = fieldData.Clone();

                        //append copy n to names containing #
                        if (clonedField.Name.Contains("#"))
                        {
                            clonedField.Name = clonedField.Name + slot;
                        }

                        page.Add(clonedField);
                    }

                    // With one slot per page, this is true after every recipient.
                    if (slot >= numberOfFormsPerPage)
                    {

                        allPagesData.Add(page);
                        slot = 0;
                        page = new List<FieldData>();
                    }

                    slot++;

                }

                // After a flush inside the loop the page is empty, so this adds nothing unless the
                // last recipient was left unflushed.
                if (page.Count > 0) allPagesData.Add(page);
            }
            return allPagesData;
        }
    }
    #endregion

    #region 5196_LQC-1099Q-2022-Backer.pdf
    /// <summary>
    /// Handler for the 5196_LQC Backer template. It is the only handler here whose FORMS_PER_PAGE
    /// is 0.
    /// </summary>
    [FormType("1099-Q")]
    [FormYear(2022)]
    [Print("5196_LQC-1099Q-2022-Backer.pdf")]
    public class Print_5196_LQC_1099Q_2022_Backer : IPrint
    {
        /// <summary>
        /// Manifest resource name of the Backer template in the executing assembly.
        /// </summary>
        public const string RESOURCE_NAME = "957753d1-3e59-4b9d-a4f9-e9cc3ede035b";
        /// <summary>
        /// Set to 0 for this template. In packing mode slot starts at 1, so slot &gt;= 0 holds
        /// after every recipient. Each recipient then gets its own page with "#" fields suffixed 1,
        /// just as with a value of 1.
        /// </summary>
        public const int FORMS_PER_PAGE = 0;
        public List<I_1099_Q> ExtractOperableItems(List<object> objects)
        {
            Type type = typeof(I_1099_Q);

            return objects.Where(q=> type.IsAssignableFrom(q.GetType())).Select(q => (I_1099_Q)q).ToList();
        }
        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            List<I_1099_Q> printableForms = ExtractOperableItems(forms);
            if (printableForms.Count == 0) throw new Exception("No printable forms found");
            List<List<FieldData>> formsData = new List<List<FieldData>>();
            foreach (I_1099_Q form in printableForms)
            {
                // Each form becomes one field list. The number of lists equals the number of
                // I_1099_Q objects kept by the filter.
                formsData.Add((form as RalriTo.Forms2022._1099_Q).ToFieldData());
            }
            List<List<FieldData>> filledData = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Copy);

            Assembly assembly = Assembly.GetExecutingAssembly();

            Stream resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            // The template stream, draft flag and corrected flag are built the same way as in the
            // other handlers.
            Generate generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.CORRECT);
            foreach (List<FieldData> page in filledData)
            {
                generator.ApplyDataToPage(page);
            }

            // The document passes through a temporary file and is returned fully loaded in memory.
            string tempFileName = System.IO.Path.GetTempFileName();
            generator.Save(tempFileName);
            MemoryStream stream = new MemoryStream(File.ReadAllBytes(tempFileName));
            stream.Position = 0;
            File.Delete(tempFileName);
            return stream;
        }
        public void Print(List<object> forms, PrintParameters parameters)
        {
            List<I_1099_Q> printableForms = ExtractOperableItems(forms);
            if (printableForms.Count == 0) throw new Exception("No printable forms found");
            List<List<FieldData>> formsData = new List<List<FieldData>>();
            foreach (I_1099_Q form in printableForms)
            {
                formsData.Add((form as RalriTo.Forms2022._1099_Q).ToFieldData());
            }
            List<List<FieldData>> filledData = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Copy);

            Assembly assembly = Assembly.GetExecutingAssembly();

            Stream resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            Generate generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.CORRECT);
            foreach (List<FieldData> page in filledData)
            {
                generator.ApplyDataToPage(page);
            }
            // Print differs from PrintToPDF only from this point on: the files go to Render
            // instead of being read back.
            List<String> tempFiles = generator.SaveToFiles();
            Render render = new Render(tempFiles, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }

        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            List<List<FieldData>> allPagesData = new List<List<FieldData>>();

            if (sameRecipientPerPage)
            {

                foreach (List<FieldData> recipient in data)
                {
                    List<FieldData> page = new List<FieldData>();

                    // With this class's value of 0, this loop makes no pass.
                    for (int i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        foreach (FieldData fieldData in recipient)
                        {
                            FieldData clonedField = fieldData.Clone();

                            if (clonedField.Name.Contains("#"))
                            {
                                clonedField.Name = clonedField.Name + i;
                            }

                            page.Add(clonedField);
                        }
                    }

                    allPagesData.Add(page);
                }
            }
            else
            {

                int slot = 1;

                List<FieldData> page = new List<FieldData>();

                //for each recipient
                foreach (List<FieldData> recipient in data)
                {
                    foreach (FieldData fieldData in recipient)
                    {
                        FieldData clonedField = fieldData.Clone();

                        //append copy n to names containing #
                        if (clonedField.Name.Contains("#"))
                        {
                            clonedField.Name = clonedField.Name + slot;
                        }

                        page.Add(clonedField);
                    }

                    // Tracing 0 slots with recipients A and B: A is added with suffix 1, 1 >= 0
                    // flushes its page and slot becomes 0 then 1, and B gets the same treatment on
                    // a second page.
                    if (slot >= numberOfFormsPerPage)
                    {

                        allPagesData.Add(page);
                        slot = 0;
                        page = new List<FieldData>();
                    }

                    slot++;

                }

                // Only an empty data list leaves this page empty at the end, and then no page is
                // added.
                if (page.Count > 0) allPagesData.Add(page);
            }
            return allPagesData;
        }
    }
    #endregion

    #region 5196_LQC-1099Q-2022-FrVwng.pdf
    /// <summary>
    /// Handler for the 5196_LQC FrVwng template, with one slot per page. Its code matches the 5195
    /// handler; only the attributes and RESOURCE_NAME differ.
    /// </summary>
    [FormType("1099-Q")]
    [FormYear(2022)]
    [Print("5196_LQC-1099Q-2022-FrVwng.pdf")]
    public class Print_5196_LQC_1099Q_2022_FrVwng : IPrint
    {
        /// <summary>
        /// Manifest resource name for this template's PDF in the executing assembly.
        /// </summary>
        public const string RESOURCE_NAME = "3181d469-2f9e-4eba-bbde-fd0e4c2e3770";
        public const int FORMS_PER_PAGE = 1;
        public List<I_1099_Q> ExtractOperableItems(List<object> objects)
        {
            Type type = typeof(I_1099_Q);

            // Non-I_1099_Q objects are dropped silently, and the later empty-list check catches
            // the case where nothing remains.
            return objects.Where(q=> type.IsAssignableFrom(q.GetType())).Select(q => (I_1099_Q)q).ToList();
        }
        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            List<I_1099_Q> printableForms = ExtractOperableItems(forms);
            if (printableForms.Count == 0) throw new Exception("No printable forms found");
            List<List<FieldData>> formsData = new List<List<FieldData>>();
            foreach (I_1099_Q form in printableForms)
            {
                formsData.Add((form as RalriTo.Forms2022._1099_Q).ToFieldData());
            }
            // The form kind chooses the paging branch, and FORMS_PER_PAGE sets the slot count.
            List<List<FieldData>> filledData = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Copy);

            Assembly assembly = Assembly.GetExecutingAssembly();

            Stream resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            Generate generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.CORRECT);
            foreach (List<FieldData> page in filledData)
            {
                generator.ApplyDataToPage(page);
            }

            string tempFileName = System.IO.Path.GetTempFileName();
            generator.Save(tempFileName);
            // The whole document is read into memory so that the temporary file can be removed
            // right after.
            MemoryStream stream = new MemoryStream(File.ReadAllBytes(tempFileName));
            stream.Position = 0;
            File.Delete(tempFileName);
            return stream;
        }
        public void Print(List<object> forms, PrintParameters parameters)
        {
            List<I_1099_Q> printableForms = ExtractOperableItems(forms);
            if (printableForms.Count == 0) throw new Exception("No printable forms found");
            List<List<FieldData>> formsData = new List<List<FieldData>>();
            foreach (I_1099_Q form in printableForms)
            {
                formsData.Add((form as RalriTo.Forms2022._1099_Q).ToFieldData());
            }
            List<List<FieldData>> filledData = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Copy);

            Assembly assembly = Assembly.GetExecutingAssembly();

            Stream resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            Generate generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.CORRECT);
            foreach (List<FieldData> page in filledData)
            {
                generator.ApplyDataToPage(page);
            }
            // The files returned here are what Render prints; this class does not delete them.
            List<String> tempFiles = generator.SaveToFiles();
            Render render = new Render(tempFiles, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }

        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            List<List<FieldData>> allPagesData = new List<List<FieldData>>();

            if (sameRecipientPerPage)
            {

                foreach (List<FieldData> recipient in data)
                {
                    List<FieldData> page = new List<FieldData>();

                    // One pass per slot. At 1, each recipient's fields appear once with suffix 1.
                    for (int i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        foreach (FieldData fieldData in recipient)
                        {
                            FieldData clonedField = fieldData.Clone();

                            if (clonedField.Name.Contains("#"))
                            {
                                clonedField.Name = clonedField.Name + i;
                            }

                            page.Add(clonedField);
                        }
                    }

                    allPagesData.Add(page);
                }
            }
            else
            {

                int slot = 1;

                List<FieldData> page = new List<FieldData>();

                //for each recipient
                foreach (List<FieldData> recipient in data)
                {
                    foreach (FieldData fieldData in recipient)
                    {
                        FieldData clonedField = fieldData.Clone();

                        //append copy n to names containing #
                        if (clonedField.Name.Contains("#"))
                        {
                            // The slot number appended here must match the numbered field names in
                            // this class's template.
                            clonedField.Name = clonedField.Name + slot;
                        }

                        page.Add(clonedField);
                    }

                    // With one slot, every recipient closes its own page.
                    if (slot >= numberOfFormsPerPage)
                    {

                        allPagesData.Add(page);
                        slot = 0;
                        page = new List<FieldData>();
                    }

                    slot++;

                }

                // Adds any remaining page; with one slot per page, the loop has already flushed
                // everything.
                if (page.Count > 0) allPagesData.Add(page);
            }
            return allPagesData;
        }
    }
    #endregion
}
