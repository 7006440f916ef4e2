/*
 * Defines a designer node for the content area of a layout, keeping every setting in the node's
 * property bag through GetPropertyValue and SetPropertyValue. It holds paging settings, column
 * counts per screen size, a reference to a web panel (DynamicLayout), and optional references to a
 * transaction, a data provider and an SDT. IsVisibleProperty and GetDefaultValue answer
 * per-property queries. Column counts are shown only while the referenced panel's grid renders as
 * FlexGrid, or no panel is set. Source references are hidden under a LayoutGridNode parent, and
 * paging properties defer to ContentPagePropertiesBasicFunctions. Assigning DynamicLayout resets
 * the stored structure version number to -1.
 */
using System;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.V1;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Interface;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;

using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The caption is taken from DynamicLayout, and the section control and SDT variable names are
    /// built from templates around the node's InternalName.
    /// </summary>
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties="DynamicLayout", ManagesChildrenSet=true)]
    [ControlDef("InvisibleControlsSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Section, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Visible_by_attributes, "{InternalName}_InvisibleControlsSection", true)]
    [VariableDef("SDTVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "{InternalName}_SDT", true)]
    internal class LayoutContentNode :
        BaseDesignerNode,
        IGetCommands,
        IDynamicMethodsGenerator,
        IMethodsGenerator,
        IVariablesGenerator,
        IDynamicVariablesGenerator,
        INodeIsVisibleProperty,
        IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
    {
        /// <summary>
        /// Rows per page; any value of 0 or less makes GetPagingMode report OnePageAtATime whatever
        /// PagingMode holds.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("")]
        [System.ComponentModel.Description("Rows Per Page")]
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
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("PagingMode")]
        public ScrollBar ScrollBar
        {
            get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
            set { SetPropertyValue("ScrollBar", value); }
        }


        /// <summary>
        /// Infinite scrolling needs both a positive page size and that mode, so Page=10 with
        /// InfiniteScrolling gives "InfiniteScrolling", while Page=0 with InfiniteScrolling gives
        /// "OnePageAtATime".
        /// </summary>
        public string GetPagingMode()
        {
            if (Page > 0 && PagingMode == PagingMode.InfiniteScrolling)
            {
                return "InfiniteScrolling";
            }
            else
            {
                return "OnePageAtATime";
            }
        }

        /// <summary>
        /// Only Form maps to "Form"; every other ScrollBar value falls through to "Grid".
        /// </summary>
        public string GetScrollBar()
        {
            if (ScrollBar == ScrollBar.Form)
            {
                return "Form";
            }

            return "Grid";
        }

        /// <summary>
        /// The resolver names both Page and PagingMode, so this property's visibility follows both
        /// of them.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Page:PagingMode")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PageOptions
        {
            get { return GetPropertyValue<string>("PageOptions"); }
            set { SetPropertyValue("PageOptions", value); }
        }


        /// <summary>
        /// The as-cast gives null when the parent is missing or is not a BaseGridNode, so callers
        /// must check the result.
        /// </summary>
        public BaseGridNode GetParentBaseGridNode()
        {
            return (Parent as BaseGridNode);
        }


        /// <summary>
        /// With a layout referenced, the caption shows that reference's Dependency, for example
        /// "Content (X)"; otherwise it falls back to the node name.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (DynamicLayout != null)
                {
                    return "Content (" + DynamicLayout.Dependency + ")";
                }
                else
                {
                    return Name;
                }
            }
        }

        [BaseDesignerNodeVisibleResolver("DynamicLayout")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [NodePropertyDefinition]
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

        [BaseDesignerNodeVisibleResolver("DynamicLayout")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [NodePropertyDefinition]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>("ColumnsMedium"); }
            set { SetPropertyValue("ColumnsMedium", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("DynamicLayout")]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>("ColumnsLarge"); }
            set { SetPropertyValue("ColumnsLarge", value); }
        }

        /// <summary>
        /// Marked read-only for the property editor and limited to WebPanel objects.
        /// </summary>
        [System.ComponentModel.ReadOnly(true)]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Udm.Framework.References.ReferenceType.Normal)]
        public KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            // Every assignment, even of the same reference, stores -1 in
            // LastDynamicLayoutStructureVersionNumber.
            set { SetPropertyValue("DynamicLayout", value); SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1); }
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
        /// Never shown: IsVisibleProperty always returns false for this name.
        /// </summary>
        [NodePropertyDefinition][BaseDesignerNodeVisibleResolver("")]
        public int LastDynamicLayoutStructureVersionNumber
        {
            get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
            set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
        }

        /// <summary>
        /// Names not listed in the switch are visible by default.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                // The four column counts appear or disappear together, based on how the referenced
                // panel's grid renders.
                case "ColumnsLarge": return GetDynamicLayoutUsesResponsiveGrid();
                // The three source references are offered only when the parent is not a
                // LayoutGridNode.
                case "BaseTrn": return ! (Parent is LayoutGridNode);
                case "DataProvider": return ! (Parent is LayoutGridNode);
                case "BasedOnSDT": return ! (Parent is LayoutGridNode);
                case "LastDynamicLayoutStructureVersionNumber": return false;
                case "Page":
                case "PageOptions":
                case "PagingMode":
                // Paging properties take their visibility from the shared helper, passing this
                // node as the content page.
                case "ScrollBar": return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
            }

            return true;
        }

        /// <summary>
        /// Loads the editable web form XML of the referenced panel and finds the first grid
        /// element. It parses that element's PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute as a
        /// second XML document and looks for the Property whose Name is SflRender. A missing
        /// layout, grid, attribute or SflRender property all lead to true.
        /// </summary>
        bool GetDynamicLayoutUsesResponsiveGrid()
        {
            if (DynamicLayout != null)
            {
                String layoutXML = this.DynamicLayout.GetObject(KBObject.Model).Parts.Get<WebFormPart>().EditableContent;

                XmlDocument layoutXmlDocument = new XmlDocument();
                // LoadXml throws XmlException on malformed content, and nothing here catches it.
                layoutXmlDocument.LoadXml(layoutXML);

                // The XPath "//grid" matches the first grid element at any depth, and matching is
                // case-sensitive.
                XmlNode gridNode = layoutXmlDocument.SelectSingleNode("//grid");
                XmlAttribute customPropertiesAttribute = (gridNode != null) ? gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] : null;

                if (customPropertiesAttribute != null)
                {
                    String customPropertiesXml = customPropertiesAttribute.Value;

                    XmlDocument propertiesXmlDocument = new XmlDocument();
                    propertiesXmlDocument.LoadXml(customPropertiesXml);
                    // The match is the Name element itself, so its parent is the Property whose
                    // Value sibling is read next.
                    XmlNode sflRenderProperty =  (XmlNode) propertiesXmlDocument.SelectSingleNode("//Property/Name[text()='SflRender']");

                    if (sflRenderProperty != null)
                    {
                        // String.Equals is ordinal and case-sensitive, so a value of "flexgrid"
                        // yields false and hides the column properties.
                        return ((XmlNode) sflRenderProperty.ParentNode.SelectSingleNode("./Value")).InnerText.Equals("FlexGrid");
                    }
                }

            }
            
            // Reached whenever no SflRender setting was found, which keeps the column properties
            // visible by default.
            return true;
        }

        /// <summary>
        /// Returns true with value set for names it handles; for any other name, value stays null
        /// and the result is false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                // Each column property passes its own screen-size key (xs, sm, md or lg suffix) to
                // GetColumnsForScreenSize, and the result is always reported as a default.
                case "ColumnsSmall":   { value = GetColumnsForScreenSize("multi_columns_sm"); return true; }
                case "ColumnsMedium":  { value = GetColumnsForScreenSize("multi_columns_md"); return true; }
                case "ColumnsLarge":   { value = GetColumnsForScreenSize("multi_columns_lg"); return true; }
                case "ColumnsExtraSmall": { value = GetColumnsForScreenSize("multi_columns_xs"); return true; }
                case "Page":
                case "PageOptions":
                case "PagingMode":
                // Paging defaults come from the shared helper, which both fills value and decides
                // the return result.
                case "ScrollBar": return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
            }

            // False tells the caller this node supplies no default for the property.
            return false;
        }
    }
}
