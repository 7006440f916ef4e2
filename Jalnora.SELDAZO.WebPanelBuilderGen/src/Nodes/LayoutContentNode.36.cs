/*
 * Represents a layout-content node in a web panel designer tree: it points at a web panel
 * (DynamicLayout) whose layout fills the content area. Each property is read and written by name
 * through GetPropertyValue and SetPropertyValue, and the resolver attributes on each property name
 * a property it depends on. IsVisibleProperty and GetDefaultValue answer the designer's visibility
 * and default-value questions. Paging properties are handed to
 * ContentPagePropertiesBasicFunctions. Column counts are shown only when the referenced panel's
 * grid renders as a responsive grid, which is found by parsing the panel's web form XML.
 */
using System.Xml;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Windows.Forms;

using Jalnora.Common.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.Entities;
using Jalnora.Elderen.Common.Parts;
using Jalnora.Elderen.Common.Parts.WorkWith;
using Jalnora.Elderen.Common.Parts.SDT;
using Jalnora.Elderen.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.OutUtils;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Common.Diagnostics;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.Common.Utilities;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The node is registered under the name "LayoutContent" and declares a hidden section control
    /// and a hidden SDT variable whose names are built from the "{InternalName}" templates.
    /// </summary>
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
    [ControlDef("InvisibleControlsSection", ControlType_Enum.Section, ControlVisibilityType_Enum.NotVisible, "{InternalName}_InvisibleControlsSection")]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.NotVisible, "{InternalName}_SDT")]
    internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator,
                                       INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
    {
        public override string InternalCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Example: if DynamicLayout refers to an object named Orders, the caption is
                // "Content (Orders)". Without a reference, the base caption is used.
                if (DynamicLayout != null)
                    return "Content (" + DynamicLayout.ObjectDescriptor.Name + ")";

                return base.InternalCaption;
            }
        }

        /// <summary>
        /// Rows per page. Its visibility and default come from ContentPagePropertiesBasicFunctions
        /// through IsVisibleProperty and GetDefaultValue, and it also drives GetPagingMode.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [Description("Rows Per Page")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public int Page
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return GetPropertyValue<int>("Page"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { SetPropertyValue("Page", value); }
        }

        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolver("Page")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public PagingMode PagingMode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return GetPropertyValue<PagingMode>("PagingMode"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { SetPropertyValue("PagingMode", value); }
        }

        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolver("PagingMode")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public ScrollBar ScrollBar
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { SetPropertyValue("ScrollBar", value); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
public string GetPagingMode()
        {
            // Infinite scrolling requires a positive Page. With Page = 0 and PagingMode =
            // InfiniteScrolling, the result is still "OnePageAtATime".
            if (Page > 0 && PagingMode == PagingMode.InfiniteScrolling)
                return "InfiniteScrolling";
            return "OnePageAtATime";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
public string GetScrollBar()
        {
            // Every ScrollBar value other than Form maps to "Grid".
            if (ScrollBar == ScrollBar.Form)
                return "Form";
            return "Grid";
        }

        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolver("Page:PagingMode")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PageOptions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return GetPropertyValue<string>("PageOptions"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { SetPropertyValue("PageOptions", value); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
public BaseGridNode GetParentBaseGridNode()
        {
            // Gives null when the parent is not a BaseGridNode, so callers must check the result.
            return this.Parent() as BaseGridNode;
        }

        /// <summary>
        /// Reference to the web panel whose layout this node shows. It is read-only in the property
        /// grid and declared as a hard-weak reference.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Udm.Framework.References.ReferenceType.HardWeak)]
[ReadOnly(true)]
        public KBObjectReference DynamicLayout
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
set
            {
                SetPropertyValue("DynamicLayout", value);
                // Whenever the panel reference changes, the recorded structure version is reset to
                // -1, so no version recorded for the previous panel carries over to the new one.
                SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
            }
        }

        [NodePropertyDefinition]
        public DynamicLayoutVariableSourceEnum DefaultSource
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { SetPropertyValue("DefaultSource", value); }
        }

        /// <summary>
        /// BaseTrn, DataProvider and BasedOnSDT are hidden by IsVisibleProperty when the parent
        /// node is a LayoutGridNode.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Transaction))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BaseTrn
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { SetPropertyValue("BaseTrn", value); }
        }

        /// <summary>
        /// The four Columns* properties get their defaults from base.GetColumnsForScreenSize with
        /// the keys multi_columns_xs, _sm, _md and _lg. They are visible only while
        /// GetDynamicLayoutUsesResponsiveGrid returns true.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("DynamicLayout")]
        public int ColumnsExtraSmall
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { SetPropertyValue("ColumnsExtraSmall", value); }
        }

        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("DynamicLayout")]
        public int ColumnsSmall
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return GetPropertyValue<int>("ColumnsSmall"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { SetPropertyValue("ColumnsSmall", value); }
        }

        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("DynamicLayout")]
        public int ColumnsMedium
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return GetPropertyValue<int>("ColumnsMedium"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { SetPropertyValue("ColumnsMedium", value); }
        }

        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("DynamicLayout")]
        public int ColumnsLarge
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return GetPropertyValue<int>("ColumnsLarge"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { SetPropertyValue("ColumnsLarge", value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference DataProvider
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { SetPropertyValue("DataProvider", value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDT))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BasedOnSDT
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { SetPropertyValue("BasedOnSDT", value); }
        }

        /// <summary>
        /// Always hidden: IsVisibleProperty returns false for this name.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("")]
        public int LastDynamicLayoutStructureVersionNumber
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
private bool GetDynamicLayoutUsesResponsiveGrid()
        {
            if (this.DynamicLayout != null)
            {
                // Loads the referenced web panel and takes the editable content of its web form
                // part, which is an XML string. LoadXml below throws an XmlException if that
                // string is not well-formed XML.
                var dynamicLayoutAsXml = this.DynamicLayout.EntityKey.GetObject<WebPanel>().Parts.Get<WebFormPart>().EditableContent;

                XmlAttribute sflRenderAttr = null;
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(dynamicLayoutAsXml);
                // Only the first grid element in the layout is checked; if the layout has no grid
                // element, the attribute stays null and the column counts stay visible.
                sflRenderAttr = xmlDocument.SelectSingleNode("//grid")?.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

                string propertiesAsString = null;
                if (sflRenderAttr != null)
                {
                    propertiesAsString = sflRenderAttr.Value;

                    XmlDocument doc = new XmlDocument();
                    // The attribute value is itself an XML document holding Property elements, so
                    // it is parsed a second time.
                    doc.LoadXml(propertiesAsString);

                    //Want <Value> of <Property> with <Name>=SflRender
                    var sflRenderNode = doc.SelectSingleNode("//Property/Name[text()='SflRender']");
                    // A grid that has custom properties but no SflRender entry counts as a
                    // responsive grid.
                    if (sflRenderNode == null)
                        return true;

                    // Compares the Value text with "FlexGrid" using exact, case-sensitive
                    // equality. Any other render mode hides the column counts.
                    return sflRenderNode.ParentNode.SelectSingleNode("./Value").InnerText == "FlexGrid";
                }

            }

            // Reached when there is no panel reference, no grid element, or no custom-properties
            // attribute. In each of these cases the column counts stay visible.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Property names not listed below are always visible.
            switch (propertyName)
            {
                case "ColumnsMedium":
                case "ColumnsLarge":
                case "ColumnsSmall":
                case "ColumnsExtraSmall":
                    return GetDynamicLayoutUsesResponsiveGrid();

                case "LastDynamicLayoutStructureVersionNumber":
                    return false;

                case "DataProvider":
                case "BasedOnSDT":
                case "BaseTrn":
                    // The data-source properties are offered only when this content does not sit
                    // directly under a LayoutGridNode.
                    return !(this.Parent() is LayoutGridNode);

                case "Page":
                case "ScrollBar":
                case "PageOptions":
                case "PagingMode":
                    // All four paging properties share one rule set, kept in
                    // ContentPagePropertiesBasicFunctions so that other content-page nodes can use
                    // it too.
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Returns true with a value for the column counts and, depending on the helper, for
            // the paging properties. For any other name it sets value to null and returns false,
            // meaning this node supplies no default for that name.
            switch (propertyName)
            {
                case "ColumnsSmall":
                    value = base.GetColumnsForScreenSize("multi_columns_sm");
                    return true;

                case "ColumnsExtraSmall":
                    value = base.GetColumnsForScreenSize("multi_columns_xs");
                    return true;

                case "ColumnsMedium":
                    value = base.GetColumnsForScreenSize("multi_columns_md");
                    return true;

                case "ColumnsLarge":
                    value = base.GetColumnsForScreenSize("multi_columns_lg");
                    return true;

                case "ScrollBar":
                case "PageOptions":
                case "PagingMode":
                case "Page":
                    // Both the returned flag and the out value come straight from the shared
                    // helper, so paging defaults match those of other content-page nodes.
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
            }

            value = null;
            return false;
        }
    }
}
