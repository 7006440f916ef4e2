/*
 * Lets the user pick attributes in a multi-select dialog and turns each picked attribute into a
 * "filterAttribute" child of the pattern element being edited. Exec runs the dialog, then fills
 * each new child's basedOn, name, and sometimes filterType and allValue from that attribute.
 */
using System.Collections.Generic;
using Artech.Architecture.UI.Framework.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddFilterVariable : PatternEditorCommand
	{
		public override string Text
		{ 
			get { return GarmeLin.GarroTix.Resources.Messages.CmdAddFilterVariable; }
		}

		public override void Exec(CommandData cmdData)
		{
            AttributeVariableDialogInfo searchInfo = new AttributeVariableDialogInfo();
			
			searchInfo.MultiSelection = true;
			searchInfo.Filter = TypedObjectKind.Any;
			
			IList<object> list = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(searchInfo);
			
			// Nothing is added when the dialog returns null.
			if (list != null)
			{
				// The selection may hold variables as well as attributes, since the filter is Any;
				// only the attributes are added as filters.
				foreach (object item in list)
				{
					Attribute attribute = item as Attribute;
					if (attribute == null)
						continue;
                    Jalnora.Packages.Patterns.Objects.PatternInstanceElement element = (Jalnora.Packages.Patterns.Objects.PatternInstanceElement)base.BaseElement.Children.AddNewElement("filterAttribute");
					element.Attributes["basedOn"] = attribute;
					element.Attributes["name"] = attribute.Name;
					// DATE and DATETIME attributes get the "DateRange" filter type; other types
					// leave filterType unset.
					if (attribute.Type == Jalnora.Genexus.Common.eDBType.DATE || attribute.Type == Jalnora.Genexus.Common.eDBType.DATETIME)
					{
						element.Attributes["filterType"] = "DateRange";
					}
					
					// Only a ControlType of 0 sets allValue to true; any other value leaves it
					// unset.
					if(attribute.GetPropertyValue<int>("ControlType") == 0)
					{
						element.Attributes["allValue"] = true;
					}
				}
			}
		}
	}
}
