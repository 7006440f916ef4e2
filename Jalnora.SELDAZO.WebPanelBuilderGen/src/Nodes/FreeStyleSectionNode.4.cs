/*
 * Models a grid-content node in the web panel designer, and it expects its parent to be a
 * BaseGridNode. Paging and per-size column settings are stored by name through GetPropertyValue
 * and SetPropertyValue. GetDefaultValue and IsVisibleProperty answer for those names: paging
 * questions go to ContentPagePropertiesBasicFunctions, and each size-specific column count falls
 * back to Columns. InferGridContentFromAttributes adds one AttributesNode child and fills it
 * through AddAttribute. AddAttribute picks an SDT field, attribute or variable node from the
 * parent grid's state.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
    public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands, IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty
    {

        #region Properties
        /// <summary>
        /// Each property here that carries a BaseDesignerNodeVisibleResolver attribute has a
        /// matching case in IsVisibleProperty. Its string key must match both the getter/setter key
        /// and the switch labels, or visibility resolution throws.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [Description("Rows Per Page")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public int Page
        {
            get { return GetPropertyValue<int>("Page"); }
            set { SetPropertyValue("Page", value); }
        }
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Page")]
        public PagingMode PagingMode
        {
            get { return GetPropertyValue<PagingMode>("PagingMode"); }
            set { SetPropertyValue("PagingMode", value); }
        }

        [BaseDesignerNodeVisibleResolver("PagingMode")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        public ScrollBar ScrollBar
        {
            get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
            set { SetPropertyValue("ScrollBar", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Page:PagingMode")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PageOptions
        {
            get { return GetPropertyValue<string>("PageOptions"); }
            set { SetPropertyValue("PageOptions", value); }
        }

        /// <summary>
        /// Columns has no visible or default resolver and no case in either switch, so its default
        /// comes only from DefaultValue(1). It also serves as the fallback for the four
        /// size-specific column counts below.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(1)]
        public int Columns
        {
            get { return GetPropertyValue<int>("Columns"); }
            set { SetPropertyValue("Columns", value); }
        }

        /// <summary>
        /// GetDefaultValue gives this property the current Columns value as its default. For
        /// example, with Columns set to 3, the default reported here is 3.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [NodePropertyDefinition]
        [Category("Appearance")]
        public int ColumnsExtraSmall
        {
            get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
            set { SetPropertyValue("ColumnsExtraSmall", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        public int ColumnsSmall
        {
            get { return GetPropertyValue<int>("ColumnsSmall"); }
            set { SetPropertyValue("ColumnsSmall", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>("ColumnsMedium"); }
            set { SetPropertyValue("ColumnsMedium", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>("ColumnsLarge"); }
            set { SetPropertyValue("ColumnsLarge", value); }
        }
        #endregion
        /// <summary>
        /// Returns null when the parent is missing or is not a BaseGridNode.
        /// </summary>
        public BaseGridNode GetParentBaseGridNode()
        {
            return Parent as BaseGridNode;
        }
        /// <summary>
        /// The iterator is lazy: each enumeration creates eight new command instances in this
        /// order, rather than reusing objects.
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
        /// The properties bag argument is not read. Names outside the two groups report false with
        /// a null value.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "PageOptions":
                case "ScrollBar":
                case "PagingMode":
                case "Page":
                    // The node passes itself as IContentPageProperties, so the helper reads the
                    // paging properties through that interface, including the explicit
                    // FormDesignerPart below.
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, (IContentPageProperties)this, out value);
                case "ColumnsExtraSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                case "ColumnsSmall":
                    // This branch always returns true, because the boxed int is never null, even
                    // when Columns is 0.
                    value = GetPropertyValue<int>("Columns");
                    return true;
                default:
                    value = null;
                    break;
            }
            // Only the default branch reaches this line, and it has just set value to null, so the
            // result here is false.
            return (value != null);
        }

        /// <summary>
        /// Unlike GetDefaultValue, an unlisted property name is not quietly answered. It raises
        /// WebPanelDesignerException with the name and this node's path.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "PageOptions":
                case "ScrollBar":
                case "PagingMode":
                case "Page":
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, (IContentPageProperties)this);
                case "ColumnsExtraSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                case "ColumnsSmall":
                    // The four size-specific column counts show only when the designer's root
                    // element is a WebFormNode whose generator is BasicHTML. This line requires
                    // that root to be a WebFormNode.
                    return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.BasicHTML);
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

       
        /// <summary>
        /// A null or empty list adds nothing. Otherwise every call adds a further AttributesNode
        /// child, even if one already exists. The child is attached before it is filled.
        /// </summary>
        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {

            if ((candidateAttributes != null) && (candidateAttributes.Count > 0))
            {
                AttributesNode attsNode = new AttributesNode(this, this.FormDesignerPart);
                this.AddNewChild(attsNode);

                foreach (var att in candidateAttributes)
                {
                    AddAttribute(att, attsNode, useAttributes);
                }
            }
        }
        /// <summary>
        /// Three cases are tried in order. An SDT on the parent grid wins over everything. Next,
        /// useAttributes restricts output to attribute-based candidates. Otherwise a variable node
        /// is built. Parent must be a BaseGridNode, because it is cast and used without a null
        /// check.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            if ((this.Parent as BaseGridNode).GridSDT != null)
            {
                // In the SDT case useAttributes and the candidate's visibility default are
                // ignored. Only the grid's SDT, the internal name and the field are copied.
                SDTVariableNode new_att_sdt = new SDTVariableNode(atts, atts.FormDesignerPart);
                new_att_sdt.SDT = (this.Parent as BaseGridNode).GridSDT;
                new_att_sdt.CandidateInternalName = att.CandidateInternalName;
                new_att_sdt.Field = att.Field;
                atts.AddNewChild(new_att_sdt);
                return;
            }

            if (useAttributes)
            {
                // With useAttributes set, only candidates based on an attribute become attribute
                // nodes. All other candidates are dropped without a node rather than becoming
                // variables.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    AttributeNode new_att_real = new AttributeNode(atts, atts.FormDesignerPart);
                    new_att_real.CandidateInternalName = att.CandidateInternalName;
                    new_att_real.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    new_att_real.Visible = att.VisibleDefault;
                    atts.AddNewChild(new_att_real);
                }
                return;
            }

            // The variable copies the candidate's BasedOn whatever its kind, so non-attribute
            // candidates also get a node on this path.
            VariableNode new_att = new VariableNode(atts, atts.FormDesignerPart);
            new_att.CandidateInternalName = att.CandidateInternalName;
            new_att.BasedOn = att.BasedOn;
            new_att.Visible = att.VisibleDefault;
            // The two load flags are set independently. A parent grid that has both a base
            // transaction and a data provider sets both of them on the variable.
            if ((this.Parent as BaseGridNode).BaseTrn != null)
            {
                new_att.LoadFromAttribute = true;
            }
            if ((this.Parent as BaseGridNode).DataProvider != null)
            {
                new_att.LoadFromDataProvider = true;
            }
            atts.AddNewChild(new_att);
        }

        public override int GetHelpPageId()
        {
            return 20120;
        }
        /// <summary>
        /// Explicit interface implementation that re-exposes the inherited FormDesignerPart as the
        /// FormDesignerPart type for IContentPageProperties callers. The cast throws if the
        /// inherited value has a different type.
        /// </summary>
        FormDesignerPart IContentPageProperties.FormDesignerPart
        {
            get
            {
                return (FormDesignerPart)this.FormDesignerPart;
            }
        }
    }
}
