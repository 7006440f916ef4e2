/*
 * Lets the user pick a grid rendering in a dialog and rewrites the selected pattern instance
 * element to match. Cancelling the dialog leaves the instance unchanged. Choosing a dynamic layout
 * points a layout content element at the chosen layout object, sets its
 * "lastDynamicLayoutStructureVersionNumber" to -1 and refreshes it through
 * PatternDynamicLayoutHelper. An "Attributes" element is first swapped for a new layout content
 * element. Choosing Transaction on a LayoutContent element swaps it for an "attributes" element
 * with one child per root-level attribute of the related transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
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
			GridRenderEnum renderType;

			DynamicLayoutDefinition dynamicLayoutDefinition = null;

			PatternInstanceElement layoutContentElement;

			// The dialog gets AbstractLayout unless the root element's "webFormDefaults" property
			// is exactly "Responsive Web Design". A null value or any other value keeps
			// AbstractLayout.
			WebFormGenerators_Enum webFormGenerator = WebFormGenerators_Enum.AbstractLayout;
			if (this.BaseElement.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
			{
				webFormGenerator = WebFormGenerators_Enum.ResponsiveWebDesign;
			}

			SelectGridRenderDialog SelectGridRenderDialog = new SelectGridRenderDialog(this.BaseElement.Instance.Model, webFormGenerator, false, true, true);
			// Any result other than OK returns here, before the instance is touched, so renderType
			// and dynamicLayoutDefinition are only read once the dialog has assigned them.
			if (SelectGridRenderDialog.ShowDialog() == DialogResult.OK)
			{
				dynamicLayoutDefinition = SelectGridRenderDialog.SelectedLayout;
				renderType = SelectGridRenderDialog.GridRenderEnum;
			}
			else return;

			if (renderType == GridRenderEnum.DynamicLayout)
			{
				layoutContentElement = null;
				if (this.BaseElement.Type == "LayoutContent")
				{
					layoutContentElement = this.BaseElement;
					layoutContentElement.Attributes.SetPropertyValue("dynamicLayoutReference", dynamicLayoutDefinition.DynamicLayoutObject);
					layoutContentElement.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
					PatternDynamicLayoutHelper.UpdateLayoutContent(layoutContentElement);
				}
				else if (this.BaseElement.Type == "Attributes")
				{
					// The "Attributes" element is removed from its parent, and a new
					// "layoutContent" child takes its place. That new element then receives the
					// layout reference and the refresh below.
					PatternInstanceElement patternsInstancesRoot = this.BaseElement.Parent;
					patternsInstancesRoot.Children.Remove(this.BaseElement);
					layoutContentElement = patternsInstancesRoot.Children.AddNewElement("layoutContent");
				}

				layoutContentElement.Attributes.SetPropertyValue("dynamicLayoutReference", dynamicLayoutDefinition.DynamicLayoutObject);
				layoutContentElement.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
				PatternDynamicLayoutHelper.UpdateLayoutContent(layoutContentElement);
			}
			else if (renderType == GridRenderEnum.Transaction && this.BaseElement.Type == "LayoutContent")
			{
				PatternInstanceElement patternsInstancesRoot = this.BaseElement.Parent;
				patternsInstancesRoot.Children.Remove(this.BaseElement);

				PatternInstanceElement transactionElement = patternsInstancesRoot.Children.AddNewElement("attributes");

				// The transaction is resolved from the parent element, after the old child has
				// already been removed from it.
				var Trn = ResolversHelper.FindRelatedTransaction(patternsInstancesRoot);
				var RootLevel = Trn.Structure.Root;
				var Any_Desc = RootLevel.Attributes.Any(att => att.IsDescriptionAttribute == true);
				var allowsRuntimeSC = true;
				foreach (var attribute in RootLevel.Attributes)
				{
					PatternInstanceElement attributeElement = transactionElement.Children.AddNewElement("attribute");
					// If any root attribute is a description attribute, exactly those get true for
					// both flags. Otherwise only the first attribute gets true, because
					// allowsRuntimeSC is cleared at the end of each pass. For example, with A, B
					// (description) and C, only B is true; with no description attribute, only A
					// is true.
					var SMLOnlyAttribute = Any_Desc ? attribute.IsDescriptionAttribute : allowsRuntimeSC;
					var AllowRuntimeSC = Any_Desc ? attribute.IsDescriptionAttribute : allowsRuntimeSC;
					attributeElement.Attributes.SetPropertyValue("attribute", attribute.Attribute);
					attributeElement.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", AllowRuntimeSC);
					attributeElement.Attributes.SetPropertyValue("showInExtraSmall", SMLOnlyAttribute);
					allowsRuntimeSC = false;
				}
			}
		}
	}
}
