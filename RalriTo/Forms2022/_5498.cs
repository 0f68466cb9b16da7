/*
 * Holds one Form 5498: the trustee and participant blocks, the account number, the contribution
 * and value amounts, the plan-type flags, the required-minimum-distribution fields and the
 * postponed, repayment and specified-asset entries, all nullable. ToFieldData passes the instance
 * to FormFields.ToFieldData. The class ties no flag to the amounts that go with it.
 */
using System;
using System.Collections.Generic;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;

namespace RalriTo.Forms2022
{
    /// <summary>
    /// Form 5498 (2022), IRA Contribution Information.
    /// </summary>
    public class _5498 : I_5498
    {
        public long Id { get; set; }
        /// <summary>
        /// VOID_ and CORRECTED_ are independent bool? flags.
        /// </summary>
        public bool? VOID_ { get; set; }
        public bool? CORRECTED_ { get; set; }
        public string TRUSTEES_Name1_ { get; set; }
        public string TRUSTEES_Name2_ { get; set; }
        public string TRUSTEES_address_1_ { get; set; }
        public string TRUSTEES_city_ { get; set; }
        public string TRUSTEES_state_ { get; set; }
        public string TRUSTEES_country_ { get; set; }
        public string TRUSTEES_ZIP_ { get; set; }
        public string TRUSTEES_phone_ { get; set; }
        public string TRUSTEES_TIN_ { get; set; }
        public string PARTICIPANTS_Name1_ { get; set; }
        public string PARTICIPANTS_Name2_ { get; set; }
        public string PARTICIPANTS_address_1_ { get; set; }
        public string PARTICIPANTS_city_ { get; set; }
        public string PARTICIPANTS_state_ { get; set; }
        public string PARTICIPANTS_country_ { get; set; }
        public string PARTICIPANTS_ZIP_ { get; set; }
        public string PARTICIPANTS_TIN_ { get; set; }
        public string Account_number_ { get; set; }
        // Box 1 to Box 15b
        public decimal? IRA_contributions_ { get; set; }
        /// <summary>
        /// Contribution amounts are decimal?, so null marks a blank box apart from 0, and cents
        /// stay exact.
        /// </summary>
        public decimal? Rollover_contributions_ { get; set; }
        public decimal? Roth_IRA_conversion_amount_ { get; set; }
        public decimal? Recharacterized_contributions_ { get; set; }
        public decimal? Fair_market_value_ { get; set; }
        public decimal? Life_insurance_cost_ { get; set; }
        /// <summary>
        /// The plan type is four separate bool? flags, and any combination may be set.
        /// </summary>
        public bool? IRA_ { get; set; }
        public bool? SEP_ { get; set; }
        public bool? SIMPLE_ { get; set; }
        public bool? Roth_IRA_ { get; set; }
        /// <summary>
        /// The SEP, SIMPLE and Roth contribution amounts are not checked against their matching
        /// type flags above.
        /// </summary>
        public decimal? SEP_contributions_ { get; set; }
        public decimal? SIMPLE_contributions_ { get; set; }
        public decimal? Roth_IRA_contributions_ { get; set; }
        /// <summary>
        /// A bool? flag held apart from RMD_date_ and RMD_amount_, which the object does not
        /// require when the flag is true.
        /// </summary>
        public bool? RMD_for_2023_ { get; set; }
        public DateTime? RMD_date_ { get; set; }
        public decimal? RMD_amount_ { get; set; }
        /// <summary>
        /// A postponed or late contribution amount, paired with a year and a code that are both
        /// kept as text.
        /// </summary>
        public decimal? Postponed_late_contribution_ { get; set; }
        public string Postponed_year_ { get; set; }
        public string Postponed_code_ { get; set; }
        /// <summary>
        /// Repayments pair an amount with a code string, with no check that both are set.
        /// </summary>
        public decimal? Repayments_ { get; set; }
        public string Repayments_code_ { get; set; }
        /// <summary>
        /// The specified-assets value is decimal?, and its codes are free text, so several codes
        /// can share one string.
        /// </summary>
        public decimal? FMV_specified_assets_ { get; set; }
        public string Specified_assets_codes_ { get; set; }

        public List<FieldData> ToFieldData()
        {
            return FormFields.ToFieldData(this);
        }
    }
}
