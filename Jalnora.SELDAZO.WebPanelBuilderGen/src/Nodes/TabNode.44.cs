/*
 * Defines the designer node for one tab page of a web panel, holding a title and responsive sizes
 * in the node's property bag. GetDefaultValue and IsVisibleProperty handle only these two property
 * names and throw for any other. The node emits markup through WebFormHelper, in a plain form or a
 * responsive form. Which child node types and add-commands it offers depends on whether it sits
 * under a FiltersNode or an AttributesNode ancestor.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.DesignModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two ControlDef entries name hidden table controls from patterns containing
    /// {InternalName}; GetAbstractWebForm looks up MainTabResponsiveTable by its id.
    /// </summary>
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Description")]
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.NoVisible, "MaintabResponsiveTable_{InternalName}", true)]
    [ControlDef("TabControl", ControlType_Enum.Table, ControlVisibilityType_Enum.NoVisible, "{InternalName}_TabControl", true)]
    public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
    {
        [Description("Title")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Description
        {
            // Stored under the key "Description"; GetDefaultValue supplies the node's InternalName
            // as the default.
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // ResponsiveSizes is shown only while the root WebFormNode's generator equals the
            // enum's default value.
            if (propertyName == "ResponsiveSizes")
            {
                return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum));
            }
            // Any other property name means a resolver is missing for it, so this is reported as a
            // designer error.
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Description")
            {
                // The default title is taken from the same property bag's InternalName.
                value = properties.GetPropertyValue<string>("InternalName");
                // The title default is reported as present even when InternalName is null.
                return true;
            }
            else if (propertyName == "ResponsiveSizes")
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            else
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            // For ResponsiveSizes, true only when the helper produced a non-null default, so a
            // null result counts as having no default.
            return value != null;
        }

        public string[][] GetRowsCells()
        { 
            return WebFormHelper.GetRowsCells(this);
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // The helper appends into the shared builder through the ref parameter.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            return sb.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // The responsive variant passes the resolved MainTabResponsiveTable control name along
            // with ResponsiveSizes. For an InternalName of Tab1, that control's pattern gives
            // "MaintabResponsiveTable_Tab1".
            WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("MainTabResponsiveTable"), this.ResponsiveSizes, this, ref sb, webFormPart);
            return sb.ToString();
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Under a filters section, only these four input-like types are allowed, plus the four
            // layout types at the end.
            if (IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Under an attributes section, attribute-level inputs come first, followed by the
                // full list below.
                if (IsInsideParentType<AttributesNode>())
                {
                    yield return typeof(VariableNode);
                    yield return typeof(AttributeNode);
                    yield return typeof(ActionNode);
                    yield return typeof(ComboNode);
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
                // SDT variables can be added only when the tab lies inside an SDT context.
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }
            // These layout containers are offered in every context, so tabs can nest groups,
            // columns and further tabs.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // The grid, attribute, SDT and multiple-selection commands are offered only outside
            // attributes and filters sections, matching the child restrictions above.
            if (!IsInsideParentType<AttributesNode>() && !IsInsideParentType<FiltersNode>())
            {
                yield return (IBaseDesignerNodeCommand)new CommandAddGridFromTransaction();
                yield return (IBaseDesignerNodeCommand)new CommandAddGridFromDataProvider();
                yield return (IBaseDesignerNodeCommand)new CommandAddGridFromSDT();
                yield return (IBaseDesignerNodeCommand)new CommandAddAttributesFromTransaction();
                yield return (IBaseDesignerNodeCommand)new CommandAddAttributesFromDataProvider();
                yield return (IBaseDesignerNodeCommand)new CommandAddAttributesFromSDT();
                yield return (IBaseDesignerNodeCommand)new CommandAddSDT();
                yield return (IBaseDesignerNodeCommand)new CommandAddMultipleSelection();
            }
        }

        public override string InternalCaption
        {
            get
            {
                // With no title set, the caption falls back to the base caption; otherwise the
                // title is shown.
                if (String.IsNullOrEmpty(this.Description))
                {
                    return base.InternalCaption;
                }
                else
                {
                    return this.Description;
                }
            }
        }

        public override int GetHelpPageId()
        {
            return 19978;
        }
    }
}
