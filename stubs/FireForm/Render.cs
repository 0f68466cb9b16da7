// Stands in for the missing framework: sends pages to the printer. The printer is a device, so this
// stand-in writes each job as one PDF into the folder that PRINTER_SPOOL_DIR names (default: a
// "printer" folder under the system temp folder).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace FireFormCode
{
    public class Render
    {
        private readonly List<string> _files;
        private readonly PointF _offset;
        private readonly SizeF _sizeOffset;

        public Render(List<string> files, PointF offset, SizeF sizeOffset)
        {
            _files = files;
            _offset = offset;
            _sizeOffset = sizeOffset;
        }

        public static string SpoolFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("PRINTER_SPOOL_DIR");
                return string.IsNullOrEmpty(folder) ? Path.Combine(Path.GetTempPath(), "printer") : folder;
            }
        }

        /// <summary>Places every page shifted by the offset (y down) and scaled by the size change, top left held.</summary>
        public void PrintPdf()
        {
            Directory.CreateDirectory(SpoolFolder);
            string job = Path.Combine(SpoolFolder, "job-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".pdf");
            using (FileStream output = File.Create(job))
            {
                Document document = null;
                PdfWriter writer = null;
                foreach (string file in _files)
                {
                    PdfReader reader = new PdfReader(File.ReadAllBytes(file));
                    for (int i = 1; i <= reader.NumberOfPages; i++)
                    {
                        iTextSharp.text.Rectangle size = reader.GetPageSize(i);
                        if (document == null)
                        {
                            document = new Document(size);
                            writer = PdfWriter.GetInstance(document, output);
                            document.Open();
                        }
                        else
                        {
                            document.SetPageSize(size);
                            document.NewPage();
                        }
                        float scaleX = (size.Width + _sizeOffset.Width) / size.Width;
                        float scaleY = (size.Height + _sizeOffset.Height) / size.Height;
                        writer.DirectContent.AddTemplate(writer.GetImportedPage(reader, i), scaleX, 0f, 0f, scaleY,
                            _offset.X, size.Height - scaleY * size.Height - _offset.Y);
                    }
                    File.Delete(file);
                }
                document.Close();
            }
        }
    }
}
