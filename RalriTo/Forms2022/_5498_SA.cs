/*
 * Holds one Form 5498-SA: the trustee and participant blocks, the account number, the contribution
 * and value amounts and three account-type flags, as nullable properties. ToFieldData passes the
 * instance to FormFields.ToFieldData. The class derives no amount and does not compare one box
 * with another.
 */
using System;
using System.Collections.Generic;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;

namespace RalriTo.Forms2022
{
    /// <summary>
    /// Form 5498-SA (2022), HSA, Archer MSA, or Medicare Advantage MSA Information.
    /// </summary>
    public class _5498_SA : I_5498_SA
    {
        public long Id { get; set; }
        /// <summary>
        /// VOID_ and CORRECTED_ are independent bool? flags, each unset, false or true.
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
        // Box 1 to Box 6
        public decimal? Archer_MSA_contributions_ { get; set; }
        /// <summary>
        /// The total and the 2022 contributions are separate properties, and the class does not
        /// check one against the other.
        /// </summary>
        public decimal? Total_contributions_ { get; set; }
        public decimal? Contributions_made_for_2022_ { get; set; }
        public decimal? Rollover_contributions_ { get; set; }
        public decimal? Fair_market_value_ { get; set; }
        /// <summary>
        /// The account type is three separate bool? flags, and nothing here makes them exclusive.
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
