/*
 * Prints 1099-A forms on a three-slot layout taken from an embedded template. Input objects
 * implementing I_1099_A are converted to field lists through _1099_A.ToFieldData, and
 * FillFormsData groups those lists into pages. Each page is applied in order to a Generate
 * instance. PrintToPDF returns the result as an in-memory stream, and Print saves it to files for
 * Render. CopyA requests put one recipient in all three slots of a page, and other kinds pack
 * three recipients per page.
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
    // 5148_LAC
    //
    [FormType("1099-A")]
    [FormYear(2022)]
    [Print("5148_LAC-1099A-2022-OUTPUT.pdf")]
    public class Print_5148_LAC_1099A_2022_OUTPUT: IPrint
    {
        /// <summary>
        /// This exact manifest resource name is looked up in the executing assembly. A name that
        /// does not match gives a null template stream.
        /// </summary>
        public const string RESOURCE_NAME = "9eaf766f-6ac0-4476-9cec-9ddd4326370d";

        /// <summary>
        /// Slots are numbered 1 to 3, and the number is appended to field names that contain '#'.
        /// </summary>
        public const int FORMS_PER_PAGE = 3;

        public List<I_1099_A> ExtractOperableItems (List<object> objects)
        {
            Type formType = typeof(I_1099_A);
            // Keeps only objects implementing I_1099_A, in input order. A null element throws at
            // GetType.
            return objects.Where(q => formType.IsAssignableFrom(q.GetType())).Select(q=> (I_1099_A)q).ToList();
        }

        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            List<I_1099_A> operableItems = ExtractOperableItems(forms);
            // An input with no 1099-A objects, including one made only of other types, throws
            // here.
            if (operableItems.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            // Now convert each item to it's fieldData
            List<List<FieldData>> allRecipients = new List<List<FieldData>>();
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
            Stream inputStream = assembly.GetManifestResourceStream(RESOURCE_NAME);

            // The third argument is true only for the IRS print type.
            Generate generator = new Generate(inputStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.IRS);
            foreach (var page in adjustedList)
            {
                generator.ApplyDataToPage(page);
            }
            // Return the memory Stream
            string tempFile = Path.GetTempFileName();
            // GetTempFileName has already created the file, and Save writes the document into it.
            generator.Save(tempFile);

            MemoryStream stream = new MemoryStream(File.ReadAllBytes(tempFile));
            stream.Position = 0;

            // This is reached only when every earlier step succeeds. The returned stream holds its
            // own copy of the bytes.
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
            // Render receives these file paths together with the pre-printed offsets.
            List<string> files = generator.SaveToFiles();

            Render render = new Render(files, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }

        /// <summary>
        /// Returns one field list per page. An empty input returns no pages.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            List<List<FieldData>> adjustedList = new List<List<FieldData>>();
            if (sameRecipientPerPage)
            {
                foreach (var recipient in data)
                {

                    List<FieldData> page = new List<FieldData>();
                    // In CopyA mode, a recipient with field "Name#" produces Name#1, Name#2 and
                    // Name#3 on its own page. Fields without '#' repeat unchanged in each slot.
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
                    // With 5 recipients, recipients 1 to 3 fill page one. The slot then returns to
                    // 1 through the reset to 0 followed by the increment.
                    if (slot >= numberOfFormsPerPage)
                    {
                        adjustedList.Add(page);
                        slot = 0;
                        page = new List<FieldData>();
                    }
                    slot++;
                }
                // This keeps the last partial page, which in the five-recipient example holds
                // recipients 4 and 5.
                if (page.Count > 0)
                {
                    adjustedList.Add(page);
                }
            }
            return adjustedList;
        }
    }
}
