/*
 * Sends a two-record 1099-Q job through Print rather than PrintToPDF and reads back the one file
 * it leaves. The job is steered into a fresh folder through the PRINTER_SPOOL_DIR environment
 * variable, which the whole process shares.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Example;
using FireFormInterfaces;
using RalriTo.Forms2022;
using Xunit;

namespace Tests
{
    public class PrinterTests
    {
        [Fact]
        public void PrintJobLandsInTheSpoolFolderShiftedByTheOffset()
        {
            string spool = Path.Combine(Path.GetTempPath(), "spool-" + Path.GetRandomFileName());
            System.Environment.SetEnvironmentVariable("PRINTER_SPOOL_DIR", spool);
            List<object> records = new List<object> { new _1099_Q { RECIPIENTS_Name1_ = "Ada" }, new _1099_Q { RECIPIENTS_Name1_ = "Ben" } };

            Program.FindPrinter("1099-Q", "5195_LQB-1099Q-2022-FrVwng.pdf").Print(records,
                new PrintParameters { PrePrintedOffset = new PointF(36, 18), PrePrintedSizeOffset = new SizeF(0, 0) });

            // The test never creates the folder, so GetFiles succeeds only if Print made it, and
            // Single demands exactly one job file.
            string job = Directory.GetFiles(spool).Single();
            List<string> pages = Pdf.Pages(File.ReadAllBytes(job));
            Assert.Equal(2, pages.Count);
            // "cm" sets the page transform: the offset's 36 appears as given, while its 18 appears
            // negated as -18.
            Assert.All(pages, page => Assert.Contains("1 0 0 1 36 -18 cm", page));
        }
    }
}
