/*
 * Holds one Form 1099-Q: the payer and recipient blocks, the account number, the distribution
 * amounts and the program check boxes, as nullable properties. ToFieldData passes the instance to
 * FormFields.ToFieldData. No amount is derived here, and no box is checked against another.
 */
using System;
using System.Collections.Generic;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;

namespace RalriTo.Forms2022
{
    /// <summary>
    /// Form 1099-Q (2022), Payments From Qualified Education Programs.
    /// </summary>
    public class _1099_Q : I_1099_Q
    {
        public long Id { get; set; }
        /// <summary>
        /// VOID_ and CORRECTED_ are independent bool? flags.
        /// </summary>
        public bool? VOID_ { get; set; }
        public bool? CORRECTED_ { get; set; }
        /// <summary>
        /// Unlike most forms in this namespace, the payer and recipient blocks have no Name2
        /// property, and the recipient's TIN comes before the recipient's name.
        /// </summary>
        public string PAYERS_Name1_ { get; set; }
        public string PAYERS_address_1_ { get; set; }
        public string PAYERS_city_ { get; set; }
        public string PAYERS_state_ { get; set; }
        public string PAYERS_country_ { get; set; }
        public string PAYERS_ZIP_ { get; set; }
        public string PAYERS_phone_ { get; set; }
        public string PAYERS_TIN_ { get; set; }
        public string RECIPIENTS_TIN_ { get; set; }
        public string RECIPIENTS_Name1_ { get; set; }
        public string RECIPIENTS_address_1_ { get; set; }
        public string RECIPIENTS_city_ { get; set; }
        public string RECIPIENTS_state_ { get; set; }
        public string RECIPIENTS_country_ { get; set; }
        public string RECIPIENTS_ZIP_ { get; set; }
        public string Account_number_ { get; set; }
        // Box 1 to Box 3
        public decimal? Gross_distribution_ { get; set; }
        /// <summary>
        /// Earnings and basis are separate decimal? boxes; the class does not check that they add
        /// up to the gross distribution.
        /// </summary>
        public decimal? Earnings_ { get; set; }
        public decimal? Basis_ { get; set; }
        // Box 4: trustee-to-trustee transfer; Box 5: private, state or Coverdell ESA
        public bool? Trustee_to_trustee_transfer_ { get; set; }
        /// <summary>
        /// Box 5 is split into three bool? flags that nothing here makes exclusive, so more than
        /// one may be true.
        /// </summary>
        public bool? Private_program_ { get; set; }
        public bool? State_program_ { get; set; }
        public bool? Coverdell_ESA_ { get; set; }
        // Box 6: the recipient is not the designated beneficiary
        public bool? Not_designated_beneficiary_ { get; set; }

        public List<FieldData> ToFieldData()
        {
            return FormFields.ToFieldData(this);
        }
    }
}
