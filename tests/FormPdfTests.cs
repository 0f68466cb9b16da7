/*
 * Runs each form type's sample records through one of its printers with FormKind Fill. It then
 * checks the page count and that every record's non-empty field values appear on that record's
 * page. Records come from example/samples/<form type>.json through Program.ReadRecords. The
 * expected values come from each record's own ToFieldData, found by reflection because the record
 * types differ. The second theory prints 5498-SA recipient copies at HighRes and counts how often
 * one name appears on a page.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using FireFormInterfaces;
using Xunit;

namespace Tests
{
    /// <summary>Each form's PDF job through one of its printers, as the host calls it, on the README's sample records.</summary>
    public class FormPdfTests
    {
        [Theory]
        [InlineData("W-2G", "5233_LW2GD-W2G-2022-OUTPUT.pdf", 2)]
        [InlineData("5498-SA", "5133_L58SAA-5498SA-2022-OUTPUT.pdf", 3)]
        [InlineData("1099-G", "5156_LGA-1099G-2022-OUTPUT.pdf", 3)]
        [InlineData("1099-SA", "5123_LSAA-1099SA-2022-OUTPUT.pdf", 3)]
        [InlineData("5498", "5170_L58A-5498-2022-OUTPUT.pdf", 2)]
        [InlineData("1099-A", "5148_LAC-1099A-2022-OUTPUT.pdf", 3)]
        [InlineData("1098-E", "5185_L18EA-1098E-2022-OUTPUT.pdf", 3)]
        [InlineData("1099-PATR", "5167_LPB-1099PATR-2022-OUTPUT.pdf", 3)]
        [InlineData("W-2C", "5316_LW2CC-2022_OUTPUT.pdf", 1)]
        [InlineData("3921", "3921A_2022-CopyA-OUTPUT.pdf", 3)]
        [InlineData("1099-CAP", "5197_LCAPA-1099CAP-2022-OUTPUT.pdf", 3)]
        [InlineData("5498-ESA", "5126_L58ESAA-5498ESA-2022-OUTPUT.pdf", 3)]
        [InlineData("1099-LTC", "5190_LLTCA-1099LTC-2022-OUTPUT.pdf", 3)]
        public void EachRecordsValuesStandOnItsPage(string formType, string template, int formsPerPage)
        {
            List<object> records = Program.ReadRecords(formType, Path.Combine(Checkout.Root, "example", "samples", formType + ".json"));
            List<string> pages;
            using (Stream pdf = Program.FindPrinter(formType, template).PrintToPDF(records, new PrintParameters { FormKind = PrintParameters.FormKindEnum.Fill }))
            {
                pages = Pdf.Pages(pdf);
            }

            // This is ceiling division: 5 records at 2 per page give (5 + 1) / 2 = 3 pages, and 3
            // records at 3 per page give 1.
            Assert.Equal((records.Count + formsPerPage - 1) / formsPerPage, pages.Count);
            for (int i = 0; i < records.Count; i++)
            {
                List<FieldData> fields = (List<FieldData>)records[i].GetType().GetMethod("ToFieldData").Invoke(records[i], null);
                // Empty values are skipped because "()" would match nearly any page. Record i sits
                // on page i / formsPerPage, so at 3 per page record index 4 is on the second page.
                Assert.All(fields.Where(f => f.Value != ""), f => Assert.Contains("(" + f.Value + ")", pages[i / formsPerPage]));
            }
        }

        [Theory]
        [InlineData("5133_L58SAA-5498SA-2022-INPUT.pdf", 1)]
        [InlineData("5133_L58SAA-5498SA-2022-OUTPUT.pdf", 3)]
        [InlineData("5134_L58SAB-5498SA-2022-Backer.pdf", 0)]
        [InlineData("5134_L58SAB-5498SA-2022-OUTPUT.pdf", 3)]
        [InlineData("5135_L58SAC-5498SA-2022-FrVwng.pdf", 1)]
        [InlineData("5135_L58SAC-5498SA-2022-Backer-FrVwing.pdf", 1)]
        public void Form5498SaRecipientCopiesRepeatOneRecordAndHighResKeepsTheArtwork(string template, int formsPerPage)
        {
            List<object> records = Program.ReadRecords("5498-SA", Path.Combine(Checkout.Root, "example", "samples", "5498-SA.json"));
            List<string> pages;
            PrintParameters parameters = new PrintParameters { FormKind = PrintParameters.FormKindEnum.Recipient, PrintType = PrintParameters.PrintTypeEnum.HighRes };
            using (Stream pdf = Program.FindPrinter("5498-SA", template).PrintToPDF(records, parameters))
            {
                pages = Pdf.Pages(pdf);
            }

            // Recipient copies give one page per record, whatever the template's slot count.
            Assert.Equal(records.Count, pages.Count);
            Assert.All(pages, page => Assert.Contains(" Do", page));
            // Splitting on the quoted name yields one more piece than there are occurrences. The
            // count must equal formsPerPage, and for the backer template it must be 0. This needs
            // at least two sample records.
            Assert.Equal(formsPerPage, pages[1].Split("(Gus Ibarra)").Length - 1);
        }
    }
}
