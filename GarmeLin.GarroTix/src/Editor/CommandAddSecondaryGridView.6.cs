/*
 * Adds a secondary grid view to a pattern instance element. Exec picks the target element, moving
 * up from an "Attributes" node to its parent. It chooses a default form generator from the root's
 * webFormDefaults property and shows a grid render dialog. On OK it passes the chosen layout to
 * PatternDynamicLayoutHelper.AddSecondaryView. Query enables the command only when that same
 * target element has a LayoutContent child.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Packages.Patterns.Objects;
using System;
using System.Linq;
using System.Windows.Forms;


namespace GarmeLin.GarroTix.Editor
{
	class CommandAddSecondaryGridView : Jalnora.Packages.Patterns.Custom.PatternEditorCommand
	{
		public override string Text => LanviRa.Resources.Messages.CmdAddSecondaryGridView;

		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			PatternInstanceElement parent = (this.BaseElement as PatternInstanceElement).Type == "Attributes" ? (this.BaseElement as PatternInstanceElement).Parent : (this.BaseElement as PatternInstanceElement);
            // The exact value "Responsive Web Design" selects DynamicLayout; any other value
            // selects UIBlocks.
            Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum dlGenDefault = parent.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design" ? Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.DynamicLayout : Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.UIBlocks;
			SelectGridRenderDialog form = new SelectGridRenderDialog(this.BaseElement.Instance.Model, dlGenDefault, false, false,true);
			DynamicLayoutDefinition newDynamicLayout = null;
			// Cancelling the dialog leaves the instance unchanged.
			if (form.ShowDialog() == DialogResult.OK)
			{
				newDynamicLayout = form.SelectedLayout;
				PatternDynamicLayoutHelper.AddSecondaryView(parent, newDynamicLayout.DynamicLayoutObject);
			}
		}

		public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
		{
			// This picks the element the same way Exec does, so the command is enabled exactly
			// where the view would be added.
			PatternInstanceElement element = (this.BaseElement as PatternInstanceElement).Type == "Attributes" ? (this.BaseElement as PatternInstanceElement).Parent : (this.BaseElement as PatternInstanceElement);
			if (element.Children.Any(c => c.Type == "LayoutContent"))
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
