/*
 * Lets the user pick attributes and variables in a multi-select dialog, and turns each picked
 * attribute into a new filterAttribute child of the edited pattern element. Each new element is
 * named after its attribute and based on it. It gets allValue when the attribute's ControlType is
 * 0, and a DateRange filter type for date and datetime attributes.
 */
using Artech.Common.Framework.Commands;
using System;
using GarmeLin.WorkWithDevices.Sections;
using System.Linq;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	class CommandAddFilterVariable : PatternEditorCommand
	{
		public override string Text
		{ get { return Messages.CmdAddFilterVariable; } }

		public override void Exec(Common.Framework.Commands.CommandData cmdData)
		{
			AttributeVariableDialogInfo info = new AttributeVariableDialogInfo();
			info.Filter = Jalnora.Architecture.UI.Framework.Services.TypedObjectKind.Attributes | Jalnora.Architecture.UI.Framework.Services.TypedObjectKind.Variables;
			info.MultiSelection = true;
			var result = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(info);
			// A null result means the dialog gave nothing back, so no elements are added.
			if (result != null)
			{
				// Only Attribute objects pass OfType, so picked variables add nothing; picking two
				// attributes and one variable adds two children.
				foreach (Jalnora.Genexus.Common.Objects.Attribute selection in result.OfType<Jalnora.Genexus.Common.Objects.Attribute>())
				{
					var filterattr = ((PatternInstanceElement)BaseElement.Children.AddNewElement("filterAttribute"));
					filterattr.Attributes["name"] = selection.Name;
					filterattr.Attributes["basedOn"] = selection;
					if (selection.GetPropertyValue<int>("ControlType") == 0) //We should has been able to query this from Explorer using a filter in info, but that filter doesn't work :(
					{
						filterattr.Attributes["allValue"] = true;
					}
					// This check is separate from the ControlType one, so a date attribute with
					// ControlType 0 gets both allValue and DateRange.
					if (selection.Type == eDBType.DATE || selection.Type == eDBType.DATE_TIME)
					{
						filterattr.Attributes["filterType"] = "DateRange";
					}
				}
			}
		}
	}
}
