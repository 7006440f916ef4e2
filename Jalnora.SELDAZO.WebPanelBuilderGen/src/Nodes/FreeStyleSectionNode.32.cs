/*
 * Holds paging and column-count settings for a designer node and decides each setting's default
 * and visibility. It also lists the commands the node offers and fills the node with one child per
 * candidate attribute. Every setting is read and written by name through the base node's property
 * bag. Page, PageOptions, PagingMode and ScrollBar hand their defaults and visibility to
 * ContentPagePropertiesBasicFunctions. The four breakpoint column counts fall back to Columns and
 * are shown only for a V2 web form. InferGridContentFromAttributes creates one AttributesNode and
 * passes each candidate to AddAttribute, which reads the parent grid to choose the kind of child.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The string keys used in the accessors below must match the case labels in GetDefaultValue
    /// and IsVisibleProperty. If a key has no matching case, its default comes back null and its
    /// visibility check throws.
    /// </summary>
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
    public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands, IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty
    {
        #region Properties

        /// <summary>
        /// The default and visibility of this property come from
        /// ContentPagePropertiesBasicFunctions, reached through the Page case in GetDefaultValue
        /// and IsVisibleProperty.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Description("Rows Per Page")]
        public int Page
        {
            get
            {
                return GetPropertyValue<int>("Page");
            }
            set
            {
                this.SetPropertyValue("Page", value);
            }
        }

        /// <summary>
        /// Like Page, this property resolves its default and visibility through the shared
        /// content-page functions rather than through code in this class.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Page")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public PagingMode PagingMode
        {
            get
            {
                return GetPropertyValue<PagingMode>("PagingMode");
            }
            set
            {
                this.SetPropertyValue("PagingMode", value);
            }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("PagingMode")]
        public ScrollBar ScrollBar
        {
            get
            {
                return GetPropertyValue<ScrollBar>("ScrollBar");
            }
            set
            {
                this.SetPropertyValue("ScrollBar", value);
            }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Page:PagingMode")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PageOptions
        {
            get
            {
                return GetPropertyValue<string>("PageOptions");
            }
            set
            {
                this.SetPropertyValue("PageOptions", value);
            }
        }

        /// <summary>
        /// Starts at 1 and is the fallback value for all four breakpoint column counts below.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(1)]
        [Category("Appearance")]
        public int Columns
        {
            get
            {
                return GetPropertyValue<int>("Columns");
            }
            set
            {
                this.SetPropertyValue("Columns", value);
            }
        }

        /// <summary>
        /// With no stored value, GetDefaultValue copies Columns at the moment of the request. For
        /// example, with Columns set to 3, this property reports 3 until it is given its own value.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [Category("Appearance")]
        public int ColumnsExtraSmall
        {
            get
            {
                return GetPropertyValue<int>("ColumnsExtraSmall");
            }
            set
            {
                this.SetPropertyValue("ColumnsExtraSmall", value);
            }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [Category("Appearance")]
        public int ColumnsSmall
        {
            get
            {
                return GetPropertyValue<int>("ColumnsSmall");
            }
            set
            {
                this.SetPropertyValue("ColumnsSmall", value);
            }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [Category("Appearance")]
        public int ColumnsMedium
        {
            get
            {
                return GetPropertyValue<int>("ColumnsMedium");
            }
            set
            {
                this.SetPropertyValue("ColumnsMedium", value);
            }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [Category("Appearance")]
        public int ColumnsLarge
        {
            get
            {
                return GetPropertyValue<int>("ColumnsLarge");
            }
            set
            {
                this.SetPropertyValue("ColumnsLarge", value);
            }
        }

        #endregion

        #region KBObject

        /// <summary>
        /// Returns null when the parent is missing or is not a BaseGridNode.
        /// </summary>
        public BaseGridNode GetParentBaseGridNode()
        {
            return this.Parent as BaseGridNode;
        }

        #endregion

        #region IGetCommands Members

        /// <summary>
        /// Because this is an iterator, each enumeration creates fresh command instances, always
        /// the same eight and always in this order.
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

        #region IBaseDesignerNodeDefaultValue Members

        /// <summary>
        /// Returns true only when a default was produced. The column cases box an int, so they
        /// always return true. Unknown names leave value null and return false. The paging cases
        /// pass on the helper's own result unchanged.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "Page":
                case "PageOptions":
                case "PagingMode":
                case "ScrollBar":
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
                case "ColumnsLarge":
                case "ColumnsMedium":
                case "ColumnsSmall":
                case "ColumnsExtraSmall":
                    // Columns is read at call time, so changing Columns later also changes any
                    // breakpoint count that still has no stored value.
                    value = this.GetPropertyValue<int>("Columns");
                    break;
                default:
                    break;
            }
            return value != null;
        }

        #endregion

        #region INodeIsVisibleProperty Members
        /// <summary>
        /// Unlike GetDefaultValue, any property name that is not listed here throws instead of
        /// returning false. A new property that needs a visibility check must therefore get a case
        /// here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Page":
                case "PageOptions":
                case "PagingMode":
                case "ScrollBar":
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                case "ColumnsExtraSmall":
                    // This expects the root element to be a WebFormNode; any other root gives null
                    // from the 'as' cast and fails when dereferenced. The column counts are
                    // visible only when that form's generator is V2.
                    return (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.V2;
                default:
                    break;
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }
        #endregion

        #region Internal Members

        /// <summary>
        /// A null or empty list adds nothing, so no empty AttributesNode is created. The container
        /// is attached to this node before it is filled, and the candidates keep their list order.
        /// </summary>
        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
                AddNewChild(atts);
                foreach (AbstractAttribute att in candidateAttributes)
                {
                    AddAttribute(att, atts, useAttributes);
                }
            }
        }

        /// <summary>
        /// Requires the parent to be a BaseGridNode, because its GridSDT, BaseTrn and DataProvider
        /// decide what is created. A grid SDT takes priority over useAttributes.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            SDTVariableNode varSDT;
            VariableNode var;
            AttributeNode attNode;

            if ((this.Parent as BaseGridNode).GridSDT != null)
            {
                // Every candidate becomes a field of the grid's SDT, whatever it is based on.
                varSDT = new SDTVariableNode(atts, (FormDesignerPart)atts.FormDesignerPart);
                varSDT.Field = att.Field;
                varSDT.SDT = (this.Parent as BaseGridNode).GridSDT;
                varSDT.CandidateInternalName = att.CandidateInternalName;
                atts.AddNewChild(varSDT);
            }
            else
            {
                if (useAttributes)
                {
                    // When attributes are requested, only Attribute-based candidates are added;
                    // candidates based on anything else are skipped silently and leave no child.
                    if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                    {
                        attNode = new AttributeNode(atts, (FormDesignerPart)atts.FormDesignerPart);
                        attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                        attNode.CandidateInternalName = att.CandidateInternalName;
                        attNode.Visible = att.VisibleDefault;
                        atts.AddNewChild(attNode);
                    }
                }
                else
                {
                    // Variable branch: the candidate's BasedOn is copied as it is. Attribute-based
                    // and other candidates are both accepted here.
                    var = new VariableNode(atts, (FormDesignerPart)atts.FormDesignerPart);
                    var.BasedOn = att.BasedOn;
                    var.Visible = att.VisibleDefault;
                    // The two load flags are independent. When the grid has both a base
                    // transaction and a data provider, both flags are set.
                    if ((this.Parent as BaseGridNode).BaseTrn != null)
                    {
                        var.LoadFromAttribute = true;
                    }
                    if ((this.Parent as BaseGridNode).DataProvider != null)
                    {
                        var.LoadFromDataProvider = true;
                    }
                    var.CandidateInternalName = att.CandidateInternalName;
                    atts.AddNewChild(var);
                }
            }
        }

        #endregion

        #region IGetHelpPageId implementation

        /// <summary>
        /// Constant help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20120;
        }

        #endregion

        /// <summary>
        /// The explicit interface member casts the base FormDesignerPart to the concrete
        /// FormDesignerPart type. The cast throws if the part is some other implementation.
        /// </summary>
        FormDesignerPart IContentPageProperties.FormDesignerPart => (FormDesignerPart)this.FormDesignerPart;
    }
}
