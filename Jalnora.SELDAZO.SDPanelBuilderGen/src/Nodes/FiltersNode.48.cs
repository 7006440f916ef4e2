/*
 * Builds the layout XML and the generated event code for a group of filter child nodes, in one of
 * three modes chosen by VisualizationMode. Native produces no layout or events. FixedPosition
 * clones a top-filters template from the layout root. OnDemand clones a container template and
 * wraps it in a canvas item, with a full-screen modal background behind it. The OnDemand events
 * keep two variables per filter: Show copies each FilterVariable into its TempFilterVariable,
 * Refresh copies the temp values back before refreshing, and Close or a background tap only hides
 * the panel, so edits are applied only on refresh.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Path;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Shared;
using Jalnora.SELDAZO.ObjectDesigner.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Genexus;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Types;
using GarmeLin.WorkWithDevices.Parts;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.Text.RegularExpressions;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.ComputedProperties;
using GarmeLin.WorkWithDevices.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The ids in these MethodDef and ControlDef attributes are the ones passed below to
	// GetControlNameFromId and GetEventNameFromId, for example "ModalBackground",
	// "FiltersContainerTable" and "RefreshFilters".
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
	[MethodDef("ModalTap", MethodType_Enum.Event, MethodVisibilityType_Enum.Conditional, "ModalBackground_{InternalName}.Tap", false)]
	[MethodDef("RefreshFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Conditional, "'E_RefreshFilters_{InternalName}'", false)]
	[MethodDef("CloseFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Conditional, "'E_CloseFilters_{InternalName}'", false)]
	[MethodDef("ShowFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Conditional, "'E_ShowFilters_{InternalName}'", false)]
	[ControlDef("ModalBackground", ControlType_Enum.Action, ControlVisibilityType_Enum.Conditional, "ModalBackground_{InternalName}", false)]
	[ControlDef("ShowFilters", ControlType_Enum.Action, ControlVisibilityType_Enum.Conditional, "ShowFilters_{InternalName}", false)]
	[ControlDef("FiltersContainerTable", ControlType_Enum.Action, ControlVisibilityType_Enum.Conditional, "FiltersContainerTable_{InternalName}", false)]
	[ControlDef("RefeshFilters", ControlType_Enum.Action, ControlVisibilityType_Enum.Conditional, "RefeshFilters_{InternalName}", false)]
	[ControlDef("FiltersTable", ControlType_Enum.Action, ControlVisibilityType_Enum.Conditional, "FiltersTable_{InternalName}", false)]
	[ControlDef("CloseFilters", ControlType_Enum.Action, ControlVisibilityType_Enum.Conditional, "CloseFilters_{InternalName}", false)]
	[ControlDef("GridFilterInner", ControlType_Enum.Action, ControlVisibilityType_Enum.Conditional, "GridFilterInner_{InternalName}", false)]
	public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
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

		// Hides ResponsiveSizes only in Native mode, where no layout is built from it; every other
		// property stays visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ResponsiveSizes" && VisualizationMode == VisualizationModeEnum.Native)
				return false;

			return true;
		}

		// Returns true when a default was produced. For VisualizationMode, zero or one child uses
		// the single-filter setting directly. Two or more children parse the multiple-filter
		// setting string into the enum, for example three children and "OnDemand" give OnDemand.
		// Enum.Parse throws if that string is not a member name. For ResponsiveSizes the result
		// depends on whether the helper returned non-null.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "ResponsiveSizes")
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else if (propertyName == "VisualizationMode")
			{
				if (Children.Count <= 1)
				{
					value = ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).SingleFilterDefaultVisualization;
					return true;
				}
				else
				{
					value = Enum.Parse(typeof(VisualizationModeEnum), ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).MultipleFilterDefaultVisualization);
					return true;
				}

			}
			else
			{
				value = null;
			}

			return value != null;
		}

		// The error case returns false at once, so the warning check does not run. The warning
		// leaves the result true.
		protected override bool InternalValidateData(OutputMessages output)
		{
			/////// ERRORES ////////
			if ((Children.Count > 1) && ((VisualizationMode == VisualizationModeEnum.Native)))
			{
				output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.ErrorLow, new Jalnora.Common.Location.UrlPosition("http://wiki.example/servlet/hwikibypageid?20774", Messages.MoreInformation)));
				return false;
			}

			/////// ADVERTENCIAS ////////
			if (VisualizationMode != VisualizationModeEnum.Native && Children.Count > 0)
			{
				var panel = FormDesignerPart.KBObject as SDPanel;
				var rules = panel.Parts.Get<VirtualRulesPart>().Source.ToUpper();

				if (rules == null || Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
				{
					var wf = new Jalnora.Common.Diagnostics.OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Warning, new Jalnora.Common.Location.UrlPosition("http://wiki.example/servlet/hwikibypageid?20773", Messages.MoreInformation));
					output.Add(wf);
				}
			}

			return true;
		}

		// Only FixedPosition and OnDemand produce layout; Native and any unlisted value throw
		// instead of returning.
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

		// The output has two sibling canvas items, the filters panel and the modal background, so
		// it is wrapped in a dummy root to form a single XML fragment.
		private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder sb;

			sb = new StringBuilder();
			sb.Append("<dummy>");

			XmlDocument doc;
			int rowHeights = 0;
			bool heightAssigned = true;
			Regex regEx;
			string left;
			string width;
			string right;
			string top;
			string canvasHeight;
			string bottom;
			int zOrder;

			//FiltersContainerTable
			doc = new XmlDocument();
			doc.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));

			//obtener el alto del buscador
			regEx = new Regex(@"(\d+)dip");
			foreach (XmlNode row in doc.SelectNodes("./table/row"))
			{
				string rowHeight = null;

				if (row.Attributes["rowHeight"] != null)
				{
					rowHeight = (string)row.Attributes["rowHeight"].Value;
				}

				if (rowHeight != null && regEx.IsMatch(rowHeight))
				{
					rowHeights += int.Parse(regEx.Matches(rowHeight)[0].Groups[1].Value);
				}
				else
				{
					heightAssigned = false;
					break;
				}
			}

			// The panel's position comes from the template's canvas item, and the summed height is
			// used only when that item's height is "0dip".
			GetCanvasItemSize(heightAssigned, rowHeights, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);

			sb.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));

			sb.Append(doc.OuterXml);

			sb.Append(SDLayoutHelper.EndCanvasItem());

			//ModalBackground
			sb.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
			sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"), new ClassType(FormDesignerPart.Model, ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true, null));
			sb.Append(SDLayoutHelper.EndTable());
			sb.Append(SDLayoutHelper.EndCanvasItem());

			sb.Append("</dummy>");

			return sb.ToString();
		}

		// Reads the user position attributes from the canvas item that holds the template table; a
		// missing attribute yields null. Height rules: a missing height stays null, and
		// percentages and other values are kept as they are. "0dip" becomes the summed height, for
		// example 100 gives "100dip", or "100%" when a row had no dip height. zOrder defaults to 3
		// and is parsed with int.Parse, which throws on a non-numeric value.
		private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
		{
			XmlNode canvasItemGUISize = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;

			string canvasHeightValue = (string)canvasItemGUISize.Attributes["userHeight"]?.Value;

			if (canvasHeightValue == null)
			{
				canvasHeight = null;
			}
			else if (canvasHeightValue.Contains("%"))
			{
				canvasHeight = canvasHeightValue;
			}
			else if (canvasHeightValue.Equals("0dip"))
			{
				canvasHeight = heightAssigned ? string.Format("{0}dip", height) : "100%";
			}
			else
			{
				canvasHeight = canvasHeightValue;
			}

			left = (string)canvasItemGUISize.Attributes["userLeft"]?.Value;
			width = (string)canvasItemGUISize.Attributes["userWidth"]?.Value;
			right = (string)canvasItemGUISize.Attributes["userRight"]?.Value;
			top = (string)canvasItemGUISize.Attributes["userTop"]?.Value;
			bottom = (string)canvasItemGUISize.Attributes["userBottom"]?.Value;

			if (canvasItemGUISize.Attributes["zOrder"] != null)
			{
				zOrder = int.Parse((string)canvasItemGUISize.Attributes["zOrder"]?.Value);
			}
			else
			{
				zOrder = 3;
			}
		}

		// Works on a clone so the shared layoutRoot template is not changed between calls. The
		// template must contain the container, inner table and both buttons, because each lookup
		// result is dereferenced without a null check.
		private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode filtersContainerTable = (XmlNode)layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();
			filtersContainerTable.Attributes["controlName"].Value = GetControlNameFromId("FiltersContainerTable");

			//Inner Table
			var innerTable = (XmlNode)filtersContainerTable.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
			// Replaces the inner table's whole container content with the table generated for this
			// node's children and the given layout size.
			innerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null);

			// Copies the generated table's height onto the enclosing row as rowHeight.
			// GetLayoutForOnDemandFilters later reads that value when summing row heights.
			if (innerTable.FirstChild.Attributes["height"] != null && innerTable.FirstChild.Attributes["height"].Value != null)
			{
				SDLayoutHelper.SetProperty(innerTable.ParentNode, "rowHeight", innerTable.FirstChild.Attributes["height"].Value);
			}

			//Search Button
			XmlNode searchButton = (XmlNode)filtersContainerTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
			SDLayoutHelper.SetProperty(searchButton, "onClickEvent", GetEventNameFromId("RefreshFilters"));

			// Buttons without a caption get an explicit empty caption.
			if (searchButton.Attributes["caption"] == null)
			{
				SDLayoutHelper.SetProperty(searchButton, "caption", "");
			}

			//Close Button
			XmlNode closeButton = (XmlNode)filtersContainerTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
			SDLayoutHelper.SetProperty(closeButton, "onClickEvent", GetEventNameFromId("CloseFilters"));

			if (closeButton.Attributes["caption"] == null)
			{
				SDLayoutHelper.SetProperty(closeButton, "caption", "");
			}

			return filtersContainerTable.OuterXml;

		}

		// Same cloning as the OnDemand table, but without a close button, caption defaults or a
		// canvas wrapper; the cloned container keeps its template control name.
		private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode filters = (XmlNode)layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();
			XmlNode innerTable = (XmlNode)filters.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;
			innerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null);

			XmlNode searchButton = (XmlNode)filters.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
			SDLayoutHelper.SetProperty(searchButton, "onClickEvent", GetEventNameFromId("RefreshFilters"));

			return filters.OuterXml;
		}


		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		// Does the same as CloseFilters: it hides both the background and the panel without
		// copying the temp values back.
		[BaseDesignerNodeMethodImplementer("ModalTap")]
		public string GenerateModalTapEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine("Composite");
				sb.AppendLine($"{GetControlNameFromId("ModalBackground")}.Visible = False");
				sb.AppendLine($"{GetControlNameFromId("FiltersContainerTable")}.Visible = False");
				sb.AppendLine("EndComposite");

				return sb.ToString();
			}

			return null;
		}

		// Copying the committed values into the temp variables first makes the modal open showing
		// the current filters and discard edits from an earlier close.
		[BaseDesignerNodeMethodImplementer("ShowFilters")]
		public string GenerateShowFiltersEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine("Composite");

				foreach (FilterNode filter in GetChildrenByType<FilterNode>())
				{
					sb.AppendLine($"&{filter.GetVariableNameFromId("TempFilterVariable")} = &{filter.GetVariableNameFromId("FilterVariable")}");
				}

				sb.AppendLine($"{GetControlNameFromId("ModalBackground")}.Visible = True");
				sb.AppendLine($"{GetControlNameFromId("FiltersContainerTable")}.Visible = True");

				sb.AppendLine("EndComposite");

				return sb.ToString();
			}

			return null;
		}

		// Hides the panel without copying temp values back, so edits made since the last show are
		// dropped.
		[BaseDesignerNodeMethodImplementer("CloseFilters")]
		public string GenerateCloseFiltersEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine("Composite");
				sb.AppendLine($"{GetControlNameFromId("ModalBackground")}.Visible = False");
				sb.AppendLine($"{GetControlNameFromId("FiltersContainerTable")}.Visible = False");
				sb.AppendLine("EndComposite");

				return sb.ToString();
			}

			return null;
		}

		// FixedPosition emits only Refresh. OnDemand first hides the panel and copies each
		// TempFilterVariable into its FilterVariable, so the refresh uses the values edited in the
		// modal.
		[BaseDesignerNodeMethodImplementer("RefreshFilters")]
		public string GenerateRefreshFiltersEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.Native)
			{
				return null;
			}

			StringBuilder sb = new StringBuilder();

			sb.AppendLine("Composite");

			// Metodo solo para On Demand
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				sb.AppendLine(GetControlNameFromId("ModalBackground") + ".Visible = False");
				sb.AppendLine(GetControlNameFromId("FiltersContainerTable") + ".Visible = False");

				foreach (FilterNode filter in this.GetChildrenByType<FilterNode>())
				{
					sb.AppendLine($"&{filter.GetVariableNameFromId("FilterVariable")} = &{filter.GetVariableNameFromId("TempFilterVariable")}");
				}
			}

			sb.AppendLine("Refresh");

			sb.AppendLine("EndComposite");

			return sb.ToString();
		}

		// These generated events take no parameters, and user-edited parameters are not kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		public override int GetHelpPageId()
		{
			return 20000;
		}
	}
}
