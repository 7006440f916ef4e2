/*
 * Rewrites each regex match by swapping its first capture group for the name that group maps to in
 * the control dictionary.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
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
			string group = match.Groups[1].Value;

			foreach (KeyValuePair<string, string> pair in _sameControls)
			{
				if (pair.Key == pair.Value)
				{
					continue;
				}
				if (pair.Key != group)
				{
					continue;
				}
				// Replace swaps every occurrence of the group text within the match, not just the
				// captured span.
				return match.ToString().Replace(group, pair.Value);
			}
			return match.ToString();
		}
	}
}
