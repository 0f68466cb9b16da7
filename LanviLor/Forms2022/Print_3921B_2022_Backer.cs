/*
 * Turns the 3921 items in a mixed object list into template pages, either returned as an in-memory
 * PDF stream or sent on to a renderer for printing. Both public methods filter the items, convert
 * each to a field list, let FillFormsData arrange the lists into pages, and apply those pages in
 * order to a Generate instance built on the embedded template. The slot count here is zero, so in
 * recipient mode every form produces an empty page. In the other mode every form gets a page of
 * its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FireFormCode;
using RalriTo;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;


namespace LanviLor.Forms2022
{
    [FormType("3921")]
    [FormYear(2022)]
    [Print("3921B_2022-Backer.pdf")]
    public class Print_3921B_2022_Backer : IPrint
    {
        /// <summary>
        /// Manifest resource name of the template that both output paths open; when nothing by this
        /// name is embedded, GetManifestResourceStream yields null.
        /// </summary>
        public const string RESOURCE_NAME = "e9febb11-a42c-4df2-bf31-9c7f94b62a67";
        /// <summary>
        /// Because the count is zero, the recipient-mode loop in FillFormsData never runs. In
        /// packing mode the page-full test passes after each form.
        /// </summary>
        public const int FORMS_PER_PAGE = 0;  // This will always print 0 forms on a page

        /// <summary>
        /// Filters by runtime type, so any object that is or implements I_3921 is kept in input
        /// order and all others are dropped. A null entry cannot be filtered, because GetType is
        /// called on it.
        /// </summary>
        public List<I_3921> ExtractOperableItems(List<object> objects)
        {
            Type formType = typeof(I_3921);
            return objects
                .Where(q => formType.IsAssignableFrom(q.GetType()))
                .Select(q => (I_3921)q).ToList();
        }
        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            List<I_3921> forms3921 = ExtractOperableItems(forms);

            // Validate we have printable forms
            if (forms3921.Count == 0)
            {
                throw new Exception("No printable forms found");
            }
            
            List<List<FieldData>> data = new List<List<FieldData>>();
            foreach (var form in forms3921)
            {
                // The item is expected to be the concrete RalriTo.Forms2022._3921 class, because
                // the as-cast yields null for any other implementation and ToFieldData is then
                // called on it.
                var form3921 = form as RalriTo.Forms2022._3921;
                // Generate the field data
                data.Add(form3921.ToFieldData());
            }
            var filledData = FillFormsData(data, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Recipient);

            var assembly = Assembly.GetExecutingAssembly();
            var resource = assembly.GetManifestResourceStream(RESOURCE_NAME);

            var generator = new Generate(resource, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.FullSize);
            foreach (var pageData in filledData)
            {
                generator.ApplyDataToPage(pageData);
            }
            // The result is saved to a temporary file, copied into memory, and the file is
            // deleted, so the returned stream is independent of the disk.
            var filename = Path.GetTempFileName();
            generator.Save(filename);

            MemoryStream output = new MemoryStream(File.ReadAllBytes(filename));
            output.Position = 0;
            File.Delete(filename);

            return output;
        }

        /// <summary>
        /// Uses the same page building as PrintToPDF, but writes the generator output to files and
        /// passes them, with the pre-printed offsets, to Render.
        /// </summary>
        public void Print(List<object> forms, PrintParameters parameters)
        {
            List<I_3921> forms3921 = ExtractOperableItems(forms);

            // Validate we have printable forms
            if (forms3921.Count == 0)
            {
                throw new Exception("No printable forms found");
            }
            
            // Add the data to the output
            List<List<FieldData>> data = new List<List<FieldData>>();
            foreach (var form in forms3921)
            {
                var form3921 = form as RalriTo.Forms2022._3921;
                // Generate the field data
                data.Add(form3921.ToFieldData());
            }
            var filledData = FillFormsData(data, FORMS_PER_PAGE, (parameters.FormKind == PrintParameters.FormKindEnum.Recipient));

            var assembly = Assembly.GetExecutingAssembly();
            var resource = assembly.GetManifestResourceStream(RESOURCE_NAME);
            
            var generator = new Generate(resource, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.FullSize);
            foreach (var pageData in filledData)
            {
                generator.ApplyDataToPage(pageData);
            }
            var filenames = generator.SaveToFiles();
            var render = new Render(filenames, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }
        // This extra function will assign the field new names with a number appended to expand a single set of field data into multiple forms
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            // Returns one field list per page. Field names containing # get the slot number
            // appended (X# becomes X#1), and names without # keep their name.
            List<List<FieldData>> filledData = new List<List<FieldData>>();
            if (sameRecipientPerPage)
            {
                // Since there may be multiple recipients for the same print item we need to create a full data set for each recipient data.
                foreach (var recipient in data)
                {
                    // With zero slots this inner loop is skipped, so each form in recipient mode
                    // still adds one page, but that page is empty.
                    var page = new List<FieldData>();
                    // For each form fill add the forms with the adjusted names
                    for (int slot = 1; slot <= numberOfFormsPerPage; slot++)
                    {
                        foreach (var field in recipient)
                        {
                            // Renaming is done on the clone, leaving the field from data as it
                            // was.
                            FieldData clone = field.Clone();
                            if (clone.Name.Contains("#"))
                            {
                                clone.Name = clone.Name + slot;
                            }
                            page.Add(clone);
                        }
                    }
                    filledData.Add(page);
                }
            }
            else
            {
                // Packing mode: slot starts at 1. Each form's fields are suffixed with the current
                // slot, and the page closes once slot reaches the slot count.
                int slot = 1;
                List<FieldData> page = new List<FieldData>();
                // Fill all the data per page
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
                    // With a slot count of zero, 1 >= 0 already holds for the first form. Each
                    // form is therefore closed into its own page, with suffix 1 on its # fields.
                    if (slot >= numberOfFormsPerPage)
                    {
                        filledData.Add(page);
                        // Setting slot to 0 lets the following increment begin the next page at
                        // slot 1.
                        slot = 0;
                        page = new List<FieldData>();
                    }
                    slot++;
                }
                // There may be remaining fields that have not been completed
                if (page.Count > 0)
                {
                    // A partly filled final page is still added. With zero slots every page has
                    // already been closed, so page is empty here and nothing more is added.
                    filledData.Add(page);
                }
            }

            return filledData;
        }
    }
}
