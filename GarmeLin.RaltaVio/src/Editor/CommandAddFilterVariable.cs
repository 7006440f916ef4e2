/*
 * Lets the user pick attributes in a multi-select dialog and adds one filterAttribute child to the
 * current element for each chosen attribute. Each child gets the attribute's name and the
 * attribute itself as basedOn, plus an all-values flag or a date-range filter type depending on
 * control type and data type. A private helper builds condition strings for an attribute from its
 * type. For types other than date, datetime, character and numeric, it uses the StringSearch
 * setting of the attribute's model.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Framework.MenuItems;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Services;
using LanviRa.Resources;
using Artech.Architecture.UI.Framework.Selection;
using GarmeLin.K2B.Common;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Services;
using Artech.Architecture.UI.Framework;
using Artech.Common.Framework;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.WorkWithDevices.Palette;
using Artech.Genexus.Common.Types;
using Artech.Packages.Patterns.Objects;



namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandAddFilterVariable : PatternEditorCommand
	{
		public override string Text
		{
			get { return GarmeLin.RaltaVio.Resources.Messages.CmdAddFilterVariable; }
		}

		public override void Exec(CommandData cmdData)
		{
			AttributeVariableDialogInfo dialogInfo = new AttributeVariableDialogInfo();
			dialogInfo.Filter = TypedObjectKind.Attribute;
			dialogInfo.MultiSelection = true;

			// A null result ends the command without changes; the dialog is limited to attributes,
			// so each returned item is cast to Attribute in the loop.
			IList<object> selectable = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(dialogInfo);
			
			if (selectable == null)
				return;

			foreach (Jalnora.Genexus.Common.Objects.Attribute att in selectable)
			{
				PatternInstanceElement filterAtt = (PatternInstanceElement)this.BaseElement.Children.AddNewElement("filterAttribute");
				filterAtt.Attributes["name"] = att.Name;
				filterAtt.Attributes["basedOn"] = att;

				// A ControlType of 0 sets allValue to true; date and datetime attributes get the
				// DateRange filter type, while other types keep whatever default the element has.
				if (att.GetPropertyValue<int>("ControlType") == 0)
					filterAtt.Attributes["allValue"] = true;

				if ((att.Type == eDBType.DATE) || (att.Type == eDBType.DATETIME))
					filterAtt.Attributes["filterType"] = "DateRange";
			}
		}

		

		private IEnumerable<string> CreateConditions(Jalnora.Genexus.Common.Objects.Attribute att)
		{
			List<string> conditions = new List<string>();

			if ((att.Type == eDBType.DATE) || (att.Type == eDBType.DATETIME))
			{
				string oper = ">=";
				// For an attribute OrderDate this yields OrderDate >= &FromOrderDate when not
				// &FromOrderDate.IsEmpty(), and the next condition uses <= with &ToOrderDate the
				// same way.
				conditions.Add(string.Format("{0} {1} &From{0} when not &From{0}.IsEmpty()", att.Name, oper));
				oper = "<=";
				conditions.Add(string.Format("{0} {1} &To{0} when not &To{0}.IsEmpty()", att.Name, oper));
			}
			else
			{
				if ((att.Type == eDBType.CHARACTER) || (att.Type == eDBType.NUMERIC))
				{
					string oper = "=";
					// For a character or numeric attribute CustomerId this yields CustomerId =
					// &CustomerId when not &CustomerId.IsEmpty().
					conditions.Add(string.Format("{0} {1} &{0} when not &{0}.IsEmpty()", att.Name, oper));
				}
				else
				{
					string stringTemplate = K2BGeneralSettings.GetK2BGeneralSettings(att.Model).GetPropertyValue<string>("StringSearch");
					// Both placeholders are replaced by the attribute name, so the variable in the
					// condition carries the attribute's name, and the when clause drops the
					// condition while that variable is empty.
					stringTemplate = stringTemplate.Replace("<attName>", att.Name);
					stringTemplate = stringTemplate.Replace("<varName>", att.Name);
					conditions.Add(string.Format("{0} when not &{1}.IsEmpty()", stringTemplate, att.Name));
				}
			}
			
			return conditions;
		}
	}
  
}
