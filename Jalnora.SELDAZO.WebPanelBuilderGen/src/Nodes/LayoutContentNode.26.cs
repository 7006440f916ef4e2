/*
 * Keeps the settings of a layout content designer node: a reference to a dynamic layout web panel,
 * paging options, data sources and column counts per screen size. Paging properties hand their
 * visibility and default rules to ContentPagePropertiesBasicFunctions. Column properties take
 * their visibility and defaults from the referenced web panel's form. Both private readers load
 * the WebFormPart code as XML, take the first grid element, and parse its
 * PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute as a second XML document. They then read a named
 * Property's Value, falling back to true or 1 when anything along that path is missing.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.DataTypes;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Generator;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Encoding;
using Artech.Common.Helpers.OS;
using Artech.Common.Helpers.Structure;
using Artech.Common.Integration;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CodeGeneration;
using Artech.Genexus.Common.Expressions.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.Web;
using Artech.Genexus.Common.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.ShapeTypes.Layout;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System;
using System.ComponentModel;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The attributes declare a protected variable and a protected custom control whose names come
	/// from the templates {InternalName}_SDT and {InternalName}_InvisibleControlsSection.
	/// </summary>
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Protected, "{InternalName}_SDT", true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Custom, ControlVisibilityType_Enum.Protected, "{InternalName}_InvisibleControlsSection", true)]
	internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Rows Per Page")]
		public int Page
		{
			get { return GetPropertyValue<int>(); }
			set { SetPropertyValue("Page", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Page")]
		public PagingMode PagingMode
		{
			get { return GetPropertyValue<PagingMode>(); }
			set { SetPropertyValue("PagingMode", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
		public ScrollBar ScrollBar
		{
			get { return GetPropertyValue<ScrollBar>(); }
			set { SetPropertyValue("ScrollBar", value); }
		}

		public string GetPagingMode()
		{
			// Infinite scrolling is reported only when Page is positive; for example, Page 0 with
			// PagingMode InfiniteScrolling still yields "OnePageAtATime".
			if (Page > 0 && PagingMode == PagingMode.InfiniteScrolling)
			{
				return "InfiniteScrolling";
			}

			return "OnePageAtATime";
		}

		public string GetScrollBar()
		{
			// Every ScrollBar value other than Form maps to "Grid".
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
			get { return GetPropertyValue<string>(); }
			set { SetPropertyValue("PageOptions", value); }
		}

		/// <summary>
		/// Get the parent node as a BaseGridNode, or null if it is not one.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return Parent as BaseGridNode;
		}

		public override string InternalCaption
		{
			get
			{
				// With a layout set, the caption becomes "Content (" plus the panel's
				// namespace-qualified name plus ")"; otherwise the base caption is kept.
				if (DynamicLayout != null)
				{
					return "Content (" + DynamicLayout.GetNamespaceQualifiedName(this.KB.DesignModel) + ")";
				}

				return base.InternalCaption;
			}
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Design)]
		[ReadOnly(true)]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>(); }
			set
			{
				SetPropertyValue("DynamicLayout", value);
				// DynamicLayout is stored first, and then the stored version number is reset to
				// -1.
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1); //force regeneration later
			}
		}

		[NodePropertyDefinition]
		public DynamicLayoutVariableSourceEnum DefaultSource
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>(); }
			set { SetPropertyValue("DefaultSource", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Transaction))]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>(); }
			set { SetPropertyValue("BaseTrn", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>(); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>(); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>(); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>(); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>(); }
			set { SetPropertyValue("DataProvider", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>(); }
			set { SetPropertyValue("BasedOnSDT", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<int>(); }
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The four paging properties share one rule set, and the four column properties share
			// another.
			switch (propertyName)
			{
				case "PageOptions":
				case "Page":
				case "PagingMode":
				case "ScrollBar":
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
				case "ColumnsExtraSmall":
					// Column counts are shown only when the referenced grid renders as FlexGrid,
					// or when no render setting can be found, since the helper then returns true.
					return this.GetDynamicLayoutUsesResponsiveGrid();
				case "BasedOnSDT":
					// The data source references are hidden whenever this node sits directly under
					// a LayoutGridNode.
					return !(Parent is LayoutGridNode);
				case "BaseTrn":
				case "DataProvider":
					return !(Parent is LayoutGridNode);
				case "LastDynamicLayoutStructureVersionNumber":
					// The version number is internal bookkeeping and is never shown in the
					// property grid.
					return false;
			}

			// Any name not listed, such as DynamicLayout or DefaultSource, is visible.
			return true;
		}

		private bool GetDynamicLayoutUsesResponsiveGrid()
		{
			string sflRender;

			if (DynamicLayout != null)
			{
				// Reads the form definition of the referenced web panel as raw XML text.
				WebFormPart part = DynamicLayout.GetObject(this.KB.DesignModel).Parts.Get<WebFormPart>();
				sflRender = part.Code;
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(sflRender);

				XmlAttribute customProps = null;

				// "//grid" returns only the first grid element in document order, so settings on
				// any later grid are ignored.
				var gridElem = doc.SelectSingleNode("//grid");
				if (gridElem != null)
				{
					customProps = gridElem.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				}

				if (customProps != null)
				{
					sflRender = customProps.Value;
					doc = new XmlDocument();
					// The attribute value is itself an XML document, so it is parsed separately
					// from the form XML.
					doc.LoadXml(sflRender);
					// Matches a Property whose Name child text is exactly "SflRender", then
					// compares the sibling Value text ordinally with "FlexGrid"; "flexgrid" would
					// give false.
					XmlNode node = doc.SelectSingleNode("//Property/Name[text()='SflRender']");
					if (node != null)
					{
						return node.ParentNode.SelectSingleNode("./Value").InnerText.Equals("FlexGrid");
					}
				}

			}
			// Reached when there is no layout, no grid, no custom properties attribute or no
			// SflRender property, so the column properties stay visible.
			return true; //just in case
		}

		/// <summary>
		/// Returns true with a value for the handled names; column defaults are read live from the
		/// referenced layout each time this is called.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			int numberOfColumns;

			switch (propertyName)
			{
				case "ColumnsMedium":
					// For example, ColumnsMedium looks up the property named "multi_columns_md" in
					// the grid's custom properties.
					numberOfColumns = this.GetColumnsForScreenSize("multi_columns_md");
					value = numberOfColumns;
					return true;
				case "ColumnsSmall":
					numberOfColumns = this.GetColumnsForScreenSize("multi_columns_sm");
					value = numberOfColumns;
					return true;
				case "ColumnsExtraSmall":
					numberOfColumns = this.GetColumnsForScreenSize("multi_columns_xs");
					value = numberOfColumns;
					return true;
				case "ColumnsLarge":
					numberOfColumns = this.GetColumnsForScreenSize("multi_columns_lg");
					value = numberOfColumns;
					return true;
				case "Page":
				case "PagingMode":
				case "ScrollBar":
				case "PageOptions":
					// Paging defaults are resolved by the shared helper through this node's
					// IContentPageProperties view.
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this as IContentPageProperties, out value);
			}

			// Names not handled here report no default and set value to null, as the out parameter
			// requires.
			value = null;
			return false;
		}

		/// <summary>
		/// Follows the same two-level XML lookup as GetDynamicLayoutUsesResponsiveGrid, but returns
		/// the named property's Value as an integer.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			string sflRender;

			if (DynamicLayout != null)
			{
				WebFormPart part = DynamicLayout.GetObject(this.KB.DesignModel).Parts.Get<WebFormPart>();
				sflRender = part.Code;
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(sflRender);

				XmlAttribute customProps = null;

				var gridElem = doc.SelectSingleNode("//grid");
				if (gridElem != null)
				{
					customProps = gridElem.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				}

				if (customProps != null)
				{
					sflRender = customProps.Value;
					doc = new XmlDocument();
					doc.LoadXml(sflRender);
					// The property name is inserted directly into the XPath literal, so it must
					// not contain a single quote.
					XmlNode node = doc.SelectSingleNode($"//Property/Name[text()='{propName}']");
					if (node != null)
					{
						// The Value text is converted with ToInt; for example, a stored "3" gives
						// three columns.
						return node.ParentNode.SelectSingleNode("./Value").InnerText.ToInt();
					}
				}

			}

			// Reached when the layout, grid, attribute or named property is missing, so the
			// default is a single column.
			return 1; //just in case
		}
	}
}
