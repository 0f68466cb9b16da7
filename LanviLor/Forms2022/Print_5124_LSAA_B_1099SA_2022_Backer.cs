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
    /// Selected by its FormType, FormYear and Print attributes. FORMS_PER_PAGE = 0 means the
    /// same-recipient layout fills no slots, so each recipient gets an empty field list.
    /// </summary>
    [FormType("1099-SA")]
    [FormYear(2022)]
    [Print("5124_LSAA_B-1099SA-2022-Backer.pdf")]
    public class Print_5124_LSAA_B_1099SA_2022_Backer : IPrint
    {
        /// <summary>
        /// Must match the embedded resource name exactly. GetManifestResourceStream returns null
        /// when no resource has this name.
        /// </summary>
        public const string RESOURCE_NAME = "43eb20d9-8537-4f0f-af74-0cd6d46295a5";
        public const int FORMS_PER_PAGE = 0;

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

            // The document goes through a temp file and is read fully into memory. The returned
            // stream therefore does not depend on the file, which is deleted straight away.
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
                    for (var i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        foreach (var fieldData in data1)
                        {
                            // Cloning keeps the source unchanged across slots. Renaming in place
                            // would turn "Amt#" into "Amt#1" and then "Amt#12".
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

                    // With 0 per page, 1 >= 0 is already true. Every recipient gets its own page
                    // with suffix 1.
                    if (index >= numberOfFormsPerPage)
                    {
                        ret.Add(list);
                        index = 0;
                        list = new List<FieldData>();
                    }
                    
                    index++;
                }

                // Flushes the last, partly filled page.
                if (list.Count > 0) ret.Add(list);
            }


            return ret;
        }

    }
}
