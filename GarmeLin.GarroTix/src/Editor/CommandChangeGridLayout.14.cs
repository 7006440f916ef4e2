/*
 * Lets the user switch a pattern element between a grid and a dynamic layout. Exec reads the web
 * form default from the pattern root, shows a modal selection dialog, and on OK calls the
 * conversion helper that matches the chosen render kind and the element's type. Query hides the
 * command on an "Attributes" element whose parent also holds a "LayoutContent" child.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Forms;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using GarmeLin.GarroTix.Resources;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System.Linq;
using System.Windows.Forms;

namespace GarmeLin.GarroTix.Editor
{
	class CommandChangeGridLayout : PatternEditorCommand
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
			GridRenderEnum gridRenderEnum = GridRenderEnum.Grid;
			DynamicLayoutDefinition selectedLayout = null;
			// Only the exact string "Responsive Web Design" selects the responsive generator; any
			// other value, including a missing one, falls back to classic.
			WebFormGenerators_Enum webFormGenerator = (((PropertiesObject)this.BaseElement.Instance.PatternPart.RootElement.Attributes).GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design" ? WebFormGenerators_Enum.WebFormGenerator_Responsive : WebFormGenerators_Enum.WebFormGenerator_Classic);
			// The fourth argument is true when this element is "Attributes", or when none of the
			// parent's children (this one included) is "Attributes".
			SelectGridRenderDialog selectGridRenderDialog = new SelectGridRenderDialog((KBModel)this.BaseElement.Instance.Model, webFormGenerator, false, this.BaseElement.Type == "Attributes" || this.BaseElement.Parent.Children.All<PatternInstanceElement>((PatternInstanceElement c) => (c.Type != "Attributes")), true);
			selectGridRenderDialog.ShowDialog();
			// Cancelling or closing the dialog leaves the element unchanged.
			if (selectGridRenderDialog.DialogResult != DialogResult.OK)
			{
				return;
			}
			selectedLayout = (DynamicLayoutDefinition)selectGridRenderDialog.SelectedLayout;
			gridRenderEnum = selectGridRenderDialog.GridRenderEnum;
			// For a dynamic layout, a "LayoutContent" element is re-pointed to the chosen layout
			// object and an "Attributes" element is converted from a grid; other element types are
			// left as they are.
			if (gridRenderEnum == GridRenderEnum.DynamicLayout)
			{
				if (this.BaseElement.Type == "LayoutContent")
				{
					PatternDynamicLayoutHelper.UdpateFromDynamicLayoutToDynamicLayout(this.BaseElement, (KBObjectReference)selectedLayout.DynamicLayoutObject);
				}
				else if (this.BaseElement.Type == "Attributes")
				{
					PatternDynamicLayoutHelper.UpdateFromGridToDynamicLayout(this.BaseElement, (KBObjectReference)selectedLayout.DynamicLayoutObject);
				}
			}
			else if (gridRenderEnum == GridRenderEnum.Grid && this.BaseElement.Type == "LayoutContent")
			{
				PatternDynamicLayoutHelper.UpdateFromDynamicLayoutToGrid(this.BaseElement);
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			PatternInstanceElement parent = this.BaseElement.Parent;
			if (this.BaseElement.Type == "Attributes" && parent.Children.Any<PatternInstanceElement>((PatternInstanceElement c) => (c.Type == "LayoutContent")))
			{
				status.State = CommandState.Invisible;
			}
			else
			{
				status.State = CommandState.Enabled;
			}
		}
	}
}
