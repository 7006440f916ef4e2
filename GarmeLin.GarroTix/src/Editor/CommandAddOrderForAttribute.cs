/*
 * Context command on an attribute of a WorkWith or SubWorkWith grid that adds a simpleOrder for it
 * under the sibling Orders element. Query shows the command only in that position and disables it
 * once an order for the attribute exists. Exec creates the Orders element when it is missing.
 */
using System;
using System.Linq;

using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddOrderForAttribute : PatternEditorCommand
	{
		public CommandAddOrderForAttribute(PatternInstanceElement onElement)
			: base(onElement)
		{
		}

		public override string Text
		{
			get
			{
				return LanviRa.Resources.Messages.CmdAddOrderForAttribute;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			// Orders is searched among the grandparent's children. It is created only when the
			// attribute sits under Attributes of a WorkWith or SubWorkWith.
			PatternInstanceElement ordersElem = base.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Orders");
			if (ordersElem == null && base.BaseElement.Parent.Type == "Attributes")
			{
				if (base.BaseElement.Parent.Parent.Type == "WorkWith" ||
					base.BaseElement.Parent.Parent.Type == "SubWorkWith")
				{
					ordersElem = base.BaseElement.Parent.Parent.Children.AddNewElement("orders");
				}
			}

			if (ordersElem != null)
			{
				// The new order copies the base element's attribute value directly.
				ordersElem.Children.AddNewElement("simpleOrder").Attributes["attribute"] = base.BaseElement.Attributes["attribute"];
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);

			if (base.BaseElement.Parent.Type == "Attributes")
			{
				if (base.BaseElement.Parent.Parent.Type == "WorkWith" ||
					base.BaseElement.Parent.Parent.Type == "SubWorkWith")
				{
					status.Visible(true);
					status.Enable(!OrderExistsForAttribute());
					return;
				}
			}
			status.Visible(false);
			status.Enable(false);
		}

		private bool OrderExistsForAttribute()
		{
			PatternInstanceElement ordersEleme = base.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Orders");

			// Only SimpleOrder children count, matched by comparing their attributeReference
			// values with ==.
			return ordersEleme != null && ordersEleme.Children.Any(f =>
			f.Type == "SimpleOrder" && (f.Attributes["attributeReference"] as KBObjectReference) == (base.BaseElement.Attributes["attributeReference"] as KBObjectReference));
		}
	}
}
