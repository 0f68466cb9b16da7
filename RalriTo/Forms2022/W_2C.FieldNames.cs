/*
 * Adds to the W_2C partial class a helper that strips a leading underscore before a digit, and an
 * empty static string array.
 */
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;

namespace RalriTo.Forms2022
{
    public partial class W_2C : IW_2C, IId, IFormValidation, IFireFormPayer, IFireFormRecipient
    {
        // Helper to strip leading underscore for code template properties
        private string StripLeadingUnderscore(string value)
        {
            // Length above one keeps value[1] in range, so "_12" becomes "12" while "_" and "_a"
            // come back unchanged.
            if (value.Length > 1 && value[0] == '_' && char.IsDigit(value[1]))
                return value.Substring(1);
            return value;
        }

        private static readonly string[] StateFiling = new string[0];
    }
}
