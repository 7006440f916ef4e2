/*
 * Switches a work-with grid between a plain grid and a dynamic layout. Exec asks the user for a
 * render type and layout, then acts on the base element type. A LayoutContent moves to another
 * dynamic layout or back to a grid, while Attributes moves from a grid to a dynamic layout. Query
 * marks the command checked when run on Attributes whose parent already holds a LayoutContent.
 */
using System.Linq;

using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using SelectGridRenderDialog = Jalnora.SELDAZO.WebPanelBuilderGen.Commands.SelectGridRenderDialog;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		public CommandChangeGridLayout(PatternInstanceElement baseElement) : base(baseElement)
		{
		}
		public override string Text
		{
			get
			{
				return GarmeLin.GarroTix.Resources.Messages.CmdChangeGridLayout;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			bool applyChanges = true;
			GridRenderEnum gridRenderType = GridRenderEnum.Grid;
			DynamicLayoutDefinition newLayout = null;
			WebFormGenerators_Enum generator = BaseElement.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design" ? WebFormGenerators_Enum.Cells : WebFormGenerators_Enum.Table;
			// The fourth dialog argument is true when the command runs on Attributes or when no
			// sibling is an Attributes element.
			SelectGridRenderDialog dlg = new SelectGridRenderDialog(BaseElement.Instance.Model, generator, false, BaseElement.Type == "Attributes" || BaseElement.Parent.Children.All(c => c.Type != "Attributes"),true);
			dlg.ShowDialog();
			if (dlg.DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				applyChanges = true;
				newLayout = dlg.SelectedLayout;
				gridRenderType = dlg.GridRenderEnum;

			}
			else
			{
				applyChanges = false;
			}

			// Cancelling the dialog leaves the instance unchanged.
			if (applyChanges)
			{
				if (gridRenderType == GridRenderEnum.DynamicLayout)
				{
					if (BaseElement.Type == "LayoutContent")
					{
						PatternDynamicLayoutHelper.UdpateFromDynamicLayoutToDynamicLayout(BaseElement, newLayout.DynamicLayoutObject);
					}
					else if (BaseElement.Type == "Attributes")
					{
						PatternDynamicLayoutHelper.UpdateFromGridToDynamicLayout(BaseElement, newLayout.DynamicLayoutObject);
					}
				}
				else if (gridRenderType == GridRenderEnum.Grid && BaseElement.Type == "LayoutContent")
				{
					PatternDynamicLayoutHelper.UpdateFromDynamicLayoutToGrid(BaseElement);
				}
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			PatternInstanceElement attributesElem = BaseElement.Parent;
			if (BaseElement.Type == "Attributes")
			{
				if (attributesElem.Children.Any(c => c.Type == "LayoutContent"))
				{
					status.State = CommandState.Checked;
					return;
				}
			}
			status.State = CommandState.Enabled;
		}
	}
}
