/*
 * Editor command that lets the user choose several attributes and adds one filterAttribute child
 * to the current element for each. It also has a helper that builds filter condition text
 * according to the attribute's type.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Objects;
using System.Collections.Generic;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Genexus.Common;
using GarmeLin.RaltaVio.Resources;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandAddFilterVariable : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Messages.CmdAddFilterVariable;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			AttributeVariableDialogInfo info = new AttributeVariableDialogInfo();
			info.Filter = TypedObjectKind.Attribute;
			info.MultiSelection = true;
			// The dialog is limited to attributes and allows multiple selection; a null result
			// adds no elements.
			var selected = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(info);
			if (selected != null)
			{
				foreach (Attribute att in selected)
				{
					PatternInstanceElement filterReference = (PatternInstanceElement)BaseElement.Children.AddNewElement("filterAttribute");
					filterReference.Attributes["name"] = att.Name;
					filterReference.Attributes["basedOn"] = att;
					if (att.GetPropertyValue<int>("ControlType") == 0)
					{
						filterReference.Attributes["allValue"] = true;
					}

					// Date and datetime attributes become range filters, while other types keep
					// the default filter type.
					if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
					{
						filterReference.Attributes["filterType"] = "DateRange";
					}
				}
			}
		}

		/// <summary>
		/// Yields conditions by type: for a date attribute OrderDate, "OrderDate &gt;=
		/// &amp;FromOrderDate when not &amp;FromOrderDate.IsEmpty()" and the matching &lt;= test
		/// against &amp;ToOrderDate. Numeric and boolean attributes get one equality test against a
		/// variable of the same name.
		/// </summary>
		private IEnumerable<string> CreateConditions(Attribute att)
		{
			if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
			{
				string @operator = ">=";
				yield return string.Format("{0} {1} &From{0} when not &From{0}.IsEmpty()", (object)att.Name, (object)@operator);
				@operator = "<=";
				yield return string.Format("{0} {1} &To{0} when not &To{0}.IsEmpty()", (object)att.Name, (object)@operator);
				yield break;
			}

			if (att.Type == eDBType.NUMERIC || att.Type == eDBType.BOOLEAN)
			{
				string @operator = "=";
				yield return string.Format("{0} {1} &{0} when not &{0}.IsEmpty()", (object)att.Name, (object)@operator);
				yield break;
			}

			// Other types use the StringSearch template from the model's general settings, with
			// <attName> and <varName> both replaced by the attribute name and guarded by an
			// emptiness check on that variable.
			string stringSearch = (Jalnora.SELDAZO.Common.Entities.K2BGeneralSettings.GetK2BGeneralSettings(att.Model)).GetPropertyValue<string>("StringSearch");
			stringSearch = stringSearch.Replace("<attName>", att.Name);
			stringSearch = stringSearch.Replace("<varName>", att.Name);
			yield return string.Format("{0} when not &{1}.IsEmpty()", (object)stringSearch, (object)att.Name);
			yield break;
		}
	}
}
