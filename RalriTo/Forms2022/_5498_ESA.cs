/*
 * Holds one Form 5498-ESA: the trustee and beneficiary blocks, the account number and two
 * contribution amounts, as nullable properties. ToFieldData passes the instance to
 * FormFields.ToFieldData, and the class keeps no other state and does no checks.
 */
using System;
using System.Collections.Generic;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;

namespace RalriTo.Forms2022
{
    /// <summary>
    /// Form 5498-ESA (2022), Coverdell ESA Contribution Information.
    /// </summary>
    public class _5498_ESA : I_5498_ESA
    {
        public long Id { get; set; }
        /// <summary>
        /// VOID_ and CORRECTED_ are separate bool? flags.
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
        public string BENEFICIARYS_Name1_ { get; set; }
        public string BENEFICIARYS_Name2_ { get; set; }
        public string BENEFICIARYS_address_1_ { get; set; }
        public string BENEFICIARYS_city_ { get; set; }
        public string BENEFICIARYS_state_ { get; set; }
        public string BENEFICIARYS_country_ { get; set; }
        public string BENEFICIARYS_ZIP_ { get; set; }
        /// <summary>
        /// The beneficiary block mirrors the trustee block field for field.
        /// </summary>
        public string BENEFICIARYS_TIN_ { get; set; }
        public string Account_number_ { get; set; }
        // Box 1 and Box 2
        public decimal? Coverdell_ESA_contributions_ { get; set; }
        /// <summary>
        /// Both boxes are decimal?, and null marks a box left blank, distinct from 0.
        /// </summary>
        public decimal? Rollover_contributions_ { get; set; }

        public List<FieldData> ToFieldData()
        {
            return FormFields.ToFieldData(this);
        }
    }
}
