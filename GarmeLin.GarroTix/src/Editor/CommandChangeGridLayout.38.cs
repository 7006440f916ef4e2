/*
 * Lets the user switch a pattern element's grid between a dynamic layout and a compact attribute
 * list. Exec picks the web form generator from the root element's webFormDefaults, shows
 * SelectGridRenderDialog, and acts only when the dialog returns OK. A dynamic layout choice points
 * a LayoutContent element, or a new one that replaces an Attributes element, at the chosen layout
 * and refreshes its controls. A compact choice replaces a LayoutContent element with attributes
 * taken from the related transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Properties;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandChangeGridLayout : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
				return GarmeLin.GarroTix.Resources.Messages.CmdChangeGridLayout;
            }
        }

        public override void Exec(CommandData cmdData)
        {
            bool cancel = false;
            DynamicLayoutDefinition dlDefinition = null;

            // Compact is only a starting value: the dialog's choice replaces it before use,
            // because a cancelled dialog returns first.
            GridRenderEnum gridRender = GridRenderEnum.Compact;

			//Create the Dialog to ask for Layout to use
			PatternInstanceElement rootElement = ((PatternBase)this.BaseElement.Instance).PatternPart.RootElement;
			WebFormGenerators_Enum webFormGenerator;
			// Only the exact text "Responsive Web Design" selects the responsive generator; any
			// other value falls back to PreviousVersionsCompatible.
			if (rootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
				webFormGenerator = WebFormGenerators_Enum.ResponsiveWebDesign;
			else
				webFormGenerator = WebFormGenerators_Enum.PreviousVersionsCompatible;

			SelectGridRenderDialog dialog = new SelectGridRenderDialog(this.BaseElement.Instance.Model, webFormGenerator, false, true, true);
			dialog.ShowDialog();
			// Any result other than OK leaves the instance untouched.
			if (dialog.DialogResult != DialogResult.OK)
			{
				cancel = true;
			}
			else
			{
				// The selected layout is cast to DynamicLayoutDefinition, so the dialog must
				// return that type here.
				dlDefinition = (DynamicLayoutDefinition)dialog.SelectedLayout;
				gridRender = dialog.GridRenderEnum;
			}

			if (cancel)
				return;

			if (gridRender == GridRenderEnum.DynamicLayout)
			{
				PatternInstanceElement layoutContentElement = null;
				if (this.BaseElement.Type == "LayoutContent")
				{
					layoutContentElement = this.BaseElement;
					layoutContentElement.Attributes.SetPropertyValue("dynamicLayoutReference", dlDefinition.DynamicLayoutObject);
					layoutContentElement.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
					PatternDynamicLayoutHelper.UpdateLayoutContent(layoutContentElement);
				}
				else if (this.BaseElement.Type == "Attributes")
				{
					PatternInstanceElement parentElement = this.BaseElement.Parent;
					// The Attributes element is removed and a fresh layoutContent child is added
					// to the same parent, which the lines below then configure.
					parentElement.Children.Remove(this.BaseElement);
					layoutContentElement = parentElement.Children.AddNewElement("layoutContent");
				}

				layoutContentElement.Attributes.SetPropertyValue("dynamicLayoutReference", dlDefinition.DynamicLayoutObject);
				layoutContentElement.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
				//Update the layout content controls
				PatternDynamicLayoutHelper.UpdateLayoutContent(layoutContentElement);
			}
			else if (gridRender == GridRenderEnum.Compact && this.BaseElement.Type == "LayoutContent")
			{
				//Replace the layout content by the transaction attributes
				PatternInstanceElement parentElement = this.BaseElement.Parent;
				parentElement.Children.Remove(this.BaseElement);
				PatternInstanceElement attributesElement = parentElement.Children.AddNewElement("attributes");
				// The columns come from the root level of the transaction that is resolved from
				// the parent element.
				TransactionLevel level = ESResolversHelper.FindRelatedTransaction(parentElement).Structure.Root;
				bool useLongDescription = level.Attributes.Any(att => att.IsDescriptionAttribute);
				bool setShowInExtraSmall = true;

				foreach (TransactionAttribute tranAtt in level.Attributes)
				{
					PatternInstanceElement attribute = attributesElement.Children.AddNewElement("attribute");
					// Example: with no description attribute, three attributes get true, false,
					// false, because setShowInExtraSmall is cleared after the first pass; if any
					// description attribute exists, each flag copies that attribute's
					// IsDescriptionAttribute.
					bool showInExtraSmall = useLongDescription ? tranAtt.IsDescriptionAttribute : setShowInExtraSmall;
					bool isDescriptionAtt = useLongDescription ? tranAtt.IsDescriptionAttribute : setShowInExtraSmall;
					attribute.Attributes.SetPropertyValue("attribute", tranAtt.Attribute);
					attribute.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", isDescriptionAtt);
					attribute.Attributes.SetPropertyValue("showInExtraSmall", showInExtraSmall);
					setShowInExtraSmall = false;
				}
			}
		}
	}
}
