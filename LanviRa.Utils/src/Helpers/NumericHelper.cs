/*
 * Checks whole strings against two precompiled patterns: an optionally negative decimal number and
 * a plain run of digits.
 */
using System.Text.RegularExpressions;

namespace LanviRa.Utils.Helpers
{
    public static class NumericHelper
    {
        /// <summary>
        /// Every part is optional, so "", "-" and ".5" match while "3." does not.
        /// </summary>
        private static readonly Regex numericWithDecimals = new Regex(@"^-?[0-9]*(\.[0-9]+)?$");
        /// <summary>
        /// An empty string also passes as a positive integer.
        /// </summary>
        private static readonly Regex positiveNumber = new Regex(@"^[0-9]*$");

        public static bool IsNumericWithDecimals(string expression)
        {            
            return numericWithDecimals.IsMatch(expression);
        }

        public static bool IsPositiveInteger(string expression)
        {                       
            return positiveNumber.IsMatch(expression);
        }
    }
}
