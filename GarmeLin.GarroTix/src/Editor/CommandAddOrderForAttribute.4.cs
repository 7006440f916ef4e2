/*
 * Adds a sort order for an attribute entry to the WorkWith or SubWorkWith element above it. Query
 * shows the command only when the element sits in an Attributes list under one of those two types.
 * It disables the command when OrderExistsForAttribute reports a matching order. Exec looks for an
 * Orders child of the grandparent, creates an orders container if needed, and appends a
 * simpleOrder that copies this entry's attribute.
 */
using LanviRa.Resources;
using System;
using System.Drawing;
using System.Linq;

using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
	class CommandAddOrderForAttribute : PatternEditorCommand
	{
		public override string Text =>
			GarmeLin.GarroTix.Resources.Messages.CmdAddOrderForAttribute;

		public override Image Image =>
			LanviRa.Resources.Icons.Orders.ToBitmap();

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement orders = BaseElement.Parent.Parent.Children.FirstOrDefault(delegate (PatternInstanceElement c)
			{
				return c.Type == "Orders";
			});

			// A container is created only in the placement that Query checks, so anywhere else,
			// with no Orders child present, Exec adds nothing.
			if (orders == null && BaseElement.Parent.Type == ("Attributes"))
			{
				if (BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == ("SubWorkWith"))
					orders = BaseElement.Parent.Parent.Children.AddNewElement("orders");
			}

			if (orders != null)
			{
				PatternInstanceElement newOrder = orders.Children.AddNewElement("simpleOrder");
				newOrder.Attributes["attribute"] = BaseElement.Attributes["attribute"];
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			if (BaseElement.Parent.Type == ("Attributes") &&
				(BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == ("SubWorkWith")))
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
			PatternInstanceElement simpleOrders = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Orders");
			bool ret = false;
			if (simpleOrders != null)
			{
				// Children are matched by type, and their attributeReference values are compared
				// with this entry's, both cast to KBObjectReference.
				ret = simpleOrders.Children.Any(f => f.Type == "SimpleOrder" &&
					f.Attributes["attributeReference"] as KBObjectReference == BaseElement.Attributes["attributeReference"] as KBObjectReference);
			}
			return (ret);
		}
	}
}
