/*
 * Holds the designer settings for a content area whose layout comes from a referenced web panel,
 * keeping every value in the node's property bag through GetPropertyValue and SetPropertyValue.
 * Column counts per screen size take their defaults from the referenced panel's form XML, and the
 * same source decides whether those columns are shown. The first grid element's
 * PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute holds a second XML document of Property entries, and
 * each entry is read by its Name and sibling Value. Setting DynamicLayout also resets
 * LastDynamicLayoutStructureVersionNumber to -1. IsVisibleProperty and GetDefaultValue pass the
 * four paging properties to ContentPagePropertiesBasicFunctions.
 */
using System;
using System.Xml;
using System.ComponentModel;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The {InternalName} placeholders in these templates tie the generated subgroup, variable and
    /// method names to this node's internal name.
    /// </summary>
    [NodeDefinition("LayoutContent", false, "LayoutContent", CaptionProperties = "DynamicLayout", InternalNameVisible = false, ManagesChildrenSet = true)]
    [ControlDef("InvisibleControlsSection", ControlType_Enum.SubGroup, ControlVisibilityType_Enum.WhenItCanContainControls, "{InternalName}_InvisibleControlsSection", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.WhenThereAreFreeControlsInNode, "{InternalName}_SDT", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Public, MethodVisibilityType_Enum.WhenThereAreFreeControlsReferencedToNode, "'ToggleContentView_{InternalName}'", true)]
    public class LayoutContentNode : BaseDesignerNode, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties, IGridElementContent
    {
        #region Properties
        #region Paging
        /// <summary>
        /// GetPagingMode counts paging as on only when this value is positive; visibility is
        /// decided in IsVisibleProperty, not by this empty resolver.
        /// </summary>
        [Description("Rows Per Page")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("")]
        public int Page
        {
            get { return GetPropertyValue<int>("Page"); }
            set { SetPropertyValue("Page", value); }
        }

        /// <summary>
        /// Only takes effect when Page is greater than zero, as GetPagingMode shows.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("Page")]
        public PagingMode PagingMode
        {
            get { return GetPropertyValue<PagingMode>("PagingMode"); }
            set { SetPropertyValue("PagingMode", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("PagingMode")]
        public ScrollBar ScrollBar
        {
            get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
            set { SetPropertyValue("ScrollBar", value); }
        }

        public string GetPagingMode()
        {
            // Both conditions are needed: Page 0 with InfiniteScrolling still yields
            // "OnePageAtATime", as does Page 10 with any other mode.
            if (Page > 0 && (PagingMode == PagingMode.InfiniteScrolling))
            {
                return "InfiniteScrolling";
            }
            return "OnePageAtATime";
        }

        public string GetScrollBar()
        {
            // Any value other than Form maps to "Grid".
            if (ScrollBar == ScrollBar.Form)
            {
                return "Form";
            }
            return "Grid";
        }
        #endregion

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("Page:PagingMode")]
        public string PageOptions
        {
            get { return GetPropertyValue<string>("PageOptions"); }
            set { SetPropertyValue("PageOptions", value); }
        }
        #endregion

        /// <summary>
        /// The as cast yields null when the parent is not a BaseGridNode.
        /// </summary>
        public BaseGridNode GetParentBaseGridNode()
        {
            return Parent as BaseGridNode;
        }

        public override string InternalCaption
        {
            get
            {
                // With a layout named MyPanel the caption reads "Content (MyPanel)"; without one
                // the plain Caption is returned.
                if (DynamicLayout != null)
                    return "Content (" + DynamicLayout.Name + ")";
                else
                    return (string)Caption;
            }
        }

        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Udm.Framework.References.ReferenceType.DependOnThis)]
        [ReadOnly(true)]
        public KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            set
            {
                // The version number is reset on every assignment, even when the same reference or
                // null is set again.
                SetPropertyValue("DynamicLayout", value);
                SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
            }
        }

        [NodePropertyDefinition()]
        public DynamicLayoutVariableSourceEnum DefaultSource
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
            set { SetPropertyValue("DefaultSource", value); }
        }

        /// <summary>
        /// Hidden by IsVisibleProperty when the parent is a LayoutGridNode; the same rule applies
        /// to DataProvider and BasedOnSDT.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(Transaction))]
        public KBObjectReference BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { SetPropertyValue("BaseTrn", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("DynamicLayout")]
        [NodePropertyDefinition()]
        public int ColumnsExtraSmall
        {
            get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
            set { SetPropertyValue("ColumnsExtraSmall", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("DynamicLayout")]
        [NodePropertyDefinition()]
        public int ColumnsSmall
        {
            get { return GetPropertyValue<int>("ColumnsSmall"); }
            set { SetPropertyValue("ColumnsSmall", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("DynamicLayout")]
        [NodePropertyDefinition()]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>("ColumnsMedium"); }
            set { SetPropertyValue("ColumnsMedium", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("DynamicLayout")]
        [NodePropertyDefinition()]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>("ColumnsLarge"); }
            set { SetPropertyValue("ColumnsLarge", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }

        public KBObject BasedOnSDTObject
        {
            get
            {
                // The reference is resolved against the current knowledge base on each read, and
                // the result is not cached.
                return KnowledgeBase.Current.GetObject(BasedOnSDT.EntityKey);
            }
        }

        /// <summary>
        /// Never shown in the property grid, since IsVisibleProperty returns false for it; the
        /// DynamicLayout setter writes -1 here.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("")]
        public int LastDynamicLayoutStructureVersionNumber
        {
            get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
            set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
        }

        /// <summary>
        /// INodeIsVisibleProperty implementation
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            // The four column counts are shown unless the referenced layout's grid is set to
            // render as something other than FlexGrid.
            if (propertyName == "ColumnsLarge"
            || propertyName == "ColumnsMedium"
            || propertyName == "ColumnsSmall"
            || propertyName == "ColumnsExtraSmall")
            {
                return GetDynamicLayoutUsesResponsiveGrid();
            }

            if (propertyName == "DataProvider"
            || propertyName == "BaseTrn"
            || propertyName == "BasedOnSDT")
            {
                // The three source references are hidden under a LayoutGridNode parent and shown
                // under any other parent, including none.
                return Parent is LayoutGridNode ? false : true;
            }

            if (propertyName == "LastDynamicLayoutStructureVersionNumber")
            {
                return false;
            }

            if ((propertyName == "Page")
            || (propertyName == "PagingMode")
            || (propertyName == "PageOptions")
            || (propertyName == "ScrollBar"))
            {
                return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
            }

            // Any property not named above stays visible.
            return true;
        }

        /// <summary>
        /// Returns false only when the layout's grid custom properties contain an SflRender entry
        /// whose Value is not "FlexGrid". No layout, no grid element, no custom-properties
        /// attribute or no SflRender entry all give true. For example, an entry with Value "Grid"
        /// gives false, and Value "FlexGrid" gives true.
        /// </summary>
        private bool GetDynamicLayoutUsesResponsiveGrid()
        {
            if (DynamicLayout != null)
            {
                // The form source is parsed again on each call, so every visibility check on a
                // column property loads the panel's XML.
                string webFormSource = (DynamicLayout.ReadOnlyObject.Parts.Get<WebFormPart>() as WebFormPart).Source;

                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(webFormSource);
                // "//grid" returns the first grid element found anywhere in the document; any
                // other grid elements are ignored.
                object gridNode = xmldoc.SelectSingleNode("//grid");
                XmlAttribute customProperties = gridNode != null ? ((System.Xml.XmlElement)gridNode).Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] : null;

                if (customProperties != null)
                {
                    string customPropertiesValue = (string)customProperties.Value;

                    XmlDocument xCp = new XmlDocument();
                    // The attribute value is itself an XML document, so it is parsed separately
                    // from the form source.
                    xCp.LoadXml(customPropertiesValue);
                    // The XPath matches the Name element; "../Value" then climbs to its Property
                    // parent and reads that entry's Value child.
                    XmlNode sflRender = xCp.SelectSingleNode("//Property/Name[text()='SflRender']");
                    if (sflRender != null)
                    {
                        return ((string)sflRender.SelectSingleNode("../Value").InnerText) == "FlexGrid";
                    }
                }
            }
            return true;
        }

        #region Defaults
        /// <summary>
        /// Supplies a value and returns true for the four column counts and the paging properties.
        /// For any other name it sets value to null and returns false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            if (propertyName == "ColumnsLarge")
            {
                // Each screen size reads its own key from the grid custom properties: lg, md, sm
                // and xs for Large, Medium, Small and ExtraSmall.
                value = GetColumnsForScreenSize("multi_columns_lg");
                return true;
            }

            if (propertyName == "ColumnsMedium")
            {
                value = GetColumnsForScreenSize("multi_columns_md");
                return true;
            }

            if (propertyName == "ColumnsSmall")
            {
                value = GetColumnsForScreenSize("multi_columns_sm");
                return true;
            }

            if (propertyName == "ColumnsExtraSmall")
            {
                value = GetColumnsForScreenSize("multi_columns_xs");
                return true;
            }

            if ((propertyName == "Page")
            || (propertyName == "PagingMode")
            || (propertyName == "PageOptions")
            || (propertyName == "ScrollBar"))
            {
                // For paging properties, both the returned flag and value come from the shared
                // helper.
                return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
            }

            value = null;
            return false;
        }

        /// <summary>
        /// Follows the same XML walk as GetDynamicLayoutUsesResponsiveGrid but looks up the given
        /// property name and returns its Value as an int.
        /// </summary>
        private int GetColumnsForScreenSize (string propName)
        {
            WebFormPart webFormPart = null;

            if (DynamicLayout != null)
            {                
                webFormPart = (WebFormPart)DynamicLayout.ReadOnlyObject.Parts.Get<WebFormPart>();                
                string webFormSource = webFormPart.Source;
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(webFormSource);
                object gridNode = xmldoc.SelectSingleNode("//grid");
                XmlAttribute customProperties = gridNode != null ? ((System.Xml.XmlElement)gridNode).Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] : null;

                if (customProperties != null)
                {
                    string customPropertiesValue = (string)customProperties.Value;
                    XmlDocument xCp = new XmlDocument();
                    xCp.LoadXml(customPropertiesValue);
                    // propName is placed directly inside the XPath string literal; all callers
                    // here pass one of four fixed keys.
                    XmlNode colSm = xCp.SelectSingleNode("//Property/Name[text()='" + propName + "']");
                    if (colSm != null)
                    {
                        // A Value of "3" gives 3 columns; non-numeric text makes Convert.ToInt32
                        // throw a FormatException.
                        return Convert.ToInt32(colSm.SelectSingleNode("../Value").InnerText);
                    }
                }
            }
            // One column is the default whenever the layout, grid element, custom-properties
            // attribute or named entry is missing.
            return 1;
        }
        #endregion

    }
}
