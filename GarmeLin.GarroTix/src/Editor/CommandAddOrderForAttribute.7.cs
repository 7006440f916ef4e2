/*
 * Offers a command that adds a simpleOrder on an attribute to the Orders group beside that
 * attribute. The attribute must sit in an Attributes group whose parent is a WorkWith or
 * SubWorkWith element. Query shows the command only in that position and enables it only when
 * OrderExistsForAttribute finds no SimpleOrder with the same attributeReference. Exec finds the
 * Orders group under the grandparent, creating an orders child when it is missing, and appends the
 * new simpleOrder.
 */
using System;
using System.Linq;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;

namespace GarmeLin.GarroTix.Editor
{
    class CommandAddOrderForAttribute : PatternEditorCommand
    {
        #region implementation

        public override string Text
        {
            get { return GarmeLin.GarroTix.Resources.Messages.CmdAddOrderForAttribute; }
        }

        public override System.Drawing.Image Image
        {
            get { return LanviRa.Resources.Icons.Orders.ToBitmap(); }
        }

        public override void Exec(CommandData cmdData)
        {
            // add an order for the attribute to the Orders group
            PatternInstanceElement orders = this.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Orders");
            // The group is created only in the same position Query requires; anywhere else a
            // missing Orders group leaves Exec doing nothing.
            if (orders == null && this.BaseElement.Parent.Type == "Attributes")
            {
                if ((this.BaseElement.Parent.Parent.Type == "WorkWith") || (this.BaseElement.Parent.Parent.Type == "SubWorkWith"))
                {
                    orders = (PatternInstanceElement)this.BaseElement.Parent.Parent.Children.AddNewElement("orders");
                }
            }

            if (orders != null)
            {
                PatternInstanceElement simpleOrder = (PatternInstanceElement)orders.Children.AddNewElement("simpleOrder");
                // The new order points at the element's attribute value, so adding and then
                // querying again disables the command for this attribute.
                simpleOrder.Attributes["attribute"] = this.BaseElement.Attributes["attribute"];
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
            if (this.BaseElement.Parent.Type == "Attributes")
            {
                if ((this.BaseElement.Parent.Parent.Type == "WorkWith") || (this.BaseElement.Parent.Parent.Type == "SubWorkWith"))
                {
                    status.Visible(true);
                    // The command stays visible but disabled once an order exists, which keeps the
                    // same attribute from being added twice through it.
                    status.Enable(!OrderExistsForAttribute());
                    return;
                }
            }
            // Outside an Attributes group under WorkWith or SubWorkWith, the command is hidden and
            // disabled.
            status.Visible(false);
            status.Enable(false);
        }

        private bool OrderExistsForAttribute()
        {
            PatternInstanceElement groupOrders = this.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Orders");
            if (groupOrders != null)
            {
                // Only direct children typed SimpleOrder are checked, and the two references are
                // compared with ==.
                return (groupOrders.Children.Any(f => (f.Type == "SimpleOrder") && (f.Attributes["attributeReference"] as KBObjectReference == this.BaseElement.Attributes["attributeReference"] as KBObjectReference)));
            }
            return false;
        }
        #endregion
    }
}
