/*
 * Adds a simple order for an attribute to a Prompt's Orders node from the pattern editor. Query
 * shows the command only for elements under a Prompt's Attributes node, and disables it once an
 * order for that attribute exists. Exec finds or creates the Orders node and adds the order entry.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.RaltaVio.Resources;
using System.Linq;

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
			// Orders is searched on the grandparent, so it is a sibling of the Attributes node.
			PatternInstanceElement orders = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Orders");

			// Without an Orders node, one is created only under a Prompt's Attributes node;
			// elsewhere Exec changes nothing.
			if (orders == null && BaseElement.Parent.Type == "Attributes" && BaseElement.Parent.Parent.Type == "Prompt")
			{
                orders = BaseElement.Parent.Parent.Children.AddNewElement("orders");
            }

            if (orders != null)
            {
                orders.Children.AddNewElement("simpleOrder").Attributes["attribute"] = BaseElement.Attributes["attribute"];
            }
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);

			if (BaseElement.Parent.Type == "Attributes" && BaseElement.Parent.Parent.Type == "Prompt")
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

            // The attribute references are compared with the KBObjectReference == operator.
            return orders != null && orders.Children.Any(f => f.Type == "SimpleOrder" && (f.Attributes["attributeReference"] as KBObjectReference) == BaseElement.Attributes["attributeReference"] as KBObjectReference);
        }
	}
}
