/*
 * Adds filter elements under the current element, one per attribute the user picks in a
 * multi-select attribute dialog. Each filter takes its name from the attribute and is based on it.
 * Attributes whose ControlType is 0 also get allValue set to true, and date or datetime attributes
 * get the DateRange filter type.
 */
using System;

using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Services;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
   	internal class CommandAddFilterVariable : PatternEditorCommand
   	{
		public override string Text
   		{
   			get { return Messages.CmdAddFilterVariable; }
   		}

   		public override void Exec(Common.Framework.Commands.CommandData cmdData)
   		{
			AttributeVariableDialogInfo info = new AttributeVariableDialogInfo();
   			info.Filter = TypedObjectKind.Attribute;
   			info.MultiSelection = true;
   			var attributes = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(info);
   			// A null result from the dialog adds nothing.
   			if (attributes != null)
   			{
   				foreach (Jalnora.Genexus.Common.Objects.Attribute attribute in attributes)
   				{
		   			PatternInstanceElement filter = (PatternInstanceElement)((PatternInstanceElement)BaseElement).Children.AddNewElement("filterAttribute");
		   			filter.Attributes["name"] = attribute.Name;
		   			filter.Attributes["basedOn"] = attribute;

		   			// The ControlType and type checks are independent, so a date attribute with
		   			// ControlType 0 gets both allValue and DateRange.
		   			if (attribute.GetPropertyValue<int>("ControlType") == 0)
		   				filter.Attributes["allValue"] = true;

		   			if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
		   				filter.Attributes["filterType"] = "DateRange";
   				}
   			}
   		}

   	}
}
