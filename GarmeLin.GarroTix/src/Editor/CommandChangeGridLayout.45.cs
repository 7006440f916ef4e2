/*
 * Lets the user switch a pattern instance element between a plain attribute grid and a dynamic
 * layout. Exec shows SelectGridRenderDialog, then acts on both the chosen render and the type of
 * BaseElement. A dynamic layout choice points a "LayoutContent" element at the picked layout, or
 * replaces an "Attributes" element with a new "layoutContent" child. A grid choice replaces a
 * "LayoutContent" element with an "attributes" list built from the related transaction's root
 * attributes. Cancelling the dialog leaves the instance untouched.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandChangeGridLayout : PatternEditorCommand
    {
        public override string Text
        {
            get { return Messages.CmdChangeGridLayout; }
        }

        public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
        {
            bool layoutChanged = true;
            GridRenderEnum selectedRender = GridRenderEnum.Grid;
            DynamicLayoutDefinition dynamicLayoutDefinition = null;

            // The generator passed to the dialog depends on the root element's webFormDefaults
            // property. Any value other than the exact text "Responsive Web Design" selects
            // PreviousVersionsCompatible.
            bool isRdw = BaseElement.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design";
            WebFormGenerators_Enum generator = isRdw ? WebFormGenerators_Enum.ResponsiveWebDesign : WebFormGenerators_Enum.PreviousVersionsCompatible;

            SelectGridRenderDialog dialog = new SelectGridRenderDialog(BaseElement.Instance.Model, generator, false, true, true);
            dialog.ShowDialog();
            if (dialog.DialogResult == DialogResult.OK)
            {
                layoutChanged = true;
                dynamicLayoutDefinition = dialog.SelectedLayout;
                selectedRender = dialog.GridRenderEnum;
            }
            else
            {
                layoutChanged = false;
            }

            // Any dialog result other than OK ends the command here, with no changes.
            if (!layoutChanged)
                return;

            if (selectedRender == GridRenderEnum.DynamicLayout)
            {
                PatternInstanceElement dynamicLayout = null;
                // A "LayoutContent" element is edited in place rather than replaced.
                if (BaseElement.Type == "LayoutContent")
                {
                    dynamicLayout = BaseElement;
                    dynamicLayout.Attributes.SetPropertyValue("dynamicLayoutReference", dynamicLayoutDefinition.DynamicLayoutObject);
                    dynamicLayout.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
                    PatternDynamicLayoutHelper.UpdateLayoutContent(dynamicLayout);
                }
                else if (BaseElement.Type == "Attributes")
                {
                    // An "Attributes" element is detached from its parent and a new
                    // "layoutContent" child takes its place. The reference and version number are
                    // then set on that new element below.
                    PatternInstanceElement parent = BaseElement.Parent;
                    parent.Children.Remove(BaseElement);
                    dynamicLayout = parent.Children.AddNewElement("layoutContent");
                }

                dynamicLayout.Attributes.SetPropertyValue("dynamicLayoutReference", dynamicLayoutDefinition.DynamicLayoutObject);
                dynamicLayout.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
                PatternDynamicLayoutHelper.UpdateLayoutContent(dynamicLayout);
            }
            else if (selectedRender == GridRenderEnum.Grid && BaseElement.Type == "LayoutContent")
            {
                // Switching back to a grid removes the layout element and rebuilds the attribute
                // list from scratch. Each root-level attribute of the transaction, found from the
                // parent, gets one "attribute" child.
                PatternInstanceElement parent = BaseElement.Parent;
                parent.Children.Remove(BaseElement);

                PatternInstanceElement attributesProperty = parent.Children.AddNewElement("attributes");
                Transaction relatedTransaction = ResolversHelper.FindRelatedTransaction(parent);

                // When any root attribute is a description attribute, only description attributes
                // are flagged; otherwise only the first attribute is.
                bool showGridThumbnail = relatedTransaction.Structure.Root.Attributes.Any(att => att.IsDescriptionAttribute);

                bool isFirst = true;
                foreach (TransactionAttribute att in relatedTransaction.Structure.Root.Attributes)
                {
                    PatternInstanceElement attributeProperty = attributesProperty.Children.AddNewElement("attribute");

                    // Both flags follow one rule. With root attributes Id, Name (description) and
                    // Price, only Name gets true; with no description attribute, only Id does.
                    bool showInXS = showGridThumbnail ? att.IsDescriptionAttribute : isFirst;
                    bool AllowRuntimeColumnSelection = showGridThumbnail ? att.IsDescriptionAttribute : isFirst;

                    attributeProperty.Attributes.SetPropertyValue("attribute", att.Attribute);
                    attributeProperty.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", AllowRuntimeColumnSelection);
                    attributeProperty.Attributes.SetPropertyValue("showInExtraSmall", showInXS);

                    isFirst = false;
                }
            }
        }
    }
}
