/*
 * A grid-section node for the designer that holds paging and per-screen-size column settings,
 * answers their defaults and visibility, lists its add commands, and builds child nodes from
 * candidate attributes. Paging properties are handed off to ContentPagePropertiesBasicFunctions,
 * while the four size-specific column counts fall back to Columns and are shown only for
 * MasterPage forms. InferGridContentFromAttributes creates a single AttributesNode and passes each
 * candidate to AddAttribute. AddAttribute reads the parent BaseGridNode's GridSDT, BaseTrn and
 * DataProvider to pick the kind of child to create, so the node must sit under a BaseGridNode
 * before content is inferred.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Design;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Design;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using System.ComponentModel;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection",
                false,
                "LanviRa.Resources.Icons, Layout",
                typeof(LanviRa.Resources.Icons),
                InternalNameVisible = false)]
    public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands, IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty
    {
        #region Propiedades especiales de este nodo


        /// <summary>
        /// GetDefaultValue and IsVisibleProperty below both handle this name by delegating to
        /// ContentPagePropertiesBasicFunctions, as they do for PagingMode, ScrollBar and
        /// PageOptions.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Description("Rows Per Page")]
        [NodePropertyDefinition]
        public int Page
        {
            get { return GetPropertyValue<int>("Page"); }
            set { SetPropertyValue("Page", value); }
        }
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Page")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public PagingMode PagingMode
        {
            get { return GetPropertyValue<PagingMode>("PagingMode"); }
            set { SetPropertyValue("PagingMode", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("PagingMode")]
        [BaseDesignerNodeDefaultValueResolver("")]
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
        /// Defaults to 1 and also serves as the fallback for the four size-specific counts, so
        /// ColumnsSmall reads 3 when Columns is 3 and ColumnsSmall has no value of its own.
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
        /// IsVisibleProperty shows this and the other size-specific counts only when the root web
        /// form uses the MasterPage generator.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        public int ColumnsExtraSmall
        {
            get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
            set { SetPropertyValue("ColumnsExtraSmall", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        public int ColumnsSmall
        {
            get { return GetPropertyValue<int>("ColumnsSmall"); }
            set { SetPropertyValue("ColumnsSmall", value); }
        }
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>("ColumnsMedium"); }
            set { SetPropertyValue("ColumnsMedium", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>("ColumnsLarge"); }
            set { SetPropertyValue("ColumnsLarge", value); }
        }


        #endregion


        /// <summary>
        /// Because of the "as" cast, this returns null rather than throwing when the parent is not
        /// a BaseGridNode.
        /// </summary>
        public BaseGridNode GetParentBaseGridNode()
        {
            return Parent as BaseGridNode;
        }

        #region IGetCommands Members

        /// <summary>
        /// The commands come from an iterator, so every enumeration builds fresh command instances
        /// in this fixed order.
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


        #endregion
        #region INodeGetDefaultValue Members
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            // The out parameter has to be set before any return, and null also marks "no default"
            // for the check at the end.
            value = null;
            switch (propertyName)
            {
                case "Page":
                case "PageOptions":
                case "ScrollBar":
                case "PagingMode":
                    // The helper's result is returned as it is, skipping the final null check.
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
                case "ColumnsMedium":
                case "ColumnsSmall":
                case "ColumnsExtraSmall":
                case "ColumnsLarge":
                    // The current Columns value is boxed and is never null, so these four names
                    // always report that a default exists.
                    value = GetPropertyValue<int>("Columns");
                    break;
            }
            // Names not listed above leave value null, so the method returns false.
            return value != null;
        }
        #endregion INodeGetDefaultValue
        #region INodeIsVisibleProperty Members

        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Page":
                case "PageOptions":
                case "ScrollBar":
                case "PagingMode":
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
                case "ColumnsMedium":
                case "ColumnsSmall":
                case "ColumnsExtraSmall":
                case "ColumnsLarge":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.MasterPage;
                default:
                    // Any property name without a case throws, so a new property that relies on
                    // this resolver needs a case here. The message includes the property name and
                    // this node's path.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        #endregion
        #region Initialization

        /// <summary>
        /// Does nothing for a null or empty list. Otherwise it adds exactly one AttributesNode and
        /// then one child per usable candidate in list order, so a second call adds a second
        /// AttributesNode.
        /// </summary>
        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                AttributesNode atts = new AttributesNode(this, FormDesignerPart);
                this.AddNewChild(atts);
                foreach (AbstractAttribute item in candidateAttributes)
                {
                    AddAttribute(item, atts, useAttributes);
                }
            }
        }

        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            // When the parent grid has an SDT, that check wins over useAttributes and every
            // candidate becomes an SDT variable bound to that SDT and the candidate's field.
            if ((Parent as BaseGridNode).GridSDT != null)
            {
                SDTVariableNode sdt = new SDTVariableNode(atts, atts.FormDesignerPart);
                sdt.SDT = (Parent as BaseGridNode).GridSDT;
                sdt.CandidateInternalName = att.CandidateInternalName;
                sdt.Field = att.Field;
                atts.AddNewChild(sdt);
            }
            else
            {

                if (useAttributes)
                {
                    // In attribute mode, candidates not based on a knowledge-base attribute are
                    // skipped silently, so the AttributesNode can end up with fewer children than
                    // there were candidates.
                    if (att.BasedOn.BasedOn != BasedOnType.Attribute)
                        return;
                    AttributeNode attribute = new AttributeNode(atts, atts.FormDesignerPart);
                    attribute.CandidateInternalName = att.CandidateInternalName;
                    // The attribute is referenced by the object key of what the candidate is based
                    // on.
                    attribute.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    attribute.Visible = att.VisibleDefault;
                    atts.AddNewChild(attribute);
                }
                else
                {
                    // In variable mode every candidate is kept and copies its BasedOn, whatever
                    // kind that is.
                    VariableNode variable = new VariableNode(atts, atts.FormDesignerPart);
                    variable.CandidateInternalName = att.CandidateInternalName;
                    variable.BasedOn = att.BasedOn;
                    variable.Visible = att.VisibleDefault;
                    // The two load flags are checked separately, so a parent grid with both a base
                    // transaction and a data provider sets both.
                    if ((Parent as BaseGridNode).BaseTrn != null)
                        variable.LoadFromAttribute = true;
                    if ((Parent as BaseGridNode).DataProvider != null)
                        variable.LoadFromDataProvider = true;
                    atts.AddNewChild(variable);
                }

            }
        }

        #endregion
        #region Overrides de base class

        public override int GetHelpPageId()
        {
            // A fixed help page identifier for this node type, returned in place of the base class
            // value.
            return 20120;
        }
        #endregion




        #region IContentPageProperties Members

        /// <summary>
        /// Implemented explicitly, so this member can only be reached through an
        /// IContentPageProperties reference. It returns the node's inherited FormDesignerPart.
        /// </summary>
        FormDesignerPart IContentPageProperties.FormDesignerPart
        {
            get { return FormDesignerPart; }
        }

        #endregion
    }
}
