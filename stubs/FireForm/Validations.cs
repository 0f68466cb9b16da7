// Stands in for the missing framework: the tests that the forms' field rules are written with.
// An empty amount takes no part in a sum, a sum of empty amounts is empty, and a comparison with
// an empty side is false; IsZero is false for an empty amount.
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace FireFormValidations
{
    public static class Validations
    {
        public static bool IsEmpty(this decimal? value)
        {
            return !value.HasValue;
        }

        public static bool IsEmpty(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>Matches the amount's invariant text, "-123.45" or "100", against the pattern.</summary>
        public static bool IsMatch(this decimal? value, string pattern)
        {
            return Regex.IsMatch(value.HasValue ? value.Value.ToString(CultureInfo.InvariantCulture) : "", pattern);
        }

        public static bool IsZero(this decimal? value)
        {
            return value == 0m;
        }

        public static bool IsLessThan(this decimal? value, params decimal?[] addends)
        {
            decimal? sum = Sum(addends);
            return value.HasValue && sum.HasValue && value.Value < sum.Value;
        }

        public static bool IsGreaterThan(this decimal? value, params decimal?[] addends)
        {
            decimal? sum = Sum(addends);
            return value.HasValue && sum.HasValue && value.Value > sum.Value;
        }

        public static bool IsGreaterThanOrEqualTo(this decimal? value, params decimal?[] addends)
        {
            decimal? sum = Sum(addends);
            return value.HasValue && sum.HasValue && value.Value >= sum.Value;
        }

        public static bool IsEqual(this string value, string other)
        {
            return string.Equals(value, other, System.StringComparison.Ordinal);
        }

        /// <summary>A = 943, H = household, M = military, Q = Medicare govt. emp., X = railroad, F = 944, R = 941.</summary>
        public static bool IsSupportedPayerKind(this string value)
        {
            return new[] { "A", "H", "M", "Q", "X", "F", "R" }.Contains(value);
        }

        /// <summary>F = federal govt., S = state/local non-501c, T = 501c non-govt., Y = state/local 501c, N = none apply.</summary>
        public static bool IsSupportedEmployerKind(this string value)
        {
            return new[] { "F", "S", "T", "Y", "N" }.Contains(value);
        }

        private static decimal? Sum(decimal?[] addends)
        {
            return addends.Any(a => a.HasValue) ? addends.Sum(a => a ?? 0m) : (decimal?)null;
        }
    }
}
