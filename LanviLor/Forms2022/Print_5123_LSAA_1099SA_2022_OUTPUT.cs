using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using RalriTo.Forms2022;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;

namespace LanviLor.Forms2022
{
    /// <summary>
    /// Places three recipients per page, in slots 1 to 3.
    /// </summary>
    [FormType("1099-SA")]
    [FormYear(2022)]
    [Print("5123_LSAA-1099SA-2022-OUTPUT.pdf")]
    public class Print_5123_LSAA_1099SA_2022_OUTPUT : IPrint
    {
        /// <summary>
        /// Must match the embedded resource name exactly. GetManifestResourceStream returns null
        /// when no resource has this name.
        /// </summary>
        public const string RESOURCE_NAME = "6075d09e-55bd-435f-9dbf-2834841662aa";
        public const int FORMS_PER_PAGE = 3;

        public List<I_1099_SA> ExtractOperableItems(List<object> objects)
        {
            var type = typeof(I_1099_SA);
            // Objects of other types are dropped silently. A null element throws here, because
            // GetType is called on it.
            var operable = objects.Where(q => type.IsAssignableFrom(q.GetType())).Select(q => (I_1099_SA)q).ToList();
            return operable;
        }

       

        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            var ops = ExtractOperableItems(forms);
            // Rejecting empty input here keeps an empty template from being generated and saved.
            if (ops.Count == 0) throw new Exception("No printable forms found");

            var data = new List<List<FieldData>>();
            foreach (var q in ops)
            {
                // Each item is expected to be a concrete _1099_SA. For any other I_1099_SA
                // implementation the as-cast gives null.
                var f = q as _1099_SA;
                data.Add(f.ToFieldData());
            }
            var f2 = FillFormsData(data, FORMS_PER_PAGE,parameters.FormKind == PrintParameters.FormKindEnum.SameRecipientPerPage);
            
            var assembly = Assembly.GetExecutingAssembly();
            var s = assembly.GetManifestResourceStream(RESOURCE_NAME);
            var g = new Generate(s, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Typed);
            foreach (var v in f2)
                g.ApplyDataToPage(v);

            // The document goes through a temp file and is read fully into memory, so the returned
            // stream outlives the deleted file.
            var temp = Path.GetTempFileName();
            g.Save(temp);

            var data2 = new MemoryStream(File.ReadAllBytes(temp));
            data2.Position = 0;
            File.Delete(temp);
            return data2;
        }

        public void Print(List<object> forms, PrintParameters parameters)
        {
            var ops = ExtractOperableItems(forms);
            if (ops.Count == 0) throw new Exception("No printable forms found");

            var data = new List<List<FieldData>>();
            foreach (var q in ops)
            {
                var f = q as _1099_SA;
                data.Add(f.ToFieldData());
            }
            var f2 = FillFormsData(data, FORMS_PER_PAGE,parameters.FormKind == PrintParameters.FormKindEnum.SameRecipientPerPage);

            var assembly = Assembly.GetExecutingAssembly();
            var s = assembly.GetManifestResourceStream(RESOURCE_NAME);
            var g = new Generate(s, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Typed);
            foreach (var v in f2)
                g.ApplyDataToPage(v);

            var temps = g.SaveToFiles();

            // The offsets shift output onto pre-printed stock.
            var p = new Render(temps, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            p.PrintPdf();
        }

        /// <summary>
        /// Builds one field list per page. Slot numbers are appended to field names containing "#".
        /// Names without "#" are added once per slot, unchanged.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            var ret = new List<List<FieldData>>();

            if (sameRecipientPerPage)
            {
                foreach (var data1 in data)
                {
                    var list = new List<FieldData>();
                    // In same-recipient mode one recipient is copied into all three slots, giving
                    // "Amt#1", "Amt#2" and "Amt#3" on a single page.
                    for (var i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        foreach (var fieldData in data1)
                        {
                            // Cloning keeps the source unchanged. Renaming in place would compound
                            // the suffixes, as in "Amt#12".
                            var f = fieldData.Clone();
                            if (f.Name.Contains("#"))
                                f.Name = f.Name + i;
                            list.Add(f);
                        }
                    }

                    ret.Add(list);
                }
            }
            else
            {
                var index = 1;
                var list = new List<FieldData>();
                foreach (var data1 in data)
                {
                    foreach (var fieldData in data1)
                    {
                        var f = fieldData.Clone();
                        if (f.Name.Contains("#"))
                            f.Name = f.Name + index;
                        list.Add(f);
                    }

                    // The page is flushed after the third slot and index restarts at 1. Seven
                    // recipients give pages of 3, 3 and 1.
                    if (index >= numberOfFormsPerPage)
                    {
                        ret.Add(list);
                        index = 0;
                        list = new List<FieldData>();
                    }
                    
                    index++;
                }

                // Flushes the last, partly filled page. Its remaining slots get no fields.
                if (list.Count > 0) ret.Add(list);
            }


            return ret;
        }

    }
}
