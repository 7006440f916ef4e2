/*
 * Adds a simple order on the selected attribute to the owning WorkWith or SubWorkWith node. Query
 * shows the command only when the element sits directly under an Attributes node of such a parent.
 * It enables the command only while no simple order references the attribute. Exec finds the
 * orders node, or creates one, and appends a simpleOrder that copies the element's attribute
 * value.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Types;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Framework.Commands;
using System.Linq;
namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddOrderForAttribute : PatternEditorCommand
	{
		#region Public Properties
		public override string Text
		{
			get { return GarmeLin.GarroTix.Resources.Messages.CmdAddOrderForAttribute; }
		}
		#endregion
		#region Overriden Methods
		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement order;
			order = BaseElement.Parent.Parent.Children.FirstOrDefault(c => { return c.Type == "Orders"; });
			// A new orders node is created only when none exists and the element sits in a
			// WorkWith or SubWorkWith attribute list. Otherwise, with no orders node, Exec adds
			// nothing.
			if (order == null && BaseElement.Parent.Type == "Attributes" && (BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith"))
			{
				order = BaseElement.Parent.Parent.Children.AddNewElement("orders");
			}
			if (order != null)
			{
				PatternInstanceElement simpleOrder = order.Children.AddNewElement("simpleOrder");
				simpleOrder.Attributes["attribute"] = BaseElement.Attributes["attribute"];
			}
		}
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			if (BaseElement.Parent.Type == "Attributes" && (BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith"))
			{
				status.Visible(true);
				// Duplicate orders are prevented only by disabling the command here, because Exec
				// itself does not check for an existing order.
				status.Enable(!OrderExistsForAttribute());
			}
			else
			{
				// Anywhere else the command is both hidden and disabled.
				status.Visible(false);
				status.Enable(false);
			}
		}
		#endregion
		private bool OrderExistsForAttribute()
		{
			PatternInstanceElement orders = BaseElement.Parent.Parent.Children.FirstOrDefault(c => { return c.Type == "Orders"; });
			if (orders != null)
			{
				// Only SimpleOrder children count, and only when their attributeReference equals
				// this element's attributeReference. Other kinds of order are ignored.
				return orders.Children.Any(f => { return f.Type == "SimpleOrder" && (f.Attributes["attributeReference"] as KBObjectReference) == (BaseElement.Attributes["attributeReference"] as KBObjectReference); });
			}
			return false;
		}
	}
}
