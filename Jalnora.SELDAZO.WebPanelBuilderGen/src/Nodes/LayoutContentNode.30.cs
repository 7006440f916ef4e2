/*
 * Defines the designer node for the content of a dynamic layout. Its settings are read and written
 * by name through the base node's property bag. Two hooks decide how the property grid shows those
 * settings. IsVisibleProperty chooses which settings appear, and GetDefaultValue supplies their
 * defaults. The paging settings go through ContentPagePropertiesBasicFunctions for both hooks. The
 * four column settings take their defaults from GetColumnsForScreenSize. They are shown only when
 * the referenced web panel's web form is judged to use a responsive grid.
 */
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Designers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using System.ComponentModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Services;
using System.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The caption comes from the DynamicLayout property. The control and variable definitions give
	/// name patterns built around the node's internal name.
	/// </summary>
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.RenderOnly, ControlVisibilityType_Enum.Invisible, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.InnerOnly, "{InternalName}_SDT", true)]
	internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		#region Node properties

		[NodePropertyDefinition]
		[Description("Rows Per Page")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public int Page
		{
			get { return GetPropertyValue<int>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Page")]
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

		public string GetPagingMode()
		{
			// Infinite scrolling is reported only when paging is on. For example, Page = 0 with
			// PagingMode set to InfiniteScrolling still yields "OnePageAtATime".
			if (Page > 0 && PagingMode == PagingMode.InfiniteScrolling)
				return "InfiniteScrolling";
			return "OnePageAtATime";
		}

		public string GetScrollBar()
		{
			// Every value other than Form maps to "Grid".
			if (ScrollBar == ScrollBar.Form)
				return "Form";
			return "Grid";
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		public string PageOptions
		{
			get { return GetPropertyValue<string>("PageOptions"); }
			set { SetPropertyValue("PageOptions", value); }
		}

		public BaseGridNode GetParentBaseGridNode()
		{
			// This returns null when the parent is missing or is not a BaseGridNode.
			return Parent as BaseGridNode;
		}

		public override string InternalCaption
		{
			get
			{
				// With no layout referenced, the base caption is used. A layout named "Orders"
				// gives "Content (Orders)".
				if (DynamicLayout != null)
					return "Content (" + DynamicLayout.Name + ")";
				else
					return base.InternalCaption;
			}
		}

		[NodePropertyDefinition]
		[ReadOnly(true), KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences=Jalnora.Udm.Framework.References.ReferenceType.Required)]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set
			{
				SetPropertyValue("DynamicLayout", value);
				// Changing the layout reference resets the stored structure version to -1. This
				// drops the number recorded for the previous layout.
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
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Transaction))]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { SetPropertyValue("BaseTrn", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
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
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(SDT))]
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

		#endregion

		#region INodeIsVisibleProperty
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "BasedOnSDT":
				case "BaseTrn":
				case "DataProvider":
					// The data source references are offered only when the node does not sit under
					// a LayoutGridNode.
					return !(Parent is LayoutGridNode);
				case "ColumnsMedium":
				case "ColumnsLarge":
				case "ColumnsSmall":
				case "ColumnsExtraSmall":
					// Column counts only matter for a responsive grid, so they follow the layout
					// check below.
					return GetDynamicLayoutUsesResponsiveGrid();
				case "Page":
				case "PageOptions":
				case "PagingMode":
				case "ScrollBar":
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
				case "LastDynamicLayoutStructureVersionNumber":
					// This bookkeeping value is never shown in the property grid.
					return false;
			}

			// Any property name not listed here stays visible.
			return true;
		}

		/// <summary>
		/// The result is false only in one case. The first grid's custom properties must name
		/// SflRender, and its value must differ from "FlexGrid". Having no layout, no web form
		/// text, no grid, no custom-properties attribute or no SflRender entry all give true.
		/// </summary>
		private bool GetDynamicLayoutUsesResponsiveGrid()
		{
			string layoutDataStr = null;
			if (DynamicLayout != null)
			{
				layoutDataStr = DynamicLayout.GetPartReader<WebFormPart>().ReadAll();
			}

			if (layoutDataStr != null)
			{
				XmlDocument doc = new XmlDocument();
				// LoadXml throws if the web form text is not well-formed XML.
				doc.LoadXml(layoutDataStr);
				// Only the first grid element in the layout's web form is read; any later grid is
				// ignored. If the document has no grid at all, there is no attribute to read.
				XmlNode gridNode = doc.SelectSingleNode("//grid");
				XmlAttribute wwGridTypeNode = gridNode != null ? gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] : null;
				if (wwGridTypeNode != null)
				{
					// The attribute's text is itself an XML fragment of Property/Name/Value
					// entries, so it is parsed a second time.
					string propertyList = wwGridTypeNode.InnerText;

					XmlDocument doc2 = new XmlDocument();
					doc2.LoadXml(propertyList);
					XmlNode flexGridTypeNode = doc2.SelectSingleNode("//Property/Name[text()='SflRender']");

					if (flexGridTypeNode != null)
					{
						// The value is compared exactly, so it is case-sensitive. For example,
						// "FlexGrid" gives true, and "flexgrid" or "Grid" gives false.
						return flexGridTypeNode.ParentNode.SelectSingleNode("./Value").InnerText == "FlexGrid";
					}
				}

			}

			// Without a layout or a render setting to read, the grid is treated as responsive.
			return true;
		}
		#endregion

		#region INodeGetDefaultValue
		/// <summary>
		/// Returns true when a default was produced. The column and paging names get one. Every
		/// other name gets false with value set to null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ColumnsExtraSmall":
					// Each column setting passes its own size key: xs, sm, md or lg.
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
				case "Page":
				case "PageOptions":
				case "PagingMode":
				case "ScrollBar":
					// Both the return flag and the value come from the shared paging helper.
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				default:
					break;
			}

			// The out parameter must be assigned on every path, so unknown names get null.
			value = null;
			return false;
		}
		#endregion
	}
}
