/*
 * Defines one tab page as a node in the web panel designer tree. Its Description and
 * ResponsiveSizes properties get defaults and visibility from attribute-declared resolvers, which
 * call back into GetDefaultValue and IsVisibleProperty by property name. The child types it
 * accepts and the commands it offers depend on whether it sits inside a FiltersNode or an
 * AttributesNode. Form output is built by WebFormHelper into a StringBuilder: GetWebForm writes
 * the plain form section and GetAbstractWebForm writes the responsive layout.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.ComponentModel;
using System.Text;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Resources;
using Artech.Common.Framework.Style;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The id "MainTabResponsiveTable" is the key GetAbstractWebForm passes to
    /// GetControlNameFromId, so the two must be renamed together; the generated control name is
    /// built from the node's InternalName.
    /// </summary>
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.InDesign, "MaintabResponsiveTable_{InternalName}", true)]
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Description")]
    [ControlDef("TabControl", ControlType_Enum.Table, ControlVisibilityType_Enum.InDesign, "{InternalName}_TabControl", true)]
    public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// With no value set, GetDefaultValue supplies the InternalName, and InternalCaption also
        /// falls back to the base caption when this is empty.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("InternalName"), Description("Title")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// Both resolvers route to this class by property name: the default to GetDefaultValue and
        /// visibility to IsVisibleProperty.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Only ResponsiveSizes is handled, and it is shown only when the root WebFormNode uses
            // the Responsive generator. Any other name throws, so giving another property a
            // visibility resolver needs a branch here.
            if (propertyName == "ResponsiveSizes")
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
            else
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            // Reports success only if the helper returned a non-null size set, through the final
            // return.
            if (propertyName == "ResponsiveSizes")
            {
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else if (propertyName == "Description")
            {
                // Returns true even when InternalName is null, unlike the ResponsiveSizes branch.
                value = properties.GetPropertyValue<string>("InternalName");
                return true;
            }
            else
            {
                // Reaching here means a property declared a default resolver without a matching
                // branch.
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            return (value != null);
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder text = new StringBuilder();
            // The helper appends to the builder passed by ref, so the text is read only after it
            // returns.
            WebFormHelper.GenerateAttributesInFormSection(this, ref text, webFormPart);
            return text.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder text = new StringBuilder();
            // Uses this tab's own ResponsiveSizes and the responsive table control name, so the
            // output follows the generated control for this node.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("MainTabResponsiveTable"), this.ResponsiveSizes, this, ref text, webFormPart);
            return text.ToString();
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Inside a FiltersNode, only these four input-like types plus the four common types at
            // the end are allowed.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an AttributesNode, these four are added on top of the full content list
                // below.
                if (this.IsInsideParentType<AttributesNode>())
                {
                    yield return typeof(VariableNode);
                    yield return typeof(ActionNode);
                    yield return typeof(ActionGroupNode);
                    yield return typeof(TextBlockNode);
                }

                yield return typeof(ActionsNode);
                yield return typeof(AttributesNode);
                yield return typeof(WebComponentNode);
                yield return typeof(EmbeddedPageNode);
                yield return typeof(ImageNode);
                yield return typeof(TextBlockNode);
                yield return typeof(GridNode);
                yield return typeof(LayoutGridNode);
                yield return typeof(LayoutContentNode);
                yield return typeof(FreeStyleGridNode);
                yield return typeof(MultipleSelectionNode);
                yield return typeof(UserRegionNode);
                yield return typeof(QueryViewerNode);
                yield return typeof(WizardMainNode);

                // SDT variable nodes are offered only when the tab lies within an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }

            // Yielded in every branch, so a tab can always hold groups, columns, nested tabs and
            // separators.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Inside attributes or filters sections no commands are offered, because the
            // enumeration ends before yielding any.
            if (this.IsInsideParentType<AttributesNode>() || this.IsInsideParentType<FiltersNode>())
            {
                yield break;
            }

            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromDataProvider();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddSDT();
            yield return new CommandAddMultipleSelection();
        }

        public override string InternalCaption
        {
            get
            {
                // For example, an empty Description shows the base caption, while "Details" shows
                // "Details".
                if (string.IsNullOrEmpty(Description))
                    return base.InternalCaption;
                else
                    return Description;
            }
        }

        public override int GetHelpPageId()
        {
            return 19978;
        }
    }
}
