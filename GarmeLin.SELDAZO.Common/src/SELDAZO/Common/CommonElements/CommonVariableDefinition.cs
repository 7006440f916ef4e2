/*
 * Declares a pattern variable that emits assignment code into generated procedures. Subclasses
 * supply the variable's name, the object it is based on and the start, load and refresh values.
 * ItemStartCode, ItemLoadCode and ItemRefreshCode each append a single assignment line for their
 * value, or nothing if that value is null or empty. LoadPropertiesFromElement sets only the
 * collection flag from the instance element's attributes.
 */
using System;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.PropertyDefinitions;
using GarmeLin.SELDAZO.Common.Helpers.Attribute_Variable;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
	public abstract class CommonVariableDefinition : BaseVariableElement
	{
		#region Abstract Methods

		public abstract string GetName();

		public abstract KBObject GetBasedOn();

		public abstract string GetBasedOnName();

		#endregion Abstract Methods

		#region Methods inherited from BaseVariableElement

		/// <summary>
		/// Returns null for every definition unless a subclass overrides it again.
		/// </summary>
		public override CommonControlInfo GetControlInfo()
		{
			return null;
		}

		public override string K2BItemName
		{
			get
			{
				return GetName();
			}
		}

		public override KBObject K2BBasedOn
		{
			get
			{
				return GetBasedOn();
			}
		}

		#endregion Methods inherited from BaseVariableElement

		#region HTML generation methods


		/// <summary>
		/// Called at we start a procedure
		/// </summary>
		public void ItemStartCode(StringBuilder sb)
		{
			string result = GetOnStartValue();

			if (!String.IsNullOrEmpty(result))
			{
				// Example: if VariableName is X and the start value is "0", this appends the line
				// "X = 0"; the load and refresh methods below follow the same pattern.
				sb.AppendLine(string.Format("{0} = {1}", VariableName, result));
			}
		}

		/// <summary>
		/// CALLED BEFORE HTML file is opened to be loaded
		/// </summary>
		public void ItemLoadCode(StringBuilder sb)
		{
			string result = GetOnLoadValue();

			if (!String.IsNullOrEmpty(result))
			{
				sb.AppendLine(string.Format("{0} = {1}", VariableName, result));
			}
		}

		/// <summary>
		/// CALLED BEFORE HTML file is refreshed before being sent to user
		/// </summary>
		public void ItemRefreshCode(StringBuilder sb)
		{
			string result = GetOnRefreshValue();

			if (!String.IsNullOrEmpty(result))
			{
				sb.AppendLine(string.Format("{0} = {1}", VariableName, result));
			}
		}

		#endregion HTML generation methods

		#region IItem Members

		public abstract string GetOnStartValue();

		public abstract string GetOnRefreshValue();

		public abstract string GetOnLoadValue();

		#endregion IItem Members

		public void LoadPropertiesFromElement(PatternInstanceElement element)
		{
			// Only IsCollection is read from the element; the start, load and refresh values come
			// from the abstract getters instead.
			IsCollection = VariableIsCollectionProperty.Instance.GetValue(element.Attributes);
		}
	}
}
