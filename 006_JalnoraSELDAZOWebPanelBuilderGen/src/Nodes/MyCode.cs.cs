using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
    public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands, IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty
    {
        #region node properties

        [NodePropertyDefinition, Description("Rows Per Page")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("")]

        public int Page
        {
            get { return GetPropertyValue<int>("Page"); }
            set { this.SetPropertyValue("Page", (object)value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("Page")]
        public PagingMode PagingMode
        {
            get { return GetPropertyValue<PagingMode>("PagingMode"); }
            set { this.SetPropertyValue("PagingMode", (object)value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("PagingMode")]
        public ScrollBar ScrollBar
        {
            get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
            set { this.SetPropertyValue("ScrollBar", (object)value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("Page:PagingMode")]
        public string PageOptions
        {
            get { return GetPropertyValue<string>("PageOptions"); }
            set { this.SetPropertyValue("PageOptions", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(1)]
        public int Columns
        {
            get { return GetPropertyValue<int>("Columns"); }
            set { this.SetPropertyValue("Columns", (object)value); }
        }

        /// <summary>
        /// The default comes from Columns, and visibility is re-evaluated through IsVisibleProperty
        /// when the parent changes.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsExtraSmall
        {
            get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
            set { this.SetPropertyValue("ColumnsExtraSmall", (object)value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsSmall
        {
            get { return GetPropertyValue<int>("ColumnsSmall"); }
            set { this.SetPropertyValue("ColumnsSmall", (object)value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>("ColumnsMedium"); }
            set { this.SetPropertyValue("ColumnsMedium", (object)value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>("ColumnsLarge"); }
            set { this.SetPropertyValue("ColumnsLarge", (object)value); }
        }

        #endregion //node properties

        #region helper methods

        /// <summary>
        /// Returns null when the parent is not a BaseGridNode.
        /// </summary>
        public BaseGridNode GetParentBaseGridNode()
        {
            return Parent as BaseGridNode;
        }

        #endregion //helper methods

        #region IGetCommands implementation

        /// <summary>
        /// Commands are yielded lazily in this order, which is presumably the order they are
        /// offered in the designer.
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

        #endregion //IGetCommands implementation

        #region Interface implementation : INodeGetDefaultValue

        /// <summary>
        /// Returns true only when a default was produced. Every responsive column size defaults to
        /// the current Columns value, so Columns = 3 gives 3 for ExtraSmall through Large until one
        /// is set on its own.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "ColumnsLarge":
                case "ColumnsMedium":
                case "ColumnsSmall":
                case "ColumnsExtraSmall":
                    value = GetPropertyValue<int>("Columns");
                    break;
                case "Page":
                case "ScrollBar":
                case "PageOptions":
                case "PagingMode":
                    // Paging properties use the shared content-page rules, and their return value
                    // is passed back unchanged.
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
                default:
                    value = null;
                    break;
            }
            // A boxed int is never null, so the column cases always report a default, even when
            // Columns is 0.
            return (value != null);
        }

        #endregion //Interface implementation : INodeGetDefaultValue

        #region Interface implementation : INodeIsVisibleProperty

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "PageOptions":
                case "Page":
                case "ScrollBar":
                case "PagingMode":
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
                //Hard code when the form is native.
                case "ColumnsLarge":
                case "ColumnsMedium":
                case "ColumnsSmall":
                case "ColumnsExtraSmall":
                    // Responsive column counts are shown only when the root form is generated by
                    // LanviRa. The root element is cast with "as", so a root that is not a
                    // WebFormNode gives null and this line throws.
                    return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.LanviRa);
                default:
                    // Every property that names this node as its visibility resolver must have a
                    // case here. An unlisted name throws instead of defaulting to visible.
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        #endregion //Interface implementation : INodeIsVisibleProperty

        #region internal methods

        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // A null or empty candidate list adds nothing, not even an empty attributes group.
            if ((candidateAttributes != null) && (candidateAttributes.Count > 0))
            {
                //Create a Attributes Group.
                AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
                // The group is attached to this node before it is filled, so each child is added
                // to a group that already has a parent.
                this.AddNewChild(atts);
                foreach (AbstractAttribute att in candidateAttributes)
                    AddAttribute(att, atts, useAttributes);
            }
        }

        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            // Assumes the parent is a BaseGridNode. Under any other parent the cast gives null and
            // the next line throws.
            BaseGridNode parentGrid = this.Parent as BaseGridNode;
            // An SDT on the parent grid takes precedence over useAttributes. Every candidate then
            // becomes an SDT variable bound to that SDT's field, whatever it is based on.
            if (parentGrid.GridSDT != null)
            {
                SDTVariableNode sdtVariable = new SDTVariableNode(atts, atts.FormDesignerPart);
                sdtVariable.SDT = parentGrid.GridSDT;
                sdtVariable.CandidateInternalName = att.CandidateInternalName;
                sdtVariable.Field = att.Field;
                atts.AddNewChild(sdtVariable);
            }
            else if (useAttributes)
            {
                // When attributes are requested, only candidates based on an attribute produce a
                // node. Other candidates are skipped silently, so the group can hold fewer
                // children than there were candidates.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    AttributeNode attribute = new AttributeNode(atts, atts.FormDesignerPart);
                    attribute.CandidateInternalName = att.CandidateInternalName;
                    attribute.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    attribute.Visible = att.VisibleDefault;
                    atts.AddNewChild(attribute);
                }
            }
            else
            {
                VariableNode variable = new VariableNode(atts, atts.FormDesignerPart);
                variable.CandidateInternalName = att.CandidateInternalName;
                variable.BasedOn = att.BasedOn;
                variable.Visible = att.VisibleDefault;
                // Both load flags can be set together when the parent grid has a base transaction
                // and a data provider.
                if (parentGrid.BaseTrn != null)
                    variable.LoadFromAttribute = true;
                if (parentGrid.DataProvider != null)
                    variable.LoadFromDataProvider = true;
                atts.AddNewChild(variable);
            }
        }
        #endregion //internal methods

        public override int GetHelpPageId()
        {
            return 20120;
        }

        /// <summary>
        /// Explicit implementation, so the shared content-page functions can reach this node's form
        /// part through the interface.
        /// </summary>
        FormDesignerPart IContentPageProperties.FormDesignerPart
        {
            get { return this.FormDesignerPart; }
        }
    }
}
