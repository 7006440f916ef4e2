/*
 * Defines the designer node for a free-style grid section. It keeps its paging and column settings
 * in the base node's property bag and answers the designer's default-value and visibility
 * questions for them. Paging settings are delegated to ContentPagePropertiesBasicFunctions, while
 * the four size-specific column counts fall back to Columns and are shown only for the
 * BootstrapResponsive generator. It also offers eight add commands and builds child nodes from
 * candidate attributes. InferGridContentFromAttributes creates one AttributesNode, then
 * AddAttribute decides, for each candidate, whether it becomes an SDT variable, an attribute or a
 * variable, based on the parent grid's settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinitionAttribute("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands, IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty
    {
        /// <summary>
        /// Stored under the key "Page"; GetDefaultValue and IsVisibleProperty below send this name
        /// to ContentPagePropertiesBasicFunctions rather than resolving it here.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolverAttribute("")]
        [BaseDesignerNodeDefaultValueResolverAttribute("")]
        [Description("Rows Per Page")]
        public int Page
        {
            get { return base.GetPropertyValue<int>("Page"); }
            set { base.SetPropertyValue("Page", value); }
        }

        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolverAttribute("Page")]
        [BaseDesignerNodeDefaultValueResolverAttribute("")]
        public PagingMode PagingMode
        {
            get { return base.GetPropertyValue<PagingMode>("PagingMode"); }
            set { base.SetPropertyValue("PagingMode", value); }
        }

        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolverAttribute("PagingMode")]
        [BaseDesignerNodeDefaultValueResolverAttribute("")]
        public ScrollBar ScrollBar
        {
            get { return base.GetPropertyValue<ScrollBar>("ScrollBar"); }
            set { base.SetPropertyValue("ScrollBar", value); }
        }

        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolverAttribute("Page:PagingMode")]
        [BaseDesignerNodeDefaultValueResolverAttribute("")]
        public string PageOptions
        {
            get { return base.GetPropertyValue<string>("PageOptions"); }
            set { base.SetPropertyValue("PageOptions", value); }
        }

        /// <summary>
        /// Columns is the fallback for the four size-specific counts in GetDefaultValue, so
        /// changing its stored value changes their defaults too.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [System.ComponentModel.DefaultValue(1)]
        [System.ComponentModel.Category("Appearance")]
        public int Columns
        {
            get { return base.GetPropertyValue<int>("Columns"); }
            set { base.SetPropertyValue("Columns", value); }
        }

        /// <summary>
        /// Shown only when the root web form uses the BootstrapResponsive generator, as resolved in
        /// IsVisibleProperty.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolverAttribute("Columns")]
        [System.ComponentModel.Category("Appearance")]
        public int ColumnsExtraSmall
        {
            get { return base.GetPropertyValue<int>("ColumnsExtraSmall"); }
            set { base.SetPropertyValue("ColumnsExtraSmall", value); }
        }

        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolverAttribute("Columns")]
        [System.ComponentModel.Category("Appearance")]
        public int ColumnsSmall
        {
            get { return base.GetPropertyValue<int>("ColumnsSmall"); }
            set { base.SetPropertyValue("ColumnsSmall", value); }
        }

        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolverAttribute("Columns")]
        [System.ComponentModel.Category("Appearance")]
        public int ColumnsMedium
        {
            get { return base.GetPropertyValue<int>("ColumnsMedium"); }
            set { base.SetPropertyValue("ColumnsMedium", value); }
        }

        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolverAttribute("Columns")]
        [System.ComponentModel.Category("Appearance")]
        public int ColumnsLarge
        {
            get { return base.GetPropertyValue<int>("ColumnsLarge"); }
            set { base.SetPropertyValue("ColumnsLarge", value); }
        }

        /// <summary>
        /// Uses an as-cast, so this returns null when the parent is not a BaseGridNode.
        /// </summary>
        public BaseGridNode GetParentBaseGridNode()
        {
            return this.Parent as BaseGridNode;
        }
        /// <summary>
        /// Yields new command instances in a fixed order each time it is enumerated, so the menu
        /// order follows this sequence.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new Commands.CommandAddGridFromTransaction();
            yield return new Commands.CommandAddGridFromDataProvider();
            yield return new Commands.CommandAddGridFromSDT();
            yield return new Commands.CommandAddAttributesFromTransaction();
            yield return new Commands.CommandAddAttributesFromDataProvider();
            yield return new Commands.CommandAddAttributesFromSDT();
            yield return new Commands.CommandAddSDT();
            yield return new Commands.CommandAddMultipleSelection();
        }

        /// <summary>
        /// Returns true only when a default was produced; unknown names leave value null and return
        /// false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            switch (propertyName)
            {
                case "Page":
                case "PagingMode":
                case "ScrollBar":
                case "PageOptions":
                    // The helper's own result and out value are returned unchanged for the four
                    // paging properties.
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);

                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    // The boxed int is never null, so these four names always report a default.
                    // For example, Columns = 3 gives ColumnsSmall a default of 3 and a return of
                    // true.
                    value = this.GetPropertyValue<int>("Columns");
                    break;

                default:
                    break;
            }

            return value != null;
        }

        /// <summary>
        /// Unlike GetDefaultValue, an unhandled property name throws here instead of returning a
        /// value.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Page":
                case "PagingMode":
                case "PageOptions":
                case "ScrollBar":
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);

                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    // The root element is taken from the designer part and cast to WebFormNode;
                    // any other generator value hides all four column counts.
                    return (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.BootstrapResponsive;

                default:
                    break;
            }

            // The message names both the property and this node's Path, to identify which node
            // lacked a resolver.
            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// A null or empty list adds nothing, not even the AttributesNode container.
        /// </summary>
        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                AttributesNode attributesNode = new AttributesNode(this, base.FormDesignerPart);
                // The container is attached to this node before it is filled, and candidates are
                // added in list order.
                base.AddNewChild(attributesNode);

                foreach (AbstractAttribute att in candidateAttributes)
                {
                    this.AddAttribute(att, attributesNode, useAttributes);
                }
            }
        }

        /// <summary>
        /// The checks run in a fixed order: an SDT on the parent grid wins over useAttributes,
        /// which wins over the plain variable case. The parent is cast to BaseGridNode without a
        /// null check.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            if ((this.Parent as BaseGridNode).GridSDT != null)
            {
                SDTVariableNode sdtVariableNode = new SDTVariableNode(atts, atts.FormDesignerPart);
                sdtVariableNode.SDT = (this.Parent as BaseGridNode).GridSDT;
                sdtVariableNode.CandidateInternalName = att.CandidateInternalName;
                sdtVariableNode.Field = att.Field;
                atts.AddNewChild(sdtVariableNode);
                // Returning here keeps an SDT-backed grid from also receiving an attribute or
                // variable node.
                return;
            }

            if (useAttributes)
            {
                // With useAttributes set, a candidate whose BasedOn is not an Attribute is skipped
                // without adding anything.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    AttributeNode attributeNode = new AttributeNode(atts, atts.FormDesignerPart);
                    attributeNode.CandidateInternalName = att.CandidateInternalName;
                    attributeNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    attributeNode.Visible = att.VisibleDefault;
                    atts.AddNewChild(attributeNode);
                }
                return;
            }

            // Reached only when there is no grid SDT and useAttributes is false.
            VariableNode variableNode = new VariableNode(atts, atts.FormDesignerPart);
            variableNode.CandidateInternalName = att.CandidateInternalName;
            variableNode.BasedOn = att.BasedOn;
            variableNode.Visible = att.VisibleDefault;

            // The two load flags are set independently, so a parent with both BaseTrn and
            // DataProvider sets both.
            if ((this.Parent as BaseGridNode).BaseTrn != null)
            {
                variableNode.LoadFromAttribute = true;
            }

            if ((this.Parent as BaseGridNode).DataProvider != null)
            {
                variableNode.LoadFromDataProvider = true;
            }

            atts.AddNewChild(variableNode);
            return;
        }

        public override int GetHelpPageId()
        {
            return 20120;
        }

        /// <summary>
        /// Explicit interface implementation, so this cast view of the designer part can only be
        /// reached through an IContentPageProperties reference.
        /// </summary>
        FormDesignerPart IContentPageProperties.FormDesignerPart
        {
            get { return ((FormDesignerPart)this.FormDesignerPart); }
        }

    }
}
