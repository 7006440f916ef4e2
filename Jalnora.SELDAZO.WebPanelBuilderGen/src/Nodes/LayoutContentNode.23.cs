/*
 * Defines a designer node for a layout's content: it stores paging settings, a reference to a web
 * panel used as the dynamic layout, optional base transaction, data provider and SDT references,
 * and column counts per screen size. Every property reads and writes through the node's property
 * bag. The designer calls IsVisibleProperty and GetDefaultValue by property name. Paging
 * properties are handed off to ContentPagePropertiesBasicFunctions. Column properties are shown
 * only when the referenced layout's grid is judged to use a responsive grid. Assigning
 * DynamicLayout also resets the recorded structure version to -1.
 */
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System.ComponentModel;
using Artech.Udm.Framework.References;
using System.Xml;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Architecture.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[VariableDef("SDTVariable",
		VariableVisibilityType_Enum.All,
		"{InternalName}_SDT",
		true)]
	[ControlDef("InvisibleControlsSection",
		ControlType_Enum.DynamicControl,
		ControlVisibilityType_Enum.UserControl,
		"{InternalName}_InvisibleControlsSection",
		true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, WebPanelBuilderGen.LayoutNodes.ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		#region extension properties

		/// <summary>
		/// Row count per page; GetPagingMode treats only values above zero as allowing infinite
		/// scrolling.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Rows Per Page")]
		public int Page
		{
			get { return GetPropertyValue<int>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Page")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public PagingMode PagingMode
		{
			get { return GetPropertyValue<PagingMode>("PagingMode"); }
			set { SetPropertyValue("PagingMode", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ScrollBar ScrollBar
		{
			get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
			set { SetPropertyValue("ScrollBar", value); }
		}

		/// <summary>
		/// Yields "InfiniteScrolling" only when Page is positive and PagingMode is
		/// InfiniteScrolling; for example, Page 0 with InfiniteScrolling still yields
		/// "OnePageAtATime".
		/// </summary>
		public string GetPagingMode()
		{
			if (this.Page > 0 && this.PagingMode == PagingMode.InfiniteScrolling)
				return "InfiniteScrolling";

			return "OnePageAtATime";
		}

		/// <summary>
		/// Any ScrollBar value other than Form maps to "Grid".
		/// </summary>
		public string GetScrollBar()
		{
			if (this.ScrollBar == ScrollBar.Form)
				return "Form";

			return "Grid";
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		public string PageOptions
		{
			get { return GetPropertyValue<string>("PageOptions"); }
			set { SetPropertyValue("PageOptions", value); }
		}

		#endregion
		/// <summary>
		/// Returns null when the parent is not a BaseGridNode, so callers must check the result.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return this.Parent as BaseGridNode;
		}

		/// <summary>
		/// With a layout referenced, the caption becomes "Content (" plus the layout's display name
		/// plus ")"; otherwise the base caption is used.
		/// </summary>
		public override string InternalCaption
		{
			get {
				if (this.DynamicLayout != null)
					return "Content (" + this.DynamicLayout.DisplayName + ")";
				return (string)(base.InternalCaption);
			}
		}
		
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.Hard)]
		[NodePropertyDefinition]
		[System.ComponentModel.ReadOnly(true)]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			// Writing a new layout reference also stores -1 as the last structure version, so a
			// version recorded for the previous layout is not carried over.
			set
			{
				SetPropertyValue("DynamicLayout", value);
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}
		[NodePropertyDefinition]
		public DynamicLayoutVariableSourceEnum DefaultSource
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
			set{SetPropertyValue("DefaultSource",value);}
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Transaction))]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { SetPropertyValue("BaseTrn", value); }
		}
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}
		
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { SetPropertyValue("BasedOnSDT", value); }
		}
		/// <summary>
		/// Always hidden from the property grid, because IsVisibleProperty returns false for this
		/// name.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}

		/// <summary>
		/// The three object references are visible only when the parent is not a LayoutGridNode,
		/// and the column counts only when the referenced layout uses a responsive grid. Any
		/// property name not listed here is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "BasedOnSDT":
				case "BaseTrn":
				case "DataProvider":
					return (this.Parent as LayoutGridNode) == null;
				case "LastDynamicLayoutStructureVersionNumber":
					return false;
				case "PagingMode":
				case "Page":                case "PageOptions":
				case "ScrollBar":
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
				case "ColumnsLarge":
				case "ColumnsMedium":
				case "ColumnsSmall":
				case "ColumnsExtraSmall":
					return GetDynamicLayoutUsesResponsiveGrid();
			}

			return true;
		}

		/// <summary>
		/// Loads the referenced web panel's web form XML and reads the first grid element's
		/// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute, whose value is itself an XML document. It
		/// then looks for the Property whose Name is SflRender.
		/// </summary>
		private bool GetDynamicLayoutUsesResponsiveGrid()
		{
			// With no layout, no grid, no such attribute or no SflRender property, the method
			// returns true, so the column properties stay visible by default.
			if (this.DynamicLayout != null)
			{
				string layoutSource = this.DynamicLayout.GetKBObject(this.KBObject.Model).Parts.Get<WebFormPart>().EditableContent;
				XmlAttribute pattern = null;
				XmlDocument document = new XmlDocument();
				// LoadXml throws on malformed content; nothing in this method catches the
				// exception.
				document.LoadXml(layoutSource);
				XmlNode node = document.SelectSingleNode("//grid");

				if (node != null) {pattern = node.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];}
				XmlAttribute customProperties = pattern as XmlAttribute;
				if (customProperties != null)
				{
					XmlDocument documentSfl = new XmlDocument();
					documentSfl.LoadXml(customProperties.Value);
					XmlNode nodeSfl = documentSfl.SelectSingleNode("//Property/Name[text()='SflRender']");
					// Example: an SflRender Value of "FlexGrid" gives true, and any other value
					// gives false; this is the only path that returns false.
					if (nodeSfl != null)
						return (nodeSfl.ParentNode.SelectSingleNode("./Value").InnerText == "FlexGrid");
					return true;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns true and sets value for the paging and column properties; for any other name it
		/// sets value to null and returns false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "PagingMode":
				case "Page":                case "PageOptions":
				case "ScrollBar":
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);

				// Each column count default comes from GetColumnsForScreenSize, called with a key
				// for that screen size: xs, sm, md or lg.
				case "ColumnsExtraSmall":
					value = GetColumnsForScreenSize("multi_columns_xs");
					return true;
				case "ColumnsSmall":
					value = GetColumnsForScreenSize("multi_columns_sm");
					return true;
				case "ColumnsMedium":
					value = GetColumnsForScreenSize("multi_columns_md");
					return true;
				case "ColumnsLarge":
					value = GetColumnsForScreenSize("multi_columns_lg");
					return true;
				default:
					value = null;
					return false;
			}
		}
	}
}
