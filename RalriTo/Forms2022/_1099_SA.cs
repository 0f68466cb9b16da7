/*
 * Holds one Form 1099-SA: the payer and recipient blocks, the account number, the distribution
 * boxes and the account-type flags, as nullable properties set directly by callers. ToFieldData
 * passes the instance to FormFields.ToFieldData, and the class performs no checks.
 */
using System;
using System.Collections.Generic;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;

namespace RalriTo.Forms2022
{
    /// <summary>
    /// Form 1099-SA (2022), Distributions From an HSA, Archer MSA, or Medicare Advantage MSA.
    /// </summary>
    public class _1099_SA : I_1099_SA
    {
        public long Id { get; set; }
        /// <summary>
        /// VOID_ and CORRECTED_ are independent bool? flags, each unset, false or true.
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
        // Box 1 to Box 5
        public decimal? Gross_distribution_ { get; set; }
        /// <summary>
        /// Amounts are decimal?, so null marks a blank box apart from a value of 0.
        /// </summary>
        public decimal? Earnings_on_excess_contributions_ { get; set; }
        /// <summary>
        /// The distribution code is a string, so no set of allowed codes is enforced on the object.
        /// </summary>
        public string Distribution_code_ { get; set; }
        public decimal? FMV_on_date_of_death_ { get; set; }
        /// <summary>
        /// The account type is three separate bool? flags rather than one choice, and the object
        /// accepts any mix of them.
        /// </summary>
        public bool? HSA_ { get; set; }
        public bool? Archer_MSA_ { get; set; }
        public bool? MA_MSA_ { get; set; }

        public List<FieldData> ToFieldData()
        {
            return FormFields.ToFieldData(this);
        }
    }
}
