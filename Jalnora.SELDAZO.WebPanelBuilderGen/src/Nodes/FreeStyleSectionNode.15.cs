/*
 * Defines a designer node for a free-style section inside a grid, whose settings live in the
 * node's property bag and are read and written through GetPropertyValue and SetPropertyValue. Four
 * paging properties get their defaults and visibility from ContentPagePropertiesBasicFunctions,
 * while the four breakpoint column counts default to Columns and are shown only for one web form
 * generator. The node offers a fixed set of add commands. InferGridContentFromAttributes turns
 * candidate attributes into child nodes under a new AttributesNode; the node type depends on the
 * parent BaseGridNode's SDT, transaction and data provider, so the node's Parent must be a
 * BaseGridNode before it is called.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Architecture.Common.Objects;
using LanviRa.Resources;
using System.ComponentModel;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
    public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands, IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty
    {
        /// <summary>
        /// Its default value and its visibility are not fixed here: GetDefaultValue and
        /// IsVisibleProperty pass "Page" on to ContentPagePropertiesBasicFunctions, as they do for
        /// PagingMode, ScrollBar and PageOptions.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Rows Per Page")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("")]        
        public int Page { get { return GetPropertyValue<int>("Page"); } set { SetPropertyValue("Page", value); } }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Page")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public PagingMode PagingMode { get { return GetPropertyValue<PagingMode>("PagingMode"); } set { SetPropertyValue("PagingMode", value); } }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("PagingMode")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public ScrollBar ScrollBar { get { return GetPropertyValue<ScrollBar>("ScrollBar"); } set { SetPropertyValue("ScrollBar", value); } }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Page:PagingMode")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PageOptions { get { return GetPropertyValue<string>("PageOptions"); } set { SetPropertyValue("PageOptions", value); } }

        /// <summary>
        /// Base column count, with a declared default of 1; the four breakpoint column properties
        /// below take their default from this value.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(1)]
        [NodePropertyDefinition]
        public int Columns { get { return GetPropertyValue<int>("Columns"); } set { SetPropertyValue("Columns", value); } }

 

        /// <summary>
        /// Falls back to Columns through GetDefaultValue; for example, with Columns set to 3 and
        /// this property never set, the default resolved is 3.
        /// </summary>
        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        public int ColumnsExtraSmall { get { return GetPropertyValue<int>("ColumnsExtraSmall"); } set { SetPropertyValue("ColumnsExtraSmall", value); } }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        public int ColumnsSmall { get { return GetPropertyValue<int>("ColumnsSmall"); } set { SetPropertyValue("ColumnsSmall", value); } }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        public int ColumnsMedium { get { return GetPropertyValue<int>("ColumnsMedium"); } set { SetPropertyValue("ColumnsMedium", value); } }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        public int ColumnsLarge { get { return GetPropertyValue<int>("ColumnsLarge"); } set { SetPropertyValue("ColumnsLarge", value); } }

        #region Methods
        /// <summary>
        /// Returns null when the parent is missing or is not a BaseGridNode, so callers that read
        /// grid settings through it need such a parent.
        /// </summary>
        public BaseGridNode GetParentBaseGridNode()
        {
            return Parent as BaseGridNode;

        }

        /// <summary>
        /// An iterator, so the eight commands are created lazily and in this order, with new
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
        /// Returns true only when a default was found, and puts it in value; the properties
        /// argument is not read.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    // The boxed int is never null, so the final check returns true for the four
                    // column properties.
                    value = GetPropertyValue<int>("Columns");
                    break;                
                case "Page":
                case "PagingMode":
                case "PageOptions":
                case "ScrollBar":
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
                default:
                    // Any other property name gives a null value and therefore a false result.
                    value = null;
                    break;
            }
            return value != null;
        }

        /// <summary>
        /// Every property named here must be listed in the switch, or the call throws instead of
        /// returning false.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Page":
                case "PagingMode":
                case "ScrollBar":
                case "PageOptions":
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    // The column properties are visible only when the root WebFormNode's generator
                    // equals the default value of WebFormGenerators_Enum, which is its zero value.
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum);
            }
            // The message carries the property name and this node's Path, so an unresolved
            // property can be traced to its node.
            throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// Does nothing on a null or empty list; otherwise adds one AttributesNode to this node and
        /// fills it with one child per candidate, in list order.
        /// </summary>
        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                AttributesNode atts = new AttributesNode(this, FormDesignerPart);
                this.AddNewChild(atts);
                foreach (AbstractAttribute attribute in candidateAttributes)
                {
                    AddAttribute(attribute, atts, useAttributes);
                }
            }
        }

        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            VariableNode variable;
            AttributeNode attribute;

            // The branches are tried in a fixed order: a grid SDT wins over useAttributes, and a
            // plain variable is built only when neither applies.
            if (this.GetParentBaseGridNode().GridSDT != null)
            {
                // Each SDT variable gets its SDT from the parent grid and its Field from the
                // candidate, so every child refers to the same grid SDT.
                SDTVariableNode sdtVariable = new SDTVariableNode(atts, atts.FormDesignerPart);
                sdtVariable.SDT = this.GetParentBaseGridNode().GridSDT;
                sdtVariable.CandidateInternalName = att.CandidateInternalName;
                sdtVariable.Field = att.Field;
                atts.AddNewChild(sdtVariable);
            }
            else if (useAttributes)
            {
                // When useAttributes is set but the candidate is not based on an attribute, no
                // child is added for it.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    attribute = new AttributeNode(atts, atts.FormDesignerPart);
                    attribute.CandidateInternalName = att.CandidateInternalName;
                    attribute.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    attribute.Visible = att.VisibleDefault;
                    atts.AddNewChild(attribute);
                }
            }
            else
            {
                // A variable keeps the candidate's BasedOn and default visibility and is loaded
                // from the grid's source.
                variable = new VariableNode(atts, atts.FormDesignerPart);
                variable.CandidateInternalName = att.CandidateInternalName;
                variable.BasedOn = att.BasedOn;
                variable.Visible = att.VisibleDefault;

                // The two load flags are set separately, so a grid that has both a transaction and
                // a data provider sets both on the variable.
                if (this.GetParentBaseGridNode().BaseTrn != null)
                {
                    variable.LoadFromAttribute = true;
                }
                if (this.GetParentBaseGridNode().DataProvider != null)
                {
                    variable.LoadFromDataProvider = true;                    
                }
                atts.AddNewChild(variable);
            }  
        }

        #endregion                

        public override int GetHelpPageId()
        {
            // The help page id is a constant and does not depend on any property.
            return 20120;
        }
    
        /// <summary>
        /// Explicit interface implementation that hands the base node's FormDesignerPart to
        /// IContentPageProperties callers.
        /// </summary>
        FormDesignerPart IContentPageProperties.FormDesignerPart
        {
            get { return this.FormDesignerPart; }
        }
    }
}
