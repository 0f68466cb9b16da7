/*
 * Checks W-2C validation the way the host runs it, through IFormValidation.Validate, which returns
 * results carrying a Message and the FieldNames involved. Most tests start from Sound(), which
 * raises nothing, then change a few boxes and compare the messages. The comparison is often of the
 * full list in order, so a reworded, added or reordered message fails. The constants hold messages
 * matched verbatim or by prefix.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using FireFormInterfaces;
using RalriTo.Forms2022;
using Xunit;

namespace Tests
{
    /// <summary>W-2C's field rules, run as the host runs them: through IFormValidation.</summary>
    public class W2CValidationTests
    {
        private const string Ceiling = "The sum of Correct Information Box 3 and Correct Information Box 7 must not be greater than $147,000.";
        private const string Box5 = "Amount in Correct Information Box 5 must be greater than or equal to the total amount of Correct Information Box 7 and Box 3.";
        private const string HouseholdSum = "If Kind of Payer is Household Employer, then the sum of Correct Information Boxes 3 and 7 cannot be less than the current year minimum of $2,400";
        private const string NotEqual = "The Correct Information value should not equal the Previously Reported value.";

        /// <summary>A sound correction: Boxes 1 to 6 corrected, both kinds given.</summary>
        private static W_2C Sound()
        {
            return new W_2C
            {
                Id = 1, Kind_of_Payer_Previous_ = "R", Kind_of_Payer_Corrected_ = "R", Kind_of_Employer_Previous_ = "N", Kind_of_Employer_Corrected_ = "N",
                Wages_tips_prev_ = 50000m, Wages_tips_corr_ = 52000m, Federal_tax_withheld_prev_ = 5000m, Federal_tax_withheld_corr_ = 5200m,
                Social_security_wages_prev_ = 50000m, Social_security_wages_corr_ = 52000m, Social_security_withheld_prev_ = 3100m, Social_security_withheld_corr_ = 3224m,
                Medicare_wages_prev_ = 50000m, Medicare_wages_corr_ = 52000m, Medicare_tax_withheld_prev_ = 725m, Medicare_tax_withheld_corr_ = 754m
            };
        }

        private static List<string> Messages(W_2C form)
        {
            // Only the messages are compared here; FieldNames is checked by calling Validate
            // directly.
            return ((IFormValidation)form).Validate().Select(r => r.Message).ToList();
        }

        [Fact]
        public void SoundCorrectionPassesAndWrongBoxesGiveExactlyTheirMessages()
        {
            List<object> records = Program.ReadRecords("W-2C", Path.Combine(Checkout.Root, "example", "samples", "W-2C.json"));
            // The first record of the W-2C sample file must pass with no results at all.
            Assert.Empty(((IFormValidation)records[0]).Validate());

            W_2C form = Sound();
            form.Kind_of_Employer_Corrected_ = "Z";
            form.Social_security_withheld_corr_ = 9114.01m;
            List<FormValidationResult> failed = ((IFormValidation)form).Validate();

            // An invalid employer code is reported against both kind-of-employer fields, not just
            // the one that was changed.
            Assert.Equal(new[] { "Kind_of_Employer_Previous_", "Kind_of_Employer_Corrected_" }, failed[0].FieldNames);
            Assert.Equal(new[]
            {
                "Please enter a valid Kind of Employer. Enter only the single character code: F = Federal govt.; S = State/local non-501c; T = 501c non-govt; Y = State/local 501c; or N = None Apply.",
                "Correct Information Social Security Tax withheld (Box 4) cannot exceed $9,114.00."
            }, failed.Select(r => r.Message));
            // Validating again gives the same two results, so nothing accumulates between calls.
            Assert.Equal(2, ((IFormValidation)form).Validate().Count);
        }

        [Fact]
        public void AnEmptyBoxTakesNoPartInASum()
        {
            W_2C form = Sound();
            // 147000 plus an empty Box 7 is exactly at the ceiling rather than over it, and Box 5
            // at 147000 still covers the sum.
            form.Social_security_wages_corr_ = 147000m;
            form.Medicare_wages_corr_ = 147000m;
            Assert.DoesNotContain(Ceiling, Messages(form));
            Assert.DoesNotContain(Box5, Messages(form));

            // 147001 breaks the ceiling and also exceeds Box 5's 147000, so both messages appear.
            form.Social_security_wages_corr_ = 147001m;
            Assert.Contains(Ceiling, Messages(form));
            Assert.Contains(Box5, Messages(form));

            form.Social_security_wages_corr_ = 140000m;
            // 140000 + 7001 = 147001 breaks the ceiling again once Box 7 holds a value. Its
            // previous column is filled so the pair is complete.
            form.Social_security_tips_corr_ = 7001m;
            form.Social_security_tips_prev_ = 1m;
            Assert.Contains(Ceiling, Messages(form));
        }

        [Fact]
        public void HouseholdEmployerMinimumIsReportedOnceUnlessZero()
        {
            W_2C form = Sound();
            form.Kind_of_Payer_Corrected_ = "H";
            form.Social_security_wages_corr_ = 1500m;
            // 1500 + 800 = 2300 is below the 2,400 minimum, and the sum message must appear
            // exactly once. Box 5 at 2300 raises its own minimum message.
            form.Social_security_tips_corr_ = 800m;
            form.Social_security_tips_prev_ = 700m;
            form.Medicare_wages_prev_ = 60000m;
            form.Social_security_withheld_corr_ = 99.2m;
            form.Medicare_wages_corr_ = 2300m;
            Assert.Single(Messages(form), m => m.StartsWith(HouseholdSum));
            Assert.Contains("If Kind of Payer is Household Employer, then Correct Information Box 5 Medicare Wages cannot be less than the current year minimum of $2,400, unless you enter 0.", Messages(form));

            // 1600 + 800 = 2400 and Box 5 at 2400 meet both minimums, and no other rule fires on
            // this record.
            form.Social_security_wages_corr_ = 1600m;
            form.Medicare_wages_corr_ = 2400m;
            Assert.Equal(new string[0], Messages(form));

            // With Box 7 emptied, the sum is 1600 alone, which is below the minimum again.
            form.Social_security_tips_corr_ = null;
            form.Social_security_tips_prev_ = null;
            Assert.Single(Messages(form), m => m.StartsWith(HouseholdSum));

            // A zero Box 3 with an empty Box 7 sums to 0, which the minimum exempts.
            form.Social_security_wages_corr_ = 0m;
            Assert.DoesNotContain(Messages(form), m => m.StartsWith(HouseholdSum));
        }

        [Fact]
        public void KindCodesMustBeSupportedAndGivenInBothColumns()
        {
            W_2C form = Sound();
            // Each listed payer code is accepted. The loop reuses one record, so only the previous
            // column changes.
            foreach (string code in new[] { "A", "H", "M", "Q", "X", "F", "R" })
            {
                form.Kind_of_Payer_Previous_ = code;
                Assert.DoesNotContain(Messages(form), m => m.StartsWith("Please enter a valid Kind of Payer."));
            }
            form.Kind_of_Payer_Previous_ = "Z";
            Assert.Contains(Messages(form), m => m.StartsWith("Please enter a valid Kind of Payer."));

            form = Sound();
            // An empty employer code gives only the "required" message, with no invalid-code
            // message alongside it.
            form.Kind_of_Employer_Previous_ = "";
            Assert.Equal(new[] { "Both Previously Reported and Correct Information Kind of Employer are required. You may enter the same value for each." }, Messages(form));
            // The two columns may hold different valid codes.
            form.Kind_of_Employer_Previous_ = "S";
            form.Kind_of_Employer_Corrected_ = "T";
            Assert.Empty(Messages(form));
        }

        [Fact]
        public void AmountsFollowTheTwoPatterns()
        {
            W_2C form = Sound();
            form.Dependent_care_prev_ = -50m;
            form.Dependent_care_corr_ = -60m;
            // Negative amounts in both Box 10 columns produce a single message.
            Assert.Equal(new[] { "Please enter a valid amount in Box 10." }, Messages(form));

            form.Dependent_care_corr_ = 12.345m;
            // Each step lists the complete expected messages in order, while the previous column
            // stays at -50 throughout.
            Assert.Equal(new[] { "You can only enter up to 11 numeric characters in Box 10.", "Please enter a valid amount in Box 10." }, Messages(form));

            form.Dependent_care_corr_ = 1234567890m;
            Assert.Equal(new[] { "You can only enter up to 11 numeric characters in Box 10." }, Messages(form));
        }

        [Fact]
        public void PreviouslyReportedAndCorrectValuesGoInPairsAndDiffer()
        {
            W_2C form = Sound();
            form.Allocated_tips_corr_ = 40m;
            form.Locality_name_prev_a_ = "Dayton";
            form.Dependent_care_prev_ = 100m;
            // 100m and 100.00m are equal decimals despite their different scale, so NotEqual
            // fires. Allocated tips with no previous value and a locality name with no corrected
            // one give the two pairing messages.
            form.Dependent_care_corr_ = 100.00m;
            Assert.Equal(new[]
            {
                NotEqual,
                "You must provide a Previously Reported value if you entered a corresponding Correct Information value.",
                "You must provide a Correct Information value if you entered a corresponding Previously Reported value."
            }, Messages(form));

            // A record with kind codes but no amounts at all must be told to fill at least one
            // previously reported amount.
            form = new W_2C { Kind_of_Payer_Previous_ = "R", Kind_of_Payer_Corrected_ = "R", Kind_of_Employer_Previous_ = "N", Kind_of_Employer_Corrected_ = "N" };
            Assert.Contains(Messages(form), m => m.StartsWith("You are required to fill out at least one Previously Reported amount field"));
        }
    }
}
