/*
 * Backs a designer node that holds a page's content layout. Its settings cover paging, a
 * referenced web panel layout, the data source and column counts per screen size, and each one is
 * read and written through the node's property bag by name. IsVisibleProperty and GetDefaultValue
 * decide which settings the designer shows and what starts them off. Both hand the four paging
 * settings to ContentPagePropertiesBasicFunctions. Whether the column settings are shown depends
 * on parsing the referenced web panel's form XML.
 */
using System.ComponentModel;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.Structure;
using Artech.Common.Localization;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers.Structure;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.InsideALayoutPage, ControlVisibilityType_Enum.DesignOnly, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.DesignOnly, "{InternalName}_SDT", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator,
		IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Rows Per Page")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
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
		/// Returns "InfiniteScrolling" only when both conditions hold, so Page = 0 with PagingMode
		/// set to InfiniteScrolling still gives "OnePageAtATime".
		/// </summary>
		public string GetPagingMode()
		{
			if (Page > 0 && this.PagingMode == PagingMode.InfiniteScrolling)
				return "InfiniteScrolling";
			else
				return "OnePageAtATime";
		}

		/// <summary>
		/// Every ScrollBar value other than Form maps to "Grid".
		/// </summary>
		public string GetScrollBar()
		{
			if (this.ScrollBar == ScrollBar.Form)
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

		public BaseGridNode GetParentBaseGridNode()
		{
			// Yields null when the parent node is absent or is not a BaseGridNode.
			return (this.ParentNode as BaseGridNode);
		}		

		public override string InternalCaption
		{
			// With a layout referenced, the caption reads "Content (" plus the referenced object's
			// name in this node's model plus ")". Otherwise it falls back to the base caption.
			get { return (this.DynamicLayout != null) ? "Content (" + this.DynamicLayout.GetName(this.KBObject.Model) + ")" : base.InternalCaption; }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.ReadOnly(true)]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = References.ReferenceType.Call)]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set {
				SetPropertyValue("DynamicLayout", value);
				//The next formula forces the regeneration of the wp.
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1); // anyway, to force regeneration 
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
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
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

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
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

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}

		/// <summary>
		/// Property names not listed in the switch stay visible by default.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					// The four column counts are shown or hidden together, based on how the
					// referenced layout's grid renders.
					return GetDynamicLayoutUsesResponsiveGrid();
				case "BasedOnSDT":
				case "BaseTrn":
				case "DataProvider":
					// Data source choices are hidden when the parent is a LayoutGridNode.
					return !(this.ParentNode is LayoutGridNode);
				case "LastDynamicLayoutStructureVersionNumber":
					// The version counter is internal bookkeeping, so it is never shown.
					return false;
				case "Page":
				case "PageOptions":
				case "PagingMode":
				case "ScrollBar":
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
			}

			return true;
		}

		/// <summary>
		/// Reads the referenced web panel's editable form as XML and looks at the first grid
		/// element. That element's PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute holds a second XML
		/// document, which is parsed to find the SflRender property's value. The method returns
		/// false only when that value is found and is not exactly "FlexGrid". A missing layout,
		/// grid, attribute or SflRender entry all give true.
		/// </summary>
		private bool GetDynamicLayoutUsesResponsiveGrid()
		{
			if (DynamicLayout != null)
			{
				XmlDocument doc; XmlNode sflRender; XmlAttribute patternPropertiesAttr;
				
				string templateWp = DynamicLayout.GetKBObject(this.KBObject.Model).Parts.Get<WebFormPart>().EditableContent;
				doc = new XmlDocument();
				doc.LoadXml(templateWp);
				// The descendant search returns the first grid in document order, so any later
				// grids in the form are ignored.
				XmlNode gridNode = doc.SelectSingleNode("//grid");
				patternPropertiesAttr = (gridNode != null) ? gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] : null;
				if (patternPropertiesAttr != null)
				{
					string pattern = patternPropertiesAttr.Value;
					// The attribute value is itself an XML string, so it needs its own document
					// rather than a query on the form document.
					doc = new XmlDocument();
					doc.LoadXml(pattern);
					// Matches the Name element whose text is exactly "SflRender". Its parent is
					// the Property element, which holds the matching Value.
					sflRender = doc.SelectSingleNode("//Property/Name[text()='SflRender']");
					if (sflRender != null)
					{
						// Pattern attribute doesn't contain the variable name, so... check if the SflRender for Grid is FlexGrid
						return sflRender.ParentNode.SelectSingleNode("./Value").InnerText == "FlexGrid";
					}
				}
			}
			// No templated wp or Grid's SflRender equals to FlexGrid
			return true;
		}

		/// <summary>
		/// Supplies a starting value for a property. The paging settings are delegated, and each
		/// column count is looked up with a screen-size key: xs, sm, md or lg. Returning true means
		/// value holds the default. For example, asking for ColumnsMedium calls
		/// GetColumnsForScreenSize("multi_columns_md") and returns true with that result.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Page":
				case "PageOptions":
				case "PagingMode":
				case "ScrollBar":
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				case "ColumnsExtraSmall":
					value = this.GetColumnsForScreenSize("multi_columns_xs");
					return true;
				case "ColumnsSmall":
					value = this.GetColumnsForScreenSize("multi_columns_sm");
					return true;
				case "ColumnsMedium":
					value = this.GetColumnsForScreenSize("multi_columns_md");
					return true;
				case "ColumnsLarge":
					value = this.GetColumnsForScreenSize("multi_columns_lg");
					return true;
			}
			// Any other property gets no default here; the out parameter still has to be assigned
			// before returning false.
			value = null;
			return false;
		}
	}
}
