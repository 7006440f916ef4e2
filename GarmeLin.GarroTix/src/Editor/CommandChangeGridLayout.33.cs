/*
 * Lets the user swap a pattern element between a dynamic-layout grid and a plain attribute list.
 * Exec opens a grid-render dialog and then edits the pattern instance tree according to the render
 * type picked. For NodeRecord, it points a layoutContent element at the chosen dynamic layout. For
 * NotSet on a LayoutContent element, it replaces that element with an attributes list built from
 * the root level of the related transaction. Any other outcome leaves the tree unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Layouts;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Structure;
using GarmeLin.GarroTix;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;

using Jalnora.SELDAZO.Common.Utils;
using Artech.Packages.Patterns.Custom;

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
            bool accepted = true;
            GridRenderEnum renderType = GridRenderEnum.NotSet;
            DynamicLayoutDefinition dynamicLayout = null;

            // GXAM is the default; GXNative is used only when the root's webFormDefaults value is
            // exactly "Responsive Web Design".
            WebFormGenerators_Enum formGeneratorProvider = WebFormGenerators_Enum.GXAM;
            if (this.BaseElement.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
                formGeneratorProvider = WebFormGenerators_Enum.GXNative;

            SelectGridRenderDialog dialog = new SelectGridRenderDialog(this.BaseElement.Instance.Model, formGeneratorProvider, false, true, true);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // The "as" cast yields null when the selected layout is not a
                // DynamicLayoutDefinition; the value is only dereferenced in the NodeRecord
                // branch.
                dynamicLayout = dialog.SelectedLayout as DynamicLayoutDefinition;
                renderType = dialog.GridRenderEnum;
            }
            else accepted = false;

            // Cancelling the dialog returns before any element is touched.
            if (!accepted)
                return;

            if (renderType == GridRenderEnum.NodeRecord)
            {
                PatternInstanceElement layoutContentElement = null;
                if (this.BaseElement.Type == "LayoutContent")
                {
                    layoutContentElement = this.BaseElement;
                    layoutContentElement.Attributes.SetPropertyValue("dynamicLayoutReference", dynamicLayout.DynamicLayoutObject);
                    layoutContentElement.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
                    PatternDynamicLayoutHelper.UpdateLayoutContent(layoutContentElement);
                }
                else if (this.BaseElement.Type == "Attributes")
                {
                    // An Attributes element is replaced rather than edited: it is removed from its
                    // parent and a new layoutContent child is added in the same parent.
                    PatternInstanceElement parent = this.BaseElement.Parent;
                    parent.Children.Remove(this.BaseElement);
                    layoutContentElement = parent.Children.AddNewElement("layoutContent");
                }
                // Both paths reach this tail. For a LayoutContent element, the reference, the -1
                // version and the update are applied a second time.
                layoutContentElement.Attributes.SetPropertyValue("dynamicLayoutReference", dynamicLayout.DynamicLayoutObject);
                layoutContentElement.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
                PatternDynamicLayoutHelper.UpdateLayoutContent(layoutContentElement);
            }
            else if (renderType == GridRenderEnum.NotSet && this.BaseElement.Type == "LayoutContent")
            {
                PatternInstanceElement parent = this.BaseElement.Parent;
                parent.Children.Remove(this.BaseElement);
                PatternInstanceElement attributes = parent.Children.AddNewElement("attributes");
                // The cast requires the related object to be a Transaction; only the root level's
                // attributes are copied.
                Transaction transaction = (Transaction)ESResolversHelper.FindRelatedTransaction(parent);
                TransactionLevel root = (TransactionLevel)transaction.Structure.Root;
                // If any description attribute exists, visibility follows that flag; otherwise
                // only the first attribute is flagged.
                bool hasDescriptionAttribute = root.Attributes.Any(att => att.IsDescriptionAttribute);

                bool isFirst = true;
                foreach (TransactionAttribute attribute in root.Attributes)
                {
                    PatternInstanceElement newAttribute = attributes.Children.AddNewElement("attribute");
                    // Example: with Id, Name (description) and Date, only Name gets true for both
                    // flags; with no description attribute, only Id does.
                    bool showInExtraSmall = hasDescriptionAttribute ? attribute.IsDescriptionAttribute : isFirst;
                    bool allowRuntimeColumnSelection = hasDescriptionAttribute ? attribute.IsDescriptionAttribute : isFirst;
                    newAttribute.Attributes.SetPropertyValue("attribute", attribute.Attribute);
                    newAttribute.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", allowRuntimeColumnSelection);
                    newAttribute.Attributes.SetPropertyValue("showInExtraSmall", showInExtraSmall);
                    // Cleared after the first pass, so at most one attribute is flagged through
                    // isFirst.
                    isFirst = false;
                }
            }
        }
    }
}
