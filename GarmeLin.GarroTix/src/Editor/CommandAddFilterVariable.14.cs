/*
 * For each attribute the user picks in a multi-select attribute dialog, adds a "filterAttribute"
 * child under the editor's base element. It fills each child with the attribute's name and
 * reference, then sets extra defaults from the attribute's control type and data type.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using System.Collections.Generic;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Entities;
using Artech.Common.Properties;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddFilterVariable : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Resources.Messages.CmdAddFilterVariable;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			AttributeVariableDialogInfo info = new AttributeVariableDialogInfo();
			// Restricting the dialog to attributes is what makes the Attribute cast below hold for
			// every returned item.
			info.Filter = TypedObjectKind.Attribute;
			info.MultiSelection = true;
			IList<object> list = ((ISelectAttributeVariableService)Jalnora.Genexus.Common.Services.GenexusUIServices.SelectAttributeVariable).SelectAttributeVariable(info);
			// A null result from the dialog service leaves the element unchanged.
			if (list != null)
			{
				using (IEnumerator<object> enumerator = list.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Attribute attribute = (Attribute)enumerator.Current;
						PatternInstanceElement element = (PatternInstanceElement)base.BaseElement.Children.AddNewElement("filterAttribute");
						element.Attributes["name"] = (attribute.Name);
						element.Attributes["basedOn"] = (attribute);
						// Only a ControlType value of 0 sets allValue; for any other value it
						// stays unset.
						if (attribute.GetPropertyValue<int>("ControlType") == 0)
						{
							element.Attributes["allValue"] = true;
						}
						// Date and datetime attributes get a DateRange filter; other types keep
						// the default filter type.
						if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
						{
							element.Attributes["filterType"] = ("DateRange");
						}
					}
				}
			}
		}
	}
}
