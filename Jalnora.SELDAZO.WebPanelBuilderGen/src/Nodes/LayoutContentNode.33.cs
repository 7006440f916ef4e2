/*
 * Describes a layout content node in the designer and decides which of its properties are shown
 * and what their defaults are. Each property is read and written through GetPropertyValue and
 * SetPropertyValue, keyed by the property's name. The responsive column defaults and their
 * visibility come from the web panel that DynamicLayout refers to. Its WebFormPart XML has a grid
 * element whose PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute holds a second XML document of
 * Property entries, each with a Name and a Value. Visibility and defaults for the paging
 * properties are handed to ContentPagePropertiesBasicFunctions.
 */
using System.ComponentModel;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Object;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using System.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebFormGenNodes.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Common.Interop;
using Artech.Genexus.Common.Interop.WebPanel;
using System;
using Artech.Common.Collections;
using Artech.Architecture.UI.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The control and variable names are templates containing the {InternalName} placeholder, so
	/// each node instance gets its own names.
	/// </summary>
	[ControlDef("InvisibleControlsSection", ControlType_Enum.CustomControl, ControlVisibilityType_Enum.Boolean, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Boolean, "{InternalName}_SDT", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties ="DynamicLayout", ManagesChildrenSet = true)]
	class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator,
		IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty,
		IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		#region IContentPageProperties Members And Methods
		/// <summary>
		/// The IsVisibleProperty and GetDefaultValue methods below decide this property's
		/// visibility and default by handing it to ContentPagePropertiesBasicFunctions.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute("")]
		[NodePropertyDefinition]
		[System.ComponentModel.Description("Rows Per Page")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public int Page
		{
			get => GetPropertyValue<int>();
			set => SetPropertyValue(value);
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolverAttribute("Page")]
		public PagingMode PagingMode
		{
			get => GetPropertyValue<PagingMode>();
			set => SetPropertyValue(value);
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolverAttribute("PagingMode")]
		public ScrollBar ScrollBar
		{
			get => GetPropertyValue<ScrollBar>();
			set => SetPropertyValue(value);
		}

		/// <summary>
		/// Infinite scrolling needs both conditions. For example, Page = 0 with PagingMode set to
		/// InfiniteScrolling still yields "OnePageAtATime".
		/// </summary>
		public string GetPagingMode()
		{
			if (Page > 0 && PagingMode == PagingMode.InfiniteScrolling)
				return "InfiniteScrolling";
			else
				return "OnePageAtATime";
		}

		/// <summary>
		/// Any ScrollBar value other than Form maps to "Grid".
		/// </summary>
		public string GetScrollBar()
		{
			if (ScrollBar == ScrollBar.Form)
				return "Form";
			else
				return "Grid";
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolverAttribute("Page:PagingMode")]
		public string PageOptions
		{
			get => GetPropertyValue<string>();
			set => SetPropertyValue(value);
		}

		public BaseGridNode GetParentBaseGridNode()
		{
			// Returns null when the parent is missing or is not a BaseGridNode.
			return Parent as BaseGridNode;
		}
		#endregion

		#region ILayoutContent Members and methods

		public override string InternalCaption
		{
			get
			{
				// With a reference set, the caption reads "Content (" plus the referenced web
				// panel's qualified name plus ")". Without one it falls back to the base caption.
				if (DynamicLayout != null)
				{
					return string.Concat("Content (", DynamicLayout.Get().QualifiedName, ")");
				}
				else
					return base.InternalCaption;
			}
		}

		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.None), ReadOnly(true), NodePropertyDefinition]
		public KBObjectReference DynamicLayout
		{
			get => GetPropertyValue<KBObjectReference>();
			set
			{
				SetPropertyValue(value);
				// Any assignment stores -1 as the structure version, even when the same reference
				// or null is assigned again.
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}
		[NodePropertyDefinition]
		public DynamicLayoutVariableSourceEnum DefaultSource
		{
			get => GetPropertyValue<DynamicLayoutVariableSourceEnum>();
			set => SetPropertyValue(value);
		}
		[BaseDesignerNodeVisibleResolver("OnParentChange"), KBObjectReferenceSettings(typeof(Transaction)), NodePropertyDefinition]
		public KBObjectReference BaseTrn
		{
			get => GetPropertyValue<KBObjectReference>();
			set => SetPropertyValue(value);
		}
		[BaseDesignerNodeVisibleResolver("DynamicLayout"), NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			get => GetPropertyValue<int>();
			set => SetPropertyValue(value);
		}
		[BaseDesignerNodeVisibleResolver("DynamicLayout"), NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsSmall
		{
			get => GetPropertyValue<int>();
			set => SetPropertyValue(value);
		}
		[BaseDesignerNodeVisibleResolver("DynamicLayout"), NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsMedium
		{
			get => GetPropertyValue<int>();
			set => SetPropertyValue(value);
		}
		[BaseDesignerNodeVisibleResolver("DynamicLayout"), NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsLarge
		{
			get => GetPropertyValue<int>();
			set => SetPropertyValue(value);
		}
		[NodePropertyDefinition, KBObjectReferenceSettings(typeof(DataProvider)), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference DataProvider
		{
			get => GetPropertyValue<KBObjectReference>();
			set => SetPropertyValue(value);
		}
		[BaseDesignerNodeVisibleResolver("OnParentChange"), KBObjectReferenceSettings(typeof(SDT)), NodePropertyDefinition]
		public KBObjectReference BasedOnSDT
		{
			get => GetPropertyValue<KBObjectReference>();
			set => SetPropertyValue(value);
		}

		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get => GetPropertyValue<int>();
			set => SetPropertyValue(value);
		}

		/// <summary>
		/// Names not listed in the switch fall through to the final return and stay visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ColumnsLarge":
				case "ColumnsMedium":
				case "ColumnsSmall":
				case "ColumnsExtraSmall":
					return GetDynamicLayoutUsesResponsiveGrid();
				case "BaseTrn":
				case "DataProvider":
				case "BasedOnSDT":
					// The data source properties are hidden only when the node sits directly under
					// a LayoutGridNode.
					bool isGridParent = Parent is LayoutGridNode;
					return !isGridParent;
				// This property is always hidden from the property grid.
				case "LastDynamicLayoutStructureVersionNumber":
					return false;
				case "PageOptions":
				case "ScrollBar":
				case "PagingMode":
				case "Page":
					return ContentPagePropertiesBasicFunctions.IsPropertyVisible(propertyName, this);
				default:
					break;
			}
			return true;
		}

		/// <summary>
		/// Verify that the Dynamic Layout part exist and it uses Responsive Grid
		/// </summary>
		/// <returns>True if the part uses Responsive Grid, false otherwise</returns>
		private bool GetDynamicLayoutUsesResponsiveGrid()
		{
			// With no referenced web panel, the column properties stay visible.
			if (DynamicLayout != null)
			{
				string source;

				source = DynamicLayout.Get().Parts.Get<WebFormPart>().EditableContent;
				XmlDocument doc = new XmlDocument();
				// LoadXml throws if the web form content is not well-formed XML, so this exception
				// reaches IsVisibleProperty's caller.
				doc.LoadXml(source);
				System.Xml.XmlAttribute patternAttribute = (System.Xml.XmlAttribute)doc.SelectSingleNode("//grid")?.Attributes?.GetNamedItem("PATTERN_ELEMENT_CUSTOM_PROPERTIES");
				// Returns true when there is no grid element or it lacks the custom-properties
				// attribute.
				if (patternAttribute == null)
					return true;
				string patternString = patternAttribute.Value;
				XmlDocument docToGetPropertyEntries = new XmlDocument();
				// The attribute value is itself an XML document, so it is parsed a second time to
				// reach its Property entries.
				docToGetPropertyEntries.LoadXml(patternString);
				XmlNode usePinnedHeaderNode = docToGetPropertyEntries.SelectSingleNode("//Property/Name[text()='SflRender']");
				if (usePinnedHeaderNode != null)
				{
					// The comparison is ordinal and case-sensitive, so only a SflRender value of
					// exactly "FlexGrid" keeps the column properties visible. If there is no
					// SflRender entry at all, the method falls through and returns true.
					return usePinnedHeaderNode.ParentNode.SelectSingleNode("./Value").InnerText.Equals("FlexGrid");
				}
			}
			return true;
		}
		#endregion
		#region Implementation of INodeGetDefaultValue.

		/// <summary>
		/// Column defaults are read from the referenced layout, and paging defaults are handed off.
		/// Every other name returns false with value set to null, meaning no default is supplied.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ColumnsExtraSmall":
					// The screen-size keys map one to one: xs, sm, md and lg feed ExtraSmall,
					// Small, Medium and Large.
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
				case "ScrollBar":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				default:
					break;
			}
			value = null;
			return false;
		}

		/// <summary>
		/// Returns 1 when there is no reference, no grid attribute or no matching Property. For
		/// example, if the Property named multi_columns_md has a Value of 3, then ColumnsMedium
		/// defaults to 3.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout != null)
			{
				string patternString;

				// Parses the same web form XML and nested attribute as
				// GetDynamicLayoutUsesResponsiveGrid, so both methods depend on that layout shape.
				patternString = DynamicLayout.Get().Parts.Get<WebFormPart>().EditableContent;
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(patternString);
				System.Xml.XmlAttribute patternAttribute = (System.Xml.XmlAttribute)doc.SelectSingleNode("//grid")?.Attributes?.GetNamedItem("PATTERN_ELEMENT_CUSTOM_PROPERTIES");
				if (patternAttribute == null)
					return 1;
				string patternString2 = patternAttribute.Value;
				XmlDocument docToGetPropertyEntries = new XmlDocument();
				docToGetPropertyEntries.LoadXml(patternString2);
				// The key is placed directly inside the XPath string literal. The callers pass
				// only the fixed multi_columns_* names.
				XmlNode columnsNode = docToGetPropertyEntries.SelectSingleNode("//Property/Name[text()='" + propName + "']");
				if (columnsNode != null)
				{
					// The Value text is parsed with int.Parse, which throws for text that is not
					// an integer.
					return int.Parse(columnsNode.ParentNode.SelectSingleNode("./Value").InnerText);
				}
			}
			return 1;
		}
		#endregion
	}
}
