/*
 * Adds one "filterAttribute" child to the pattern instance's base element for each attribute
 * chosen in a multi-select attribute dialog. Each new child stores the attribute's name under
 * "name" and the attribute itself under "basedOn". If the attribute's ControlType is 0, "allValue"
 * is also set. Date and datetime attributes also get the filter type "DateRange". A null selection
 * adds nothing.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddFilterVariable : PatternEditorCommand
	{
		public override string Text
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Patterns.GarroTix.Resources.Messages.CmdAddFilterVariable;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Exec(CommandData cmdData)
		{
			AttributeVariableDialogInfo attributeVariableDialogInfo = new AttributeVariableDialogInfo();
			attributeVariableDialogInfo.Filter = TypedObjectKind.Attribute;
			attributeVariableDialogInfo.MultiSelection = true;
			// Items are cast to Attribute in the loop, relying on the Attribute-only filter set
			// above.
			IList<object> list = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(attributeVariableDialogInfo);
			if (list == null)
			{
				return;
			}
			foreach (var item in list)
			{
				Jalnora.Genexus.Common.Objects.Attribute attribute = (Jalnora.Genexus.Common.Objects.Attribute)item;
				// The children are appended in the order the dialog returns them, so picking three
				// attributes yields three new elements.
				PatternInstanceElement patternInstanceElement = (PatternInstanceElement)BaseElement.Children.AddNewElement("filterAttribute");
				var attributes = patternInstanceElement.Attributes;
				string name = "name";
				object value = attribute.Name;
				attributes[name] = value;
				patternInstanceElement.Attributes["basedOn"] = attribute;
				if (attribute.GetPropertyValue<int>("ControlType") == 0)
				{
					patternInstanceElement.Attributes["allValue"] = true;
				}

				// Types other than DATE and DATETIME leave "filterType" unset on the element.
				switch (attribute.Type)
				{
					case eDBType.DATE:
					case eDBType.DATETIME:
						{
							patternInstanceElement.Attributes["filterType"] = "DateRange";
							break;
						}
				}
			}
		}
	}
}
