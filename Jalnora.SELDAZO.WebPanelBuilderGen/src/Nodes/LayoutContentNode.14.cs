/*
 * A designer node that holds the settings of one layout content element: paging and scroll bar
 * options, responsive column counts, and weak or plain references to a dynamic layout web panel, a
 * base transaction, a data provider and an SDT. Each property is read and written through
 * GetPropertyValue and SetPropertyValue under a key equal to its own name. IsVisibleProperty and
 * GetDefaultValue decide which properties the property grid shows and what they start as. Paging
 * properties are handed to ContentPagePropertiesBasicFunctions, while column counts come from the
 * web form of the referenced DynamicLayout. That form is XML whose first grid element carries a
 * PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute, itself an XML document of Property entries with
 * Name and Value children.
 */
using System;
using System.ComponentModel;

using Jalnora.Common.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.Core.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using LanviRa.Utils.Support;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Collections;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Basic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The variable and control definitions use "{InternalName}" templates, so the SDT variable and
    /// the hidden section get names derived from this node's internal name.
    /// </summary>
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Internal, "{InternalName}_SDT", true)]
    [ControlDef("InvisibleControlsSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Internal, "{InternalName}_InvisibleControlsSection", true)]
    [CustomCreationProcess(typeof(LayoutContentNodeCreationProcess))]
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false,
        ManagesChildrenSet = true,
        CaptionProperties = "DynamicLayout")]

    internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
    {
        #region PROPERTIES

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Description("Rows Per Page")]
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
        /// <summary>
        /// Infinite scrolling needs both a positive page size and the InfiniteScrolling mode. For
        /// example, Page = 0 with PagingMode = InfiniteScrolling still yields "OnePageAtATime".
        /// </summary>
        public string GetPagingMode()
        {
            return (Page > 0 && PagingMode == PagingMode.InfiniteScrolling) ? "InfiniteScrolling" : "OnePageAtATime";
        }
        public string GetScrollBar()
        {
            // Every ScrollBar value other than Form maps to "Grid".
            return (ScrollBar != ScrollBar.Form) ? "Grid" : "Form";
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Page:PagingMode")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PageOptions
        {
            get { return GetPropertyValue<string>("PageOptions"); }
            set { SetPropertyValue("PageOptions", value); }
        }

        public BaseGridNode GetParentBaseGridNode()
        {
            // Yields null when the parent is missing or is not a BaseGridNode, so callers must
            // check the result.
            return this.ParentNode as BaseGridNode;
        }

        public override string InternalCaption
        {
            get
            {
                // With no dynamic layout the caption is just "Content"; otherwise the layout's
                // qualified name is appended in parentheses.
                return (DynamicLayout == null) ? "Content" : String.Format("Content ({0})", DynamicLayout.QualifiedName);
            }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.Weak)]
        [ReadOnly(true)]
        public KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            // Changing the layout also writes -1 to LastDynamicLayoutStructureVersionNumber, so a
            // number recorded for the previous layout is not kept for the new one.
            set { SetPropertyValue("DynamicLayout", value); SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1); }
        }

        [NodePropertyDefinition]
        public DynamicLayoutVariableSourceEnum DefaultSource
        {
            get
            {
                return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource");
            }
            set
            {
                SetPropertyValue("DefaultSource", value);
            }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Transaction))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { SetPropertyValue("BaseTrn", value); }
        }

        /// <summary>
        /// The four column counts below are shown and defaulted from the DynamicLayout web form;
        /// IsVisibleProperty and GetDefaultValue hold the actual rules.
        /// </summary>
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
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDT))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }

        /// <summary>
        /// Stored on the node but always hidden, because IsVisibleProperty returns false for this
        /// name.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public int LastDynamicLayoutStructureVersionNumber
        {
            get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
            set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
        }
        #endregion

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Names not listed here fall to the default branch and are always visible. BaseTrn,
            // BasedOnSDT and DataProvider are hidden only when the parent is a LayoutGridNode.
            switch (propertyName)
            {
                case ("Page"):
                case ("PagingMode"):
                case ("PageOptions"):
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
                case ("ColumnsExtraSmall"):
                case ("ColumnsSmall"):
                case ("ColumnsMedium"):
                case ("ColumnsLarge"):
                    // Column counts stay visible unless the layout's grid renders as a FlexGrid.
                    return GetDynamicLayoutUsesResponsiveGrid();
                case ("BaseTrn"):
                    return !(this.ParentNode is LayoutGridNode);
                case ("BasedOnSDT"):
                    return !(this.ParentNode is LayoutGridNode);
                case ("ScrollBar"):
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
                case ("LastDynamicLayoutStructureVersionNumber"):
                    return false;
                case ("DataProvider"): 
                    return !(this.ParentNode is LayoutGridNode);
                default:
                    return true;
            }
        }

        /// <summary>
        /// Returns false only when the layout's first grid has an SflRender custom property whose
        /// Value is exactly "FlexGrid". A missing layout, null form source, missing grid element or
        /// missing attribute all give true. Malformed XML in either document makes
        /// XmlDocument.LoadXml throw, so the exception reaches the caller.
        /// </summary>
        bool GetDynamicLayoutUsesResponsiveGrid()
        {
            if (DynamicLayout != null) 
            {
                string dynamicLayoutWebPanelContent = DynamicLayout.GetPart<WebFormPart>().Source;
                System.Xml.XmlAttribute customProperties = null;
                string customPropertiesXml = null;
                if (dynamicLayoutWebPanelContent != null)
                {
                    System.Xml.XmlDocument xdomWebPanelContent = new System.Xml.XmlDocument();
                    xdomWebPanelContent.LoadXml(dynamicLayoutWebPanelContent);
                    // "//grid" selects the first grid element in document order anywhere in the
                    // form; any later grids are ignored.
                    var gridNode = xdomWebPanelContent.SelectSingleNode("//grid");
                    if (gridNode != null)
                    {
                        customProperties = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                    }
                }
                // The attribute value is a second, separate XML document and must be parsed on its
                // own.
                if (customProperties != null)
                {
                    customPropertiesXml = customProperties.Value;
                    System.Xml.XmlDocument xdomProps = new System.Xml.XmlDocument();
                    xdomProps.LoadXml(customPropertiesXml);
                    // The XPath matches a Name element whose text is exactly SflRender,
                    // case-sensitively, and then reads the Value sibling through the parent
                    // Property.
                    var sflRender = xdomProps.SelectSingleNode("//Property/Name[text()='SflRender']");
                    if (sflRender != null && sflRender.ParentNode.SelectSingleNode("./Value").InnerText=="FlexGrid")
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true with a value for the paging and column properties, and false with value set
        /// to null for every other name, so the caller keeps its own default.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case ("Page"):
                case ("PagingMode"):
                case ("ScrollBar"):
                case ("PageOptions"):
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
                case ("ColumnsExtraSmall"):
                    // Each column property maps to a fixed key in the grid's custom properties:
                    // xs, sm, md and lg for extra small through large.
                    value = GetColumnsForScreenSize("multi_columns_xs");
                    return true;
                case ("ColumnsSmall"):
                    value = GetColumnsForScreenSize("multi_columns_sm");
                    return true;
                case ("ColumnsMedium"):
                    value = GetColumnsForScreenSize("multi_columns_md");
                    return true;
                case ("ColumnsLarge"):
                    value = GetColumnsForScreenSize("multi_columns_lg");
                    return true;
                default:
                    break;
            }
            value = null;
            return false;
        }
        
        /// <summary>
        /// Follows the same parsing steps as GetDynamicLayoutUsesResponsiveGrid, but returns the
        /// integer in the Value sibling of the Name equal to propName. For example, a Property with
        /// Name multi_columns_md and Value 3 makes ColumnsMedium default to 3. A non-numeric Value
        /// makes Convert.ToInt32 throw a FormatException.
        /// </summary>
        int GetColumnsForScreenSize( string propName)
        {
            if (DynamicLayout != null)
            {
                string dynamicLayoutWebPanelContent = DynamicLayout.GetPart<WebFormPart>().Source;
                System.Xml.XmlAttribute customProperties = null;
                string customPropertiesXml = null;
                if (dynamicLayoutWebPanelContent != null)
                {
                    System.Xml.XmlDocument xdomWebPanelContent = new System.Xml.XmlDocument();
                    xdomWebPanelContent.LoadXml(dynamicLayoutWebPanelContent);
                    var gridNode = xdomWebPanelContent.SelectSingleNode("//grid");
                    if (gridNode != null)
                    {
                        customProperties = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                    }
                }
                if (customProperties != null)
                {
                    customPropertiesXml = customProperties.Value;
                    System.Xml.XmlDocument xdomProps = new System.Xml.XmlDocument();
                    xdomProps.LoadXml(customPropertiesXml);
                    // propName is placed inside the XPath literal as it stands. GetDefaultValue
                    // only ever passes the four fixed multi_columns keys.
                    var columns = xdomProps.SelectSingleNode("//Property/Name[text()='" + propName + "']");
                    if (columns != null)
                        return Convert.ToInt32(columns.ParentNode.SelectSingleNode("./Value").InnerText);
                }
            }
            // Returns 1 when there is no layout, no form source, no grid, no custom properties
            // attribute or no matching Name.
            return 1;
        }
    }
}
