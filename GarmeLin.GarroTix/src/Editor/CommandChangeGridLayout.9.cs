/*
 * Lets the user switch a pattern element between a plain grid and a dynamic layout. Exec picks a
 * generator from the root element's webFormDefaults value, asks for a render mode and layout
 * through SelectGridRenderDialog, then calls the PatternDynamicLayoutHelper conversion that fits
 * the element type and the chosen mode. Query disables the command on an Attributes element that
 * already has a LayoutContent sibling.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Common.Properties;
using Jalnora.Common.Framework.Commands;
using Jalnora.Udm.Framework;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.GarroTix.GeneratorsInfo;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text
		{
			get { return GarmeLin.GarroTix.Resources.Messages.CmdChangeGridLayout; }
		}

		public override void Exec(CommandData cmdData)
		{
			DynamicLayoutDefinition newDynamicLayout = null;
			GridRenderEnum selectedGridRender = GridRenderEnum.Grid;
			WebFormGenerators_Enum gen = WebFormGenerators_Enum.OutSystems;
			// Only an exact match of this string selects Bootstrap; any other value, null
			// included, keeps the OutSystems default set above.
			if (((PropertiesObject)BaseElement.Instance.PatternPart.RootElement.Attributes).GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
			{
				gen = WebFormGenerators_Enum.Bootstrap;
			}
			// The fourth argument is true when the element is itself an Attributes node, or when
			// no sibling under the same parent is one.
			SelectGridRenderDialog dialog = new SelectGridRenderDialog(BaseElement.Instance.Model, gen, false, BaseElement.Type == "Attributes" || BaseElement.Parent.Children.All(c => c.Type != "Attributes"), true);
			if (dialog.ShowDialog() != DialogResult.OK)
				return;
			newDynamicLayout = (DynamicLayoutDefinition)dialog.SelectedLayout;
			selectedGridRender = dialog.GridRenderEnum;

			// Only three type and mode pairs do anything: LayoutContent to dynamic layout,
			// Attributes to dynamic layout, and LayoutContent back to grid. Any other pair, such
			// as Grid on an Attributes element, leaves the element unchanged.
			if (selectedGridRender == GridRenderEnum.DynamicLayout)
			{
				if (BaseElement.Type == "LayoutContent")
				{
					PatternDynamicLayoutHelper.UdpateFromDynamicLayoutToDynamicLayout(BaseElement, newDynamicLayout.DynamicLayoutObject);
				}
				else if (BaseElement.Type == "Attributes")
				{
					PatternDynamicLayoutHelper.UpdateFromGridToDynamicLayout(BaseElement, newDynamicLayout.DynamicLayoutObject);
				}
			}
			else if (selectedGridRender == GridRenderEnum.Grid && BaseElement.Type == "LayoutContent")
			{
				PatternDynamicLayoutHelper.UpdateFromDynamicLayoutToGrid(BaseElement);
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			var parent = BaseElement.Parent;

			// An Attributes node whose parent already holds a LayoutContent child is disabled, and
			// every other element is enabled.
			if (BaseElement.Type == "Attributes" && parent.Children.Any(c => c.Type == "LayoutContent"))
			{
				status.State = CommandState.Disabled;
			}
			else
			{
				status.State = CommandState.Enabled;
			}
		}
	}
}
