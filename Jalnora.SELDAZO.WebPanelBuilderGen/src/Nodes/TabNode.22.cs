/*
 * Defines the designer node registered as "Tab" and declares two layout controls for it. The node
 * keeps its Description and ResponsiveSizes in the node's property bag. It answers the designer's
 * requests for default values and property visibility through GetDefaultValue and
 * IsVisibleProperty. It builds its HTML by handing a StringBuilder to WebFormHelper. Which child
 * node types and which commands it offers depend on whether it sits inside a FiltersNode or an
 * AttributesNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using System.Text;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The "MainTabResponsiveTable" control id declared below is the one GetAbstractWebForm
    /// resolves to a control name through GetControlNameFromId.
    /// </summary>
    [NodeDefinition("Tab",
        false,
        "LanviRa.Resources.Icons, Tab",
        typeof(Icons),
        InternalNameVisible = false,
        CaptionProperties = "Description")]
    [ControlDef("TabControl", ControlType_Enum.Control, ControlVisibilityType_Enum.LayoutOnly, "{InternalName}_TabControl", true)]
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.Control, ControlVisibilityType_Enum.LayoutOnly, "MaintabResponsiveTable_{InternalName}", true)]
    public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// When no value is set, GetDefaultValue fills this from the node's InternalName, and
        /// InternalCaption shows it in place of the base caption.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolverAttribute("InternalName")]
        [Description("Title")]
        [NodePropertyDefinition]
        public string Description
        {
            get
            {
                return this.GetPropertyValue<string>("Description");
            }
            set
            {
                this.SetPropertyValue("Description", value);
            }
        }

        /// <summary>
        /// GetDefaultValue supplies the default for this property, and IsVisibleProperty decides
        /// when it is shown.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }
            set
            {
                this.SetPropertyValue("ResponsiveSizes", value);
            }
        }

        public bool IsVisibleProperty(String propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    // Visible only when the root form's generator equals the enum's default value.
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum);
                default:
                    // Only "ResponsiveSizes" has a visibility rule here, so any other name throws
                    // with the property name and this node's path.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Description":
                    // Reads InternalName from the supplied property bag, not from this node, so a
                    // node named "Tab1" gets the title "Tab1".
                    value = properties.GetPropertyValue<string>("InternalName");
                    return true;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    // Returning false when the helper yields null tells the caller there is no
                    // default to apply.
                    return value != null;
                default:
                    value = null;
                    break;
            }

            // Unknown property names leave the switch with value set to null and end here, so an
            // unsupported name never returns false.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        public string[][] GetRowsCells()
        {
            // The helper's result is cast to a jagged string array to satisfy IGetRowsCells.
            return (string[][])WebFormHelper.GetRowsCells(this);
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder html = new StringBuilder();

            // The helper appends the attributes-section markup into html through the ref
            // parameter.
            WebFormHelper.GenerateAttributesInFormSection(this, ref html, webFormPart);

            return html.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder html = new StringBuilder();

            // The abstract form is built around the responsive table control's resolved name and
            // this node's ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("MainTabResponsiveTable"), this.ResponsiveSizes, this, ref html, webFormPart);

            return html.ToString();
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Inside a filters section only inputs, actions and text are allowed, plus the layout
            // containers yielded at the end.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an attributes section, field-level types are added before the general
                // list, so TextBlockNode is yielded twice in that case.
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

                // SDT variables are offered only when CommonHelpers reports that this node lies
                // within an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }

            // These four layout containers are yielded in every case, whatever the ancestor.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Under an attributes or filters section the node offers no commands at all.
            if (this.IsInsideParentType<AttributesNode>() || this.IsInsideParentType<FiltersNode>())
            {
                yield break;
            }

            // Outside those sections all eight add-grid, add-attributes, SDT and
            // multiple-selection commands are offered, in this fixed order.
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
                // A null or empty Description falls back to the base caption.
                if (String.IsNullOrEmpty(this.Description))
                    return base.InternalCaption;
                else
                    return this.Description;
            }
        }

        public override int GetHelpPageId()
        {
            // A fixed help page id for this node type.
            return 19978;
        }
    }
}
