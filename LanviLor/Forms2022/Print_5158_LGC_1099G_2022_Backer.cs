/*
 * Turns 1099-G records into pages of a PDF template embedded in the assembly, giving back an
 * in-memory PDF stream or sending the pages to a renderer. Each entry point filters the input to
 * I_1099_G, converts each record to FieldData, lets FillFormsData group the lists into pages, and
 * applies them to one Generate instance in order. The class keeps only constants. FORMS_PER_PAGE
 * is 0, so the same-recipient mode yields empty field lists and the other mode gives one page per
 * record.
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
    [Print("5158_LGC-1099G-2022-Backer.pdf")]
    public class Print_5158_LGC_1099G_2022_Backer : IPrint
    {
        public const string RESOURCE_NAME = "b8f62623-e088-4960-8da3-ceb224298c2a";
        /// <summary>
        /// Zero slots: the loop from 1 to 0 in the same-recipient branch never runs, so copy stays
        /// empty for every record. The other branch tests 1 &gt;= 0, which is true, so each record
        /// is emitted alone with '#' names ending in 1.
        /// </summary>
        public const int FORMS_PER_PAGE = 0;

        /// <summary>
        /// An object passes if its runtime type implements I_1099_G. Order is kept, an empty input
        /// returns an empty list, and a null entry throws.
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
                // Every filtered item is expected to be a _1099_G; otherwise the as-cast gives
                // null and ToFieldData is invoked on null.
                formData.Add((form as _1099_G).ToFieldData());
            }

            var filledData = FillFormsData(formData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.OneRecipientPerPage);

            //Now make a generator.
            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            // IsDraft and whether PrintType is RegularPrintUSPS go to Generate as flags; pages are
            // then applied in FillFormsData's order.
            var generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.RegularPrintUSPS);
            foreach (var page in filledData)
            {
                generator.ApplyDataToPage(page);
            }
            // GetTempFileName creates a uniquely named empty file whose path is given to Save.
            // After the bytes are read into memory, the file is deleted.
            string tempFile = Path.GetTempFileName();
            generator.Save(tempFile);
            MemoryStream ms = new MemoryStream(File.ReadAllBytes(tempFile));
            ms.Position = 0;
            File.Delete(tempFile);
            return ms;
        }

        public void Print(List<object> forms, PrintParameters parameters)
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

            var tempFiles = generator.SaveToFiles();

            // Render gets the files from SaveToFiles together with the pre-printed offset and size
            // offset; PrintPdf is called once for all of them.
            var renderer = new Render(tempFiles, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            renderer.PrintPdf();
        }

        /// <summary>
        /// Each inner list of data is one record; each inner list returned is one page.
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
                            // Slot numbers are appended only to names containing '#', e.g. 'Box#'
                            // in slot 2 becomes 'Box#2'.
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
                // Starting at 1, each record takes the next slot. With 2 per page, records A, B, C
                // give pages [A1, B2] and [C1].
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

                    if (slot >= numberOfFormsPerPage)
                    {
                        ret.Add(copy);
                        // Set to 0 since slot++ follows straight after, so the next page begins at
                        // slot 1.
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

            return ret;
        }
    }
}
