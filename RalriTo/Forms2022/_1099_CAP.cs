/*
 * Holds one Form 1099-CAP: the corporation and shareholder blocks, the account number and four
 * boxes, as nullable properties that callers set directly. ToFieldData gives the instance to
 * FormFields.ToFieldData, and no rule or derived value lives in this class.
 */
using System;
using System.Collections.Generic;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;

namespace RalriTo.Forms2022
{
    /// <summary>
    /// Form 1099-CAP (2022), Changes in Corporate Control and Capital Structure.
    /// </summary>
    public class _1099_CAP : I_1099_CAP
    {
        public long Id { get; set; }
        /// <summary>
        /// VOID_ and CORRECTED_ are independent bool? flags, so null, false and true are all
        /// possible for each.
        /// </summary>
        public bool? VOID_ { get; set; }
        public bool? CORRECTED_ { get; set; }
        public string CORPORATIONS_Name1_ { get; set; }
        public string CORPORATIONS_Name2_ { get; set; }
        public string CORPORATIONS_address_1_ { get; set; }
        public string CORPORATIONS_city_ { get; set; }
        public string CORPORATIONS_state_ { get; set; }
        public string CORPORATIONS_country_ { get; set; }
        public string CORPORATIONS_ZIP_ { get; set; }
        public string CORPORATIONS_phone_ { get; set; }
        public string CORPORATIONS_TIN_ { get; set; }
        public string SHAREHOLDERS_Name1_ { get; set; }
        public string SHAREHOLDERS_Name2_ { get; set; }
        public string SHAREHOLDERS_address_1_ { get; set; }
        public string SHAREHOLDERS_city_ { get; set; }
        public string SHAREHOLDERS_state_ { get; set; }
        public string SHAREHOLDERS_country_ { get; set; }
        public string SHAREHOLDERS_ZIP_ { get; set; }
        public string SHAREHOLDERS_TIN_ { get; set; }
        public string Account_number_ { get; set; }
        // Box 1 to Box 4
        public DateTime? Date_of_sale_or_exchange_ { get; set; }
        /// <summary>
        /// decimal? keeps the aggregate amount exact, and null leaves the box blank rather than 0.
        /// </summary>
        public decimal? Aggregate_amount_received_ { get; set; }
        /// <summary>
        /// The share count is held as a string, not a number, so it is stored as given, with no
        /// arithmetic or range check here.
        /// </summary>
        public string Number_of_shares_exchanged_ { get; set; }
        /// <summary>
        /// Classes of stock are also free text, so several classes can share one string.
        /// </summary>
        public string Classes_of_stock_exchanged_ { get; set; }

        public List<FieldData> ToFieldData()
        {
            return FormFields.ToFieldData(this);
        }
    }
}
