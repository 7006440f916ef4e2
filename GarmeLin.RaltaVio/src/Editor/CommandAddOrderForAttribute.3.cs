/*
 * Adds a SimpleOrder for an attribute listed under a Prompt's Attributes element to that Prompt's
 * Orders element, creating Orders first when it is missing. Query shows the command only for an
 * element whose parent is Attributes and whose grandparent is Prompt. It enables the command only
 * when Orders has no SimpleOrder with the same attribute reference. Exec and
 * OrderExistsForAttribute both look up Orders among the grandparent's children.
 */
using System.Linq;
using LanviRa.Resources;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;

namespace GarmeLin.RaltaVio.Editor
{
    class CommandAddOrderForAttribute : PatternEditorCommand
    {
        public override string Text
        {
            get { return Resources.Messages.CmdAddOrderForAttribute; }
        }

        public override System.Drawing.Image Image
        {
            get { return Icons.Orders.ToBitmap(); }
        }

        public override void Exec(CommandData cmdData)
        {
            //Search for element Orders
            PatternInstanceElement orders = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Orders");
            //If doesn't exist element's orders then create it, only for an attribute of a prompt
            if (orders == null && BaseElement.Parent.Type == "Attributes" && BaseElement.Parent.Parent.Type == "Prompt")
            {
                // Orders is only created under a Prompt's Attributes, so elsewhere a missing
                // Orders means Exec does nothing.
                orders = (PatternInstanceElement)BaseElement.Parent.Parent.Children.AddNewElement("orders");
            }
            if (orders != null)
            {
                //Add element <SimpleOrder>
                ((PatternInstanceElement)orders.Children.AddNewElement("simpleOrder")).Attributes["attribute"] = this.BaseElement.Attributes["attribute"];
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
            //If current element is an attribute and element's grandparent is prompt then visible
            if (BaseElement.Parent.Type == "Attributes" && BaseElement.Parent.Parent.Type == "Prompt")
            {
                status.Visible(true);
                // Disabled once a matching order exists, so the same attribute is not ordered
                // twice through this command.
                status.Enable(OrderExistsForAttribute() == false);
            }
            else
            {
                status.Visible(false);
                status.Enable(false);
            }
        }

        private bool OrderExistsForAttribute()
        {
            PatternInstanceElement orders = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Orders");
            // False when Orders is absent, so a Prompt without orders leaves the command enabled.
            return orders != null && orders.Children.Any(f => f.Type == "SimpleOrder" && f.Attributes["attributeReference"] as KBObjectReference == BaseElement.Attributes["attributeReference"] as KBObjectReference);
        }
    }
}
