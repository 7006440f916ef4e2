/*
 * An editor command that lets the user pick a grid layout in a dialog and attaches it as a
 * secondary view under the selected pattern element, or under its parent when the selection is an
 * "Attributes" node. Query shows the command only while that target has no "LayoutContent" child.
 * Exec reads the root element's "webFormDefaults" property to decide which kind of layouts the
 * dialog offers.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Resources;
using System;
using System.Linq;
using System.Windows.Forms;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddSecondaryGridView : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdAddSecondaryGridView; }
		}

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement secondaryGridViewRoot = this.BaseElement;
			DynamicLayoutDefinition gridRender = null;

			// Selecting the "Attributes" node acts on its parent, the same redirection Query
			// applies, so the visibility check and the insertion look at the same element.
			if (BaseElement.Type == "Attributes")
			{
				secondaryGridViewRoot = this.BaseElement.Parent;
			}

			PropertiesObject config = this.BaseElement.Instance.PatternPart.RootElement.Attributes;
			string webFormDefaults = config.GetPropertyValue<string>("webFormDefaults");
			Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum layoutKind = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.PartialLayouts;
			// Any other value, including null when the property is unset, keeps PartialLayouts.
			if (webFormDefaults == "Responsive Web Design")
			{
				layoutKind = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.ResponsiveWebDesign;
			}

			SelectGridRenderDialog selectLayoutDialog = new SelectGridRenderDialog(this.BaseElement.Instance.Model, layoutKind, false, false, true);

			if (selectLayoutDialog.ShowDialog() == DialogResult.OK)
			{
				gridRender = selectLayoutDialog.SelectedLayout;

				// A cancelled dialog adds nothing.
				PatternDynamicLayoutHelper.AddSecondaryView(secondaryGridViewRoot, gridRender.DynamicLayoutObject);
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			PatternInstanceElement element = this.BaseElement;

			if (this.BaseElement.Type == "Attributes")
			{
				element = this.BaseElement.Parent;
			}

			// A target that already holds a "LayoutContent" child hides the command instead of
			// disabling it.
			if (!element.Children.Any(c => c.Type == "LayoutContent"))
			{
				status.State = Common.Framework.Commands.CommandState.Enabled;
			}
			else
			{
				status.State = Common.Framework.Commands.CommandState.Invisible;
			}
		}
	}
}
