/*
 * A designer node for a content area whose layout comes from a referenced web panel. It exposes
 * paging, scroll bar, per-screen-size column counts and data-source references as node properties,
 * each read and written through the base node's property store by name. Visibility and defaults
 * are decided per property name by the IsVisibleProperty and GetDefaultValue switches. The column
 * defaults and the responsive-grid check both parse the referenced panel's web form XML. In each,
 * the grid's custom-properties attribute is parsed as a second XML document to find one named
 * Property.
 */
using System;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.ComponentModel;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers;
using Artech.Common.Helpers.TFS;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts;
using Artech.Core.UI.Framework.Forms;
using Artech.Genexus.Common.Parts.MultiForm;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.UI.Framework.Forms;
using Artech.Architecture.Common.Interfaces;
using Artech.Architecture.Common.Framework.Commands;
using Artech.Genexus.Common.Parts.UI;
using Artech.Common.Helpers.GxPlugin;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The section control and SDT variable declarations build their names from the {InternalName}
	/// placeholder plus a fixed suffix.
	/// </summary>
	[NodeDefinition("LayoutContent",false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible=false,CaptionProperties="DynamicLayout", ManagesChildrenSet = true )]	
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Section, ControlVisibilityType_Enum.ANY, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.ANY, "{InternalName}_SDT", true)] 
	class LayoutContentNode : BaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{

		/// <summary>
		/// Rows per page; a value of 0 or less makes GetPagingMode report one page at a time
		/// whatever PagingMode holds.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Description("Rows Per Page")]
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

		/// <summary>
		/// Both conditions must hold to get "InfiniteScrolling": Page 0 with PagingMode
		/// InfiniteScrolling still yields "OnePageAtATime", as does Page 20 with any other mode.
		/// </summary>
		public string GetPagingMode()
		{
			if  ( ( Page > 0 ) &&  ( PagingMode == PagingMode.InfiniteScrolling  )  )
			{ 
				return "InfiniteScrolling";
			}
			else
			{ 
				return "OnePageAtATime";
			}
		} 

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ScrollBar ScrollBar
		{
			get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
			set { SetPropertyValue("ScrollBar", value); }
		}

		/// <summary>
		/// Only ScrollBar.Form maps to "Form"; every other enum value falls through to "Grid".
		/// </summary>
		public string GetScrollBar()
		{
			if  ( ScrollBar == ScrollBar.Form  )
			{ 
				return "Form";
			}
			else
			{ 
				return "Grid";
			}
		} 

		/// <summary>
		/// The visibility resolver names both Page and PagingMode, so this property's visibility is
		/// tied to both.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PageOptions
		{
			get { return GetPropertyValue<string>("PageOptions"); }
			set { SetPropertyValue("PageOptions", value); }
		}


		/// <summary>
		/// Returns null when the parent node is not a BaseGridNode, so callers must check before
		/// use.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return this.GetParent() as BaseGridNode;
		}

		public override string InternalCaption
		{
			get
			{
				// With a layout set, the caption shows the referenced panel's PageTitle property,
				// e.g. "Content (Customers)"; otherwise the base caption is used.
				if  ( DynamicLayout != null  )
				{ 
					return "Content (" + DynamicLayout.GetPropertyValue(Properties.WebPanel.PageTitle) + ")";
				}
				else
				{ 
					return base.InternalCaption;
				}
			} 
		}

		/// <summary>
		/// Read-only in the property grid and declared with NoReference, so the link to the web
		/// panel adds no object reference.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.NoReference)]
		[ReadOnly(true)]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set { SetPropertyValue("DynamicLayout", value); 
			// Every assignment, even of the same reference, resets the stored structure version
			// number to -1.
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

		/// <summary>
		/// The column properties use DynamicLayout for both visibility and defaults, because their
		/// defaults are read from that panel's form.
		/// </summary>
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
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference DataProvider 
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { SetPropertyValue("BasedOnSDT", value); }
		}

		/// <summary>
		/// Kept as a node property but always hidden by IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<Int32>("LastDynamicLayoutStructureVersionNumber"); }
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}

		

		/// <summary>
		/// Paging properties defer to the shared content-layout helper. Column counts show only for
		/// a responsive grid. Data sources are hidden under a LayoutGridNode parent. Names not
		/// listed here are visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{

			switch ( propertyName )
			{
				case "PagingMode":
				case "Page":
				case "ScrollBar":
				case "PageOptions":
					return IsVisibleProperty_CommonToAllWebPanelContentLayout(propertyName, this);				
				
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
				case "ColumnsExtraSmall":
					// Reparses the layout's form XML on every query for any of these four names.
					return GetDynamicLayoutUsesResponsiveGrid();
				case "DataProvider":
					return !(this.GetParent() is LayoutGridNode);

				case "BaseTrn":
				case "BasedOnSDT":
					return !(this.GetParent() is LayoutGridNode);

				case "LastDynamicLayoutStructureVersionNumber": 
					return false;
			}
			return true;
		}

		/// <summary>
		/// Answers whether the layout's grid renders as FlexGrid, which is what makes the
		/// column-count properties meaningful.
		/// </summary>
		private bool GetDynamicLayoutUsesResponsiveGrid()
		{
			string sTemplateXml;
			XmlAttribute attr = null;

			if ((DynamicLayout != null))
			{
				sTemplateXml = (string)(DynamicLayout.GetPart<WebFormPart>().Value);
			}
			else
			{
				// With no layout referenced the method answers true, so the column properties stay
				// visible.
				return true;
			}

			XmlDocument iDoc = new XmlDocument();
			iDoc.LoadXml(sTemplateXml);
			// SelectSingleNode takes the first grid element in document order; its
			// custom-properties attribute holds a nested XML document of Property/Name/Value
			// entries.
			attr = (XmlAttribute)iDoc.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

			if (attr == null)
			{
				// A grid without custom properties is treated as responsive.
				return true;
			}

			string sPropertiesXml = attr.Value;

			XmlDocument propertiesDoc = new XmlDocument();
			propertiesDoc.LoadXml(sPropertiesXml);
			// Finds the Name element whose text is exactly SflRender, then reads the sibling Value
			// of its parent Property.
			XmlNode node = propertiesDoc.SelectSingleNode("//Property/Name[text()='SflRender']");
			if (node != null)
			{
				// The comparison is an exact, case-sensitive string match against "FlexGrid".
				return (node.ParentNode.SelectSingleNode("./Value").InnerText == "FlexGrid");
			}
			return true;
		}

		/// <summary>
		/// Returns true with a value for the names it handles; any other name sets value to null
		/// and returns false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "PagingMode":
				case "Page":
				case "ScrollBar":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				case "ColumnsSmall":
					// Each screen size reads its own custom property: xs, sm, md and lg suffixes
					// on multi_columns_.
					value = GetColumnsForScreenSize("multi_columns_sm"); ;
					return true;
				case "ColumnsMedium":
					value = GetColumnsForScreenSize("multi_columns_md"); ;
					return true;
				case "ColumnsLarge":
					value = GetColumnsForScreenSize("multi_columns_lg"); ;
					return true;
				case "ColumnsExtraSmall":
					value = GetColumnsForScreenSize("multi_columns_xs"); ;
					return true;
			}

			value = null;
			return false;
		}

		/// <summary>
		/// Reads a column count from the same nested properties XML used by the responsive-grid
		/// check; a missing layout, attribute or property gives 1.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			string sTemplateXml;
			XmlAttribute attr = null;

			if ((DynamicLayout != null))
			{
				sTemplateXml = (string)(DynamicLayout.GetPart<WebFormPart>().Value);
			}
			else
			{
				return 1;
			}

			XmlDocument iDoc = new XmlDocument();
			iDoc.LoadXml(sTemplateXml);
			attr = (XmlAttribute)iDoc.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

			if (attr == null)
			{
				return 1;
			}

			XmlDocument propertiesDoc = new XmlDocument();
			propertiesDoc.LoadXml(attr.Value);
			// The property name is concatenated into the XPath; callers here pass only fixed
			// literals.
			XmlNode node = propertiesDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
			if (node != null)
			{
				// A Value of "3" yields 3; text that is not an integer makes Convert.ToInt32 throw
				// a FormatException.
				return Convert.ToInt32(node.ParentNode.SelectSingleNode("./Value").InnerText);
			}
			// A property absent from the grid's custom properties defaults to a single column.
			return 1;
		}
	}
}
