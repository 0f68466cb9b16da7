/*
 * Produces filled 1099-G pages from a PDF template embedded in the assembly, either as an
 * in-memory PDF stream or through a renderer for printing. Input objects are filtered to I_1099_G,
 * converted to one FieldData list each, grouped into pages by FillFormsData, and applied to a
 * single Generate instance page by page. With FORMS_PER_PAGE at 1, both grouping modes give one
 * page per record. No instance state exists, so calls may come in any order.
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
    [Print("5157_LGB-1099G-2022-Backer-FrVwing.pdf")]
    public class Print_5157_LGB_1099G_2022_Backer_FrVwing : IPrint
    {
        /// <summary>
        /// Looked up with GetManifestResourceStream, which returns null if the executing assembly
        /// embeds no resource of exactly this name.
        /// </summary>
        public const string RESOURCE_NAME = "53c42b70-8b3d-4bb3-81b5-a38da1bcba81";
        /// <summary>
        /// One slot per page: a '#' field such as 'Amt#' always becomes 'Amt#1', and every record
        /// fills a page by itself.
        /// </summary>
        public const int FORMS_PER_PAGE = 1;

        public List<I_1099_G> ExtractOperableItems(List<object> objects)
        {
            //Extract operable items of this type.
            return objects.Where(q => typeof(I_1099_G).IsAssignableFrom(q.GetType())).Select(q => (I_1099_G)q).ToList();
        }

        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            //Filter down
            var printableForms = ExtractOperableItems(forms);
            // Thrown both for an empty list and for one holding no I_1099_G objects, before any
            // template is loaded.
            if (printableForms.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            List<List<FieldData>> formData = new List<List<FieldData>>();
            foreach (var form in printableForms)
            {
                formData.Add((form as _1099_G).ToFieldData());
            }

            // Passing true only for OneRecipientPerPage selects the branch that repeats one record
            // across all slots.
            var filledData = FillFormsData(formData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.OneRecipientPerPage);

            //Now make a generator.
            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream resourceStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            // IsDraft and the USPS regular-print choice are handed to Generate as flags before any
            // page is applied.
            var generator = new Generate(resourceStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.RegularPrintUSPS);
            foreach (var page in filledData)
            {
                generator.ApplyDataToPage(page);
            }
            // GetTempFileName creates a uniquely named empty file whose path is given to Save. Its
            // bytes are then copied into a MemoryStream so the file can be deleted before
            // returning.
            string tempFile = Path.GetTempFileName();
            generator.Save(tempFile);
            MemoryStream ms = new MemoryStream(File.ReadAllBytes(tempFile));
            ms.Position = 0;
            File.Delete(tempFile);
            return ms;
        }

        /// <summary>
        /// Shares every step with PrintToPDF up to page filling, then saves to files and renders
        /// instead of returning a stream.
        /// </summary>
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

            var renderer = new Render(tempFiles, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            renderer.PrintPdf();
        }

        /// <summary>
        /// Each page's list holds clones of record fields, with each '#' name given the slot it
        /// occupies on that page.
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
                        // The same record is copied once per slot, so with n slots a record of k
                        // fields yields n × k entries.
                        foreach (var field in item)
                        {
                            var clone = field.Clone();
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

                    // A page is emitted as soon as its last slot is filled. With 1 slot this holds
                    // after every record, which leaves copy empty, so the trailing add is skipped.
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

            return ret;
        }
    }
}
