/*
 * Both overloads end in the byte-array one: a stream is copied into memory first, then each page's
 * raw content bytes become one string in page order.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using iTextSharp.text.pdf;

namespace Tests
{
    /// <summary>Reads back what a PDF's pages draw: the text of each page's own content stream.</summary>
    public static class Pdf
    {
        public static List<string> Pages(Stream pdf)
        {
            MemoryStream bytes = new MemoryStream();
            // Copying starts at the stream's current position, so a caller must rewind it first.
            pdf.CopyTo(bytes);
            return Pages(bytes.ToArray());
        }

        public static List<string> Pages(byte[] pdf)
        {
            PdfReader reader = new PdfReader(pdf);
            List<string> pages = new List<string>();
            for (int i = 1; i <= reader.NumberOfPages; i++)
            {
                // Latin-1 maps each byte to one character, so the drawing operators come back byte
                // for byte.
                pages.Add(Encoding.Latin1.GetString(reader.GetPageContent(i)));
            }
            return pages;
        }
    }
}
