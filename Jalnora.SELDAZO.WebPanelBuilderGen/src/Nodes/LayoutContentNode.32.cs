/*
 * A property node for the object designer that points at a web panel used as a dynamic layout, and
 * exposes paging, scroll bar, data source and per-screen-size column settings for it. Each
 * property is stored and read by its name string through GetPropertyValue and SetPropertyValue.
 * IsVisibleProperty and GetDefaultValue switch on those same names, so a renamed property must
 * also be renamed in both switches. The paging names are handed to
 * ContentPagePropertiesBasicFunctions. The column names are resolved by reading the referenced web
 * panel's dynamic visual representation XML from the model's active snapshot.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Controls;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System;
using System.ComponentModel;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The class attributes register the node type and take its caption from DynamicLayout. They
    /// also declare an invisible variable and an invisible controls section whose name templates
    /// start with "{InternalName}".
    /// </summary>
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), ManagesChildrenSet = true, CaptionProperties = "DynamicLayout", InternalNameVisible = false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SDTVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "{InternalName}_SDT", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("InvisibleControlsSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.InvisibleControlsSection, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Invisible, "{InternalName}_InvisibleControlsSection", true)]
    class LayoutContentNode : 
        BaseDesignerNode,
        ObjectDesigner.Commands.IGetCommands,
        ObjectDesigner.Interop.IDynamicMethodsGenerator,
        ObjectDesigner.Interop.IMethodsGenerator,
        ObjectDesigner.Interop.IVariablesGenerator,
        ObjectDesigner.Interop.IDynamicVariablesGenerator,
        ObjectDesigner.Interop.INodeIsVisibleProperty,
        ObjectDesigner.Interop.IAbstractWebFormGenerator,
        ILayoutContent,
        ObjectDesigner.Interop.ICanDeleteChildNode,
        ObjectDesigner.Interop.INodeGetDefaultValue,
        IContentPageProperties
    {
        #region Properties

        /// <summary>
        /// Rows per page, stored under the key "Page". Its visibility and default come from the
        /// ContentPagePropertiesBasicFunctions branches of IsVisibleProperty and GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("")]            
        [BaseDesignerNodeDefaultValueResolver("")]
        [System.ComponentModel.Description("Rows Per Page")]
        public int Page
        {
            get { return GetPropertyValue<int>("Page"); }
            set { SetPropertyValue<int>("Page", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Page")]                        
        [BaseDesignerNodeDefaultValueResolver("")]
        public PagingMode PagingMode
        {
            get { return GetPropertyValue<PagingMode>("PagingMode"); }
            set { SetPropertyValue<PagingMode>("PagingMode", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("PagingMode")]                        
        [BaseDesignerNodeDefaultValueResolver("")]
        public ScrollBar ScrollBar
        {
            get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
            set { SetPropertyValue<ScrollBar>("ScrollBar", value); }
        }
        
        /// <summary>
        /// Infinite scrolling is reported only when paging is active. For example, Page 0 with
        /// PagingMode InfiniteScrolling still yields "OnePageAtATime", and so does Page 10 with any
        /// other mode.
        /// </summary>
        public string GetPagingMode()
        {
            if (this.Page > 0 && this.PagingMode == PagingMode.InfiniteScrolling)
            {
                return "InfiniteScrolling";
            }
            return "OnePageAtATime";
        }

        /// <summary>
        /// Every ScrollBar value other than Form, including the enum's default, maps to "Grid".
        /// </summary>
        public string GetScrollBar()
        {
            if (this.ScrollBar == ScrollBar.Form)
            {
                return "Form";
            }
            return "Grid";
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Page:PagingMode")]                                
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PageOptions
        {
            get { return GetPropertyValue<string>("PageOptions"); }
            set { SetPropertyValue<string>("PageOptions", value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns null when the parent is missing or is not a BaseGridNode, so callers must check
        /// the result.
        /// </summary>
        public BaseGridNode GetParentBaseGridNode()
        {
            return this.ParentNode as BaseGridNode;
        }

        public override string InternalCaption
        {
            // For a layout named Orders the caption is "Content (Orders)". Without a layout it
            // falls back to the base caption.
            get
            {
                if (DynamicLayout != null)
                {
                    return "Content (" + DynamicLayout.Name + ")";
                }
                return base.InternalCaption;
            }
        }

        /// <summary>
        /// The designer shows this as read-only. The reference is declared as a child reference to
        /// a WebPanel.
        /// </summary>
        [NodePropertyDefinition()]
        [ReadOnly(true)]
        [KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Child)]
        public KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            set { SetPropertyValue<KBObjectReference>("DynamicLayout", value);
                // Every assignment resets the stored structure version to -1, including assigning
                // the same reference again or null.
                this.LastDynamicLayoutStructureVersionNumber = -1;
            }
        }

        [NodePropertyDefinition]
        public DynamicLayoutVariableSourceEnum DefaultSource
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
            set { SetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource", value); }
        }
        
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(Transaction))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { SetPropertyValue<KBObjectReference>("BaseTrn", value); }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("DynamicLayout")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        public int ColumnsExtraSmall
        {
            get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
            set { SetPropertyValue<int>("ColumnsExtraSmall", value); }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("DynamicLayout")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        public int ColumnsSmall
        {
            get { return GetPropertyValue<int>("ColumnsSmall"); }
            set { SetPropertyValue<int>("ColumnsSmall", value); }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("DynamicLayout")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>("ColumnsMedium"); }
            set { SetPropertyValue<int>("ColumnsMedium", value); }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("DynamicLayout")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>("ColumnsLarge"); }
            set { SetPropertyValue<int>("ColumnsLarge", value); }
        }
               
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue<KBObjectReference>("DataProvider", value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDT))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue<KBObjectReference>("BasedOnSDT", value); }
        }

        /// <summary>
        /// This holds bookkeeping only. IsVisibleProperty always hides it from the property grid.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("")]
        public int LastDynamicLayoutStructureVersionNumber
        {
            get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
            set { SetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber", value); }
        }

        /// <summary>
        /// Any name not listed here is visible. The three data source properties are hidden under a
        /// LayoutGridNode parent. The four column counts depend on how the layout's grid renders.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "PagingMode":
                case "ScrollBar":
                case "Page":
                case "PageOptions":
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
                case "DataProvider":
                case "BaseTrn":
                case "BasedOnSDT":
                    return !(this.ParentNode is LayoutGridNode);
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    return GetDynamicLayoutUsesResponsiveGrid();
                case "LastDynamicLayoutStructureVersionNumber":
                    return false;
                default:
                    return true;
            };
        }

        /// <summary>
        /// Answers true unless the layout's grid explicitly sets SflRender to something other than
        /// FlexGrid. That means no layout, no custom properties attribute, or no SflRender entry
        /// all give true. A value such as "Table" gives false.
        /// </summary>
        private bool GetDynamicLayoutUsesResponsiveGrid()
        {
            if (this.DynamicLayout != null)
            {
                // The layout is resolved against the model's active snapshot, so the answer
                // follows that snapshot rather than any cached copy.
                WebFormPart webFormPart = (DynamicLayout.GetObjectFoundInSnapshot(this.Model.ActiveSnapshot) as WebPanel).WebFormPart   ;
                string dynamicLayoutVisualRepresentation = webFormPart.GetDynamicVisualRepresentation();
                XmlAttribute xmlElementCustomProperties = null;
                XmlDocument auxDocument = new XmlDocument();
                auxDocument.LoadXml(dynamicLayoutVisualRepresentation);
                // "//grid" picks the first grid element in document order. Its custom properties
                // attribute holds a second XML document stored as text.
                xmlElementCustomProperties = (XmlAttribute)auxDocument.SelectSingleNode("//grid").Attributes.GetNamedItem("PATTERN_ELEMENT_CUSTOM_PROPERTIES");

                if (xmlElementCustomProperties == null)
                {
                    return true;
                }

                string customProperties = xmlElementCustomProperties.GetTextContent();
                XmlDocument xmlCustomProperties = new XmlDocument();
                // The attribute text is parsed as its own document because the properties are
                // nested XML, not child nodes of the grid.
                xmlCustomProperties.LoadXml(customProperties);
                // The match is on a Name element whose text is exactly SflRender. Its value is
                // then read from the sibling Value element through "../Value".
                XmlNode sflRenderProp = xmlCustomProperties.SelectSingleNode("//Property/Name[text()='SflRender']");

                if (sflRenderProp != null)
                {
                    // string.Equals is ordinal and case-sensitive here, so "flexgrid" in lower
                    // case counts as not FlexGrid and hides the column properties.
                    return sflRenderProp.SelectSingleNode("../Value").InnerText.Equals("FlexGrid");
                }
                else
                {
                    return true;
                }
            }
            return true;
        }

        #endregion

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Returning true tells the caller that value holds a default for this name. Names with no
        /// default get null and false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                // Each column property maps to its own key in the layout's grid custom properties,
                // from multi_columns_xs up to multi_columns_lg.
                case "ColumnsExtraSmall":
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
                case "PagingMode":
                case "ScrollBar":
                case "Page":                    
                case "PageOptions":
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
                default:
                    value = null;
                    return false;
            };
        }

        /// <summary>
        /// Follows the same lookup path as GetDynamicLayoutUsesResponsiveGrid but reads a numeric
        /// value. It falls back to 1 when there is no layout, no custom properties attribute or no
        /// matching property. For example, a multi_columns_md entry with Value "3" gives 3 for
        /// ColumnsMedium.
        /// </summary>
        private int GetColumnsForScreenSize(string propName)
        {
            if (this.DynamicLayout != null)
            {
                WebFormPart webFormPart = (DynamicLayout.GetObjectFoundInSnapshot(this.Model.ActiveSnapshot) as WebPanel).WebFormPart;
                string dynamicLayoutVisualRepresentation = webFormPart.GetDynamicVisualRepresentation();
                XmlAttribute xmlElementCustomProperties = null;
                XmlDocument auxDocument = new XmlDocument();
                auxDocument.LoadXml(dynamicLayoutVisualRepresentation);
                xmlElementCustomProperties = (XmlAttribute)auxDocument.SelectSingleNode("//grid").Attributes.GetNamedItem("PATTERN_ELEMENT_CUSTOM_PROPERTIES");

                if (xmlElementCustomProperties == null)
                {
                    return 1;
                }

                string customProperties = xmlElementCustomProperties.GetTextContent();
                XmlDocument xmlCustomProperties = new XmlDocument();
                xmlCustomProperties.LoadXml(customProperties);
                // propName is placed directly into the XPath text. The callers in GetDefaultValue
                // pass only fixed keys without quotes.
                XmlNode prop = xmlCustomProperties.SelectSingleNode("//Property/Name[text()='" + propName + "']");

                if (prop != null)
                {
                    // Int32.Parse throws FormatException on a non-numeric Value and
                    // OverflowException on one outside the int range. Neither is caught here.
                    return Int32.Parse(prop.SelectSingleNode("../Value").InnerText);
                }
            }
            return 1;
        }
        #endregion
    }
}
