/*
 * Adds an order entry for the selected attribute element under its grandparent's Orders child,
 * creating that child when needed. Query sets visibility and availability from where the element
 * sits in the pattern tree. Exec makes the change using the same parent and grandparent lookup.
 */
using System;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.RaltaVio.Resources;
using LanviRa.Resources;

namespace GarmeLin.RaltaVio.Editor
{
    class CommandAddOrderForAttribute: PatternEditorCommand
    {
        public override string Text => Messages.CmdAddOrderForAttribute;

        public override System.Drawing.Image Image => Icons.Orders.ToBitmap();

        public override void Exec(CommandData cmdData)
        {
            PatternInstanceElement order = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Orders");
            // A new orders child is created only when the base element sits in Attributes under
            // Prompt. Otherwise, a missing Orders child ends the command with no change.
            if (order == null && BaseElement.Parent.Type == "Attributes" && BaseElement.Parent.Parent.Type == "Prompt")
            {
                order = BaseElement.Parent.Parent.Children.AddNewElement("orders");
            }

            if(order==null)
            {
                return;
            }

            // Each run appends one simpleOrder that copies the base element's attribute value.
            var simpleOrder = order.Children.AddNewElement("simpleOrder");
            simpleOrder.Attributes["attribute"] = this.BaseElement.Attributes["attribute"];
        }


        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
            // Outside an Attributes list under a Prompt, the command is hidden and disabled.
            if (BaseElement.Parent.Type != "Attributes" || BaseElement.Parent.Parent.Type != "Prompt")
            {
                status.Visible(false);
                status.Enable(false);
            }
            else
            {
                status.Visible(true);
                // The command is enabled only while no existing SimpleOrder references this
                // attribute.
                status.Enable(!OrderExistsForAttribute());
            }
        }

        private bool OrderExistsForAttribute()
        {
            var orders = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Orders");

            // Returns false when there is no Orders child or it has no matching SimpleOrder.
            return orders != null && orders.Children.Any(
                f => f.Type == "SimpleOrder"
                     && (f.Attributes["attributeReference"] as KBObjectReference) ==
                     (BaseElement.Attributes["attributeReference"] as KBObjectReference));
        }
    }
}
