/*
 * A designer node that stores a reference to a web panel used as dynamic layout content, along
 * with paging, data source and responsive column settings. Every property reads and writes a named
 * entry through GetPropertyValue and SetPropertyValue, so each string key must match its property
 * name. IsVisibleProperty and GetDefaultValue answer per-property questions by name. Paging
 * questions go to ContentPagePropertiesBasicFunctions. The four column counts are shown only while
 * the referenced layout's grid is rendered as FlexGrid or names no renderer.
 */
using System;
using System.Linq;
using System.Xml;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Layout;

using Artech.Common.Helpers.Language;
using Artech.Common.Helpers.Structure;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Projections;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;

using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands.UI.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Runtime;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Content node whose caption comes from the referenced dynamic layout and which manages its
	/// own children. The class attributes also declare an invisible controls section and an SDT
	/// variable, each named from the node's internal name.
	/// </summary>
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Invisible, ControlVisibilityType_Enum.None, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.None, "{InternalName}_SDT", true)]
	[Interop.NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[Interop.CustomCreationProcess(typeof(LayoutContentNodeCreationProcess))]
	class LayoutContentNode : BaseDesignerNode, ObjectDesigner.Commands.IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IAbstractWebFormGenerator, ILayoutContent, IDynamicVariablesGenerator, INodeIsVisibleProperty, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		// Paging
		[NodePropertyDefinition]
		[Interop.BaseDesignerNodeVisibleResolver("")]
		[Interop.BaseDesignerNodeDefaultValueResolver("")]
		[System.ComponentModel.Description("Rows Per Page")]
		public int Page
		{
			get { return GetPropertyValue<int>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		[NodePropertyDefinition]
		[Interop.BaseDesignerNodeDefaultValueResolver("")]
		[Interop.BaseDesignerNodeVisibleResolver("Page")]
		public PagingMode PagingMode
		{
			get { return GetPropertyValue<PagingMode>("PagingMode"); }
			set { SetPropertyValue("PagingMode", value); }
		}

		[NodePropertyDefinition]
		[Interop.BaseDesignerNodeVisibleResolver("PagingMode")]
		[Interop.BaseDesignerNodeDefaultValueResolver("")]
		public ScrollBar ScrollBar
		{
			get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
			set { SetPropertyValue("ScrollBar", value); }
		}

		/// <summary>
		/// Infinite scrolling is reported only when paging is on. For example, Page = 0 with
		/// PagingMode set to InfiniteScrolling still returns "OnePageAtATime".
		/// </summary>
		public string GetPagingMode()
		{
			if ((Page > 0) && (PagingMode == PagingMode.InfiniteScrolling))
				return "InfiniteScrolling";
			else
				return "OnePageAtATime";
		}

		/// <summary>
		/// Any ScrollBar value other than Form maps to "Grid", so only Form yields "Form".
		/// </summary>
		public string GetScrollBar()
		{
			if (ScrollBar != ScrollBar.Form)
			{
				return "Grid";
			}
			else
			{
				return "Form";
			}
		}

		[NodePropertyDefinition]
		[Interop.BaseDesignerNodeDefaultValueResolver("")]
		[Interop.BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		public string PageOptions
		{
			get { return GetPropertyValue<string>("PageOptions"); }
			set { SetPropertyValue("PageOptions", value); }
		}

		public BaseGridNode GetParentBaseGridNode()
		{
			// Returns null when the parent is not a BaseGridNode.
			return Parent as BaseGridNode;
		}

		public override string InternalCaption
		{
			get
			{
				string caption;
				// With a layout, the caption wraps the layout's design surface caption, so a
				// caption of "Customer" gives "Content (Customer)".
				if (DynamicLayout != null)
					caption = string.Concat("Content (", DynamicLayout.GetPart<DesignSurfacePart>(this).Caption, ")");
				else
					caption = (string)base.InternalCaption;

				return caption;
			}
		}

		[NodePropertyDefinition]
		[System.ComponentModel.ReadOnly(true)]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.Own)]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set
			{
				SetPropertyValue("DynamicLayout", value);
				// Assigning a layout, even the same one again, always resets the recorded
				// structure version to -1. This discards the version kept for the earlier layout.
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
		[Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { SetPropertyValue("BaseTrn", value); }
		}

		[NodePropertyDefinition]
		[Interop.BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[Interop.BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinition]
		[Interop.BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[Interop.BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinition]
		[Interop.BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[Interop.BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[NodePropertyDefinition]
		[Interop.BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[Interop.BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDT))]
		[Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { SetPropertyValue("BasedOnSDT", value); }
		}

		[NodePropertyDefinition]
		[Interop.BaseDesignerNodeVisibleResolver("")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				// Base transaction, SDT and data provider are hidden whenever the node sits
				// directly under a LayoutGridNode.
				case "BaseTrn":
				case "BasedOnSDT":
					return !(Parent is LayoutGridNode);
				case "DataProvider":
					return !(Parent is LayoutGridNode);
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					return GetDynamicLayoutUsesResponsiveGrid();
				case "Page":
				case "PagingMode":
				case "ScrollBar":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
				// This bookkeeping value is never shown to the user.
				case "LastDynamicLayoutStructureVersionNumber":
					return false;
			}
			// Any property not listed above is visible.
			return true;
		}

		/// <summary>
		/// Returns false only when the layout's first grid carries a SflRender custom property
		/// whose value is not exactly "FlexGrid". A missing layout, grid, attribute or property all
		/// count as responsive.
		/// </summary>
		private bool GetDynamicLayoutUsesResponsiveGrid()
		{
			if (DynamicLayout != null)
			{
				string layoutXml = DynamicLayout.GetPart<WebFormPart>(this, true).Source;
				XmlDocument xmlLayout = new XmlDocument();
				// With a null resolver, LoadXml resolves no external entities or DTDs while
				// parsing the layout source.
				xmlLayout.XmlResolver = null;
				xmlLayout.LoadXml(layoutXml);
				// ".//grid" picks the first grid element in document order. Any later grids are
				// ignored.
				XmlNode gridNode = xmlLayout.SelectSingleNode(".//grid");
				if (gridNode == null)
				{
					return true;
				}
				else
				{
					// The custom properties are stored as an XML string inside this attribute,
					// which is why the value is parsed a second time below.
					XmlAttribute xmlAttribute = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
					if (xmlAttribute != null)
					{
						string gridNodeContent = xmlAttribute.Value;
						XmlDocument xmlGridLayout = new XmlDocument();
						xmlGridLayout.XmlResolver = null;
						xmlGridLayout.LoadXml(gridNodeContent);
						// Finds the first Property whose Name text is SflRender. Its sibling Value
						// element holds the renderer alias.
						XmlNode customPropertyName = xmlGridLayout.SelectSingleNode("//Property/Name[text()='SflRender']");
						if (customPropertyName != null)
						{
							string rendererAlias = customPropertyName.ParentNode.SelectSingleNode("./Value").InnerText;
							// The comparison is ordinal and case-sensitive, so "flexgrid" returns
							// false.
							return string.Equals(rendererAlias, "FlexGrid");
						}
					}
				}
			}
			else
			{
				return true;
			}

			// This line is reached when a grid exists but has no custom properties attribute or no
			// SflRender entry.
			return true;
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Page":
				case "PagingMode":
				case "ScrollBar":
				case "PageOptions":
					// Paging defaults are delegated, and the delegate's return value says whether
					// a default exists.
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				case "ColumnsExtraSmall":
					// Each column count defaults to GetColumnsForScreenSize called with the key
					// for that screen size (xs, sm, md, lg). A default is always reported for
					// these four properties.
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
					// The out value must be assigned on every path. Unknown properties get null
					// and report false, meaning no default.
					value = null;
					break;
			}

			return false;
		}
	}
}
