/*
 * Offers an editor command that switches a pattern element between grid rendering and
 * dynamic-layout rendering. Exec reads the root element's "webFormDefaults" to choose a form
 * generator and passes it to a selection dialog. It then sends the chosen render kind and the
 * element's Type to the matching PatternDynamicLayoutHelper conversion. Query disables the command
 * on an "Attributes" element whose parent already has a "LayoutContent" child.
 */
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;

using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Errors;
using Artech.Common.Properties;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Enumerations;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Properties;

using GeneXus.Utils;

using Artech.Packages.Patterns.Helpers;
using System.Linq;
using Artech.Genexus.Common;
using GarmeLin.GarroTix.Resources;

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
			// Only the exact string "Responsive Web Design" selects ResponsiveDesign; any other
			// value, null included, gives OldBootstrap.
			WebFormGenerators_Enum webFormGenerator = BaseElement.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design" ? 
				WebFormGenerators_Enum.ResponsiveDesign : 
				WebFormGenerators_Enum.OldBootstrap;

			// The fourth argument is true when this element is itself "Attributes" or when no
			// sibling under the same parent is. For example, a "LayoutContent" element with an
			// "Attributes" sibling passes false.
			SelectGridRenderDialog selector = new SelectGridRenderDialog(BaseElement.Instance.Model,
				webFormGenerator,
				false,
				(BaseElement.Type == "Attributes") || BaseElement.Parent.Children.All( c => c.Type != "Attributes"),
				true
				);

			// Cancel or any other non-OK result leaves the element unchanged.
			if (selector.ShowDialog() != DialogResult.OK)
				return;

			DynamicLayoutDefinition selectedLayoutDefinition = selector.SelectedLayout;
			GridRenderEnum gridRenderEnum = selector.GridRenderEnum;

			// Only "LayoutContent" and "Attributes" elements are converted. Any other Type, or
			// choosing Grid on an "Attributes" element, changes nothing.
			if (gridRenderEnum == GridRenderEnum.DynamicLayout)
			{
				if (BaseElement.Type == "LayoutContent")
					PatternDynamicLayoutHelper.UdpateFromDynamicLayoutToDynamicLayout(BaseElement, selectedLayoutDefinition.DynamicLayoutObject);
				else if (BaseElement.Type == "Attributes")
					PatternDynamicLayoutHelper.UpdateFromGridToDynamicLayout(BaseElement, selectedLayoutDefinition.DynamicLayoutObject);
			}
			else if (gridRenderEnum == GridRenderEnum.Grid)
			{
				if (BaseElement.Type == "LayoutContent")
					PatternDynamicLayoutHelper.UpdateFromDynamicLayoutToGrid(BaseElement);
			}

		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			PatternInstanceElement patternInstanceElement = BaseElement.Parent;

			// Uses the same "Attributes"/"LayoutContent" sibling test as Exec's dialog argument.
			// In every other case the command is enabled.
			if ((BaseElement.Type == "Attributes") &&
				patternInstanceElement.Children.Any(c => c.Type == "LayoutContent"))
			{
				status.State = CommandState.Disabled;
				return;
			}

			status.State = CommandState.Enabled;
		}


	}
}
