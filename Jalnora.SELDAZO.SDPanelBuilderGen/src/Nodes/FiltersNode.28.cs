/*
 * Builds the layout XML and event code for a panel's filters section, driven by VisualizationMode.
 * Native mode refuses layout generation. FixedPosition clones a top-filters template table from
 * the layout root, and OnDemand builds an overlay of a positioned filters table plus a full-size
 * modal background. In both modes the template's placeholder inner table is replaced with rows
 * built from the node's children, and the template buttons are wired to the RefreshFilters and
 * CloseFilters events. In OnDemand mode, ShowFilters copies each filter variable into a temporary
 * variable, and RefreshFilters copies them back before Refresh, so CloseFilters and ModalTap leave
 * the real filter values unchanged.
 */
using System;
using System.Text;
using System.Xml;
using System.Linq;
using System.Text.RegularExpressions;

using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;

using Artech.Genexus.Common.CustomTypes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The 'MethodDefAttribute' attributes defines the generation parameters for the concrete methods 
	// related to this node (form entry-points): This node participates in the creation of a 'ShowFilters' method in the parent SDPanel;
	[MethodDefAttribute("ShowFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ShowFilters_{InternalName}'")]
	[MethodDefAttribute("CloseFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_CloseFilters_{InternalName}'")]
	[MethodDefAttribute("RefreshFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_RefreshFilters_{InternalName}'")]
	[MethodDefAttribute("ModalTap", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "ModalBackground_{InternalName}.Tap")]
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
	[ControlDefAttribute("GridFilterInner", ControlType_Enum.StaticText, ControlVisibilityType_Enum.Private, "GridFilterInner_{InternalName}")]
	[ControlDefAttribute("FiltersContainerTable", ControlType_Enum.StaticText, ControlVisibilityType_Enum.Private, "FiltersContainerTable_{InternalName}")]
	[ControlDefAttribute("RefeshFilters", ControlType_Enum.StaticText, ControlVisibilityType_Enum.Private, "RefeshFilters_{InternalName}")]
	[ControlDefAttribute("ModalBackground", ControlType_Enum.StaticText, ControlVisibilityType_Enum.Private, "ModalBackground_{InternalName}")]
	[ControlDefAttribute("ShowFilters", ControlType_Enum.StaticText, ControlVisibilityType_Enum.Private, "ShowFilters_{InternalName}")]
	[ControlDefAttribute("CloseFilters", ControlType_Enum.StaticText, ControlVisibilityType_Enum.Private, "CloseFilters_{InternalName}")]
	[ControlDefAttribute("FiltersTable", ControlType_Enum.StaticText, ControlVisibilityType_Enum.Private, "FiltersTable_{InternalName}")]

	public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
	{
		// Stored in the node's property bag under "VisualizationMode"; this one value chooses the
		// layout branch, the validation rules and whether each event generator emits code.
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public VisualizationModeEnum VisualizationMode
		{			
			get
			{
				return GetPropertyValue<VisualizationModeEnum>("VisualizationMode");				
			}

			set
			{
				SetPropertyValue("VisualizationMode", value);
			}
		}

		// Passed to the layout helper when building the inner filters table for each LayoutSize;
		// IsVisibleProperty hides it when the mode is Native.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{			
			get
			{
				return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");				
			}

			set
			{
				SetPropertyValue("ResponsiveSizes", value);
			}
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only the pair ResponsiveSizes plus Native yields false; for example ResponsiveSizes
			// in OnDemand, or any other property in Native, stays visible.
			return propertyName != "ResponsiveSizes" || VisualizationMode != VisualizationModeEnum.Native;
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "ResponsiveSizes")
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else if (propertyName == "VisualizationMode")
			{
				// Zero or one child takes the single-filter setting as is; two or more parse the
				// multiple-filter setting string into the enum, and Enum.Parse throws if that
				// string names no member.
				if(this.Children.Count < 2)
					value = ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).SingleFilterDefaultVisualization;
				else
					value = (VisualizationModeEnum)Enum.Parse(typeof(VisualizationModeEnum),
						((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).MultipleFilterDefaultVisualization);
			}
			else
				value = null;
			// Unrecognized property names set value to null and report false, as does a recognized
			// name whose helper returned null.
			return (value != null);
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			// Outside Native mode each child's filter variable must occur in the rules source as
			// "&" plus its name, compared after upper-casing both; a child named Name is found by
			// "&NAME".
			if (VisualizationMode != VisualizationModeEnum.Native && this.Children.Count > 0)
			{
				var panel = this.FormDesignerPart.KBObject as SDPanel;
				var rules = panel.Parts.Get<VirtualRulesPart>().Source.ToUpper();
				if (rules == null || this.Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
				{
					// Adds the error without returning false, so the return value is decided only
					// by the Native check below.
					output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Error, new UrlPosition("http://wiki.vendor.example/wiki/servlet/hwikibypageid?20773", Messages.MoreInformation)));
				}
			}
			// Native mode with two or more children is a warning that still makes validation
			// return false; one or zero children passes.
			if (VisualizationMode == VisualizationModeEnum.Native && this.Children.Count > 1)
			{
				output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.Warning, new UrlPosition("http://wiki.vendor.example/wiki/servlet/hwikibypageid?20774", Messages.MoreInformation)));
				return false;
			}
			return true;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{

			// Native and any unlisted mode throw, so callers must not request a layout for Native
			// filters.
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

		// Two sibling canvas items are wrapped in a single dummy root so the returned string is
		// one XML fragment: the first holds the filters table, the second the full-screen modal
		// background.
		private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder nodeLayout = new StringBuilder();
			nodeLayout.Append("<dummy>");

			XmlDocument filtersTable = new XmlDocument();
			filtersTable.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));

			// Sums the dip heights of the top-level rows; rows "40dip" and "60dip" give 100. Any
			// row without a dip value stops the loop and marks the height unassigned. With no rows
			// at all the height stays assigned at 0.
			int filterHeight = 0;
			bool heightAssigned = true;
			Regex rows = new Regex(@"(\d+)dip");

			foreach (XmlNode node in filtersTable.SelectNodes("./table/row"))
			{
				string rowHeight = node.Attributes["rowHeight"]?.Value;
				if (rowHeight != null && rows.IsMatch(rowHeight))
				{
					// Only the digits of the first dip match in the attribute are used.
					filterHeight += int.Parse(rows.Matches(rowHeight)[0].Groups[1].Value);
				}
				else
				{
					heightAssigned = false;
					break;
				}
			}

			GetCanvasItemSize(heightAssigned, filterHeight, layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder);

			nodeLayout.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
			nodeLayout.Append(filtersTable.OuterXml);
			nodeLayout.Append(SDLayoutHelper.EndCanvasItem());

			// The background always spans the whole canvas with zOrder 2, below the filters item,
			// whose zOrder defaults to 3 when the template gives none.
			nodeLayout.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
			nodeLayout.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"),
				new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()),
				false, InvisibleModeEnum.CollapseSpace, true, null));
			nodeLayout.Append(SDLayoutHelper.EndTable());
			nodeLayout.Append(SDLayoutHelper.EndCanvasItem());

			nodeLayout.Append("</dummy>");

			return nodeLayout.ToString();
		}

		private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width,
			out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
		{
			// Position comes from the element enclosing the OnDemandFiltersContainerTable
			// template, so that template must exist in layoutRoot; each missing user attribute
			// becomes null.
			var filterNode = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;

			left = filterNode.Attributes["userLeft"]?.Value;
			width = filterNode.Attributes["userWidth"]?.Value;
			right = filterNode.Attributes["userRight"]?.Value;
			top = filterNode.Attributes["userTop"]?.Value;
			bottom = filterNode.Attributes["userBottom"]?.Value;
			if (filterNode.Attributes["zOrder"] != null)
				zOrder = int.Parse(filterNode.Attributes["zOrder"].Value);
			else 
				zOrder = 3;

			if (filterNode.Attributes["userHeight"] != null)
			{
				var userHeight = filterNode.Attributes["userHeight"].Value;
				
				// Percentages and explicit dip heights are kept. "0dip" is replaced by the summed
				// row height, for example "100dip", or by "100%" when some row had no dip height.
				// A missing userHeight gives null.
				if (userHeight.Contains("%"))
					canvasHeight = userHeight;
				else if (userHeight == "0dip")
					canvasHeight = heightAssigned ? $"{height}dip" : "100%";
				else
					canvasHeight = userHeight;
			}
			else
			{
				canvasHeight = null;
			}
		}

		private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
		{
			// Clone copies the template with its children, so the shared layout root is left
			// untouched; renaming controlName gives this node its own container name.
			var template = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();
			template.Attributes["controlName"].Value = GetControlNameFromId("FiltersContainerTable");

			// The placeholder inner table is dropped by overwriting the contents of its enclosing
			// element with the generated table.
			var table = template.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
			table.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null);
			// Copies the generated table's height onto the element above that cell as rowHeight,
			// which is the attribute the ./table/row loop in GetLayoutForOnDemandFilters reads.
			if (table.FirstChild.Attributes["height"] != null &&
				table.FirstChild.Attributes["height"].Value != null)
			{
				SDLayoutHelper.SetProperty(table.ParentNode, "rowHeight", table.FirstChild.Attributes["height"].Value);
			}
			
			var searchButton = template.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
			SDLayoutHelper.SetProperty(searchButton, "onClickEvent", GetEventNameFromId("RefreshFilters"));
			// An empty caption is set when the template has none, so the button carries an
			// explicit caption attribute.
			if(searchButton.Attributes["caption"] == null)
				SDLayoutHelper.SetProperty(searchButton, "caption", "");

			var closeButton = template.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
			SDLayoutHelper.SetProperty(closeButton, "onClickEvent", GetEventNameFromId("CloseFilters"));
			if (closeButton.Attributes["caption"] == null)
				SDLayoutHelper.SetProperty(closeButton, "caption", "");

			return template.OuterXml;
		}

		private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
		{
			// Unlike the on-demand path, the cloned container keeps its template controlName, and
			// there is no canvas item, close button or modal background.
			var template = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();
			template.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null);
			var searchButton = template.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
			SDLayoutHelper.SetProperty(searchButton, "onClickEvent", GetEventNameFromId("RefreshFilters"));
			return template.OuterXml;
		}

		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		[BaseDesignerNodeMethodImplementer("ModalTap")]
		public string GenerateModalTapEvent()
		{
			if(VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder code = new StringBuilder();
				
				code.AppendLine("Composite");
				code.AppendLine($"{GetControlNameFromId("ModalBackground")}.Visible = False");
				code.AppendLine($"{GetControlNameFromId("FiltersContainerTable")}.Visible = False");
				code.AppendLine("EndComposite");

				return code.ToString();
			}
			return null;

		}

		[BaseDesignerNodeMethodImplementer("ShowFilters")]
		public string GenerateShowFiltersEvent()
		{
			if(VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder code = new StringBuilder();

				code.AppendLine("Composite");
				// Snapshots every FilterNode child's value into its temporary variable before the
				// overlay opens, so the overlay edits the copies.
				foreach (FilterNode child in this.GetChildrenByType<FilterNode>())
				{
					code.AppendLine("&" + child.GetVariableNameFromId("TempFilterVariable") + 
						" = &" + child.GetVariableNameFromId("FilterVariable"));
				}
				code.AppendLine($"{GetControlNameFromId("ModalBackground")}.Visible = True");
				code.AppendLine($"{GetControlNameFromId("FiltersContainerTable")}.Visible = True");
				code.AppendLine("EndComposite");
				return code.ToString();

			}
			return null;


		}

		[BaseDesignerNodeMethodImplementer("CloseFilters")]
		public string GenerateCloseFiltersEvent()
		{
			// Only hides the overlay; temporary values are not copied back, so edits made since
			// ShowFilters are discarded.
			if(VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder code = new StringBuilder();

				code.AppendLine("Composite");
				code.AppendLine($"{GetControlNameFromId("ModalBackground")}.Visible = False");
				code.AppendLine($"{GetControlNameFromId("FiltersContainerTable")}.Visible = False");
				code.AppendLine("EndComposite");
				return code.ToString();

			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("RefreshFilters")]
		public string GenerateRefreshFiltersEvent()
		{
			// FixedPosition emits just Refresh inside the composite; OnDemand first hides the
			// overlay and copies each temporary variable back to its filter variable, so the
			// refresh uses the edited values.
			if (VisualizationMode == VisualizationModeEnum.Native)
			{
				return null;
			}

			StringBuilder code = new StringBuilder();
			code.AppendLine("Composite");
			if(VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				code.AppendLine(GetControlNameFromId("ModalBackground") + ".Visible = False");
				code.AppendLine(GetControlNameFromId("FiltersContainerTable") + ".Visible = False");
				foreach (FilterNode child in this.GetChildrenByType<FilterNode>())
				{
					code.AppendLine("&" + child.GetVariableNameFromId("FilterVariable") +
							" = &" + child.GetVariableNameFromId("TempFilterVariable"));
				}
			}
			code.AppendLine("Refresh");
			code.AppendLine("EndComposite");

			return code.ToString();
		}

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
