/*
 * Holds one Form 1099-G: the payer and recipient blocks, the account number, the federal boxes and
 * two lines of state boxes, all as nullable properties. ToFieldData passes the instance to
 * FormFields.ToFieldData. The class holds no other state and checks no box against another.
 */
using System;
using System.Collections.Generic;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;

namespace RalriTo.Forms2022
{
    /// <summary>
    /// Form 1099-G (2022), Certain Government Payments.
    /// </summary>
    public class _1099_G : I_1099_G
    {
        public long Id { get; set; }
        /// <summary>
        /// VOID_ and CORRECTED_ are bool?, each unset, false or true on its own.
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
        // Box 1 to Box 11, the state boxes on two lines
        public decimal? Unemployment_compensation_ { get; set; }
        /// <summary>
        /// Refund amounts are decimal?; null means the box was left blank, which differs from an
        /// amount of 0.
        /// </summary>
        public decimal? State_local_tax_refunds_ { get; set; }
        /// <summary>
        /// The tax year is text, not a number or date, so it is stored as given, with no range
        /// check and no link to the refund amount.
        /// </summary>
        public string Box_2_tax_year_ { get; set; }
        public decimal? Federal_income_tax_withheld_ { get; set; }
        public decimal? RTAA_payments_ { get; set; }
        public decimal? Taxable_grants_ { get; set; }
        public decimal? Agriculture_payments_ { get; set; }
        /// <summary>
        /// bool?, so an unanswered check box (null) stays distinct from an unchecked one (false).
        /// </summary>
        public bool? Trade_or_business_income_ { get; set; }
        public decimal? Market_gain_ { get; set; }
        /// <summary>
        /// The state boxes repeat on lines a and b, each with its own state, ID and withheld
        /// amount; nothing requires line a to be filled before line b.
        /// </summary>
        public string State_a_ { get; set; }
        public string State_ID_a_ { get; set; }
        public decimal? State_income_tax_withheld_a_ { get; set; }
        public string State_b_ { get; set; }
        public string State_ID_b_ { get; set; }
        public decimal? State_income_tax_withheld_b_ { get; set; }

        public List<FieldData> ToFieldData()
        {
            return FormFields.ToFieldData(this);
        }
    }
}
