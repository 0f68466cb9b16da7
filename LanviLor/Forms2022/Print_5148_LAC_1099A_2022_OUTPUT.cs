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
        /// Manifest resource name of this layout's embedded template. GetManifestResourceStream
        /// returns null if the name does not match exactly.
        /// </summary>
        public const string RESOURCE_NAME = "9eaf766f-6ac0-4476-9cec-9ddd4326370d";

        /// <summary>
        /// Three slots per page. This is both the copy count for Copy A and the packing size
        /// otherwise.
        /// </summary>
        public const int FORMS_PER_PAGE = 3;

        public List<I_1099_A> ExtractOperableItems (List<object> objects)
        {
            Type mine = typeof(I_1099_A);
            // A null element throws here, because GetType is called on it.
            List<I_1099_A> list = objects.Where(q => mine.IsAssignableFrom(q.GetType())).Select(q=> (I_1099_A)q).ToList();
            return list;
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
                // Every item must be a concrete _1099_A; any other I_1099_A makes f null here.
                _1099_A f = operableItem as _1099_A;
                allRecipients.Add(f.ToFieldData());
            }
            // Generate 3 copies for each recipient
            List<List<FieldData>> adjustedList = FillFormsData(allRecipients, FORMS_PER_PAGE,
                parameters.FormKind == PrintParameters.FormKindEnum.CopyA);

            // Assemble the PDF
            Assembly _assembly = Assembly.GetExecutingAssembly();
            Stream inputStream = _assembly.GetManifestResourceStream(RESOURCE_NAME);

            Generate generate = new Generate(inputStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.IRS);
            foreach (var data in adjustedList)
            {
                generate.ApplyDataToPage(data);
            }
            // Return the memory Stream
            string tempFile = Path.GetTempFileName();
            // Save fills the empty temp file that GetTempFileName created.
            generate.Save(tempFile);

            MemoryStream stream = new MemoryStream(File.ReadAllBytes(tempFile));
            stream.Position = 0;

            // The bytes are already in memory, so the temp file can go. The caller owns the
            // returned stream.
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
                _1099_A f = operableItem as _1099_A;
                allRecipients.Add(f.ToFieldData());
            }

            // Generate 3 copies for each recipient
            List<List<FieldData>> adjustedList = FillFormsData(allRecipients, FORMS_PER_PAGE,
                parameters.FormKind == PrintParameters.FormKindEnum.CopyA);


            Assembly _assembly = Assembly.GetExecutingAssembly();
            Stream inputStream = _assembly.GetManifestResourceStream(RESOURCE_NAME);
            Generate generate = new Generate(inputStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.IRS);
            foreach (var data in adjustedList)
            {
                generate.ApplyDataToPage(data);
            }
            List<string> files = generate.SaveToFiles();

            // The offsets shift output to line up with preprinted stock.
            Render render = new Render(files, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }

        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            List<List<FieldData>> adjustedList = new List<List<FieldData>>();
            if (sameRecipientPerPage)
            {
                foreach (var item in data)
                {

                    List<FieldData> currItem = new List<FieldData>();
                    // For Copy A, "X#" becomes "X#1" to "X#3" on one page. Fields without '#' are
                    // added three times under the same name.
                    for (int cpCount = 1; cpCount <= numberOfFormsPerPage; ++cpCount)
                    {
                        foreach (var field in item)
                        {
                            // Clone so that renaming one copy does not change the source or the
                            // other copies.
                            FieldData newField = field.Clone();
                            if (newField.Name.Contains("#"))
                            {
                                newField.Name = newField.Name + cpCount;
                            }
                            currItem.Add(newField);
                        }
                    }
                    adjustedList.Add(currItem);
                }
            }
            else
            {
                int fCount = 1;
                List<FieldData> currItem = new List<FieldData>();
                foreach (var item in data)
                {
                    foreach (var field in item)
                    {
                        FieldData newField = field.Clone();
                        if (newField.Name.Contains("#"))
                        {
                            newField.Name = newField.Name + fCount;
                        }
                        currItem.Add(newField);
                    }
                    if (fCount >= numberOfFormsPerPage)
                    {
                        adjustedList.Add(currItem);
                        // Set to 0 so the increment below starts the next page at slot 1.
                        fCount = 0;
                        currItem = new List<FieldData>();
                    }
                    fCount++;
                }
                // A part-filled last page is kept. For example, 4 recipients give pages of 3 and
                // 1.
                if (currItem.Count > 0)
                {
                    adjustedList.Add(currItem);
                }
            }
            return adjustedList;
        }
    }
}
