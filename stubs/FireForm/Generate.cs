// Stands in for the missing framework: fills a PDF template, one page per call of ApplyDataToPage.
using System;
using System.Collections.Generic;
using System.IO;
using FireFormInterfaces;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace FireFormCode
{
    public class Generate
    {
        private readonly byte[] _template;
        private readonly bool _isDraft;
        private readonly bool _image;
        private readonly List<List<FieldData>> _pages = new List<List<FieldData>>();

        /// <param name="image">true keeps the template's artwork; false writes the data alone, for pre-printed stock.</param>
        public Generate(Stream template, bool isDraft, bool image)
        {
            using (MemoryStream buffer = new MemoryStream())
            {
                template.CopyTo(buffer);
                _template = buffer.ToArray();
            }
            _isDraft = isDraft;
            _image = image;
        }

        /// <summary>Adds one page from the template's first page; names that the template lacks are skipped.</summary>
        public void ApplyDataToPage(List<FieldData> data)
        {
            _pages.Add(data);
        }

        public void Save(string path)
        {
            File.WriteAllBytes(path, Write(_pages));
        }

        /// <summary>Writes each page to a temporary file of its own.</summary>
        public List<string> SaveToFiles()
        {
            List<string> paths = new List<string>();
            foreach (List<FieldData> page in _pages)
            {
                string path = Path.GetTempFileName();
                File.WriteAllBytes(path, Write(new List<List<FieldData>> { page }));
                paths.Add(path);
            }
            return paths;
        }

        private byte[] Write(List<List<FieldData>> pages)
        {
            PdfReader reader = new PdfReader(_template);
            AcroFields fields = reader.AcroFields;
            BaseFont font = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, BaseFont.NOT_EMBEDDED);
            using (MemoryStream output = new MemoryStream())
            {
                Document document = new Document(reader.GetPageSize(1));
                PdfWriter writer = PdfWriter.GetInstance(document, output);
                document.Open();
                PdfContentByte canvas = writer.DirectContent;
                PdfImportedPage artwork = writer.GetImportedPage(reader, 1);
                foreach (List<FieldData> page in pages)
                {
                    document.NewPage();
                    writer.PageEmpty = false;
                    if (_image)
                    {
                        canvas.AddTemplate(artwork, 0, 0);
                    }
                    canvas.BeginText();
                    foreach (FieldData field in page)
                    {
                        // Each widget is five numbers: page, left, bottom, right, top.
                        float[] box = fields.GetFieldPositions(field.Name);
                        if (box == null || string.IsNullOrEmpty(field.Value)) continue;
                        float size = Math.Min(10f, box[4] - box[2] - 2f);
                        canvas.SetFontAndSize(font, size);
                        canvas.ShowTextAligned(Element.ALIGN_LEFT, field.Value, box[1] + 2f, box[2] + (box[4] - box[2] - size) / 2f + 1f, 0f);
                    }
                    if (_isDraft)
                    {
                        Rectangle area = document.PageSize;
                        canvas.SetFontAndSize(font, 96f);
                        canvas.SetRgbColorFill(200, 0, 0);
                        canvas.ShowTextAligned(Element.ALIGN_CENTER, "DRAFT", area.Width / 2f, area.Height / 2f, 45f);
                        canvas.ResetRgbColorFill();
                    }
                    canvas.EndText();
                }
                document.Close();
                reader.Close();
                return output.ToArray();
            }
        }
    }
}
