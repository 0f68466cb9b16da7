/*
 * Fills the embedded 3921 template with data from the I_3921 items in a mixed object list, and
 * either returns the result as a PDF stream or prints it through a renderer. The items are
 * filtered and turned into field lists. FillFormsData then lays the lists out as pages, and the
 * pages are applied one by one to a Generate instance. With one slot per page, both layout modes
 * give the same result: one page per form, with slot suffix 1 on every # field.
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
    [Print("3921B_2022-CopyB-Backer-FrVwng.pdf")]
    public class Print_3921B_2022_CopyB_Backer_FrVwng : IPrint
    {
        /// <summary>
        /// Template resource looked up in the executing assembly; if no resource has this name, the
        /// stream returned is null.
        /// </summary>
        public const string RESOURCE_NAME = "e0858aaa-a122-4d77-ba4c-27aaa7b4af05";
        /// <summary>
        /// With a count of 1, the recipient loop runs exactly once and the packing test closes a
        /// page after every form. The two modes therefore give identical pages.
        /// </summary>
        public const int FORMS_PER_PAGE = 1;  // This will always print 1 forms on a page

        /// <summary>
        /// Returns, in input order, the objects whose runtime type is or implements I_3921, and
        /// drops every other object. No entry may be null, since GetType is called on each one.
        /// </summary>
        public List<I_3921> ExtractOperableItems(List<object> objects)
        {
            Type formType = typeof(I_3921);
            return objects
                .Where(q => formType.IsAssignableFrom(q.GetType()))
                .Select(q => (I_3921)q).ToList();
        }
        /// <summary>
        /// Throws when the input holds no I_3921 item. Otherwise it returns the generated document
        /// as a MemoryStream whose position is the start.
        /// </summary>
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
                // The as-cast expects the concrete RalriTo.Forms2022._3921 class; for any other
                // I_3921 type it gives null, and ToFieldData is then called on null.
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
            // The saved file is read back in full, then deleted, so the returned stream needs no
            // file behind it.
            var filename = Path.GetTempFileName();
            generator.Save(filename);

            MemoryStream output = new MemoryStream(File.ReadAllBytes(filename));
            output.Position = 0;
            File.Delete(filename);

            return output;
        }

        /// <summary>
        /// Does the same filtering, conversion and page filling as PrintToPDF, then saves to files
        /// and passes them, with the pre-printed offsets, to Render.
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
            // Produces one field list per page by cloning each form's fields. Any name containing
            // # gets the slot number appended, so X# becomes X#1.
            List<List<FieldData>> filledData = new List<List<FieldData>>();
            if (sameRecipientPerPage)
            {
                // Since there may be multiple recipients for the same print item we need to create a full data set for each recipient data.
                foreach (var recipient in data)
                {
                    var page = new List<FieldData>();
                    // For each form fill add the forms with the adjusted names
                    for (int slot = 1; slot <= numberOfFormsPerPage; slot++)
                    {
                        foreach (var field in recipient)
                        {
                            // The suffix is written to the clone, so the field in data is left
                            // unchanged.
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
                // Packing mode numbers slots across consecutive forms. With one slot per page,
                // every form is placed in slot 1 and closes its own page.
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
                    // With a slot count of 1, this test holds after every form. The page is added,
                    // and slot drops to 0 so that the increment brings it back to 1.
                    if (slot >= numberOfFormsPerPage)
                    {
                        filledData.Add(page);
                        slot = 0;
                        page = new List<FieldData>();
                    }
                    slot++;
                }
                // There may be remaining fields that have not been completed
                if (page.Count > 0)
                {
                    // Adds a final page only when forms remain that did not close a page. With one
                    // slot per page none remain, unless the last form had no fields.
                    filledData.Add(page);
                }
            }

            return filledData;
        }
    }
}
