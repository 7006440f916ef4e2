/*
 * Editor command that adds a simple order on the selected attribute under the Orders element of
 * its WorkWith or SubWorkWith. Query shows the command only for elements inside Attributes under
 * one of those two parent types, and disables it while an order for the same attribute reference
 * already exists. Exec then finds or creates the orders element and appends a simpleOrder that
 * copies the attribute value.
 */
using System;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;
using PatternResources = GarmeLin.GarroTix.Resources;
using LanviRa.Resources;
using System.Drawing;
using Artech.Packages.Patterns.UI;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddOrderForAttribute : PatternEditorCommand
	{
		public override string Text
		{
			get { return PatternResources.Messages.CmdAddOrderForAttribute; }
		}

		public override Image Image
		{
			get { return Icons.Orders.ToBitmap(); }
		}

		public override void Exec(CommandData cmdData)
		{
			// If Orders of the WorkWith already exists, reuses it.
			PatternInstanceElement ordersElm = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Orders");

			// A new orders element is created only in the same context where Query enables the
			// command; elsewhere, a missing Orders element means Exec does nothing.
			if (ordersElm == null && BaseElement.Parent.Type == "Attributes" &&
				(BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith"))
			{
				ordersElm = BaseElement.Parent.Parent.Children.AddNewElement("orders");
			}

			if (ordersElm != null)
			{
				ordersElm.Children.AddNewElement("simpleOrder").Attributes["attribute"] = BaseElement.Attributes["attribute"];
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);

			if (BaseElement.Parent.Type == "Attributes" &&
				(BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith"))
			{
				status.Visible(true);
				status.Enable(!OrderExistsForAttribute());
			}
			else
			{
				status.Visible(false);
				status.Enable(false);
			}
		}

		private bool OrderExistsForAttribute()
		{
			PatternInstanceElement ordersElm = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Orders");

			// Only children of type SimpleOrder are checked, and their references are compared
			// with ==.
			return ordersElm != null && ordersElm.Children.Any(f => f.Type == "SimpleOrder" &&
				(f.Attributes["attributeReference"] as KBObjectReference) == (BaseElement.Attributes["attributeReference"] as KBObjectReference));
		}
	}
}
