/*
 * Lets the user pick one or more attributes in a dialog, then appends a simpleOrder child to the
 * current element for each pick and stores the chosen attribute in that child's attribute
 * property.
 */
using System;
using System.Collections.Generic;

using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;

using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix.Editor
{
	class CommandAddOrder : PatternEditorCommand
	{
		public override string Text =>
			GarmeLin.GarroTix.Resources.Messages.CmdAddOrder;

		public override void Exec(CommandData cmdData)
		{
			AttributeVariableDialogInfo info = new AttributeVariableDialogInfo();
			info.Filter = TypedObjectKind.Attribute;
			info.MultiSelection = true;
			IList<object> selection = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(info);
			// A null result adds nothing, and an empty list runs the loop zero times.
			if (selection == null) return;

			// The foreach cast throws if an item is not this attribute type, which is why the
			// filter above limits the dialog to attributes.
			foreach (Jalnora.Genexus.Common.Objects.Attribute a in selection)
			{
				PatternInstanceElement simpleOrder = BaseElement.Children.AddNewElement("simpleOrder");
				simpleOrder.Attributes["attribute"] = a;
			}
		}

	}
}
