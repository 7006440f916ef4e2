/*
 * Models one tab in a web panel designer tree, storing its title and responsive sizes in the
 * node's property bag through GetPropertyValue and SetPropertyValue. The designer reaches
 * IsVisibleProperty and GetDefaultValue through the resolver attributes on those properties.
 * WebFormHelper turns the node into form markup, in either the regular or the responsive variant.
 * The ancestor chain decides which child node types and which add commands the tab offers, so a
 * tab inside a filters or attributes section is more limited than one placed elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.Parts;
using static Jalnora.SELDAZO.ObjectDesigner.Generator.ControlsDefinitionGenerator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Each ControlDef declares a generated control whose name comes from a template over
    /// InternalName; GetAbstractWebForm looks up the second one by its id,
    /// "MainTabResponsiveTable".
    /// </summary>
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Description")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TabControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.VisibleByDefault, "{InternalName}_TabControl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("MainTabResponsiveTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.VisibleByDefault, "MaintabResponsiveTable_{InternalName}", true)]
    public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// The default is resolved by the "Description" case of GetDefaultValue, which copies
        /// InternalName, so a new tab is titled with its internal name until edited.
        /// </summary>
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("InternalName")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
        [System.ComponentModel.DescriptionAttribute("Title")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// Defaults come from the "ResponsiveSizes" case of GetDefaultValue, and visibility from
        /// IsVisibleProperty; the resolver names record when each is evaluated again.
        /// </summary>
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Only ResponsiveSizes has a visibility rule; any other property name throws, so a new
        /// property with a visible resolver needs its own case here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
            {
                // The property shows only when the root form uses the V2 generator, which is the
                // one that reads responsive sizes.
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.V2;
            }

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Returns true only when value holds a usable default; unknown property names throw rather
        /// than return false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    // When the helper finds no default for this tab's position, the false result
                    // tells the caller there is no default value.
                    return value != null;
                case "Description":
                    // This always returns true, even when InternalName is empty.
                    value = properties.GetPropertyValue<string>("InternalName");
                    return true;
            }

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            return sb.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // The responsive table's control name is resolved by id, so renaming that ControlDef
            // id breaks this lookup.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("MainTabResponsiveTable"), ResponsiveSizes, this, ref sb, webFormPart);
            return sb.ToString();
        }

        /// <summary>
        /// The first matching ancestor check wins: inside a FiltersNode only simple field-level
        /// children are allowed, even if an AttributesNode is also an ancestor.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an AttributesNode the attribute-level types are offered before the
                // general layout set; TextBlockNode is yielded by both lists.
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
                // SDT variables can be added only under an SDT-based structure.
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }

            // Container and separator types are offered in every context, including filters.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Tabs nested in attributes or filters sections expose no commands, and yield break
            // leaves the sequence empty.
            if (this.IsInsideParentType<AttributesNode>() || this.IsInsideParentType<FiltersNode>())
                yield break;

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
                // Falls back to the base caption when no title is set, so a tab never shows a
                // blank caption.
                if (string.IsNullOrEmpty(Description))
                    return base.InternalCaption;
                return Description;
            }
        }

        public override int GetHelpPageId()
        {
            return 19978;
        }
    }
}
