/*
 * Defines a grid section node for a form designer, exposing paging properties and a base column
 * count with four sized column variants. Every property is stored through the base
 * GetPropertyValue/SetPropertyValue under its own name string, and GetDefaultValue and
 * IsVisibleProperty switch on those same strings, so a renamed property must be renamed in all
 * three places. Paging names are delegated to ContentPagePropertiesBasicFunctions, while the
 * column variants are resolved here. InferGridContentFromAttributes adds one AttributesNode child,
 * then AddAttribute decides, per candidate, whether to add an SDT variable, a model attribute or a
 * plain variable, based on the parent BaseGridNode's state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using Artech.Common.Properties;

using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.IO.Interop_Db;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Constants;
using LanviRa.Resources;
using LanviRa.Utils;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.GXHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Attributes;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Registers the node under "FreeStyleSection" with a layout icon, with its internal name
    /// hidden; the implemented interfaces are how the designer asks it for commands, defaults and
    /// property visibility.
    /// </summary>
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    public class FreeStyleSectionNode  : BaseDesignerNode, IGetCommands , IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty

    {      
        #region ContentPageProperties
        
        /// <summary>
        /// The value lives in the property bag under "Page"; its visibility and default come from
        /// the "Page" cases of IsVisibleProperty and GetDefaultValue rather than from the attribute
        /// arguments alone.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Rows Per Page")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public int Page
        {
            get { return GetPropertyValue<int>("Page"); }
            set { this.SetPropertyValue("Page", value); }
        }
        /// <summary>
        /// Corresponds to Web Grid PagingMode property
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Page")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public PagingMode PagingMode
        {
            get { return GetPropertyValue<PagingMode>("PagingMode"); }
            set { this.SetPropertyValue("PagingMode", value); }
        }
        /// <summary>
        /// Corresponds to Web Grid ScrollBar property
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("PagingMode")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public ScrollBar ScrollBar
        {
            get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
            set { this.SetPropertyValue("ScrollBar", value); }
        }
        /// <summary>
        /// Corresponds to Web Grid PageOptions property
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Page:PagingMode")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PageOptions
        {
            get { return GetPropertyValue<string>("PageOptions"); }
            set { this.SetPropertyValue("PageOptions", value); }
        }
        #endregion
        /// <summary>
        /// Base column count, defaulting to 1, which also supplies the default for the four sized
        /// Columns properties below.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(1)]
        public int Columns
        {
            get { return GetPropertyValue<int>("Columns"); }
            set { this.SetPropertyValue("Columns", value); }
        }
        /// <summary>
        /// Shown only when the form's generator is HTML_5; until set, it reports the current
        /// Columns value, e.g. Columns 3 gives 3 here.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]

        public int ColumnsExtraSmall
        {
            get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
            set { this.SetPropertyValue("ColumnsExtraSmall", value); }
        }
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        public int ColumnsSmall
        {
            get { return GetPropertyValue<int>("ColumnsSmall"); }
            set { this.SetPropertyValue("ColumnsSmall", value); }
        }
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>("ColumnsMedium"); }
            set { this.SetPropertyValue("ColumnsMedium", value); }
        }
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>("ColumnsLarge"); }
            set { this.SetPropertyValue("ColumnsLarge", value); }
        }

        /// <summary>
        /// Yields null when the parent is some other node type; AddAttribute does its own casts and
        /// does not use this helper.
        /// </summary>
        public BaseGridNode GetParentBaseGridNode()
        {
            return Parent as BaseGridNode;
        }
        
        #region IGetCommands Members


        /// <summary>
        /// Gets the commands based on the design of this node.
        /// </summary>
        /// <returns>The design commands based on the design of this node.</returns>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Commands are produced lazily in this fixed order, so callers that list them see
            // grid-adding commands first, then attribute-adding ones, then SDT and multiple
            // selection.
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
        /// Returns true with value filled in for names it knows and false with value null for any
        /// other name, letting the caller fall back to its own default.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Page":
                case "PagingMode":
                case "ScrollBar":
                case "PageOptions":
                    // The four paging names share one default routine that receives this node as
                    // the content page.
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    // Reads Columns at call time, so an unset ColumnsMedium follows later changes
                    // to Columns; with Columns 2 the default is 2.
                    value = GetPropertyValue<int>("Columns");
                    return true;
                default :
                    value = null;
                    return false;
            }
        }

        #endregion

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Unlike GetDefaultValue, an unknown property name throws a WebPanelDesignerException
        /// carrying the name and this node's path instead of returning a value.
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
                    // Relies on the designer's root element being a WebFormNode; the sized column
                    // properties are visible only when its WebFormGenerator is HTML_5.
                    return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator
                        == WebFormGenerators_Enum.HTML_5);

                default:
                    throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(
                        String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }
        #endregion

        #region Infer Attributes
        /// <summary>
        /// A null or empty list adds nothing; otherwise a single AttributesNode is attached to this
        /// node first, and every candidate is then added beneath it in list order.
        /// </summary>
        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                AttributesNode gridAttributes = new AttributesNode(this, this.FormDesignerPart);
                this.AddNewChild(gridAttributes);
                foreach (AbstractAttribute gridAtt in candidateAttributes)
                    AddAttribute(gridAtt, gridAttributes, useAttributes);
            }
        }
        /// <summary>
        /// Precedence is fixed: a grid SDT wins over useAttributes, which wins over creating a
        /// plain variable, so useAttributes is ignored whenever the parent grid has an SDT.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            SDTVariableNode newSDTVariable;
            VariableNode newVariable;
            AttributeNode newAttribute;
            // Requires the parent to be a BaseGridNode; the cast is repeated at each use rather
            // than stored.
            if ((this.Parent as BaseGridNode).GridSDT != null) // if grid has an SDT, infer columns from SDT
            {
                // The SDT variable takes the grid's SDT plus the candidate's field, so each column
                // maps to one field of that SDT.
                newSDTVariable = new SDTVariableNode(atts, atts.FormDesignerPart);
                newSDTVariable.SDT = (this.Parent as BaseGridNode).GridSDT;
                newSDTVariable.CandidateInternalName = att.CandidateInternalName;
                newSDTVariable.Field = att.Field;
                atts.AddNewChild(newSDTVariable);
            }
            else if (useAttributes) // get columns from Attributes in the model.
            {
                // In attribute mode only candidates based on a model attribute produce a node; any
                // other candidate is skipped and adds no column.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    newAttribute = new AttributeNode(atts, atts.FormDesignerPart);
                    newAttribute.CandidateInternalName = att.CandidateInternalName;
                    // The node references the model attribute through its object key instead of
                    // copying the attribute itself.
                    newAttribute.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    newAttribute.Visible = att.VisibleDefault;
                    atts.AddNewChild(newAttribute);
                }
            }
            else
            {
                // Fallback path: the variable keeps the candidate's BasedOn and default
                // visibility.
                newVariable = new VariableNode(atts, atts.FormDesignerPart);
                newVariable.CandidateInternalName = att.CandidateInternalName;
                newVariable.BasedOn = att.BasedOn;
                newVariable.Visible = att.VisibleDefault;
                // The two load flags are set independently, so a parent with both a transaction
                // and a data provider gets both flags set.
                if ((this.Parent as BaseGridNode).BaseTrn != null) // if grid has a Transaction, load the variable from it
                    newVariable.LoadFromAttribute = true;
                if ((this.Parent as BaseGridNode).DataProvider != null) // if grid has a DataProvider, load the variable from it
                    newVariable.LoadFromDataProvider = true;
                atts.AddNewChild(newVariable);
            }
         }
        #endregion

        /// <summary>
        /// Returns a fixed help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20120;
        }
        #region IContentPageProperties Members

        /// <summary>
        /// Explicit implementation that hands IContentPageProperties the same FormDesignerPart the
        /// node already carries.
        /// </summary>
        FormDesignerPart IContentPageProperties.FormDesignerPart
        {
            get { return this.FormDesignerPart; }
        }

        #endregion
    }

}
