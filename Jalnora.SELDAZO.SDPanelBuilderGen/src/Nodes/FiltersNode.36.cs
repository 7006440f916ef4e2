/*
 * Generates the layout XML and event code for a panel node that groups filter children, with three
 * display modes. Native mode produces no layout, FixedPosition embeds the filters in a template
 * table, and OnDemand builds a modal: a sized canvas item holding the filters and a full-size
 * background behind it. The layout methods clone tables found in the caller-supplied layout
 * template by fixed control names and fill in generated content. The event generators emit show,
 * close, tap and refresh code. In that code the filter values are staged through temporary
 * variables until a search copies them back.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Layout;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes {
	/// <summary>
	/// Each control and event declared here carries an {InternalName} placeholder, so several
	/// Filters nodes on one panel get distinct names; the ids (for example "ModalBackground",
	/// "RefreshFilters") are the ones passed to GetControlNameFromId and GetEventNameFromId below.
	/// </summary>
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
	[ControlDef("GridFilterInner", ControlType.Table, ControlVisibilityType.ReadOnly, "GridFilterInner_{InternalName}")]
	[ControlDef("FiltersContainerTable", ControlType.Table, ControlVisibilityType.ReadOnly, "FiltersContainerTable_{InternalName}")]
	[ControlDef("RefeshFilters", ControlType.Table, ControlVisibilityType.ReadOnly, "RefeshFilters_{InternalName}")]
	[ControlDef("ModalBackground", ControlType.Table, ControlVisibilityType.ReadOnly, "ModalBackground_{InternalName}")]
	[ControlDef("ShowFilters", ControlType.Table, ControlVisibilityType.ReadOnly, "ShowFilters_{InternalName}")]
	[ControlDef("CloseFilters", ControlType.Table, ControlVisibilityType.ReadOnly, "CloseFilters_{InternalName}")]
	[ControlDef("FiltersTable", ControlType.Table, ControlVisibilityType.ReadOnly, "FiltersTable_{InternalName}")]
	[MethodDef("ModalTap", MethodType.Event, MethodVisibilityType.ReadOnly, "ModalBackground_{InternalName}.Tap")]
	[MethodDef("ShowFilters", MethodType.Event, MethodVisibilityType.ReadOnly, "'E_ShowFilters_{InternalName}'")]
	[MethodDef("CloseFilters", MethodType.Event, MethodVisibilityType.ReadOnly, "'E_CloseFilters_{InternalName}'")]
	[MethodDef("RefreshFilters", MethodType.Event, MethodVisibilityType.ReadOnly, "'E_RefreshFilters_{InternalName}'")]
	public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator {
		// GetDefaultValue supplies the default for this property, which depends on how many
		// filters the node holds.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public VisualizationModeEnum VisualizationMode {
			get { return base.GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
			set { SetPropertyValue("VisualizationMode", value); }
		}

		// IsVisibleProperty hides this property in Native mode, where no responsive layout is
		// generated.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes {
		    get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
		    set { SetPropertyValue("ResponsiveSizes", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag) {
			// Only the ResponsiveSizes/Native pairing is hidden; every other property name, and
			// ResponsiveSizes in the other two modes, is visible.
			return !(propertyName == "ResponsiveSizes") || VisualizationMode != VisualizationModeEnum.Native;
		}

		// Returns true only when a default was produced, so unknown property names yield false
		// with a null value.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value) {
			if (propertyName == "VisualizationMode") {
				// More than one filter uses the multiple-filter setting, parsed from its text into
				// the enum; zero or one filter uses the single-filter setting.
				if (Children.Count > 1) {
					value = Enum.Parse(typeof(VisualizationModeEnum), FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().MultipleFilterDefaultVisualization);
				} else {
					value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().SingleFilterDefaultVisualization;
				}
			}
			else if (propertyName == "ResponsiveSizes") {
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else {
				value = null;
			}

			return value != null;
		}

		// Reports problems through output; the return value turns false only for the
		// native-with-several-filters case.
		protected override bool InternalValidateData(OutputMessages output) {
			if (VisualizationMode != VisualizationModeEnum.Native && Children.Count > 0) {
				var part = FormDesignerPart.KBObject as SDPanel;

				string rules = part.Parts.Get<VirtualRulesPart>().Source?.ToUpper();
				// The check is a case-insensitive substring search of the rules source: a child
				// whose FilterVariable is Status needs "&STATUS" somewhere in it. Missing rules
				// text fails it for every child.
				if (rules == null || Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper()))) {
					output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationMustBeInParm, MessageLevel.Error, new UrlPosition("http://wiki.paneldesigner.example/servlet/hwikibypageid?20773", LanviRa.Resources.Messages.MoreInformation)));
				}
			}

			//not supported. only one native filter at a time.
			if (VisualizationMode == VisualizationModeEnum.Native && Children.Count > 1) {
				output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationOnlyOneNative, MessageLevel.Warning, new UrlPosition("http://wiki.paneldesigner.example/servlet/hwikibypageid?20774", LanviRa.Resources.Messages.MoreInformation)));
				return false;
			}

			return true;
		}

		// Native mode cannot be laid out and throws, as does any value outside the three known
		// modes.
		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot) {	
			switch (VisualizationMode) {
				case VisualizationModeEnum.Native: throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
				case VisualizationModeEnum.FixedPosition: return GetLayoutForOnTopFilters(s, layoutRoot);
				case VisualizationModeEnum.OnDemand: return GetLayoutForOnDemandFilters(s, layoutRoot);
				default:
					throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
			}
		}

		// Produces two sibling canvas items, so they are wrapped in a <dummy> element to form a
		// single XML string.
		private string GetLayoutForOnDemandFilters(LayoutSize s, System.Xml.XmlNode layoutRoot) {
			MatchCollection resultados;
			bool heightAssigned;
			int canvasItemHeight;
			string canvasLeft, canvasWidth, canvasRight, canvasTop, canvasHeight, canvasBottom;
			int canvasZOrder;
			StringBuilder sb = new StringBuilder();

			sb.Append("<dummy>");

			System.Xml.XmlDocument filtersTableDocument = new System.Xml.XmlDocument();
			filtersTableDocument.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));

			#region multiple columns

			Regex columnRegex = new Regex(@"(\d+)dip");

			heightAssigned = true;
			canvasItemHeight = 0;
			// Sums the dip heights of the container table's rows. For example, rows of "40dip" and
			// "60dip" give 100. If any row lacks a rowHeight or has no dip number, the sum is
			// abandoned and heightAssigned becomes false.
			foreach (System.Xml.XmlNode columnNode in filtersTableDocument.SelectNodes("./table/row")) {
				string rowHeight = columnNode.Attributes["rowHeight"]?.Value;
				if(rowHeight == null || !columnRegex.IsMatch(rowHeight)) {
					heightAssigned = false;
					break;
				}

				resultados = columnRegex.Matches(rowHeight);
				canvasItemHeight += int.Parse((resultados[0].Groups[1].Value));
			}

			// Position, size and z-order come from the template canvas item that holds the
			// on-demand container table.
			GetCanvasItemSize(heightAssigned, canvasItemHeight, layoutRoot, out canvasLeft, out canvasWidth, out canvasRight, out canvasTop, out canvasHeight, out canvasBottom, out canvasZOrder);

			sb.Append(SDLayoutHelper.BeginCanvasItem(canvasLeft, canvasWidth, canvasRight, canvasTop, canvasHeight, canvasBottom, canvasZOrder));

			sb.Append(filtersTableDocument.OuterXml);

			sb.Append(SDLayoutHelper.EndCanvasItem());

			// The second canvas item spans the whole area at z-order 2, below the filters item's
			// default of 3, and holds only the modal background table. The tap, show and close
			// events toggle that table's visibility.
			sb.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));

			sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"), new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true, null));

			sb.Append(SDLayoutHelper.EndTable());

			sb.Append(SDLayoutHelper.EndCanvasItem());
			#endregion

			sb.Append("</dummy>");
			
			return sb.ToString();
		}
		
		// Reads the template canvas item that is the parent of the "OnDemandFiltersContainerTable"
		// table. Each position attribute is returned as-is, and null where it is absent.
		private void GetCanvasItemSize(bool heightAssigned, int height, System.Xml.XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder) {
			System.Xml.XmlNode modalFilterContainerTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;
			string h = modalFilterContainerTable.Attributes["userHeight"]?.Value;
			if(h != null) {
				// "0dip" marks an unset height. The summed row height is used when known: a 100
				// total gives "100dip". Otherwise the filters item falls back to "100%".
				if(h == "0dip") {
					//undefined height.
					canvasHeight = heightAssigned ? $"{height}dip" : "100%";
				} 
				else {
					canvasHeight = h;
				}
			} else {
				canvasHeight = null;
			}

			if (modalFilterContainerTable.Attributes["zOrder"] != null) {
				zOrder = int.Parse(modalFilterContainerTable.Attributes["zOrder"].Value);
			} else {
				// Without a zOrder attribute, 3 keeps the filters above the background item, which
				// is placed at 2.
				zOrder = 3;
			}

			left = modalFilterContainerTable.Attributes["userLeft"]?.Value;
			width = modalFilterContainerTable.Attributes["userWidth"]?.Value;
			right = modalFilterContainerTable.Attributes["userRight"]?.Value;
			top = modalFilterContainerTable.Attributes["userTop"]?.Value;
			bottom = modalFilterContainerTable.Attributes["userBottom"]?.Value;
		}
		
		private string GetLayoutForOnDemandFiltersTable(LayoutSize s, System.Xml.XmlNode layoutRoot) {
			// Works on a clone so the shared template in layoutRoot is not altered. The container
			// is renamed with this node's own control name.
			System.Xml.XmlNode modalFilterContainerTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();
			
			modalFilterContainerTable.Attributes["controlName"].Value = GetControlNameFromId("FiltersContainerTable");
			
			System.Xml.XmlNode modalFilterInnerTable = modalFilterContainerTable.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
			
			// The generated filters table replaces everything inside the container that held the
			// template inner table.
			modalFilterInnerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null);
			// Copies the generated table's height up as a rowHeight attribute one level higher.
			// Where that element is one of the container's rows, the summation in
			// GetLayoutForOnDemandFilters can count it.
			if (modalFilterInnerTable.FirstChild.Attributes["height"] != null && modalFilterInnerTable.FirstChild.Attributes["height"].Value != null) {
				SDLayoutHelper.SetProperty(modalFilterInnerTable.ParentNode, "rowHeight", modalFilterInnerTable.FirstChild.Attributes["height"].Value);
			}
			
			System.Xml.XmlNode modalFilterSearchButton = modalFilterContainerTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
			// Search runs this node's RefreshFilters event and close runs CloseFilters. A missing
			// caption is set to empty.
			SDLayoutHelper.SetProperty(modalFilterSearchButton, "onClickEvent", GetEventNameFromId("RefreshFilters"));
			if (modalFilterSearchButton.Attributes["caption"] == null)
				SDLayoutHelper.SetProperty(modalFilterSearchButton, "caption", "");
			
			System.Xml.XmlNode modalFilterCloseButton = modalFilterContainerTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
			SDLayoutHelper.SetProperty(modalFilterCloseButton, "onClickEvent", GetEventNameFromId("CloseFilters"));
			if (modalFilterCloseButton.Attributes["caption"] == null)
				SDLayoutHelper.SetProperty(modalFilterCloseButton, "caption", "");
			
			return modalFilterContainerTable.OuterXml;
		}

		// FixedPosition layout uses the same clone-and-fill approach as the on-demand table. It
		// only wires the search button, since there is no modal to close.
		private string GetLayoutForOnTopFilters(LayoutSize s, System.Xml.XmlNode layoutRoot) {
			System.Xml.XmlNode innerTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();
			innerTable.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null);

			System.Xml.XmlNode searchButton = innerTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
			SDLayoutHelper.SetProperty(searchButton, "onClickEvent", GetEventNameFromId("RefreshFilters"));

			return innerTable.OuterXml;
		}

		public string[][] GetRowsCells() {
			return SDLayoutHelper.GetRowsCells(this);
		}

		#region GenerateEvents
		[BaseDesignerNodeMethodImplementer("ModalTap")]
		public string GenerateModalTapEvent() {
			// Tapping the background hides the modal exactly as CloseFilters does. Modes other
			// than OnDemand get no event code (null).
			if (VisualizationMode == VisualizationModeEnum.OnDemand) {
				var sb = new StringBuilder();
				sb.AppendLine("Composite");
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
				sb.AppendLine("EndComposite");

				return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("ShowFilters")]
		public string GenerateShowFiltersEvent() {
			if (VisualizationMode == VisualizationModeEnum.OnDemand) {
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Composite");
				// Copies each filter's current value into its temporary variable before the modal
				// opens. With filter variable F and temporary T this emits "&T = &F", so the modal
				// starts from the values in force.
				foreach (FilterNode child in this.GetChildrenByType<FilterNode>()) {
					sb.AppendLine(string.Format("&{0} = &{1}", child.GetVariableNameFromId("TempFilterVariable"), child.GetVariableNameFromId("FilterVariable")));
				}
				
				sb.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("ModalBackground")));
				sb.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("FiltersContainerTable")));
				sb.AppendLine("EndComposite");
				
				return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("CloseFilters")]
		public string GenerateCloseFiltersEvent() {
			// Closing only hides the modal and copies nothing back, so the FilterVariable values
			// are not changed by this event.
			if(VisualizationMode == VisualizationModeEnum.OnDemand) {
				var sb = new StringBuilder();
				sb.AppendLine("Composite");
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));

				sb.AppendLine("EndComposite");

				return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("RefreshFilters")]
		public string GenerateRefreshFiltersEvent() {
			// FixedPosition emits just a Refresh inside the composite; OnDemand also hides the
			// modal first.
			if (VisualizationMode == VisualizationModeEnum.Native)
				return null;

			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Composite");
			if (VisualizationMode == VisualizationModeEnum.OnDemand) {
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
				// Mirrors the copy in GenerateShowFiltersEvent in reverse ("&F = &T"). The staged
				// values become the filter values before Refresh runs.
				foreach (FilterNode child in this.GetChildrenByType<FilterNode>()) {
					sb.AppendLine(string.Format("&{0} = &{1}", child.GetVariableNameFromId("FilterVariable"), child.GetVariableNameFromId("TempFilterVariable")));
				}
			}
			sb.AppendLine("Refresh");
			sb.AppendLine("EndComposite");
			
			return sb.ToString();
		}

		// The generated events take no parameters.
		public string GetMethodParameters(MethodDefAttribute method) {
			return null;
		}

		// Returning false means user-edited parameters on these methods are not kept.
		public bool KeepUserParameters(MethodDefAttribute methodDef) {
			return false;
		}

		public override int GetHelpPageId() {
			return 20000;
		}
		#endregion
	}
}
