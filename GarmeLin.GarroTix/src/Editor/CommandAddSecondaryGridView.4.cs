/*
 * Pattern-editor command that adds a user-chosen grid layout as a secondary view. Query and Exec
 * act on the same target: the selected element, or its parent when the selection is an
 * "Attributes" node. Query enables the command only when that target has a "LayoutContent" child.
 * Exec shows a layout picker, then passes the chosen layout's object to
 * PatternDynamicLayoutHelper.AddSecondaryView.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddSecondaryGridView : PatternEditorCommand
	{
		public override string Text
		{
			get { return LanviRa.Resources.Messages.CmdAddSecondaryGridView; }
		}

		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			PatternInstanceElement targetElement = BaseElement.Type == "Attributes" ? BaseElement.Parent as PatternInstanceElement : BaseElement;
			DynamicLayoutDefinition selectedDynamicLayout = null;
			// The picker lists Grid3WebPanel layouts when the root's webFormDefaults is
			// "Responsive Web Design", otherwise Grid3 layouts.
			SelectGridRenderDialog layoutSelectDialog = new SelectGridRenderDialog(BaseElement.Instance.Model, (BaseElement.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design") ? WebFormGenerators_Enum.Grid3WebPanel : WebFormGenerators_Enum.Grid3, false, false, true);
			// Cancelling the dialog leaves the element unchanged.
			if (layoutSelectDialog.ShowDialog() == DialogResult.OK)
			{
				selectedDynamicLayout = (DynamicLayoutDefinition)layoutSelectDialog.SelectedLayout;
				PatternDynamicLayoutHelper.AddSecondaryView(targetElement, selectedDynamicLayout.DynamicLayoutObject);
			}
		}

		public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
		{
			PatternInstanceElement targetElement = BaseElement.Type == "Attributes" ? BaseElement.Parent as PatternInstanceElement : BaseElement;
			if (targetElement.Children.Any(c => c.Type == "LayoutContent"))
			{
				status.State = Jalnora.Common.Framework.Commands.CommandState.Enabled;
			}
			else
			{
				status.State = Jalnora.Common.Framework.Commands.CommandState.Disabled;
			}
		}
	}
}
