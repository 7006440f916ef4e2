/*
 * Lets the user switch a pattern grid element between a dynamic-layout rendering and a plain
 * attribute list. Exec reads the root element's "webFormDefaults" setting to pick the generator
 * type for the selection dialog, and changes the model only when that dialog returns OK. Choosing
 * a dynamic layout re-points a "LayoutContent" element in place, or swaps an "Attributes" element
 * for a new "layoutContent" child of the same parent. Choosing the default render on a
 * "LayoutContent" element does the reverse and rebuilds an "attributes" list from the related
 * transaction's root level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Architecture.UI.Framework.Editors;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Common;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Dialogs;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.UserInterface;
using Jalnora.Genexus.Common.Types;
using Jalnora.Common.Framework.Commands;
using GarmeLin.GarroTix.Resources;
using Jalnora.Udm.Framework;

namespace GarmeLin.GarroTix.Editor
{
	class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdChangeGridLayout; }
		}

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement baseElement = this.BaseElement as PatternInstanceElement;
			PatternInstanceElement gridElement = null;
			bool gridRender = true;
			GridRenderEnum gridRenderEnum = GridRenderEnum.Default;
			DynamicLayoutDefinition selectedLayout = null;

			Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum generatedType;
			// Only the exact string "Responsive Web Design" selects the responsive generator; any
			// other value falls back to the previous-versions one.
			if (baseElement.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
			{
				generatedType = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.ResponsiveWebDesign;
			}
			else
			{
				generatedType = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.PreviousVersionsCompatible;
			}

			SelectGridRenderDialog wndGridLayout = new SelectGridRenderDialog(baseElement.Instance.Model, generatedType, false, true, true);
			wndGridLayout.ShowDialog();
			// Cancelling or closing the dialog sets gridRender to false, so the check below
			// returns without touching the element tree.
			if (wndGridLayout.DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				gridRender = true;
				selectedLayout = (DynamicLayoutDefinition)wndGridLayout.SelectedLayout;
				gridRenderEnum = wndGridLayout.GridRenderEnum;
			}
			else
			{
				gridRender = false;
			}

			if (!gridRender)
			{
				return;
			}

			if (gridRenderEnum == GridRenderEnum.DynamicLayout)
			{
				gridElement = null;

				if (baseElement.Type == "LayoutContent")
				{
					gridElement = baseElement;
					gridElement.Attributes.SetPropertyValue("dynamicLayoutReference", selectedLayout.DynamicLayoutObject);
					gridElement.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
					PatternDynamicLayoutHelper.UpdateLayoutContent(gridElement);
				}
				else if (baseElement.Type == "Attributes")
				{
					// Delete current attributes, the layout content replaces them
					PatternInstanceElement parentElement = baseElement.Parent as PatternInstanceElement;

					parentElement.Children.Remove(baseElement);
					// The new element goes under the same parent, so it takes the removed
					// element's place in the tree.
					gridElement = parentElement.Children.AddNewElement("layoutContent");
				}

				// Runs for both branches, so a "LayoutContent" element gets these values and the
				// update a second time.
				gridElement.Attributes.SetPropertyValue("dynamicLayoutReference", selectedLayout.DynamicLayoutObject);
				gridElement.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
				PatternDynamicLayoutHelper.UpdateLayoutContent(gridElement);

				return;
			}
			else if (gridRenderEnum == GridRenderEnum.Default && baseElement.Type == "LayoutContent")
			{
				// Delete current LayoutContent, the attributes replace it
				PatternInstanceElement parentElement = baseElement.Parent as PatternInstanceElement;

				// The parent reference is captured first, because baseElement is detached from the
				// tree by this call.
				parentElement.Children.Remove(baseElement);

				PatternInstanceElement attributeListElement = parentElement.Children.AddNewElement("attributes");
				// The new columns come from the root level of the transaction related to the
				// parent, not from the removed layout.
				TransactionLevel level = ESResolversHelper.FindRelatedTransaction(parentElement).Structure.Root;

				bool hasDescriptionAttribute = level.Attributes.Any(att => att.IsDescriptionAttribute);
				bool allowRuntimeConfiguration = true;

				foreach (TransactionAttribute att in level.Attributes)
				{
					PatternInstanceElement attributeElement = attributeListElement.Children.AddNewElement("attribute");
					// With attributes A, B and C where only B is a description attribute, only B
					// gets true for both flags. With no description attribute, only A gets true,
					// because the flag is cleared after the first pass.
					bool showInExtraSmall = hasDescriptionAttribute ? att.IsDescriptionAttribute : allowRuntimeConfiguration;
					bool AllowRuntimeColumnSelection = hasDescriptionAttribute ? att.IsDescriptionAttribute : allowRuntimeConfiguration;

					attributeElement.Attributes.SetPropertyValue("attribute", att.Attribute);
					attributeElement.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", AllowRuntimeColumnSelection);
					attributeElement.Attributes.SetPropertyValue("showInExtraSmall", showInExtraSmall);

					allowRuntimeConfiguration = false;
				}
			}
		}
	}
}
