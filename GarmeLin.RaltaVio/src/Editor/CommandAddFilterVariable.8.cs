/*
 * Adds filter elements to a pattern instance from attributes the user picks in a dialog, creating
 * one child element per chosen attribute with defaults taken from its control type and data type.
 * A helper builds filter condition text for an attribute, choosing a date range, an equality test
 * or a configured string search by data type.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System.Collections.Generic;

namespace GarmeLin.RaltaVio.Editor
{
	class CommandAddFilterVariable : PatternEditorCommand
	{
		#region Properties

		public override string Text
		{
			get { return Resources.Messages.CmdAddFilterVariable; }
		}
		#endregion
		#region Methods

		public override void Exec(CommandData cmdData)
		{
			AttributeVariableDialogInfo attDlgInfo = new AttributeVariableDialogInfo();
			attDlgInfo.Filter = TypedObjectKind.Attribute;
			attDlgInfo.MultiSelection = true;
			// The dialog is limited to attributes and allows several choices; a null result adds
			// nothing.
			var res = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(attDlgInfo);

			if (res != null)
			{
				foreach (Attribute att in res)
				{
					// No duplicate check is made, so choosing an attribute that is already a
					// filter adds a second element.
					PatternInstanceElement element = (PatternInstanceElement)BaseElement.Children.AddNewElement("filterAttribute");
					element.Attributes["name"] = att.Name;
					element.Attributes["basedOn"] = att;
					// Attributes whose ControlType property is 0 get allValue set to true.
					if (att.GetPropertyValue<int>("ControlType") == 0)
					{
						element.Attributes["allValue"] = true;
					}
					// Date and datetime attributes become range filters, matching the From/To
					// variable pair that CreateConditions emits for them.
					if ((att.Type == Jalnora.Genexus.Common.eDBType.DATE) || (att.Type == Jalnora.Genexus.Common.eDBType.DATETIME))
					{
						element.Attributes["filterType"] = "DateRange";
					}
				}
			}
		}
		IEnumerable<string> CreateConditions(Attribute att)
		{
			string conditionType;
			List<string> conditions = new List<string>();
			// For an attribute OrderDate this yields "OrderDate >= &FromOrderDate when not
			// &FromOrderDate.IsEmpty()" and the matching "<=" condition on &ToOrderDate.
			if ((att.Type == Jalnora.Genexus.Common.eDBType.DATE) || (att.Type == Jalnora.Genexus.Common.eDBType.DATETIME))
			{
				conditionType = ">=";
				conditions.Add(string.Format("{0} {1} &From{0} when not &From{0}.IsEmpty()", att.Name, conditionType));

				conditionType = "<=";
				conditions.Add(string.Format("{0} {1} &To{0} when not &To{0}.IsEmpty()", att.Name, conditionType));
			}
			else if ((att.Type == Jalnora.Genexus.Common.eDBType.NUMERIC) || (att.Type == Jalnora.Genexus.Common.eDBType.BOOLEAN))
			{
				conditionType = "=";
				conditions.Add(string.Format("{0} {1} &{0} when not &{0}.IsEmpty()", att.Name, conditionType));
			}
			else
			{
				// Other types use the model's StringSearch template, with both placeholders
				// replaced by the attribute name and a guard on the same-named variable.
				string stringSearch = K2BGeneralSettings.GetK2BGeneralSettings(att.Model).GetPropertyValue<string>("StringSearch");
				stringSearch = stringSearch.Replace("<attName>",att.Name);
				stringSearch = stringSearch.Replace("<varName>", att.Name);
				conditions.Add(string.Format("{0} when not &{1}.IsEmpty()", stringSearch, att.Name));
			}			
			return conditions;
		}
		#endregion
	}
}
