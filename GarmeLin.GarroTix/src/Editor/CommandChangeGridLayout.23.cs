/*
 * Lets the user pick a grid rendering in a dialog, then converts the selected pattern element
 * between a grid and a dynamic layout to match. Exec builds the dialog from the instance's model
 * and web form defaults, then calls PatternDynamicLayoutHelper according to the chosen render and
 * the element's type. Query decides when the command is offered.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace GarmeLin.GarroTix.Editor
{
	class CommandChangeGridLayout : PatternEditorCommand
	{
		#region Properties

		public override string Text
		{
			get
			{
				return Resources.Messages.CmdChangeGridLayout;
			}
		}
		#endregion Properties

		#region Public methods

		public override void Exec(CommandData cmdData)
		{
			bool execute = true;
			GridRenderEnum gridRender = GridRenderEnum.GxFlowLayout;
			WebFormGenerators_Enum generatorType;
			SelectGridRenderDialog selectGridDialog;
			DynamicLayoutDefinition selectedLayout = null;
			// Only the exact value "Responsive Web Design" selects the responsive generator; any
			// other value, including an unset one, selects the other generator.
			if (BaseElement.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
				generatorType = WebFormGenerators_Enum.K2bcore_genxus_webcomponents_defaultfull_ResponsiveWebDesign;
			else
				generatorType = WebFormGenerators_Enum.K2bcore_genxus_defaults_actions_gxorionlayout;
			// The fourth argument is true when this element is itself the Attributes node or when
			// none of its siblings is one.
			selectGridDialog = new SelectGridRenderDialog(BaseElement.Instance.Model, generatorType, false,
				BaseElement.Type == "Attributes" || BaseElement.Parent.Children.All(c => c.Type != "Attributes"), true);
			selectGridDialog.ShowDialog();
			// Any result other than OK sets execute to false and leaves the element untouched;
			// selectedLayout stays null but is read only after OK.
			if (selectGridDialog.DialogResult == DialogResult.OK)
			{
				execute = true;
				selectedLayout = (DynamicLayoutDefinition)selectGridDialog.SelectedLayout;
				gridRender = selectGridDialog.GridRenderEnum;
			}
			else
				execute = false;

			if (execute)
			{
				// A LayoutContent element is moved to the chosen layout object or turned back into
				// a grid, and an Attributes element becomes a dynamic layout; GxFlowLayout on
				// Attributes changes nothing.
				if (gridRender == GridRenderEnum.DynamicLayout)
				{
					if (BaseElement.Type == "LayoutContent")
						PatternDynamicLayoutHelper.UdpateFromDynamicLayoutToDynamicLayout(BaseElement, selectedLayout.DynamicLayoutObject);
					else if (BaseElement.Type == "Attributes")
						PatternDynamicLayoutHelper.UpdateFromGridToDynamicLayout(BaseElement, selectedLayout.DynamicLayoutObject);
				}
				else if (gridRender == GridRenderEnum.GxFlowLayout)
				{
					if (BaseElement.Type == "LayoutContent")
						PatternDynamicLayoutHelper.UpdateFromDynamicLayoutToGrid(BaseElement);
				}
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			PatternInstanceElement transaction = BaseElement.Parent;
			// An Attributes element is disabled once its parent already holds a LayoutContent
			// child; every other element is enabled.
			if (BaseElement.Type == "Attributes")
			{
				if (transaction.Children.Any(c => c.Type == "LayoutContent"))
					status.State = CommandState.Disabled;
				else
					status.State = CommandState.Enabled;
			}
			else
				status.State = CommandState.Enabled;
		}
		#endregion Public methods
	}
}
