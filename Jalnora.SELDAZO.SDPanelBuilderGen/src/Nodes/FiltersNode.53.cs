/*
 * Turns a group of filter child nodes into panel layout XML and generated event code, choosing the
 * shape of both from VisualizationMode. Native mode produces no layout, and validation allows at
 * most one child. FixedPosition clones a top-filters template table from the layout root. OnDemand
 * clones an on-demand template into a sized canvas item and adds a second canvas item for a modal
 * background. The event generators work on two variables per filter: opening the panel copies each
 * committed filter variable into its temp variable, refreshing copies the temp values back before
 * Refresh, and closing hides the panel without copying.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.Text.RegularExpressions;
using LanviRa.Resources;
using Artech.Genexus.Common.CustomTypes;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The names in these control and method declarations expand with the node's InternalName, and
	// GetControlNameFromId and GetEventNameFromId resolve them by the first argument when the
	// layout and event code below are built.
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("ShowFilters", ControlType_Enum.Variable, ControlVisibilityType_Enum.UserDefined, "ShowFilters_{InternalName}", false)]
	[ControlDef("CloseFilters", ControlType_Enum.Variable, ControlVisibilityType_Enum.UserDefined, "CloseFilters_{InternalName}", false)]
	[ControlDef("GridFilterInner", ControlType_Enum.Variable, ControlVisibilityType_Enum.UserDefined, "GridFilterInner_{InternalName}", false)]
	[MethodDef("CloseFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.UserDefined, "'E_CloseFilters_{InternalName}'", false)]
	[MethodDef("RefreshFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.UserDefined, "'E_RefreshFilters_{InternalName}'", false)]
	[ControlDef("FiltersTable", ControlType_Enum.Variable, ControlVisibilityType_Enum.UserDefined, "FiltersTable_{InternalName}", false)]
	[MethodDef("ShowFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.UserDefined, "'E_ShowFilters_{InternalName}'", false)]
	[MethodDef("ModalTap", MethodType_Enum.Event, MethodVisibilityType_Enum.UserDefined, "ModalBackground_{InternalName}.Tap", false)]
	[ControlDef("ModalBackground", ControlType_Enum.Variable, ControlVisibilityType_Enum.UserDefined, "ModalBackground_{InternalName}", false)]
	[ControlDef("FiltersContainerTable", ControlType_Enum.Variable, ControlVisibilityType_Enum.UserDefined, "FiltersContainerTable_{InternalName}", false)]
	[ControlDef("RefeshFilters", ControlType_Enum.Variable, ControlVisibilityType_Enum.UserDefined, "RefeshFilters_{InternalName}", false)]
	public class FiltersNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode,
		INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
	{
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public VisualizationModeEnum VisualizationMode
		{
			get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
			set { SetPropertyValue("VisualizationMode", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		// Only ResponsiveSizes is ever hidden, and only in Native mode. Every other property stays
		// visible in every mode.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ResponsiveSizes" && VisualizationMode == VisualizationModeEnum.Native)
				return false;

			return true;
		}

		// Returns true only when a default was produced. Property names other than the two handled
		// here leave value null and return false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			if (propertyName == "VisualizationMode")
			{
				// With two or more children, for example three filters, the multiple-filter
				// setting applies; its value is converted to VisualizationModeEnum by parsing its
				// string name. Zero or one child uses the single-filter setting as is.
				if (this.Children.Count >= 2)
					value = Enum.Parse(
						typeof(VisualizationModeEnum),
						(this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().MultipleFilterDefaultVisualization).ToString());
				else
					value = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().SingleFilterDefaultVisualization;
			}
			else if (propertyName == "ResponsiveSizes")
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);

			return value != null;
		}

		// In Native mode, more than one child adds a warning and fails validation. In the other
		// modes, a missing parameter adds an error, yet the method still returns true.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (VisualizationMode == VisualizationModeEnum.Native)
			{
				if (this.Children.Count > 1)
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationOnlyOneNative, MessageLevel.Warning, new UrlPosition("http://wiki.example/help/servlet/hwikibypageid?20774", LanviRa.Resources.Messages.MoreInformation)));
					return false;
				}
			}
			else if (this.Children.Count > 0)
			{
				// The rules source is upper-cased so that the lookup is a case-insensitive
				// substring test for "&" plus each child's FilterVariable name.
				string rules = (this.FormDesignerPart.KBObject as SDPanel).Parts.Get<VirtualRulesPart>().Source.ToUpper();
				if (rules == null || this.Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
					output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationMustBeInParm, MessageLevel.Error, new UrlPosition("http://wiki.example/help/servlet/hwikibypageid?20773", LanviRa.Resources.Messages.MoreInformation)));
			}
			return true;
		}

		#region ISDLayoutGenerator Members

		// Native mode and any unrecognised mode both throw instead of returning layout.
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			switch (VisualizationMode)
			{
				case VisualizationModeEnum.Native: throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutCannotBeGeneratedForNativeRender);
				case VisualizationModeEnum.FixedPosition: 
					return GetLayoutForOnTopFilters(s, layoutRoot);
				case VisualizationModeEnum.OnDemand: 
					return GetLayoutForOnDemandFilters(s, layoutRoot);
				default: throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDFiltersRenderUnknown);
			}
		}

		// The two canvas items are wrapped in a <dummy> element so that the pair can be returned
		// as one XML string.
		private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<dummy>");
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(this.GetLayoutForOnDemandFiltersTable(s, layoutRoot));

			// The height is the sum of the row heights of the generated table. For example, rows
			// of "40dip" and "60dip" give 100. If any row lacks a rowHeight, or its value has no
			// digits followed by "dip", heightAssigned becomes false and summing stops.
			int height = 0;
			bool heightAssigned = true;
			Regex r = new Regex(@"(\d+)dip");
			foreach (XmlNode row in doc.SelectNodes("./table/row"))
			{
				string rowHeight = row.Attributes["rowHeight"] == null ? null : row.Attributes["rowHeight"].Value;
				if (rowHeight != null && r.IsMatch(rowHeight))
				{
					// Only the first match in the value is used, and Groups["1"] is the regex's
					// first numbered capture, which holds the digits.
					height += int.Parse(r.Matches(rowHeight)[0].Groups["1"].Value);
				}
				else
				{
					heightAssigned = false;
					break;
				}
			}
			GetCanvasItemSize(heightAssigned, height, layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder);
			sb.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
			sb.Append(doc.OuterXml);
			sb.Append(SDLayoutHelper.EndCanvasItem());
			// The second canvas item fills the whole area at zOrder 2 and holds only the modal
			// background table. The filters item uses the template's zOrder, which is 3 when none
			// is given.
			sb.Append(SDLayoutHelper.BeginCanvasItem( "0", "100%", "0", "0", "100%", "0", 2));
			sb.Append(SDLayoutHelper.BeginTable(
				GetControlNameFromId("ModalBackground"),
				new ClassType(
					FormDesignerPart.Model, 
					((SDPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).ModalBackgroundClass.ToString()),
					false, 
					InvisibleModeEnum.CollapseSpace, 
					true,
					null));
			sb.Append(SDLayoutHelper.EndTable());
			sb.Append(SDLayoutHelper.EndCanvasItem());
			sb.Append("</dummy>");
			return sb.ToString();
		}

		// Copies the positioning attributes of the cell that holds the
		// OnDemandFiltersContainerTable template, so the layout root must contain that table. A
		// missing attribute becomes null. A userHeight of "0dip" asks for a computed height: the
		// summed rows give, for example, "100dip", or "100%" when any row height was unknown. Any
		// other userHeight is passed through unchanged.
		private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
		{
			XmlNode containerCell = layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersContainerTable\"]").ParentNode;

			left = containerCell.Attributes["userLeft"]?.Value;
			width = containerCell.Attributes["userWidth"]?.Value;
			right = containerCell.Attributes["userRight"]?.Value;
			top = containerCell.Attributes["userTop"]?.Value;
			bottom = containerCell.Attributes["userBottom"]?.Value;
			zOrder = containerCell.Attributes["zOrder"] == null ? 3 : int.Parse(containerCell.Attributes["zOrder"].Value);

			string userHeight = containerCell.Attributes["userHeight"]?.Value;
			if (userHeight == null)
				canvasHeight = null;
			else if (userHeight == "0dip")
				canvasHeight = heightAssigned ? $"{height}dip" : "100%";
			else
				canvasHeight = userHeight;
		}

		private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
		{
			// Working on a clone leaves the template in layoutRoot unchanged for other sizes and
			// nodes. The clone is renamed to this node's FiltersContainerTable control.
			XmlNode filtersContainerTableClone = layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersContainerTable\"]").Clone();
			filtersContainerTableClone.Attributes["controlName"].Value = GetControlNameFromId("FiltersContainerTable");

			XmlNode child = filtersContainerTableClone.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersInnerTable\"]").ParentNode;

			// The cell that held the inner template table is refilled with this node's filter
			// table for the requested layout size.
			child.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null);
			// When the generated table declares a height, it is copied to the enclosing row as
			// rowHeight. That row value is what GetLayoutForOnDemandFilters later sums into the
			// canvas height.
			if (child.FirstChild.Attributes["height"] != null &&
				child.FirstChild.Attributes["height"].Value != null)
				SDLayoutHelper.SetProperty(child.ParentNode, "rowHeight", child.FirstChild.Attributes["height"].Value);

			// Both template buttons are wired to this node's events. A caption attribute is added
			// as empty only when the template has none, so an existing caption is kept.
			XmlNode searchButton = filtersContainerTableClone.SelectSingleNode(".//action[@controlName=\"OnDemandFiltersSearchButton\"]");
			SDLayoutHelper.SetProperty(searchButton, "onClickEvent", GetEventNameFromId("RefreshFilters"));
			if(searchButton.Attributes["caption"] == null)
				SDLayoutHelper.SetProperty(searchButton, "caption", "");

			XmlNode closeButton = filtersContainerTableClone.SelectSingleNode(".//action[@controlName=\"OnDemandFiltersCloseButton\"]");
			SDLayoutHelper.SetProperty(closeButton, "onClickEvent", GetEventNameFromId("CloseFilters"));
			if (closeButton.Attributes["caption"] == null)
				SDLayoutHelper.SetProperty(closeButton, "caption", "");

			return filtersContainerTableClone.OuterXml;
		}

		// Same template cloning as the on-demand case, but the container keeps its template name,
		// row heights are not copied up, and only the search button is wired.
		private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode filtersContainerTableClone = layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersContainerTable\"]").Clone();
			filtersContainerTableClone.SelectSingleNode(".//table[@controlName=\"TopFiltersInnerTable\"]").ParentNode.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null);
			SDLayoutHelper.SetProperty(filtersContainerTableClone.SelectSingleNode(".//action[@controlName=\"TopFiltersSearchButton\"]"), "onClickEvent", GetEventNameFromId("RefreshFilters"));
			return filtersContainerTableClone.OuterXml;
		}

		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		#endregion

		#region IMethodsGenerator Members

		// Generated only in OnDemand mode, and identical to the CloseFilters body: tapping the
		// background hides both the background and the container without copying any values, so
		// pending temp edits are not applied.
		[BaseDesignerNodeMethodImplementer("ModalTap")]
		public string GenerateModalTapEvent()
		{
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Composite");
				sb.AppendLine(GetControlNameFromId("ModalBackground") + ".Visible = False");
				sb.AppendLine(GetControlNameFromId("FiltersContainerTable") + ".Visible = False");
				sb.AppendLine("EndComposite");
				return sb.ToString();
			}
			return null;
		}

		// Before the panel is shown, each filter's temp variable is loaded from its committed
		// variable, so the on-demand panel starts from the current filter values and edits stay in
		// the temp variables.
		[BaseDesignerNodeMethodImplementer("ShowFilters")]
		public string GenerateShowFiltersEvent()
		{
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Composite");

				foreach (FilterNode filter in this.GetChildrenByType<FilterNode>())
				{
					sb.AppendLine("&" + filter.GetVariableNameFromId("TempFilterVariable") + " = &" + filter.GetVariableNameFromId("FilterVariable"));
				}

				sb.AppendLine(GetControlNameFromId("ModalBackground") + ".Visible = True");
				sb.AppendLine(GetControlNameFromId("FiltersContainerTable") + ".Visible = True");
				sb.AppendLine("EndComposite");
				return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("CloseFilters")]
		public string GenerateCloseFiltersEvent()
		{
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Composite");
				sb.AppendLine(GetControlNameFromId("ModalBackground") + ".Visible = False");
				sb.AppendLine(GetControlNameFromId("FiltersContainerTable") + ".Visible = False");
				sb.AppendLine("EndComposite");
				return sb.ToString();
			}
			return null;
		}

		// In FixedPosition mode the body is just Refresh. In OnDemand mode the panel is hidden and
		// each temp value is copied back into its filter variable before Refresh, which commits
		// what the user edited in the panel.
		[BaseDesignerNodeMethodImplementer("RefreshFilters")]
		public string GenerateRefreshFiltersEvent()
		{
			if (VisualizationMode == VisualizationModeEnum.Native)
				return null;

			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Composite");

			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				sb.AppendLine(GetControlNameFromId("ModalBackground") + ".Visible = False");
				sb.AppendLine(GetControlNameFromId("FiltersContainerTable") + ".Visible = False");

				foreach (FilterNode filter in this.GetChildrenByType<FilterNode>())
				{
					sb.AppendLine("&" + filter.GetVariableNameFromId("FilterVariable") + " = &" + filter.GetVariableNameFromId("TempFilterVariable"));
				}
			}

			sb.AppendLine("Refresh");
			sb.AppendLine("EndComposite");

			return sb.ToString();
		}
		#endregion

		#region IMethodsGenerator Members
		// None of the declared methods get generated parameters, and user parameters are not kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
		#endregion

		public override int GetHelpPageId()
		{
			return 20000;
		}
	}
}
