/*
 * A designer node for the content of a layout, usually placed under a grid node. Each public
 * property is kept in the node's property bag, keyed by a LayoutContentPropertyNames constant.
 * IsVisibleProperty and GetDefaultValue decide which properties the designer shows and how they
 * start. Some paging properties go to ContentPagePropertiesBasicFunctions, and the rest are
 * settled by the rules in this class. The responsive-grid check and the column-count defaults both
 * follow the same path through the referenced web panel's form XML: the first grid element, then
 * its PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute parsed as a second XML document, then a Property
 * whose Name matches.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Constants;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.ResponsiveGrid;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Language.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.Language;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Iterators;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [
    NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false, CaptionProperties= LayoutContentPropertyNames.DynamicLayout, ManagesChildrenSet=true
    )]

    [
    VariableDef(
             commonName: "SDTVariable",
              visibility: VariableVisibilityType_Enum.SUBROUTINE,
              variableName: "{InternalName}_SDT"
    )]

    [
    ControlDef("InvisibleControlsSection", 
                      type: ControlType_Enum.CUSTOM, 
                      controlNamingRule: "{InternalName}_InvisibleControlsSection",
                      controlVisibility: ControlVisibilityType_Enum.VISIBLE_SUBROUTINE
    )]
    
    partial class LayoutContentNode: BaseDesignerNode,
                                    IGetCommands,
                                    IDynamicMethodsGenerator,
                                    IMethodsGenerator,
                                    IVariablesGenerator,
                                    IDynamicVariablesGenerator,
                                    INodeIsVisibleProperty,
                                    IAbstractWebFormGenerator,
                                    ILayoutContent,
                                    ICanDeleteChildNode,
                                    INodeGetDefaultValue,
                                    IContentPageProperties
    {
        #region ContentPage properties
        /// <summary>
        /// The getter unboxes the stored value straight to int, so the bag must hold a boxed int
        /// under this key, or the cast throws.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Description("Rows Per Page")]
        public int Page
        {
            get { return ((int)GetPropertyValue(LayoutContentPropertyNames.Page)); }
            set { SetPropertyValue(LayoutContentPropertyNames.Page, value); }
        }
        /// <summary>
        /// The resolver attribute names Page, so this property's visibility is resolved against the
        /// Page property.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver(nameof(LayoutContentPropertyNames.Page))]
        [BaseDesignerNodeDefaultValueResolver("")]
        public PagingMode PagingMode
        {
            get { return ((PagingMode)GetPropertyValue(LayoutContentPropertyNames.PagingMode)); }
            set { SetPropertyValue(LayoutContentPropertyNames.PagingMode, value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver(nameof(LayoutContentPropertyNames.PagingMode))]
        [BaseDesignerNodeDefaultValueResolver("")]
        public ScrollBar ScrollBar
        {
            get { return ((ScrollBar)GetPropertyValue(LayoutContentPropertyNames.ScrollBar)); }
            set { SetPropertyValue(LayoutContentPropertyNames.ScrollBar, value); }
        }

        /// <summary>
        /// Infinite scrolling is reported only when a positive row count is set. For example, Page
        /// = 0 with PagingMode set to InfiniteScrolling still yields "OnePageAtATime".
        /// </summary>
        public string GetPagingMode()
        {
            if(Page> 0 && PagingMode == WebPanelBuilderGen.Nodes.PagingMode.InfiniteScrolling)
               return "InfiniteScrolling";
            return "OnePageAtATime";
        }

        /// <summary>
        /// Any value other than Form, including values added to the enum later, maps to "Grid".
        /// </summary>
        public string GetScrollBar()
        {
            if (ScrollBar == WebPanelBuilderGen.Nodes.ScrollBar.Form)
                return "Form";
            return "Grid";
        }

        #endregion

        /// <summary>
        /// The resolver string joins two property names with a colon, so visibility depends on both
        /// Page and PagingMode.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver(nameof(Page) + ":" +
                                         nameof(LayoutContentPropertyNames.PagingMode))]
        public string PageOptions
        {
            get { return (string)GetPropertyValue(LayoutContentPropertyNames.PageOptions); }
            set { SetPropertyValue(LayoutContentPropertyNames.PageOptions, value); }
        }

        /// <summary>
        /// Returns null when the parent is missing or is not a BaseGridNode.
        /// </summary>
        public BaseGridNode GetParentBaseGridNode()
        {
            return this.Parent as BaseGridNode;
        }


        #region INode

        /// <summary>
        /// With a layout reference, the caption is built from the referenced object's key name. A
        /// panel named Orders gives "Content (Orders)". Without one, the node's own Name is shown.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
               if (DynamicLayout != null)
                    return "Content (" +  DynamicLayout.Key.Name +")";
                else
                    return this.Name;
            }
        }

        #endregion

        /// <summary>
        /// Read-only in the property grid. It declares an outbound reference to a WebPanel, and
        /// that panel's form source is parsed by the responsive-grid check and the column lookups
        /// below.
        /// </summary>
        [ReadOnly(true)]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.Outbound)]
        public KBObjectReference DynamicLayout
        {
            get { return ((KBObjectReference)GetPropertyValue(LayoutContentPropertyNames.DynamicLayout)); }
            // Every assignment also resets the stored structure version to -1, so whatever version
            // was recorded for the previous layout no longer applies.
            set { SetPropertyValue(LayoutContentPropertyNames.DynamicLayout, value);
                SetPropertyValue(LayoutContentPropertyNames.LastDynamicLayoutStructureVersionNumber, -1);
            }
        }

        [NodePropertyDefinition]
        public DynamicLayoutVariableSourceEnum DefaultSource
        {
            get { return ((DynamicLayoutVariableSourceEnum)GetPropertyValue(LayoutContentPropertyNames.DefaultSource)); }
            set { SetPropertyValue(LayoutContentPropertyNames.DefaultSource, value); }
        }

        /// <summary>
        /// BaseTrn, DataProvider and BasedOnSDT are hidden by IsVisibleProperty whenever the parent
        /// is a LayoutGridNode.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver(nameof(LayoutContentPropertyNames.OnParentChange))]
        [KBObjectReferenceSettings(typeof(Transaction))]
        public KBObjectReference BaseTrn
        {
            get { return ((KBObjectReference)GetPropertyValue(LayoutContentPropertyNames.BaseTrn)); }
            set { SetPropertyValue(LayoutContentPropertyNames.BaseTrn, value); }
        }

        /// <summary>
        /// The four column counts are shown only when the layout is judged responsive. Their
        /// defaults are read from the layout's multi_columns_* custom properties through
        /// GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver(nameof(LayoutContentPropertyNames.DynamicLayout))]
        [BaseDesignerNodeDefaultValueResolver(nameof(LayoutContentPropertyNames.DynamicLayout))]
        public int ColumnsExtraSmall
        {
            get { return ((int)GetPropertyValue(LayoutContentPropertyNames.ColumnsExtraSmall)); }
            set { SetPropertyValue(LayoutContentPropertyNames.ColumnsExtraSmall, value); }
        }
        
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver(nameof(LayoutContentPropertyNames.DynamicLayout))]
        [BaseDesignerNodeDefaultValueResolver(nameof(LayoutContentPropertyNames.DynamicLayout))]
        public int ColumnsSmall
        {
            get { return ((int)GetPropertyValue(LayoutContentPropertyNames.ColumnsSmall)); }
            set { SetPropertyValue(LayoutContentPropertyNames.ColumnsSmall, value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver(nameof(LayoutContentPropertyNames.DynamicLayout))]
        [BaseDesignerNodeDefaultValueResolver(nameof(LayoutContentPropertyNames.DynamicLayout))]
        public int ColumnsMedium
        {
            get { return ((int)GetPropertyValue(LayoutContentPropertyNames.ColumnsMedium)); }
            set { SetPropertyValue(LayoutContentPropertyNames.ColumnsMedium, value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver(nameof(LayoutContentPropertyNames.DynamicLayout))]
        [BaseDesignerNodeDefaultValueResolver(nameof(LayoutContentPropertyNames.DynamicLayout))]
        public int ColumnsLarge
        {
            get { return ((int)GetPropertyValue(LayoutContentPropertyNames.ColumnsLarge)); }
            set { SetPropertyValue(LayoutContentPropertyNames.ColumnsLarge, value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver(nameof(LayoutContentPropertyNames.OnParentChange))]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        public KBObjectReference DataProvider
        {
            get { return ((KBObjectReference)GetPropertyValue(LayoutContentPropertyNames.DataProvider)); }
            set { SetPropertyValue(LayoutContentPropertyNames.DataProvider, value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver(nameof(LayoutContentPropertyNames.OnParentChange))]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference BasedOnSDT
        {
            get { return ((KBObjectReference)GetPropertyValue(LayoutContentPropertyNames.BasedOnSDT)); }
            set { SetPropertyValue(LayoutContentPropertyNames.BasedOnSDT, value); }
        }
        
        /// <summary>
        /// IsVisibleProperty always returns false for this property, so it never appears in the
        /// designer. It is internal bookkeeping, reset to -1 by the DynamicLayout setter.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public int LastDynamicLayoutStructureVersionNumber
        {
            get { return ((int)GetPropertyValue(LayoutContentPropertyNames.LastDynamicLayoutStructureVersionNumber)); }
            set { SetPropertyValue(LayoutContentPropertyNames.LastDynamicLayoutStructureVersionNumber, value); }
        }

        /// <summary>
        /// Checks run in order and the first match decides. Any property name not listed here is
        /// visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if(propertyName == LayoutContentPropertyNames.LastDynamicLayoutStructureVersionNumber) return false;
            if (propertyName == LayoutContentPropertyNames.DataProvider) return !(Parent is LayoutGridNode);
            if (propertyName == LayoutContentPropertyNames.BaseTrn) return !(Parent is LayoutGridNode);
            if (propertyName == LayoutContentPropertyNames.BasedOnSDT) return !(Parent is LayoutGridNode);

            // All four breakpoint column counts share one answer, and computing it parses the
            // referenced layout's XML on each call.
            if (propertyName == LayoutContentPropertyNames.ColumnsExtraSmall ||
                propertyName == LayoutContentPropertyNames.ColumnsSmall ||
                propertyName == LayoutContentPropertyNames.ColumnsMedium ||
                propertyName == LayoutContentPropertyNames.ColumnsLarge)
                return GetDynamicLayoutUsesResponsiveGrid();

            // For the paging group, visibility is decided by the shared helper, which receives
            // this node.
            if (propertyName == LayoutContentPropertyNames.Page ||
                propertyName == LayoutContentPropertyNames.PagingMode ||
                propertyName == LayoutContentPropertyNames.PageOptions ||
                propertyName == LayoutContentPropertyNames.ScrollBar)
                return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);


            // Everything else, including DefaultSource and DynamicLayout, is shown.
            return true;
        }

        /// <summary>
        /// Returns false in just one case: a layout is referenced, its grid has custom properties,
        /// an SflRender property is present, and its Value text does not contain "FlexGrid". With
        /// no layout, no grid, no attribute or no SflRender entry, it returns true.
        /// </summary>
        private bool GetDynamicLayoutUsesResponsiveGrid()
        {
            string layoutXml = null, sflDefinition = null;
            XmlNode sFLRenderNode = null;

            //Check if it uses dynamic layout
            if (DynamicLayout != null)
            {
                // The source must be well-formed XML. If it has no grid element, the layout is
                // treated as responsive.
                WebFormPart wfp = DynamicLayout.GetObject().Parts.Get<WebFormPart>();
                // The form part's source text is parsed as a whole document, so a parse failure
                // propagates out of the visibility check.
                layoutXml = wfp.Source;
                var doc = new System.Xml.XmlDocument();
                doc.LoadXml(layoutXml);

                //Find grid element
                XmlNode gridNode = doc.SelectSingleNode("//grid");
                if (gridNode == null)
                    return true;
                // "//grid" matches the first grid element in document order, so only that grid's
                // attribute is examined.
                XmlAttribute attribute = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if (attribute == null)
                {
                    //the grid element does not have PATTERN_ELEMENT_CUSTOM_PROPERTIES
                    return true;
                }

                sflDefinition = attribute.Value;

                //Look for custom properties
                var doc2 = new System.Xml.XmlDocument();
                // The attribute value is itself an XML document and must parse on its own. It
                // holds Property elements with Name and Value children.
                doc2.LoadXml(sflDefinition);

                //Look for SFL Component
                sFLRenderNode = doc2.SelectSingleNode("//Property/Name[text()='SflRender']");
                if (sFLRenderNode == null)
                    return true;

                // The Value sibling under the same Property element is required, because InnerText
                // is read from it without a null check. The match is a case-sensitive substring
                // test: a value of "FlexGrid" returns true, and any text without that substring
                // returns false.
                return sFLRenderNode.ParentNode.SelectSingleNode(@"./Value").InnerText.Contains("FlexGrid");
            }
            return true;
        }

        /// <summary>
        /// The four column counts always return true with a value, even when that value is only the
        /// fallback 1. The paging group returns whatever the shared helper returns. For any other
        /// property, value stays null and the method returns false, so no default is supplied.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            if (propertyName == LayoutContentPropertyNames.ColumnsExtraSmall)
            {
                // Each breakpoint maps to its own custom-property name: xs, sm, md and lg for
                // extra small, small, medium and large.
                value = GetColumnsForScreenSize("multi_columns_xs");
                return true;
            }
            if (propertyName == LayoutContentPropertyNames.ColumnsSmall)
            {
                value = GetColumnsForScreenSize("multi_columns_sm");
                return true;
            }
            if (propertyName == LayoutContentPropertyNames.ColumnsMedium)
            {
                value = GetColumnsForScreenSize("multi_columns_md");
                return true;
            }
            if (propertyName == LayoutContentPropertyNames.ColumnsLarge)
            {
                value = GetColumnsForScreenSize("multi_columns_lg");
                return true;
            }

            // Defaults for the paging group come from the same helper that decides their
            // visibility.
            if (propertyName == LayoutContentPropertyNames.Page ||
                propertyName == LayoutContentPropertyNames.PagingMode ||
                propertyName == LayoutContentPropertyNames.PageOptions ||
                propertyName == LayoutContentPropertyNames.ScrollBar)
                return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);

            return false;
        }

        /// <summary>
        /// Reads a per-breakpoint column count from the referenced layout's grid custom properties,
        /// with the same XML walk as the responsive check. For example,
        /// &lt;Property&gt;&lt;Name&gt;multi_columns_md&lt;/Name&gt;&lt;Value&gt;3&lt;/Value&gt;&lt;/Property&gt;
        /// yields 3 for propName "multi_columns_md".
        /// </summary>
        private int GetColumnsForScreenSize(string propName)
        {
            string layoutXml = null, sflDefinition = null;

            //Check if it uses dynamic layout
            if (DynamicLayout != null)
            {
                WebFormPart wfp = DynamicLayout.GetObject().Parts.Get<WebFormPart>();
                layoutXml = wfp.Source;
                var doc = new System.Xml.XmlDocument();
                doc.LoadXml(layoutXml);

                //Find grid element
                XmlNode gridNode = doc.SelectSingleNode("//grid");
                // With no grid element, a single column is assumed.
                if (gridNode == null)
                    return 1;
                XmlAttribute attribute = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if (attribute == null)
                {
                    //the grid element does not have PATTERN_ELEMENT_CUSTOM_PROPERTIES
                    return 1;
                }

                sflDefinition = attribute.Value;

                //Look for custom properties
                var doc2 = new System.Xml.XmlDocument();
                doc2.LoadXml(sflDefinition);

                // The property name is placed directly into the XPath text. Callers in this class
                // pass only the fixed multi_columns_* names.
                XmlNode node = doc2.SelectSingleNode(@"//Property/Name[text()='" + propName + @"']");

                // The Value text must be an integer: Int32.Parse throws on an empty or non-numeric
                // value, and the lookup also needs a Value child to exist.
                if (node != null)
                {
                    // Get the value
                    return Int32.Parse(node.ParentNode.SelectSingleNode(@"./Value").InnerText);
                }
            }

            // The fallback of 1 also applies when no layout is referenced or the named property is
            // absent.
            return 1;
        }
    }
}
