/*
 * Generates a filters panel for a mobile panel designer: layout XML for the panel, validation of
 * its settings, and the event code that shows, hides and applies the filters. The
 * VisualizationMode property picks the path. FixedPosition and OnDemand each clone a template
 * table from the supplied layout root, fill it with the generated filters grid and wire its
 * buttons to the node's events. Native mode has no generated layout and no event code, and it may
 * hold at most one filter. In OnDemand mode the Show and Refresh events move values between each
 * child filter's variable and its temporary variable.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Common.Util;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Logic;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using LanviRa.Resources;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// A designer node grouping filter children; the attributes declare the controls and events it
	// owns, each named from a template that embeds the node's internal name, and the event methods
	// below fill in the bodies for the events listed here.
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
	[ControlDef("ShowFilters", default(ControlType_Enum), ControlVisibilityType_Enum.Template, "ShowFilters_{InternalName}")]
	[ControlDef("FiltersContainerTable", default(ControlType_Enum), ControlVisibilityType_Enum.Template, "FiltersContainerTable_{InternalName}")]
	[ControlDef("RefeshFilters", default(ControlType_Enum), ControlVisibilityType_Enum.Template, "RefeshFilters_{InternalName}")]
	[ControlDef("CloseFilters", default(ControlType_Enum), ControlVisibilityType_Enum.Template, "CloseFilters_{InternalName}")]
	[ControlDef("GridFilterInner", default(ControlType_Enum), ControlVisibilityType_Enum.Template, "GridFilterInner_{InternalName}")]
	[ControlDef("ModalBackground", default(ControlType_Enum), ControlVisibilityType_Enum.Template, "ModalBackground_{InternalName}")]
	[ControlDef("FiltersTable", default(ControlType_Enum), ControlVisibilityType_Enum.Template, "FiltersTable_{InternalName}")]
	[MethodDef("ShowFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Template, "'E_ShowFilters_{InternalName}'")]
	[MethodDef("CloseFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Template, "'E_CloseFilters_{InternalName}'")]
	[MethodDef("RefreshFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Template, "'E_RefreshFilters_{InternalName}'")]
	[MethodDef("ModalTap", MethodType_Enum.Event, MethodVisibilityType_Enum.Template, "ModalBackground_{InternalName}.Tap")]
	public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
	{
		#region Properties

		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public VisualizationModeEnum VisualizationMode
		{
			get { return this.GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
			set { this.SetPropertyValue("VisualizationMode", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			get { return this.GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		// Only ResponsiveSizes can be hidden; every other property name returns true.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Responsivesizes only visible if visualization mode is not native
			return propertyName != "ResponsiveSizes" || this.VisualizationMode != VisualizationModeEnum.Native;
		}

		#endregion

		#region OnLoadXml

		// Supplies defaults for ResponsiveSizes and VisualizationMode, returning true only when a
		// non-null default was produced; any other property name yields null and false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// ResponsiveSizes default value
			if (propertyName == "ResponsiveSizes")
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			// VisualizationMode default value
			else if (propertyName == "VisualizationMode")
			{
				// Single and multiple filters take their default visualization
				// from the designer settings
				if (this.Children.Count < 2)
					value = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().SingleFilterDefaultVisualization;
				else
					value = Enum.Parse(typeof(VisualizationModeEnum), this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().MultipleFilterDefaultVisualization);
			}
			else
				value = null;

			return value != null;
		}

		#endregion

		#region Validaciones

		// Returns false only for the Native case below; the missing-parameter check adds a warning
		// but still lets validation pass.
		protected override bool InternalValidateData(OutputMessages output)
		{
			// For non-native modes each child's filter variable should appear in the panel's rules
			// text. Both sides are upper-cased, so a variable named Status is found as &STATUS in
			// any casing. One missing variable is enough to add the warning.
			if (this.VisualizationMode != VisualizationModeEnum.Native && this.Children.Count > 0)
			{
				// The check only applies when the designer part belongs to an SDPanel; otherwise
				// it is skipped silently.
				SDPanel sdPanel = this.FormDesignerPart.KBObject as SDPanel;
				if (sdPanel != null)
				{
					string rulesText = sdPanel.Parts.Get<VirtualRulesPart>().Source.ToUpperInvariant();
					if (this.Children.Any(child => !rulesText.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpperInvariant())))
						output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Warning, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20773", Messages.MoreInformation)));
				}
			}

			// Native rendering supports a single filter, so two or more children is an error that
			// fails validation.
			if (this.VisualizationMode == VisualizationModeEnum.Native && this.Children.Count > 1)
			{
				output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.Error, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20774", Messages.MoreInformation)));
				return false;
			}

			return true;
		}

		#endregion

		#region Layout

		// Dispatches on VisualizationMode. Native has no generated layout and throws, as does any
		// unknown value, so callers must only request a layout for FixedPosition or OnDemand.
		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			switch (this.VisualizationMode)
			{
				case VisualizationModeEnum.Native:
					throw new SDPanelBuilderGen.Exception.SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
				case VisualizationModeEnum.FixedPosition:
					return GetLayoutForOnTopFilters(s, layoutRoot);
				case VisualizationModeEnum.OnDemand:
					return GetLayoutForOnDemandFilters(s, layoutRoot);
				default:
					throw new SDPanelBuilderGen.Exception.SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
			}
		}

		// Builds two canvas items under a throwaway dummy root: the filters table, then a
		// full-screen modal background. The background is fixed at zOrder 2, while the filters
		// item defaults to 3.
		private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<dummy>");
			XmlDocument xmlFinalLayout = new XmlDocument();
			// The table XML is reloaded as a document so its rows can be read. The rowHeight
			// values set by GetLayoutForOnDemandFiltersTable are what the loop below sums.
			xmlFinalLayout.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));
			// Look for the height of the rows. 
			// If every row has an assigned height, then we use a fixed height for the canvas item
			int canvasHeight = 0;
			bool heightAssigned = true;

			// Sums the dip heights of the root table's rows; for rows of 40dip and 60dip the total
			// is 100. The first row without a dip rowHeight clears heightAssigned and stops the
			// loop, so a partial sum is never used.
			foreach (XmlNode row in xmlFinalLayout.SelectNodes("./table/row"))
			{
				// Look for the 'rowHeight' attribute (NNNdip)
				string content = row.Attributes["rowHeight"] != null ? row.Attributes["rowHeight"].Value : null;
				Regex regexParser = new Regex(@"(\d+)dip");
				if (content == null || !regexParser.IsMatch(content))
				{
					heightAssigned = false;
					break;
				}

				canvasHeight += int.Parse(regexParser.Matches(content)[0].Groups[1].Value);
			}

			// Compose the canvas item. 
			string width, height, left, top, right, bottom;
			int zOrder; 
			// Position and size come from the template container's user attributes; the summed
			// height is used only when the user height is 0dip.
			GetCanvasItemSize(heightAssigned, canvasHeight, layoutRoot, out left, out width, out right, out top, out height, out bottom, out zOrder);
			sb.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, height, bottom, zOrder));
			sb.Append(xmlFinalLayout.OuterXml);
			sb.Append(SDLayoutHelper.EndCanvasItem());

			// Add the modal background in its own canvas item
			sb.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
			// The background table uses the class from the designer settings. It is named from the
			// ModalBackground control id, the same name the Show, Close and ModalTap events
			// toggle.
			sb.Append
				(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"),
												new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()),
												false,
										 		InvisibleModeEnum.CollapseSpace, 
												true,
												null));

			// End table, end canvas item
			sb.Append(SDLayoutHelper.EndTable());
			sb.Append(SDLayoutHelper.EndCanvasItem());
			sb.Append("</dummy>");

			// Both canvas items are returned under a common dummy root
			return sb.ToString();
		}

		// Reads the user position attributes from the parent of the template's
		// OnDemandFiltersContainerTable; each absent attribute becomes null. zOrder is 3 unless
		// the parent has its own zOrder attribute.
		private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
		{
			XmlNode tableContainer = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;

			// Get any size using assigned user properties
			left = tableContainer.Attributes["userLeft"] == null ? null : tableContainer.Attributes["userLeft"].Value as string;
			width = tableContainer.Attributes["userWidth"] == null ? null : tableContainer.Attributes["userWidth"].Value as string;
			right = tableContainer.Attributes["userRight"] == null ? null : tableContainer.Attributes["userRight"].Value as string;
			top = tableContainer.Attributes["userTop"] == null ? null : tableContainer.Attributes["userTop"].Value as string;
			bottom = tableContainer.Attributes["userBottom"] == null ? null : tableContainer.Attributes["userBottom"].Value as string;

			zOrder = 3;
			if (tableContainer.Attributes["zOrder"] != null)
				zOrder = int.Parse(tableContainer.Attributes["zOrder"].Value);

			// Get the height, use the filters height when the user height is '0dip'
			if (tableContainer.Attributes["userHeight"] == null)
			{
				// Without a userHeight the canvas height is left null; every other out value has
				// already been assigned above.
				canvasHeight = null;
				return;
			}

			// A percentage, or a value without dip, is passed through unchanged. For 0dip the
			// height becomes the row sum, e.g. 100dip, when every row had a height, and otherwise
			// 100%. Any other dip value is kept.
			string horSizeValue = tableContainer.Attributes["userHeight"].Value as string;
			if (horSizeValue.Contains("%"))
				canvasHeight = horSizeValue;
			else if (!horSizeValue.Contains("dip"))
				canvasHeight = horSizeValue;
			else if (horSizeValue == "0dip")
				canvasHeight = heightAssigned ? string.Format("{0}dip", height) : "100%";
			else
				canvasHeight = horSizeValue;
		}

		private string GetLayoutForOnDemandFiltersTable(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			// Cloning keeps the template in layoutRoot unchanged, so the layout can be generated
			// again for other sizes.
			object clone = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();
			// Update controlname
			((XmlNode)clone).Attributes["controlName"].Value = this.GetControlNameFromId("FiltersContainerTable");

			// Update the inner table & grid
			XmlNode innerTable = ((XmlNode)clone).SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
			// The generated filters table replaces the whole content of the inner table's parent,
			// using this node's responsive sizes for the requested layout size.
			innerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()); 

			// Set the table (row) height property for the grid. 
			if (innerTable.FirstChild.Attributes["height"] != null && innerTable.FirstChild.Attributes["height"].Value != null)
				SDLayoutHelper.SetProperty(innerTable.ParentNode, "rowHeight", innerTable.FirstChild.Attributes["height"].Value as string);

			// Assign the action events to the links
			XmlNode search = (XmlNode)((XmlNode)clone).SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
			// Search applies the filters through the RefreshFilters event, which also closes the
			// on-demand panel.
			SDLayoutHelper.SetProperty(search, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));
			// An empty caption is set only when the template has none, so a caption written in the
			// template is kept.
			if (search.Attributes["caption"] == null)
				SDLayoutHelper.SetProperty(search, "caption", "");
			
			// Close button
			XmlNode close = (XmlNode)((XmlNode)clone).SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
			SDLayoutHelper.SetProperty(close, "onClickEvent", this.GetEventNameFromId("CloseFilters"));
			if (close.Attributes["caption"] == null)
				SDLayoutHelper.SetProperty(close, "caption", "");

			return ((XmlNode)clone).OuterXml;
		}

		// Fixed-position filters use their own template. Only the inner table and the search
		// button are changed, and the container keeps the template's control name.
		private string GetLayoutForOnTopFilters(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			object clone = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();

			XmlNode table = ((XmlNode)clone).SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;
			table.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());

			XmlNode search = (XmlNode)((XmlNode)clone).SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
			SDLayoutHelper.SetProperty(search, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));

			return ((XmlNode)clone).OuterXml;
		}
		#endregion

		#region IStyle Members

		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		#endregion

		#region IMethodsGenerator Members

		// Tapping the background hides both the background and the filters container without
		// touching any variable, emitting the same code as CloseFilters. Outside OnDemand mode
		// there is no event body.
		[BaseDesignerNodeMethodImplementer("ModalTap")]
		public string GenerateModalTapEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Composite");
				sb.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
				sb.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
				sb.AppendLine("EndComposite");
				return sb.ToString();
			}
			else
				return null;
		}

		[BaseDesignerNodeMethodImplementer("ShowFilters")]
		public string GenerateShowFiltersEvent()
		{
			// Only for modal mode
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Composite");
				// Each child FilterNode's current filter value is copied into its temporary
				// variable before the panel is shown.
				foreach (FilterNode node in this.GetChildrenByType<FilterNode>())
				{
					// Save the current filter values
					sb.AppendLine("&" + node.GetVariableNameFromId("TempFilterVariable") + " = &" + node.GetVariableNameFromId("FilterVariable"));
				}
				sb.AppendLine(string.Format("{0}.Visible = True", this.GetControlNameFromId("ModalBackground")));
				sb.AppendLine(string.Format("{0}.Visible = True", this.GetControlNameFromId("FiltersContainerTable")));
				sb.AppendLine("EndComposite");
				return sb.ToString();
			}
			else
				return null;
		}

		// Closing only hides the panel and background. No variable is copied, so the filter
		// variables keep the values they had before Show.
		[BaseDesignerNodeMethodImplementer("CloseFilters")]
		public string GenerateCloseFiltersEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Composite");
				sb.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
				sb.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
				sb.AppendLine("EndComposite");
				return sb.ToString();
			}
			else
				return null;
		}

		// Native mode emits nothing. FixedPosition emits just a Refresh inside the Composite
		// block. OnDemand first hides the panel and copies each temporary variable back into its
		// filter variable.
		[BaseDesignerNodeMethodImplementer("RefreshFilters")]
		public string GenerateRefreshFiltersEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.Native)
				return null;

			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Composite");
			// In ondemand mode the filters are visible, so hide them and restore the filter variables
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				sb.AppendLine(this.GetControlNameFromId("ModalBackground") + ".Visible = False");
				sb.AppendLine(this.GetControlNameFromId("FiltersContainerTable") + ".Visible = False");
				foreach (FilterNode node in this.GetChildrenByType<FilterNode>())
				{
					sb.AppendLine("&" + node.GetVariableNameFromId("FilterVariable") + " = &" + node.GetVariableNameFromId("TempFilterVariable"));
				}
			}
			// Refresh is emitted after the variable copies, so it runs with the updated filter
			// values.
			sb.AppendLine("Refresh");
			sb.AppendLine("EndComposite");
			return sb.ToString();
		}

		// None of the generated events take parameters.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Returning false means user-edited parameters are not kept for these events.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion
		#region IHelpSupport Members

		/// <summary>
		/// The help page id of the Help Wiki
		/// </summary>
		/// <returns></returns>
		public override int GetHelpPageId()
		{
			return 20000;
		}
		#endregion
	}
}
