/*
 * Holds one Form W-2G as a flat set of nullable properties that callers read and write directly:
 * the payer block and the winner block, then the numbered boxes. ToFieldData passes the whole
 * instance to FormFields.ToFieldData to build the field list. The class keeps no other state and
 * does no checking of its own.
 */
using System;
using System.Collections.Generic;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;

namespace RalriTo.Forms2022
{
    /// <summary>
    /// Form W-2G (2022), Certain Gambling Winnings.
    /// </summary>
    public class W_2G : IW_2G
    {
        public long Id { get; set; }
        /// <summary>
        /// VOID_ and CORRECTED_ are bool?, so each has three states: unset, false or true. Nothing
        /// here stops both from being true.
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
        public string WINNERS_Name1_ { get; set; }
        public string WINNERS_Name2_ { get; set; }
        public string WINNERS_address_1_ { get; set; }
        public string WINNERS_city_ { get; set; }
        public string WINNERS_state_ { get; set; }
        public string WINNERS_country_ { get; set; }
        public string WINNERS_ZIP_ { get; set; }
        public string WINNERS_TIN_ { get; set; }
        // Box 1 to Box 18
        public decimal? Reportable_winnings_ { get; set; }
        /// <summary>
        /// A nullable DateTime, so leaving the date unset is distinct from any real date.
        /// </summary>
        public DateTime? Date_won_ { get; set; }
        public string Type_of_wager_ { get; set; }
        public decimal? Federal_income_tax_withheld_ { get; set; }
        /// <summary>
        /// Transaction, race, cashier and window are kept as free text, so no length or format rule
        /// applies on the object.
        /// </summary>
        public string Transaction_ { get; set; }
        public string Race_ { get; set; }
        /// <summary>
        /// Amounts are decimal?, which keeps exact cents, and null marks a box that was not filled.
        /// </summary>
        public decimal? Winnings_from_identical_wagers_ { get; set; }
        public string Cashier_ { get; set; }
        public string Window_ { get; set; }
        public string First_identification_ { get; set; }
        public string Second_identification_ { get; set; }
        public string State_ { get; set; }
        public string PAYERS_state_ID_ { get; set; }
        public decimal? State_winnings_ { get; set; }
        public decimal? State_income_tax_withheld_ { get; set; }
        public decimal? Local_winnings_ { get; set; }
        public decimal? Local_income_tax_withheld_ { get; set; }
        public string Name_of_locality_ { get; set; }

        public List<FieldData> ToFieldData()
        {
            // Called with the instance only, without the extra argument that W_2C passes.
            return FormFields.ToFieldData(this);
        }
    }
}
