/*
 * Designer node for a layout content element whose settings are kept in the node's property bag
 * through GetPropertyValue and SetPropertyValue. Several answers depend on the referenced
 * DynamicLayout object. Its web form XML is parsed, and the first grid element's
 * PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute is parsed again as a second XML document. Named
 * Property entries in that document supply the column defaults and decide whether the column
 * properties are shown. Paging properties (Page, PagingMode, ScrollBar, PageOptions) hand both
 * visibility and defaults to ContentPagePropertiesBasicFunctions. Assigning DynamicLayout also
 * resets the stored structure version number to -1.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Expressions;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Parts;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Resources;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.GXTransaction;
using Artech.Genexus.Common.Output;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Expressions;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using System;
using System.ComponentModel;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The node definition declares a non-visible table control and a non-visible SDT variable,
    /// with names built from the "{InternalName}" pattern.
    /// </summary>
    [NodeDefinition("LayoutContent", false,
       "LanviRa.Resources.Icons, LayoutContent",
       typeof(LanviRa.Resources.Icons),
       InternalNameVisible = false,
       CaptionProperties = "DynamicLayout",
       ManagesChildrenSet = true)]
    [ControlDef("InvisibleControlsSection", ControlType_Enum.Table, ControlVisibilityType_Enum.NotVisible, "{InternalName}_InvisibleControlsSection", alwaysCreateControl: true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.NotVisible, "{InternalName}_SDT", true)]
    internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
    {
        [Description("Rows Per Page")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        public int Page
        {
            // Page is read and written under PropertiesNames.Page. IsVisibleProperty and
            // GetDefaultValue below pass this property on to ContentPagePropertiesBasicFunctions.
            get { return GetPropertyValue<int>(PropertiesNames.Page); }
            set { SetPropertyValue(PropertiesNames.Page, value); }
        }
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver(PropertiesNames.Page)]
        [NodePropertyDefinition]
        public PagingMode PagingMode
        {
            get { return GetPropertyValue<PagingMode>(PropertiesNames.PagingMode); }
            set { SetPropertyValue(PropertiesNames.PagingMode, value); }
        }
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver(PropertiesNames.PagingMode)]
        [NodePropertyDefinition]
        public ScrollBar ScrollBar
        {
            get { return GetPropertyValue<ScrollBar>(PropertiesNames.ScrollBar); }
            set { SetPropertyValue(PropertiesNames.ScrollBar, value); }
        }
        public string GetPagingMode()
        {
            // Infinite scrolling is reported only when paging is active. For example, Page 0 with
            // InfiniteScrolling selected still yields "OnePageAtATime".
            return (Page > 0 && PagingMode == Nodes.PagingMode.InfiniteScrolling) ? "InfiniteScrolling" : "OnePageAtATime";
        }
        public string GetScrollBar()
        {
            // Every ScrollBar value other than Form, including the default value of the enum,
            // yields "Grid".
            return (ScrollBar == Nodes.ScrollBar.Form) ? "Form" : "Grid";
        }
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("Page:PagingMode")]
        [NodePropertyDefinition]
        public string PageOptions
        {
            get { return GetPropertyValue<string>(PropertiesNames.PageOptions); }
            set { SetPropertyValue(PropertiesNames.PageOptions, value); }
        }

        public BaseGridNode GetParentBaseGridNode()
        {
            // The as cast yields null when the parent is missing or is not a BaseGridNode.
            return this.ParentNode as BaseGridNode;
        }

        public override string InternalCaption
        {
            get
            {
                // A reference whose object can't be loaded falls back to the base caption.
                var dynamicLayoutObject = DynamicLayout?.Key.GetObject();
                // When DynamicLayout is null, the null-conditional makes the object null as well,
                // and the base caption is used. Otherwise the caption reads, for example, "Content
                // (MyLayout)".
                if (dynamicLayoutObject != null)
                    return "Content (" + dynamicLayoutObject.Name + ")";
                else
                    return base.InternalCaption;
            }
        }

        [KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.Explicit)]
        [ReadOnly(true)]
        [NodePropertyDefinition]
        public KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<KBObjectReference>(PropertiesNames.DynamicLayout); }
            set
            {
                // Storing the reference and then the version number runs on every assignment, even
                // when the same reference is assigned again.
                SetPropertyValue(PropertiesNames.DynamicLayout, value);
                // -1 is written as the stored structure version whenever the layout reference is
                // set.
                SetPropertyValue(PropertiesNames.LastDynamicLayoutStructureVersionNumber, -1);
            }
        }
        [NodePropertyDefinition]
        public DynamicLayoutVariableSourceEnum DefaultSource
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>(PropertiesNames.DefaultSource); }
            set { SetPropertyValue(PropertiesNames.DefaultSource, value); }
        }
        [KBObjectReferenceSettings(typeof(Transaction))]
        [NodePropertyDefinition]
#pragma warning disable CS0618 // Type or member is obsolete
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
#pragma warning restore CS0618 // Type or member is obsolete
        public KBObjectReference BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>(PropertiesNames.BaseTrn); }
            set { SetPropertyValue(PropertiesNames.BaseTrn, value); }
        }
        [BaseDesignerNodeDefaultValueResolver(PropertiesNames.DynamicLayout)]
        [BaseDesignerNodeVisibleResolver(PropertiesNames.DynamicLayout)]
        [NodePropertyDefinition]
        public int ColumnsExtraSmall
        {
            // The default for each column count comes from the layout's grid through
            // GetColumnsForScreenSize. The property is shown only while
            // GetDynamicLayoutUsesResponsiveGrid returns true.
            get { return GetPropertyValue<int>(PropertiesNames.ColumnsExtraSmall); }
            set { SetPropertyValue(PropertiesNames.ColumnsExtraSmall, value); }
        }
        [BaseDesignerNodeDefaultValueResolver(PropertiesNames.DynamicLayout)]
        [BaseDesignerNodeVisibleResolver(PropertiesNames.DynamicLayout)]
        [NodePropertyDefinition]
        public int ColumnsSmall
        {
            get { return GetPropertyValue<int>(PropertiesNames.ColumnsSmall); }
            set { SetPropertyValue(PropertiesNames.ColumnsSmall, value); }
        }
        [BaseDesignerNodeDefaultValueResolver(PropertiesNames.DynamicLayout)]
        [BaseDesignerNodeVisibleResolver(PropertiesNames.DynamicLayout)]
        [NodePropertyDefinition]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>(PropertiesNames.ColumnsMedium); }
            set { SetPropertyValue(PropertiesNames.ColumnsMedium, value); }
        }
        [BaseDesignerNodeDefaultValueResolver(PropertiesNames.DynamicLayout)]
        [BaseDesignerNodeVisibleResolver(PropertiesNames.DynamicLayout)]
        [NodePropertyDefinition]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>(PropertiesNames.ColumnsLarge); }
            set { SetPropertyValue(PropertiesNames.ColumnsLarge, value); }
        }

        [KBObjectReferenceSettings(typeof(DataProvider))]
        [NodePropertyDefinition]
#pragma warning disable CS0618 // Type or member is obsolete
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
#pragma warning restore CS0618 // Type or member is obsolete
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>(PropertiesNames.DataProvider); }
            set { SetPropertyValue(PropertiesNames.DataProvider, value); }
        }

        [KBObjectReferenceSettings(typeof(SDT))]
        [NodePropertyDefinition]
#pragma warning disable CS0618 // Type or member is obsolete
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
#pragma warning restore CS0618 // Type or member is obsolete
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>(PropertiesNames.BasedOnSDT); }
            set { SetPropertyValue(PropertiesNames.BasedOnSDT, value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public int LastDynamicLayoutStructureVersionNumber
        {
            // IsVisibleProperty always returns false for this property, so it is stored but never
            // shown.
            get { return GetPropertyValue<int>(PropertiesNames.LastDynamicLayoutStructureVersionNumber); }
            set { SetPropertyValue(PropertiesNames.LastDynamicLayoutStructureVersionNumber, value); }
        }
        #region INodeIsVisibleProperty Members
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Each property name picks one visibility rule. Names that no case lists stay visible.
            switch (propertyName)
            {
                case PropertiesNames.ColumnsExtraSmall:
                case PropertiesNames.ColumnsSmall:
                case PropertiesNames.ColumnsMedium:
                case PropertiesNames.ColumnsLarge:
                    // All four column sizes share one rule, which rests on how the referenced
                    // layout's grid is rendered.
                    return GetDynamicLayoutUsesResponsiveGrid();
                case PropertiesNames.BaseTrn:
                case PropertiesNames.DataProvider:
                case PropertiesNames.BasedOnSDT:
                    // The transaction, data provider and SDT sources are hidden only when the
                    // direct parent is a LayoutGridNode.
                    return !(this.ParentNode is LayoutGridNode);
                case PropertiesNames.LastDynamicLayoutStructureVersionNumber:
                    return false;
                case PropertiesNames.Page:
                case PropertiesNames.PagingMode:
                case PropertiesNames.ScrollBar:
                case PropertiesNames.PageOptions:
                    // Paging visibility is delegated, with this node passed in as the content-page
                    // properties owner.
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
                default:
                    return true;
            }
        }

        private bool GetDynamicLayoutUsesResponsiveGrid()
        {
            // The web form of the DynamicLayout object is parsed on every call. Nothing is cached,
            // so each visibility query reloads and reparses the layout XML.
            KBObject dynamicLayoutObject = DynamicLayout?.GetObject();

            if (dynamicLayoutObject != null)
            {
                WebFormPart dynamicLayoutWebFormPart = dynamicLayoutObject.Parts.Get<WebFormPart>();
                string webFormDefinition = dynamicLayoutWebFormPart.WebForm;
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(webFormDefinition);
                // The //grid XPath returns the first grid element in document order. Any later
                // grids are ignored.
                XmlNode gridNode = xmldoc.SelectSingleNode("//grid");
                // A missing grid makes gridNode null, and the null-conditional then yields a null
                // attribute, so the method falls through to true.
                XmlAttribute gridCustomPropertyAttribute = gridNode?.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if (gridCustomPropertyAttribute != null)
                {
                    string strXmlPattern = gridCustomPropertyAttribute.Value;

                    XmlDocument docXmlPattern = new XmlDocument();
                    // The attribute value is itself an XML document. LoadXml throws an
                    // XmlException if that value is not well-formed.
                    docXmlPattern.LoadXml(strXmlPattern);
                    // This matches a Name element whose text is exactly SflRender inside a
                    // Property element. The sibling Value is then reached through the parent
                    // Property node.
                    XmlNode patternProperty = docXmlPattern.SelectSingleNode("//Property/Name[text()='SflRender']");

                    if (patternProperty != null)
                    {
                        // Only an explicit SflRender value that differs from "FlexGrid" returns
                        // false. For example, Value "FlexGrid" yields true, and Value "Table"
                        // yields false.
                        return ((patternProperty.ParentNode.SelectSingleNode("./Value").InnerText == "FlexGrid"));
                    }
                }
            }

            // True is also the answer with no layout, no grid, no custom-properties attribute or
            // no SflRender entry, so the column properties stay visible in those cases.
            return true;
        }
        #endregion

        #region INodeGetDefaultValue Members

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // The return value says whether a default was supplied. The out value is set on every
            // path, and set to null when the return is false.
            switch (propertyName)
            {
                case PropertiesNames.ColumnsLarge:
                    // Each column size maps to a fixed pattern property name: lg, md, sm and xs
                    // for large, medium, small and extra small.
                    value = GetColumnsForScreenSize("multi_columns_lg");
                    return true;
                case PropertiesNames.ColumnsMedium:
                    value = GetColumnsForScreenSize("multi_columns_md");
                    return true;
                case PropertiesNames.ColumnsSmall:
                    value = GetColumnsForScreenSize("multi_columns_sm");
                    return true;
                case PropertiesNames.ColumnsExtraSmall:
                    value = GetColumnsForScreenSize("multi_columns_xs");
                    return true;
                case PropertiesNames.Page:
                case PropertiesNames.PagingMode:
                case PropertiesNames.ScrollBar:
                case PropertiesNames.PageOptions:
                    // Paging defaults come from the shared helper, which also sets the out value.
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
                default:
                    value = null;
                    return false;
            }
        }

        private int GetColumnsForScreenSize(string propName)
        {
            // This follows the same parse path as GetDynamicLayoutUsesResponsiveGrid. It reads a
            // numeric entry instead of SflRender.
            KBObject dynamicLayoutObject = DynamicLayout?.GetObject();

            if (dynamicLayoutObject != null)
            {
                WebFormPart dynamicLayoutWebFormPart = dynamicLayoutObject.Parts.Get<WebFormPart>();
                string webFormDefinition = dynamicLayoutWebFormPart.WebForm;
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(webFormDefinition);
                XmlNode gridNode = xmldoc.SelectSingleNode("//grid");
                XmlAttribute gridCustomPropertyAttribute = gridNode?.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if (gridCustomPropertyAttribute != null)
                {
                    string strXmlPattern = gridCustomPropertyAttribute.Value;

                    XmlDocument docXmlPattern = new XmlDocument();
                    docXmlPattern.LoadXml(strXmlPattern);
                    // propName is placed straight into the XPath literal. GetDefaultValue passes
                    // only the four fixed multi_columns names.
                    XmlNode patternProperty = docXmlPattern.SelectSingleNode("//Property/Name[text()='" + propName + "']");

                    if (patternProperty != null)
                    {
                        // The Value text is parsed as an int. For example, multi_columns_md with
                        // Value "3" gives 3, while text that is not an integer makes int.Parse
                        // throw FormatException.
                        return int.Parse(patternProperty.ParentNode.SelectSingleNode("./Value").InnerText);
                    }
                }
            }
            // With no layout, no grid, no custom-properties attribute or no matching entry, the
            // default is one column.
            return 1;
        }

        #endregion

    }
}
