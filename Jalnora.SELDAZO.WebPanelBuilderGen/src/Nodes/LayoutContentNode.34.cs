/*
 * A designer node for a layout content region. It stores its settings as named values in the
 * node's property bag and decides which of them the property grid shows and what their defaults
 * are. Paging settings (Page, PagingMode, ScrollBar, PageOptions) hand their visibility and
 * defaults to ContentPagePropertiesBasicFunctions. The four column-count settings are shown only
 * while the referenced dynamic layout web panel renders its grid as FlexGrid or gives no render
 * mode. Their defaults come from GetColumnsForScreenSize, with one key per screen size.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Common.Util;
using Artech.Core.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Misc;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.GXplorer.Common;
using Artech.Common.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Constants;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Contexts;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Architecture.UI.Designers;
using Jalnora.SELDAZO.Common.Properties;
using LanviRa.Resources;
using Artech.GXplorer.Common.Constants;
using SELDAZO.Packages.Editors.UI.Forms;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.Common.Controls.Dialogs;
using Artech.Common.Framework;
using SELDAZO.Packages.Editors.UI.Controls;
using Jalnora.SELDAZO.Common.Controls.Templates;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.PublicOutput, "{InternalName}_SDT", true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.HiddenPrivate, "{InternalName}_InvisibleControlsSection", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Row count per page. Page must be greater than zero for GetPagingMode to report infinite
		/// scrolling. Like every property here, it is stored under a string key that must match the
		/// name used in IsVisibleProperty and GetDefaultValue.
		/// </summary>
		[Description("Rows Per Page")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("")]
		public int Page
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<int>("Page");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Page", value);
			}
		}

		/// <summary>
		/// The visibility resolver names Page, so the grid re-checks whether this property is
		/// visible when Page changes.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Page")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public PagingMode PagingMode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<PagingMode>("PagingMode");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("PagingMode", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ScrollBar ScrollBar
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<ScrollBar>("ScrollBar");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("ScrollBar", value);
			}
		}

		/// <summary>
		/// Turns the paging settings into the mode name. InfiniteScrolling needs both a positive
		/// Page and PagingMode set to InfiniteScrolling. For example, Page = 0 with
		/// InfiniteScrolling still gives "OnePageAtATime".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetPagingMode()
		{
			if (Page > 0 && PagingMode == PagingMode.InfiniteScrolling)
			{
				return "InfiniteScrolling";
			}
			return "OnePageAtATime";
		}

		/// <summary>
		/// Only ScrollBar.Form gives "Form". Every other enum value, including any added later,
		/// falls back to "Grid".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetScrollBar()
		{
			if (ScrollBar == ScrollBar.Form)
			{
				return "Form";
			}
			return "Grid";
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PageOptions
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<string>("PageOptions");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("PageOptions", value);
			}
		}

		/// <summary>
		/// Returns null when the parent is missing or is not a BaseGridNode, so callers must check
		/// the result.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BaseGridNode GetParentBaseGridNode()
		{
			return Parent as BaseGridNode;
		}

		/// <summary>
		/// With a dynamic layout set, the caption becomes "Content (" plus the name that Connector
		/// gives for the layout in the node's knowledge base, plus ")". With no layout, the base
		/// caption is used.
		/// </summary>
		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (DynamicLayout != null)
				{
					return "Content (" + Connector.GetDynamicLayout(DynamicLayout, KbIntegration.GetKnowledgeBaseFromNode(this)) + ")";
				}
				return base.InternalCaption;
			}
		}

		/// <summary>
		/// Read-only in the grid. The reference is declared as an always-depends-on reference to a
		/// WebPanel.
		/// </summary>
		[ReadOnly(true)]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.AlwaysDependsOn)]
		[NodePropertyDefinition]
		public KBObjectReference DynamicLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<KBObjectReference>("DynamicLayout");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("DynamicLayout", value);
				// Resets the stored structure version to -1 on every assignment, even when the
				// same reference is set again. This keeps the version recorded for an earlier
				// layout from being taken as the version of the new one.
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		[NodePropertyDefinition]
		public DynamicLayoutVariableSourceEnum DefaultSource
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("DefaultSource", value);
			}
		}

		/// <summary>
		/// Visibility is re-checked when the parent changes, because IsVisibleProperty hides this
		/// property under a LayoutGridNode. DataProvider and BasedOnSDT work the same way.
		/// </summary>
		[KBObjectReferenceSettings(typeof(Transaction))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public KBObjectReference BaseTrn
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<KBObjectReference>("BaseTrn");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("BaseTrn", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<int>("ColumnsExtraSmall");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("ColumnsExtraSmall", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<int>("ColumnsSmall");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("ColumnsSmall", value);
			}
		}

		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[NodePropertyDefinition]
		public int ColumnsMedium
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<int>("ColumnsMedium");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("ColumnsMedium", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsLarge
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<int>("ColumnsLarge");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("ColumnsLarge", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		public KBObjectReference DataProvider
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<KBObjectReference>("DataProvider");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("DataProvider", value);
			}
		}

		[KBObjectReferenceSettings(typeof(SDT))]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BasedOnSDT
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<KBObjectReference>("BasedOnSDT");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("BasedOnSDT", value);
			}
		}

		/// <summary>
		/// Written by the DynamicLayout setter and never shown: IsVisibleProperty always returns
		/// false for it.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value);
			}
		}

		/// <summary>
		/// Picks each property's visibility by its name string, so renaming a property without
		/// updating these cases silently falls through to the default.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
			case "ColumnsExtraSmall":
			case "ColumnsSmall":
			case "ColumnsMedium":
			case "ColumnsLarge":
				// The column counts matter only for a responsive grid, so they follow the layout's
				// render mode.
				return GetDynamicLayoutUsesResponsiveGrid();
			case "BaseTrn":
			case "DataProvider":
			case "BasedOnSDT":
				// Data source references are hidden when the parent is a LayoutGridNode. Under any
				// other parent, or none, they are shown.
				return !(Parent is LayoutGridNode);
			case "Page":
			case "PagingMode":
			case "ScrollBar":
			case "PageOptions":
				return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
			case "LastDynamicLayoutStructureVersionNumber":
				return false;
			// Properties not listed, such as DynamicLayout and DefaultSource, are always visible.
			default:
				return true;
			}
		}

		/// <summary>
		/// Reads the referenced web panel's web form XML and checks whether its grid renders as
		/// FlexGrid. It returns true when there is no layout, no grid element, no custom-properties
		/// attribute or no SflRender property. It returns false only when SflRender is present with
		/// a value other than "FlexGrid". LoadXml throws XmlException on malformed content, and the
		/// exception reaches the caller, so showing the property grid can fail.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool GetDynamicLayoutUsesResponsiveGrid()
		{
			if (DynamicLayout != null)
			{
				KBObject dynamicLayoutObject = DynamicLayout.GetKBObject(KbIntegration.GetKnowledgeBaseFromNode(this).DesignModel);
				string layoutContent = dynamicLayoutObject.Parts.Get<WebFormPart>().EditableContent;
				XmlDocument layoutDocument = new XmlDocument();
				layoutDocument.LoadXml(layoutContent);
				// "//grid" takes the first grid element in document order. The null-conditional
				// returns null when the layout has no grid, which leads to the true result.
				XmlAttribute xmlAttribute = layoutDocument.SelectSingleNode("//grid")?.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (xmlAttribute != null)
				{
					string code = xmlAttribute.Value;
					XmlDocument xmlDocument = new XmlDocument();
					// The attribute holds a second XML document with the custom properties, so it
					// is parsed again on its own.
					xmlDocument.LoadXml(code);
					// For example, a Property with Name "SflRender" and Value "FlexGrid" gives
					// true, while Value "Table" gives false.
					XmlNode xmlNode = xmlDocument.SelectSingleNode("//Property/Name[text()='SflRender']");
					if (xmlNode != null)
					{
						return xmlNode.ParentNode.SelectSingleNode("./Value").InnerText == "FlexGrid";
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Returns true when it supplies a default in value. For any other name it returns false
		/// with value set to null, leaving the default to the framework.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
			case "Page":
			case "PagingMode":
			case "ScrollBar":
			case "PageOptions":
				return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
			// Each column count reads its own screen-size key, so the four defaults can differ.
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
