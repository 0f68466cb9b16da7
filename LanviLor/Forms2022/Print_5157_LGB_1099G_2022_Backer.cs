/*
 * Fills an embedded PDF template with 1099-G records and either returns the result as an in-memory
 * stream or passes it to a renderer. Both entry points follow the same path: ExtractOperableItems
 * filters the input, each record becomes a FieldData list, FillFormsData groups those lists into
 * pages, and the pages are applied to one Generate instance in order. The class holds only
 * constants, so nothing carries over between calls.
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
    [Print("5157_LGB-1099G-2022-Backer.pdf")]
    public class Print_5157_LGB_1099G_2022_Backer : IPrint
    {
        public const string RESOURCE_NAME = "369e106e-70b4-4543-8892-46ad1c0b7391";
        /// <summary>
        /// FillFormsData reads this as slots per page. At 0, the same-recipient loop from 1 to 0
        /// never runs, so each record yields an empty field list. In the other mode, 1 &gt;= 0
        /// holds at once, so each record gets its own page with '#' names ending in 1.
        /// </summary>
        public const int FORMS_PER_PAGE = 0;

        /// <summary>
        /// Keeps, in input order, each object whose runtime type implements I_1099_G. An empty
        /// input gives an empty list, and a null element throws on GetType.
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
                // Each filtered item is expected to be a _1099_G; for any other type the as-cast
                // gives null, and ToFieldData is then invoked on null.
                formData.Add((form as _1099_G).ToFieldData());
            }

            // Only OneRecipientPerPage picks same-recipient grouping; any other FormKind packs
            // successive records onto pages.
            var filledData = FillFormsData(formData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.OneRecipientPerPage);

            //Now make a generator.
            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            var generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.RegularPrintUSPS);
            foreach (var page in filledData)
            {
                generator.ApplyDataToPage(page);
            }
            // The temp file is read into memory and then deleted, so the returned stream no longer
            // depends on it; rewinding lets the caller read from the first byte.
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

            // The files from SaveToFiles go to Render with the pre-printed offset and size offset,
            // and PrintPdf runs once for the whole set.
            var renderer = new Render(tempFiles, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            renderer.PrintPdf();
        }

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
                            // A '#' anywhere in the name gets the slot number appended at the end,
                            // so 'Box1#' in slot 3 becomes 'Box1#3'. Other names are added
                            // unchanged on every slot.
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
                // Slots run from 1. With 3 per page, records A, B, C, D give pages [A1, B2, C3]
                // and [D1].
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
                        // Zero rather than 1, because slot++ below follows at once and starts the
                        // next page at slot 1.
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
