/*
 * Lets the user pick attributes and variables in a multi-select dialog and adds a filterAttribute
 * child to the pattern element for each picked attribute. Each new filter gets the attribute's
 * name and a reference to the attribute. Text-controlled attributes also get an all-values option,
 * and date and datetime attributes get a date-range filter type. A private helper builds condition
 * strings for an attribute according to its data type.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.RaltaVio.Resources;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandAddFilterVariable : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdAddFilterVariable; }
		}

		public override void Exec(CommandData cmdData)
		{
			AttributeVariableDialogInfo info = new AttributeVariableDialogInfo();

			// An All filter with multi-selection lets the dialog return several items of any kind,
			// which is why the loop checks each item's type.
			info.Filter = TypedObjectKind.All;
			info.MultiSelection = true;
			IList<object> variables = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(info);
			if (variables != null)
			{
				// Only the attributes in the selection are added; other items are skipped. A
				// null result, as when the dialog is cancelled, adds nothing.
				foreach (object selected in variables)
				{
					Jalnora.Genexus.Common.Objects.Attribute att = selected as Jalnora.Genexus.Common.Objects.Attribute;
					if (att == null)
						continue;

					PatternInstanceElement element = this.BaseElement.Children.AddNewElement("filterAttribute");

					element.Attributes["name"] = att.Name;
					element.Attributes["basedOn"] = att;

					// The control type is read as an int and compared with the enum's numeric
					// value.
					if (att.GetPropertyValue<int>("ControlType") == (int)ControlType_Enum.Text)
					{
						element.Attributes["allValue"] = true;
					}

					// Both DATE and DATETIME attributes become range filters.
					if (att.Type == eDBType.DATETIME || att.Type == eDBType.DATE)
					{
						element.Attributes["filterType"] = "DateRange";
					}
				}
			}
		}

		/// <summary>
		/// For a date attribute Date, this yields "Date &gt;= &amp;FromDate when not
		/// &amp;FromDate.IsEmpty()" and the matching "&lt;= &amp;ToDate" condition. Numeric
		/// attributes get one equality against the variable of the same name.
		/// </summary>
		private IEnumerable<string> CreateConditions(Jalnora.Genexus.Common.Objects.Attribute att)
		{
			string op;
			List<string> conditions = new List<string>();
			if (att.Type == eDBType.DATETIME || att.Type == eDBType.DATE)
			{
				op = ">=";
				conditions.Add(String.Format("{0} {1} &From{0} when not &From{0}.IsEmpty()", att.Name, op));

				op = "<=";
				conditions.Add(String.Format("{0} {1} &To{0} when not &To{0}.IsEmpty()", att.Name, op));
			}
			else if (att.Type == eDBType.BITTINT || att.Type == eDBType.NUMERIC)
			{
				op = "=";
				conditions.Add(String.Format("{0} {1} &{0} when not &{0}.IsEmpty()", att.Name, op));
			}
			else
			{
                // Other types take the model's StringSearch setting as a template, with both
                // <attName> and <varName> replaced by the attribute name.
                string stringSearch = K2BGeneralSettings.GetK2BGeneralSettings(att.Model).GetPropertyValue<string>("StringSearch");
                stringSearch = stringSearch.Replace("<attName>", att.Name);
                stringSearch = stringSearch.Replace("<varName>", att.Name);

                conditions.Add(String.Format("{0} when not &{1}.IsEmpty()", stringSearch, att.Name));
			}
			return conditions;
		}
	}
}
