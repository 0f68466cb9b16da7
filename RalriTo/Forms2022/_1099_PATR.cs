/*
 * Holds one Form 1099-PATR: the payer and recipient blocks, the account number and thirteen boxes
 * of amounts plus a flag, as nullable properties. ToFieldData passes the instance to
 * FormFields.ToFieldData, and the class sums, compares and checks nothing itself.
 */
using System;
using System.Collections.Generic;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;

namespace RalriTo.Forms2022
{
    /// <summary>
    /// Form 1099-PATR (2022), Taxable Distributions Received From Cooperatives.
    /// </summary>
    public class _1099_PATR : I_1099_PATR
    {
        public long Id { get; set; }
        /// <summary>
        /// VOID_ and CORRECTED_ are separate bool? flags, each unset, false or true.
        /// </summary>
        public bool? VOID_ { get; set; }
        public bool? CORRECTED_ { get; set; }
        public string PAYERS_Name1_ { get; set; }
        public string PAYERS_Name2_ { get; set; }
        public string PAYERS_address_1_ { get; set; }
        public string PAYERS_city_ { get; set; }
        public string PAYERS_state_ { get; set; }
        public string PAYERS_country_ { get; set; }
        public string PAYERS_ZIP_ { get; set; }
        public string PAYERS_phone_ { get; set; }
        public string PAYERS_TIN_ { get; set; }
        public string RECIPIENTS_Name1_ { get; set; }
        public string RECIPIENTS_Name2_ { get; set; }
        public string RECIPIENTS_address_1_ { get; set; }
        public string RECIPIENTS_city_ { get; set; }
        public string RECIPIENTS_state_ { get; set; }
        public string RECIPIENTS_country_ { get; set; }
        public string RECIPIENTS_ZIP_ { get; set; }
        public string RECIPIENTS_TIN_ { get; set; }
        public string Account_number_ { get; set; }
        // Box 1 to Box 13
        public decimal? Patronage_dividends_ { get; set; }
        /// <summary>
        /// Distribution amounts are decimal?, keeping exact cents, and null stands apart from 0 as
        /// a blank box.
        /// </summary>
        public decimal? Nonpatronage_distributions_ { get; set; }
        public decimal? Per_unit_retain_allocations_ { get; set; }
        public decimal? Federal_income_tax_withheld_ { get; set; }
        public decimal? Redeemed_nonqualified_notices_ { get; set; }
        /// <summary>
        /// The Section 199A amounts are plain decimal? boxes; none is derived from or checked
        /// against another.
        /// </summary>
        public decimal? Section_199A_g_deduction_ { get; set; }
        public decimal? Qualified_payments_ { get; set; }
        public decimal? Section_199A_a_qualified_items_ { get; set; }
        public decimal? Section_199A_a_SSTB_items_ { get; set; }
        public decimal? Investment_credit_ { get; set; }
        public decimal? Work_opportunity_credit_ { get; set; }
        /// <summary>
        /// Credits and deductions are amounts held apart from the 199A boxes, with no total kept.
        /// </summary>
        public decimal? Other_credits_and_deductions_ { get; set; }
        /// <summary>
        /// bool?, so the specified-cooperative answer can be unset as well as true or false.
        /// </summary>
        public bool? Specified_cooperative_ { get; set; }

        public List<FieldData> ToFieldData()
        {
            return FormFields.ToFieldData(this);
        }
    }
}
