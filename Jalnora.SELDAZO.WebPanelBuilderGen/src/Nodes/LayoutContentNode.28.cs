/*
 * Defines the designer node for a layout's content area, which holds paging and scroll-bar
 * settings, per-screen-size column counts, and references to a dynamic layout web panel, a
 * transaction, a data provider and an SDT. Every property value is read and written through
 * GetPropertyValue and SetPropertyValue by name. The designer asks IsVisibleProperty and
 * GetDefaultValue about each property by that same name. The paging-related names are passed on to
 * ContentPagePropertiesBasicFunctions, and the column counts are shown only when the referenced
 * layout's web form renders its grid as a FlexGrid.
 */
using System.ComponentModel;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Private, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]

	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator,
		INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Rows per page; only a value above zero lets GetPagingMode report infinite scrolling.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("")]
		[DescriptionAttribute("Rows Per Page")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("")]
		public int Page
		{
			get
			{
				return GetPropertyValue<int>("Page");
			}
			set
			{
				this.SetPropertyValue("Page", value);
			}
		}

		/// <summary>
		/// The stored mode only matters to GetPagingMode when Page is above zero.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Page")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("")]
		public PagingMode PagingMode
		{
			get
			{
				return GetPropertyValue<PagingMode>("PagingMode");
			}
			set
			{
				this.SetPropertyValue("PagingMode", value);
			}
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("PagingMode")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("")]
		public ScrollBar ScrollBar
		{
			get
			{
				return GetPropertyValue<ScrollBar>("ScrollBar");
			}
			set
			{
				this.SetPropertyValue("ScrollBar", value);
			}
		}

		/// <summary>
		/// Turns the two settings into the mode text: Page 20 with InfiniteScrolling gives
		/// "InfiniteScrolling", while Page 0 with InfiniteScrolling, or any other mode, gives
		/// "OnePageAtATime".
		/// </summary>
		public string GetPagingMode()
		{
			if (Page > 0 && PagingMode == PagingMode.InfiniteScrolling)
			{
				return "InfiniteScrolling";
			}
			return "OnePageAtATime";
		}
		/// <summary>
		/// Only ScrollBar.Form gives "Form"; every other value, including the default, gives
		/// "Grid".
		/// </summary>
		public string GetScrollBar()
		{
			if (ScrollBar == ScrollBar.Form)
			{
				return "Form";
			}
			return "Grid";
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("")]
		public string PageOptions
		{
			get
			{
				return GetPropertyValue<string>("PageOptions");
			}
			set
			{
				this.SetPropertyValue("PageOptions", value);
			}
		}


		/// <summary>
		/// Returns null when the parent is not a BaseGridNode, so callers must check the result.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return this.Parent as BaseGridNode;
		}

		/// <summary>
		/// Names the referenced layout, resolved against this node's KB model, in the form "Content
		/// (name)"; with no layout set it falls back to the base caption.
		/// </summary>
		public override string InternalCaption
		{
			get 
			{
				if (this.DynamicLayout != null)
				{
					return "Content (" + this.DynamicLayout.GetName(this.KBObject.Model) + ")";
				}
				return base.InternalCaption;
			}
		}

		/// <summary>
		/// Weak reference to a web panel whose web form GetDynamicLayoutUsesResponsiveGrid
		/// inspects; marked read-only for the property grid.
		/// </summary>
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.WebPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Weak), ReadOnly(true)]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		public KBObjectReference DynamicLayout
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("DynamicLayout");
			}
			set
			{
				this.SetPropertyValue("DynamicLayout", value);
				// Each assignment, even of the same reference, resets the recorded structure
				// version to -1, so a version stored for the earlier layout is not kept.
				this.SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		public DynamicLayoutVariableSourceEnum DefaultSource
		{
			get
			{
				return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource");
			}
			set
			{
				this.SetPropertyValue("DefaultSource", value);
			}
		}

		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Transaction)), Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BaseTrn
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("BaseTrn");
			}
			set
			{
				this.SetPropertyValue("BaseTrn", value);
			}
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			get
			{
				return GetPropertyValue<int>("ColumnsExtraSmall");
			}
			set
			{
				this.SetPropertyValue("ColumnsExtraSmall", value);
			}
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsSmall
		{
			get
			{
				return GetPropertyValue<int>("ColumnsSmall");
			}
			set
			{
				this.SetPropertyValue("ColumnsSmall", value);
			}
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsMedium
		{
			get
			{
				return GetPropertyValue<int>("ColumnsMedium");
			}
			set
			{
				this.SetPropertyValue("ColumnsMedium", value);
			}
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsLarge
		{
			get
			{
				return GetPropertyValue<int>("ColumnsLarge");
			}
			set
			{
				this.SetPropertyValue("ColumnsLarge", value);
			}
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference DataProvider
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("DataProvider");
			}
			set
			{
				this.SetPropertyValue("DataProvider", value);
			}
		}

		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT)), Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BasedOnSDT
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("BasedOnSDT");
			}
			set
			{
				this.SetPropertyValue("BasedOnSDT", value);
			}
		}

		/// <summary>
		/// Internal bookkeeping value; IsVisibleProperty always hides it.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get
			{
				return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber");
			}
			set
			{
				this.SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value);
			}
		}

		/// <summary>
		/// Decides per property name whether the designer shows it; names not listed here are
		/// always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					{
						// The four column counts share one check, so they are all shown together
						// or all hidden together.
						return GetDynamicLayoutUsesResponsiveGrid();
					}
				case "PageOptions":
				case "PagingMode":
				case "Page":
				case "ScrollBar":
					{
						// Paging and scroll-bar visibility rules are delegated so they match other
						// content-page nodes.
						return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
					}
				case "BasedOnSDT":
				case "BaseTrn":
				case "DataProvider":
					{
						// The source references are hidden whenever the parent is a LayoutGridNode
						// and shown under any other parent.
						return !(this.Parent is LayoutGridNode);
					}
				case "LastDynamicLayoutStructureVersionNumber":
					{
						return false;
					}
				default:
					{
						return true;
					}
			}
		}

		/// <summary>
		/// Loads the layout's web form XML and finds the first grid element, whose
		/// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute holds a second XML document. It returns
		/// false only when that document has a SflRender property whose value is not "FlexGrid". No
		/// layout, no grid, no attribute or no SflRender entry all give true.
		/// </summary>
		private bool GetDynamicLayoutUsesResponsiveGrid()
		{
			if (this.DynamicLayout != null)
			{
				// The web form part's editable content is the XML text searched below.
				string wcXml = DynamicLayout.GetKBObject(this.KBObject.Model).Parts.Get<WebFormPart>().EditableContent;
				XmlDocument wcDoc = new XmlDocument();
				wcDoc.LoadXml(wcXml);
				XmlNode gridNode = wcDoc.SelectSingleNode("//grid");
				// A missing grid leaves p null, so the method falls through to true.
				XmlAttribute p = gridNode != null ? gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] : null;
				if (p != null)
				{
					string value = p.Value;

					XmlDocument doc = new XmlDocument();
					// The attribute value is itself XML and needs its own parse.
					doc.LoadXml(value);

					// Matches the Name element whose text is SflRender; its parent Property
					// element holds the sibling Value.
					XmlNode sflRenderNode = doc.SelectSingleNode("//Property/Name[text()='SflRender']");
					if (sflRenderNode != null)
					{
						// For example, a Value of "FlexGrid" gives true, and "Grid" or any other
						// text gives false.
						return sflRenderNode.ParentNode.SelectSingleNode("./Value").InnerText == "FlexGrid";
					}
				}
			}

			return true;
		}


		/// <summary>
		/// Returns true when it supplied a default in value, and false with value set to null for
		/// names it does not handle.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ColumnsExtraSmall":
					{
						// Each column count takes its default from GetColumnsForScreenSize, using
						// a key that differs only in its size suffix (xs, sm, md, lg).
						value = GetColumnsForScreenSize("multi_columns_xs");
						return true;
					}
				case "ColumnsSmall":
					{
						value = GetColumnsForScreenSize("multi_columns_sm");
						return true;
					}
				case "ColumnsMedium":
					{
						value = GetColumnsForScreenSize("multi_columns_md");
						return true;
					}
				case "ColumnsLarge":
					{
						value = GetColumnsForScreenSize("multi_columns_lg");
						return true;
					}
				case "Page":
				case "PagingMode":
				case "PageOptions":
				case "ScrollBar":
					{
						// The paging defaults come from the same shared helper as their
						// visibility, and its return value is passed back unchanged.
						return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
					}
				default:
					{
						// The out parameter must be assigned on every path, so names without a
						// default get null along with false.
						value = null;
						return false;
					}
			}
		}
	}
}
