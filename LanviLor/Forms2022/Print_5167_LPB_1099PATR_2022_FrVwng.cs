using System.Collections.Generic;
using System.Linq;
using RalriTo.Forms2022;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;
using System;
using System.IO;
using System.Reflection;
using LanviLor;

namespace LanviLor.Forms2022
{
    /// <summary>
    /// Embedded template for the 1099-PATR 2022 front sheet. FORMS_PER_PAGE is 1, so each page
    /// carries one form.
    /// </summary>
    [FormType("1099-PATR")]
    [FormYear(2022)]
    [Print("5167_LPB-1099PATR-2022-FrVwng.pdf")]
    public class Print_5167_LPB_1099PATR_2022_FrVwng : IPrint
    {
        public const string RESOURCE_NAME = "f30b9026-e335-4a03-90ec-5d5a20c377a4";
        /// <summary>
        /// With 1, a recipient page holds a single copy whose "#" fields end in "1". Other copies
        /// also get one form per page.
        /// </summary>
        public const int FORMS_PER_PAGE = 1;

        /// <summary>
        /// Keeps only items that implement I_1099_PATR and drops the rest. A null entry throws
        /// here, since GetType is called on it.
        /// </summary>
        public List<I_1099_PATR> ExtractOperableItems(List<object> objects)
        {
            //run through all the items and separat whats printable here from whats not 
            var type = typeof(FireFormInterfaces.Forms2022.I_1099_PATR);
            var extracted = objects.Where(q => type.IsAssignableFrom(q.GetType())).Select(q=> (I_1099_PATR)q).ToList();
            return extracted; 
        }

        public System.IO.Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            //extract data
            var data = ExtractOperableItems(forms);
            // Runs before any template is opened, so an input with no 1099-PATR items never
            // reaches the PDF code.
            if (data.Count == 0) throw new System.Exception("No printable forms found");
            List<List<FieldData>> fieldsList = new List<List<FieldData>>();
            foreach (var source_1099_PATR in data)
            {
                // An item that implements the interface but is not a _1099_PATR becomes null here,
                // and ToFieldData then throws NullReferenceException.
                var source = source_1099_PATR as _1099_PATR;
                fieldsList.Add(source.ToFieldData());
            }
            // Only RecipientCopy repeats one recipient across a page. Every other kind places
            // forms one after another.
            var fields = FillFormsData(fieldsList, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.RecipientCopy);

            //print to stream
            var _assembly = Assembly.GetExecutingAssembly();
            var resourceStream = _assembly.GetManifestResourceStream(RESOURCE_NAME);
            var pdfDoc = new Generate(resourceStream, parameters.IsDraft, (parameters.PrintType == PrintParameters.PrintTypeEnum.Web));
            foreach (var page in fields)
            {
                pdfDoc.ApplyDataToPage(page);
            }
            // The document is saved to a temp file and read back into memory. The file can then be
            // deleted and the caller gets a stream that does not depend on it.
            var path = System.IO.Path.GetTempFileName();
            pdfDoc.Save(path);
            //turn into safe memory stream 
            MemoryStream stream2 = new MemoryStream(System.IO.File.ReadAllBytes(path));
            stream2.Position = 0;
            System.IO.File.Delete(path);
            return stream2;
        }

        public void Print(List<object> forms, PrintParameters parameters)
        {
            //extract data
            var data = ExtractOperableItems(forms);
            if (data.Count == 0) throw new System.Exception("No printable forms found");
            List<List<FieldData>> fieldsList = new List<List<FieldData>>();
            foreach (var source_1099_PATR in data)
            {
                var source = source_1099_PATR as _1099_PATR;
                fieldsList.Add(source.ToFieldData());
            }
            var fields = FillFormsData(fieldsList, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.RecipientCopy);

            //print to file 
            var _assembly = Assembly.GetExecutingAssembly();
            var resourceStream = _assembly.GetManifestResourceStream(RESOURCE_NAME);
            var pdfDoc = new Generate(resourceStream, parameters.IsDraft, (parameters.PrintType == PrintParameters.PrintTypeEnum.Web));
            foreach (var page in fields)
            {
                pdfDoc.ApplyDataToPage(page);
            }
            var paths = pdfDoc.SaveToFiles();
            //print to printer
            var render = new Render(paths, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }

        /// <summary>
        /// Turns per-form field lists into per-page lists. Field names with "#" get the slot number
        /// added, for example "Box1#" becomes "Box1#1", so each copy fills its own slot on the
        /// template.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            List<List<FieldData>> output = new List<List<FieldData>>();
            if (sameRecipientPerPage)
            {
                //here we have multiple formsets per page, all the same
                foreach (var set in data)
                {
                    var newSet = new List<FieldData>();
                    for (int i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        foreach (var element in set)
                        {
                            // Each copy is cloned so renaming one slot never changes the source
                            // element or another copy.
                            var el = element.Clone();
                            if (el.Name.Contains("#"))
                            {
                                el.Name = el.Name + i.ToString();
                            }
                            newSet.Add(el);
                        }
                    }
                    output.Add(newSet);
                }
            }
            else
            {
                int iter = 1;
                var newSet = new List<FieldData>();
                foreach (var set in data)
                {
                    //here we have multiple formsets per page, all different
                    foreach (var element in set)
                    {
                        var el = element.Clone();
                        if (el.Name.Contains("#"))
                        {
                            el.Name = el.Name + iter.ToString();
                        }
                        newSet.Add(el);
                    }
                    // iter is the slot just filled. When it reaches the per-page count the page is
                    // closed and counting restarts at 1. With a count of 1 this is true for every
                    // form, so three forms make three pages.
                    if (iter >= numberOfFormsPerPage)
                    {
                        output.Add(newSet);
                        iter = 0;
                        newSet = new List<FieldData>();
                    }
                    iter++;
                }
                //add last set if avaliable (non-full page)
                if (newSet.Count > 0)
                {
                    output.Add(newSet);
                }
            }
            return output;
        }
    }
}
