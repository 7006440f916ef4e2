/*
 * Adds an ordering entry for a single attribute of a Prompt. When the command's element sits under
 * an Attributes node whose parent is a Prompt, Exec finds or creates the Prompt's orders child and
 * appends a simpleOrder pointing to the element's attribute. Query controls the command: it is
 * hidden and disabled outside that Attributes-under-Prompt placement, and otherwise shown and
 * enabled only when OrderExistsForAttribute finds no matching entry.
 */
using System;
using System.Linq;

using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System.Drawing;
using GarmeLin.RaltaVio.Resources;
using LanviRa.Resources;


namespace GarmeLin.RaltaVio.Editor
{
    class CommandAddOrderForAttribute : PatternEditorCommand
    {
        public override string Text { get { return Messages.CmdAddOrderForAttribute; } }

        public override Image Image { get { return Icons.Orders.ToBitmap(); } }

        public override void Exec(CommandData cmdData)
        {
            //
            // Check OrderForAttribute exists
            //
            var orderElement = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Orders");

            // With no Orders child, a new one is created only for the Attributes-under-Prompt
            // placement; elsewhere orderElement stays null and Exec does nothing.
            if (orderElement == null)
            {
                if (BaseElement.Parent.Type == "Attributes" && BaseElement.Parent.Parent.Type == "Prompt")
                {
                    orderElement = BaseElement.Parent.Parent.Children.AddNewElement("orders");
                }
            }
            if (orderElement != null)
                orderElement.Children.AddNewElement("simpleOrder").Attributes["attribute"] = BaseElement.Attributes["attribute"];
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // The base status is applied first, then overwritten by the placement checks below.
            base.Query(cmdData, status);

            //
            // If parent is not Attributes hide and disable
            //
            if (BaseElement.Parent.Type != "Attributes")
            {
                status.Visible(false);
                status.Enable(false);
                return;
            }

            if (BaseElement.Parent.Parent.Type == "Prompt")
            {
                status.Visible(true);
                //
                // Check command doesn't exist
                //
                if (OrderExistsForAttribute())
                    status.Enable(false);
                else
                    status.Enable(true);
            }
            else
            {
                status.Visible(false);
                status.Enable(false);
            }
        }

        /// <summary>
        /// Check if the OrderForAttribute exists
        /// </summary>
        /// <returns></returns>
        private bool OrderExistsForAttribute()
        {
            var orderElement = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Orders");
            if (orderElement != null)
            {
                // A match is a child of type SimpleOrder whose attributeReference, cast as a
                // KBObjectReference, compares equal to the base element's; a missing Orders node
                // returns false.
                return orderElement.Children.Any
                (
                    f => f.Type == "SimpleOrder" && (f.Attributes["attributeReference"] as Jalnora.Architecture.Common.Objects.KBObjectReference
                        == BaseElement.Attributes["attributeReference"] as Jalnora.Architecture.Common.Objects.KBObjectReference)
                );
            }
            else
                return false;
        }
    }
}
