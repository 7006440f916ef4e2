/*
 * A designer node that ties a referenced web panel layout to paging and responsive-column
 * settings, with every property kept in the node's property bag through GetPropertyValue and
 * SetPropertyValue. IsVisibleProperty and GetDefaultValue decide which properties show and what
 * they default to. For the four paging properties, both defer to
 * ContentPagePropertiesBasicFunctions. The column counts and the responsive check are read from
 * the grid custom properties in the XML source of the referenced panel's web form part. Assigning
 * DynamicLayout also resets the stored structure version number to -1.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Language.Parser;
using Artech.Core.UI.Services;
using Artech.Common.Helpers.Structure;
using Artech.Common.Events;
using Artech.Common.Queries.Language;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Common.Helpers.UI.PropertyDescriptors.ValueEditor;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Commands.Forms;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Forms;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Utils;
using LanviRa.Utils.Entities;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Descriptors;
using Jalnora.SELDAZO.Common.Descriptors;

using Resources=LanviRa.Resources;
using LayoutNodes = Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The control and variable definitions build their names from the node's internal name, so
	/// each node gets its own section and SDT variable.
	/// </summary>
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Section, ControlVisibilityType_Enum.OwnerAndChildren, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.OwnerAndChildren, "{InternalName}_SDT", true)]
	internal class LayoutContentNode : BaseDesignerNode, IDynamicMethodsGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, LayoutNodes.ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Rows per page; GetPagingMode counts any value of zero or less as not paged.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Rows Per Page")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		public int Page
		{
			get { return this.GetPropertyValue<int>("Page"); }
			set { this.SetPropertyValue("Page", value); }
		}


		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Page")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public PagingMode PagingMode
		{
			get { return this.GetPropertyValue<PagingMode>("PagingMode"); }
			set { this.SetPropertyValue("PagingMode", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ScrollBar ScrollBar
		{
			get { return this.GetPropertyValue<ScrollBar>("ScrollBar"); }
			set { this.SetPropertyValue("ScrollBar", value); }
		}

		/// <summary>
		/// Maps the paging settings to a mode name. InfiniteScrolling is returned only when Page is
		/// positive and PagingMode is InfiniteScrolling; for example, Page 0 with InfiniteScrolling
		/// still gives "OnePageAtATime".
		/// </summary>
		public String GetPagingMode() 
		{ 
			if (this.Page > 0 && this.PagingMode == PagingMode.InfiniteScrolling)
				return "InfiniteScrolling";
			else
				return "OnePageAtATime"; 
		}
		/// <summary>
		/// Only ScrollBar.Form yields "Form"; every other enum value falls through to "Grid".
		/// </summary>
		public String GetScrollBar() 
		{
			if (this.ScrollBar == ScrollBar.Form)
				return "Form";
			else
				return "Grid"; 
		}	

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PageOptions
		{
            get { return this.GetPropertyValue<string>("PageOptions"); }
			set { this.SetPropertyValue("PageOptions", value); }
		}

		/// <summary>
		/// Returns null when the parent is missing or is not a BaseGridNode.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return this.ParentNode as BaseGridNode;
		}

		public override string InternalCaption
		{
			get
			{
				// With a layout set, the caption shows its name, for example "Content (MyLayout)";
				// otherwise the base caption is used.
				if (this.DynamicLayout != null)
					return "Content (" + this.DynamicLayout.Name + ")";
				else
					return base.InternalCaption;
			}
		}

		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.Object)]
		[NodePropertyDefinition]
		[ReadOnly(true)]
		public KBObjectReference DynamicLayout
		{
			get { return this.GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set
			{
				this.SetPropertyValue<KBObjectReference>("DynamicLayout", value);
				// The version number is reset on every assignment, even when the same layout is
				// set again, so a version recorded for an earlier layout does not carry over.
				this.SetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		[NodePropertyDefinition]
		public DynamicLayoutVariableSourceEnum DefaultSource
		{
			get { return this.GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
			set { this.SetPropertyValue("DefaultSource", value); }
		}

		/// <summary>
		/// Hidden by IsVisibleProperty when the parent node is a LayoutGridNode, like DataProvider
		/// and BasedOnSDT.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Transaction))]		
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BaseTrn
		{
			get { return this.GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { this.SetPropertyValue<KBObjectReference>("BaseTrn", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			get { return this.GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { this.SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsSmall
		{
			get { return this.GetPropertyValue<int>("ColumnsSmall"); }
			set { this.SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsMedium
		{
			get { return this.GetPropertyValue<int>("ColumnsMedium"); }
			set { this.SetPropertyValue("ColumnsMedium", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsLarge
		{
			get { return this.GetPropertyValue<int>("ColumnsLarge"); }
			set { this.SetPropertyValue("ColumnsLarge", value); }
		}

		[NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(DataProvider))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference DataProvider
		{
			get { return this.GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { this.SetPropertyValue<KBObjectReference>("DataProvider", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference BasedOnSDT
		{
			get { return this.GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { this.SetPropertyValue<KBObjectReference>("BasedOnSDT", value); }
		}

		/// <summary>
		/// Always hidden in the property grid, since IsVisibleProperty returns false for it.
		/// </summary>
		[NodePropertyDefinition]		
		[BaseDesignerNodeVisibleResolver("")]
		public int LastDynamicLayoutStructureVersionNumber
		{
            get { return this.GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
            set { this.SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
        }

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "BaseTrn":
				case "BasedOnSDT":
				case "DataProvider":
					// These source properties are shown only when the node is not directly under a
					// LayoutGridNode.
					return !(this.ParentNode is LayoutGridNode);

				case "LastDynamicLayoutStructureVersionNumber":
					return false;

				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					// The column counts are shown only while the layout's grid renders as
					// FlexGrid, or when that cannot be determined.
					return GetDynamicLayoutUsesResponsiveGrid();

				case "Page":
				case "PagingMode":
				case "ScrollBar":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
			}

			return true;
		}

		/// <summary>
		/// Loads the layout's web form XML, finds the first grid element and parses its
		/// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute as a second XML document. It then checks
		/// whether the SflRender property's Value is "FlexGrid".
		/// </summary>
		private bool GetDynamicLayoutUsesResponsiveGrid()
		{
			if (this.DynamicLayout != null)
			{
				// The form part source is loaded from the referenced panel on each call; nothing
				// is cached between calls.
				string layoutSource = ((WebFormPart)this.DynamicLayout.Get().Parts.Get<WebFormPart>()).Source;
				XmlDocument layoutDoc = new XmlDocument();
				layoutDoc.LoadXml(layoutSource);
				XmlNode gridNode = layoutDoc.SelectSingleNode("//grid");
				// The custom properties are stored as escaped XML inside an attribute, so they
				// need their own XmlDocument.
				XmlAttribute customProperties = gridNode == null ? null : gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (customProperties != null)
				{
					XmlDocument propertiesDoc = new XmlDocument();
					propertiesDoc.LoadXml(customProperties.Value);
					// Matches a Name element whose text is exactly SflRender; its sibling Value
					// element holds the render type.
					XmlNode sflRenderNode = propertiesDoc.SelectSingleNode("//Property/Name[text()='SflRender']");
					if (sflRenderNode != null)
						return sflRenderNode.ParentNode.SelectSingleNode("./Value").InnerText == "FlexGrid";
				}
			}
			// Every case that cannot be resolved counts as responsive: no layout, no grid element,
			// no custom properties attribute, or no SflRender entry.
			return true;
		}

		/// <summary>
		/// Returns true with a computed value for the column and paging properties; for any other
		/// name it returns false with value null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ColumnsExtraSmall":
					// Each screen size reads its own key from the layout's grid custom properties,
					// here multi_columns_xs.
					value = this.GetColumnsForScreenSize("multi_columns_xs");
					return true;
				case "ColumnsSmall":
					value = this.GetColumnsForScreenSize("multi_columns_sm");
					return true;
				case "ColumnsMedium":
					value = this.GetColumnsForScreenSize("multi_columns_md");
					return true;
				case "ColumnsLarge":
					value = this.GetColumnsForScreenSize("multi_columns_lg");
					return true;
				case "Page":
				case "PagingMode":
				case "ScrollBar":
				case "PageOptions":
					// The paging defaults come from the shared helper, which is also given this
					// node as the IContentPageProperties source.
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				default:
					value = null;
					return false;
			}
		}

		#region Internal methods

		/// <summary>
		/// Uses the same lookup path as GetDynamicLayoutUsesResponsiveGrid, but parses the matched
		/// Value as an integer. For example, a Property with Name multi_columns_md and Value 3
		/// gives 3 for ColumnsMedium.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (this.DynamicLayout != null)
			{
				string layoutSource = ((WebFormPart)this.DynamicLayout.Get().Parts.Get<WebFormPart>()).Source;
				XmlDocument layoutDoc = new XmlDocument();
				layoutDoc.LoadXml(layoutSource);
				XmlNode gridNode = layoutDoc.SelectSingleNode("//grid");
				XmlAttribute customProperties = gridNode == null ? null : gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (customProperties != null)
				{
					XmlDocument propertiesDoc = new XmlDocument();
					propertiesDoc.LoadXml(customProperties.Value);
					// The name is spliced into the XPath text, so it must not contain a single
					// quote; the callers here pass fixed keys.
					XmlNode propertyNameNode = propertiesDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
					if (propertyNameNode != null)
						return int.Parse(propertyNameNode.ParentNode.SelectSingleNode("./Value").InnerText);
				}
			}
			// Falls back to one column when there is no layout, no grid custom properties, or no
			// entry for the key.
			return 1;
		}

		#endregion
	}
}
