/*
 * Supplies a match evaluator for Regex.Replace that renames a control reference. Group 1 of each
 * match is compared case-insensitively with the keys of a name map. The first differing entry's
 * value replaces that name inside the matched text, and the rest of the match is kept.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.Common
{
    public class ControlMatchEvaluator
    {
        private readonly IDictionary<string, string> _sameControls;

        public ControlMatchEvaluator(IDictionary<string, string> sameControls)
        {
            _sameControls = sameControls;
        }

        public string Evaluator(Match match)
        {
            var controlName = match.Groups[1].Value;
            foreach (var control in _sameControls)
            {
                // Entries that map a name to itself are skipped. With no usable entry, the match
                // text comes back unchanged.
                if (control.Key != control.Value &&
                    control.Key.ToLowerInvariant() == controlName.ToLowerInvariant())
                {
                    return Regex.Replace(match.ToString(),
                                         Regex.Escape(controlName),
                                         control.Value,
                                         RegexOptions.IgnoreCase);
                }
            }
            return match.ToString();
        }
    }
}
