/*
 * Editor command that switches a pattern instance's grid between a dynamic layout and a static
 * attribute list. The user chooses the render mode in SelectGridRenderDialog, which is configured
 * from the pattern's webFormDefaults setting. A Dynamic choice leaves a layoutContent element
 * pointing at the chosen dynamic layout and refreshes it through PatternDynamicLayoutHelper. A
 * Static choice on a LayoutContent element replaces it with an "attributes" element built from the
 * related transaction's root level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using GarmeLin.GarroTix;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;


namespace GarmeLin.GarroTix.Editor
{
    internal class CommandChangeGridLayout : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return Resources.Messages.CmdChangeGridLayout;
            }
        }

        public override void Exec(CommandData cmdData)
        {
            DynamicLayoutDefinition dynamicLayout = null;

            // The dialog gets default(WebFormGenerators_Enum) only when webFormDefaults is exactly
            // "Responsive Web Design". Any other value, including a different case, gives
            // WEBPANEL_GX.
            WebFormGenerators_Enum webFormEnum = (((PropertiesObject)this.BaseElement.Instance.PatternPart.RootElement.Attributes).GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design") ? default(WebFormGenerators_Enum) : WebFormGenerators_Enum.WEBPANEL_GX;
            SelectGridRenderDialog dlg = new SelectGridRenderDialog(this.BaseElement.Instance.Model, webFormEnum, false);

            // Cancelling returns before any element is changed, so the instance tree is modified
            // only after the user confirms.
            if (dlg.ShowDialog() != DialogResult.OK)
                return;

            // SelectedLayout is cast before the render mode is checked. Its DynamicLayoutObject is
            // read only in the Dynamic branch.
            dynamicLayout = (DynamicLayoutDefinition)dlg.SelectedLayout;
            GridRenderEnum layout = dlg.GridRenderEnum;

            if (layout == GridRenderEnum.Dynamic)
            {
                PatternInstanceElement layoutContent = null;
                if (this.BaseElement.Type == "LayoutContent")
                {
                    layoutContent = (PatternInstanceElement)this.BaseElement;
                    layoutContent.Attributes.SetPropertyValue("dynamicLayoutReference", dynamicLayout.DynamicLayoutObject);
                    layoutContent.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
                    PatternDynamicLayoutHelper.UpdateLayoutContent(layoutContent);
                }
                else if (this.BaseElement.Type == "Attributes")
                {
                    // An Attributes element is removed and a new layoutContent child is added
                    // under the same parent. The code after this block then gives it the layout
                    // reference and refreshes it.
                    var parent = this.BaseElement.Parent;
                    parent.Children.Remove((PatternInstanceElement)this.BaseElement);

                    layoutContent = parent.Children.AddNewElement("layoutContent");
                }

                // The reference is set and the version number reset to -1 before
                // UpdateLayoutContent runs, so the helper sees the new layout.
                layoutContent.Attributes.SetPropertyValue("dynamicLayoutReference", dynamicLayout.DynamicLayoutObject);
                layoutContent.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
                PatternDynamicLayoutHelper.UpdateLayoutContent(layoutContent);
                return;
            }

            // Static does something only when the current element is LayoutContent. Static on an
            // Attributes element, or any other render value, makes no change.
            if (layout == GridRenderEnum.Static && this.BaseElement.Type == "LayoutContent")
            {
                var element = (PatternInstanceElement)this.BaseElement;
                var parent = element.Parent;
                parent.Children.Remove(element);

                var attributes = parent.Children.AddNewElement("attributes");

                // The grid columns come from the root level of the transaction that
                // ResolversHelper finds for the parent element.
                TransactionLevel root = ResolversHelper.FindRelatedTransaction(parent).Structure.Root;
                bool hasDescriptionAttributes = root.Attributes.Any(att => att.IsDescriptionAttribute);
                bool first = true;
                foreach (var attribute in root.Attributes)
                {
                    var item = attributes.Children.AddNewElement("attribute");

                    // Each column gets the same value for both flags. If the root has attributes A
                    // and B and only B is a description attribute, B gets true and A gets false.
                    // If there are no description attributes, only the first attribute gets true.
                    bool showInExtraSmall = hasDescriptionAttributes ? attribute.IsDescriptionAttribute : first;
                    bool allowRuntimeColumnSelection = hasDescriptionAttributes ? attribute.IsDescriptionAttribute : first;

                    item.Attributes.SetPropertyValue("attribute", attribute.Attribute);
                    item.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", allowRuntimeColumnSelection);
                    item.Attributes.SetPropertyValue("showInExtraSmall", showInExtraSmall);
                    first = false;
                }
            }
        }
    }
}
