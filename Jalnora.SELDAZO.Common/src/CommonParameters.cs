using System.Collections.Generic;
using System.Text;
using Artech.Common.Collections;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.Common
{
	/// <summary>
	/// Abstract class that must be inherited by the packages that provides parameters to pattern
	/// </summary>
	public abstract class CommonParameters
	{
		/// <summary>
		/// Gets the collection of parameters.
		/// </summary>
		public abstract IBaseCollection<CommonParameter> GetParameters();

		/// <summary>
		/// Builds a parm rule containing all the parameters, in the same order than they are in the collection.
		/// </summary>
		public string Rule()
		{
			return Rule("parm", "in", false);
		}

		/// <summary>
		/// Builds a parm rule containing all the parameters, in the same order than they are in the collection. It uses the variable name
		/// </summary>
		public string RuleWithVariables()
		{
			return Rule("parm", "in", true);
		}

		/// <summary>
		/// Builds a parm rule containing all the parameters + TabCode condition, in the same order than they are in the collection.
		/// </summary>
		public string RuleForView()
		{
			// The parameter list is built from variable names, and &TabCode is always appended
			// last even when there are no parameters, giving parm(in:&TabCode);.
			string parameterText = Concatenate("in:", true);
			if (parameterText != string.Empty)
			{
				parameterText += ", ";
			}
			parameterText += "in:&TabCode";
			return string.Format("parm({0});", parameterText);
		}

		/// <summary>
		/// Builds a where condition with the attribute parameters
		/// </summary>
		public string WhereCondition()
		{
			List<string> parameterNames = new List<string>();
			foreach (CommonParameter commonParameter in GetParameters())
			{
				if (commonParameter.IsAttribute)
				{
					// Variable parameters are skipped; with no attribute parameters the result is
					// an empty string.
					parameterNames.Add(commonParameter.GetParameterCondition1());
				}
			}
			return string.Join(" and ", parameterNames.ToArray());
		}

		/// <summary>
		/// Builds a List using the parameteres. Doesn't use 'in:'.
		/// </summary>
		public string List()
		{
			return Concatenate(string.Empty, false);
		}

		/// <summary>
		/// Builds a List using the parameteres, using the variable name
		/// </summary>
		public string ListWithVariables()
		{
			return Concatenate(string.Empty, true);
		}

		/// <summary>
		/// Returns true if all Common Parameters are attributes, false otherwise
		/// </summary>
		internal bool IsOnlyAttributes
		{
			// An empty parameter collection counts as only attributes.
			get
			{
				foreach (CommonParameter commonParameter in GetParameters())
				{
					if (!commonParameter.IsAttribute)
					{
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Build a rule using the common parameters
		/// </summary>
		/// <param name="rule">Rule to use</param>
		/// <param name="mode">Parameter mode</param>
		/// <param name="useVariables">Decides if Common Parameters should be referenced using variables</param>		
		private string Rule(string rule, string mode, bool useVariables)
		{
			// An empty mode gives items with no prefix; otherwise "in" becomes "in:" before each
			// item.
			string parameterText = Concatenate(mode != string.Empty ? mode + ":" : string.Empty, useVariables);
			if (parameterText != string.Empty)
			{
				return string.Format("{0}({1});", rule, parameterText);
			}
			// No parm rule is produced when there are no parameters, unlike RuleForView.
			return string.Empty;
		}


		/// <summary>
		/// Build a list of parameters
		/// </summary>
		/// <param name="itemPrefix">Prefix for each item</param>
		/// <param name="useVariables">Decides if Common Parameters should be referenced using variables</param>
		public string Concatenate(string itemPrefix, bool useVariables)
		{
			StringBuilder sb = new StringBuilder();
			// For parameters A and &B with prefix "in:" and no variables, this yields "in:A,
			// in:&B"; separators go only between items.
			for (int i = 0; i < GetParameters().Count; ++i)
			{
				sb.Append(itemPrefix);
				// GetParameters is called again for each access, so it should return the same
				// collection each time.
				sb.Append(useVariables ? GetParameters()[i].GetName().VariableName() : GetParameters()[i].GetName());
				if (i < GetParameters().Count - 1)
				{
					sb.Append(", ");
				}
			}
			return sb.ToString();
		}
	}
}
