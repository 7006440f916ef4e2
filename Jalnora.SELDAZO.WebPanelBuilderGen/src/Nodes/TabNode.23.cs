/*
 * Defines the designer node for a single tab, with an editable title and responsive sizes, both
 * kept in the base node's property bag. The attributes name callbacks that the designer resolves
 * through GetDefaultValue and IsVisibleProperty. For output, WebFormHelper fills a StringBuilder:
 * GetWebForm gives the classic markup and GetAbstractWebForm the responsive one. Which child nodes
 * and add-commands the tab offers depends on whether it sits under a FiltersNode or an
 * AttributesNode.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using Jalnora.Common.Helpers.Structures;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ControlDef templates build control names from {InternalName}; GetAbstractWebForm looks
    /// up the MainTabResponsiveTable entry by its id.
    /// </summary>
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons),
       InternalNameVisible = false
       , CaptionProperties = "Description")]
    [ControlDef("TabControl", ControlType_Enum.DivTable, ControlVisibilityType_Enum.Table, "{InternalName}_TabControl", true)]
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.DivTable, ControlVisibilityType_Enum.Table, "MaintabResponsiveTable_{InternalName}", true)]
    public class TabNode : BaseDesignerNode
        , IWebFormGenerator,
        IGetCommands,
        INodeGetDefaultValue,
        IAbstractWebFormGenerator,
        INodeIsVisibleProperty,
        IGetRowsCells
    {

        /// <summary>
        /// When no title is set, GetDefaultValue supplies the node's InternalName, and
        /// InternalCaption shows the title whenever it is non-empty.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [Description("Title")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// Its default comes from GetDefaultValue and its visibility from IsVisibleProperty, both
        /// keyed by the property name "ResponsiveSizes".
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Only ResponsiveSizes has a visibility rule here, so any other property name throws;
            // a new visibility resolver attribute on another property needs its own branch.
            if (propertyName == "ResponsiveSizes")
            {
                // The property is shown only when the root form node uses the ResponsiveWeb
                // generator.
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWeb;
            }

            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // The title branch reports success even when InternalName is null or empty.
            if (propertyName == "Description")
            {
                value = properties.GetPropertyValue<string>("InternalName");
                return true;
            }
            else if (propertyName == "ResponsiveSizes")
            {
                // This branch falls through to the final return, so it reports success only when
                // the helper produced a value.
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }

            else
            {
                // Any property without a branch here is treated as a missing default resolver and
                // raises a designer exception.
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
            // For example, a null result from the responsive sizes helper returns false, and the
            // designer gets no default.
            return value != null;
        }

        public string[][] GetRowsCells()
        {
            return (WebFormHelper.GetRowsCells(this));
        }

        // WEBFORM
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            return sb.ToString();
        }

        //ABSTRACTWEBFORM (responsive)
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // The responsive layout is written into the table named by the MainTabResponsiveTable
            // control definition, sized by this node's ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("MainTabResponsiveTable"), this.ResponsiveSizes, this, ref sb, webFormPart);
            return sb.ToString();
        }

        // Child nodes
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Under a FiltersNode a tab may hold only variables, actions, action groups and text
            // blocks, plus the layout containers yielded at the end.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Under an AttributesNode the attribute-level items are added before the general
                // list, so TextBlockNode is yielded twice on this path.
                if (this.IsInsideParentType<AttributesNode>())
                {
                    yield return typeof(VariableNode);
                    yield return typeof(AttributeNode);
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
                // Structured-data variables are offered only when the tab lies inside an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }
            // These layout containers are yielded on every path, so tabs can always nest groups,
            // columns and further tab sets.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Tabs under attributes or filters sections get no add-commands at all.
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

        /// <summary>
        /// Shows the title when one is set, otherwise falls back to the base caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                return
                    (string.IsNullOrEmpty(Description)) ?
                    base.InternalCaption : Description;
            }
        }

        public override int GetHelpPageId()
        {
            return 19978;
        }
    }
}
