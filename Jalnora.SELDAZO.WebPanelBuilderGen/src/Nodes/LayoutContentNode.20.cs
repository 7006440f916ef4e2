/*
 * Holds the persisted settings of a layout-content designer node and decides which of them are
 * shown and what default values they take. Each property reads and writes the node's property bag
 * under its own name. Paging visibility and defaults are handed to
 * ContentPagePropertiesBasicFunctions. The visibility and defaults of the four column counts come
 * from the web form of the WebPanel referenced by DynamicLayout: the code parses the form XML,
 * takes the first grid element's PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute, parses that text as
 * a second XML document, and looks up Property entries by Name.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Nodes;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using System.Xml;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Parts.WWP;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Designer
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDef(controlId: "InvisibleControlsSection", type: ControlType_Enum.GXUserControl, visibilityType: ControlVisibilityType_Enum.All, internalName: "{InternalName}_InvisibleControlsSection", causesAjaxCall: true)]
	[VariableDef(variableId: "SDTVariable", visibilityType: VariableVisibilityType_Enum.All, internalName: "{InternalName}_SDT", isDataItem: true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		#region Properties    	
		/// <summary>
		/// Stored under "Page". GetPagingMode treats only a value above zero as paging being on, so
		/// zero or a negative value turns infinite scrolling off.
		/// </summary>
		[Description("Rows Per Page")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("")]
		public int Page
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("Page"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValueLocal("Page", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Page")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public PagingMode PagingMode
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<PagingMode>("PagingMode"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValueLocal("PagingMode", value); }
		}

		/// <summary>
		/// Returns "InfiniteScrolling" only when both conditions hold. For example, Page = 0 with
		/// PagingMode.InfiniteScrolling falls through to "OnePageAtATime", and so does Page = 20
		/// with any other mode.
		/// </summary>
		public string GetPagingMode()
		{
			if (Page > 0 && PagingMode == PagingMode.InfiniteScrolling)
				return "InfiniteScrolling";
			return "OnePageAtATime";
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ScrollBar ScrollBar
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValueLocal("ScrollBar", value); }
		}

		/// <summary>
		/// Only ScrollBar.Form maps to "Form". Every other enum value, including any added later,
		/// maps to "Grid".
		/// </summary>
		public string GetScrollBar()
		{
			if (ScrollBar == ScrollBar.Form)
				return "Form";
			return "Grid";
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public String PageOptions
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<String>("PageOptions"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValueLocal("PageOptions", value); }
		}

		/// <summary>
		/// The as cast yields null when the parent is not a BaseGridNode, or when there is no
		/// parent, so callers must check for null.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return Parent as BaseGridNode;
		}

		/// <summary>
		/// With a layout set, the caption reads, for example, "Content (MyPanel)" from the
		/// reference's DisplayText. Without one, it falls back to the base caption.
		/// </summary>
		public override string InternalCaption
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				if (DynamicLayout != null)
					return "Content (" + DynamicLayout.DisplayText + ")";
				else
					return base.InternalCaption;
			}
		}
		/// <summary>
		/// Read-only in the property grid and limited to WebPanel objects. The column-count logic
		/// below parses this panel's web form.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnlyAttribute(true)]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Udm.Framework.References.ReferenceType.Master)]
		public KBObjectReference DynamicLayout
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			// Setting a new layout also writes -1 to LastDynamicLayoutStructureVersionNumber, so a
			// version number recorded for the previous layout is not kept alongside the new
			// reference.
			set
            {
				SetPropertyValueLocal("DynamicLayout", value);
				SetPropertyValueLocal("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}
    
		[NodePropertyDefinition]
		public DynamicLayoutVariableSourceEnum DefaultSource
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValueLocal("DefaultSource", value); }
		}
		
		/// <summary>
		/// Hidden by IsVisibleProperty when the parent is a LayoutGridNode. The same applies to
		/// DataProvider and BasedOnSDT.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Transaction))]
		public KBObjectReference BaseTrn
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set{ SetPropertyValueLocal("BaseTrn", value); }
		}
		
		/// <summary>
		/// The default comes from the layout's "multi_columns_xs" entry through GetDefaultValue. It
		/// is shown only while GetDynamicLayoutUsesResponsiveGrid returns true. The other three
		/// column properties follow the same pattern with their own keys.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public Int32 ColumnsExtraSmall
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<Int32>("ColumnsExtraSmall"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValueLocal("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public Int32 ColumnsSmall
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<Int32>("ColumnsSmall"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValueLocal("ColumnsSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public Int32 ColumnsMedium
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<Int32>("ColumnsMedium"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValueLocal("ColumnsMedium", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public Int32 ColumnsLarge
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<Int32>("ColumnsLarge"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValueLocal("ColumnsLarge", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		public KBObjectReference DataProvider
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValueLocal("DataProvider", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference BasedOnSDT
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValueLocal("BasedOnSDT", value); }
		}

		/// <summary>
		/// Always hidden in the property grid. The DynamicLayout setter resets it to -1.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public Int32 LastDynamicLayoutStructureVersionNumber
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<Int32>("LastDynamicLayoutStructureVersionNumber"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValueLocal("LastDynamicLayoutStructureVersionNumber", value); }
		}
	#endregion
		/// <summary>
		/// Decides per property name whether the designer shows it. Names not listed here are
		/// always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Page":
				case "ScrollBar":
				case "PageOptions":
				case "PagingMode":
					// Paging-related visibility lives in the shared helper, so this node follows
					// the same rules as other content-page nodes.
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
				case "BaseTrn":
				case "DataProvider":
				case "BasedOnSDT":
					return !(Parent is LayoutGridNode);
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					// This reparses the layout's form XML on every call.
					return GetDynamicLayoutUsesResponsiveGrid();
				case "LastDynamicLayoutStructureVersionNumber":
					return false;
				default:
					return true;
			}
		}

		/// <summary>
		/// Returns true when there is no layout, no grid element, no custom-properties attribute,
		/// or no SflRender entry. Only when SflRender exists does the result depend on whether its
		/// Value equals "FlexGrid". For example, an SflRender value of "Table" hides the column
		/// properties.
		/// </summary>
		private bool GetDynamicLayoutUsesResponsiveGrid()
		{
			XmlAttribute item = null;
			if (DynamicLayout != null)
			{
				// Reads the form source as text. LoadXml throws if it is not well-formed XML.
				var webPart = DynamicLayout.PartCollection.Get<WebFormPart>().Source;
				XmlDocument xmlPart = new XmlDocument();
				xmlPart.LoadXml(webPart);
				// Only the first grid element in document order is consulted. The null-conditional
				// yields null when there is no grid, and the attribute indexer yields null when
				// the attribute is absent.
				item = xmlPart.SelectSingleNode("//grid")?.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
			}

			if (item != null)
			{
				// The attribute text is itself an XML document, so it must be parsed a second
				// time.
				var layout = item.InnerText;
				XmlDocument layoutXML = new XmlDocument();
				layoutXML.LoadXml(layout);

				// Matches the Name element by its text, then reads the sibling Value through
				// ParentNode.
				var responsiveNode = layoutXML.SelectSingleNode("//Property/Name[text()='SflRender']");
				if (responsiveNode != null)
				{
					return StringHelper.Equals(responsiveNode.ParentNode.SelectSingleNode("./Value")?.InnerText, "FlexGrid");
				}
			}

			return true;
		}
		/// <summary>
		/// Returns true when it supplies a value, and false with a null value for properties it
		/// does not default. Each column property maps to its own key in the layout's custom
		/// properties.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ColumnsExtraSmall": value = GetColumnsForScreenSize("multi_columns_xs"); return true;
				case "ColumnsSmall": value = GetColumnsForScreenSize("multi_columns_sm"); return true;
				case "ColumnsMedium": value = GetColumnsForScreenSize("multi_columns_md"); return true;
				case "ColumnsLarge": value = GetColumnsForScreenSize("multi_columns_lg"); return true;
				case "PageOptions":
				case "ScrollBar":
				case "Page":
				case "PagingMode":
					// The paging defaults come from the shared helper, which sets the out value
					// and the return flag itself.
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				default:
					value = null;
					return false;
			}
		}
		
		/// <summary>
		/// Gives 1 when there is no layout, no grid, no custom-properties attribute, or no matching
		/// Property entry. Otherwise it parses the entry's Value. For example, a Name of
		/// multi_columns_md with a Value of 3 gives 3 for ColumnsMedium.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			XmlAttribute item = null;
			if(DynamicLayout != null)
			{
				var webPart = DynamicLayout.PartCollection.Get<WebFormPart>().Source;
				XmlDocument xmlPart = new XmlDocument();
				xmlPart.LoadXml(webPart);
				item = xmlPart.SelectSingleNode("//grid")?.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
			}
			
			if(item != null)
			{
				var layout = item.InnerText;
				XmlDocument layoutXML = new XmlDocument();
				layoutXML.LoadXml(layout);
				
				// The key is placed straight into the XPath text. Callers in GetDefaultValue pass
				// only the four fixed multi_columns_* keys.
				var prop = layoutXML.SelectSingleNode($"//Property/Name[text()='{propName}']");
				if (prop == null)
					return 1;
				
				// Int32.Parse throws FormatException on non-numeric text. A Property entry without
				// a Value child makes the InnerText access fail with a NullReferenceException.
				return Int32.Parse(prop.ParentNode.SelectSingleNode("./Value").InnerText);
			}
				
			return 1;
		}
	}
	#endregion
}
