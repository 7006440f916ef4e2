/*
 * Represents a content area in a designer tree that is bound to a web panel used as a dynamic
 * layout, and feeds the designer's property grid. Each property is kept in the node's property bag
 * through GetPropertyValue and SetPropertyValue. IsVisibleProperty and GetDefaultValue answer the
 * grid's visibility and default questions by property name. The four paging properties are handed
 * to ContentPagePropertiesBasicFunctions. The four column counts are shown only when the
 * referenced web panel's form asks for a flex grid, which is read by parsing XML stored in that
 * panel's web form part.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Types;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using System.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.Dynamic_Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The node's caption comes from DynamicLayout, and the node manages its own set of children.
    /// The control and variable declarations are runtime-only, and their names are built from the
    /// node's InternalName placeholder plus a fixed suffix.
    /// </summary>
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = nameof(LayoutContentNode.DynamicLayout), ManagesChildrenSet = true)]
    [ControlDef("InvisibleControlsSection", ControlType_Enum.DynamicForm, ControlVisibilityType_Enum.RuntimeOnly, "{InternalName}_InvisibleControlsSection", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.RuntimeOnly, "{InternalName}_SDT", true)]
    internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
    {
        /// <summary>
        /// Visibility and default for this value come from IsVisibleProperty and GetDefaultValue,
        /// which send Page to ContentPagePropertiesBasicFunctions.
        /// </summary>
        [Description("Rows Per Page")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("")]
        public int Page
        {
            get { return GetPropertyValue<int>(nameof(Page)); }
            set
            {
                this.SetPropertyValue(nameof(Page), value);
            }
        }

        /// <summary>
        /// The stored mode takes effect only through GetPagingMode, and there only while Page is
        /// positive.
        /// </summary>
        [BaseDesignerNodeVisibleResolver(nameof(Page))]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public PagingMode PagingMode
        {
            get { return GetPropertyValue<PagingMode>(nameof(PagingMode)); }
            set
            {
                this.SetPropertyValue(nameof(PagingMode), value);
            }
        }

        [BaseDesignerNodeVisibleResolver(nameof(PagingMode))]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public ScrollBar ScrollBar
        {
            get { return GetPropertyValue<ScrollBar>(nameof(ScrollBar)); }
            set { this.SetPropertyValue(nameof(ScrollBar), value); }
        }

        /// <summary>
        /// Infinite scrolling needs both a positive page size and the InfiniteScrolling mode. For
        /// example, Page = 0 with InfiniteScrolling still yields "OnePageAtATime", and so does any
        /// other mode with any page size.
        /// </summary>
        public string GetPagingMode()
        {
            if (Page > 0 && PagingMode == PagingMode.InfiniteScrolling)
                return "InfiniteScrolling";
            else
                return "OnePageAtATime";
        }

        /// <summary>
        /// Only ScrollBar.Form maps to "Form". Every other enum value falls through to "Grid".
        /// </summary>
        public string GetScrollBar()
        {
            if (ScrollBar == ScrollBar.Form)
                return "Form";
            else
                return "Grid";
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver(nameof(Page) + ":" + nameof(PagingMode))]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PageOptions
        {
            get { return GetPropertyValue<string>(nameof(PageOptions)); }
            set { this.SetPropertyValue(nameof(PageOptions), value); }
        }

        /// <summary>
        /// The "as" cast gives null when the parent is missing or is not a BaseGridNode, so callers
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
                // Once a layout is referenced, the caption shows the referenced web panel's name,
                // resolved against the design model. Without a layout, the base caption is used.
                if (DynamicLayout != null)
                    return "Content (" + DynamicLayout.GetName(Model.GetDesignModel()) + ")";
                return base.InternalCaption;
            }
        }

        #region Dynamic Layout Properties

        /// <summary>
        /// Only a WebPanel can be chosen here, and the choice is declared as a referenced object.
        /// The property is read-only in the grid.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.Referenced)]
        [ReadOnly(true)]
        public KBObjectReference DynamicLayout
        {
            get
            {
                return GetPropertyValue<KBObjectReference>(nameof(DynamicLayout));
            }
            set
            {
                this.SetPropertyValue(nameof(DynamicLayout), value);
                // This reset runs on every assignment, including null or the same reference that
                // was already set.
                this.SetPropertyValue(nameof(LastDynamicLayoutStructureVersionNumber), -1); //indicates that we have not opened the layout for the first time yet
            }
        }

        [NodePropertyDefinition]
        public DynamicLayoutVariableSourceEnum DefaultSource
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>(nameof(DefaultSource)); }

            set { SetPropertyValue(nameof(DefaultSource), value); }
        }

        /// <summary>
        /// IsVisibleProperty hides BaseTrn, DataProvider and BasedOnSDT whenever the parent is a
        /// LayoutGridNode.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Transaction))]
        [BaseDesignerNodeVisibleResolver(nameof(BaseWebGridNode.OnParentChange))]
        public KBObjectReference BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>(nameof(BaseTrn)); }
            set { this.SetPropertyValue(nameof(BaseTrn), value); }
        }

        /// <summary>
        /// The defaults for the four column counts come from GetDefaultValue, each through its own
        /// multi_columns key. All four are visible only while GetDynamicLayoutUsesResponsiveGrid
        /// returns true.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver(nameof(DynamicLayout))]
        public int ColumnsExtraSmall
        {
            get { return GetPropertyValue<int>(nameof(ColumnsExtraSmall)); }
            set { this.SetPropertyValue(nameof(ColumnsExtraSmall), value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
        [BaseDesignerNodeVisibleResolver(nameof(DynamicLayout))]
        public int ColumnsSmall
        {
            get { return GetPropertyValue<int>(nameof(ColumnsSmall)); }
            set { this.SetPropertyValue(nameof(ColumnsSmall), value); }
        }

        [BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
        [BaseDesignerNodeVisibleResolver(nameof(DynamicLayout))]
        [NodePropertyDefinition]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>(nameof(ColumnsMedium)); }
            set { this.SetPropertyValue(nameof(ColumnsMedium), value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver(nameof(DynamicLayout))]
        [BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>(nameof(ColumnsLarge)); }
            set { this.SetPropertyValue(nameof(ColumnsLarge), value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [BaseDesignerNodeVisibleResolver(nameof(BaseWebGridNode.OnParentChange))]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>(nameof(DataProvider)); }
            set { this.SetPropertyValue(nameof(DataProvider), value); }
        }

        [BaseDesignerNodeVisibleResolver(nameof(BaseWebGridNode.OnParentChange))]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>(nameof(BasedOnSDT)); }
            set { this.SetPropertyValue(nameof(BasedOnSDT), value); }
        }

        /// <summary>
        /// IsVisibleProperty always returns false for this name, so it never appears in the grid
        /// even though it is a node property.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public int LastDynamicLayoutStructureVersionNumber
        {
            get { return GetPropertyValue<int>(nameof(LastDynamicLayoutStructureVersionNumber)); }
            set { this.SetPropertyValue(nameof(LastDynamicLayoutStructureVersionNumber), value); }
        }

        #endregion Dynamic Layout Properties

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Determines the visibility status for regular properties. The dynamic properties are managed declaratively through attributes
        /// </summary>
        /// <param name="propertyName">The name of the property to evaluate</param>
        /// <param name="propertyBag">The property bag with properties</param>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Any property name not listed below is visible.
            switch (propertyName)
            {
                case nameof(BaseTrn):
                case nameof(BasedOnSDT):
                case nameof(DataProvider):
                    // Under a LayoutGridNode parent these three sources are hidden; under any
                    // other parent, or with no parent, they are shown.
                    return !(this.Parent is LayoutGridNode);
                case nameof(ColumnsExtraSmall):
                case nameof(ColumnsSmall):
                case nameof(ColumnsMedium):
                case nameof(ColumnsLarge):
                    // This reloads and parses the layout's form each time one of the four column
                    // properties is checked.
                    return GetDynamicLayoutUsesResponsiveGrid();
                case nameof(LastDynamicLayoutStructureVersionNumber):
                    return false;
                case nameof(Page):
                case nameof(PageOptions):
                case nameof(ScrollBar):
                case nameof(PagingMode):
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
                default:
                    return true;
            }
        }

        private bool GetDynamicLayoutUsesResponsiveGrid()
        {
            // With no layout referenced there is nothing to inspect, so the column counts stay
            // visible.
            if (DynamicLayout == null)
                return true;
            // The referenced web panel is loaded from the design model, and the editable content
            // of its web form part is parsed as XML. LoadXml throws an XmlException if that
            // content is not well-formed.
            string WebFormContent = DynamicLayout.GetKBObject(Model.GetDesignModel()).Parts.Get<WebFormPart>().EditableContent;
            XmlDocument xWebForm = new XmlDocument();
            xWebForm.LoadXml(WebFormContent);
            // Only the first grid element in the form is examined. If the form has no grid
            // element, CustomProperties is null and the method falls back
            // to true.
            XmlAttribute CustomProperties = xWebForm.SelectSingleNode("//grid")?.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
            if (CustomProperties == null)
                return true;
            // The attribute value is itself an XML document, so a second parse is needed to reach
            // the properties it holds.
            string Structure = CustomProperties.Value;
            XmlDocument xStructure = new XmlDocument();
            xStructure.LoadXml(Structure);
            // The match is on a Name element whose text is exactly SflRender. Its value is then
            // read from the Value child of the same Property element.
            XmlNode SflRenderProperty = xStructure.SelectSingleNode("//Property/Name[text()='SflRender']");
            // If the SflRender setting is absent, the method treats the grid as responsive.
            if (SflRenderProperty == null)
                return true;
            // This is a case-sensitive substring test, so any render value containing "FlexGrid"
            // makes the columns visible and any other value hides them.
            return SflRenderProperty.ParentNode.SelectSingleNode("./Value").InnerText.Contains("FlexGrid");
        }
        #endregion INodeIsVisibleProperty Members

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Returns true with a value for the four column counts. For the paging properties it
        /// returns whatever the helper reports. For every other name it returns false with value
        /// set to null.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                // Each screen size uses its own key, from extra small (xs) to large (lg), passed
                // to GetColumnsForScreenSize.
                case nameof(ColumnsExtraSmall):
                    value = GetColumnsForScreenSize("multi_columns_xs");
                    break;
                case nameof(ColumnsSmall):
                    value = GetColumnsForScreenSize("multi_columns_sm");
                    break;
                case nameof(ColumnsMedium):
                    value = GetColumnsForScreenSize("multi_columns_md");
                    break;
                case nameof(ColumnsLarge):
                    value = GetColumnsForScreenSize("multi_columns_lg");
                    break;
                case nameof(Page):
                case nameof(PageOptions):
                case nameof(ScrollBar):
                case nameof(PagingMode):
                    // The helper both fills value and decides the return, so these cases never
                    // reach the final return true.
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
                default:
                    value = null;
                    return false;
            }
            // Only the four column cases break out of the switch to reach this line, so a default
            // is always reported for them.
            return true;
        }

        #endregion INodeGetDefaultValue Members
    }
}
