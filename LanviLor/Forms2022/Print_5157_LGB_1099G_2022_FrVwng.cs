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
    /// Front template variant with one form per page.
    /// </summary>
    [FormType("1099-G")]
    [FormYear(2022)]
    [Print("5157_LGB-1099G-2022-FrVwng.pdf")]
    public class Print_5157_LGB_1099G_2022_FrVwng : IPrint
    {
        /// <summary>
        /// Must equal the embedded resource name of the blank PDF exactly, or the template lookup
        /// finds nothing.
        /// </summary>
        public const string RESOURCE_NAME = "b2893fb1-9ad1-4da7-981f-fa5aea4e3439";
        /// <summary>
        /// One slot per page. Each record gets its own page, and "#" fields are suffixed "1".
        /// </summary>
        public const int FORMS_PER_PAGE = 1;

        /// <summary>
        /// Keeps objects implementing I_1099_G in input order, which sets page order.
        /// </summary>
        public List<I_1099_G> ExtractOperableItems(List<object> objects)
        {
            //Extract operable items of this type.
            var operable = objects.Where(q => typeof(I_1099_G).IsAssignableFrom(q.GetType())).Select(q => (I_1099_G)q).ToList();
            return operable;
        }

        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            //Filter down
            var operable = ExtractOperableItems(forms);
            // Throws when no record applies, before any template is loaded.
            if (operable.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            List<List<FieldData>> formData = new List<List<FieldData>>();
            foreach (var f in operable)
            {
                var d = (f as _1099_G).ToFieldData();
                formData.Add(d);
            }

            // For example, 5 records give 5 pages in either mode, because each page has exactly
            // one slot.
            var filledData = FillFormsData(formData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.OneRecipientPerPage);

            //Now make a generator.
            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            var fillMethod = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.RegularPrintUSPS);
            foreach (var page in filledData)
            {
                fillMethod.ApplyDataToPage(page);
            }
            // The unique temp file only carries the saved PDF into memory. It is deleted before
            // the stream is returned.
            string tempDirectory = Path.GetTempFileName();
            fillMethod.Save(tempDirectory);
            MemoryStream ms = new MemoryStream(File.ReadAllBytes(tempDirectory));
            // Rewinds so the caller reads the PDF from its start.
            ms.Position = 0;
            File.Delete(tempDirectory);
            return ms;
        }

        public void Print(List<object> forms, PrintParameters parameters)
        {
            //Filter down
            var operable = ExtractOperableItems(forms);
            if (operable.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            List<List<FieldData>> formData = new List<List<FieldData>>();
            foreach (var f in operable)
            {
                var d = (f as _1099_G).ToFieldData();
                formData.Add(d);
            }

            var filledData = FillFormsData(formData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.OneRecipientPerPage);

            //Now make a generator.
            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            var fillMethod = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.RegularPrintUSPS);
            foreach (var page in filledData)
            {
                fillMethod.ApplyDataToPage(page);
            }

            // Output goes to files for printing. The preprinted position and size offsets align it
            // to the stock.
            var useTempFilesThenPrint = fillMethod.SaveToFiles();

            var renderer = new Render(useTempFilesThenPrint, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            renderer.PrintPdf();
            return;
        }

        /// <summary>
        /// Groups cloned fields into pages and appends slot numbers to "#" names, so "Name#" in
        /// slot 1 becomes "Name#1".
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
                    for (int a = 1; a <= numberOfFormsPerPage; a++)
                    {
                        foreach (var z in item)
                        {
                            // Clone so the record's field names stay unchanged.
                            var y = z.Clone();
                            if (y.Name.Contains("#"))
                            {
                                y.Name += a.ToString();
                            }
                            copy.Add(y);
                        }
                    }
                    ret.Add(copy);
                }
            }
            else //Fill one form PER page with different data.
            {
                // Slot numbers start at 1 and restart after each full page.
                int currentCount = 1;
                List<FieldData> copy = new List<FieldData>(); //Make new change
                foreach (var item in data)         //data is for each person, item is each field INDEPENDENT of number of forms.
                {
                    foreach (var z in item)
                    {
                        var y = z.Clone();

                        //name resolved
                        if (y.Name.Contains("#"))
                        {
                            y.Name += currentCount.ToString();
                        }
                        copy.Add(y); //Add to the data.
                    }

                    if (currentCount >= numberOfFormsPerPage)
                    {
                        ret.Add(copy);
                        currentCount = 0; //Reset
                        copy = new List<FieldData>();
                    }
                    currentCount++;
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
