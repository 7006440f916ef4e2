/*
 * Stores a designer node's settings in a property bag through GetPropertyValue and
 * SetPropertyValue: a web panel used as the dynamic layout, transaction, data provider and SDT
 * references, paging settings and column counts per screen size. IsVisibleProperty and
 * GetDefaultValue answer per property name whether the designer shows a property and what default
 * it gets. The four column counts are shown when the layout's grid is set to FlexGrid rendering,
 * or when no such setting can be read. The paging group defers to
 * ContentPagePropertiesBasicFunctions for both answers. Assigning DynamicLayout also resets the
 * stored structure version number to -1.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;

using Artech.Common.Helpers.Encoding;
using Artech.Common.Helpers.Structure;
using Artech.Common.Util;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Enums;
using Jalnora.SELDAZO.LanviRa.BaseComponent;
using Jalnora.SELDAZO.LanviRa.Data;
using Jalnora.SELDAZO.LanviRa.Providers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Refactor;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Producers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.MethodDependItem, "{InternalName}_SDT", true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.GroupDiv, ControlVisibilityType_Enum.Hidden, "{InternalName}_InvisibleControlsSection", true)]
	[CustomCreationProcess(typeof(LayoutContentNodeCreationProcess))]
	internal partial class LayoutContentNode : BaseDesignerNode, ILayoutContent, IGetCommands, INodeIsVisibleProperty, IContentPageProperties, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, ICanDeleteChildNode, INodeGetDefaultValue
	{
		#region Properties

		/// <summary>
		/// Rows per page; GetPagingMode treats zero or a negative value as no paging, whatever
		/// PagingMode holds.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Rows Per Page")]
		public int Page
		{
			get { return GetPropertyValue<int>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Page")]
		public PagingMode PagingMode
		{
			get { return GetPropertyValue<PagingMode>("PagingMode"); }
			set { SetPropertyValue("PagingMode", value); }
		}

		/// <summary>
		/// Yields InfiniteScrolling only when Page is positive and that mode is chosen; for
		/// example, Page 0 with InfiniteScrolling still returns "OnePageAtATime".
		/// </summary>
		public string GetPagingMode()
		{
			if (Page > 0 && PagingMode == PagingMode.InfiniteScrolling)
			{
				return PagingMode.InfiniteScrolling.ToString();
			}
			else
			{
				return PagingMode.OnePageAtATime.ToString();
			}
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
		public ScrollBar ScrollBar
		{
			get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
			set { SetPropertyValue("ScrollBar", value); }
		}

		/// <summary>
		/// Any value other than Form is reported as Grid, so only these two names ever come out of
		/// this method.
		/// </summary>
		public string GetScrollBar()
		{
			if (ScrollBar != ScrollBar.Form)
			{
				return ScrollBar.Grid.ToString();
			}
			else
			{
				return ScrollBar.Form.ToString();
			}
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PageOptions
		{
			get { return GetPropertyValue<string>("PageOptions"); }
			set { SetPropertyValue("PageOptions", value); }
		}

		/// <summary>
		/// Null when the parent node is not a BaseGridNode, since the cast uses "as".
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return this.ParentNode as BaseGridNode;
		}
		#endregion

		/// <summary>
		/// Once a layout is set, the caption carries the layout's display key, taken against the
		/// table list of the transaction level node.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (DynamicLayout == null)
				{
					return base.InternalCaption;
				}
				else
				{
					return "Content (" + DynamicLayout.DisplayKey(this.TransactionLevelNode.TablesList) + ")";
				}
			}
		}

		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.WeakExternal)]
		[NodePropertyDefinition()]
		[ReadOnly(true)]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set 
			{ 
				SetPropertyValue("DynamicLayout", value); 
				// Every assignment, even of the same reference, writes -1 here, so a version
				// number recorded for the previous layout does not carry over.
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		[NodePropertyDefinition()]
		public DynamicLayoutVariableSourceEnum DefaultSource
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
			set { SetPropertyValue("DefaultSource", value); }
		}

		[KBObjectReferenceSettings(typeof(Transaction))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { SetPropertyValue("BaseTrn", value); }
		}

		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[NodePropertyDefinition()]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[NodePropertyDefinition()]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[NodePropertyDefinition()]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[NodePropertyDefinition()]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		[KBObjectReferenceSettings(typeof(DataProvider))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		[KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { SetPropertyValue("BasedOnSDT", value); }
		}

		/// <summary>
		/// Kept in the bag but never shown, because IsVisibleProperty returns false for this name.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}

		/// <summary>
		/// Property names not listed in the switch fall through to the final return and are
		/// visible.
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
					// These three source references are hidden whenever the direct parent is a
					// LayoutGridNode and shown under any other parent.
					return !(this.ParentNode is LayoutGridNode);

				case "LastDynamicLayoutStructureVersionNumber":
					return false;

				case "Page":
				case "PagingMode":
				case "ScrollBar":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.SetVisibleFor_PagingPropertiesIfWebFormSupportsGridPaging(propertyName, this);
			}
			return true;
		}

		/// <summary>
		/// Reads the layout web panel's form XML, takes its grid element, parses that element's
		/// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute as a second XML document and looks for a
		/// Property whose Name is SflRender.
		/// </summary>
		private bool GetDynamicLayoutUsesResponsiveGrid()
		{
			string layout = null;
			if (DynamicLayout != null)
			{
				KBObject layoutObject = DynamicLayout.GetKBObject(this.KBObject.Model);
				if (layoutObject == null)
				{
					// A layout reference is set but does not resolve in this node's model, so the
					// column counts stay visible.
					return true;
				}
				layout = layoutObject.Parts.Get<WebFormPart>().EditableContent;
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(layout);
				// The "//grid" query returns the first grid element anywhere in the form; any
				// later grids are not examined.
				var nodeGrid = xmlDoc.SelectSingleNode("//grid");
				XmlAttribute customProperties = null;
				if (nodeGrid != null)
				{
					customProperties = nodeGrid.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				}
				if (customProperties != null)
				{
					string customPropertiesValue = customProperties.Value;

					XmlDocument xmlDocCustomProperties = new XmlDocument();
					xmlDocCustomProperties.LoadXml(customPropertiesValue);
					// Matches a Name element whose text is exactly SflRender; its parent Property
					// element holds the Value read below.
					var node = xmlDocCustomProperties.SelectSingleNode("//Property/Name[text()='SflRender']");
					if (node != null)
					{
						// Uses an ordinal, case-sensitive comparison, so only a Value of exactly
						// "FlexGrid" keeps the counts visible; "flexgrid" or any other renderer
						// hides them.
						return node.ParentNode.SelectSingleNode("./Value").InnerText.Equals("FlexGrid");
					}
				}
			}
			// Every case without a usable setting shows the column counts: no layout selected or
			// found, no grid element, no custom-properties attribute, or no SflRender entry.
			return true;
		}

		/// <summary>
		/// Returns true with a value when a default is supplied here; for any other name it sets
		/// value to null and returns false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ColumnsExtraSmall":
					// Each screen size passes its own key to GetColumnsForScreenSize: xs for extra
					// small, then sm, md and lg.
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
					// The paging group delegates both the out value and the returned flag, so
					// whether a default exists is decided there.
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);

				default:
					value = null;
					return false;
			}
		}
	}
}
