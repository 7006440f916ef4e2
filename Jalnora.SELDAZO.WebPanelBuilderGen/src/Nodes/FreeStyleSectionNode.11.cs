/*
 * Models a free-style section under a grid on a web panel designer, holding paging settings and
 * per-screen-size column counts in the base node's property bag. It also lists the commands
 * offered for the section and fills it with child nodes built from candidate attributes. The four
 * paging properties get their defaults and visibility from ContentPagePropertiesBasicFunctions.
 * The four size-specific column counts default to Columns and are shown depending on the root web
 * form's generator. InferGridContentFromAttributes adds one AttributesNode and hands each
 * candidate to AddAttribute, which reads settings from the parent grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Designers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands, IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty
    {
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Description("Rows Per Page")]
        [BaseDesignerNodeVisibleResolver("")]
        public int Page
        {
            get
            {
                return GetPropertyValue<int>("Page");
            }
            set
            {
                SetPropertyValue("Page", value);
            }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("Page")]
        public PagingMode PagingMode
        {
            get { return GetPropertyValue<PagingMode>("PagingMode"); }
            set
            {
                SetPropertyValue("PagingMode", value);
            }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("PagingMode")]
        public ScrollBar ScrollBar
        {
            get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
            set
            {
                SetPropertyValue("ScrollBar", value);
            }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("Page:PagingMode")]
        public string PageOptions
        {
            get { return GetPropertyValue<string>("PageOptions"); }
            set
            {
                SetPropertyValue("PageOptions", value);
            }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(1)]
        public int Columns
        {
            get
            {
                return GetPropertyValue<int>("Columns");
            }
            set
            {
                SetPropertyValue("Columns", value);
            }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsExtraSmall
        {
            get
            {
                return GetPropertyValue<int>("ColumnsExtraSmall");
            }
            set
            {
                SetPropertyValue("ColumnsExtraSmall", value);
            }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsSmall
        {
            get
            {
                return GetPropertyValue<int>("ColumnsSmall");
            }
            set
            {
                SetPropertyValue("ColumnsSmall", value);
            }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsMedium
        {
            get
            {
                return GetPropertyValue<int>("ColumnsMedium");
            }
            set
            {
                SetPropertyValue("ColumnsMedium", value);
            }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsLarge
        {
            get
            {
                return GetPropertyValue<int>("ColumnsLarge");
            }
            set
            {
                SetPropertyValue("ColumnsLarge", value);
            }
        }      

        /// <summary>
        /// Uses an as-cast, so this returns null rather than throwing when the parent is some other
        /// node type.
        /// </summary>
        public BaseGridNode GetParentBaseGridNode()
        {
            return this.Parent as BaseGridNode;
        }

        /// <summary>
        /// A lazy iterator that yields eight commands in a fixed order, creating new command
        /// instances on each enumeration.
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
        /// Returns whether a default was produced. For the paging keys the helper's result is
        /// returned directly. For the column keys a boxed int is stored, so the result is true;
        /// with Columns 4, ColumnsLarge defaults to 4. Any other name stores null and returns
        /// false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "PagingMode":
                case "PageOptions":
                case "Page":
                case "ScrollBar":
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
                case "ColumnsLarge":
                case "ColumnsMedium":
                case "ColumnsSmall":
                case "ColumnsExtraSmall":
                    value = this.GetPropertyValue<int>("Columns");
                    break;
                default:
                    value = null;
                    break;
            }
            return value != null;
        }

        /// <summary>
        /// Only the eight paging and column names are handled, and anything else throws. The column
        /// sizes are visible only when the root form's WebFormGenerator equals the enum's default
        /// value.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "PageOptions":
                case "PagingMode":
                case "Page":
                case "ScrollBar":
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    // RootElement is cast with as, so if the root is not a WebFormNode, reading
                    // WebFormGenerator throws a NullReferenceException.
                    return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum));
            }
            // Unknown property names end here, with the name and the node's Path placed in the
            // message.
            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Adds nothing, not even the AttributesNode, when the list is null or empty.
        /// </summary>
        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // If there are candidate attributes, generate a GRID instance with Attributes.
            if ((candidateAttributes != null) && (candidateAttributes.Count > 0))
            {
                // A single container is created and attached before the loop, so every candidate
                // becomes a child of this one AttributesNode.
                AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
                this.AddNewChild(atts);
                foreach (AbstractAttribute att in candidateAttributes)
                {
                    // Generate the grid columns with attribute name
                    AddAttribute(att, atts, useAttributes);
                }
            }
        }

        /// <summary>
        /// Needs Parent to be a BaseGridNode, because each direct cast-and-dereference below throws
        /// otherwise. The checks run in order: a grid SDT wins regardless of useAttributes, then
        /// variables are used when useAttributes is false, and attribute nodes come last.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            SDTVariableNode sdtNode = null;
            VariableNode variable = null;
            AttributeNode gattNode = null;
            // The return after adding the SDT field node keeps the variable and attribute branches
            // from also adding a node for the same candidate.
            if ((this.Parent as BaseGridNode).GridSDT != null)
            {
                sdtNode = new SDTVariableNode(atts, atts.FormDesignerPart);
                sdtNode.SDT = (this.Parent as BaseGridNode).GridSDT;
                sdtNode.CandidateInternalName = att.CandidateInternalName;
                sdtNode.Field = att.Field;
                atts.AddNewChild(sdtNode);
                return;
            }
            if (!useAttributes)
            {
                variable = new VariableNode(atts, atts.FormDesignerPart);
                variable.CandidateInternalName = att.CandidateInternalName;
                variable.BasedOn = att.BasedOn;
                variable.Visible = att.VisibleDefault;
                // These two flags are set independently, so a parent with both a transaction and a
                // data provider leaves both set to true.
                if ((this.Parent as BaseGridNode).BaseTrn != null)
                    variable.LoadFromAttribute = true;
                if ((this.Parent as BaseGridNode).DataProvider != null)
                    variable.LoadFromDataProvider = true;
                atts.AddNewChild(variable);
                return;
            }
            // With useAttributes true, a candidate whose BasedOn is not an attribute is dropped
            // and adds no child.
            if (att.BasedOn.BasedOn == BasedOnType.Attribute)
            {
                gattNode = new AttributeNode(atts, atts.FormDesignerPart);
                gattNode.CandidateInternalName = att.CandidateInternalName;
                // The attribute is referenced through a new KBObjectReference built from the
                // candidate's ObjKey.
                gattNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                gattNode.Visible = att.VisibleDefault;
                atts.AddNewChild(gattNode);
            }
        }

        /// <summary>
        /// Gives a fixed help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20120;
        }


        /// <summary>
        /// An explicit implementation, so the FormDesignerPart is exposed through
        /// IContentPageProperties only to callers holding the node as that interface.
        /// </summary>
        FormDesignerPart IContentPageProperties.FormDesignerPart
        {
            get { return this.FormDesignerPart; }
        }
    }
}
