/*
 * Lets the user pick attributes in a selection dialog and appends one filterAttribute child to
 * BaseElement for each, recording its name and the attribute itself as basedOn. Attributes with a
 * ControlType of 0 also get allValue set, and date or datetime attributes get a DateRange filter
 * type.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.UserControls;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Base;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.WR;
using Artech.Packages.Patterns.WR.Actions;
using GarmeLin.GarroTix.Helpers;
using GarmeLin.GarroTix.Resources;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Features;
using Artech.Udm.Framework.Transactions;
using SELDAZO.Packages.Editors;
using LanviRa.Utils.UI.Editor.PatternsControls;
using LanviRa.Resources;
using LanviRa.Utils.Commands;
using LanviRa.Utils.Resources;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddFilterVariable : PatternEditorCommand
	{
		public override string Text => Resources.Messages.CmdAddFilterVariable;

		public override void Exec(CommandData cmdData)
		{
			AttributeVariableDialogInfo attVarDialogInfo=new AttributeVariableDialogInfo();
			attVarDialogInfo.Filter = TypedObjectKind.Attribute;
			// Multi-selection lets one run add several filters, one element per selected
			// attribute.
			attVarDialogInfo.MultiSelection = true;

			var attributes = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(attVarDialogInfo);

			// A null result adds nothing.
			if (attributes!=null)
			{
                // The loop casts each selected item to Attribute, so a selected item of another
                // type would throw InvalidCastException.
                foreach (Jalnora.Genexus.Common.Objects.Attribute attribute in attributes)
                {
                    PatternInstanceElement myPie = BaseElement.Children.AddNewElement("filterAttribute");
                    myPie.Attributes["name"] = attribute.Name;
                    myPie.Attributes["basedOn"] = attribute;
                    // Only a ControlType of exactly 0 sets allValue; any other value leaves it
                    // unset here.
                    if (attribute.GetPropertyValue<int>("ControlType") == 0)
                    {
                        myPie.Attributes["allValue"] = true;
                    }
                    // Both DATE and DATETIME get DateRange; other types leave filterType unset
                    // here.
                    if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
                    {
                        myPie.Attributes["filterType"] = "DateRange";
                    }
                }
            }
		}

	}
}
