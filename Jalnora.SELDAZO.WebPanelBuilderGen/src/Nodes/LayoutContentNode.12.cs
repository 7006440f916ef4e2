/*
 * A designer node for a content area whose layout comes from a referenced web panel. It stores
 * paging, scroll bar, data source and responsive column settings as node properties through
 * GetPropertyValue and SetPropertyValue. The property grid calls IsVisibleProperty to decide which
 * settings to show and GetDefaultValue to fill in defaults. Paging-related properties are
 * delegated to ContentPagePropertiesBasicFunctions. The four column counts are shown only when the
 * referenced panel's web form grid renders as FlexGrid, or when that cannot be determined.
 */
using System.ComponentModel;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Designer;
using Artech.Common.Framework;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The attributes declare an invisible-controls section and an SDT variable whose names are
	/// built from the node's internal name, and they route creation through
	/// LayoutContentNodeCreationProcess.
	/// </summary>
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
    [ControlDefAttribute("InvisibleControlsSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Always, "{InternalName}_InvisibleControlsSection", true)]
    [VariableDefAttribute("SDTVariable", VariableVisibilityType_Enum.Always, "{InternalName}_SDT", true)]
    [CustomCreationProcess(typeof(LayoutContentNodeCreationProcess))]
	internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
    {
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Description("Rows Per Page")]
        public int Page
        {
            get { return GetPropertyValue<int>(NodePropertiesDefinition.Page); }
            set { SetPropertyValue(NodePropertiesDefinition.Page, value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("Page")]
        public PagingMode PagingMode
        {
            get { return GetPropertyValue<PagingMode>(NodePropertiesDefinition.PagingMode); }
            set { SetPropertyValue(NodePropertiesDefinition.PagingMode, value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("PagingMode")]
        [BaseDesignerNodeDefaultValueResolver("")]        
        public ScrollBar ScrollBar
        {
            get { return GetPropertyValue<ScrollBar>(NodePropertiesDefinition.ScrollBar); }
            set { SetPropertyValue(NodePropertiesDefinition.ScrollBar, value); }
        }
        
        /// <summary>
        /// Infinite scrolling is reported only when the row count is positive. For example, Page 0
        /// with PagingMode InfiniteScrolling still yields "OnePageAtATime".
        /// </summary>
        public string GetPagingMode()
        {
            if (this.Page > 0 && this.PagingMode == PagingMode.InfiniteScrolling)
                return "InfiniteScrolling";
            return "OnePageAtATime";
        }

        /// <summary>
        /// Only Form maps to "Form". Every other ScrollBar value, including any added later, is
        /// reported as "Grid".
        /// </summary>
        public string GetScrollBar()
        {
            if (this.ScrollBar != ScrollBar.Form)
                return "Grid";
            return "Form";
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Page:PagingMode")]
        [BaseDesignerNodeDefaultValueResolver("")]        
        public string PageOptions
        {
            get { return GetPropertyValue<string>(NodePropertiesDefinition.PageOptions); }
            set { SetPropertyValue(NodePropertiesDefinition.PageOptions, value); }
        }

        public BaseGridNode GetParentBaseGridNode()
        {
            // Returns null when the parent is missing or is not a BaseGridNode, so callers must
            // check the result.
            return this.Parent as BaseGridNode;
        }

        public override string InternalCaption
        {
            get
            {
                // Without a referenced layout the base caption is used; otherwise the referenced
                // object's caption is shown in parentheses after "Content".
                if (this.DynamicLayout == null)
                    return base.InternalCaption;
                else
                    return "Content (" + this.DynamicLayout.GetInternalCaption(this.KnowledgeBase) + ")";
            }
        }

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Use)]
        [ReadOnly(true)]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>(NodePropertiesDefinition.DynamicLayout); }
			// The setter stores the reference and then resets the recorded structure version to
			// -1. This happens on every assignment, even of the same layout, so a number recorded
			// for an earlier layout is not kept.
			set 
			{
				SetPropertyValue(NodePropertiesDefinition.DynamicLayout, value);
				SetPropertyValue(NodePropertiesDefinition.LastDynamicLayoutStructureVersionNumber, -1);
			}
		}

        [NodePropertyDefinition]
        public DynamicLayoutVariableSourceEnum DefaultSource
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>(NodePropertiesDefinition.DefaultSource); }
            set { SetPropertyValue(NodePropertiesDefinition.DefaultSource, value); }
        }

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Transaction))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>(NodePropertiesDefinition.BaseTrn); }
			set { SetPropertyValue(NodePropertiesDefinition.BaseTrn, value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>(NodePropertiesDefinition.ColumnsExtraSmall); }
			set { SetPropertyValue(NodePropertiesDefinition.ColumnsExtraSmall, value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>(NodePropertiesDefinition.ColumnsSmall); }
			set { SetPropertyValue(NodePropertiesDefinition.ColumnsSmall, value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>(NodePropertiesDefinition.ColumnsMedium); }
			set { SetPropertyValue(NodePropertiesDefinition.ColumnsMedium, value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>(NodePropertiesDefinition.ColumnsLarge); }
			set { SetPropertyValue(NodePropertiesDefinition.ColumnsLarge, value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>(NodePropertiesDefinition.DataProvider); }
			set { SetPropertyValue(NodePropertiesDefinition.DataProvider, value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>(NodePropertiesDefinition.BasedOnSDT); }
			set { SetPropertyValue(NodePropertiesDefinition.BasedOnSDT, value); }
		}

        /// <summary>
        /// This value is always hidden from the property grid by IsVisibleProperty, which returns
        /// false for it.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public int LastDynamicLayoutStructureVersionNumber
        {
            get { return GetPropertyValue<int>(NodePropertiesDefinition.LastDynamicLayoutStructureVersionNumber); }
            set { SetPropertyValue(NodePropertiesDefinition.LastDynamicLayoutStructureVersionNumber, value); }
        }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Property names not matched by any case fall through to the final return and are
			// visible.
			switch (propertyName)
			{
				case NodePropertiesDefinition.DataProvider:
				case NodePropertiesDefinition.BaseTrn:
				case NodePropertiesDefinition.BasedOnSDT:
					// The three data-source references are hidden when the node sits directly
					// under a LayoutGridNode, and shown under any other parent.
					return !(this.Parent is LayoutGridNode);
                case NodePropertiesDefinition.LastDynamicLayoutStructureVersionNumber:
					return false;
				case NodePropertiesDefinition.PagingMode:
				case NodePropertiesDefinition.Page:	
				case NodePropertiesDefinition.ScrollBar:
				case NodePropertiesDefinition.PageOptions:
					return ContentPagePropertiesBasicFunctions.IsVisible(propertyName, this);
				case NodePropertiesDefinition.ColumnsExtraSmall:
				case NodePropertiesDefinition.ColumnsSmall:
				case NodePropertiesDefinition.ColumnsMedium:
				case NodePropertiesDefinition.ColumnsLarge:
					// Column counts are shown only while the referenced layout is treated as a
					// responsive grid, which means the layout's web form is parsed each time
					// visibility is asked.
					return GetDynamicLayoutUsesResponsiveGrid();
			}
			return true;
		}

		/// <summary>
		/// Returns true when it supplies a default in value, and false otherwise. Column defaults
		/// come from GetColumnsForScreenSize, keyed by one screen-size name per property.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case NodePropertiesDefinition.ColumnsExtraSmall:
					value = GetColumnsForScreenSize("multi_columns_xs");
					return true;
				case NodePropertiesDefinition.ColumnsSmall:
					value = GetColumnsForScreenSize("multi_columns_sm");
					return true;
				case NodePropertiesDefinition.ColumnsMedium:
					value = GetColumnsForScreenSize("multi_columns_md");
					return true;
				case NodePropertiesDefinition.ColumnsLarge:
					value = GetColumnsForScreenSize("multi_columns_lg");
					return true;
				case NodePropertiesDefinition.PagingMode:
				case NodePropertiesDefinition.Page:
				case NodePropertiesDefinition.ScrollBar:	
				case NodePropertiesDefinition.PageOptions:
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				default:
					// Returning false with a null value leaves the default for all other
					// properties to the caller.
					value = null;
					return false;
			}
		}

        /// <summary>
        /// Reads the referenced panel's web form XML and checks the grid's custom properties for an
        /// SflRender entry. Any point where the information is absent counts as responsive.
        /// </summary>
        private bool GetDynamicLayoutUsesResponsiveGrid()
		{
			// With no layout referenced, the columns are treated as applicable and stay visible.
			if (this.DynamicLayout == null)
				return true;
		
			 // Fetches the WebFormPart of the referenced web panel so its editable XML can be
			 // inspected.
			 var webForm = this.DynamicLayout.GetTypeDescriptor(this.KnowledgeBase).GetParts().Get<WebFormPart>();

			XmlDocument formDocument = new XmlDocument();
			formDocument.LoadXml(webForm.EditableContent);
			// Only the first grid element anywhere in the form is examined. The XPath "//grid"
			// searches the whole document.
			XmlNode gridNode = formDocument.SelectSingleNode("//grid");
			XmlAttribute customProperties = gridNode != null ? gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] : null;
			// A form without a grid, or a grid without the custom-properties attribute, is treated
			// as responsive.
			if (customProperties == null)
				return true;

			XmlDocument propertiesDocument = new XmlDocument();
			// The attribute's value is itself an XML document, holding Property elements with Name
			// and Value children, so it is parsed separately.
			propertiesDocument.LoadXml(customProperties.Value);
			XmlNode renderName = propertiesDocument.SelectSingleNode("//Property/Name[text()='SflRender']");
			// A grid whose custom properties contain no SflRender entry is treated as responsive.
			if (renderName == null)
				return true;

			// Compares the Value next to the matched Name. For example, a Property with Name
			// SflRender and Value FlexGrid returns true, while any other render value returns
			// false and hides the column counts.
			return renderName.ParentNode.SelectSingleNode("./Value").InnerText == "FlexGrid";
		}
    }
}
