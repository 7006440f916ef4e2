/*
 * Lets the user pick one or more attributes in a multi-select dialog and adds a "filterAttribute"
 * child element to the edited pattern element for each one. Each child stores the attribute's name
 * and the attribute itself. It also gets allValue or a DateRange filter type depending on the
 * attribute's ControlType property and data type. If the dialog returns null, the command ends
 * without adding anything.
 */
using System;
using System.Collections.Generic;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddFilterVariable : PatternEditorCommand
	{
		public override string Text => Messages.CmdAddFilterVariable;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Exec(CommandData cmdData)
		{
			AttributeVariableDialogInfo avifo = new AttributeVariableDialogInfo();
			avifo.Filter = TypedObjectKind.Attribute;
			avifo.MultiSelection = true;

			IList<object> objects = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(avifo);
			if (objects == null)
				return;

			// The dialog is filtered to attributes, so each selected item is an Attribute.
			foreach (Attribute attribute in objects)
			{
				// Each new element is appended to BaseElement's children, so selecting three
				// attributes adds three sibling filter elements in selection order.
				PatternInstanceElement element = (PatternInstanceElement)BaseElement.Children.AddNewElement("filterAttribute");
				element.Attributes["name"] = attribute.Name;
				element.Attributes["basedOn"] = attribute;
				if (attribute.GetPropertyValue<int>("ControlType") == 0)
				{
					element.Attributes["allValue"] = true;
				}
				// Both DATE and DATETIME attributes become a date-range filter instead of a single
				// value.
				if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
				{
					// The ControlType check and the type check are independent, so a DATE
					// attribute whose ControlType is 0 gets both allValue and a DateRange filter
					// type.
					element.Attributes["filterType"] = "DateRange";
				}
			}
		}
	}
}
