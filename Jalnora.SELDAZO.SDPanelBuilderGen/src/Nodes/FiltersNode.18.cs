/*
 * Acts as the designer node for a panel's filters section: the class attributes declare the
 * controls and events it owns, and two property-bag properties drive everything else. GetLayout
 * dispatches on VisualizationMode: FixedPosition and OnDemand each clone a template table found in
 * layoutRoot and fill it with the generated filter table, while Native cannot be laid out and
 * throws. The On-demand path also sums row heights, reads placement from the template, and emits a
 * second full-size canvas item holding a hidden modal background. The event generators produce
 * composite code for the on-demand flow: ShowFilters copies each filter variable into a temporary
 * one and shows the overlay, RefreshFilters copies the temporaries back, hides it and refreshes,
 * and CloseFilters or ModalTap only hide it, leaving the temporaries uncopied. In Native mode
 * every generator returns null.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Location;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Resources;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	//Controls definitions
	#region Controles definition attributes

	[ControlDef("ShowFilters", ControlType_Enum.Composite, ControlVisibilityType_Enum.Always, "ShowFilters_{InternalName}")]
	[ControlDef("RefeshFilters", ControlType_Enum.Composite, ControlVisibilityType_Enum.Always, "RefeshFilters_{InternalName}")]
	[ControlDef("GridFilterInner", ControlType_Enum.Composite, ControlVisibilityType_Enum.Always, "GridFilterInner_{InternalName}")]
	[ControlDef("CloseFilters", ControlType_Enum.Composite, ControlVisibilityType_Enum.Always, "CloseFilters_{InternalName}")]
	[ControlDef("ModalBackground", ControlType_Enum.Composite, ControlVisibilityType_Enum.Always, "ModalBackground_{InternalName}")]
	[ControlDef("FiltersContainerTable", ControlType_Enum.Composite, ControlVisibilityType_Enum.Always, "FiltersContainerTable_{InternalName}")]
	[ControlDef("FiltersTable", ControlType_Enum.Composite, ControlVisibilityType_Enum.Always, "FiltersTable_{InternalName}")]
	#endregion
	#region Events definition attributes

	//events
	[MethodDef("RefreshFilters", MethodType_Enum.Composite, MethodVisibilityType_Enum.Always, "'E_RefreshFilters_{InternalName}'")]
	[MethodDef("CloseFilters", MethodType_Enum.Composite, MethodVisibilityType_Enum.Always, "'E_CloseFilters_{InternalName}'")]
	[MethodDef("ShowFilters", MethodType_Enum.Composite, MethodVisibilityType_Enum.Always, "'E_ShowFilters_{InternalName}'")]
	[MethodDef("ModalTap", MethodType_Enum.Composite, MethodVisibilityType_Enum.Always, "ModalBackground_{InternalName}.Tap")]
	#endregion
	#region Node definition attribute

	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	#endregion
	public class FiltersNode : ObjectDesigner.UDM.BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty,
		ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
	{
		#region Properties

		// Read and written through the node's property bag under the key "VisualizationMode"; its
		// value picks which validation rules, layout path and event code apply.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public VisualizationModeEnum VisualizationMode
		{
			get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
			set { SetPropertyValue("VisualizationMode", value); }
		}

		// Passed to the table generator in both layout paths; IsVisibleProperty hides it while the
		// mode is Native.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#endregion
		#region view props

		// Every property is visible except ResponsiveSizes, which is hidden only when
		// VisualizationMode is Native.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return propertyName != "ResponsiveSizes" || this.VisualizationMode != VisualizationModeEnum.Native;
		}

		// Returns true only when a default was produced; unknown property names yield null and
		// false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "VisualizationMode")
			{
				// With two or more child filters the multiple-filter setting is used, stored as
				// text and parsed into the enum; with zero or one child the single-filter setting
				// is used directly. For example, three children take the parsed multiple-filter
				// value.
				if (Children.Count >= 2)
				{
					// Enum.Parse throws ArgumentException if the setting text is not a member name
					// of VisualizationModeEnum.
					value = Enum.Parse(typeof(VisualizationModeEnum),
						(FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).MultipleFilterDefaultVisualization);
				}
				else
				{
					value = (FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).SingleFilterDefaultVisualization;
				}
			}
			else if (propertyName == "ResponsiveSizes")
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else
			{
				value = null;
			}
			return value != null;
		}
		#endregion
		#region validations

		// Two independent checks; only the Native check can make validation fail, the other only
		// adds a warning.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.VisualizationMode != VisualizationModeEnum.Native && Children.Count > 0)
			{
				SDPanel panel = FormDesignerPart.KBObject as SDPanel;
				string rules = panel.Parts.Get<VirtualRulesPart>().Source.ToUpper();
				// The rules source is upper-cased and searched for "&" plus each child's
				// upper-cased filter variable name, so the match ignores case and is a plain
				// substring test; one missing variable is enough to add the warning.
				if (rules == null || Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
					output.Add(new OutputError(
						LanviRa.Resources.Messages.SDFilterValidationMustBeInParm,
						MessageLevel.Warning,
						new UrlPosition("http://wiki.example/docs/servlet/hwikibypageid?20773", LanviRa.Resources.Messages.MoreInformation)
						));
			}

			// In Native mode more than one child is an error that returns false; zero or one child
			// passes.
			if (this.VisualizationMode == VisualizationModeEnum.Native)
			{
				if (Children.Count > 1)
				{
					output.Add(new OutputError(
						LanviRa.Resources.Messages.SDFilterValidationOnlyOneNative,
						MessageLevel.Error,
						new UrlPosition("http://wiki.example/docs/servlet/hwikibypageid?20774", LanviRa.Resources.Messages.MoreInformation)
					));
					return false;
				}
			}
			return true;
		}
		#endregion
		#region layout generator

		// Native and unknown modes throw instead of returning layout, so callers must not request
		// a layout for them.
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			switch (this.VisualizationMode)
			{
				case VisualizationModeEnum.Native:
					throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutCannotBeGeneratedForNativeRender);

				case VisualizationModeEnum.FixedPosition:
					return this.GetLayoutForOnTopFilters(s, layoutRoot);

				case VisualizationModeEnum.OnDemand:
					return this.GetLayoutForOnDemandFilters(s, layoutRoot);

				default:
					throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDFiltersRenderUnknown);
			}
		}

		// The result wraps two sibling canvas items in a <dummy> element: first the filters table
		// placed by GetCanvasItemSize, then a full-size item holding the modal background.
		private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder layout = new StringBuilder();
			layout.Append("<dummy>");

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(this.GetLayoutForOnDemandFiltersTable(s, layoutRoot));

			// Sums fixed row heights so the canvas can fit them. For rows "40dip" and "60dip"
			// height becomes 100; a row with no rowHeight or a value such as "50%" clears
			// heightAssigned and stops the loop.
			int height = 0;
			bool heightAssigned = true;
			Regex pr = new Regex("(\\d+)dip");

			foreach (XmlNode row in doc.SelectNodes("./table/row"))
			{
				XmlAttribute rowHeightAttribute = row.Attributes["rowHeight"];
				string rowHeight = rowHeightAttribute != null ? rowHeightAttribute.Value : null;
				if (rowHeight != null && pr.IsMatch(rowHeight))
				{
					// Only the digits of the first "<n>dip" match are used, so "40dip" contributes
					// 40.
					height += int.Parse(pr.Matches(rowHeight)[0].Groups[1].Value);
					continue;
				}
				heightAssigned = false;
				break;
			}

			string left;
			string width;
			string right;
			string top;
			string canvasHeight;
			string bottom;
			int zOrder;

			// Placement comes from the template's user attributes in layoutRoot, not from the
			// cloned table built above.
			GetCanvasItemSize(heightAssigned, height, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);

			layout.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
			layout.Append(doc.OuterXml);
			layout.Append(SDLayoutHelper.EndCanvasItem());

			// This item spans the whole area at zOrder 2, below the filters item whose zOrder
			// defaults to 3. The background table inside starts invisible with collapsed space and
			// is shown only by the ShowFilters event code.
			layout.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));

			//ModalBackground
			layout.Append(SDLayoutHelper.BeginTable(
					GetControlNameFromId("ModalBackground"),
					new ClassType(FormDesignerPart.Model,
						(this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).ModalBackgroundClass.ToString()
					),
					visible: false,
					invisibleMode: InvisibleModeEnum.CollapseSpace,
					addCellStyle: true,
					customProperties: null
				)
			);
			layout.Append(SDLayoutHelper.EndTable());

			layout.Append(SDLayoutHelper.EndCanvasItem());
			layout.Append("</dummy>");
			return layout.ToString();
		}

		// Reads the user* placement attributes from the parent of the
		// OnDemandFiltersContainerTable template; each missing attribute leaves its output null,
		// and zOrder defaults to 3.
		private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
		{
			XmlNode onDemandFiltersContainerTable = layoutRoot.SelectSingleNode(
					String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")
				).ParentNode;
			string template = onDemandFiltersContainerTable.Attributes["userHeight"] != null ?
				(string)onDemandFiltersContainerTable.Attributes["userHeight"].Value : null;

			canvasHeight = null;
			if (template != null)
			{
				// "0dip" means fit the content: the summed height, e.g. "100dip", when every row
				// was fixed, otherwise "100%". Any other value is copied unchanged, and a missing
				// attribute leaves canvasHeight null.
				if (template == "0dip")
					canvasHeight = heightAssigned ? string.Format("{0}dip", height) : "100%";
				else if (template.Contains("%"))
				{
					canvasHeight = template;
				}
				else if (template.Contains("dip"))
				{
					canvasHeight = template;
				}
				else
				{
					canvasHeight = template;
				}
			}

			left = onDemandFiltersContainerTable.Attributes["userLeft"] != null ? (string)onDemandFiltersContainerTable.Attributes["userLeft"].Value : null;
			width = onDemandFiltersContainerTable.Attributes["userWidth"] != null ? (string)onDemandFiltersContainerTable.Attributes["userWidth"].Value : null;
			right = onDemandFiltersContainerTable.Attributes["userRight"] != null ? (string)onDemandFiltersContainerTable.Attributes["userRight"].Value : null;
			top = onDemandFiltersContainerTable.Attributes["userTop"] != null ? (string)onDemandFiltersContainerTable.Attributes["userTop"].Value : null;
			bottom = onDemandFiltersContainerTable.Attributes["userBottom"] != null ? (string)onDemandFiltersContainerTable.Attributes["userBottom"].Value : null;
			// int.Parse throws FormatException if zOrder is present but not an integer.
			zOrder = onDemandFiltersContainerTable.Attributes["zOrder"] != null ? int.Parse(onDemandFiltersContainerTable.Attributes["zOrder"].Value) : 3;
		}

		// Cloning keeps layoutRoot unchanged. Renaming the clone to this node's
		// FiltersContainerTable control name is what lets the generated ".Visible" statements
		// target this table.
		private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
		{
			var filtersContainerTable = ((XmlNode)layoutRoot.SelectSingleNode(
							String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable"))
						).Clone();
			filtersContainerTable.Attributes["controlName"].Value = this.GetControlNameFromId("FiltersContainerTable");
			XmlNode filterInnerTable = filtersContainerTable.SelectSingleNode(
					String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
			// The parent of the inner template table has its whole content replaced by the
			// generated filters table for the requested layout size.
			filterInnerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this,
					this.GetControlNameFromId("FiltersTable"),
					null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()
				);
			// The generated table's height, when present, is copied to rowHeight on the enclosing
			// element; that is the value the height-summing loop in GetLayoutForOnDemandFilters
			// reads.
			if (filterInnerTable.FirstChild.Attributes["height"] != null && filterInnerTable.FirstChild.Attributes["height"].Value != null)
			{
				SDLayoutHelper.SetProperty(filterInnerTable.ParentNode, "rowHeight", filterInnerTable.FirstChild.Attributes["height"].Value);
			}

			var searchButtonNode = filtersContainerTable.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
			// The search button raises RefreshFilters, which copies the temporary values back
			// before refreshing.
			SDLayoutHelper.SetProperty(searchButtonNode, "onClickEvent",
					this.GetEventNameFromId("RefreshFilters")
				);
			// A caption is forced to empty only when the template left it undefined; an existing
			// caption is kept.
			if (searchButtonNode.Attributes["caption"] == null)
			{
				SDLayoutHelper.SetProperty(searchButtonNode, "caption", "");
			}

			var closeButtonNode = filtersContainerTable.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
			// The close button raises CloseFilters, which hides the overlay without copying the
			// temporaries back, so edits made since ShowFilters are dropped.
			SDLayoutHelper.SetProperty(closeButtonNode, "onClickEvent",
					this.GetEventNameFromId("CloseFilters")
				);
			if (closeButtonNode.Attributes["caption"] == null)
			{
				SDLayoutHelper.SetProperty(closeButtonNode, "caption", "");
			}

			return filtersContainerTable.OuterXml;
		}

		// Unlike the on-demand path, the clone keeps its template control name, has no close
		// button or caption defaults, and no height is copied or summed.
		private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
		{
			var filtersContainerTable = ((XmlNode)layoutRoot.SelectSingleNode(
							String.Format(".//table[@controlName=\"{0}\"]",
							"TopFiltersContainerTable"))
						).Clone();
			var filterInnerTable = filtersContainerTable.SelectSingleNode(
					String.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;
			filterInnerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this,
					this.GetControlNameFromId("FiltersTable"),
					null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()
				);

			// Filters are applied only when the search button raises RefreshFilters.
			var searchButtonNode = filtersContainerTable.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
			SDLayoutHelper.SetProperty(searchButtonNode, "onClickEvent",
					this.GetEventNameFromId("RefreshFilters")
				);

			return filtersContainerTable.OuterXml;
		}

		#endregion
		#region grid extension (for version deprecated) 

		// Delegates entirely to SDLayoutHelper.GetRowsCells with this node.
		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		#endregion
		#region methods generator

		// Tapping the background behaves like CloseFilters: both controls are hidden and the
		// temporary filter values are not copied back. Other modes return null, meaning no code
		// for this event.
		[BaseDesignerNodeMethodImplementer("ModalTap")]
		public string GenerateModalTapEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder code = new StringBuilder();
				code.AppendLine("Composite");
				code.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
				code.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
				code.AppendLine("EndComposite");
				return code.ToString();
			}
			return null;
		}


		// Seeds each child filter's TempFilterVariable from its FilterVariable before showing the
		// overlay, so the user edits copies and the applied filters change only on refresh.
		[BaseDesignerNodeMethodImplementer("ShowFilters")]
		public string GenerateShowFiltersEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder code = new StringBuilder();
				code.AppendLine("Composite");
				// Only children of type FilterNode are included; other children get no assignment.
				foreach (FilterNode filter in GetChildrenByType<FilterNode>())
				{
					code.AppendLine(
							"&" + filter.GetVariableNameFromId("TempFilterVariable") + 
							" = &" + filter.GetVariableNameFromId("FilterVariable")
						);
				}
				code.AppendLine(String.Format("{0}.Visible = True", this.GetControlNameFromId("ModalBackground")));
				code.AppendLine(String.Format("{0}.Visible = True", this.GetControlNameFromId("FiltersContainerTable")));
				code.AppendLine("EndComposite");
				return code.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("CloseFilters")]
		public string GenerateCloseFiltersEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder code = new StringBuilder();
				code.AppendLine("Composite");
				code.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
				code.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
				code.AppendLine("EndComposite");
				return code.ToString();
			}
			return null;
		}

		// FixedPosition gets just Refresh. OnDemand first hides both controls and copies every
		// TempFilterVariable back into its FilterVariable, so the refresh uses the values edited
		// in the overlay.
		[BaseDesignerNodeMethodImplementer("RefreshFilters")]
		public string GenerateRefreshFiltersEvent()
		{
			if (this.VisualizationMode != VisualizationModeEnum.Native)
			{
				StringBuilder code = new StringBuilder();
				code.AppendLine("Composite");
				if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
				{
					code.AppendLine(this.GetControlNameFromId("ModalBackground") + ".Visible = False");
					code.AppendLine(this.GetControlNameFromId("FiltersContainerTable") + ".Visible = False");
					foreach (FilterNode filter in GetChildrenByType<FilterNode>())
					{
						code.AppendLine(
								"&" + filter.GetVariableNameFromId("FilterVariable") +
								" = &" + filter.GetVariableNameFromId("TempFilterVariable")
							);
					}
				}
				code.AppendLine("Refresh");
				code.AppendLine("EndComposite");
				return code.ToString();
			}
			return null;
		}

		//Methods related with Web Events Impl
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// Returns null for every method, so the generated events take no parameters from this
			// node.
			return null;
		}

		//Methods related with Web Events Impl
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			// Returns false for every method.
			return false;
		}

		#endregion
		#region help

		public override int GetHelpPageId()
		{
			return 20000;
		}
		#endregion
	}
}
