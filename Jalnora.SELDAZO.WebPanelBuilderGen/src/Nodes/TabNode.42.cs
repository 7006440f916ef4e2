/*
 * Defines the designer node for one tab in a web panel layout, with a Description caption and a
 * ResponsiveSizes property whose defaults and visibility are supplied by this class's resolver
 * callbacks. Form markup comes from WebFormHelper along two paths: GetWebForm for the plain form
 * and GetAbstractWebForm for the responsive one, which wraps content in the tab's responsive table
 * control. The child node types and the commands offered depend on where the tab sits: inside a
 * FiltersNode, inside an AttributesNode, inside an SDT, or elsewhere.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// GetAbstractWebForm looks up the MainTabResponsiveTable control declared here by its id to
    /// name the responsive wrapper.
    /// </summary>
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Description")]
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "MaintabResponsiveTable_{InternalName}", true)]
    [ControlDef("TabControl", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "{InternalName}_TabControl", true)]
    public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
    {
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("InternalName"), Description("Title")]
        public string Description
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value: value); }
        }

        /// <summary>
        /// Its default comes from GetDefaultValue and its visibility from IsVisibleProperty, both
        /// keyed on the name "ResponsiveSizes".
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>(); }
            set { SetPropertyValue(value: value); }
        }
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // ResponsiveSizes is visible only when the root form is set to the abstract generator,
            // and any other property name falls through to the exception.
            if (propertyName == "ResponsiveSizes")
                return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractWebFormGenerator);

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Description always reports a value, even if InternalName is empty, so callers take
            // it as resolved. ResponsiveSizes reports one only when the helper returns non-null,
            // and any other name throws.
            value = null;
            if(propertyName == "Description")
            {
                value = properties.GetPropertyValue<string>("InternalName");
                return true;
            }
            else if (propertyName == "ResponsiveSizes")
            {
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));

            return value != null;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        public string GetWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            return sb.ToString();
        }

        public string GetAbstractWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // Unlike the plain path, this uses the tab's ResponsiveSizes and the resolved name of
            // the MainTabResponsiveTable control, so both must be set before generating.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("MainTabResponsiveTable"), ResponsiveSizes, this, ref sb, webFormPart);
            return sb.ToString();
        }

        /// <summary>
        /// The FiltersNode check runs first, so a tab inside both a FiltersNode and an
        /// AttributesNode gets the filter set. That set is VariableNode, ActionNode, ComboNode and
        /// TextBlockNode plus the four containers at the end.
        /// </summary>
        protected override IEnumerable<System.Type> GetSupportChildsTypes()
        {
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an AttributesNode the field-level types are added before the general
                // content types, and TextBlockNode appears in both lists.
                if (this.IsInsideParentType<AttributesNode>())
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

                // SDTVariableNode is offered only when the tab lies within an SDT, and never in
                // the filters branch.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }

            // These grouping containers are offered in every context, so tabs can nest further
            // groups, columns and tabs.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Outside attributes and filters sections the tab offers commands that add grids and
            // attributes from transactions, data providers and SDTs. Inside either section the
            // sequence is empty.
            if (!IsInsideParentType<AttributesNode>() && !IsInsideParentType<FiltersNode>())
            {
                yield return new CommandAddGridFromTransaction();
                yield return new CommandAddGridFromDataProvider();
                yield return new CommandAddGridFromSDT();
                yield return new CommandAddAttributesFromTransaction();
                yield return new CommandAddAttributesFromDataProvider();
                yield return new CommandAddAttributesFromSDT();
                yield return new CommandAddSDT();
                yield return new CommandAddMultipleSelection();
            }
        }

        public override string InternalCaption
        {
            get
            {
                // A null or empty Description falls back to the base caption, so the tab always
                // shows some label.
                return string.IsNullOrEmpty(Description) ? base.InternalCaption : Description;
            }
        }

        public override int GetHelpPageId()
        {
            return 19978;
        }
    }
}
