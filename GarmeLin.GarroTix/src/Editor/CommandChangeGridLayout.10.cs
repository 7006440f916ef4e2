/*
 * Switches a pattern element between a plain grid and a dynamic layout. Exec picks the form
 * generator from the pattern root's web form default, shows a render selection dialog and, on OK,
 * converts the element according to the chosen render and the element's type. Query disables the
 * command on an Attributes element whose parent also has a LayoutContent child.
 */
using System;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.UI.Framework.Selection;
using Artech.Packages.Patterns.UI;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.UI.Framework.Topics;
using Artech.Architecture.Common.Descriptors;
using Artech.Packages.Patterns;
using System.Windows.Forms;
using LanviRa.Utils.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.ObjectDesigner;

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
			GridRenderEnum gridRender;
            DynamicLayoutDefinition dynamicLayoutDefinition = null;

			// Only the exact value "Responsive Web Design" selects the responsive generator; any
			// other value, including null, falls back to Generic.
			Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum webFormGenerator = ((PropertiesObject)BaseElement.Instance.PatternPart.RootElement.Attributes).GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design" ? Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Responsive : Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Generic;

			// The fourth argument is true when this element is itself the Attributes node or when
			// none of its siblings is one.
			SelectGridRenderDialog dlg = new SelectGridRenderDialog(BaseElement.Instance.Model, webFormGenerator, false, BaseElement.Type == "Attributes" || BaseElement.Parent.Children.All(c => c.Type != "Attributes"), true);

			if (dlg.ShowDialog() == DialogResult.OK)
			{
				dynamicLayoutDefinition = (DynamicLayoutDefinition)dlg.SelectedLayout;
				gridRender = dlg.GridRenderEnum;

				// A cancelled dialog skips this block, and render values other than the two cases
				// below leave the element unchanged.
				switch (gridRender)
				{
					// Outside rendering rebuilds a LayoutContent element from the chosen layout,
					// or turns an Attributes grid into a dynamic layout; other element types are
					// left alone.
					case GridRenderEnum.ResponsiveRenderOutside:
						if (BaseElement.Type == "LayoutContent")
							PatternDynamicLayoutHelper.UdpateFromDynamicLayoutToDynamicLayout(BaseElement, dynamicLayoutDefinition.DynamicLayoutObject);
						else if (BaseElement.Type == "Attributes")
                            PatternDynamicLayoutHelper.UpdateFromGridToDynamicLayout(BaseElement, dynamicLayoutDefinition.DynamicLayoutObject);
						break;

					// Only a LayoutContent element is converted back to a grid, and the selected
					// layout is not used on this path.
					case GridRenderEnum.NoResponsive:
						if (BaseElement.Type == "LayoutContent")
							PatternDynamicLayoutHelper.UpdateFromDynamicLayoutToGrid(BaseElement);
						break;
				}
			}
		}


		public override void Query(CommandData cmdData, CommandStatus status)
		{
			PatternInstanceElement patternObject;

			patternObject = (PatternInstanceElement)BaseElement.Parent;

			if (BaseElement.Type == "Attributes" && patternObject.Children.Any(c => c.Type == "LayoutContent"))
				status.State = CommandState.Disabled;
			else
				status.State = CommandState.Enabled;
		}

    }
}
