/*
 * A designer node for a content section that points at a web panel layout and keeps each setting
 * in the node's property store under the property's own name. The visibility and default-value
 * callbacks switch on those names. The four column counts show only when the referenced web
 * panel's web form grid renders as FlexGrid or names no renderer. The paging and scroll settings
 * hand both visibility and defaults to ContentPagePropertiesBasicFunctions. Changing the
 * referenced layout also resets the stored structure version number.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.PropertiesDataProviders;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using System.ComponentModel;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Drawing.Design;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The control and variable definitions carry an {InternalName} placeholder, so every node gets
	/// its own block and variable name.
	/// </summary>
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible=false, CaptionProperties="DynamicLayout", ManagesChildrenSet=true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Block,ControlVisibilityType_Enum.Visible,"{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable",VariableVisibilityType_Enum.VisibleGeneration,"{InternalName}_SDT",true)]
	internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// The rows-per-page count also gates GetPagingMode: infinite scrolling is reported only
		/// while it is above zero.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Rows Per Page")]
		[BaseDesignerNodeVisibleResolver("")]
		public int Page
		{
			get { return GetPropertyValue<int>("Page"); }
			set { SetPropertyValue("Page", value); }
		}
		#region IContentPageProperties Members

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Page")]
		public PagingMode PagingMode
		{
			get { return GetPropertyValue<PagingMode>("PagingMode"); }
			set { SetPropertyValue("PagingMode", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		public ScrollBar ScrollBar
		{
			get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
			set { SetPropertyValue("ScrollBar", value); }
		}
		/// <summary>
		/// Returns the paging mode's name, falling back to OnePageAtATime unless both conditions
		/// hold. For example, Page 0 with InfiniteScrolling stored yields "OnePageAtATime".
		/// </summary>
		public string GetPagingMode()
		{
			if (Page > 0 && PagingMode == PagingMode.InfiniteScrolling)
				return PagingMode.InfiniteScrolling.ToString();
			else
				return PagingMode.OnePageAtATime.ToString();
		}

		/// <summary>
		/// Every ScrollBar value other than Form is reported as Grid.
		/// </summary>
		public string GetScrollBar()
		{
			if (ScrollBar == ScrollBar.Form)
				return ScrollBar.Form.ToString();
			else
				return ScrollBar.Grid.ToString();
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("Page:PagingMode")]
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		public string PageOptions
		{
			get { return GetPropertyValue<string>("PageOptions"); }
			set { SetPropertyValue("PageOptions", value); }
		}

		#endregion

		public BaseGridNode GetParentBaseGridNode()
		{
			// Gives null when the parent is not a BaseGridNode, because the code uses an "as"
			// cast.
			return this.ParentNode as BaseGridNode;
		}

		public override string InternalCaption
		{
			get	
			{
				if (DynamicLayout != null)
				{
					// Reads the layout name from the web form part of the referenced object, e.g.
					// "Content (MyLayout)".
					return "Content (" + DynamicLayout.GetParts<WebFormPart>().Get<WebFormPart>().LayoutName + ")";
				}
				else
					return base.InternalCaption;
			}
		}

		/// <summary>
		/// Shown read-only in the property grid and declared as a weak reference to a WebPanel.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences=Udm.Framework.References.ReferenceType.Weak)]
		[ReadOnly(true)]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set 
			{ 
				SetPropertyValue("DynamicLayout", value);
				// The stored structure version belonged to the previously referenced layout, so it
				// is reset to -1 whenever the reference changes.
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
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Transaction))]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { SetPropertyValue("BaseTrn", value); }
		}

		/// <summary>
		/// Each column count is visible and defaulted only through the DynamicLayout-driven
		/// callbacks further down.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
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
		/// Kept for bookkeeping only; IsVisibleProperty always hides it.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public int LastDynamicLayoutStructureVersionNumber {
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}

		/// <summary>
		/// Any property name not listed in the switch is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					return GetDynamicLayoutUsesResponsiveGrid();

				case "BaseTrn":
				case "BasedOnSDT":
				case "DataProvider":
					// Data source references are hidden when the parent is a LayoutGridNode and
					// shown under any other parent.
					return !(this.ParentNode is LayoutGridNode);
				case "LastDynamicLayoutStructureVersionNumber":
					return false;

				case "Page":
				case "PagingMode":
				case "PageOptions":
				case "ScrollBar":
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
			}
			return true;
		}

		/// <summary>
		/// Walks the referenced web form XML to decide whether column counts apply. It answers true
		/// when there is no layout, no grid element, no custom-properties attribute, or no
		/// SflRender entry. Only an SflRender entry whose value is something other than "FlexGrid"
		/// gives false.
		/// </summary>
		private bool GetDynamicLayoutUsesResponsiveGrid()
		{
			if (this.DynamicLayout != null)
			{
				string webForm = this.DynamicLayout.GetParts<WebFormPart>().Get<WebFormPart>().Source;
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				// LoadXml throws on malformed source, and nothing here catches it, so the caller
				// of IsVisibleProperty sees the exception.
				doc.LoadXml(webForm);
				// Only the first grid element in the document is examined, wherever it sits.
				System.Xml.XmlNode gridNode = doc.SelectSingleNode("//grid");
				if (gridNode == null)
				{
					return true;
				}
				else
				{
					// The attribute's value is itself an XML document, so it is parsed a second
					// time below.
					System.Xml.XmlAttribute customProperties = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
					if (customProperties == null)
						return true;
					else
					{
						string customPropertiesForGrid = customProperties.Value;
						System.Xml.XmlDocument customPropertiesDoc = new System.Xml.XmlDocument();
						customPropertiesDoc.LoadXml(customPropertiesForGrid);
						// Matches the Name element whose text is SflRender; its value is taken
						// from the next sibling element.
						System.Xml.XmlNode formFactorNode = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='SflRender']");

						if (formFactorNode == null)
							return true; //To maintain backward compatibility if contentPage is inside a Webpanel with PATTERN_ELEMENT_CUSTOM_PROPERTIES but no broken grid
						else
							return formFactorNode.NextSibling.InnerText == "FlexGrid";
					}
				}
			}
			else
				return true;
		}

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Supplies defaults for the column counts and returns true, delegates the paging group,
		/// and returns false with a null value for every other name.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ColumnsExtraSmall":
					// Each screen size passes its own key, from xs through lg, to
					// GetColumnsForScreenSize.
					value = GetColumnsForScreenSize("multi_columns_xs");
					break;
				case "ColumnsSmall":
					value = GetColumnsForScreenSize("multi_columns_sm");
					break;
				case "ColumnsMedium":
					value = GetColumnsForScreenSize("multi_columns_md");
					break;
				case "ColumnsLarge":
					value = GetColumnsForScreenSize("multi_columns_lg");
					break;

				case "Page":
				case "PagingMode":
				case "PageOptions":
				case "ScrollBar":
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);

				default:
					value = null;
					return false;
			}

			// Reached only by the four column cases, which break out of the switch after setting
			// value.
			return true;
		}

		#endregion
	}
}
