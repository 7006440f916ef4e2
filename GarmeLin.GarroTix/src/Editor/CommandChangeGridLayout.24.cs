/*
 * Lets the user switch a pattern instance element between grid rendering and dynamic layout
 * rendering. Exec reads the pattern root's "webFormDefaults" property to choose a generator kind
 * and passes it to a selection dialog. It then hands the chosen layout to
 * PatternDynamicLayoutHelper according to the selected render mode and this element's type. Query
 * disables the command for an "Attributes" element whose parent also holds a "LayoutContent"
 * child.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using System.Windows.Forms;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
        public override string Text => Messages.CmdChangeGridLayout;

        public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			PatternInstanceElement patternInstanceElement = (PatternInstanceElement)base.BaseElement;

			string webFormDefaults = ((PropertiesObject)patternInstanceElement.Instance.PatternPart.RootElement.Attributes).GetPropertyValue<string>("webFormDefaults");
			// Only the exact string "Responsive Web Design" selects ResponsiveWebDesign; any other
			// value, null included, falls back to GeneXus.
			WebFormGenerators_Enum patternWebFormGenerators = (webFormDefaults == "Responsive Web Design") ? WebFormGenerators_Enum.ResponsiveWebDesign : WebFormGenerators_Enum.GeneXus;

            // The fourth argument is true when this element is "Attributes", or when none of its
            // parent's children has type "Attributes".
            SelectGridRenderDialog selectGridRenderDialog = new SelectGridRenderDialog(patternInstanceElement.Instance.Model,
				patternWebFormGenerators, false, patternInstanceElement.Type == "Attributes" || patternInstanceElement.Parent.Children.All(c => c.Type != "Attributes"), true);
			selectGridRenderDialog.ShowDialog();
			// Closing or cancelling the dialog leaves the element unchanged.
			if (selectGridRenderDialog.DialogResult != DialogResult.OK)
				return;

			DynamicLayoutDefinition newRenderGrid = (DynamicLayoutDefinition)selectGridRenderDialog.SelectedLayout;
			GridRenderEnum gridRender = selectGridRenderDialog.GridRenderEnum;

			// The render mode and element type combine into three cases: DynamicLayout on
			// "LayoutContent" replaces one dynamic layout with another, DynamicLayout on
			// "Attributes" converts a grid to a dynamic layout, and Grid on "LayoutContent"
			// converts back to a grid. Every other pairing does nothing.
			if (gridRender == GridRenderEnum.DynamicLayout)
			{
				if (patternInstanceElement.Type == "LayoutContent")
				{
					PatternDynamicLayoutHelper.UdpateFromDynamicLayoutToDynamicLayout(patternInstanceElement, (KBObjectReference)newRenderGrid.DynamicLayoutObject);
				}
				else if (patternInstanceElement.Type == "Attributes")
				{
					PatternDynamicLayoutHelper.UpdateFromGridToDynamicLayout(patternInstanceElement, (KBObjectReference)newRenderGrid.DynamicLayoutObject);
				}
			}
			else if (gridRender == GridRenderEnum.Grid)
			{
				if (patternInstanceElement.Type == "LayoutContent")
				{
					PatternDynamicLayoutHelper.UpdateFromDynamicLayoutToGrid(patternInstanceElement);
				}
			}
		}

		public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, CommandStatus status)
		{
			PatternInstanceElement patternInstanceElement = (PatternInstanceElement)base.BaseElement;
			PatternInstanceElement parent = patternInstanceElement.Parent;
			// This is the case where the parent already has a dynamic layout sibling, so the grid
			// element itself cannot be switched; every other element stays enabled.
			if (patternInstanceElement.Type == "Attributes" && parent.Children.Any(c => c.Type == "LayoutContent"))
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
