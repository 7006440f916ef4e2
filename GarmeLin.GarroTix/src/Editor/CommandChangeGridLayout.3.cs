/*
 * Lets the user pick a grid render in a dialog and converts a pattern element between a plain grid
 * and a dynamic layout. Exec picks the dialog's generator from the root's webFormDefaults
 * property, then on OK dispatches on element type and render to a PatternDynamicLayoutHelper
 * conversion. Query sets the command's visibility on its own.
 */
using System;
using System.Linq;
using GarmeLin.GarroTix.Resources;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.DynamicLayoutDialog;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Genexus.Common.Types;

namespace GarmeLin.GarroTix.Editor
{
	class CommandChangeGridLayout : PatternEditorCommand
	{
		#region IEditCommand Members

		public override string Text
		{
			get
			{
				return Messages.CmdChangeGridLayout;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			DynamicLayoutDefinition layoutDefinition = null;
			// Assigned only on OK; the cancel branch returns, so every later read is definitely
			// assigned.
			GridRenderEnum render;

			// Only the exact string "Responsive Web Design" gives Default_Gx; any other value
			// gives Smart_DevicesLayout.
			WebFormGenerators_Enum webFormGenerator = 
                (((PropertiesObject)BaseElement.Instance.PatternPart.RootElement.Attributes).GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design") ?
				WebFormGenerators_Enum.Default_Gx :
				WebFormGenerators_Enum.Smart_DevicesLayout;

			// The fourth argument is true when this element is Attributes or no sibling is; a
			// LayoutContent next to an Attributes sibling passes false.
			SelectGridRenderDialog dialog = new SelectGridRenderDialog(
                BaseElement.Instance.Model,
				webFormGenerator,
                false,
                BaseElement.Type == "Attributes" || (BaseElement.Parent.Children.All(c => c.Type != "Attributes")),
                true);

			if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				layoutDefinition = (DynamicLayoutDefinition)dialog.SelectedLayout;
				render = dialog.GridRenderEnum;
			}
			else
			{
				return;
			}

			// An Attributes element can only become a dynamic layout, while a LayoutContent is
			// either replaced by the new layout or reverted to a grid. Other types or renders
			// leave the element unchanged.
			if (BaseElement.Type == "Attributes")
			{
				if (render == GridRenderEnum.DynamicLayout)
				{
					PatternDynamicLayoutHelper.UpdateFromGridToDynamicLayout(BaseElement, layoutDefinition.DynamicLayoutObject);
				}
			}
			else if (BaseElement.Type == "LayoutContent")
			{
				if (render == GridRenderEnum.DynamicLayout)
				{
					PatternDynamicLayoutHelper.UdpateFromDynamicLayoutToDynamicLayout(BaseElement, layoutDefinition.DynamicLayoutObject);
				}
				else if (render == GridRenderEnum.Grid)
				{
					PatternDynamicLayoutHelper.UpdateFromDynamicLayoutToGrid(BaseElement);
				}
			}
        }

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			PatternInstanceElement parent = BaseElement.Parent;
			// Hidden unless this is an Attributes element with a LayoutContent sibling, in which
			// case it is shown disabled.
			if (BaseElement.Type != "Attributes")
			{
				status.State = CommandState.Invisible;
			}
			else
			{
				if (!parent.Children.Any(c => c.Type == "LayoutContent"))
				{
					status.State = CommandState.Invisible;
				}
				else
				{
					status.State = CommandState.Disabled;
				}
			}
		}
	 
		#endregion
	}
}
