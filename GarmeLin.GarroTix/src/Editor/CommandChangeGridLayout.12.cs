/*
 * Lets the user switch a pattern instance grid between a classic table and a dynamic layout. Exec
 * reads the root element's webFormDefaults property to choose the generator passed to the render
 * dialog. It shows the dialog, then converts the current element according to its type and the
 * chosen render. Query decides whether the command is shown, enabled or disabled from the
 * element's type and its siblings.
 */
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Language;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using System;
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
			// These defaults are overwritten from the dialog before they are read, so they only
			// matter if that flow changes.
			GridRenderEnum selectedRender = GridRenderEnum.ClassicTableRender;
			DynamicLayoutDefinition selectedLayout = null;

			WebFormGenerators_Enum webFormGenerator = WebFormGenerators_Enum.PreviousVersionsCompatible;
			// Only the exact text "Responsive Web Design" selects the responsive generator; any
			// other value, including null, keeps PreviousVersionsCompatible.
			string webFormDefaultsProperty = ((PropertiesObject)BaseElement.Instance.PatternPart.RootElement.Attributes).GetPropertyValue<string>("webFormDefaults");
			if (webFormDefaultsProperty == "Responsive Web Design")
			{
				webFormGenerator = WebFormGenerators_Enum.ResponsiveWebDesign;
			}

			// True when the element is itself Attributes or no sibling is Attributes; for example,
			// a LayoutContent with an Attributes sibling yields false.
			bool noAttributesSibling = BaseElement.Type == "Attributes" || BaseElement.Parent.Children.All(c => c.Type != "Attributes");
			SelectGridRenderDialog dialog = new SelectGridRenderDialog(BaseElement.Instance.Model, webFormGenerator, false, noAttributesSibling, true);
			// Cancel or any other non-OK result returns before any element is modified.
			if (dialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}

			selectedLayout = dialog.SelectedLayout;
			selectedRender = dialog.GridRenderEnum;

			// For a dynamic layout, a LayoutContent element is moved to the chosen layout and an
			// Attributes grid is converted into it; other element types are left untouched.
			if (selectedRender == GridRenderEnum.DynamicLayout)
			{
				if (BaseElement.Type == "LayoutContent")
				{
					PatternDynamicLayoutHelper.UdpateFromDynamicLayoutToDynamicLayout(BaseElement, selectedLayout.DynamicLayoutObject);
				}
				else if (BaseElement.Type == "Attributes")
				{
					PatternDynamicLayoutHelper.UpdateFromGridToDynamicLayout(BaseElement, selectedLayout.DynamicLayoutObject);
				}
			}
			else if (selectedRender == GridRenderEnum.ClassicTableRender)
			{
				if (BaseElement.Type == "LayoutContent")
				{
					PatternDynamicLayoutHelper.UpdateFromDynamicLayoutToGrid(BaseElement);
				}
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			PatternInstanceElement parent = BaseElement.Parent;

			// An Attributes element beside a LayoutContent is shown but disabled; other Attributes
			// and LayoutContent elements enable the command, and every other element hides it.
			if (BaseElement.Type == "Attributes" && parent.Children.Any(c => c.Type == "LayoutContent"))
			{
				status.State = CommandState.Disabled;
				return;
			}
			if (BaseElement.Type == "Attributes" || BaseElement.Type == "LayoutContent")
			{
				status.State = CommandState.Enabled;
				return;
			}
			status.State = CommandState.Invisible;
		}
	}
}
