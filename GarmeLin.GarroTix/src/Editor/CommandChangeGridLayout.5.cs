/*
 * Lets the user switch a pattern instance element between a grid render and a dynamic layout.
 * Query enables the command except for an "Attributes" element whose parent also holds a
 * "LayoutContent" child. Exec picks a web form generator from the pattern's root settings, shows
 * SelectGridRenderDialog, and converts the element according to the chosen render and the
 * element's own type.
 */
#region Imports DIRECTIVES

using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using Jalnora.Genexus.Common.Objects;
using System;
using System.Linq;
using Jalnora.Packages.Patterns.Diagrams.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Instructions;
using Jalnora.Common;

#endregion

namespace GarmeLin.GarroTix.Editor
{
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
			bool valid = (true);
			GridRenderEnum type;
			DynamicLayoutDefinition layout;

			while (valid)
			{
				valid = false;
				PatternInstanceElement elementInstance = (PatternInstanceElement)BaseElement;

				//Crear la caja de diálogo
				Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum webControlGenerator;
				// Only the exact value "Responsive Web Design" selects the advanced generator; any
				// other value, including an absent one, falls to the legacy generator.
				if (((Jalnora.Common.Properties.PropertiesObject)(elementInstance.Instance.PatternPart.RootElement.Attributes)).GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
				{
					webControlGenerator = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.SDWEBCOMMON_ADVANCED_ENGINE_WEBFORM_GENERATOR;
				}
				else
				{
					webControlGenerator = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.SDWEBCOMMON_ADVANCED_ENGINE_WEBFORM_GENERATOR_LEGACY;
				}
				// The fourth argument is true when this element is itself "Attributes" or when no
				// child of its parent has that type.
				SelectGridRenderDialog select = new SelectGridRenderDialog(elementInstance.Instance.Model, webControlGenerator, false, elementInstance.Type == "Attributes" || elementInstance.Parent.Children.All(c => c.Type != "Attributes"), true);

				// Any dialog result other than OK leaves the element unchanged.
				if (select.ShowDialog() == DialogResult.OK)
				{
					type = select.GridRenderEnum;
					layout = select.SelectedLayout;

					// Extensible properties means a dynamic layout: a "LayoutContent" element is
					// moved to the newly chosen layout, an "Attributes" element is converted from
					// a grid, and other element types are left as they are.
					if (type == GridRenderEnum.ExtensibleProperties)
					{
						if (elementInstance.Type == "LayoutContent")
						{
							elementInstance.UdpateFromDynamicLayoutToDynamicLayout(layout.DynamicLayoutObject);
						}
						else
						{
							if (elementInstance.Type == "Attributes")
							{
								elementInstance.UpdateFromGridToDynamicLayout(layout.DynamicLayoutObject);
							}
						}
					}
					else
					{
						// A grid choice changes only a "LayoutContent" element; for any other
						// element type, as for any other render value, nothing happens.
						if (select.GridRenderEnum == GridRenderEnum.Grid)
						{
							if (elementInstance.Type == "LayoutContent")
							{
								elementInstance.UpdateFromDynamicLayoutToGrid();
							}
						}
					} 
				}

				return;
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			PatternInstanceElement elementInstance = (PatternInstanceElement)BaseElement;
			PatternInstanceElement parent = elementInstance.Parent;

			// Converting is blocked for an "Attributes" element while a sibling "LayoutContent"
			// exists; every other case is explicitly enabled.
			if (elementInstance.Type == "Attributes" && parent.Children.Any(c => c.Type == "LayoutContent"))
				status.State = CommandState.Disabled;
			else
				status.State = CommandState.Enabled;
	
		}
	}
}
