/*
 * Turns attributes picked in a multi-select dialog into filter elements under the pattern element
 * this command belongs to. Exec opens the attribute selector, then adds one "filterAttribute"
 * child per chosen attribute, naming it after the attribute and basing it on it. Some filter
 * defaults are set from the attribute's control type and data type.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using Artech.Udm.Framework;
using Artech.Common.Helpers.Types;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using System.Collections.Generic;
using Artech.Architecture.Common.Diagram;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;


namespace GarmeLin.GarroTix.Editor
{
	class CommandAddFilterVariable : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Messages.CmdAddFilterVariable;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			AttributeVariableDialogInfo svd = new AttributeVariableDialogInfo();
			svd.Filter = TypedObjectKind.Each;
			svd.MultiSelection = true;
			IList<object> objects = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(svd);
			// A null result adds nothing.
			if (objects != null)
			{		
				foreach (Attribute att in objects)
				{
					PatternInstanceElement filterElement = (PatternInstanceElement)BaseElement.Children.AddNewElement("filterAttribute");
					filterElement.Attributes["name"] = att.Name;
					filterElement.Attributes["basedOn"] = att;
					// Only a ControlType of 0 sets allValue; other values leave the attribute
					// unset.
					if (att.GetPropertyValue<int>("ControlType") == 0)
					{
						filterElement.Attributes["allValue"] = true;
					}
					// Both DATE and DATETIME attributes get a DateRange filter, so selecting two
					// date attributes yields two range filters.
					if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
					{
						filterElement.Attributes["filterType"] = "DateRange";
					}		
				}
			}
		}
	}
}
