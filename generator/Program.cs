/*
 * Reflects over the plug-in for every type with a Print attribute, in name order so each run gives
 * the same output. For each type it reads attributes and the public static RESOURCE_NAME and
 * FORMS_PER_PAGE. It then asks a default data-class instance's ToFieldData for field names and
 * gets the PDF bytes from Template. FindRoot runs first, and Templates.props replaces the old file
 * only after every template is written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using FireFormInterfaces;
using iTextSharp.text;
using iTextSharp.text.pdf;

// Writes one template per printer class into templates/, named as its [Print]
// attribute: a Letter page with the form's name, and per slot a labelled box with an AcroForm text
// field for each field that the form's ToFieldData names ("Name#1", "Name#2" ...). Backer layouts
// (FORMS_PER_PAGE 0) carry no fields. Templates.props lists them for the build under RESOURCE_NAME.
namespace Generator
{
    public static class Program
    {
        public static void Main()
        {
            string root = FindRoot();
            Assembly plugin = typeof(RalriTo.Forms2022.FormFields).Assembly;
            StringBuilder props = new StringBuilder("<Project>\n  <ItemGroup>\n");
            foreach (Type printer in plugin.GetTypes().Where(t => t.GetCustomAttribute<PrintAttribute>() != null).OrderBy(t => t.Name))
            {
                string templateName = printer.GetCustomAttribute<PrintAttribute>().TemplateName;
                string formType = printer.GetCustomAttribute<FormTypeAttribute>().FormType;
                // GetField returns null when the field is missing or is not public static, and
                // GetValue then throws NullReferenceException.
                string resourceName = (string)printer.GetField("RESOURCE_NAME").GetValue(null);
                int slots = (int)printer.GetField("FORMS_PER_PAGE").GetValue(null);
                Type data = Example.Program.DataClass(formType);
                // Only the names of the returned fields are used; the values of this empty
                // instance are ignored.
                List<FieldData> fields = (List<FieldData>)data.GetMethod("ToFieldData").Invoke(Activator.CreateInstance(data), null);
                string relative = "templates/" + templateName;
                Directory.CreateDirectory(Path.Combine(root, "templates"));
                File.WriteAllBytes(Path.Combine(root, relative), Template(formType + "  " + templateName, fields.Select(f => f.Name).ToList(), slots));
                props.Append("    <EmbeddedResource Include=\"" + relative + "\" LogicalName=\"" + resourceName + "\" />\n");
                Console.WriteLine(relative);
            }
            File.WriteAllText(Path.Combine(root, "Templates.props"), props.Append("  </ItemGroup>\n</Project>\n").ToString());
        }

        private static byte[] Template(string title, List<string> names, int slots)
        {
            using (MemoryStream output = new MemoryStream())
            {
                Document document = new Document(PageSize.Letter);
                PdfWriter writer = PdfWriter.GetInstance(document, output);
                document.Open();
                PdfContentByte canvas = writer.DirectContent;
                BaseFont font = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, BaseFont.NOT_EMBEDDED);
                canvas.BeginText();
                canvas.SetFontAndSize(font, 14f);
                canvas.ShowTextAligned(Element.ALIGN_LEFT, title + (slots == 0 ? "  (back page)" : ""), 36f, 760f, 0f);
                canvas.EndText();
                // More than 45 names use four columns, and rows is the ceiling of names over
                // columns. For example, 50 names give 4 columns and (50 + 3) / 4 = 13 rows.
                int columns = names.Count > 45 ? 4 : 3;
                int rows = (names.Count + columns - 1) / columns;
                // A slot count of zero gives height 0 and skips the slot loop, leaving only the
                // title; two slots get 355 points each.
                float slotHeight = slots == 0 ? 0f : 710f / slots;
                float columnWidth = 540f / columns;
                for (int slot = 1; slot <= slots; slot++)
                {
                    float top = 750f - (slot - 1) * slotHeight;
                    // Row height is capped at 26. With 2 slots and 13 rows, (355 − 14) / 13 ≈ 26.2
                    // gives 26; with 4 slots, (177.5 − 14) / 13 ≈ 12.6.
                    float rowHeight = Math.Min(26f, (slotHeight - 14f) / rows);
                    canvas.Rectangle(32f, top - slotHeight + 4f, 548f, slotHeight - 6f);
                    canvas.Stroke();
                    // Labels are a third of the row height and never above 6, e.g. 12.6 / 3 ≈ 4.2.
                    float labelSize = Math.Min(6f, rowHeight / 3f);
                    for (int i = 0; i < names.Count; i++)
                    {
                        // Fields fill left to right, then downward: with four columns, name index
                        // 5 lands in column 1 of row 1.
                        float left = 36f + (i % columns) * columnWidth;
                        float boxTop = top - 6f - (i / columns) * rowHeight;
                        canvas.Rectangle(left, boxTop - rowHeight + 1f, columnWidth - 4f, rowHeight - 1f);
                        canvas.Stroke();
                        canvas.BeginText();
                        canvas.SetFontAndSize(font, labelSize);
                        canvas.ShowTextAligned(Element.ALIGN_LEFT, names[i].TrimEnd('#'), left + 2f, boxTop - labelSize - 0.5f, 0f);
                        canvas.EndText();
                        // The field's box starts below its label. Its name is the form's name plus
                        // the slot number, so every slot gets distinct names.
                        TextField field = new TextField(writer, new Rectangle(left + 1f, boxTop - rowHeight + 2f, left + columnWidth - 6f, boxTop - labelSize - 1f), names[i] + slot);
                        writer.AddAnnotation(field.GetTextField());
                    }
                }
                // Marks the page as used so Close writes it, since all drawing went to the direct
                // content and nothing was added through the Document.
                writer.PageEmpty = false;
                document.Close();
                // Close also closes output, but a MemoryStream still returns its bytes after it is
                // closed.
                return output.ToArray();
            }
        }

        private static string FindRoot()
        {
            string folder = AppContext.BaseDirectory;
            // Walks up the parent folders. If the project file is never found, GetDirectoryName
            // returns null at the root and Path.Combine throws ArgumentNullException.
            while (!File.Exists(Path.Combine(folder, "LanviLor.Forms2022.csproj")))
            {
                folder = Path.GetDirectoryName(folder);
            }
            return folder;
        }
    }
}
