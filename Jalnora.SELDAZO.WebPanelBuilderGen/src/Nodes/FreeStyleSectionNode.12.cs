/*
 * Designer node for a free-style grid section. It keeps paging settings and responsive column
 * counts in the node's property bag and answers default-value and visibility queries for them.
 * Paging queries go to ContentPagePropertiesBasicFunctions. The size-specific column counts
 * default to Columns and are shown only for the Responsive generator.
 * InferGridContentFromAttributes adds one AttributesNode and fills it with one child per
 * candidate; AddAttribute needs this node's parent to be a BaseGridNode.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Udm.Framework;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.ComponentModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout" , typeof(Icons), InternalNameVisible=false)]
    public class FreeStyleSectionNode : BaseDesignerNode,IGetCommands,IContentPageProperties,INodeGetDefaultValue,INodeIsVisibleProperty
    {

        /// <summary>
        /// Stored under the key "Page"; GetDefaultValue and IsVisibleProperty handle this name by
        /// delegating to ContentPagePropertiesBasicFunctions.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        [Description("Rows Per Page")]
        [BaseDesignerNodeVisibleResolver("")]
        public int Page
        {
            get { return GetPropertyValue<int>("Page"); }
            set { base.SetPropertyValue("Page", value); }
        }

        /// <summary>
        /// PagingMode, ScrollBar and PageOptions are listed with Page in the same delegating cases
        /// of GetDefaultValue and IsVisibleProperty.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("Page")]
        [NodePropertyDefinition]
        public PagingMode PagingMode
        {
            get { return GetPropertyValue<PagingMode>("PagingMode"); }
            set { base.SetPropertyValue("PagingMode", value); }
        }

       [BaseDesignerNodeDefaultValueResolver("")]
       [BaseDesignerNodeVisibleResolver("PagingMode")]
       [NodePropertyDefinition]
       public ScrollBar ScrollBar
       {
           get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
           set { base.SetPropertyValue("ScrollBar", value); }
       }

       [BaseDesignerNodeDefaultValueResolver("")]
       [BaseDesignerNodeVisibleResolver("Page:PagingMode")]
       [NodePropertyDefinition]
       public string PageOptions
       {
           get { return GetPropertyValue<string>("PageOptions"); }
           set { base.SetPropertyValue("PageOptions", value); }
       }

        /// <summary>
        /// Base column count, defaulting to 1; the four size-specific column properties below read
        /// it as their default until they get their own value.
        /// </summary>
        [Category("Appearance")]
        [NodePropertyDefinition]
        [DefaultValue(1)]
        public int Columns
        {
            get { return GetPropertyValue<int>("Columns"); }
            set { base.SetPropertyValue("Columns", value); }
        }

        /// <summary>
        /// Its default comes from the Columns case in GetDefaultValue, and its visibility from the
        /// Responsive check in IsVisibleProperty.
        /// </summary>
        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]

        public int ColumnsExtraSmall
        {
            get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
            set { base.SetPropertyValue("ColumnsExtraSmall", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsSmall
        {
            get { return GetPropertyValue<int>("ColumnsSmall"); }
            set { base.SetPropertyValue("ColumnsSmall", value); }
        }
        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>("ColumnsMedium"); }
            set { base.SetPropertyValue("ColumnsMedium", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>("ColumnsLarge"); }
            set { base.SetPropertyValue("ColumnsLarge", value); }
        }

        /// <summary>
        /// Gives null when the parent is missing or is not a BaseGridNode, because of the as cast.
        /// </summary>
        public BaseGridNode GetParentBaseGridNode()
        {
            return this.Parent as BaseGridNode;
        }

        #region IGetCommands Members

		/// <summary>
		/// An iterator, so each enumeration creates new command instances, in this fixed order:
		/// grid commands, then attribute and SDT commands, then multiple selection.
		/// </summary>
		public System.Collections.Generic.IEnumerable<IBaseDesignerNodeCommand> GetCommands()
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

        #endregion

        #region INodeGetDefaultValue Members

        /// <summary>
        /// The return value is true only when value ends up non-null. Names that are not listed
        /// fall through with value null and give false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                default:
                    break;
                case "Page":
                case "PagingMode":
                case "ScrollBar":
                case "PageOptions":
                    // The helper sets value and decides the result for the four paging properties.
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
                case "ColumnsExtraSmall":
                case "ColumnsMedium":
                case "ColumnsSmall":
                case "ColumnsLarge":
                    // The boxed int is never null, so these names always give true. For example,
                    // with Columns = 3 and no own value, ColumnsLarge defaults to 3.
                    value = GetPropertyValue<int>("Columns");
                    break;

            }
            return value != null;
            
        }

        #endregion

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Every property that reaches this method must have a case here. Any other name throws
        /// WebPanelDesignerException, with the property name and the node path in the message.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {

                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
                case "Page":
                case "ScrollBar":
                case "PagingMode":
                case "PageOptions":
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);

                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    
                    // The root element must be a WebFormNode; the column sizes are visible only
                    // when its generator is Responsive.
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;

            }
           
        }

        #endregion

        /// <summary>
        /// A null or empty list adds nothing, so no empty AttributesNode is created. Otherwise one
        /// AttributesNode is attached to this node, and each candidate is added to it in list
        /// order.
        /// </summary>
        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
                base.AddNewChild(atts);
                foreach (AbstractAttribute att in candidateAttributes)
                    AddAttribute(att, atts, useAttributes);
            }
        }



        /// <summary>
        /// Chooses one child node type per candidate: a grid SDT comes first, then useAttributes
        /// picks an attribute node or a variable node.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            SDTVariableNode sdtNode = null;
            VariableNode varNode = null;
            AttributeNode attNode = null;

            // If the parent grid has an SDT, every candidate becomes an SDTVariableNode bound to
            // that SDT and the candidate's field, whatever useAttributes says.
            if (((this.Parent as BaseGridNode).GridSDT != null))
            {
                sdtNode = new SDTVariableNode(atts, atts.FormDesignerPart);
                sdtNode.SDT = (this.Parent as BaseGridNode).GridSDT;
                sdtNode.CandidateInternalName = att.CandidateInternalName;
                sdtNode.Field = att.Field;
                atts.AddNewChild(sdtNode);
                return;
            }

            switch (useAttributes)
            {
                case true:
                    // Candidates whose BasedOn is not an attribute are skipped here without adding
                    // any node.
                    if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                    {
                        attNode = new AttributeNode(atts, atts.FormDesignerPart);
                        attNode.CandidateInternalName = att.CandidateInternalName;
                        attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                        attNode.Visible = att.VisibleDefault;
                        atts.AddNewChild(attNode);
                    }
                    break;
                case false:
                    // A variable copies the candidate's BasedOn. It loads from an attribute when
                    // the grid has a base transaction, and from a data provider when it has one;
                    // both flags can be set together.
                    varNode = new VariableNode(atts, atts.FormDesignerPart);
                    varNode.CandidateInternalName = att.CandidateInternalName;
                    varNode.BasedOn = att.BasedOn;
                    varNode.Visible = att.VisibleDefault;
                    if ((this.Parent as BaseGridNode).BaseTrn != null)
                        varNode.LoadFromAttribute = true;
                    if (((this.Parent as BaseGridNode).DataProvider != null))
                        varNode.LoadFromDataProvider = true;
                    atts.AddNewChild(varNode);
                    break;
            }
        }

        #region IHelpableNode Members

        /// <summary>
        /// Fixed help page number for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20120;
        }

        #endregion

        #region IContentPageProperties Members

        /// <summary>
        /// Explicit interface implementation that gives out this node's own FormDesignerPart; the
        /// paging helpers above receive this node as their argument.
        /// </summary>
        FormDesignerPart IContentPageProperties.FormDesignerPart
        {
            get { return this.FormDesignerPart; }
        }

        #endregion

     
    }
}
