/*
 * Turns a group of filter child nodes into a panel layout fragment and generated event code,
 * driven by VisualizationMode. GetLayout dispatches on the mode: Native is rejected, FixedPosition
 * fills a cloned top-filters template from layoutRoot, and OnDemand fills a cloned on-demand
 * template, wraps it in a sized canvas item and adds a full-screen modal background item. The
 * generated events emit Composite blocks that toggle the modal background and container table. In
 * OnDemand mode they copy each filter child's FilterVariable into TempFilterVariable when the
 * popup opens and copy it back on refresh, so popup edits apply only when the user searches.
 * Validation warns when non-native filter variables are absent from the panel's rules and rejects
 * Native mode with more than one child.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;

using Artech.Architecture.BL.Framework;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Localization;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Classes.Properties;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Strings;
using Artech.Common.Location;
using Artech.Core.UI.Forms;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.BL.GXUpgradeData;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Parsers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.BL;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.UISettingsForms;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Export;
using Artech.Udm.Framework.Navigation;
using Artech.Udm.Framework.Utils;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.UDMBL;
using LanviRa.Utils.Utility;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// Every MethodDef and ControlDef name pattern embeds {InternalName}, so each Filters node on a
	// panel gets its own events and controls. The generator methods below resolve them by the
	// first argument, as in GetControlNameFromId("ModalBackground").
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]

	#region Method generation definitions
	[MethodDef("ModalTap", MethodType_Enum.Utility, MethodVisibilityType_Enum.Private, "ModalBackground_{InternalName}.Tap")]
	[MethodDef("RefreshFilters", MethodType_Enum.Utility, MethodVisibilityType_Enum.Private, "'E_RefreshFilters_{InternalName}'")]
	[MethodDef("ShowFilters", MethodType_Enum.Utility, MethodVisibilityType_Enum.Private, "'E_ShowFilters_{InternalName}'")]
	[MethodDef("CloseFilters", MethodType_Enum.Utility, MethodVisibilityType_Enum.Private, "'E_CloseFilters_{InternalName}'")]
	#endregion

	#region Control generation definitions
	[ControlDef("ModalBackground", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ModalBackground_{InternalName}")]
	[ControlDef("FiltersContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "FiltersContainerTable_{InternalName}")]
	[ControlDef("RefeshFilters", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "RefeshFilters_{InternalName}")]
	[ControlDef("CloseFilters", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "CloseFilters_{InternalName}")]
	[ControlDef("FiltersTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "FiltersTable_{InternalName}")]
	[ControlDef("GridFilterInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "GridFilterInner_{InternalName}")]
	[ControlDef("ShowFilters", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ShowFilters_{InternalName}")]
	#endregion

	public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
	{
		#region Node properties definitions
		// Selects which layout and event code the node produces; GetDefaultValue below supplies
		// its default.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public VisualizationModeEnum VisualizationMode
		{
			get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
			set { SetPropertyValue("VisualizationMode", value); }
		}

		// Hidden by IsVisibleProperty when VisualizationMode is Native; used only by the two
		// template-filling layout methods.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#endregion

		#region INodeIsVisibleProperty methods

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only the ResponsiveSizes and Native combination is hidden; every other property, and
			// ResponsiveSizes in the other modes, stays visible.
			return !(propertyName == "ResponsiveSizes" && VisualizationMode == VisualizationModeEnum.Native);
		}

		#endregion

		#region INodeGetDefaultValue methods

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "VisualizationMode")
			{
				// Zero or one child uses the single-filter default as an enum value. Two or more
				// use the multiple-filter setting, which is stored as a name and parsed, so a name
				// that is not a VisualizationModeEnum member makes Enum.Parse throw.
				if (this.Children.Count < 2)
				{
					value = ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).SingleFilterDefaultVisualization;
				}
				else
				{
					value = Enum.Parse(typeof(VisualizationModeEnum), ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).MultipleFilterDefaultVisualization);
				}

				// Reports success only when a default was actually obtained.
				return value != null;
			}
			else if (propertyName == "ResponsiveSizes")
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);

				return value != null;
			}
			else
			{
				// Any other property has no default from this node.
				value = null;
				return false;
			}
		}

		#endregion

		#region INodeValidator members overrides

		protected override bool InternalValidateData(OutputMessages output)
		{
			// Upper-cases both sides, so the check ignores case. For a child whose FilterVariable
			// is "CustomerName" the rules must contain "&CUSTOMERNAME". A missing variable only
			// adds a warning and validation still passes.
			if (this.VisualizationMode != VisualizationModeEnum.Native && this.Children.Count > 0)
			{
				SDPanel panel = FormDesignerPart.KBObject as SDPanel;
				string rules = panel.Parts.Get<VirtualRulesPart>().Source.ToUpperInvariant();
				if (rules == null || this.Children.Any((child) => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpperInvariant())))
				{
					output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Warning,
						new UrlPosition("http://wiki.example/servlet/hwikibypageid?20773", Messages.MoreInformation)));
				}
			}

			// Native mode allows at most one child; zero or one child passes. This is the only
			// path that makes validation fail.
			if (this.VisualizationMode == VisualizationModeEnum.Native && this.Children.Count > 1)
			{
				output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.Error,
					new UrlPosition("http://wiki.example/servlet/hwikibypageid?20774", Messages.MoreInformation)));
				return false;
			}

			return true;
		}

		#endregion

		#region ISDLayoutGenerator members

		/// <summary>
		/// Generate the layout for the node
		/// </summary>
		/// <param name="s">Size of the layout</param>
		/// <param name="layoutRoot">Root of the generated layout</param>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Native has no generated layout and throws; an unrecognised mode also throws rather
			// than returning an empty layout.
			switch (this.VisualizationMode)
			{
				case VisualizationModeEnum.Native:
					throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
				case VisualizationModeEnum.FixedPosition:
					return GetLayoutForOnTopFilters(s, layoutRoot);
				case VisualizationModeEnum.OnDemand:
					return GetLayoutForOnDemandFilters(s, layoutRoot);
				default:
					throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
			}
		}

		private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder layoutText = new StringBuilder();
			layoutText.Append("<dummy>"); //Enclose passed layoutRoot in temp root to fix With certain layoutRoot contents (filters fixed width)

			// Builds and parses the filled on-demand table first, so its rows can be inspected for
			// a total height before the canvas item is sized.
			XmlDocument newLayoutRoot = new XmlDocument();
			newLayoutRoot.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));

			// Starts as true and becomes false as soon as any top-level row has no usable dip
			// height.
			int totalHeight = 0;
			bool filtersHeightAssigned = true;

			// Sums the leading number of each top-level row's rowHeight written as "<digits>dip".
			// Rows of "40dip" and "60dip" give 100. A row with no rowHeight, or a value such as
			// "50%", stops the loop and leaves the height unassigned.
			foreach (XmlNode node in newLayoutRoot.SelectNodes("./table/row"))
			{
				string attrib = null;
				if (node.Attributes["rowHeight"] != null)
				{
					attrib = (string)node.Attributes["rowHeight"].Value;
				}

				if (attrib != null)
				{
					Regex regex = new Regex(@"(\d+)dip");
					if (regex.IsMatch(attrib))
					{
						totalHeight += int.Parse(regex.Matches(attrib)[0].Groups[1].Value);
					}
					else
					{
						filtersHeightAssigned = false;
						break;
					}
				}
				else
				{
					filtersHeightAssigned = false;
					break;
				}
			}

			string userLeft, userWidth, userRight, userTop, userHeight, userBottom;
			int zOrder;

			// Copies the canvas position of the element that contains the on-demand template
			// table, resolving a "0dip" height from the summed rows.
			GetCanvasItemSize(filtersHeightAssigned, totalHeight, layoutRoot, out userLeft, out userWidth, out userRight, out userTop, out userHeight, out userBottom, out zOrder);

			layoutText.Append(SDLayoutHelper.BeginCanvasItem(userLeft, userWidth, userRight, userTop, userHeight, userBottom, zOrder));
			layoutText.Append(newLayoutRoot.OuterXml);
			layoutText.Append(SDLayoutHelper.EndCanvasItem());
			// Second canvas item: full width and height at zOrder 2. The filters item defaults to
			// zOrder 3 and sits above it unless the template sets a lower zOrder.
			layoutText.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
			// An empty ModalBackground table styled by the settings' modal background class. It
			// collapses its space when hidden, and ModalTap, CloseFilters and RefreshFilters hide
			// it.
			layoutText.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"), new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()),
				invisibleMode: InvisibleModeEnum.CollapseSpace, layoutForSDFormat: true));
			layoutText.Append(SDLayoutHelper.EndTable());
			layoutText.Append(SDLayoutHelper.EndCanvasItem());
			// The closing wrapper lets the two sibling canvas items be returned as one XML
			// fragment.
			layoutText.Append("</dummy>");
			return layoutText.ToString();
		}

		// Every position output is copied verbatim from the template's parent attributes and is
		// null when that attribute is absent. Only the height is adjusted: a percentage is kept,
		// and "0dip" becomes the summed row height ("100dip" for a total of 100) or "100%" when
		// not every row had a dip height. Any other value is kept as written. zOrder defaults to
		// 3, and a non-numeric zOrder makes int.Parse throw.
		private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
		{
			XmlNode parent = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;

			object tableWidthAttribute = parent.Attributes["userLeft"] == null ? null : parent.Attributes["userLeft"].Value;
			left = (string)tableWidthAttribute;

			tableWidthAttribute = parent.Attributes["userWidth"] == null ? null : parent.Attributes["userWidth"].Value;
			width = (string)tableWidthAttribute;

			tableWidthAttribute = parent.Attributes["userRight"] == null ? null : parent.Attributes["userRight"].Value;
			right = (string)tableWidthAttribute;

			tableWidthAttribute = parent.Attributes["userTop"] == null ? null : parent.Attributes["userTop"].Value;
			top = (string)tableWidthAttribute;

			tableWidthAttribute = parent.Attributes["userBottom"] == null ? null : parent.Attributes["userBottom"].Value;
			bottom = (string)tableWidthAttribute;

			if (parent.Attributes["userHeight"] != null)
			{
				string strTableHeight = parent.Attributes["userHeight"].Value;

				if (strTableHeight.Contains("%"))
				{
					canvasHeight = strTableHeight;
				}
				else if (strTableHeight.Contains("dip") && strTableHeight == "0dip")
				{
					canvasHeight = heightAssigned ? string.Format("{0}dip", height) : "100%";
				}
				else
				{
					canvasHeight = strTableHeight;
				}
			}
			else
			{
				canvasHeight = null;
			}

			tableWidthAttribute = parent.Attributes["zOrder"] == null ? null : parent.Attributes["zOrder"].Value;
			zOrder = tableWidthAttribute == null ? 3 : int.Parse((string)tableWidthAttribute);
		}

		private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
		{
			// Clones the template so layoutRoot stays unchanged for other lookups. The container
			// is renamed to this node's FiltersContainerTable so the generated Show, Close and
			// ModalTap events target it.
			XmlNode outerTableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();
			outerTableNode.Attributes["controlName"].Value = GetControlNameFromId("FiltersContainerTable");

			// Takes the element that holds the placeholder inner table; its whole content is
			// replaced next by the generated filters table.
			XmlNode innerTableNode = outerTableNode.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;

			innerTableNode.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), gridScrollHeightMap: (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
			// Copies a height set on the generated table to the enclosing element's rowHeight. The
			// row-summing loop in GetLayoutForOnDemandFilters reads that rowHeight.
			if (innerTableNode.FirstChild.Attributes["height"] != null && innerTableNode.FirstChild.Attributes["height"].Value != null)
				SDLayoutHelper.SetProperty(innerTableNode.ParentNode, "rowHeight", innerTableNode.FirstChild.Attributes["height"].Value);

			// Wires the template's search button to this node's RefreshFilters event and gives it
			// an empty caption when the template has none.
			XmlNode innerActionNode = outerTableNode.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
			SDLayoutHelper.SetProperty(
				innerActionNode,
				"onClickEvent",
				GetEventNameFromId("RefreshFilters"));
			if (innerActionNode.Attributes["caption"] == null)
			{
				SDLayoutHelper.SetProperty(innerActionNode, "caption", "");
			}

			// Wires the template's close button to CloseFilters, with the same empty-caption
			// default.
			XmlNode innerActionNodeClose = outerTableNode.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
			SDLayoutHelper.SetProperty(
				innerActionNodeClose,
				"onClickEvent",
				GetEventNameFromId("CloseFilters"));
			if (innerActionNodeClose.Attributes["caption"] == null)
			{
				SDLayoutHelper.SetProperty(innerActionNodeClose, "caption", "");
			}

			return outerTableNode.OuterXml;
		}

		private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
		{
			// The fixed-position variant keeps the template's container name and only has a search
			// button, so there is no close wiring and no caption default. It also adds no canvas
			// item or modal background.
			XmlNode outerTableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();
			XmlNode innerTableNode = outerTableNode.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;

			innerTableNode.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), gridScrollHeightMap: (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());

			XmlNode innerActionNode = outerTableNode.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
			SDLayoutHelper.SetProperty(
				innerActionNode,
				"onClickEvent",
				GetEventNameFromId("RefreshFilters"));

			return outerTableNode.OuterXml;
		}

		#endregion

		#region IGetRowsCell Members

		public string[][] GetRowsCells()
		{
			// Row and cell layout is computed entirely by the shared helper from this node.
			return SDLayoutHelper.GetRowsCells(this);
		}
		#endregion

		#region IMethodsGenerator members



		// Tapping the modal background hides the popup without copying temporary values back, so
		// pending edits are discarded. Returns null in every other mode.
		[BaseDesignerNodeMethodImplementer("ModalTap")]
		public string GenerateModalTapEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder result = new StringBuilder();
				result.AppendLine("Composite");
				result.AppendLine(String.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
				result.AppendLine(String.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
				result.AppendLine("EndComposite");

				return result.ToString();
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("ShowFilters")]
		public string GenerateShowFiltersEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder result = new StringBuilder();

				result.AppendLine("Composite");

				// Before the popup opens, each FilterNode child's temporary variable is seeded
				// from its committed variable. For example, it emits "&<TempFilterVariable> =
				// &<FilterVariable>", so the popup starts from the values currently in use.
				foreach (FilterNode child in this.GetChildrenByType<FilterNode>())
				{
					result.AppendLine(String.Format(
						"&{0} = &{1}",
						child.GetVariableNameFromId("TempFilterVariable"),
						child.GetVariableNameFromId("FilterVariable")));
				}

				result.AppendLine(String.Format("{0}.Visible = True", GetControlNameFromId("ModalBackground")));
				result.AppendLine(String.Format("{0}.Visible = True", GetControlNameFromId("FiltersContainerTable")));

				result.AppendLine("EndComposite");

				return result.ToString();
			}
			else
			{
				return null;
			}
		}

		[BaseDesignerNodeMethodImplementer("CloseFilters")]
		public string GenerateCloseFiltersEvent()
		{
			// Produces the same code as the modal tap: hides the popup and leaves the committed
			// filter values untouched.
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder result = new StringBuilder();

				result.AppendLine("Composite");
				result.AppendLine(String.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
				result.AppendLine(String.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
				result.AppendLine("EndComposite");

				return result.ToString();
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("RefreshFilters")]
		public string GenerateRefreshFiltersEvent()
		{
			// FixedPosition emits only Composite, Refresh and EndComposite. OnDemand first hides
			// the popup and copies each temporary value back into its filter variable, so the
			// Refresh that follows uses the edited values.
			if (this.VisualizationMode != VisualizationModeEnum.Native)
			{
				StringBuilder result = new StringBuilder();

				result.AppendLine("Composite");

				if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
				{
					result.AppendLine(String.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
					result.AppendLine(String.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));

					foreach (FilterNode child in this.GetChildrenByType<FilterNode>())
					{
						result.AppendLine(String.Format(
							"&{0} = &{1}",
							child.GetVariableNameFromId("FilterVariable"),
							child.GetVariableNameFromId("TempFilterVariable")));
					}
				}

				result.AppendLine("Refresh");
				result.AppendLine("EndComposite");

				return result.ToString();
			}

			return null;
		}

		#region IMethodsGenerator Members

		// Generated methods take no parameters.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Parameters a user added to these methods are not preserved on regeneration.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		#endregion

		// Returns a fixed help page identifier, the same for every Filters node.
		public override int GetHelpPageId()
		{
			return 20000;
		}
	}
}
