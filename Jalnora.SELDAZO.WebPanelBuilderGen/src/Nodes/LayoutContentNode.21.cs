/*
 * Models a designer node that points at a web panel used as a dynamic layout, keeping every
 * setting in the node's property bag through GetPropertyValue and SetPropertyValue.
 * IsVisibleProperty and GetDefaultValue decide which settings the designer shows and what they
 * start as. They answer the column settings by parsing the referenced panel's web form XML and the
 * custom-properties XML stored on its first grid element. They hand the paging settings to
 * ContentPagePropertiesBasicFunctions. Assigning DynamicLayout also resets
 * LastDynamicLayoutStructureVersionNumber to -1.
 */
using System.ComponentModel;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using LanviRa.Resources.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Udm.Framework.Dependencies;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Validations;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition(
        "LayoutContent",
        false,
        "LanviRa.Resources.Icons, LayoutContent",
        typeof(Icons),
        InternalNameVisible = false,
        CaptionProperties = "DynamicLayout",
        ManagesChildrenSet = true)]
    [ControlDef(
        "InvisibleControlsSection",
        ControlType_Enum.Container,
        ControlVisibilityType_Enum.DesignTime,
        "{InternalName}_InvisibleControlsSection",
        true)]
    [VariableDef(
        "SDTVariable",
        VariableVisibilityType_Enum.DesignTime,
        "{InternalName}_SDT",
        true)]
    internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty,
                                       IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
    {
        #region Predefined property handling
        #region IContentPageProperties Members
        /// <summary>
        /// Rows per page; GetPagingMode reports infinite scrolling only when this is greater than
        /// zero.
        /// </summary>
        [Description("Rows Per Page")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("")]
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
        /// Maps the paging settings to the string the rest of the designer uses; for example Page 0
        /// with PagingMode InfiniteScrolling still yields "OnePageAtATime", because paging needs a
        /// positive row count.
        /// </summary>
        public string GetPagingMode()
        {
            if ((Page > 0) && (PagingMode == PagingMode.InfiniteScrolling))
                return "InfiniteScrolling";
            else
                return "OnePageAtATime";
        }

        /// <summary>
        /// Only ScrollBar.Form gives "Form"; every other enum value falls through to "Grid".
        /// </summary>
        public string GetScrollBar()
        {
            if (ScrollBar == ScrollBar.Form)
                return "Form";
            else
                return "Grid";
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
        /// Returns null when the parent is missing or is not a BaseGridNode, so callers must check
        /// the result.
        /// </summary>
        public BaseGridNode GetParentBaseGridNode()
        {
            return ParentNode as BaseGridNode;
        }


        #endregion
        #endregion

        /// <summary>
        /// Shows the referenced layout's name in the tree, e.g. a layout named Orders gives
        /// "Content (Orders)"; without a layout it keeps the base caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (DynamicLayout != null)
                    return "Content (" + DynamicLayout.Name + ")";
                else
                    return base.InternalCaption;
            }
        }

        [NodePropertyDefinition]
        [ReadOnly(true)]
        [KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.Dependency)]
        public KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            set
            {
                SetPropertyValue("DynamicLayout", value);
                // A new layout reference discards the structure version recorded for the previous
                // one by writing -1, so the stored number never describes a different layout.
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
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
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
        /// Kept in the property bag for the node's own use; IsVisibleProperty always hides it from
        /// the designer.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public int LastDynamicLayoutStructureVersionNumber
        {
            get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
            set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "BasedOnSDT":
                case "DataProvider":
                case "BaseTrn":
                    // The data-source references are hidden when the node sits inside a
                    // LayoutGridNode and shown under any other parent.
                    return !(ParentNode is LayoutGridNode);
                case "LastDynamicLayoutStructureVersionNumber":
                    return false;
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    // The four column counts appear only while the layout renders as a responsive
                    // grid, which GetDynamicLayoutUsesResponsiveGrid also reports when it finds no
                    // setting at all.
                    return GetDynamicLayoutUsesResponsiveGrid();
                case "Page":
                case "PagingMode":
                case "ScrollBar":
                case "PageOptions":
                    // Paging visibility is decided by the shared helper so every content-page node
                    // applies the same rules.
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
                default:
                    return true;
            }
        }

        /// <summary>
        /// Reads the SflRender setting from the referenced web panel. It takes the first grid
        /// element of the form, parses its PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute as a second
        /// XML document, finds the Property whose Name is SflRender and compares that property's
        /// Value with "FlexGrid". It returns false only when the setting exists with another value.
        /// </summary>
        private bool GetDynamicLayoutUsesResponsiveGrid()
        {
            if (DynamicLayout != null)
            {
                string dynamicLayoutXml = DynamicLayout.GetPart<Jalnora.Genexus.Common.Parts.WebFormPart>().Content;
                System.Xml.XmlDocument dynamicLayoutXmlDocument = new System.Xml.XmlDocument();
                // XmlDocument.LoadXml throws XmlException for content that is not well-formed,
                // including an empty string. Nothing here catches it, so the exception reaches
                // whoever asked about visibility.
                dynamicLayoutXmlDocument.LoadXml(dynamicLayoutXml);
                System.Xml.XmlAttribute customPropertiesAttribute = dynamicLayoutXmlDocument.SelectSingleNode("//grid")?.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if (customPropertiesAttribute != null)
                {
                    string customPropertiesXml = customPropertiesAttribute.Value;
                    System.Xml.XmlDocument customPropertiesXmlDocument = new System.Xml.XmlDocument();
                    customPropertiesXmlDocument.LoadXml(customPropertiesXml);
                    // The XPath matches the Name element's text exactly, so a differently cased
                    // "sflrender" is not found and the method falls back to true.
                    System.Xml.XmlNode spdtResponsiveGridNode = customPropertiesXmlDocument.SelectSingleNode("//Property/Name[text()='SflRender']");
                    if (spdtResponsiveGridNode != null)
                    {
                        string spdt;
                        // Precondition: a matched Property element must also have a Value child,
                        // since InnerText is read straight from the lookup result.
                        spdt = spdtResponsiveGridNode.ParentNode.SelectSingleNode("./Value").InnerText;
                        return (spdt == "FlexGrid");
                    }
                }
            }
            // Reached when there is no layout, no grid, no custom-properties attribute or no
            // SflRender entry; the columns then stay visible.
            return true;
        }

        /// <summary>
        /// Returns true when it supplies a default in value and false otherwise. The column counts
        /// come from the layout's grid settings, the paging settings come from the shared helper,
        /// and any other name gets null and false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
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
                case "Page":
                case "PageOptions":
                case "PagingMode":
                case "ScrollBar":
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
                default:
                    value = null;
                    return false;
            }
        }
        /// <summary>
        /// Follows the same path as GetDynamicLayoutUsesResponsiveGrid but looks up the named
        /// property and parses its Value as an integer. For example, a multi_columns_md property
        /// with Value "3" makes the ColumnsMedium default 3.
        /// </summary>
        private int GetColumnsForScreenSize(string propName)
        {
            if (DynamicLayout != null)
            {
                string dynamicLayoutXml = DynamicLayout.GetPart<Jalnora.Genexus.Common.Parts.WebFormPart>().Content;
                System.Xml.XmlDocument dynamicLayoutXmlDocument = new System.Xml.XmlDocument();
                dynamicLayoutXmlDocument.LoadXml(dynamicLayoutXml);
                System.Xml.XmlAttribute customPropertiesAttribute = dynamicLayoutXmlDocument.SelectSingleNode("//grid")?.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if (customPropertiesAttribute != null)
                {
                    string customPropertiesXml = customPropertiesAttribute.Value;
                    System.Xml.XmlDocument customPropertiesXmlDocument = new System.Xml.XmlDocument();
                    customPropertiesXmlDocument.LoadXml(customPropertiesXml);
                    // The name is placed inside the XPath quotes as given, so it must not contain
                    // an apostrophe; GetDefaultValue only passes the four fixed multi_columns
                    // names.
                    System.Xml.XmlNode spdtResponsiveGridNode = customPropertiesXmlDocument.SelectSingleNode("//Property/Name[text()='" + propName + "']");
                    if (spdtResponsiveGridNode != null)
                    {
                        string spdt;
                        spdt = spdtResponsiveGridNode.ParentNode.SelectSingleNode("./Value").InnerText;
                        // int.Parse throws FormatException for a non-numeric Value and
                        // OverflowException for one outside the Int32 range, and neither is caught
                        // here.
                        return int.Parse(spdt);
                    }
                }
            }
            // Used when the layout, grid, attribute or named property is missing, so each screen
            // size defaults to a single column.
            return 1;
        }
    }
}
