/*
 * Holds a designer node that points at a web panel through DynamicLayout and carries paging,
 * scrollbar, data-source and responsive column-count settings. Every property reads and writes the
 * node's property bag under its own name. IsVisibleProperty and GetDefaultValue switch on the
 * property name: the four paging properties go to ContentPagePropertiesBasicFunctions, the
 * data-source references are hidden under a LayoutGridNode parent, and the column counts are read
 * from the referenced panel's web form XML. Assigning DynamicLayout also resets
 * LastDynamicLayoutStructureVersionNumber to -1.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Diagram;
using Jalnora.Architecture.Common.Diagram.Colors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Helpers.Xml;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.ApplicationDomain.Diagram.Adjusting;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Diagram;
using Jalnora.SELDAZO.ObjectDesigner.Diagram.Actions;
using Jalnora.SELDAZO.ObjectDesigner.Diagram.ADM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Queries;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Validations;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Udm.Framework.References;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Node class whose attributes also declare a hidden group control and a private variable, both
	/// named from the node's InternalName.
	/// </summary>
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Group, ControlVisibilityType_Enum.Hidden, "{InternalName}_InvisibleControlsSection", true)]
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), CaptionProperties = "DynamicLayout", InternalNameVisible = false, ManagesChildrenSet = true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
	internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Row count per page; GetPagingMode only reports infinite scrolling when this is greater
		/// than zero.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Rows Per Page")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public int Page
		{
			get
			{
				return GetPropertyValue<int>("Page");
			}
			set
			{
				SetPropertyValue("Page", value);
			}
		}

		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Page")]
		public PagingMode PagingMode
		{
			get
			{
				return GetPropertyValue<PagingMode>("PagingMode");
			}
			set
			{
				SetPropertyValue("PagingMode", value);
			}
		}

		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
		public ScrollBar ScrollBar
		{
			get
			{
				return GetPropertyValue<ScrollBar>("ScrollBar");
			}
			set
			{
				SetPropertyValue("ScrollBar", value);
			}
		}

		/// <summary>
		/// Page must be positive as well as the mode being InfiniteScrolling, so Page = 0 with
		/// InfiniteScrolling still yields "OnePageAtATime".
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
		/// Only ScrollBar.Form maps to "Form"; every other value becomes "Grid".
		/// </summary>
		public string GetScrollBar()
		{
			if (ScrollBar == ScrollBar.Form)
			{
				return "Form";
			}
			return "Grid";
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		public string PageOptions
		{
			get
			{
				return GetPropertyValue<string>("PageOptions");
			}
			set
			{
				SetPropertyValue("PageOptions", value);
			}
		}

		/// <summary>
		/// Yields null when the parent is missing or is not a BaseGridNode.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return base.Parent as BaseGridNode;
		}

		public override string InternalCaption
		{
			get
			{
				// Once a layout is referenced, its name is put into the caption; otherwise the
				// base caption is used.
				if (DynamicLayout != null)
				{
					return "Content (" + DynamicLayout.ReadOnlyFqName(Version) + ")";
				}
				return base.InternalCaption;
			}
		}

		[ReadOnly(true)]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.FullReference)]
		[NodePropertyDefinition]
		public KBObjectReference DynamicLayout
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("DynamicLayout");
			}
			set
			{
				SetPropertyValue("DynamicLayout", value);
				// Any assignment, even of the same reference or null, resets the stored structure
				// version to -1.
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		[NodePropertyDefinition]
		public DynamicLayoutVariableSourceEnum DefaultSource
		{
			get
			{
				return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource");
			}
			set
			{
				SetPropertyValue("DefaultSource", value);
			}
		}

		[KBObjectReferenceSettings(typeof(Transaction))]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BaseTrn
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("BaseTrn");
			}
			set
			{
				SetPropertyValue("BaseTrn", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[NodePropertyDefinition]
		public int ColumnsExtraSmall
		{
			get
			{
				return GetPropertyValue<int>("ColumnsExtraSmall");
			}
			set
			{
				SetPropertyValue("ColumnsExtraSmall", value);
			}
		}

		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[NodePropertyDefinition]
		public int ColumnsSmall
		{
			get
			{
				return GetPropertyValue<int>("ColumnsSmall");
			}
			set
			{
				SetPropertyValue("ColumnsSmall", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		public int ColumnsMedium
		{
			get
			{
				return GetPropertyValue<int>("ColumnsMedium");
			}
			set
			{
				SetPropertyValue("ColumnsMedium", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[NodePropertyDefinition]
		public int ColumnsLarge
		{
			get
			{
				return GetPropertyValue<int>("ColumnsLarge");
			}
			set
			{
				SetPropertyValue("ColumnsLarge", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
		public KBObjectReference DataProvider
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("DataProvider");
			}
			set
			{
				SetPropertyValue("DataProvider", value);
			}
		}

		[KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public KBObjectReference BasedOnSDT
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("BasedOnSDT");
			}
			set
			{
				SetPropertyValue("BasedOnSDT", value);
			}
		}

		/// <summary>
		/// Hidden in the property grid, because IsVisibleProperty always returns false for it.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get
			{
				return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber");
			}
			set
			{
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value);
			}
		}

		/// <summary>
		/// Decides property-grid visibility per property name; names not listed stay visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ScrollBar":
				case "PagingMode":
				case "Page":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
				case "DataProvider":
				case "BasedOnSDT":
				case "BaseTrn":
					// Data-source references are hidden when the node sits directly under a
					// LayoutGridNode and shown under any other parent.
					return !(base.Parent is LayoutGridNode);
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					// Column counts only show when the referenced layout renders as a flex grid,
					// or when that cannot be told from its XML.
					return GetDynamicLayoutUsesResponsiveGrid();
				case "LastDynamicLayoutStructureVersionNumber":
					return false;
				default:
					return true;
			}
		}

		/// <summary>
		/// Loads the referenced object, parses its web form source, and takes the first grid
		/// element. That element's PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute is itself XML and is
		/// parsed again to find the SflRender property. The result falls back to true when there is
		/// no DynamicLayout, no grid, no attribute or no SflRender entry. Example: SflRender with
		/// Value "Table" gives false, and the column properties are hidden.
		/// </summary>
		private bool GetDynamicLayoutUsesResponsiveGrid()
		{
			if (DynamicLayout != null)
			{
				WebFormPart webFormPart = ((KBPartCollection<KBObject, KBObjectPart>)DynamicLayout.EnsureLoaded().Parts).Get<WebFormPart>();
				string source = webFormPart.Source;
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(source);
				// The descendant search returns the first grid in document order, so only that
				// grid's settings count.
				XmlNode xmlNode = xmlDocument.SelectSingleNode("//grid");
				XmlAttribute xmlAttribute = (xmlNode != null) ? xmlNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] : null;
				if (xmlAttribute != null)
				{
					XmlDocument xmlDocument2 = new XmlDocument();
					xmlDocument2.LoadXml(xmlAttribute.Value);
					XmlNode xmlNode2 = xmlDocument2.SelectSingleNode("//Property/Name[text()='SflRender']");
					if (xmlNode2 != null)
					{
						// Ordinal comparison, so a value that differs only in case from "FlexGrid"
						// counts as not responsive.
						return xmlNode2.ParentNode.SelectSingleNode("./Value").InnerText == "FlexGrid";
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Returns true when it supplies a default in value. For names it does not handle it sets
		/// value to null and returns false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ScrollBar":
				case "PagingMode":
				case "Page":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				case "ColumnsExtraSmall":
					// Each screen size reads its own key from the layout's grid properties, here
					// the extra-small one.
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

		/// <summary>
		/// Does the same two-stage XML lookup as GetDynamicLayoutUsesResponsiveGrid, but for the
		/// property named propName, and converts its Value text with XmlHelper.StringToInteger.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout != null)
			{
				WebFormPart webFormPart = ((KBPartCollection<KBObject, KBObjectPart>)DynamicLayout.EnsureLoaded().Parts).Get<WebFormPart>();
				string source = webFormPart.Source;
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(source);
				XmlNode xmlNode = xmlDocument.SelectSingleNode("//grid");
				XmlAttribute xmlAttribute = (xmlNode != null) ? xmlNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] : null;
				if (xmlAttribute != null)
				{
					XmlDocument xmlDocument2 = new XmlDocument();
					xmlDocument2.LoadXml(xmlAttribute.Value);
					// propName is put straight into the XPath; the callers in this class pass only
					// the fixed multi_columns_* keys.
					XmlNode xmlNode2 = xmlDocument2.SelectSingleNode("//Property/Name[text()='" + propName + "']");
					if (xmlNode2 != null)
					{
						return XmlHelper.StringToInteger(xmlNode2.ParentNode.SelectSingleNode("./Value").InnerText);
					}
				}
			}
			// Without a layout, grid, attribute or matching key, each screen size defaults to one
			// column.
			return 1;
		}
	}
}
