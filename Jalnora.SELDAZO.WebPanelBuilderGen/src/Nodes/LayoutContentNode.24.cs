/*
 * Represents a content element in the designer that points at a dynamic layout web panel and can
 * take a transaction, data provider or SDT as its data source. Every setting lives in the node's
 * property bag, read and written through GetPropertyValue and SetPropertyValue. The node decides
 * which settings are visible and what their defaults are. Paging settings are handed to
 * ContentPagePropertiesBasicFunctions. The per-screen-size column counts are shown only while the
 * referenced layout's web form is not marked as a flex grid, which is found by parsing its XML.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Attributes;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Helpers.Packages;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Nodes;
using Jalnora.Udm.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.UIControls.TableLayout;
using System;
using System.ComponentModel;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The declared panel and SDT variable get their names from the "{InternalName}" placeholder,
    /// so each node's generated names follow its internal name.
    /// </summary>
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties ="DynamicLayout", ManagesChildrenSet = true)]
    [ControlDef("InvisibleControlsSection", ControlType_Enum.Panel, ControlVisibilityType_Enum.Visible, "{InternalName}_InvisibleControlsSection", true), 
    VariableDef("SDTVariable", VariableVisibilityType_Enum.Visible, "{InternalName}_SDT", true)]
    class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
    {
        /// <summary>
        /// The value is stored in the property bag under "Page". A value above zero is what lets
        /// GetPagingMode report infinite scrolling.
        /// </summary>
        [BaseDesignerNodeVisibleResolver(""), Description("Rows Per Page"), NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("")]
        public int Page
        {
            get { return this.GetPropertyValue<int>("Page"); }
            set { this.SetPropertyValue("Page", value); }
        }

        /// <summary>
        /// This is only honoured by GetPagingMode when Page is positive, so setting it alone does
        /// not switch the output mode.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Page"), BaseDesignerNodeDefaultValueResolver("")]
        public PagingMode PagingMode
        {
            get { return this.GetPropertyValue<PagingMode>("PagingMode"); }
            set { this.SetPropertyValue("PagingMode", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("PagingMode"), BaseDesignerNodeDefaultValueResolver("")]
        public ScrollBar ScrollBar
        {
            get { return this.GetPropertyValue<ScrollBar>("ScrollBar"); }
            set { this.SetPropertyValue("ScrollBar", value); }
        }

        /// <summary>
        /// Maps the stored settings to the mode string. With Page = 0 and PagingMode =
        /// InfiniteScrolling the first test fails, so the result is "OnePageAtATime". With Page =
        /// 10 and the same mode it is "InfiniteScrolling".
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
        /// Only ScrollBar.Form gives "Form". Every other enum value, including any added later,
        /// falls through to "Grid".
        /// </summary>
        public string GetScrollBar()
        {
            if (this.ScrollBar == ScrollBar.Form)
            {
                return "Form";
            }
            return "Grid";
        }

        [BaseDesignerNodeVisibleResolver("Page:PagingMode"), NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("")]
        public string PageOptions
        {
            get { return this.GetPropertyValue<string>("PageOptions"); }
            set { this.SetPropertyValue("PageOptions", value); }
        }

        /// <summary>
        /// Returns null when there is no parent or the parent is not a BaseGridNode, so callers
        /// must check the result.
        /// </summary>
        public BaseGridNode GetParentBaseGridNode()
        {
            return this.Parent as BaseGridNode;
        }

        public override string InternalCaption
        {
            get
            {
                // Once a layout is referenced, the caption shows its name, for example "Content
                // (MyLayout)". Without one, the base caption is used.
                if (this.DynamicLayout != null)
                {
                    return "Content (" + this.DynamicLayout.Name + ")";
                }
                return base.InternalCaption;
            }
        }

        [KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Udm.Framework.References.ReferenceType.External)]
        [ReadOnly(true), NodePropertyDefinition]
        public KBObjectReference DynamicLayout
        {
            get { return this.GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            // The layout reference and the remembered structure version are changed together.
            set
            {
                this.SetPropertyValue("DynamicLayout", value);
                // Resetting to -1 means a version number remembered for the previous layout is not
                // carried over to the newly referenced one.
                this.SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
            }
        }

        [NodePropertyDefinition]
        public DynamicLayoutVariableSourceEnum DefaultSource
        {
            get { return this.GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
            set { this.SetPropertyValue("DefaultSource", value); }
        }

        [KBObjectReferenceSettings(typeof(Transaction))]
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BaseTrn
        {
            get { return this.GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set
            {
                this.SetPropertyValue("BaseTrn", value);
            }
        }

        /// <summary>
        /// The four column counts follow the same pattern. GetDefaultValue fills their defaults
        /// from GetColumnsForScreenSize with the keys "multi_columns_xs", "_sm", "_md" and "_lg".
        /// IsVisibleProperty shows them only while GetDynamicLayoutUsesResponsiveGrid returns true.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("DynamicLayout"), BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        public int ColumnsExtraSmall
        {
            get { return this.GetPropertyValue<int>("ColumnsExtraSmall"); }
            set { this.SetPropertyValue("ColumnsExtraSmall", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("DynamicLayout"), BaseDesignerNodeVisibleResolver("DynamicLayout")]
        public int ColumnsSmall
        {
            get { return this.GetPropertyValue<int>("ColumnsSmall"); }
            set { this.SetPropertyValue("ColumnsSmall", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("DynamicLayout"), BaseDesignerNodeVisibleResolver("DynamicLayout")]
        public int ColumnsMedium
        {
            get { return this.GetPropertyValue<int>("ColumnsMedium"); }
            set { this.SetPropertyValue("ColumnsMedium", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("DynamicLayout"), BaseDesignerNodeVisibleResolver("DynamicLayout")]
        public int ColumnsLarge
        {
            get { return this.GetPropertyValue<int>("ColumnsLarge"); }
            set { this.SetPropertyValue("ColumnsLarge", value); }
        }

        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider)), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference DataProvider
        {
            get { return this.GetPropertyValue<KBObjectReference>("DataProvider"); }
            set
            {
                this.SetPropertyValue("DataProvider", value);
            }
        }

        [KBObjectReferenceSettings(typeof(SDT)), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BasedOnSDT
        {
            get { return this.GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set
            {
                this.SetPropertyValue("BasedOnSDT", value);
            }
        }

        /// <summary>
        /// This is a bookkeeping value that IsVisibleProperty always hides from the property grid.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("")]
        public int LastDynamicLayoutStructureVersionNumber
        {
            get { return this.GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
            set { this.SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
        }

        /// <summary>
        /// Property names not listed in the switch, such as DynamicLayout and DefaultSource, fall
        /// through to the final return and stay visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch(propertyName)
            {
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    return this.GetDynamicLayoutUsesResponsiveGrid();
                case "BaseTrn":
                case "DataProvider":
                case "BasedOnSDT":
                    // When this content sits directly under a LayoutGridNode, the data-source
                    // references are hidden. This presumably leaves the data source to that
                    // parent.
                    return !(this.Parent is LayoutGridNode);
                case "LastDynamicLayoutStructureVersionNumber":
                    return false;
                case "Page":
                case "PagingMode":
                case "PageOptions":
                case "ScrollBar":
                    // The paging settings share their visibility rules with other content-page
                    // nodes through the common helper.
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
            }
            return true;
        }

        /// <summary>
        /// Returns false only when the layout's grid explicitly declares SflRender = "FlexGrid".
        /// Each of these cases gives true: no layout, no web form part or source, no grid element,
        /// no custom-properties attribute, or no SflRender entry.
        /// </summary>
        private bool GetDynamicLayoutUsesResponsiveGrid()
        {
            var settings = this.DynamicLayout?.GetPart<Genexus.Common.Parts.WebFormPart>()?.Source;
            if(settings != null)
            {
                XmlDocument xmldoc = new XmlDocument();
                // LoadXml throws XmlException if the stored web form source is not well-formed
                // XML. That exception reaches the property-grid caller because nothing here
                // catches it.
                xmldoc.LoadXml(settings);
                // "//grid" takes the first grid element anywhere in the form, so only that grid's
                // settings count when the form has several.
                var gridNode = xmldoc.SelectSingleNode("//grid");
                var customProperties = gridNode?.Attributes?["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if(customProperties != null)
                {
                    string properties = customProperties.Value;
                    XmlDocument xmldocCustomProperties = new XmlDocument();
                    // The attribute value is itself an XML fragment, so it is parsed as a second
                    // document, which can throw for the same reason.
                    xmldocCustomProperties.LoadXml(properties);
                    var gridTypeXmlNode = xmldocCustomProperties.SelectSingleNode("//Property/Name[text()='SflRender']");
                    // The comparison is ordinal and case-sensitive. For example, "flexgrid" is not
                    // a match and leaves the columns visible. A missing SflRender node gives null,
                    // which never equals "FlexGrid", so the result is true.
                    return !string.Equals(gridTypeXmlNode?.ParentNode?.SelectSingleNode("./Value")?.InnerText, "FlexGrid");
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true when a default was produced in value. The column cases assign value and
        /// break to the final true. The paging cases return whatever the helper reports.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ColumnsExtraSmall":
                    value = GetColumnsForScreenSize("multi_columns_xs");
                    break;
                case "ColumnsSmall":
                    value = GetColumnsForScreenSize("multi_columns_sm");
                    break;
                case "ColumnsMedium":
                    value = GetColumnsForScreenSize("multi_columns_md");
                    break;
                case "ColumnsLarge":
                    value = GetColumnsForScreenSize("multi_columns_lg");
                    break;
                case "Page":
                case "PagingMode":
                case "PageOptions":
                case "ScrollBar":
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
                default:
                    // Returning false with a null value tells the caller this node provides no
                    // default for that property.
                    value = null;
                    return false;
            }
            return true;
        }

    }
}
