/*
 * Designer node for a layout's content area: it keeps paging, data-source and responsive-column
 * settings in the node's property bag through GetPropertyValue and SetPropertyValue.
 * IsVisibleProperty and GetDefaultValue answer per property name, sending the four paging
 * properties to ContentPagePropertiesBasicFunctions and the four column properties to logic based
 * on the referenced DynamicLayout web panel. Whether column counts are shown depends on parsing
 * that panel's web form XML, and assigning DynamicLayout always resets
 * LastDynamicLayoutStructureVersionNumber to -1.
 */
using System.ComponentModel;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Artech.Common.Framework.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Main,
		ControlVisibilityType_Enum.Private, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Private,
		"{InternalName}_SDT", true)]
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons),
		InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator,
		IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty,
		IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Rows per page; GetPagingMode treats any value of zero or less as paging turned off,
		/// whatever PagingMode holds.
		/// </summary>
		[NodePropertyDefinition, Description("Rows Per Page"), BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("")]
		public int Page
		{
			get { return GetPropertyValue<int>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(""), BaseDesignerNodeVisibleResolver("Page")]
		public PagingMode PagingMode
		{
			get { return GetPropertyValue<PagingMode>("PagingMode"); }
			set { SetPropertyValue("PagingMode", value); }
		}

		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(""), BaseDesignerNodeVisibleResolver("PagingMode")]
		public ScrollBar ScrollBar
		{
			get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
			set { SetPropertyValue("ScrollBar", value); }
		}

		public string GetPagingMode()
		{
			// Infinite scrolling needs both conditions: Page 10 with InfiniteScrolling gives
			// "InfiniteScrolling", while Page 0 with InfiniteScrolling gives "OnePageAtATime".
			return Page > 0 && PagingMode == PagingMode.InfiniteScrolling ? "InfiniteScrolling" : "OnePageAtATime";
		}

		public string GetScrollBar()
		{
			// Only ScrollBar.Form maps to "Form"; every other enum value yields "Grid".
			return ScrollBar == Nodes.ScrollBar.Form ? "Form" : "Grid";
		}

		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(""), BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		public string PageOptions
		{
			get { return GetPropertyValue<string>("PageOptions"); }
			set { SetPropertyValue("PageOptions", value); }
		}

		public BaseGridNode GetParentBaseGridNode()
		{
			// Returns null when the parent is missing or is not a BaseGridNode.
			return Parent as BaseGridNode;
		}
		
		public override string InternalCaption
		{
			get
			{
				// With a layout set, a panel named Orders shows as "Content (Orders)"; without one
				// the base caption is used.
				if (DynamicLayout != null)
					return "Content (" + DynamicLayout.Name + ")";

				return base.InternalCaption;
			}
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Artech.Udm.Framework.References.ReferenceType.Model)]
		[ReadOnly(true)]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set
			{
				SetPropertyValue("DynamicLayout", value);
				// The reset runs on every assignment, including null or the same reference, so any
				// stored structure version is discarded whenever the layout is set.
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
		[KBObjectReferenceSettings(typeof(Artech.Genexus.Common.Objects.DataProvider))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Artech.Genexus.Common.Objects.SDT))]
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

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "BasedOnSDT":
				case "BaseTrn":
				case "DataProvider":
					// Data-source references are hidden when the content sits directly in a
					// LayoutGridNode and shown under any other parent.
					return !(Parent is LayoutGridNode);
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
				// Column counts are shown when the referenced layout renders as FlexGrid or when
				// that cannot be determined.
				return GetDynamicLayoutUsesResponsiveGrid();
				case "Page":
				case "PagingMode":
				case "PageOptions":
				case "ScrollBar":
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
				case "LastDynamicLayoutStructureVersionNumber":
					return false;
				default:
					return true;
			}
		}

		private bool GetDynamicLayoutUsesResponsiveGrid()
		{
			if (this.DynamicLayout != null)
			{
				// The form source is loaded and parsed on each call, so this visibility check
				// reads the referenced web panel every time it runs.
				string sourceCode = this.DynamicLayout.GetPart<Artech.Genexus.Common.Parts.WebFormPart>().Source;
				var doc = new XmlDocument();
				doc.LoadXml(sourceCode);
				// SelectSingleNode returns null when the form contains no grid element, in which
				// case the attribute is treated as absent and the result falls back to true.
				XmlAttribute attribute = doc.SelectSingleNode("//grid")?.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (attribute != null)
				{
					// The attribute value is itself an XML document holding Property elements, so
					// it is parsed a second time.
					sourceCode = attribute.Value;
					var doc2 = new XmlDocument();

					doc2.LoadXml(sourceCode);
					// Finds the Name element whose text is SflRender, then reads the Value element
					// under the same Property through its parent.
					XmlNode pattern = doc2.SelectSingleNode("//Property/Name[text()='SflRender']");
					if (pattern != null)
					{
						// Comparison is exact and case-sensitive: only "FlexGrid" gives true, and
						// any other render value hides the column properties.
						return pattern.ParentNode.SelectSingleNode("./Value").InnerText == "FlexGrid";
					}
				}
			}
			// Reached when there is no layout, no grid element, no custom-properties attribute or
			// no SflRender property; all of these leave the columns visible.
			return true;
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ColumnsExtraSmall":
					// Each screen size passes its own key to GetColumnsForScreenSize; the other
					// three sizes follow the same pattern with sm, md and lg.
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
				case "PagingMode":
				case "PageOptions":
				case "ScrollBar":
					// Paging defaults come from ContentPagePropertiesBasicFunctions, which also
					// sets value and the returned flag.
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
			}
			// Any other property has no default here: value is null and false tells the caller
			// none was supplied.
			value = null;
			return false;
		}
	}
}
