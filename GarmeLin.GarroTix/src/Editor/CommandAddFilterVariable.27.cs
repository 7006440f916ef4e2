/*
 * Lets the user pick several attributes and adds one "filterAttribute" child under the edited
 * element for each one chosen, with its name and basedOn set from that attribute. Attributes whose
 * ControlType is 0 also get allValue set to true. Date and datetime attributes get a DateRange
 * filter type. A null result from the picker adds nothing.
 */
using System.Collections.Generic;
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;

namespace GarmeLin.GarroTix.Editor
{
	class CommandAddFilterVariable : PatternEditorCommand
	{
		public override string Text { get { return Patterns.GarroTix.Resources.Messages.CmdAddFilterVariable; } }


		public override void Exec(CommandData cmdData)
		{
			AttributeVariableDialogInfo info = new AttributeVariableDialogInfo();
			info.Filter = TypedObjectKind.Attribute;
			info.MultiSelection = true;

			IList<object> result = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(info);

			if (result != null)
			{
				// The foreach casts each returned object to Attribute.
				foreach (Attribute attr in result)
				{
					Jalnora.Packages.Patterns.Objects.PatternInstanceElement newFilter = null;
					
					newFilter = (Jalnora.Packages.Patterns.Objects.PatternInstanceElement) this.BaseElement.Children.AddNewElement("filterAttribute");
					newFilter.Attributes["name"] = attr.Name;
					newFilter.Attributes["basedOn"] = attr;

					if (attr.GetPropertyValue<int>("ControlType") == 0)
					{
						newFilter.Attributes["allValue"] = true;
					}
					// This check is separate from the ControlType check, so a date attribute can
					// get both allValue and DateRange.
					if (attr.Type == Jalnora.Genexus.Common.eDBType.DATE || attr.Type == Jalnora.Genexus.Common.eDBType.DATETIME)
					{
						newFilter.Attributes["filterType"] = "DateRange";
					}
				}
			}

		}
	}
}
