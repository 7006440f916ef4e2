/*
 * Regex match evaluator that rewrites the first capture group of a match to a variable's new name,
 * using a collection of FormVariable pairs.
 */
using Artech.Common.Collections;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
    internal class VariableMatchEvaluator
    {
        readonly BaseCollection<FormVariable> _sameVariables;
        internal VariableMatchEvaluator(BaseCollection<FormVariable> sameVariables)
        {
            _sameVariables = sameVariables;
        }

        internal string VariableEvaluator(Match match)
        {
            string matchValue = match.Groups[1].Value;
            foreach (var item in _sameVariables)
            {
                // The first item wins if its name differs from its replaced variable's name and
                // that replaced name equals the capture, ignoring case. For example, capture
                // "cust" in "&cust=1", with replaced name "Cust" and name "Customer", gives
                // "&Customer=1".
                if ((item.Variable.Name != item.ReplacedFormVariable.Variable.Name) && (item.ReplacedFormVariable.Variable.Name.ToLowerInvariant() == matchValue.ToLowerInvariant()))
                {
                    return Regex.Replace(match.ToString(), Regex.Escape(matchValue), item.Variable.Name, RegexOptions.IgnoreCase);
                }
            }
            return match.ToString();
        }
    }
}
