/*
 * Describes a filters section of a panel designer and turns it into layout XML and event code,
 * with the behaviour chosen by VisualizationMode. GetLayout clones template tables found in the
 * supplied layout root, so the root itself is never edited, fills them with the generated filters
 * table and wires their buttons to this node's events. The event generators emit
 * Composite/EndComposite blocks. ShowFilters copies each FilterNode child's FilterVariable into
 * its TempFilterVariable. RefreshFilters copies the values back and refreshes. CloseFilters and
 * ModalTap only hide the popup, so the filter variables keep the values they had before it opened.
 * Native mode yields no layout and no event code.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Common.Helpers.Xml;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The first argument of each attribute below is the id that the methods pass to
	// GetControlNameFromId and GetEventNameFromId, such as "ModalBackground",
	// "FiltersContainerTable" or "RefreshFilters"; each pattern carries {InternalName}.
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ModalTap", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "ModalBackground_{InternalName}.Tap", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ModalBackground", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "ModalBackground_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("RefreshFilters", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "'E_RefreshFilters_{InternalName}'", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("GridFilterInner", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "GridFilterInner_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ShowFilters", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "ShowFilters_{InternalName}", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("CloseFilters", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "'E_CloseFilters_{InternalName}'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ShowFilters", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "'E_ShowFilters_{InternalName}'", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("FiltersContainerTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "FiltersContainerTable_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RefeshFilters", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "RefeshFilters_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("CloseFilters", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "CloseFilters_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("FiltersTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "FiltersTable_{InternalName}", false)]
	public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
	{
		// Chooses the path taken by GetLayout and by every event generator; its default comes from
		// GetDefaultValue below.
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		[NodePropertyDefinitionAttribute]
		public VisualizationModeEnum VisualizationMode
		{
			get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
			set { SetPropertyValue("VisualizationMode", value); }
		}

		// Passed to GetTableForLayoutSizeForNoSkipSection when the inner filters table is built;
		// IsVisibleProperty hides it in Native mode.
		[BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[NodePropertyDefinitionAttribute]
		public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		// Only ResponsiveSizes under Native mode is hidden; every other property, and
		// ResponsiveSizes under other modes, stays visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ResponsiveSizes" && VisualizationMode == VisualizationModeEnum.Native)
				return false;
			return true;
		}
		// Returns true only when a value was produced, so unknown property names give false with a
		// null value. For VisualizationMode, zero or one child takes the single-filter setting as
		// it is; two or more children parse the multiple-filter setting string into the enum, and
		// Enum.Parse throws if that string names no member.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "VisualizationMode")
			{
				if (Children.Count <= 1)
					value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().SingleFilterDefaultVisualization;
				else
					value = (VisualizationModeEnum)Enum.Parse(typeof(VisualizationModeEnum), FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().MultipleFilterDefaultVisualization);
			}
			else if (propertyName == "ResponsiveSizes")
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			else
				value = null;

			return value != null;
		}

		// A non-Native mode with children and missing rule references only adds a warning, so it
		// still returns true. Native mode with more than one child adds an error and returns
		// false.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (VisualizationMode != VisualizationModeEnum.Native && Children.Count > 0)
			{
				// The panel's rules source is upper-cased once so that each check below is
				// case-insensitive.
				SDPanel sdPanel = this.FormDesignerPart.KBObject as SDPanel;
				string rules = ((sdPanel.Parts.Get<VirtualRulesPart>()).Source)?.ToUpperInvariant();
				// A missing rules source warns at once. Otherwise a child whose filter variable is
				// named Country is checked by looking for "&COUNTRY" as a substring of the
				// upper-cased rules.
				if (rules == null || Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpperInvariant())))
				{
					output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Warning,
					new Jalnora.Common.Location.IPosition[] { new Jalnora.Common.Location.UrlPosition("http://docs.example/servlet/hwikibypageid?20773",Messages.MoreInformation) }));
				}
			}

			if (VisualizationMode == VisualizationModeEnum.Native)
			{
				if (Children.Count > 1)
				{
					output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.Error,
					new Jalnora.Common.Location.IPosition[] { new Jalnora.Common.Location.UrlPosition("http://docs.example/servlet/hwikibypageid?20774",Messages.MoreInformation) }));
					return false;
				}
			}
			return true;
		}
		// Native and any unlisted mode throw SDPanelDesignerException instead of returning a
		// layout.
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			switch (VisualizationMode)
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
		// Returns two canvas items wrapped in a "<dummy>" root: the filters container, then a
		// full-size modal background table. The container's height is the sum of its rows' dip
		// heights. For example, rows of "40dip" and "60dip" give c = 100. Any row with no
		// rowHeight, or one without a dip value such as "50%", sets aut to false and stops the
		// sum.
		private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("<dummy>");
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));
			int c = 0;
			bool aut = true;
			Regex regex = new Regex("(\\d+)dip");
			foreach (XmlNode filterRow in doc.SelectNodes("./table/row"))
			{
				string rowHeight = filterRow.Attributes["rowHeight"] != null ? filterRow.Attributes["rowHeight"].Value as string : null;
				if (rowHeight != null && regex.IsMatch(rowHeight))
				{
					c = c + int.Parse(regex.Matches(rowHeight)[0].Groups[1].Value);
				}
				else
				{
					aut = false;
					break;
				}
			}
			string userLeft;
			string userWidth;
			string userRight;
			string userTop;
			string userBottom;
			string userHeight;
			int zOrder;
			GetCanvasItemSize(aut, c, layoutRoot, out userLeft, out userWidth, out userRight, out userTop, out userHeight, out userBottom, out zOrder);
			builder.Append(SDLayoutHelper.BeginCanvasItem(userLeft, userWidth, userRight, userTop, userHeight, userBottom, zOrder));
			builder.Append(doc.OuterXml);
			builder.Append(SDLayoutHelper.EndCanvasItem());
			// The background spans the whole canvas from zero offsets at zOrder 2. The filters
			// container gets zOrder 3 when the template carries no zOrder.
			builder.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
			builder.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"), new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true, null));
			builder.Append(SDLayoutHelper.EndTable());
			builder.Append(SDLayoutHelper.EndCanvasItem());
			builder.Append("</dummy>");
			return builder.ToString();
		}
		// Copies the canvas position attributes from the element that holds the
		// OnDemandFiltersContainerTable template; a missing attribute yields null. zOrder is
		// parsed as an int and defaults to 3.
		private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
		{
			// The layout root must contain this template table, or ParentNode is read from null
			// and a NullReferenceException is thrown.
			XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;
			left = tableNode.Attributes["userLeft"] != null ? tableNode.Attributes["userLeft"].Value as string : null;
			width = tableNode.Attributes["userWidth"] != null ? tableNode.Attributes["userWidth"].Value as string : null;
			right = tableNode.Attributes["userRight"] != null ? tableNode.Attributes["userRight"].Value as string : null;
			top = tableNode.Attributes["userTop"] != null ? tableNode.Attributes["userTop"].Value as string : null;
			bottom = tableNode.Attributes["userBottom"] != null ? tableNode.Attributes["userBottom"].Value as string : null;
			if (tableNode.Attributes["zOrder"] != null)
			{
				zOrder = int.Parse(tableNode.Attributes["zOrder"].Value as string);
			}
			else
				zOrder = 3;
			// A missing userHeight leaves the height null and skips the adjustment below.
			if (tableNode.Attributes["userHeight"] == null)
			{
				canvasHeight = null;
				return;
			}
			canvasHeight = tableNode.Attributes["userHeight"].Value as string;
			// Percent heights and any dip height other than "0dip" are kept. Exactly "0dip"
			// becomes the summed row height, e.g. "100dip" when height is 100, or "100%" when not
			// every row had a dip height.
			if (!canvasHeight.Contains("%"))
			{
				if (canvasHeight.Contains("dip") && canvasHeight == "0dip")
					canvasHeight = heightAssigned ? string.Format("{0}dip", height) : "100%";
			}
		}
		// Builds the popup table that GetLayoutForOnDemandFilters measures and wraps in a canvas
		// item.
		private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
		{
			// Clone copies the whole subtree, so the edits below never touch layoutRoot.
			XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();
			tableNode.Attributes["controlName"].Value = GetControlNameFromId("FiltersContainerTable");
			// The element holding the inner placeholder table has its whole content replaced by
			// the generated filters table.
			XmlNode placeHolderNode = tableNode.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
			placeHolderNode.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null, 
				(this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
			// The generated table's height is copied as rowHeight onto the enclosing row. These
			// rowHeight values are what GetLayoutForOnDemandFilters sums when it sizes the popup.
			if (placeHolderNode.FirstChild.Attributes["height"] != null && placeHolderNode.FirstChild.Attributes["height"].Value != null)
			{
				SDLayoutHelper.SetProperty(placeHolderNode.ParentNode, "rowHeight", placeHolderNode.FirstChild.Attributes["height"].Value);
			}

			// The template's search and close buttons are bound to this node's RefreshFilters and
			// CloseFilters events. An empty caption is added only when the template has none, so a
			// template caption is kept.
			XmlNode searchAction = tableNode.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
			SDLayoutHelper.SetProperty(searchAction, "onClickEvent", GetEventNameFromId("RefreshFilters"));
			if (searchAction.Attributes["caption"] == null)
			{
				SDLayoutHelper.SetProperty(searchAction, "caption", "");
			}
			XmlNode closeAction = tableNode.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
			SDLayoutHelper.SetProperty(closeAction, "onClickEvent", GetEventNameFromId("CloseFilters"));
			if (closeAction.Attributes["caption"] == null)
			{
				SDLayoutHelper.SetProperty(closeAction, "caption", "");
			}
			return tableNode.OuterXml;
		}
		// Fixed-position layout: the same clone-and-fill step on the TopFilters templates, without
		// canvas wrapping or modal background. Only the search button is wired, to RefreshFilters.
		private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();
			tableNode.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"),
				null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
			XmlNode searchAction = tableNode.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
			SDLayoutHelper.SetProperty(searchAction, "onClickEvent", GetEventNameFromId("RefreshFilters"));
			return tableNode.OuterXml;
		}
		// Row and cell computation is left entirely to SDLayoutHelper for this node.
		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		// In OnDemand mode a tap on the modal background emits the same hide block as
		// CloseFilters, so nothing is copied back. Every other mode returns null.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("ModalTap")]
		public string GenerateModalTapEvent()
		{
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder builder = new StringBuilder();
				builder.AppendLine("Composite");
				builder.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
				builder.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
				builder.AppendLine("EndComposite");
				return builder.ToString();
			}
			return null;
		}
		// Each FilterNode child's TempFilterVariable is set from its FilterVariable before the
		// background and container are shown, so the temp variables start from the current filter
		// values.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("ShowFilters")]
		public string GenerateShowFiltersEvent()
		{
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder builder = new StringBuilder();
				builder.AppendLine("Composite");
				foreach (FilterNode child in this.GetChildrenByType<FilterNode>())
				{
					builder.AppendLine("&" + child.GetVariableNameFromId("TempFilterVariable") + " = &" + child.GetVariableNameFromId("FilterVariable"));
				}
				builder.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("ModalBackground")));
				builder.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("FiltersContainerTable")));
				builder.AppendLine("EndComposite");
				return builder.ToString();
			}
			return null;
		}
		// Hides the popup without copying TempFilterVariable back, so the filter variables keep
		// their pre-popup values. Returns null outside OnDemand.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("CloseFilters")]
		public string GenerateCloseFiltersEvent()
		{
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder builder2 = new StringBuilder();
				builder2.AppendLine("Composite");
				builder2.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
				builder2.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
				builder2.AppendLine("EndComposite");
				return builder2.ToString();
			}
			return null;
		}
		// FixedPosition emits only "Composite", "Refresh" and "EndComposite". OnDemand first hides
		// the popup and assigns each FilterVariable from its TempFilterVariable, so Refresh runs
		// with the values edited in the popup. Native returns null.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("RefreshFilters")]
		public string GenerateRefreshFiltersEvent()
		{
			if (VisualizationMode != VisualizationModeEnum.Native)
			{
				StringBuilder builder = new StringBuilder();
				builder.AppendLine("Composite");
				if (VisualizationMode == VisualizationModeEnum.OnDemand)
				{
					builder.AppendLine(GetControlNameFromId("ModalBackground") + ".Visible = False");
					builder.AppendLine(GetControlNameFromId("FiltersContainerTable") + ".Visible = False");
					foreach (FilterNode child in this.GetChildrenByType<FilterNode>())
					{
						builder.AppendLine("&" + child.GetVariableNameFromId("FilterVariable") + " = &" + child.GetVariableNameFromId("TempFilterVariable"));
					}
				}
				builder.AppendLine("Refresh");
				builder.AppendLine("EndComposite");
				return builder.ToString();
			}
			return null;
		}
		// No generated method gets parameters from this node.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
		// Returning false means user-supplied parameters are not kept for any of this node's
		// methods.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		public override int GetHelpPageId()
		{
			return 20000;
		}
	}
}
