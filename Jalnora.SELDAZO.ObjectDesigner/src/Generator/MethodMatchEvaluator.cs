using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
    /// <summary>
    /// Regex match evaluator that renames the subroutines called inside generated code.
    /// </summary>
    internal class MethodMatchEvaluator
    {
        readonly Dictionary<MethodCode, ReplaceMethod> _sameGlobalMethods;
        internal MethodMatchEvaluator(Dictionary<MethodCode, ReplaceMethod> sameGlobalMethods)
        {
            _sameGlobalMethods = sameGlobalMethods;
        }

        /// <summary>
        /// Group 1 of the match holds the bare method name. Returns the matched text unchanged when
        /// no rename applies.
        /// </summary>
        internal string Evaluator(Match match)
        {
            string matchValue = match.Groups[1].Value;
            foreach (var item in _sameGlobalMethods.Values)
            {
                // Stored names carry one extra character at each end, so a 6-character name
                // compares by its middle 4. A name shorter than 2 characters throws here.
                string actualOldName = item.OldMethod.Name.Substring(1, item.OldMethod.Name.Length - 2);
                // Only subroutines whose name actually changed are rewritten. The first
                // matching entry wins.
                if (item.OldMethod.Type == MethodType_Enum.Subroutine &&
                    string.Equals(matchValue, actualOldName) && !string.Equals(item.NewMethod.Name, item.OldMethod.Name))
                {
                    return match.ToString().Replace(matchValue, item.NewMethod.Name.Substring(1, item.NewMethod.Name.Length - 2));
                }
            }
            return match.ToString();
        }
    }
}
