/*
 * Lets the user pick one or more attributes and adds a "filterAttribute" child to the edited
 * element for each one. Each child is named after its attribute and based on it. Some children
 * also get preset options from the attribute's ControlType property and data type.
 */
using System.Collections.Generic;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using Artech.Udm.Framework;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix.Editor
{
	class CommandAddFilterVariable : PatternEditorCommand
	{
		#region Properties

		public override string Text
		{
			get
			{
				return Messages.CmdAddFilterVariable;
			}
		}

		#endregion

		#region Methods

		public override void Exec(CommandData cmdData)
		{
			AttributeVariableDialogInfo attVarDlgInfo = new AttributeVariableDialogInfo();
			attVarDlgInfo.Filter = TypedObjectKind.Attribute;
			attVarDlgInfo.MultiSelection = true;

			// A null result skips the loop, so nothing is added. The loop casts each returned item
			// to Attribute, relying on the attribute-only filter set above.
			IList<object> attrList = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(attVarDlgInfo);
			if (attrList != null)
			{
				foreach (Attribute att in attrList)
				{
					// A new child is added for every selection, so picking the same attribute
					// twice gives two elements.
					PatternInstanceElement filterVariable = BaseElement.Children.AddNewElement("filterAttribute");
					filterVariable.Attributes["name"] = att.Name;
					filterVariable.Attributes["basedOn"] = att;
					if (att.GetPropertyValue<int>("ControlType") == 0)
					{
						filterVariable.Attributes["allValue"] = true;
					}
					// Only date and datetime attributes get a DateRange filter type; for other
					// types, filterType is left unset.
					if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
					{
						filterVariable.Attributes["filterType"] = "DateRange";
					}
				}
			}
		}

		#endregion
	}
}
