/*
 * Fills one embedded PDF template with 1099-G data per record and returns it as an in-memory PDF
 * stream or renders it for printing. Both entry points share the data path: ExtractOperableItems
 * narrows the input, ToFieldData yields each record's fields, FillFormsData groups them into
 * pages, and each page is applied to one Generate instance in turn. FORMS_PER_PAGE is 1, so every
 * record ends up on its own page whichever grouping mode is chosen.
 */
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
    [FormType("1099-G")]
    [FormYear(2022)]
    [Print("5157_LGB-1099G-2022-FrVwng.pdf")]
    public class Print_5157_LGB_1099G_2022_FrVwng : IPrint
    {
        public const string RESOURCE_NAME = "b2893fb1-9ad1-4da7-981f-fa5aea4e3439";
        public const int FORMS_PER_PAGE = 1;

        /// <summary>
        /// Filters by runtime type, so any object implementing I_1099_G passes, in its original
        /// order; a null entry throws when GetType is called.
        /// </summary>
        public List<I_1099_G> ExtractOperableItems(List<object> objects)
        {
            //Extract operable items of this type.
            return objects.Where(q => typeof(I_1099_G).IsAssignableFrom(q.GetType())).Select(q => (I_1099_G)q).ToList();
        }

        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            //Filter down
            var printableForms = ExtractOperableItems(forms);
            if (printableForms.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            List<List<FieldData>> formData = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                // The as-cast expects each item to be a _1099_G; any other I_1099_G implementation
                // becomes null before ToFieldData is invoked.
                formData.Add((form as _1099_G).ToFieldData());
            }

            var filledData = FillFormsData(formData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.OneRecipientPerPage);

            //Now make a generator.
            Assembly assembly = Assembly.GetExecutingAssembly();
            // Named by RESOURCE_NAME; a missing resource gives a null stream here, which goes
            // straight into Generate.
            Stream resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            var generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.RegularPrintUSPS);
            foreach (var page in filledData)
            {
                generator.ApplyDataToPage(page);
            }
            string tempFile = Path.GetTempFileName();
            generator.Save(tempFile);
            // Reading the whole file and then deleting it leaves the caller a stream held fully in
            // memory, rewound to position 0.
            MemoryStream ms = new MemoryStream(File.ReadAllBytes(tempFile));
            ms.Position = 0;
            File.Delete(tempFile);
            return ms;
        }

        public void Print(List<object> forms, PrintParameters parameters)
        {
            //Filter down
            var printableForms = ExtractOperableItems(forms);
            // An empty or unmatched input stops here, before the template is opened.
            if (printableForms.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            List<List<FieldData>> formData = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                formData.Add((form as _1099_G).ToFieldData());
            }

            var filledData = FillFormsData(formData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.OneRecipientPerPage);

            //Now make a generator.
            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            var generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.RegularPrintUSPS);
            foreach (var page in filledData)
            {
                generator.ApplyDataToPage(page);
            }

            // SaveToFiles hands back the generated files, which Render takes along with the
            // pre-printed position and size offsets before PrintPdf is called.
            var tempFiles = generator.SaveToFiles();

            var renderer = new Render(tempFiles, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            renderer.PrintPdf();
        }

        /// <summary>
        /// Grouping has two modes. Either the same record is repeated in every slot of a page, or
        /// successive records fill slots 1 to numberOfFormsPerPage and then wrap to a new page.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            //Make a return to collect data together.
            List<List<FieldData>> ret = new List<List<FieldData>>();
            if (sameRecipientPerPage) //Fill up all associated forms with the same data.
            {
                foreach (var item in data)
                {
                    List<FieldData> copy = new List<FieldData>(); //Make new copy.
                    //Fill this.
                    for (int slot = 1; slot <= numberOfFormsPerPage; slot++)
                    {
                        foreach (var field in item)
                        {
                            var clone = field.Clone();
                            // Only names containing '#' are numbered, with the slot appended:
                            // 'Tax#' in slot 2 becomes 'Tax#2'.
                            if (clone.Name.Contains("#"))
                            {
                                clone.Name += slot.ToString();
                            }
                            copy.Add(clone);
                        }
                    }
                    ret.Add(copy);
                }
            }
            else //Fill one form PER page with different data.
            {
                int slot = 1;
                List<FieldData> copy = new List<FieldData>(); //Make new change
                foreach (var item in data)         //data is for each person, item is each field INDEPENDENT of number of forms.
                {
                    foreach (var field in item)
                    {
                        var clone = field.Clone();

                        //name resolved
                        if (clone.Name.Contains("#"))
                        {
                            clone.Name += slot.ToString();
                        }
                        copy.Add(clone); //Add to the data.
                    }

                    // With numberOfFormsPerPage at 1, slot is 1 after each reset, so this is true
                    // for every record and each record gets its own page.
                    if (slot >= numberOfFormsPerPage)
                    {
                        ret.Add(copy);
                        slot = 0; //Reset
                        copy = new List<FieldData>();
                    }
                    slot++;
                }

                //Whoops! Forgot to add any incomplete pages. Add these now.
                if (copy.Count > 0)
                {
                    ret.Add(copy);
                }
            }

            // Pages come back in record order, ready for ApplyDataToPage.
            return ret;
        }
    }
}
