/*
 * Drives 1099-Q printers found through the host's FindPrinter and reads the PDF back as one
 * content string per page. In those strings, printed values appear as PDF literal strings in
 * parentheses. The first tests cover the public PrintToPDF path: one page per record, draft
 * marking, artwork, and refusal of input without forms. The last two call the printer's non-public
 * FillFormsData by reflection to check how records are laid into numbered field slots ("#1", "#2",
 * ...) across pages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Example;
using FireFormInterfaces;
using RalriTo.Forms2022;
using Xunit;

namespace Tests
{
    public class Form1099QTests
    {
        /// <summary>
        /// Record i carries Id i, the name "Recipient i" and a gross of 1000·i + 0.5, so record 2
        /// prints as "(2000.50)".
        /// </summary>
        private static List<object> Records(int count)
        {
            return Enumerable.Range(1, count).Select(i => (object)new _1099_Q
            {
                Id = i, RECIPIENTS_Name1_ = "Recipient " + i, RECIPIENTS_TIN_ = "123-45-678" + i,
                Gross_distribution_ = 1000m * i + 0.5m, State_program_ = true
            }).ToList();
        }

        private static List<string> PrintToPdf(string template, List<object> records, PrintParameters parameters)
        {
            // The stream is disposed only after Pdf.Pages has finished reading it.
            using (Stream pdf = Program.FindPrinter("1099-Q", template).PrintToPDF(records, parameters))
            {
                return Pdf.Pages(pdf);
            }
        }

        [Fact]
        public void PdfJobGivesEachRecordItsOwnPageWithItsValues()
        {
            List<string> pages = PrintToPdf("5195_LQB-1099Q-2022-FrVwng.pdf", Records(3), new PrintParameters());

            Assert.Equal(3, pages.Count);
            for (int i = 1; i <= 3; i++)
            {
                Assert.Contains("(Recipient " + i + ")", pages[i - 1]);
                Assert.Contains("(" + (1000 * i) + ".50)", pages[i - 1]);
                // State_program_ is true on every record, so its box prints "(X)".
                Assert.Contains("(X)", pages[i - 1]);
            }
        }

        [Fact]
        public void InputWithoutA1099QRecordIsRefused()
        {
            // A list containing no 1099-Q record at all is rejected with this message instead of
            // producing an empty PDF.
            Exception error = Assert.Throws<Exception>(() => PrintToPdf("5195_LQB-1099Q-2022-FrVwng.pdf", new List<object> { "not a form" }, new PrintParameters()));
            Assert.Equal("No printable forms found", error.Message);
        }

        [Fact]
        public void DraftMarksEveryPage()
        {
            List<string> pages = PrintToPdf("5196_LQC-1099Q-2022-FrVwng.pdf", Records(2), new PrintParameters { IsDraft = true });
            Assert.All(pages, page => Assert.Contains("(DRAFT)", page));
            // The default parameters have no IsDraft, so the mark stays off.
            Assert.DoesNotContain("(DRAFT)", PrintToPdf("5196_LQC-1099Q-2022-FrVwng.pdf", Records(1), new PrintParameters())[0]);
        }

        [Fact]
        public void ArtworkIsKeptOnlyForTheImagePrintType()
        {
            // These printers keep the template's artwork when PrintType is CORRECT.
            string kept = PrintToPdf("5195_LQB-1099Q-2022-FrVwng.pdf", Records(1), new PrintParameters { PrintType = PrintParameters.PrintTypeEnum.CORRECT })[0];
            string left = PrintToPdf("5195_LQB-1099Q-2022-FrVwng.pdf", Records(1), new PrintParameters { PrintType = PrintParameters.PrintTypeEnum.Image })[0];
            // " Do" is the PDF operator that paints an XObject such as template artwork, so its
            // presence shows whether the artwork stayed. Under Image it is absent while the filled
            // values still print.
            Assert.Contains(" Do", kept);
            Assert.DoesNotContain(" Do", left);
            Assert.Contains("(Recipient 1)", left);
        }

        private static List<List<FieldData>> FillFormsData(int records, int perPage, bool sameRecipientPerPage)
        {
            object printer = Program.FindPrinter("1099-Q", "5195_LQB-1099Q-2022-FrVwng.pdf");
            List<List<FieldData>> data = Records(records).Select(r => ((_1099_Q)r).ToFieldData()).ToList();
            // FillFormsData is non-public, so it is found by name. Renaming it or changing its
            // parameters leaves fill null or makes Invoke fail.
            MethodInfo fill = printer.GetType().GetMethod("FillFormsData", BindingFlags.NonPublic | BindingFlags.Instance);
            return (List<List<FieldData>>)fill.Invoke(printer, new object[] { data, perPage, sameRecipientPerPage });
        }

        [Fact]
        public void RecipientsFillTheSlotsOfAPageAndTheLastPageKeepsTheRest()
        {
            List<List<FieldData>> pages = FillFormsData(7, 3, false);

            // 7 records at 3 per page give pages holding 3, 3 and 1. Slots restart at #1 on each
            // page, so record 4 opens page 2 and record 7 opens page 3.
            Assert.Equal(new[] { 3, 3, 1 }, pages.Select(p => p.Count(f => f.Name.StartsWith("RECIPIENTS_Name1_#"))).ToArray());
            Assert.Equal("Recipient 4", pages[1].Single(f => f.Name == "RECIPIENTS_Name1_#1").Value);
            Assert.Equal("Recipient 7", pages[2].Single(f => f.Name == "RECIPIENTS_Name1_#1").Value);
        }

        [Fact]
        public void CopyModeRepeatsOneRecipientInEverySlotOfItsPage()
        {
            List<List<FieldData>> pages = FillFormsData(2, 3, true);

            // With sameRecipientPerPage each record gets its own page, so 2 records give 2 pages,
            // and record 2 fills slots #1 to #3 of the second page.
            Assert.Equal(2, pages.Count);
            Assert.Equal(new[] { "RECIPIENTS_Name1_#1", "RECIPIENTS_Name1_#2", "RECIPIENTS_Name1_#3" },
                pages[1].Where(f => f.Value == "Recipient 2").Select(f => f.Name).ToArray());
        }
    }
}
