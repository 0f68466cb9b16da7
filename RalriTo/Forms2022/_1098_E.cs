/*
 * Holds one Form 1098-E as properties that callers set directly: the lender and borrower blocks,
 * the account number and two boxes. ToFieldData hands the instance to FormFields.ToFieldData, and
 * nothing here validates or derives a value.
 */
using System;
using System.Collections.Generic;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;

namespace RalriTo.Forms2022
{
    /// <summary>
    /// Form 1098-E (2022), Student Loan Interest Statement.
    /// </summary>
    public class _1098_E : I_1098_E
    {
        public long Id { get; set; }
        /// <summary>
        /// VOID_ and CORRECTED_ are independent bool? flags; nothing here stops both from being
        /// true.
        /// </summary>
        public bool? VOID_ { get; set; }
        public bool? CORRECTED_ { get; set; }
        public string LENDERS_Name1_ { get; set; }
        public string LENDERS_Name2_ { get; set; }
        public string LENDERS_address_1_ { get; set; }
        public string LENDERS_city_ { get; set; }
        public string LENDERS_state_ { get; set; }
        public string LENDERS_country_ { get; set; }
        public string LENDERS_ZIP_ { get; set; }
        public string LENDERS_phone_ { get; set; }
        public string LENDERS_TIN_ { get; set; }
        public string BORROWERS_Name1_ { get; set; }
        public string BORROWERS_Name2_ { get; set; }
        public string BORROWERS_address_1_ { get; set; }
        public string BORROWERS_city_ { get; set; }
        public string BORROWERS_state_ { get; set; }
        public string BORROWERS_country_ { get; set; }
        public string BORROWERS_ZIP_ { get; set; }
        public string BORROWERS_TIN_ { get; set; }
        public string Account_number_ { get; set; }
        // Box 1 and Box 2
        public decimal? Student_loan_interest_ { get; set; }
        /// <summary>
        /// Box 2 is bool?, so a box never set (null) stays distinct from one explicitly left
        /// unchecked (false).
        /// </summary>
        public bool? Excludes_origination_fees_ { get; set; }

        public List<FieldData> ToFieldData()
        {
            return FormFields.ToFieldData(this);
        }
    }
}
