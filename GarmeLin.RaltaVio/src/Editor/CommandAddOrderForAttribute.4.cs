/*
 * Adds an order for the current element's attribute inside the Orders sibling of its parent, and
 * creates that container when the element sits in a Prompt's Attributes list. Query shows the
 * command only in that Prompt layout. It disables the command once an order already names the same
 * attribute reference.
 */
using System.Drawing;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using LanviRa.Resources;

namespace GarmeLin.RaltaVio.Editor
{
    internal class CommandAddOrderForAttribute : PatternEditorCommand
    {
        public override string Text
            => Resources.Messages.CmdAddOrderForAttribute;

        public override Image Image
            => Icons.Orders.ToBitmap();

        public override void Exec(CommandData cmdData)
        {
            PatternInstanceElement orders = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Orders");

            // When no Orders element exists, one is created only in the Prompt layout; in any
            // other layout the method returns without a change.
            if (orders == null)
            {
                if (BaseElement.Parent.Type == "Attributes" && BaseElement.Parent.Parent.Type == "Prompt")
                {
                    orders = (PatternInstanceElement)BaseElement.Parent.Parent.Children.AddNewElement("orders");
                }
            }

            if (orders == null)
            {
                return;
            }

            var order = (PatternInstanceElement)orders.Children.AddNewElement("simpleOrder");
            order.Attributes["attribute"] = BaseElement.Attributes["attribute"];
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);

            if (BaseElement.Parent.Type == "Attributes" && BaseElement.Parent.Parent.Type == "Prompt")
            {
                status.Visible(true);
                // The command is enabled only while OrderExistsForAttribute finds no matching
                // order.
                status.Enable(!OrderExistsForAttribute());
            }
            else
            {
                status.Visible(false);
                status.Enable(false);
                return;
            }
        }

        private bool OrderExistsForAttribute()
        {
            var ordersElement = BaseElement.Parent.Parent.Children.Where(c => c.Type == "Orders").FirstOrDefault();

            if (ordersElement != null)
            {
                // A match needs a SimpleOrder child whose attributeReference equals the base
                // element's; when there is no Orders element, the method reports no match.
                return ordersElement.Children.Any(f => f.Type == "SimpleOrder" && f.Attributes["attributeReference"] as KBObjectReference == BaseElement.Attributes["attributeReference"] as KBObjectReference);
            }

            return false;
        }
    }
}
