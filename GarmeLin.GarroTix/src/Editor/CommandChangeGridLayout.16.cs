/*
 * Lets the user switch a pattern instance element between a web auto form grid and a dynamic
 * layout. Exec reads the form defaults from the root element, shows a modal grid render dialog,
 * and passes the chosen render and layout to PatternDynamicLayoutHelper. Query disables the
 * command for an Attributes element whose parent also has a LayoutContent child.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using GarmeLin.GarroTix.Resources;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdChangeGridLayout; }
		}

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement element = (PatternInstanceElement) this.BaseElement;

			WebFormGenerators_Enum formDefaults;
			// Any value other than the exact string "Responsive Web Design", including null, falls
			// back to Classic.
			if (((PropertiesObject)element.Instance.PatternPart.RootElement.Attributes).GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
				formDefaults = WebFormGenerators_Enum.Responsive;
			else
				formDefaults = WebFormGenerators_Enum.Classic;

			// True when this element is an Attributes node, or when no child of its parent is one;
			// the dialog receives it as its fourth argument.
			bool isAttribute = element.Type == "Attributes" || element.Parent.Children.All(c => c.Type != "Attributes");
			SelectGridRenderDialog dialog = new SelectGridRenderDialog(element.Instance.Model, formDefaults, false, isAttribute, true);

			dialog.ShowDialog();
			// Cancelling or closing the dialog leaves the element unchanged.
			if (dialog.DialogResult != DialogResult.OK)
				return;

			DynamicLayoutDefinition selectedLayout = dialog.SelectedLayout;
			GridRenderEnum gridRender = dialog.GridRenderEnum;

			bool isLayoutContent = element.Type == "LayoutContent";
			bool isAttributes = element.Type == "Attributes";

			// Only three cases do anything: Dynamic on LayoutContent replaces the layout, Dynamic
			// on Attributes converts the grid to a layout, and WebAutoForm on LayoutContent
			// converts back. Every other pairing of render and element type does nothing.
			if (gridRender == GridRenderEnum.Dynamic)
			{
				if (isLayoutContent)
					PatternDynamicLayoutHelper.UdpateFromDynamicLayoutToDynamicLayout(element, selectedLayout.DynamicLayoutObject);
				else if (isAttributes)
				{// Update web auto form to dynamic layout
					PatternDynamicLayoutHelper.UpdateFromGridToDynamicLayout(element, selectedLayout.DynamicLayoutObject);
				}
			}
			else if (gridRender == GridRenderEnum.WebAutoForm)
			{
				if (isLayoutContent)
					PatternDynamicLayoutHelper.UpdateFromDynamicLayoutToGrid(element);
			}
		}

		public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, Common.Framework.Commands.CommandStatus status)
		{
			PatternInstanceElement el = (PatternInstanceElement)this.BaseElement;
			PatternInstanceElement parent = el.Parent;
			if (el.Type == "Attributes"
				&& parent.Children.Any(c => c.Type == "LayoutContent"))
			{
				status.State = Jalnora.Common.Framework.Commands.CommandState.Disabled;
			}
			else
			{
				status.State = Jalnora.Common.Framework.Commands.CommandState.Enabled;
			}
		}
	}
}
