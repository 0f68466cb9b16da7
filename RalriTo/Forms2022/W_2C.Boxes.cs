/*
 * Holds a W-2C's boxes as paired nullable properties, one for the previously reported value and
 * one for the corrected value, exports them through FormFields.ToFieldData, and collects the field
 * rules that fail. Validate empties the instance's _validationResults list, then calls
 * FormValidation, whose rules report through ValidateTrue, and hands back a copy of what was
 * recorded. Because the list is cleared at the start of each Validate call, failures never carry
 * over from one run to the next. Because Validate returns a copy, a list returned earlier is not
 * emptied by a later run.
 */
using System.Collections.Generic;

using FireFormInterfaces;
using FireFormInterfaces.Forms2022;

namespace RalriTo.Forms2022
{
	/// <summary>
	/// The boxes of Form W-2C (2022), each in its Previously Reported and Correct Information column.
	/// </summary>
	public partial class W_2C
	{
		/// <summary>
		/// Shared by Validate and ValidateTrue; readonly keeps the same list object for the life of
		/// the instance, so only its contents change between runs.
		/// </summary>
		private readonly List<FormValidationResult> _validationResults = new List<FormValidationResult>();

		/// <summary>
		/// Id is a settable key kept apart from the boxes; nothing shown here assigns or checks it.
		/// </summary>
		public long Id { get; set; }
		// Kind of Payer and Kind of Employer, Previously Reported and Correct Information
		public string Kind_of_Payer_Previous_ { get; set; }
		/// <summary>
		/// Kinds are stored as free strings, so nothing here limits them to a fixed set of values.
		/// </summary>
		public string Kind_of_Payer_Corrected_ { get; set; }
		public string Kind_of_Employer_Previous_ { get; set; }
		public string Kind_of_Employer_Corrected_ { get; set; }
		// Boxes 1 to 11
		public decimal? Wages_tips_prev_ { get; set; }
		/// <summary>
		/// Every box has a _prev_ and a _corr_ property; null differs from zero, so a box left
		/// blank and a box holding 0 stay distinguishable on the object.
		/// </summary>
		public decimal? Wages_tips_corr_ { get; set; }
		public decimal? Federal_tax_withheld_prev_ { get; set; }
		public decimal? Federal_tax_withheld_corr_ { get; set; }
		public decimal? Social_security_wages_prev_ { get; set; }
		public decimal? Social_security_wages_corr_ { get; set; }
		public decimal? Social_security_withheld_prev_ { get; set; }
		public decimal? Social_security_withheld_corr_ { get; set; }
		public decimal? Medicare_wages_prev_ { get; set; }
		public decimal? Medicare_wages_corr_ { get; set; }
		public decimal? Medicare_tax_withheld_prev_ { get; set; }
		public decimal? Medicare_tax_withheld_corr_ { get; set; }
		public decimal? Social_security_tips_prev_ { get; set; }
		public decimal? Social_security_tips_corr_ { get; set; }
		public decimal? Allocated_tips_prev_ { get; set; }
		public decimal? Allocated_tips_corr_ { get; set; }
		public decimal? Dependent_care_prev_ { get; set; }
		public decimal? Dependent_care_corr_ { get; set; }
		public decimal? Nonqualified_457_prev_ { get; set; }
		public decimal? Nonqualified_457_corr_ { get; set; }
		// Box 12a to 12d: code and amount
		public string _12_code_a_prev_ { get; set; }
		/// <summary>
		/// Each Box 12 line pairs a code string with an amount as separate properties, so a code
		/// may be set with no amount and the reverse.
		/// </summary>
		public decimal? _12_prev_amt_a_ { get; set; }
		public string _12_code_a_corr_ { get; set; }
		public decimal? _12_corr_amt_a_ { get; set; }
		public string _12_code_b_prev_ { get; set; }
		public decimal? _12_prev_amt_b_ { get; set; }
		public string _12_code_b_corr_ { get; set; }
		public decimal? _12_corr_amt_b_ { get; set; }
		public string _12_code_c_prev_ { get; set; }
		public decimal? _12_prev_amt_c_ { get; set; }
		public string _12_code_c_corr_ { get; set; }
		public decimal? _12_corr_amt_c_ { get; set; }
		public string _12_code_d_prev_ { get; set; }
		public decimal? _12_prev_amt_d_ { get; set; }
		public string _12_code_d_corr_ { get; set; }
		public decimal? _12_corr_amt_d_ { get; set; }
		// Box 14a to 14c: description and amount
		public string Other_prev_a_ { get; set; }
		public decimal? Other_amt_prev_a_ { get; set; }
		public string Other_corr_a_ { get; set; }
		public decimal? Other_amt_corr_a_ { get; set; }
		public string Other_prev_b_ { get; set; }
		public decimal? Other_amt_prev_b_ { get; set; }
		public string Other_corr_b_ { get; set; }
		public decimal? Other_amt_corr_b_ { get; set; }
		public string Other_prev_c_ { get; set; }
		public decimal? Other_amt_prev_c_ { get; set; }
		public string Other_corr_c_ { get; set; }
		public decimal? Other_amt_corr_c_ { get; set; }
		// Boxes 15 to 20, two lines each
		public string State_prev_a_ { get; set; }
		public string Employers_state_ID_prev_no_a_ { get; set; }
		/// <summary>
		/// Lines a and b repeat the same seven state and local properties for each column, giving
		/// four sets in all.
		/// </summary>
		public decimal? State_wages_tips_prev_a_ { get; set; }
		public decimal? State_income_tax_prev_a_ { get; set; }
		public decimal? Local_wages_tips_prev_a_ { get; set; }
		public decimal? Local_income_tax_prev_a_ { get; set; }
		public string Locality_name_prev_a_ { get; set; }
		public string State_corr_a_ { get; set; }
		public string Employers_state_ID_corr_no_a_ { get; set; }
		public decimal? State_wages_tips_corr_a_ { get; set; }
		public decimal? State_income_tax_corr_a_ { get; set; }
		public decimal? Local_wages_tips_corr_a_ { get; set; }
		public decimal? Local_income_tax_corr_a_ { get; set; }
		public string Locality_name_corr_a_ { get; set; }
		public string State_prev_b_ { get; set; }
		public string Employers_state_ID_prev_no_b_ { get; set; }
		public decimal? State_wages_tips_prev_b_ { get; set; }
		public decimal? State_income_tax_prev_b_ { get; set; }
		public decimal? Local_wages_tips_prev_b_ { get; set; }
		public decimal? Local_income_tax_prev_b_ { get; set; }
		public string Locality_name_prev_b_ { get; set; }
		public string State_corr_b_ { get; set; }
		public string Employers_state_ID_corr_no_b_ { get; set; }
		public decimal? State_wages_tips_corr_b_ { get; set; }
		public decimal? State_income_tax_corr_b_ { get; set; }
		public decimal? Local_wages_tips_corr_b_ { get; set; }
		public decimal? Local_income_tax_corr_b_ { get; set; }
		public string Locality_name_corr_b_ { get; set; }

		public List<FieldData> ToFieldData()
		{
			// Unlike the other forms in this namespace, passes StripLeadingUnderscore as a second
			// argument alongside the instance.
			return FormFields.ToFieldData(this, StripLeadingUnderscore);
		}

		/// <summary>
		/// Clears what an earlier run recorded, runs every field rule and returns each failed one.
		/// </summary>
		public List<FormValidationResult> Validate()
		{
			// Clearing first keeps one run's failures out of the next; without it, a second call
			// would return the first run's entries plus its own.
			_validationResults.Clear();
			FormValidation();
			// Copies the results into a new list, so callers can change what they get without
			// touching the instance list, and the result is never null. If a first run records two
			// failures and a second records none, the first returned list still holds two.
			return new List<FormValidationResult>(_validationResults);
		}

		/// <summary>
		/// Records the message and the fields it marks when the condition, true for wrong input, holds.
		/// </summary>
		private void ValidateTrue(bool condition, string message, string[] fieldNames)
		{
			// A rule passes when its condition is false; each true condition adds one entry, so
			// two failing rules on the same field give two entries.
			if (condition)
			{
				// Entries keep the order in which the rules reported them.
				_validationResults.Add(new FormValidationResult { Message = message, FieldNames = fieldNames });
			}
		}
	}
}
