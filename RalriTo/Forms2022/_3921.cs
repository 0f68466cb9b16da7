/*
 * Holds one Form 3921: the transferor and employee blocks, the account number and the option's
 * dates, prices and share count, as nullable properties. ToFieldData passes the instance to
 * FormFields.ToFieldData. The class derives no value and checks no ordering between fields.
 */
using System;
using System.Collections.Generic;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;

namespace RalriTo.Forms2022
{
    /// <summary>
    /// Form 3921 (2022), Exercise of an Incentive Stock Option Under Section 422(b).
    /// </summary>
    public class _3921 : I_3921
    {
        public long Id { get; set; }
        /// <summary>
        /// VOID_ and CORRECTED_ are separate bool? flags.
        /// </summary>
        public bool? VOID_ { get; set; }
        public bool? CORRECTED_ { get; set; }
        public string TRANSFERORS_Name1_ { get; set; }
        /// <summary>
        /// The transferor block carries a second address line, a country code and an email, which
        /// the payer blocks of the other forms here lack.
        /// </summary>
        public string TRANSFERORS_address_1_ { get; set; }
        public string TRANSFERORS_address_2_ { get; set; }
        public string TRANSFERORS_city_ { get; set; }
        public string TRANSFERORS_state_ { get; set; }
        public string TRANSFERORS_country_code_ { get; set; }
        public string TRANSFERORS_ZIP_code_ { get; set; }
        public string TRANSFERORS_telephone_number_ { get; set; }
        /// <summary>
        /// TRANSFERORS_telephone_number_ and TRANSFERORS_phone_ are held side by side as
        /// independent strings.
        /// </summary>
        public string TRANSFERORS_phone_ { get; set; }
        public string TRANSFERORS_email_ { get; set; }
        public string TRANSFERORS_TIN_ { get; set; }
        public string EMPLOYEES_TIN_ { get; set; }
        public string EMPLOYEES_Name1_ { get; set; }
        public string EMPLOYEES_Name2_ { get; set; }
        public string EMPLOYEES_address_1_ { get; set; }
        public string EMPLOYEES_city_ { get; set; }
        public string EMPLOYEES_state_ { get; set; }
        public string EMPLOYEES_country_ { get; set; }
        public string EMPLOYEES_ZIP_ { get; set; }
        public string EMPLOYEES_phone_ { get; set; }
        public string EMPLOYEES_email_ { get; set; }
        public string Account_number_ { get; set; }
        /// <summary>
        /// Grant and exercise dates are independent DateTime? values; nothing here requires the
        /// grant date to come first.
        /// </summary>
        public DateTime? Date_option_granted_ { get; set; }
        public DateTime? Date_option_exercised_ { get; set; }
        /// <summary>
        /// Per-share prices are decimal?, so they stay exact and can be left null.
        /// </summary>
        public decimal? Exercise_price_PerShare_ { get; set; }
        public decimal? FMV_PerShare_exercise_date_ { get; set; }
        /// <summary>
        /// The share count is a string, so no numeric range or format is enforced.
        /// </summary>
        public string No_shares_transferred_ { get; set; }
        public string Other_than_transferor_info_ { get; set; }

        public List<FieldData> ToFieldData()
        {
            return FormFields.ToFieldData(this);
        }
    }
}
