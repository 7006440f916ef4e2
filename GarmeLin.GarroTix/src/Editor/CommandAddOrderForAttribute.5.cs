/*
 * Adds a simple order on the selected attribute to the orders of the enclosing WorkWith or
 * SubWorkWith element. Query shows the command only for an element under an Attributes node of
 * such a parent. It disables the command once a SimpleOrder with the same attribute reference
 * exists. Exec looks up the Orders child of that same grandparent, creates it when it is absent,
 * and then appends the order.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers.Icons;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using LanviRa.Utils;


namespace GarmeLin.GarroTix.Editor
{
	class CommandAddOrderForAttribute : PatternEditorCommand
	{
		public override string Text
		{
			get { return Resources.Messages.CmdAddOrderForAttribute; }
		}

		public override Image Image
		{
			get
			{
				return LanviRa.Resources.Icons.Orders.ToBitmap();
			}
		}


		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement orderElement = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Orders");
			// An orders node is created only for the same placement that Query makes visible; in
			// any other placement, nothing is added.
			if (orderElement == null && BaseElement.Parent.Type == "Attributes")
			{
				if (BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith")
				{
					orderElement = (PatternInstanceElement)BaseElement.Parent.Parent.Children.AddNewElement("orders");
				}
			}

			if (orderElement != null)
			{
				((PatternInstanceElement)orderElement.Children.AddNewElement("simpleOrder")).Attributes["attribute"] = BaseElement.Attributes["attribute"];
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			if (BaseElement.Parent.Type == "Attributes" && (BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith"))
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
			var orders = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Orders");

			if (orders != null)
			{
				// Matches children of type "SimpleOrder" and compares the two attributeReference
				// values with ==. When there is no Orders node, no order can exist yet.
				return orders.Children.Any(f => f.Type == "SimpleOrder" && f.Attributes["attributeReference"] as KBObjectReference == BaseElement.Attributes["attributeReference"] as KBObjectReference);
			}
			return false;
		}
	}
}
