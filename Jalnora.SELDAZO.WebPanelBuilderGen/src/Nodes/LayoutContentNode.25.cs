/*
 * Holds the designer properties of a layout content node: paging settings, a read-only reference
 * to a web panel used as the dynamic layout, data sources (transaction, data provider, SDT) and
 * column counts for four screen sizes. Every property is read and written by name through
 * GetPropertyValue and SetPropertyValue. The designer asks IsVisibleProperty and GetDefaultValue
 * about each property by name. Paging properties are handed to the content-page helpers, and
 * source properties are hidden under a LayoutGridNode parent. Column properties show only when the
 * referenced web form's grid renders as FlexGrid or declares no render setting.
 */
using System.Xml;
using System.ComponentModel;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Attributes;
using Jalnora.Common.Properties;
using LanviRa.Resources;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Forms;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common.Framework;
using Jalnora.Genexus.Common;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, 
		CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)
	]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.AsPublic, "{InternalName}_SDT", true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.GroupBox, ControlVisibilityType_Enum.AsPublic, "{InternalName}_InvisibleControlsSection", true)]
	partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetPagingMode()
		{
			// Infinite scrolling needs both a positive page size and the InfiniteScrolling mode.
			// For example, Page 0 with InfiniteScrolling yields "OnePageAtATime", and so does Page
			// 10 with any other mode.
			return (this.Page > 0) && (this.PagingMode == PagingMode.InfiniteScrolling) ? "InfiniteScrolling" : "OnePageAtATime";
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetScrollBar()
		{
			// Every value other than ScrollBar.Form maps to "Grid".
			return (this.ScrollBar == ScrollBar.Form) ? "Form" : "Grid";
		}

		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PageOptions
		{
			get { return GetPropertyValue<string>("PageOptions"); }
			set { SetPropertyValue("PageOptions", value); }
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BaseGridNode GetParentBaseGridNode()
		{
			// Yields null when the parent node is not a BaseGridNode.
			return this.ParentNode as BaseGridNode;
		}
		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// With a layout set, the caption names it by qualified name. For example, a layout
				// whose qualified name is Folder.Panel gives "Content (Folder.Panel)".
				if (this.DynamicLayout != null)
				{
					return "Content (" + this.DynamicLayout.QualifiedName + ")";
				}
				return base.InternalCaption;
			}
		}
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = References.ReferenceType.Normal)]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set 
			{ 
				SetPropertyValue("DynamicLayout", value);
				// Each assignment, including one that repeats the same reference, resets the
				// recorded structure version to -1. This keeps the version number stored for the
				// previous layout from carrying over to the new one.
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}
		[NodePropertyDefinition()]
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

		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Page":
				case "PagingMode":
				case "ScrollBar":
				case "PageOptions":
					{
						// All four paging properties share one visibility rule, kept in the
						// content-page helpers.
						return IsVisibleContentPageProperty(propertyName, this);
					}
				case "BasedOnSDT":
				case "DataProvider":
				case "BaseTrn":
					{
						// The three source properties are hidden whenever the parent is a
						// LayoutGridNode and shown under any other parent.
						return !(this.ParentNode is LayoutGridNode);
					}
				case "ColumnsSmall":
				case "ColumnsExtraSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					{
						// Column counts appear only when the layout's grid is responsive, as
						// decided by GetDynamicLayoutUsesResponsiveGrid.
						return GetDynamicLayoutUsesResponsiveGrid();
					}
				case "LastDynamicLayoutStructureVersionNumber":
					// This version number is bookkeeping set by the DynamicLayout setter, so it is
					// never shown in the property grid.
					return false;
				default:
					return true;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool GetDynamicLayoutUsesResponsiveGrid()
		{
			// The method resolves the layout against the root node's KB object and reads the web
			// form part's XML. It then parses the custom-properties attribute of the first grid
			// element as a second XML document and looks for the Property named SflRender. A
			// missing layout, grid, attribute or SflRender entry each counts as responsive and
			// gives true.
			string wfPart = null;
			XmlAttribute customPropertiesAttr = null;
			string level = null;
			XmlNode flexGridProp = null;
			if (DynamicLayout != null)
			{
				wfPart = DynamicLayout.GetObject(this.GetRootNode().GetKBObject()).Parts
					.Get<WebFormPart>().EditableContent;

				XmlDocument doc = new XmlDocument();
				// LoadXml throws XmlException on malformed content, and this method does not catch
				// it.
				doc.LoadXml(wfPart);

				XmlNode gridNode = doc.SelectSingleNode("//grid");
				customPropertiesAttr = gridNode != null ? gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] : null;
				
				if (customPropertiesAttr != null)
				{
					level = customPropertiesAttr.Value;

					XmlDocument doc2 = new XmlDocument();
					doc2.LoadXml(level);

					// The XPath matches the Name element itself, so the Value is read from its
					// parent Property element below.
					flexGridProp = doc2.SelectSingleNode("//Property/Name[text()='SflRender']");					
				}

				if (flexGridProp != null)
                {
					// The comparison is exact and case-sensitive. For example, "FlexGrid" gives
					// true, while "flexgrid" or "Classic" gives false.
					return flexGridProp.ParentNode.SelectSingleNode("./Value").InnerText == "FlexGrid";
				}
				else
				{
					// A grid that has no SflRender setting is treated as responsive.
					return true;
				}
			}
			return true;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The return value tells the caller whether a default was supplied; value is set on
			// every path, as an out parameter requires.
			switch (propertyName)
			{
				case "Page":
				case "PagingMode":
				case "ScrollBar":
				case "PageOptions":
					{
						// Paging defaults come from the same helper family as their visibility
						// rule.
						return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
					}
				case "ColumnsExtraSmall":
					{
						// Each screen size passes its own key (xs, sm, md, lg) to
						// GetColumnsForScreenSize, and the result becomes the default column
						// count.
						value = GetColumnsForScreenSize("multi_columns_xs");
						break;
					}
				case "ColumnsSmall":
					{
						value = GetColumnsForScreenSize("multi_columns_sm");
						break;
					}
				case "ColumnsMedium":
					{
						value = GetColumnsForScreenSize("multi_columns_md");
						break;
					}
				case "ColumnsLarge":
					{
						value = GetColumnsForScreenSize("multi_columns_lg");
						break;
					}
				default:
					{
						// Any property not listed here has no default, so value is null and the
						// result is false.
						value = null;
						return false;
					}
			}
			// Only the four column cases reach this line, after breaking out of the switch with
			// value already set.
			return true;
		}
	}
}
