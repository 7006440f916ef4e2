/*
 * Adds a secondary grid to a pattern instance as a "layoutContent" child that points to a dynamic
 * layout chosen in a grid-render dialog. Exec and Query find the target element the same way: the
 * command's own element, or its parent when the command runs on an "Attributes" node. Query
 * enables the command only while that target has no child of type "LayoutContent".
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Commands;
using System.Windows.Forms;
using System.Linq;
using GarmeLin.K2B.Common.WebPanel;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Objects;

namespace GarmeLin.GarroTix.Editor
{
	class CommandAddSecondaryGridView : Jalnora.Packages.Patterns.Custom.PatternEditorCommand
	{	
		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement PatternElement;
			DynamicLayoutDefinition layout = null;
			if (this.BaseElement.Type != "Attributes")
				PatternElement = this.BaseElement as PatternInstanceElement;
			else
				PatternElement = this.BaseElement.Parent as PatternInstanceElement;

			// Any value of the root's webFormDefaults other than exactly "Responsive Web Design"
			// selects the Transactions generator.
			WebFormGenerators_Enum webFormGenerator = this.BaseElement.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design" ? WebFormGenerators_Enum.ResponsiveDesign : WebFormGenerators_Enum.Transactions;
			SelectGridRenderDialog dialog = new SelectGridRenderDialog(this.BaseElement.Instance.Model, webFormGenerator, false, false, true);

			// Cancelling the dialog leaves the instance unchanged.
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				layout = dialog.SelectedLayout;
				PatternInstanceElement secondaryGridElement = PatternElement.Children.AddNewElement("layoutContent");
				secondaryGridElement.Attributes.SetPropertyValue("code", "SecondaryGridView");
				secondaryGridElement.Attributes.SetPropertyValue("dynamicLayoutReference", layout.DynamicLayoutObject);
				secondaryGridElement.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1); 
				// Called only after the code, layout reference and version are set on the new
				// element, so the helper receives it fully configured.
				PatternDynamicLayoutHelper.UpdateLayoutContent(secondaryGridElement);
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			PatternInstanceElement PatternElement;
			if (this.BaseElement.Type != "Attributes")
				PatternElement = this.BaseElement as PatternInstanceElement;
			else
				PatternElement = this.BaseElement.Parent as PatternInstanceElement;

			if(!PatternElement.Children.Any(c => c.Type == "LayoutContent"))
				status.State = Jalnora.Common.Framework.Commands.CommandState.Enabled;
			else
				status.State = Jalnora.Common.Framework.Commands.CommandState.Disabled;
		}

		public override string Text
		{
			get
			{
				return LanviRa.Resources.Messages.CmdAddSecondaryGridView;
			}
		}
	}
}
