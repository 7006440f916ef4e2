/*
 * Writes the code of every rule from GetRules into a builder, one rule per line, in collection
 * order.
 */
using System.Text;
using Artech.Common.Collections;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
	public abstract class CommonRules
	{
		public abstract IBaseCollection<CommonRule> GetRules ();

		public void RulesCode(StringBuilder sb)
		{
			foreach (CommonRule rule in GetRules())
			{
				sb.AppendLine(rule.GetCode());
			}
		}
	}
}
