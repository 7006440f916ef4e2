/*
 * Lets the user pick one or more attributes in the attribute/variable dialog, then appends one
 * simpleOrder child to the command's BaseElement for each pick, storing the attribute under its
 * "attribute" key.
 */
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Studio;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Menus;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WinForm;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandAddOrder : PatternEditorCommand
	{
		public override string Text { get { return GarmeLin.RaltaVio.Resources.Messages.CmdAddOrder; } }

		public override void Exec(CommandData cmdData)
		{
			AttributeVariableDialogInfo info = new AttributeVariableDialogInfo();
			info.Filter = TypedObjectKind.Attribute;
			// Only attributes are offered, and several can be picked at once, so one run can add
			// many orders.
			info.MultiSelection = true;

			IList<object> selOrders = Jalnora.Genexus.Common.Services.GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(info);
			// A null result ends the command with no elements added.
			if (selOrders == null)
				return;

			foreach (Jalnora.Genexus.Common.Objects.Attribute selOrder in selOrders)
			{
				// Each pick becomes its own new simpleOrder, so picking three attributes adds
				// three children in list order.
				PatternInstanceElement instanceElement = (PatternInstanceElement)BaseElement.Children.AddNewElement("simpleOrder");
				instanceElement.Attributes["attribute"] = selOrder;
			}
		}
	}
}
