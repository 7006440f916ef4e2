/*
 * Lets the user pick one or more attributes in a selection dialog and adds a filterAttribute child
 * to the pattern instance element for each one. Each new child stores the attribute's name and a
 * reference to the attribute itself. Edit-control attributes also get allValue set, and date or
 * datetime attributes get a DateRange filter type.
 */
using System.Collections.Generic;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddFilterVariable: PatternEditorCommand
	{
		public override string Text =>Resources.Messages.CmdAddFilterVariable;
		public override void Exec(CommandData cmdData)
		{
			AttributeVariableDialogInfo attDlgInfo = new AttributeVariableDialogInfo();
			attDlgInfo.Filter = TypedObjectKind.Attribute;
			attDlgInfo.MultiSelection = true;

			IList<object> result = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(attDlgInfo);

			// A null result adds no elements.
			if (result != null)
			{
				foreach (var att in result)
				{
					Jalnora.Genexus.Common.Objects.Attribute selected = (Jalnora.Genexus.Common.Objects.Attribute)att;

					PatternInstanceElement filterAtt = BaseElement.Children.AddNewElement("filterAttribute");

					filterAtt.Attributes["name"] = selected.Name;

					filterAtt.Attributes["basedOn"] = selected;

					if (selected.GetPropertyValue<int>("ControlType") == (int)eControlType.Edit)
					{
						filterAtt.Attributes["allValue"] = true;
					}

					// This check is independent of the allValue one, so a date attribute with an
					// Edit control gets both allValue and DateRange.
					if (selected.Type == eDBType.DATE || selected.Type == eDBType.DATETIME)
					{
						filterAtt.Attributes["filterType"] = "DateRange";
					}
				}
			}
		}
	}
}
