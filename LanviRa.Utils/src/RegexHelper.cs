/*
 * Reports whether a non-blank pattern compiles as a .NET regular expression; null or blank text
 * counts as invalid.
 */
using System;

namespace LanviRa.Utils
{
    public static class RegexHelper
    {
        public static bool IsValidRegex(string nameMatchRegex)
        {
            if(nameMatchRegex != null && nameMatchRegex.Trim().Length > 0)
            {
                try
                {
                    // Matching against an empty string forces the pattern to be parsed, and a
                    // malformed pattern throws ArgumentException.
                    System.Text.RegularExpressions.Regex.Match("", nameMatchRegex);
                }
                catch (ArgumentException)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }
    }
}
