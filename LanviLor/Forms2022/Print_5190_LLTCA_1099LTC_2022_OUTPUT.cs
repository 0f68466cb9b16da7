using RalriTo.Forms2022;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace LanviLor.Forms2022
{
    /// <summary>
    /// Class registered as the 1099-LTC 2022 recipient-copy layout, filling the embedded template
    /// with up to three returns per page.
    /// </summary>
    [FormType("1099-LTC"), FormYear((short)2022), Print("5190_LLTCA-1099LTC-2022-OUTPUT.pdf")]
    public class Print_5190_LLTCA_1099LTC_2022_OUTPUT : IPrint
    {
        public const string RESOURCE_NAME = "4f71ed1f-ff5c-4cb1-b14d-1376d55835ae";

        /// <summary>
        /// Number of returns on each page. Fields whose names hold "#" get a slot suffix from 1 to
        /// this value.
        /// </summary>
        public const int FORMS_PER_PAGE = 3;

        /// <summary>
        /// Keeps only the objects that implement I_1099_LTC, in their original order. A null entry
        /// throws here, because GetType is called on every item.
        /// </summary>
        public List<I_1099_LTC> ExtractOperableItems(List<object> objects)
        {
            var d = typeof(I_1099_LTC);
            var data = objects.Where(q => d.IsAssignableFrom(q.GetType())).Select(q => (I_1099_LTC)q).ToList();
            return data;
        }

        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            var data = ExtractOperableItems(forms);

            if (data.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            List<List<FieldData>> finalData = new List<List<FieldData>>();
            foreach (I_1099_LTC obj in data)
            {
                // Only _1099_LTC instances can be filled. Any other I_1099_LTC implementation
                // gives null here, and ToFieldData then throws.
                _1099_LTC internalData = obj as _1099_LTC;
                finalData.Add(internalData.ToFieldData());
            }
            // Original copies repeat each return in every slot of its own page. Other kinds pack
            // different returns into the slots.
            List<List<FieldData>> fieldMatrix = FillFormsData(finalData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Original);


            var a = Assembly.GetExecutingAssembly();
            // GetManifestResourceStream returns null when no resource has this name, so the name
            // must match the embedded template.
            Stream stream = a.GetManifestResourceStream(RESOURCE_NAME);
            Generate generator = new Generate(stream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Centered);
            foreach (var page in fieldMatrix)
            {
                generator.ApplyDataToPage(page);
            }
            // Generate saves to a path, so the PDF goes through a temp file that is read fully
            // into memory and then deleted.
            var file = Path.GetTempFileName();
            generator.Save(file);
            var rtn = new MemoryStream(File.ReadAllBytes(file));
            // Rewound so the caller reads from the first byte.
            rtn.Position = 0;
            File.Delete(file);
            return rtn;
        }

        public void Print(List<object> forms, PrintParameters parameters)
        {
            var data = ExtractOperableItems(forms);

            if (data.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            List<List<FieldData>> finalData = new List<List<FieldData>>();
            foreach (I_1099_LTC obj in data)
            {
                _1099_LTC internalData = obj as _1099_LTC;
                finalData.Add(internalData.ToFieldData());
            }
            List<List<FieldData>> fieldMatrix = FillFormsData(finalData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Original);


            var a = Assembly.GetExecutingAssembly();
            Stream stream = a.GetManifestResourceStream(RESOURCE_NAME);
            Generate generator = new Generate(stream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Centered);
            foreach (var page in fieldMatrix)
            {
                generator.ApplyDataToPage(page);
            }
            var pdfFiles = generator.SaveToFiles();
            // The offsets shift and scale the output to line up with pre-printed paper.
            Render printer = new Render(pdfFiles, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            printer.PrintPdf();
        }


        #region Pdf Utils
        /// <summary>
        /// Builds one field list per page. With 7 returns and 3 per page, packing gives pages of 3,
        /// 3 and 1 returns, with slot suffixes 1,2,3 | 1,2,3 | 1.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            List<List<FieldData>> finalData = new List<List<FieldData>>();
            if (sameRecipientPerPage)
            {
                foreach (List<FieldData> pageOfData in data)
                {
                    List<FieldData> pageData = new List<FieldData>();
                    for (int i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        foreach (FieldData field in pageOfData)
                        {
                            // Each field is cloned so that renaming it never alters the caller's
                            // list or another slot's copy.
                            var clonedField = field.Clone();
                            if (clonedField.Name.Contains("#"))
                                clonedField.Name += i;
                            pageData.Add(clonedField);
                        }
                    }
                    finalData.Add(pageData);
                }
            }
            else
            {
                int pageCounter = 1;
                List<FieldData> pageData = new List<FieldData>();
                foreach (List<FieldData> pageOfData in data)
                {
                    foreach (FieldData field in pageOfData)
                    {
                        var clonedField = field.Clone();
                        if (clonedField.Name.Contains("#"))
                            clonedField.Name += pageCounter;
                        pageData.Add(clonedField);
                    }
                    if (pageCounter >= numberOfFormsPerPage)
                    {
                        finalData.Add(pageData);
                        // The counter is set to 0 and then incremented below, so the next page
                        // starts at slot 1.
                        pageCounter = 0;
                        pageData = new List<FieldData>();
                    }
                    pageCounter++;
                }
                // A last page that is only partly filled is still emitted.
                if (pageData.Count > 0)
                    finalData.Add(pageData);
            }

            return finalData;
        }
        #endregion
    }
}
