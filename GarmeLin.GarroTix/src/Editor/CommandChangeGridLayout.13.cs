/*
 * Lets the user switch the selected pattern element between a grid and a dynamic layout. Exec
 * picks a web form generator from the root element's "webFormDefaults" setting and shows
 * SelectGridRenderDialog. If the user confirms, it applies a PatternDynamicLayoutHelper conversion
 * chosen by the selected render kind and the element's Type. Query disables the command on an
 * "Attributes" element whose parent already has a "LayoutContent" child.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Messages = GarmeLin.GarroTix.Resources.Messages;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		#region Public Properties

		public override string Text
		{
			get { return Messages.CmdChangeGridLayout; }
		}

		#endregion

		#region Public Methods

		public override void Exec(CommandData cmdData)
		{
			// This flag becomes false only when the dialog ends with anything other than OK, and
			// in that case Exec returns without changing the element.
			var dynLayoutExists = true;
			var layout = GridRenderEnum.None;
			var dynamicLayoutDefinition = null as DynamicLayoutDefinition;

			WebFormGenerators_Enum webFormGenerator;
			// Only the exact string "Responsive Web Design" selects the responsive stencil; any
			// other value, or a missing one, falls back to the version 3 transaction stencil.
			if (BaseElement.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
			{
				webFormGenerator = WebFormGenerators_Enum.ResponsiveWebStencil;
			}
			else
			{
				webFormGenerator = WebFormGenerators_Enum.Stencil_TransactionVer3_SingleCode;
			}

			// The fourth argument is true when this element is "Attributes", or when no child of
			// the parent has type "Attributes".
			var dlg = new SelectGridRenderDialog(BaseElement.Instance.Model, webFormGenerator, false,
				BaseElement.Type == "Attributes" || BaseElement.Parent.Children.All(c => c.Type != "Attributes"),
				true);
			dlg.ShowDialog();

			if (dlg.DialogResult == DialogResult.OK)
			{
				dynamicLayoutDefinition = dlg.SelectedLayout;
				layout = dlg.GridRenderEnum;
			}
			else
			{
				dynLayoutExists = false;
			}

			if (!dynLayoutExists)
				return;

			// Layout on "LayoutContent" converts dynamic to dynamic, Layout on "Attributes"
			// converts grid to dynamic, and None on "LayoutContent" converts dynamic to grid;
			// every other combination leaves the element unchanged.
			if (layout == GridRenderEnum.Layout)
			{
				if (BaseElement.Type == "LayoutContent")
				{
					PatternDynamicLayoutHelper.UdpateFromDynamicLayoutToDynamicLayout(BaseElement, dynamicLayoutDefinition.DynamicLayoutObject);
				}
				else if (BaseElement.Type == "Attributes")
				{
					PatternDynamicLayoutHelper.UpdateFromGridToDynamicLayout(BaseElement, dynamicLayoutDefinition.DynamicLayoutObject);
				}
			}
			else if (layout == GridRenderEnum.None)
			{
				if (BaseElement.Type == "LayoutContent")
				{
					PatternDynamicLayoutHelper.UpdateFromDynamicLayoutToGrid(BaseElement);
				}
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			var parent = BaseElement.Parent;

			// An "Attributes" element whose siblings already include a "LayoutContent" is blocked;
			// every other case is enabled explicitly.
			if (BaseElement.Type == "Attributes" && parent.Children.Any(c => c.Type == "LayoutContent"))
			{
				status.State = CommandState.Disabled;
				return;
			}

			status.State = CommandState.Enabled;
		}
		#endregion
	}
}
