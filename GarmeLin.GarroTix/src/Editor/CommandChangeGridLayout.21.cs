/*
 * Lets the user pick a new grid rendering in a dialog and then converts a pattern element between
 * a grid and a dynamic layout. Query enables the command only on an "Attributes" element that has
 * a "LayoutContent" sibling. Exec shows the dialog and changes the element only when the dialog
 * returns OK, choosing the conversion from the selected rendering and the element's type.
 */
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using System.Linq;
using LanviRa.Patterns.Library;
using System.Windows.Forms;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdChangeGridLayout; }
		}

		public override void Exec(CommandData cmdData)
		{
			bool dialogAccepted = true;

			// These starting values are replaced when the dialog returns OK, and they are read
			// only in that case.
			GridRenderEnum gridRenderEnum = GridRenderEnum.V2WithDynamicResize;
			DynamicLayoutDefinition layoutDefinition = null;

			// Only the exact value "Responsive Web Design" counts as responsive. Any other value
			// makes the dialog below use the Dynamic generator instead of Grid.
			bool isResponsive = this.BaseElement.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design";

			var kbModel = this.BaseElement.Instance.Model;
			// The fourth argument is true when this element is itself "Attributes" or when no
			// child of its parent is. For example, a "LayoutContent" element with an "Attributes"
			// sibling passes false.
			SelectGridRenderDialog selectGridRenderDialog = new SelectGridRenderDialog(kbModel, isResponsive ? WebFormGenerators_Enum.Grid : WebFormGenerators_Enum.Dynamic, false, this.BaseElement.Type == "Attributes" || this.BaseElement.Parent.Children.All(c => c.Type != "Attributes"), true);

			selectGridRenderDialog.ShowDialog();
			// Any other result, such as cancelling, leaves the element unchanged.
			if (selectGridRenderDialog.DialogResult == DialogResult.OK)
			{
				dialogAccepted = true;

				layoutDefinition = selectGridRenderDialog.SelectedLayout;
				gridRenderEnum = selectGridRenderDialog.GridRenderEnum;
			}
			else
			{
				dialogAccepted = false;
			}

			if (dialogAccepted)
			{
				// V2 converts to the selected dynamic layout. A "LayoutContent" element goes from
				// one dynamic layout to another, and an "Attributes" element goes from a grid.
				// Other element types are left alone.
				if (gridRenderEnum == GridRenderEnum.V2)
				{
					if (this.BaseElement.Type == "LayoutContent")
					{
						PatternDynamicLayoutHelper.UdpateFromDynamicLayoutToDynamicLayout(this.BaseElement, layoutDefinition.DynamicLayoutObject);
					}
					else if (this.BaseElement.Type == "Attributes")
					{
						PatternDynamicLayoutHelper.UpdateFromGridToDynamicLayout(this.BaseElement, layoutDefinition.DynamicLayoutObject);
					}
				}
				else if (gridRenderEnum == GridRenderEnum.V2WithDynamicResize)
				{
					// This rendering changes only a "LayoutContent" element, turning it back into
					// a grid. An "Attributes" element is left as it is.
					if (this.BaseElement.Type == "LayoutContent")
					{
						PatternDynamicLayoutHelper.UpdateFromDynamicLayoutToGrid(this.BaseElement);
					}
				}
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			var elem = this.BaseElement.Parent;

			// Both conditions must hold, so any other element type, or an "Attributes" element
			// without a "LayoutContent" sibling, gets Disabled.
			if (this.BaseElement.Type == "Attributes" && elem.Children.Any(c => c.Type == "LayoutContent"))
			{
				status.State = CommandState.Enabled;
			}
			else
			{
				status.State = CommandState.Disabled;
			}
		}
	}
}
