/*
 * Lets the user switch a pattern instance element between a dynamic layout and a plain attributes
 * grid, picking the new form in a dialog. Exec derives the generator from the root's
 * webFormDefaults property and shows the dialog. A dynamic grid choice points a LayoutContent
 * element at the chosen layout; an Attributes element is first swapped for a new layoutContent
 * element. A Grid choice on a LayoutContent element replaces it with an attributes list filled
 * from the related transaction's root level. Query hides the command on an Attributes element that
 * already has a LayoutContent sibling.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandChangeGridLayout : PatternEditorCommand
    {
        public override string Text => Resources.Messages.CmdChangeGridLayout;

        public override void Exec(CommandData cmdData)
        {
            PatternInstanceElement patternInstance = (PatternInstanceElement)this.BaseElement;

			// Get the selected dynamic layout
			DynamicLayoutDefinition selectedLayout = null;
			WebFormGenerators_Enum currentGenerator = WebFormGenerators_Enum.GeneXusNative;
			// Only the exact string "Responsive Web Design" selects GeneXus2; any other value,
			// null included, keeps GeneXusNative.
			if (((PropertiesObject)patternInstance.Instance.PatternPart.RootElement.Attributes).GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
				currentGenerator = WebFormGenerators_Enum.GeneXus2;

			// The fourth argument is false only when this element is not Attributes and at least
			// one sibling is.
			SelectGridRenderDialog selectLayoutForm = new SelectGridRenderDialog(patternInstance.Instance.Model, currentGenerator, false, patternInstance.Type == "Attributes" || patternInstance.Parent.Children.All(c => c.Type != "Attributes"), true);
			selectLayoutForm.ShowDialog();

			// Cancelling or closing the dialog leaves the instance untouched.
			if (selectLayoutForm.DialogResult != DialogResult.OK)
				return;
			// If no layout was selected, the ?. accesses below store null as the reference.
			selectedLayout = (DynamicLayoutDefinition)selectLayoutForm.SelectedLayout;
			GridRenderEnum gridRenderEnum = selectLayoutForm.GridRenderEnum;

			if (gridRenderEnum == GridRenderEnum.DynamicGrid)
			{
				// Get an object reference for the dynamic layout parameter
				PatternInstanceElement dynamicLayoutReference = null;
				if (patternInstance.Type == "LayoutContent")
				{
					dynamicLayoutReference = patternInstance;
					dynamicLayoutReference.Attributes.SetPropertyValue("dynamicLayoutReference", selectedLayout?.DynamicLayoutObject);
					dynamicLayoutReference.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
					PatternDynamicLayoutHelper.UpdateLayoutContent(dynamicLayoutReference);
				}
				else if (patternInstance.Type == "Attributes")
				{
					// Replace the attributes with a layout content
					var children = patternInstance.Parent;
					// The Attributes element is removed before the layoutContent element is added
					// under the same parent, so the parent holds the new element instead.
					children.Children.Remove(patternInstance);
					dynamicLayoutReference = children.Children.AddNewElement("layoutContent");
				}

				// Update the Layout
				dynamicLayoutReference.Attributes.SetPropertyValue("dynamicLayoutReference", selectedLayout?.DynamicLayoutObject);
				dynamicLayoutReference.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
				PatternDynamicLayoutHelper.UpdateLayoutContent(dynamicLayoutReference);
				return;
			}

			// Only a Grid choice on a LayoutContent element continues; every other combination
			// returns without change.
			if (gridRenderEnum != GridRenderEnum.Grid || patternInstance.Type != "LayoutContent")
				return;

            // Replace the layout content with an attributes grid
            var children2 = patternInstance.Parent;
            children2.Children.Remove(patternInstance);
            var attrElement = children2.Children.AddNewElement("attributes");

            // The new columns come from the root level of the transaction related to the parent
            // element.
            TransactionLevel tModel = ESResolversHelper.FindRelatedTransaction(children2).Structure.Root;
            var showDescriptions = tModel.Attributes.Any(att => att.IsDescriptionAttribute);
            // Starts true so that, without description attributes, only the first column gets the
            // flags.
            var allowRuntimeColumnSelection = true;
            foreach (var att in tModel.Attributes)
            {
                var child = attrElement.Children.AddNewElement("attribute");
                // Example: for A, B (description), C only B gets true; with no description
                // attribute, A gets true and B and C false.
                var showInExtraSmall = showDescriptions ? att.IsDescriptionAttribute : allowRuntimeColumnSelection;
                var allowRuntimeColumnSelectionCol = showDescriptions ? att.IsDescriptionAttribute : allowRuntimeColumnSelection;
                child.Attributes.SetPropertyValue("attribute", att.Attribute);
                child.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", allowRuntimeColumnSelectionCol);
                child.Attributes.SetPropertyValue("showInExtraSmall", showInExtraSmall);
                allowRuntimeColumnSelection = false;
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            PatternInstanceElement element = (PatternInstanceElement)this.BaseElement;
            // Only an Attributes element can be hidden; every other element type falls through to
            // Enabled.
            if (element.Type == "Attributes")
            {
                var children = element.Parent;
                if (children.Children.Any(c => c.Type == "LayoutContent"))
				{
					status.State = CommandState.Invisible;
					return;
				}                    

            }
            status.State = CommandState.Enabled;
        }
    }
}
