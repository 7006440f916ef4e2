/*
 * Lets the user pick one or more attributes in a dialog and adds one "filterAttribute" child under
 * the current pattern element for each pick, named after the attribute and based on it, with extra
 * settings chosen from the attribute's control type and data type.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System.Collections.Generic;

namespace GarmeLin.GarroTix.Editor
{
	class CommandAddFilterVariable : PatternEditorCommand
	{
		public override string Text => Resources.Messages.CmdAddFilterVariable;

		public override void Exec(CommandData cmdData)
		{
			AttributeVariableDialogInfo info;

			info = new AttributeVariableDialogInfo();
			info.Filter = TypedObjectKind.Attribute;
			info.MultiSelection = true;
			IList<object> selection = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(info);
			// A null selection adds nothing.
			if (selection == null)
				return;

			foreach (Attribute attr in selection)
			{
				PatternInstanceElement filterAttribute = BaseElement.Children.AddNewElement("filterAttribute");
				filterAttribute.Attributes["name"] = attr.Name;
				filterAttribute.Attributes["basedOn"] = attr;
				// allValue is set only when ControlType reads 0; otherwise it stays unset.
				if (attr.GetPropertyValue<int>("ControlType") == 0)
					filterAttribute.Attributes["allValue"] = true;
				// Only DATE and DATETIME attributes get the "DateRange" filter type.
				if ((attr.Type == eDBType.DATE) || (attr.Type == eDBType.DATETIME))
					filterAttribute.Attributes["filterType"] = "DateRange";
			}
		}
	}
}
