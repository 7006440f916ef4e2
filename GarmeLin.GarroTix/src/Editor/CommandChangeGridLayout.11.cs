/*
 * Lets the user switch a pattern instance element between a plain grid and a dynamic layout. Exec
 * picks the web form generator from the root element's webFormDefaults property and shows
 * SelectGridRenderDialog. It then passes the element to a PatternDynamicLayoutHelper conversion
 * chosen by the element's type and the render the user picked. Query disables the command on an
 * Attributes element whose parent already holds a LayoutContent child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Constants;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Description;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Properties;
using Artech.Common.Helpers.Encodings;
using Artech.Common.Helpers.Errors;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Collections;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Opener;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebFormGenerators;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Artech.Common;

namespace GarmeLin.GarroTix.Editor
{
	class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text => Resources.Messages.CmdChangeGridLayout;

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement element = (PatternInstanceElement)base.BaseElement;
			string elementType = (string)element.Type;

			GridRenderEnum gridRender = GridRenderEnum.Grid;
			DynamicLayoutDefinition dynamicLayout = null;

			// Only the exact text "Responsive Web Design" counts as responsive. Any other value,
			// null included, selects the New generator instead of Bootstrap.
			string v = (string)((PropertiesObject)element.Instance.PatternPart.RootElement.Attributes).GetPropertyValue<string>("webFormDefaults");
			bool rwd = v == "Responsive Web Design";

			WebFormGenerators_Enum webFormGenerators_Enum = rwd ? WebFormGenerators_Enum.Bootstrap : WebFormGenerators_Enum.New;
			// Dynamic layout is offered for an Attributes element. For any other element it is
			// offered only when none of its parent's children is of type Attributes, so a
			// LayoutContent element beside an Attributes sibling gets false.
			bool allowDynamicLayout = elementType == "Attributes"
				|| ((IEnumerable<PatternInstanceElement>)element.Parent.Children).All((PatternInstanceElement c) => (string)c.Type != "Attributes");
			var selectGridRender = new SelectGridRenderDialog((KBModel)element.Instance.Model, webFormGenerators_Enum, false, allowDynamicLayout, true);

			selectGridRender.ShowDialog();
			// Cancel, or any other result than OK, ends the command with the element unchanged.
			if (selectGridRender.DialogResult != DialogResult.OK)
			{
				return;
			}

			// Both choices are read only after OK. When Grid is chosen, dynamicLayout is taken but
			// never used.
			dynamicLayout = (DynamicLayoutDefinition)selectGridRender.SelectedLayout;
			gridRender = selectGridRender.GridRenderEnum;

			// Exactly three pairs convert anything. Dynamic layout on LayoutContent swaps one
			// layout for another. Dynamic layout on Attributes turns the grid into a layout. Grid
			// on LayoutContent turns the layout back into a grid. Every other type and render pair
			// falls through and does nothing.
			if (gridRender == GridRenderEnum.DynamicLayout)
			{
				if (elementType == "LayoutContent")
				{
					PatternDynamicLayoutHelper.UdpateFromDynamicLayoutToDynamicLayout(element, (KBObjectReference)dynamicLayout.DynamicLayoutObject);
					return;
				}
				if (elementType == "Attributes")
				{
					PatternDynamicLayoutHelper.UpdateFromGridToDynamicLayout(element, (KBObjectReference)dynamicLayout.DynamicLayoutObject);
					return;
				}
			}
			else if (gridRender == GridRenderEnum.Grid)
			{
				if (elementType == "LayoutContent")
				{
					PatternDynamicLayoutHelper.UpdateFromDynamicLayoutToGrid(element);
				}
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			PatternInstanceElement parent = (PatternInstanceElement)((PatternInstanceElement)base.BaseElement).Parent;
			// An Attributes element is disabled once any LayoutContent child exists under its
			// parent. Every other element, a LayoutContent one included, is enabled.
			if ((string)((PatternInstanceElement)base.BaseElement).Type == "Attributes"
				&& ((IEnumerable<PatternInstanceElement>)parent.Children).Any((PatternInstanceElement c) => (string)c.Type == "LayoutContent"))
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
