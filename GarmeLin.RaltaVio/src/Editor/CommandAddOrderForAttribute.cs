/*
 * Adds a simpleOrder for the selected attribute element to the Orders child of that element's
 * grandparent, creating an orders element if the attribute sits in a Prompt's Attributes list.
 * Query shows the command only in that position, and disables it when an order for the same
 * attribute already exists.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.UI.Editor;
using Artech.Packages.Patterns.UI.Layout;
using System;
using System.Linq;
using Artech.Packages.Patterns.Objects;
using GarmeLin.RaltaVio.Resources;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Objects;

namespace GarmeLin.RaltaVio.Editor
{
    class CommandAddOrderForAttribute : PatternEditorCommand
    {
        public override string Text
        {
            get { return Messages.CmdAddOrderForAttribute; }
        }

        public override void Exec(CommandData cmdData)
        {
            // The grandparent of the base element is the container searched for an existing Orders
            // child.
            PatternInstanceElement attsElement = BaseElement.Parent.Parent;
            PatternInstanceElement orders = attsElement.Children.Where(c => c.Type == "Orders").FirstOrDefault();
            // A new orders element is created only in the Attributes-under-Prompt position.
            // Elsewhere, when no Orders child exists, nothing is added.
            if (orders == null
                && BaseElement.Parent.Type == "Attributes"
                && BaseElement.Parent.Parent.Type == "Prompt")
            {
                orders = attsElement.Children.AddNewElement("orders");
            }

            if (orders != null)
            {
                // The new simpleOrder copies the base element's attribute value.
                orders.Children.AddNewElement("simpleOrder").Attributes["attribute"] = BaseElement.Attributes["attribute"];
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);

            // Both position checks hide and disable the command and return early, so
            // OrderExistsForAttribute runs only for an attribute directly under a Prompt's
            // Attributes list.
            if (BaseElement.Parent.Type != "Attributes")
            {
                status.Visible(false);
                status.Enable(false);
                return;
            }

            if (BaseElement.Parent.Parent.Type != "Prompt")
            {
                status.Visible(false);
                status.Enable(false);
                return;
            }

            status.Visible(true);
            // The command stays visible but is disabled once a matching order is found.
            status.Enable(!OrderExistsForAttribute());

        }
        /// <summary>
        /// Returns true if the Prompt's Orders child has a SimpleOrder whose attributeReference,
        /// read as a KBObjectReference, equals the base element's. Returns false when there is no
        /// Orders child.
        /// </summary>
        private bool OrderExistsForAttribute()
        {
            PatternInstanceElement orders = BaseElement.Parent.Parent.Children.Where(c => c.Type == "Orders").FirstOrDefault();
            if (orders != null)
            {
                return orders.Children.Any(f => f.Type == "SimpleOrder"
                && f.Attributes["attributeReference"] as KBObjectReference == this.BaseElement.Attributes["attributeReference"] as KBObjectReference);
            }

            return false;
        }
    }
}
