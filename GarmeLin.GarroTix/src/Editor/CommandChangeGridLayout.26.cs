/*
 * Switches a pattern instance element between layout content tied to a dynamic layout and a plain
 * attribute list, as picked in a grid render dialog. Exec uses the root element's web form default
 * to choose the generator the dialog is built with, then applies the selected render mode. Apart
 * from layout content that stays horizontal, each change removes the selected element from its
 * parent and adds a new child in its place. Query decides whether the command is offered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Parts;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using GarmeLin.GarroTix.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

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
            // Only the exact value "Responsive Web Design" picks the React generator; any other
            // value, null included, falls back to the .NET generator.
            WebFormGenerators_Enum webFormGenerator = (((PatternBasePart)BaseElement.Instance.PatternPart).RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design") ?
                WebFormGenerators_Enum.ReactWebFormGenerator : WebFormGenerators_Enum.DotnetWebFormGenerator;
            // The fourth argument is true when the element is itself an attribute list or when
            // none of its siblings is one.
            SelectGridRenderDialog selectMasterDialog = new SelectGridRenderDialog(BaseElement.Instance.Model, webFormGenerator, false, BaseElement.Type == "Attributes"
                || BaseElement.Parent.Children.All(c => c.Type != "Attributes"), true);
            GridRenderEnum value;
            DynamicLayoutDefinition newDynamicLayout = null;
            // A cancelled dialog returns before anything in the element tree is touched.
            if (selectMasterDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                newDynamicLayout = selectMasterDialog.SelectedLayout;
            }
            else
                return;

            value = selectMasterDialog.GridRenderEnum;

            if(value == GridRenderEnum.Horizontal)
            {
                PatternInstanceElement attributes = null;
                if (BaseElement.Type == "LayoutContent")
                {
                    attributes = BaseElement;

                    attributes.Attributes.SetPropertyValue("dynamicLayoutReference", newDynamicLayout.DynamicLayoutObject);
                    attributes.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
                    PatternDynamicLayoutHelper.UpdateLayoutContent(attributes);
                }
                else if (BaseElement.Type == "Attributes")
                {
                    // The parent is kept in a local before the removal because the replacement
                    // layout content is added under it.
                    PatternInstanceElement parent = BaseElement.Parent;
                    parent.Children.Remove(BaseElement);
                    attributes = parent.Children.AddNewElement("layoutContent");
                }

                attributes.Attributes.SetPropertyValue("dynamicLayoutReference", newDynamicLayout.DynamicLayoutObject);
                attributes.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
                PatternDynamicLayoutHelper.UpdateLayoutContent(attributes);
            }
            else if (value == GridRenderEnum.Vertical && BaseElement.Type == "LayoutContent") 
            {
                // Vertical is applied only to layout content; an attribute list that is set to
                // vertical is left as it is.
                PatternInstanceElement parent = BaseElement.Parent;
                parent.Children.Remove(BaseElement);

                PatternInstanceElement attributes = parent.Children.AddNewElement("attributes");

                // The new columns come from the root level of the transaction related to the
                // parent, in that level's attribute order.
                TransactionLevel rootStruct = ESResolversHelper.FindRelatedTransaction(parent).Structure.Root;

                bool hasDescAtt = rootStruct.Attributes.Any(att => att.IsDescriptionAttribute);

                bool bShowInSmall = true;

                foreach (TransactionAttribute att in rootStruct.Attributes)
                {
                    PatternInstanceElement tmp = attributes.Children.AddNewElement("attribute");
                    tmp.Attributes.SetPropertyValue("attribute", att.Attribute);
                    // When a description attribute exists, both flags mark exactly the description
                    // attributes: for Id, Name (description) and Date, only Name is true. Without
                    // one, only the first attribute is true.
                    tmp.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", (hasDescAtt? att.IsDescriptionAttribute: bShowInSmall));
                    tmp.Attributes.SetPropertyValue("showInExtraSmall", (hasDescAtt ? att.IsDescriptionAttribute : bShowInSmall));
                    // Cleared after the first pass, so later attributes get false in the case
                    // without a description attribute.
                    bShowInSmall = false;
                }
            }
        }

        /// <summary>
        /// Only an attribute list or layout content whose parent also holds a LayoutContent child
        /// enables this command.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // The parent's children include the element itself, so a selected LayoutContent always
            // passes the next check, while an attribute list needs a LayoutContent sibling.
            PatternInstanceElement source = (PatternInstanceElement)BaseElement.Parent;

            if (!source.Children.Any(c => c.Type == "LayoutContent"))
            {
                status.State = CommandState.Disabled;
                return;
            }

            if (BaseElement.Type == "Attributes" || BaseElement.Type == "LayoutContent")
            {
                status.State = CommandState.Enabled;
            }
            else
            {
                status.State = CommandState.Disabled;
            }

        }
    }

}
