/*
 * Adds filter entries to the pattern element being edited, one per attribute picked in a
 * multi-select attribute dialog. Each pick becomes a new "filterAttribute" child that holds the
 * attribute's name and the attribute itself. It may also get defaults from the attribute's
 * ControlType property and its data type.
 */
using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;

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
			AttributeVariableDialogInfo attrsDlgInfo = new AttributeVariableDialogInfo();
			attrsDlgInfo.Filter = TypedObjectKind.Attributes;
			attrsDlgInfo.MultiSelection = true;
            
			System.Collections.Generic.IList<object> selectedAttributes =
            		((ISelectAttributeVariableService)Jalnora.Genexus.Common.Services.GenexusUIServices.SelectAttributeVariable).SelectAttributeVariable(attrsDlgInfo);

			// A null result from the dialog adds nothing.
			if (selectedAttributes != null)
			{
				// Each selected object is cast to Attribute, so an object of any other type throws
				// InvalidCastException. Any elements already added by then stay.
				foreach (Attribute attribute in selectedAttributes)
				{
					PatternInstanceElement filterAttribute = (PatternInstanceElement)this.BaseElement.Children.AddNewElement("filterAttribute");
                    filterAttribute.Attributes["name"] = attribute.Name;
					filterAttribute.Attributes["basedOn"] = attribute;

					// Only a ControlType value of exactly 0 sets allValue. Any other value leaves
					// it unset.
					if (attribute.GetPropertyValue<int>("ControlType") == 0)
					{
						filterAttribute.Attributes["allValue"] = true;
					}
					if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
					{
						// Dates and DateTimes must have the filterType property set to DateRange by default
						filterAttribute.Attributes["filterType"] = "DateRange";
					}
				}
			}
        }
	}
}
