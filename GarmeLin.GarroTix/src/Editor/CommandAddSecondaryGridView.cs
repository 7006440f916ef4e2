/*
 * Adds a secondary dynamic-layout view to a work-with grid. Exec resolves the work-with node,
 * which is the parent when the command runs on Attributes. It picks the Cells or Table generator
 * from the root element's webFormDefaults and lets the user choose a layout. On OK, it passes the
 * layout object to PatternDynamicLayoutHelper.AddSecondaryView.
 */
using System.Linq;

using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Resources;
using SelectGridRenderDialog = Jalnora.SELDAZO.WebPanelBuilderGen.Commands.SelectGridRenderDialog;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddSecondaryGridView : PatternEditorCommand
	{
		public CommandAddSecondaryGridView(PatternInstanceElement baseElement)
			: base(baseElement)
		{
		}

		public override string Text
		{
			get
			{
				return Messages.CmdAddSecondaryGridView;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement wwAttributesEl = (BaseElement.Type == "Attributes") ? BaseElement.Parent : BaseElement; //Get the WWAttributes
			// Only the exact value "Responsive Web Design" selects Cells. Any other value,
			// including an unset one, selects Table.
			WebFormGenerators_Enum generator = BaseElement.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design" ? WebFormGenerators_Enum.Cells : WebFormGenerators_Enum.Table;
			SelectGridRenderDialog dlg = new SelectGridRenderDialog(BaseElement.Instance.Model, generator, false, false, true);
			dlg.ShowDialog();
			if (dlg.DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				DynamicLayoutDefinition newLayout = dlg.SelectedLayout;
				PatternDynamicLayoutHelper.AddSecondaryView(wwAttributesEl, newLayout.DynamicLayoutObject);
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The command shows as checked once the work-with node already has a LayoutContent
			// child; otherwise it is simply enabled.
			if ((BaseElement.Type == "Attributes" ? BaseElement.Parent : BaseElement).Children.Any(c => c.Type == "LayoutContent"))
			{
				status.State = CommandState.Checked;
			}
			else
			{
				status.State = CommandState.Enabled;
			}
		}
	}
}
