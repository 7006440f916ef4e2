/*
 * Lets the user pick several attributes in the attribute selection dialog. It adds one
 * filterAttribute per pick under the element the command runs on, and a null selection adds
 * nothing.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddFilterVariable : PatternEditorCommand
	{
		public CommandAddFilterVariable(PatternInstanceElement onElement)
			: base(onElement)
		{
		}

		public override string Text
		{
			get
			{
				return GarmeLin.GarroTix.Resources.Messages.CmdAddFilterVariable;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			AttributeVariableDialogInfo info = new AttributeVariableDialogInfo();
			info.Filter = TypedObjectKind.Attribute;
			info.MultiSelection = true;
			IList<object> attVarCollection = Artech.Genexus.Common.Services.GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(info);
			if (attVarCollection != null)
			{

				foreach (object obj in attVarCollection)
				{
					Artech.Genexus.Common.Objects.Attribute att = obj as Artech.Genexus.Common.Objects.Attribute;
					PatternInstanceElement newFltAttElem = base.BaseElement.Children.AddNewElement("filterAttribute");
					// The filter is named exactly after the attribute, with no _Filter suffix, and
					// no ConfigureFilter hook runs.
					newFltAttElem.Attributes["name"] = att.Name;
					newFltAttElem.Attributes["basedOn"] = att;

					// Uses the same defaults as the add-filter-for-attribute command: ControlType
					// 0 sets allValue, and date or datetime attributes get a DateRange filter.
					if (att.GetPropertyValue<int>("ControlType") == 0)
					{
						newFltAttElem.Attributes["allValue"] = true;
					}

					if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
					{
						newFltAttElem.Attributes["filterType"] = "DateRange";
					}
				}

			}
		}
	}
}
