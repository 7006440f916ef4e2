/*
 * Lets a pattern editor element switch between a dynamic-layout rendering and a plain grid of
 * attributes. Exec shows a selection dialog whose generator comes from the instance's
 * webFormDefaults property. It then either points a layout-content element at the chosen dynamic
 * layout, or swaps a LayoutContent element for an attributes element filled from the related
 * transaction's structure root. Query turns the command off for an Attributes element that already
 * has a LayoutContent sibling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandChangeGridLayout : PatternEditorCommand
    {
        public override string Text => Messages.CmdChangeGridLayout;

        public override void Exec(CommandData cmdData)
        {
            var baseElement = (PatternInstanceElement) BaseElement;
            // Reads webFormDefaults from the pattern part's root element, so every element in the
            // instance gets the same generator choice.
            var webFormDefaults = ((PropertiesObject) baseElement.Instance.PatternPart.RootElement.Attributes)
                .GetPropertyValue<string>("webFormDefaults");
            // ResponsiveWeb is chosen only when the value is exactly "Responsive Web Design"; any
            // other value, null included, gives NormalWeb. The fourth argument is true when this
            // element is Attributes or when no sibling is an Attributes element.
            var configurationDialog = new SelectGridRenderDialog(baseElement.Instance.Model,
                webFormDefaults == "Responsive Web Design"
                    ? WebFormGenerators_Enum.ResponsiveWeb
                    : WebFormGenerators_Enum.NormalWeb, false, baseElement.Type == "Attributes" ||
                                                               baseElement.Parent.Children.All(c =>
                                                                   c.Type != "Attributes"), true);
            configurationDialog.ShowDialog();
            // Cancelling or closing the dialog leaves the instance untouched.
            if (configurationDialog.DialogResult != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // The cast assumes the dialog always returns a DynamicLayoutDefinition as its selected
            // layout.
            var dynamicLayoutDefinition = (DynamicLayoutDefinition) configurationDialog.SelectedLayout;
            var gridRender = configurationDialog.GridRenderEnum;
            if (gridRender == GridRenderEnum.LayoutContent)
            {
                PatternInstanceElement topLayoutElement = null;
                if (baseElement.Type == "LayoutContent")
                {
                    topLayoutElement = baseElement;
                    topLayoutElement.Attributes.SetPropertyValue("dynamicLayoutReference",
                        dynamicLayoutDefinition.DynamicLayoutObject);
                    topLayoutElement.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
                    PatternDynamicLayoutHelper.UpdateLayoutContent(topLayoutElement);
                }
                else if (baseElement.Type == "Attributes")
                {
                    var parent = baseElement.Parent;
                    // The Attributes element is replaced by a new layoutContent child of the same
                    // parent, and the statements below configure that new child.
                    parent.Children.Remove(baseElement);
                    topLayoutElement = parent.Children.AddNewElement("layoutContent");
                }

                // This runs after either branch, so a LayoutContent element gets the same
                // reference and -1 written again and is updated a second time.
                topLayoutElement.Attributes.SetPropertyValue("dynamicLayoutReference",
                    dynamicLayoutDefinition.DynamicLayoutObject);
                topLayoutElement.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
                PatternDynamicLayoutHelper.UpdateLayoutContent(topLayoutElement);
            }
            else if (gridRender == GridRenderEnum.Grid && baseElement.Type == "LayoutContent")
            {
                var parent = baseElement.Parent;
                parent.Children.Remove(baseElement);
                var allAttributesElement = parent.Children.AddNewElement("attributes");
                var structureRoot = ESResolversHelper.FindRelatedTransaction(parent).Structure.Root;
                // If any root-level attribute is a description attribute, only description
                // attributes get the toggle flags. Otherwise only the first attribute does: for
                // attributes A, B and C with no description attribute, A gets true and B and C get
                // false.
                var needToggleAttribute = structureRoot.Attributes.Any(att => att.IsDescriptionAttribute);
                var checkToggleAtt = true;

                foreach (TransactionAttribute att in structureRoot.Attributes)
                {
                    var attributeElement = allAttributesElement.Children.AddNewElement("attribute");
                    var isToggleAttribute = needToggleAttribute ? att.IsDescriptionAttribute : checkToggleAtt;
                    attributeElement.Attributes.SetPropertyValue("attribute", att.Attribute);
                    attributeElement.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", isToggleAttribute);
                    attributeElement.Attributes.SetPropertyValue("showInExtraSmall", isToggleAttribute);
                    checkToggleAtt = false;
                }
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // The parent is fetched so the element's siblings can be checked for an existing
            // LayoutContent.
            PatternInstanceElement reference = ((PatternInstanceElement) BaseElement).Parent;
            if (((PatternInstanceElement) BaseElement).Type == "Attributes" &&
                reference.Children.Any(c => c.Type == "LayoutContent")) {
                status.State = CommandState.Disabled;
                return;
            }

            status.State = CommandState.Enabled;
        }
    }
}
