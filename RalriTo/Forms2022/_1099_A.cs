/*
 * Holds one Form 1099-A: the lender and borrower blocks, the account number and the acquisition
 * boxes, all as plain nullable properties. ToFieldData passes the instance to
 * FormFields.ToFieldData, and the class computes and checks nothing itself.
 */
using System;
using System.Collections.Generic;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;

namespace RalriTo.Forms2022
{
    /// <summary>
    /// Form 1099-A (2022), Acquisition or Abandonment of Secured Property.
    /// </summary>
    public class _1099_A : I_1099_A
    {
        public long Id { get; set; }
        /// <summary>
        /// VOID_ and CORRECTED_ are separate bool? flags, each able to be null, false or true.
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
        // Box 1 to Box 6
        public DateTime? Date_of_acquisition_ { get; set; }
        /// <summary>
        /// Money amounts are decimal?, so cents stay exact and null marks a box that was not
        /// filled, distinct from 0.
        /// </summary>
        public decimal? Balance_of_principal_ { get; set; }
        public decimal? Fair_market_value_ { get; set; }
        /// <summary>
        /// bool? gives three distinct answers: unset, not liable and liable.
        /// </summary>
        public bool? Borrower_personally_liable_ { get; set; }
        /// <summary>
        /// The property description is a single free-text string with no length limit applied here.
        /// </summary>
        public string Description_of_property_ { get; set; }

        public List<FieldData> ToFieldData()
        {
            return FormFields.ToFieldData(this);
        }
    }
}
