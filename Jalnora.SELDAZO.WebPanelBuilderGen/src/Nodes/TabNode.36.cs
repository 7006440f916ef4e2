/*
 * Defines a designer node for a tab that holds form content. Its properties are read from and
 * written to the node's property store, with resolver methods here supplying defaults and
 * visibility. Its two form generators pass a StringBuilder by reference to WebFormHelper, which
 * renders the node's section. The child node types and commands it offers depend on whether a
 * FiltersNode or AttributesNode is among its ancestors.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ControlDef attributes declare control names built from InternalName; GetAbstractWebForm
    /// looks one of them up by its "MainTabResponsiveTable" id.
    /// </summary>
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Description")]
    [ControlDef("TabControl", ControlType_Enum.BSTab, ControlVisibilityType_Enum.Visible, "{InternalName}_TabControl", true)]
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.BSTab, ControlVisibilityType_Enum.Visible, "MaintabResponsiveTable_{InternalName}", true)]
    public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
    {
        [NodePropertyDefinition]
        [Description("Title")]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Only "ResponsiveSizes" has a visibility rule: it shows when the root WebFormNode uses
        /// the Abstract generator. Any other name throws, so a new property tagged with a visible
        /// resolver needs its own branch here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
            else
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// The return value tells whether a default was produced. ResponsiveSizes reports true only
        /// when the helper returns a non-null value. Description copies InternalName and returns
        /// true straight away, even when that value is null. Any other name throws.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            if (propertyName == "ResponsiveSizes")
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            else if (propertyName == "Description")
            {
                value = properties.GetPropertyValue<string>("InternalName");
                return true;
            }
            else
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));

            // Only the ResponsiveSizes branch reaches this line, so a null value from the helper
            // leaves the property without a default.
            return value != null;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// This is the non-abstract generator path: the helper appends the section's markup into
        /// the builder.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder stringBuilder = new StringBuilder();
            WebFormHelper.GenerateAttributesInFormSection(this, ref stringBuilder, webFormPart);
            return stringBuilder.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder attributesString = new StringBuilder();

            // The table name comes from the "MainTabResponsiveTable" ControlDef on this class, so
            // it follows the node's InternalName.
            string mainTabResponsiveTable = this.GetControlNameFromId("MainTabResponsiveTable");
            WebFormHelper.GenerateResponsiveAttributesInFormSection(mainTabResponsiveTable, ResponsiveSizes, this, ref attributesString, webFormPart);
            return attributesString.ToString();
        }

        /// <summary>
        /// The yield order sets the order of the offered child types. Inside a FiltersNode, only
        /// four field-level types are offered before the shared containers. Otherwise, field-level
        /// types come first only inside an AttributesNode, then the broad set of content nodes.
        /// SDTVariableNode is offered only when the node sits inside an SDT.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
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
                if (Common.CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }
            // These four container types are yielded in every context, so groups, columns, nested
            // tabs and separators can always be added.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        /// <summary>
        /// Inside an AttributesNode or FiltersNode ancestor the sequence is empty, so grid,
        /// attribute and SDT commands are offered only in general content sections.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (!this.IsInsideParentType<AttributesNode>() && !this.IsInsideParentType<FiltersNode>())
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
            // An empty or null Description falls back to the base caption, so the node never shows
            // a blank caption from this property.
            get { return string.IsNullOrEmpty(Description) ? base.InternalCaption : Description; }

        }

        public override int GetHelpPageId()
        {
            return 19978;
        }
    }
}
