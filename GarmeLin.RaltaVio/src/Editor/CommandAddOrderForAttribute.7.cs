/*
 * Adds a simpleOrder for an attribute element that sits under a Prompt's Attributes node to that
 * Prompt's Orders child, creating the Orders child when it is absent. Query shows the command only
 * in that position and disables it once a matching SimpleOrder exists.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Parts.WinForm;
using Artech.Common.Helpers.Forms;
using Artech.Architecture.UI.Framework.Studio;
using System;
using System.Linq;
using Artech.Common.Framework.Commands;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandAddOrderForAttribute : PatternEditorCommand
	{
		public override string Text { get { return GarmeLin.RaltaVio.Resources.Messages.CmdAddOrderForAttribute; } }

		public override System.Drawing.Image Image { get { return LanviRa.Resources.Icons.Orders.ToBitmap(); } }

		public override void Exec(Common.Framework.Commands.CommandData cmdData)
		{
			// When the command runs where Query shows it, the parent is the Attributes node and
			// the grandparent is the Prompt.
			PatternInstanceElement parent = (PatternInstanceElement)((PatternInstanceElement)BaseElement).Parent;
			PatternInstanceElement grandParent = (PatternInstanceElement)parent.Parent;

			PatternInstanceElement orders = grandParent.Children.FirstOrDefault(c => c.Type == "Orders");
			// An Orders child is created only in the Prompt/Attributes position; anywhere else, a
			// missing Orders child means nothing is added.
			if (orders == null && parent.Type == "Attributes" && grandParent.Type == "Prompt")
				orders = (PatternInstanceElement)grandParent.Children.AddNewElement("orders");

			if (orders == null)
				return;

			PatternInstanceElement element = (PatternInstanceElement)orders.Children.AddNewElement("simpleOrder");
			element.Attributes["attribute"] = ((PatternInstanceElement)BaseElement).Attributes["attribute"];
		}

		public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			PatternInstanceElement parent = (PatternInstanceElement)((PatternInstanceElement)this.BaseElement).Parent;
			if (parent.Type == "Attributes" && ((PatternInstanceElement)parent.Parent).Type == "Prompt")
			{
				status.Visible(true);
				// The command stays visible here but is greyed out once an order for this
				// attribute exists, so duplicates are not offered.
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
			var orders = ((PatternInstanceElement)((PatternInstanceElement)((PatternInstanceElement)BaseElement).Parent).Parent).Children.FirstOrDefault(c => c.Type == "Orders");
			// Matches a SimpleOrder under the Prompt's Orders whose attributeReference equals this
			// element's, compared with ==; with no Orders child the result is false.
			if (orders != null && orders.Children.Any(f =>
							f.Type == "SimpleOrder" &&
							(f.Attributes["attributeReference"] as KBObjectReference) == (((PatternInstanceElement)BaseElement).Attributes["attributeReference"] as KBObjectReference)))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}
}
