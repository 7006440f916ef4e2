/*
 * Implements a designer node for layout content that stores paging, column-count and data-source
 * settings in the node's property bag through GetPropertyValue and SetPropertyValue.
 * IsVisibleProperty decides which settings the designer shows. It hands paging settings to
 * ContentPagePropertiesBasicFunctions, hides data-source references under a LayoutGridNode parent,
 * and shows column counts only when the referenced web panel's grid renders as a flex grid or sets
 * no render mode. GetDefaultValue uses the same helper for paging defaults and
 * GetColumnsForScreenSize, with one key per screen size, for column defaults.
 */
using System.ComponentModel;
using System.Xml;
using System.Drawing.Design;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.UIControls;
using Jalnora.SELDAZO.Common.Controls.UITypeEditors;
using Artech.GXplorer.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent",false,
	  "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]  
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Public, "{InternalName}_SDT", true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Block, ControlVisibilityType_Enum.Hidden, "{InternalName}_InvisibleControlsSection", true)]

	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator,
										IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator,
										LayoutNodes.ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{

		/// <summary>
		/// Rows per page. GetPagingMode reports infinite scrolling only when this is above zero.
		/// </summary>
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
		/// Returns "InfiniteScrolling" only if Page is positive and PagingMode is
		/// InfiniteScrolling. For example, Page = 0 with InfiniteScrolling still yields
		/// "OnePageAtATime".
		/// </summary>
		public string GetPagingMode()
		{
			if (this.Page > 0 && this.PagingMode == Nodes.PagingMode.InfiniteScrolling)
				return "InfiniteScrolling";
			return "OnePageAtATime";
		}

		/// <summary>
		/// Every ScrollBar value other than Form maps to "Grid".
		/// </summary>
		public string GetScrollBar()
		{
			if (this.ScrollBar == Nodes.ScrollBar.Form)
				return "Form";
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

		public BaseGridNode GetParentBaseGridNode()
		{
			// Returns null when the parent is missing or is not a BaseGridNode.
			return this.ParentNode as BaseGridNode;
		}

		public override string InternalCaption
		{
			get
			{
				// The caption shows the referenced web panel's name, resolved against this node's
				// KB model. Without a layout reference it falls back to the base caption.
				if (DynamicLayout != null)
					return "Content (" + DynamicLayout.Get(this.KBObject.Model).Name + ")";

				return base.InternalCaption;
			}
		}
		
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Udm.Framework.References.ReferenceType.Hard)]
		[NodePropertyDefinition]
		[ReadOnly(true)]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set 
			{					
				SetPropertyValue("DynamicLayout", value);
				// Every assignment, even of the same reference, resets the recorded structure
				// version to -1. This keeps a version recorded for the previous layout from
				// staying attached to the new one.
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
		/// IsVisibleProperty always returns false for this property, so it is stored but never
		/// shown.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}

		/// <summary>
		/// Returns whether a property appears in the designer. Any property name not listed here is
		/// visible.
		/// </summary>
		public bool  IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{            
			switch(propertyName)
			{
				case "Page":
				case "PageOptions":
				case "PagingMode":
				case "ScrollBar":
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);

				case "DataProvider":
				case "BaseTrn":
				case "BasedOnSDT":
					// The three data-source references are hidden whenever the parent node is a
					// LayoutGridNode, whatever their values.
					return !(this.ParentNode is LayoutGridNode);

				case "LastDynamicLayoutStructureVersionNumber":
					return false;

				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					// Column counts are shown only when the layout's grid renders as a flex grid,
					// as worked out by GetDynamicLayoutUsesResponsiveGrid.
					return this.GetDynamicLayoutUsesResponsiveGrid();

				default:
					return true;
			}
		}	
		
		/// <summary>
		/// Returns true when there is no layout reference, no grid element, no custom-properties
		/// attribute, or no SflRender property. Otherwise it returns true only when that property's
		/// Value is "FlexGrid".
		/// </summary>
		private bool GetDynamicLayoutUsesResponsiveGrid()
		{
			string content = null;
			XmlAttribute css_properties = null;
			if (this.DynamicLayout != null)
			{
				// The web form document is serialized to a string and reparsed into a separate
				// XmlDocument before it is queried.
				content = this.DynamicLayout.Get(this.KBObject.Model).Parts.Get<WebFormPart>().Document.OuterXml;
				XmlDocument layout_xml = new XmlDocument();
				layout_xml.LoadXml(content);
				// "//grid" takes the first grid element anywhere in the form, so any later grids
				// are ignored.
				XmlNode grid = layout_xml.SelectSingleNode("//grid");
				css_properties = grid != null ? grid.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] : null;
			}

			if (css_properties != null)
			{
				// The attribute value is itself XML. It is loaded as its own document, and LoadXml
				// throws XmlException if the value is not well formed.
				content = css_properties.Value;
				XmlDocument css_properties_xml = new XmlDocument();
				css_properties_xml.LoadXml(content);
				XmlNode node = css_properties_xml.SelectSingleNode("//Property/Name[text()='SflRender']");
				if (node != null)
				{
					// This is an exact, case-sensitive comparison. For example, a Value of
					// "flexgrid" gives false and hides the column properties.
					return node.ParentNode.SelectSingleNode("./Value").InnerText == "FlexGrid";
				}
			}
			
			// Missing render information defaults to treating the grid as responsive, so the
			// column properties stay visible.
			return true;
		}
		
		/// <summary>
		/// Returns true and fills value when this node supplies a default for the named property.
		/// Otherwise it returns false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch(propertyName)
			{
				case "Page":
				case "PagingMode":
				case "PageOptions":
				case "ScrollBar":
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);

				case "ColumnsSmall":
				{
					// Each screen size has its own lookup key ending in xs, sm, md or lg, and each
					// is passed to GetColumnsForScreenSize.
					value = this.GetColumnsForScreenSize("multi_columns_sm");
					return true;
				}
				
				case "ColumnsMedium":
				{
					value = this.GetColumnsForScreenSize("multi_columns_md");
					return true;
				}
				
				case "ColumnsLarge":
				{
					value = this.GetColumnsForScreenSize("multi_columns_lg");
					return true;
				}
				
				case "ColumnsExtraSmall":
				{
					value = this.GetColumnsForScreenSize("multi_columns_xs");
					return true;
				}

				default:
				{
					// Other properties get no default from this node, so value is set to null and
					// false is returned.
					value = null;
					return false;
				}
			}
		}
	}
}
