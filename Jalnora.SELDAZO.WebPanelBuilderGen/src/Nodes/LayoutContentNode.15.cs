/*
 * Defines a designer node for layout content whose properties are read and written by name through
 * the base node's property store, and which answers visibility and default-value queries by
 * property name. The visibility and defaults of the four column-count properties come from the
 * referenced DynamicLayout web panel. Its web form content is parsed, the first grid element's
 * PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute is parsed again as XML, and the Value of a named
 * Property entry is read. The paging properties are handed to ContentPagePropertiesBasicFunctions,
 * and the source-object properties are hidden when the parent is a LayoutGridNode. Assigning
 * DynamicLayout also resets the stored structure version number to -1.
 */
using System;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using System.ComponentModel;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
    [CustomCreationProcess(typeof(LayoutContentNodeCreationProcess))]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.ALWAYS, "{InternalName}_SDT", true)]
    [ControlDef("InvisibleControlsSection", ControlType_Enum.INVISIBLE, ControlVisibilityType_Enum.ALWAYS, "{InternalName}_InvisibleControlsSection", true)]
    internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
    {
        #region Properties

        /// <summary>
        /// Rows per page; GetPagingMode only honours InfiniteScrolling when this is above zero.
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

        [BaseDesignerNodeVisibleResolver("Page")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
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
        /// <summary>
        /// Returns the enum name as text. InfiniteScrolling is reported only when Page is positive
        /// and that mode is selected, so Page 0 with InfiniteScrolling yields "OnePageAtATime", as
        /// does any Page with OnePageAtATime.
        /// </summary>
        public string GetPagingMode()
        {

            if (Page > 0 && PagingMode == Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.PagingMode.InfiniteScrolling)
                return Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.PagingMode.InfiniteScrolling.ToString();

            return Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.PagingMode.OnePageAtATime.ToString();
        }
        /// <summary>
        /// Any value other than Form maps to "Grid", including an enum value outside the two
        /// declared members.
        /// </summary>
        public string GetScrollBar()
        {
            if (ScrollBar == Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ScrollBar.Form)
                return Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ScrollBar.Form.ToString();

            return Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ScrollBar.Grid.ToString();
        }

        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("Page:PagingMode")]
        [NodePropertyDefinition]
        public string PageOptions
        {
            get { return GetPropertyValue<string>("PageOptions"); }
            set { SetPropertyValue("PageOptions", value); }
        }
        /// <summary>
        /// Yields null when the parent is missing or is not a BaseGridNode.
        /// </summary>
        public BaseGridNode GetParentBaseGridNode()
        {
            return this.ParentNode as BaseGridNode;
        }
        public override string InternalCaption
        {
            get
            {
                // With a referenced panel whose display name is Orders, the caption becomes
                // "Content (Orders)"; without one it falls back to the base caption.
                return DynamicLayout != null ? "Content (" + DynamicLayout.DisplayName + ")" : (string)base.InternalCaption;
            }
        }

        [NodePropertyDefinition]
        [ReadOnly(true)]
        [KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Udm.Framework.References.ReferenceType.WeakExternal)]
        public KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            set
            {
                SetPropertyValue("DynamicLayout", value);
                // Each assignment resets the recorded structure version to -1, so a version number
                // stored for the previous layout is not kept with the new reference.
                SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
            }
        }
        [NodePropertyDefinition]
        public DynamicLayoutVariableSourceEnum DefaultSource
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
            set { SetPropertyValue("DefaultSource", value); }
        }
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Transaction))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { SetPropertyValue("BaseTrn", value); }
        }
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("DynamicLayout")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        public int ColumnsExtraSmall
        {
            get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
            set { SetPropertyValue("ColumnsExtraSmall", value); }
        }
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("DynamicLayout")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        public int ColumnsSmall
        {
            get { return GetPropertyValue<int>("ColumnsSmall"); }
            set { SetPropertyValue("ColumnsSmall", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("DynamicLayout")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>("ColumnsMedium"); }
            set { SetPropertyValue("ColumnsMedium", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("DynamicLayout")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>("ColumnsLarge"); }
            set { SetPropertyValue("ColumnsLarge", value); }
        }
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }

        /// <summary>
        /// IsVisibleProperty always hides this property.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public int LastDynamicLayoutStructureVersionNumber
        {
            get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
            set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
        }
        #endregion

        #region INodeIsVisibleProperty methods
        /// <summary>
        /// Unlisted property names are visible. The column counts depend on the layout's grid
        /// render mode, and the paging group uses the shared content-page rules.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    return GetDynamicLayoutUsesResponsiveGrid();
                case "BasedOnSDT":
                case "DataProvider":
                case "BaseTrn":
                    // The three source-object properties are hidden whenever the parent is a
                    // LayoutGridNode.
                    return !(ParentNode is LayoutGridNode);
                case "LastDynamicLayoutStructureVersionNumber":
                    return false;
                case "Page":
                case "PagingMode":
                case "ScrollBar":
                case "PageOptions":
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName,this);
                default:
                    return true;
            }
        }

        /// <summary>
        /// Returns false only when the referenced panel's first grid declares an SflRender custom
        /// property whose Value, as read by XmlUtil.GetValueFromXmlNode, is not FlexGrid. No
        /// layout, no grid element, no custom-properties attribute or no SflRender entry all yield
        /// true.
        /// </summary>
        private bool GetDynamicLayoutUsesResponsiveGrid()
        {
            if (DynamicLayout != null)
            {
                // The web form part's editable content is XML; LoadXml throws XmlException on
                // malformed content, and nothing here catches it.
                string source = DynamicLayout.GetKBObject(KBObject.Model).Parts.Get<WebFormPart>().EditableContent;
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(source);
                // //grid picks the first grid element in document order, so only that grid's
                // settings count.
                XmlNode node = xmlDoc.SelectSingleNode("//grid");
                XmlAttribute xmlFormCustomProperties = node != null ? node.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] : null;
                if (xmlFormCustomProperties != null)
                {
                    string customProperties = xmlFormCustomProperties.Value;
                    XmlDocument xmlDoc2 = new XmlDocument();
                    // The attribute value is itself an XML document, so it is parsed a second
                    // time.
                    xmlDoc2.LoadXml(customProperties);
                    // Matches a Name element with the text SflRender under any Property element;
                    // its sibling Value holds the render mode.
                    XmlNode xn = xmlDoc2.SelectSingleNode("//Property/Name[text()='SflRender']");
                    if (xn != null)
                    {
                        return XmlUtil.GetValueFromXmlNode(xn.ParentNode.SelectSingleNode("./Value")) == "FlexGrid";
                    }
                }
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Returns true with the default in value for handled names; any other name gets null and
        /// false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ColumnsExtraSmall":
                    // Each column property maps to its own key in the grid's custom properties,
                    // from multi_columns_xs to multi_columns_lg.
                    value = GetColumnsForScreenSize("multi_columns_xs");
                    return true;
                case "ColumnsSmall":
                    value = GetColumnsForScreenSize("multi_columns_sm");
                    return true;
                case "ColumnsMedium":
                    value = GetColumnsForScreenSize("multi_columns_md");
                    return true;
                case "ColumnsLarge":
                    value = GetColumnsForScreenSize("multi_columns_lg");
                    return true;
                case "Page":
                case "PagingMode":
                case "ScrollBar":
                case "PageOptions":
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
                default:
                    value = null;
                    return false;
            }
        }

        /// <summary>
        /// Follows the same parse path as GetDynamicLayoutUsesResponsiveGrid but reads a numeric
        /// Value. For example, a Property named multi_columns_md with Value 3 makes ColumnsMedium
        /// default to 3.
        /// </summary>
        private int GetColumnsForScreenSize(string propName)
        {
            if (DynamicLayout != null)
            {
                string source = DynamicLayout.GetKBObject(KBObject.Model).Parts.Get<WebFormPart>().EditableContent;
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(source);
                XmlNode node = xmlDoc.SelectSingleNode("//grid");
                XmlAttribute xmlFormCustomProperties = node != null ? node.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] : null;
                if (xmlFormCustomProperties != null)
                {
                    string customProperties = xmlFormCustomProperties.Value;
                    XmlDocument xmlDoc2 = new XmlDocument();
                    xmlDoc2.LoadXml(customProperties);
                    // propName is placed inside the XPath string literal, and the callers in this
                    // class pass one of four fixed keys.
                    XmlNode xn = xmlDoc2.SelectSingleNode("//Property/Name[text()='" + propName + "']");
                    if (xn != null) { 
                        // Non-numeric text throws FormatException here instead of falling back to
                        // 1.
                        return System.Convert.ToInt32(XmlUtil.GetValueFromXmlNode(xn.ParentNode.SelectSingleNode("./Value")));
                    }
                }
            }
            // With no layout, grid, attribute or matching entry, the default is one column.
            return 1;
        }
    }
}
