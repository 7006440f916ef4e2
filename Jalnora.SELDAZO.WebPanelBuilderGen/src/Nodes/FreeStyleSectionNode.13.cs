/*
 * Defines the designer node for a free-style section of a web panel. It exposes paging settings
 * and per-breakpoint column counts, all stored by name in the base node's property bag. Defaults
 * and visibility for the four paging properties are passed to ContentPagePropertiesBasicFunctions.
 * Each breakpoint column count defaults to the current Columns value and is visible only when the
 * root web form uses the Sencha generator. InferGridContentFromAttributes adds one AttributesNode
 * child and fills it with one child per candidate attribute. The kind of each child depends on the
 * state of the parent grid node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.StructuredTypes.UI.GUIControls;
using Jalnora.SELDAZO.ObjectDesigner.StructuredTypes.UI.TypeDescriptors;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Every property reads and writes its value through GetPropertyValue/SetPropertyValue under a
    /// string key. That key must match the property name and the case labels in GetDefaultValue and
    /// IsVisibleProperty, or the lookups there will miss it.
    /// </summary>
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands, IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		#region Paging   
		/// <summary>
		/// Page, PagingMode, ScrollBar and PageOptions form the paging group. Their defaults and
		/// visibility are not decided here: GetDefaultValue and IsVisibleProperty pass these names,
		/// with this node, to ContentPagePropertiesBasicFunctions.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Rows Per Page")]
        [BaseDesignerNodeDefaultValueResolverAttribute("")]
        [BaseDesignerNodeVisibleResolver("")]
        public int Page
		{
            get { return GetPropertyValue<int>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

        [NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
        [BaseDesignerNodeVisibleResolver("Page")]
        public PagingMode PagingMode
		{
            get { return GetPropertyValue<PagingMode>("PagingMode"); }
			set { SetPropertyValue("PagingMode", value); }
		}

        [BaseDesignerNodeDefaultValueResolverAttribute("")]
        [BaseDesignerNodeVisibleResolver("PagingMode")]  
        [NodePropertyDefinition]
		public ScrollBar ScrollBar
		{
            get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
			set { SetPropertyValue("ScrollBar", value); }
		}

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolverAttribute("")]
        [BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		public string PageOptions
		{
            get { return GetPropertyValue<string>("PageOptions"); }
			set { SetPropertyValue("PageOptions", value); }
		}
		#endregion

		#region Columns 
		/// <summary>
		/// Base column count, declared with a default of 1. The four breakpoint properties below
		/// take their default from the current value of this property, not from the constant.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(1)]
		[Category("Appearance")]
        public int Columns
		{
            get { return GetPropertyValue<int>("Columns"); }
			set { SetPropertyValue("Columns", value); }
		}

		/// <summary>
		/// Through GetDefaultValue, the default follows Columns. For example, with Columns set to 3
		/// and nothing stored here, the default offered is 3.
		/// </summary>
		[NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
		[Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsExtraSmall
		{
            get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsSmall
		{
            get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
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
		/// Returns null when the node has no parent or when the parent is not a BaseGridNode,
		/// because of the "as" cast.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return this.Parent as BaseGridNode;
        }

        /// <summary>
        /// An iterator that yields eight command objects in a fixed order. Each enumeration creates
        /// fresh instances, so callers get new command objects every time they walk the sequence.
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
        /// Returns true with a value for the eight known property names. Any other name returns
        /// false with a null value, which leaves the default to the caller. The column breakpoints
        /// read Columns at call time, so changing Columns moves their default too.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Page":
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
                case "PagingMode":
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
                case "ScrollBar":
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
                case "PageOptions":
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
                case "ColumnsExtraSmall":
                    value = GetPropertyValue<int>("Columns");
                    return true;
                case "ColumnsSmall":
                    value = GetPropertyValue<int>("Columns");
                    return true;
                case "ColumnsMedium":
                    value = GetPropertyValue<int>("Columns");
                    return true;
                case "ColumnsLarge":
                    value = GetPropertyValue<int>("Columns");
                    return true;
                default:
                    value = null;
                    return false;
            }
        }

        /// <summary>
        /// Unlike GetDefaultValue, an unknown name throws WebPanelDesignerException instead of
        /// returning false. Any new property that carries a visible resolver therefore needs a case
        /// here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Page":
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
                case "PagingMode":
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
                case "ScrollBar":
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
                case "PageOptions":
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    // The four breakpoint properties are shown only when the root element's
                    // WebFormGenerator is Sencha. The root is reached through FormDesignerPart and
                    // cast to WebFormNode.
                    return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Sencha);
                default: throw new Exception.WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// A null or empty list adds nothing, and no AttributesNode is created. Otherwise one
        /// AttributesNode is added as a child of this section, and each candidate is added to it in
        /// list order.
        /// </summary>
        internal void InferGridContentFromAttributes(System.Collections.Generic.List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
                base.AddNewChild(atts);

                foreach (AbstractAttribute att in candidateAttributes)
                {
                    AddAttribute(att, atts, useAttributes);
                }
            }
        }

        /// <summary>
        /// Picks the child type by priority. If the parent grid has a GridSDT, every candidate
        /// becomes an SDTVariableNode bound to that SDT and field, and useAttributes is ignored.
        /// Otherwise, with useAttributes set, only candidates based on an attribute become
        /// AttributeNodes, and the rest are skipped. Otherwise every candidate becomes a
        /// VariableNode. The method casts Parent to BaseGridNode on each access.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            if ((this.Parent as BaseGridNode).GridSDT != null)
            {
                SDTVariableNode varNode = new SDTVariableNode(atts, atts.FormDesignerPart);
                varNode.SDT = (this.Parent as BaseGridNode).GridSDT;
                varNode.CandidateInternalName = att.CandidateInternalName;
                varNode.Field = att.Field;
                atts.AddNewChild(varNode);
            }
            else if (useAttributes)
            {
                // Candidates whose BasedOn kind is not Attribute fall through this branch without
                // adding any child.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    AttributeNode newAttNode = new AttributeNode(atts, atts.FormDesignerPart);

                    newAttNode.CandidateInternalName = att.CandidateInternalName;
                    // The attribute node refers to the knowledge base object by the key held in
                    // the candidate's BasedOn, through a new KBObjectReference.
                    newAttNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    newAttNode.Visible = att.VisibleDefault;
                    atts.AddNewChild(newAttNode);
                }
            }
            else
            {
                // The variable copies the candidate's BasedOn and default visibility. Its load
                // flags come from the parent grid: a base transaction sets LoadFromAttribute, and
                // a data provider sets LoadFromDataProvider. Both flags are set when the grid has
                // both.
                VariableNode varNode = new VariableNode(atts, atts.FormDesignerPart);
                varNode.CandidateInternalName = att.CandidateInternalName;
                varNode.BasedOn = att.BasedOn;
                varNode.Visible = att.VisibleDefault;
                if ((this.Parent as BaseGridNode).BaseTrn != null)
                    varNode.LoadFromAttribute = true;
                if ((this.Parent as BaseGridNode).DataProvider != null)
                    varNode.LoadFromDataProvider = true;

                atts.AddNewChild(varNode);
            }
        }

        public override int GetHelpPageId()
        {
            return 20120;
        }

        #region IContentPageProperties

        /// <summary>
        /// Explicit interface implementation. Code that holds this node as IContentPageProperties
        /// reaches the same FormDesignerPart as the base node.
        /// </summary>
        FormDesignerPart IContentPageProperties.FormDesignerPart
        {
            get { return this.FormDesignerPart; }
        }
        #endregion

    }
}
