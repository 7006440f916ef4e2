/*
 * Defines a designer node for a free-style section inside a grid. Its paging and per-screen-size
 * column settings are stored by name through the base node's GetPropertyValue and
 * SetPropertyValue. GetDefaultValue and IsVisibleProperty answer defaults and visibility for those
 * names: the four paging properties go to ContentPagePropertiesBasicFunctions, and each
 * size-specific column count falls back to Columns. GetCommands offers the add-grid and
 * add-content commands. InferGridContentFromAttributes builds the section's content from attribute
 * descriptions. Each attribute becomes a node whose kind depends on the parent grid's SDT, data
 * provider and transaction.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Enums;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.ComponentModel;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.WPF;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The string keys used in the property accessors must match the case labels in GetDefaultValue
    /// and IsVisibleProperty, because IsVisibleProperty throws for any name it does not list.
    /// </summary>
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
    public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands, IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty
    {
        [Description("Rows Per Page")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("")]
        public int Page
        {
            // Page, PagingMode, ScrollBar and PageOptions get their defaults and visibility from
            // ContentPagePropertiesBasicFunctions through the switches further down.
            get { return GetPropertyValue<int>("Page"); }
            set { SetPropertyValue("Page", value); }
        }
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("Page")]
        public PagingMode PagingMode
        {
            get { return GetPropertyValue<PagingMode>("PagingMode"); }
            set { SetPropertyValue("PagingMode", value); }
        }
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("PagingMode")]
        public ScrollBar ScrollBar
        {
            get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
            set { SetPropertyValue("ScrollBar", value); }
        }
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("Page:PagingMode")]
        public string PageOptions
        {
            get { return GetPropertyValue<string>("PageOptions"); }
            set { SetPropertyValue("PageOptions", value); }
        }
        /// <summary>
        /// Columns is not a case in either switch, so GetDefaultValue returns false for it and
        /// IsVisibleProperty throws if asked about it.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(1)]
        [NodePropertyDefinition()]
        public int Columns
        {
            get { return GetPropertyValue<int>("Columns"); }
            set { SetPropertyValue("Columns", value); }
        }
        [Category("Appearance")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        public int ColumnsExtraSmall
        {
            // GetDefaultValue answers the current Columns value for this and the other three
            // size-specific counts, so with Columns at 3 it returns 3.
            get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
            set { SetPropertyValue("ColumnsExtraSmall", value); }
        }
        [Category("Appearance")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        public int ColumnsSmall
        {
            get { return GetPropertyValue<int>("ColumnsSmall"); }
            set { SetPropertyValue("ColumnsSmall", value); }
        }
        [Category("Appearance")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>("ColumnsMedium"); }
            set { SetPropertyValue("ColumnsMedium", value); }
        }
        [Category("Appearance")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>("ColumnsLarge"); }
            set { SetPropertyValue("ColumnsLarge", value); }
        }

        /// <summary>
        /// Returns null when the parent is not a BaseGridNode.
        /// </summary>
        public BaseGridNode GetParentBaseGridNode()
        {
            return (this.Parent as BaseGridNode);
        }

        /// <summary>
        /// This is a lazy iterator that creates new command instances on every enumeration, in the
        /// order they are yielded.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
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

        /// <summary>
        /// Returns true only when a default was found. The column cases box an int, so they always
        /// succeed, while the paging cases pass on both the result and the value from the shared
        /// helper.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "ColumnsExtraSmall":
                case "ColumnsMedium":
                case "ColumnsSmall":
                case "ColumnsLarge":
                    value = this.GetPropertyValue<int>("Columns");
                    break;
                case "Page":
                case "PagingMode":
                case "ScrollBar":
                case "PageOptions":
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
            }

            // An unlisted name leaves value null, so the method returns false.
            return value != null;
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ColumnsExtraSmall":
                case "ColumnsMedium":
                case "ColumnsSmall":
                case "ColumnsLarge":
                    // The column counts for each screen size are shown only when the root web form
                    // uses the ResponDesign generator.
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponDesign;
                case "Page":
                case "PagingMode":
                case "ScrollBar":
                case "PageOptions":
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
            }

            // Every other property name is an error, and the message carries the name and this
            // node's path.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // A null or empty list adds nothing, not even the AttributesNode container.
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                //Add attributes node
                AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
                // The container is attached to this section first, and then each attribute is
                // added into it in list order.
                this.AddNewChild(atts);
                foreach (AbstractAttribute att in candidateAttributes)
                {
                    AddAttribute(att, atts, useAttributes);
                }
            }
        }

        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            // A grid SDT takes priority over the useAttributes flag, so every attribute becomes an
            // SDT field. The parent is assumed to be a BaseGridNode here.
            if ((this.Parent as BaseGridNode).GridSDT != null)
            {
                SDTVariableNode child = new SDTVariableNode(atts, atts.FormDesignerPart);
                child.SDT = (this.Parent as BaseGridNode).GridSDT;
                child.CandidateInternalName = att.CandidateInternalName;
                child.Field = att.Field;
                atts.AddNewChild(child);
            }
            else if (useAttributes)
            {
                // When useAttributes is true, only attributes based on an Attribute object produce
                // a node, and any other kind is skipped without notice.
                if (att.BasedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute)
                {
                    AttributeNode child = new AttributeNode(atts, atts.FormDesignerPart);
                    child.CandidateInternalName = att.CandidateInternalName;
                    // The attribute reference is built from the object key of the description's
                    // BasedOn.
                    child.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    child.Visible = att.VisibleDefault;
                    atts.AddNewChild(child);
                }
            }
            else
            {
                // Without an SDT and with useAttributes false, every attribute becomes a variable
                // that copies the description's BasedOn.
                VariableNode child = new VariableNode(atts, atts.FormDesignerPart);
                child.CandidateInternalName = att.CandidateInternalName;
                child.BasedOn = att.BasedOn;
                child.Visible = att.VisibleDefault;
                // The two load flags are independent, so a grid with both a base transaction and a
                // data provider sets both.
                if ((this.Parent as BaseGridNode).BaseTrn != null)
                {
                    child.LoadFromAttribute = true;
                }
                if ((this.Parent as BaseGridNode).DataProvider != null)
                {
                    child.LoadFromDataProvider = true;
                }
                atts.AddNewChild(child);
            }
        }

        /// <summary>
        /// This fixed help page identifier is what this node type reports to the base class.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20120;
        }

        /// <summary>
        /// The explicit interface member exposes the base node's FormDesignerPart to code that sees
        /// this node only as IContentPageProperties.
        /// </summary>
        FormDesignerPart IContentPageProperties.FormDesignerPart
        {
            get { return FormDesignerPart; }
        }
    }
}
