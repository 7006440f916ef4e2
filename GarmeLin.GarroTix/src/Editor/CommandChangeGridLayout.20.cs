/*
 * Switches the selected pattern element between a plain grid and a dynamic layout. Exec asks the
 * user for the target render in a dialog. It then hands the element to PatternDynamicLayoutHelper,
 * choosing the conversion from that render and the element's Type. Query decides whether the
 * command shows at all.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using GarmeLin.GarroTix.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using System.Linq;
using System.Windows.Forms;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace GarmeLin.GarroTix.Editor
{
	//Comando para cambiar de grilla a grilla dinámica y viceversa
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Messages.CmdChangeGridLayout;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			bool accepted = true;
			GridRenderEnum gridRender = GridRenderEnum.Grid;
			DynamicLayoutDefinition layoutDef = null;

			// The generator is ResponsiveWebDesign only when the root element's webFormDefaults
			// property is exactly "Responsive Web Design", otherwise WorkWithForWeb; the fourth
			// argument is true when this element is Attributes or no sibling is.
			SelectGridRenderDialog selectGridRenderDialog = new SelectGridRenderDialog(
				BaseElement.Instance.Model,
				((PropertiesObject)BaseElement.Instance.PatternPart.RootElement.Attributes).GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design"
					? WebFormGenerators_Enum.ResponsiveWebDesign
					: WebFormGenerators_Enum.WorkWithForWeb,
				false,
				BaseElement.Type == "Attributes" || BaseElement.Parent.Children.All(c => c.Type != "Attributes"),
				true);

			if (selectGridRenderDialog.ShowDialog() == DialogResult.OK)
			{
				gridRender = selectGridRenderDialog.GridRenderEnum;
				layoutDef = selectGridRenderDialog.SelectedLayout;
			}
			else
			{
				accepted = false;
			}

			// Cancelling the dialog ends here, so the switch never reads a null layoutDef.
			if (!accepted)
				return;

			// Only LayoutContent and Attributes elements are converted; other types, or Grid on an
			// Attributes element, fall through unchanged.
			switch (gridRender)
			{
				case GridRenderEnum.Grid:
					if (BaseElement.Type == "LayoutContent")
						PatternDynamicLayoutHelper.UpdateFromDynamicLayoutToGrid(BaseElement);
					break;

				case GridRenderEnum.DynamicLayout:
					if (BaseElement.Type == "LayoutContent")
						PatternDynamicLayoutHelper.UdpateFromDynamicLayoutToDynamicLayout(BaseElement, layoutDef.DynamicLayoutObject);
					else if (BaseElement.Type == "Attributes")
						PatternDynamicLayoutHelper.UpdateFromGridToDynamicLayout(BaseElement, layoutDef.DynamicLayoutObject);
					break;
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			PatternInstanceElement parent = BaseElement.Parent;

			// Visible only for an Attributes element with a LayoutContent sibling, and then shown
			// disabled.
			if (BaseElement.Type != "Attributes" || !parent.Children.Any(c => c.Type == "LayoutContent"))
			{
				status.State = CommandState.Invisible;
				return;
			}

			status.State = CommandState.Disabled;
		}
	}

}
