/*
 * Holds one Form 1099-LTC: the payer and policyholder blocks, the account number, the benefit
 * boxes and the insured's own block, all as nullable properties. ToFieldData passes the instance
 * to FormFields.ToFieldData. Nothing here validates the flags against each other or derives any
 * amount.
 */
using System;
using System.Collections.Generic;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;

namespace RalriTo.Forms2022
{
    /// <summary>
    /// Form 1099-LTC (2022), Long-Term Care and Accelerated Death Benefits.
    /// </summary>
    public class _1099_LTC : I_1099_LTC
    {
        public long Id { get; set; }
        /// <summary>
        /// VOID_ and CORRECTED_ are independent bool? flags.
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
        public string POLICYHOLDERS_Name1_ { get; set; }
        public string POLICYHOLDERS_Name2_ { get; set; }
        public string POLICYHOLDERS_address_1_ { get; set; }
        public string POLICYHOLDERS_city_ { get; set; }
        public string POLICYHOLDERS_state_ { get; set; }
        public string POLICYHOLDERS_country_ { get; set; }
        public string POLICYHOLDERS_ZIP_ { get; set; }
        public string POLICYHOLDERS_TIN_ { get; set; }
        public string Account_number_ { get; set; }
        // Box 1 to Box 5, with the insured's block
        public decimal? Gross_long_term_care_benefits_ { get; set; }
        /// <summary>
        /// Benefit amounts are decimal?, so cents stay exact and null marks a blank box.
        /// </summary>
        public decimal? Accelerated_death_benefits_ { get; set; }
        /// <summary>
        /// Per_diem_ and Reimbursed_amount_ are separate bool? flags; the class does not force
        /// exactly one of them to be set.
        /// </summary>
        public bool? Per_diem_ { get; set; }
        public bool? Reimbursed_amount_ { get; set; }
        /// <summary>
        /// The insured block starts with its TIN and, unlike the policyholder block, has no Name2
        /// or phone property.
        /// </summary>
        public string INSUREDS_TIN_ { get; set; }
        public string INSUREDS_Name1_ { get; set; }
        public string INSUREDS_address_1_ { get; set; }
        public string INSUREDS_city_ { get; set; }
        public string INSUREDS_state_ { get; set; }
        public string INSUREDS_country_ { get; set; }
        public string INSUREDS_ZIP_ { get; set; }
        /// <summary>
        /// The qualified-contract, chronically-ill and terminally-ill flags are independent bool?
        /// values, so any mix, including all null, is accepted.
        /// </summary>
        public bool? Qualified_contract_ { get; set; }
        public bool? Chronically_ill_ { get; set; }
        public bool? Terminally_ill_ { get; set; }
        /// <summary>
        /// The certification date is DateTime?, so leaving it unset is distinct from any actual
        /// date.
        /// </summary>
        public DateTime? Date_certified_ { get; set; }

        public List<FieldData> ToFieldData()
        {
            return FormFields.ToFieldData(this);
        }
    }
}
