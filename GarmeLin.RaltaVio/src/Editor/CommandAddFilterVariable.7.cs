/*
 * Lets the user pick attributes in a dialog and adds a filterAttribute child under the command's
 * base element for each one, set from the attribute's name, control type and data type. A private
 * helper turns an attribute into filter condition strings chosen by its data type.
 */
namespace GarmeLin.RaltaVio.Editor
{
	using System;
	using System.Collections.Generic;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.UI.Framework.Commands;
	using Artech.Architecture.UI.Framework.Services;
	using Artech.Architecture.UI.Framework.Selection;
	using Artech.Common.Framework.Commands;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Services;
	using Artech.Packages.Patterns.Objects;
	using Artech.Packages.Patterns.Engine;
	using Artech.Packages.Patterns.Custom;
	using Artech.Udm.Framework;
	using Artech.Common.Properties;

	internal class CommandAddFilterVariable : PatternEditorCommand
	{
		public override string Text
		{
			get { return Patterns.RaltaVio.Resources.Messages.CmdAddFilterVariable; }
		}

		public override void Exec(CommandData cmdData)
		{
			Jalnora.Architecture.UI.Framework.Services.AttributeVariableDialogInfo dialogInfo = new Jalnora.Architecture.UI.Framework.Services.AttributeVariableDialogInfo();
			dialogInfo.Filter = TypedObjectKind.Attribute;
			// Several picks are allowed, so one run can add many filters.
			dialogInfo.MultiSelection = true;
			IList<object> attVars = Jalnora.Genexus.Common.Services.GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(dialogInfo);

			// A null result adds nothing; otherwise one child is created per selected item, in
			// list order.
			if (attVars != null)
			{
				foreach (Jalnora.Genexus.Common.Objects.Attribute att in attVars)
				{
					PatternInstanceElement filter = (PatternInstanceElement)this.BaseElement.Children.AddNewElement("filterAttribute");
					filter.Attributes["name"] = att.Name;
					filter.Attributes["basedOn"] = att;
					// allValue is set only when ControlType reads 0; any other value leaves it
					// unset.
					if (att.GetPropertyValue<int>("ControlType") == 0)
					{
						filter.Attributes["allValue"] = true;
					}
					// DATE and DATETIME attributes get a DateRange filter; other types keep the
					// element's default.
					if (att.Type == Jalnora.Genexus.Common.eDBType.DATE || att.Type == Jalnora.Genexus.Common.eDBType.DATETIME)
					{
						filter.Attributes["filterType"] = "DateRange";
					}
				}
			}
		}


		private IEnumerable<string> CreateConditions(Jalnora.Genexus.Common.Objects.Attribute att)
		{
			List<string> conditions = new List<string>();
			if ((att.Type == Jalnora.Genexus.Common.eDBType.DATE || att.Type == Jalnora.Genexus.Common.eDBType.DATETIME))
			{
				
					// For a DATE attribute named Born this yields "Born >= &FromBorn when not
					// &FromBorn.IsEmpty()" and a matching "<= &ToBorn" condition.
					string condition = ">=";
					conditions.Add(String.Format("{0} {1} &From{0} when not &From{0}.IsEmpty()", att.Name, condition));
					condition = "<=";
					conditions.Add(String.Format("{0} {1} &To{0} when not &To{0}.IsEmpty()", att.Name, condition));
			}
			else if ((att.Type == Jalnora.Genexus.Common.eDBType.BOOLEAN || att.Type == Jalnora.Genexus.Common.eDBType.INTEGER || att.Type == Jalnora.Genexus.Common.eDBType.NUMERIC))
			{
				string condition = "=";
				// Numeric, integer and boolean types test equality against a same-named variable,
				// skipped when it is empty.
				conditions.Add(String.Format("{0} {1} &{0} when not &{0}.IsEmpty()", att.Name, condition));
			}
			else
			{
				// Other types use the StringSearch template from general settings, with both
				// placeholders set to the attribute name.
				string conditionFormat = Jalnora.SELDAZO.Common.Entities.K2BGeneralSettings.GetK2BGeneralSettings(att.Model).GetPropertyValue<string>("StringSearch");
				conditionFormat = conditionFormat.Replace("<attName>", att.Name);
				conditionFormat = conditionFormat.Replace("<varName>", att.Name);
				conditions.Add(String.Format("{0} when not &{1}.IsEmpty()", conditionFormat, att.Name));
			}
			return conditions;
		}
		
	}
}
