/*
 * A designer node for a layout's content area that keeps its paging, scroll bar, dynamic layout,
 * column count and data source settings in the node's property bag through GetPropertyValue and
 * SetPropertyValue. The designer asks IsVisibleProperty and GetDefaultValue which properties to
 * show and what their defaults are. Paging settings are handed to
 * ContentPagePropertiesBasicFunctions in both hooks. The four column counts take their defaults
 * from GetColumnsForScreenSize and are shown only while GetDynamicLayoutUsesResponsiveGrid returns
 * true. Assigning DynamicLayout also resets LastDynamicLayoutStructureVersionNumber to -1.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), CaptionProperties = "DynamicLayout", InternalNameVisible = false, ManagesChildrenSet = true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.LocalToForm, "{InternalName}_SDT", true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.LocalLandmark, ControlVisibilityType_Enum.Private, "{InternalName}_InvisibleControlsSection", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Rows per page; GetPagingMode reports paging as one page at a time whenever this is zero
		/// or less.
		/// </summary>
		[	BaseDesignerNodeDefaultValueResolver(""),
			BaseDesignerNodeVisibleResolver(""),
			NodePropertyDefinition()]
		[Description("Rows Per Page")]
		public int Page
		{
			get { return GetPropertyValue<int>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		[	BaseDesignerNodeVisibleResolver("Page"),
			BaseDesignerNodeDefaultValueResolver(""),
			NodePropertyDefinition()]
		public PagingMode PagingMode
		{
			get { return GetPropertyValue<PagingMode>("PagingMode"); }
			set { SetPropertyValue("PagingMode", value); }
		}

		[	BaseDesignerNodeVisibleResolver("PagingMode"),
			BaseDesignerNodeDefaultValueResolver(""),
			NodePropertyDefinition()]
		public ScrollBar ScrollBar
		{
			get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
			set { SetPropertyValue("ScrollBar", value); }
		}

		/// <summary>
		/// Returns "InfiniteScrolling" only when Page is positive and PagingMode is
		/// InfiniteScrolling. For example, Page = 0 with InfiniteScrolling yields "OnePageAtATime".
		/// </summary>
		public string GetPagingMode()
		{
			if (Page > 0 && PagingMode == PagingMode.InfiniteScrolling)
			{
				return "InfiniteScrolling";
			}
			else
			{
				return "OnePageAtATime";
			}
		}

		/// <summary>
		/// Any ScrollBar value other than Form maps to "Grid".
		/// </summary>
		public string GetScrollBar()
		{
			if (ScrollBar == ScrollBar.Form)
			{
				return "Form";
			}
			else
			{
				return "Grid";
			}
		}

		[	BaseDesignerNodeDefaultValueResolver(""),
			BaseDesignerNodeVisibleResolver("Page:PagingMode"),
			NodePropertyDefinition()]
		public string PageOptions
		{
			get { return GetPropertyValue<string>("PageOptions"); }
			set { SetPropertyValue("PageOptions", value); }
		}

		public BaseGridNode GetParentBaseGridNode()
		{
			// Yields null when the parent is missing or is not a BaseGridNode.
			return GetParent() as BaseGridNode;
		}

		#region Properties of Dynamic Layouts
		public override string InternalCaption
		{
			get
			{
				// The layout name is resolved against this node's model; with no layout referenced
				// the base caption is used.
				return DynamicLayout != null
					? "Content (" + DynamicLayout.GetName(KBObject.Model) + ")"
					: (string)base.InternalCaption;
			}
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.Weak)]
		[ReadOnly(true)]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set
			{
				SetPropertyValue(nameof(DynamicLayout), value);
				// The -1 is written on every assignment, including null or the same reference
				// assigned again.
				SetPropertyValue(nameof(LastDynamicLayoutStructureVersionNumber), -1); // Force to check dynamic layout structure next time
			}
		}

		[NodePropertyDefinition()]
		public DynamicLayoutVariableSourceEnum DefaultSource
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
			set { SetPropertyValue("DefaultSource", value); }
		}

		/// <summary>
		/// Hidden by IsVisibleProperty when the parent is a LayoutGridNode; the same applies to
		/// DataProvider and BasedOnSDT.
		/// </summary>
		[
			NodePropertyDefinition,
			BaseDesignerNodeVisibleResolver("OnParentChange"),
			KBObjectReferenceSettings(typeof(Transaction))
		]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { SetPropertyValue("BaseTrn", value); }
		}

		/// <summary>
		/// Each column count gets its default from the layout's multi_columns_* setting through
		/// GetDefaultValue. It is shown only while the layout's grid is not rendered as a FlexGrid.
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
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		[	NodePropertyDefinition,
			BaseDesignerNodeVisibleResolver("OnParentChange"),
			KBObjectReferenceSettings(typeof(SDT))
		]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { SetPropertyValue("BasedOnSDT", value); }
		}

		/// <summary>
		/// IsVisibleProperty always hides this property from the designer.
		/// </summary>
		[	NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}
		#endregion

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "DataProvider":
				case "BaseTrn":
				case "BasedOnSDT":
					// These data source references are offered only when the node does not sit
					// directly under a LayoutGridNode.
					return !(GetParent() is LayoutGridNode);

				case "LastDynamicLayoutStructureVersionNumber":
					return false;

				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					return GetDynamicLayoutUsesResponsiveGrid();

				case "Page":
				case "PagingMode":
				case "ScrollBar":
				case "PageOptions":
					// The paging properties follow the shared rules for content page properties,
					// so they stay consistent with other nodes implementing
					// IContentPageProperties.
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);

				default:
					// Any property not listed is visible.
					return true;
			}
		}

		/// <summary>
		/// Loads the referenced web panel's form as XML, takes the first grid element and parses
		/// its PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute as a second XML document. It then looks
		/// for the Property whose Name is SflRender. Only a Value of exactly "FlexGrid" gives
		/// false; every other outcome gives true, including no layout, no grid, no attribute, no
		/// SflRender entry or a parse failure.
		/// </summary>
		private bool GetDynamicLayoutUsesResponsiveGrid()
		{
			if (DynamicLayout != null)
			{
				try
				{
				// A null anywhere along this resolve chain raises NullReferenceException, which is
				// swallowed so the method returns true.
				string WfContent = DynamicLayout.Resolve(KBObject.Model).Parts.Get<WebFormPart>().EditableContent;
				XmlDocument oXdvWfContent = new XmlDocument();
				oXdvWfContent.LoadXml(WfContent);
				XmlNode gridNode = oXdvWfContent.SelectSingleNode("//grid");
				// A missing grid element or attribute leaves this null, so the method ends with
				// true.
				XmlAttribute iVarUdpTarget = gridNode != null ? gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] : null;
				if (iVarUdpTarget != null)
				{
					XmlDocument customProperties = new XmlDocument();
					customProperties.LoadXml(iVarUdpTarget.Value);
					XmlNode propNmSflRender = customProperties.SelectSingleNode("//Property/Name[text()='SflRender']");
					if (propNmSflRender != null)
					{
						// A Property with no Value child makes this throw NullReferenceException,
						// which is also caught.
						string oVarVwStrucChk = propNmSflRender.ParentNode.SelectSingleNode("./Value").InnerText;
						// For example, a Value of "FlexGrid" returns false and hides the column
						// counts, while any other value returns true and shows them.
						return oVarVwStrucChk != "FlexGrid";
					}
				}
				}
				catch (System.NullReferenceException)
				{
				}
				catch (XmlException)
				{
				}
			}
			return true; // exception handling, when dynamic layout not properly setup
		}


		/// <summary>
		/// Returns true with a computed value for the column counts and the paging properties, and
		/// false with null for everything else. For the paging properties, both the value and the
		/// result come from ContentPagePropertiesBasicFunctions.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ColumnsExtraSmall":
					{
						// Each column property maps to its screen size key: xs, sm, md or lg.
						value = GetColumnsForScreenSize("multi_columns_xs");
						return true;
					}
				case "ColumnsSmall":
					{
						value = GetColumnsForScreenSize("multi_columns_sm");
						return true;
					}
				case "ColumnsMedium":
					{
						value = GetColumnsForScreenSize("multi_columns_md");
						return true;
					}
				case "ColumnsLarge":
					{
						value = GetColumnsForScreenSize("multi_columns_lg");
						return true;
					}
				case "Page":
				case "PagingMode":
				case "ScrollBar":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);

				default:
					// False with a null value tells the caller there is no computed default for
					// this property.
					value = null;
					return false;
			}
		}
	}
}
