/*
 * Defines a panel designer node that holds a group of filters and renders them in one of three
 * modes: native, fixed at the top, or an on-demand overlay. VisualizationMode drives the whole
 * class: it sets which properties are visible, which validations run, which layout template is
 * cloned, and whether any event code is produced. Layout generation clones template tables from
 * the supplied layout root and fills their inner table with cells generated for this node's
 * children. In on-demand mode, ShowFilters copies each filter variable into its temporary
 * variable, and RefreshFilters copies the temporaries back before refreshing. CloseFilters and
 * ModalTap only hide the overlay, so edits made there are dropped.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;
using System.Xml;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Extensions;
using Artech.Common.Location;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Language.Parser;
using Artech.Architecture.Language.Parser.Objects;
using Artech.Architecture.Language.Parser.Statements;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using GarmeLin = GarmeLin.WorkWithDevices;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Genexus = Artech.Genexus.Common.CustomTypes;
using ArtechObject = Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.Logger;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible=false)]
	[ControlDef("ShowFilters", ControlType_Enum.Background, ControlVisibilityType_Enum.Auto, "ShowFilters_{InternalName}")]
	[MethodDef("ModalTap", MethodType_Enum.Base, MethodVisibilityType_Enum.Implicit, "ModalBackground_{InternalName}.Tap")]
	[MethodDef("RefreshFilters", MethodType_Enum.Base, MethodVisibilityType_Enum.Implicit, "'E_RefreshFilters_{InternalName}'")]
	[MethodDef("CloseFilters", MethodType_Enum.Base, MethodVisibilityType_Enum.Implicit, "'E_CloseFilters_{InternalName}'")]
	[ControlDef("GridFilterInner", ControlType_Enum.Background, ControlVisibilityType_Enum.Auto, "GridFilterInner_{InternalName}")]
	[ControlDef("CloseFilters", ControlType_Enum.Background, ControlVisibilityType_Enum.Auto, "CloseFilters_{InternalName}")]
	[MethodDef("ShowFilters", MethodType_Enum.Base, MethodVisibilityType_Enum.Implicit, "'E_ShowFilters_{InternalName}'")]
	[ControlDef("ModalBackground", ControlType_Enum.Background, ControlVisibilityType_Enum.Auto, "ModalBackground_{InternalName}")]
	[ControlDef("FiltersContainerTable", ControlType_Enum.Background, ControlVisibilityType_Enum.Auto, "FiltersContainerTable_{InternalName}")]
	[ControlDef("RefeshFilters", ControlType_Enum.Background, ControlVisibilityType_Enum.Auto, "RefeshFilters_{InternalName}")]
	[ControlDef("FiltersTable", ControlType_Enum.Background, ControlVisibilityType_Enum.Auto, "FiltersTable_{InternalName}")]
	public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
	{
		// Stored in the node's property bag; GetDefaultValue supplies the value used when none has
		// been set.
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public VisualizationModeEnum VisualizationMode
		{
			get { return this.GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
			set { this.SetPropertyValue("VisualizationMode", value); }
		}

		// Only meaningful for generated layouts, so IsVisibleProperty hides it in Native mode.
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public Genexus.ResponsiveSizes ResponsiveSizes
		{
			get { return this.GetPropertyValue<Genexus.ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		// ResponsiveSizes is the only property that is ever hidden, and only when the mode is
		// Native; every other name stays visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ResponsiveSizes" && this.VisualizationMode == VisualizationModeEnum.Native)
				return false;
			return true;
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The default depends on how many children exist: with two or more, the
			// multiple-filter setting is parsed from its string name into the enum; with zero or
			// one, the single-filter setting is used directly. For example, a node with three
			// filters gets the multiple-filter default. Unknown property names leave value null,
			// so the method returns false for them.
			if (propertyName == "VisualizationMode" && this.Children.Count >= 2) 
				value = Enum.Parse(typeof(VisualizationModeEnum), ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().MultipleFilterDefaultVisualization);
			else if (propertyName == "VisualizationMode")
				value = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().SingleFilterDefaultVisualization;
			else if (propertyName == "ResponsiveSizes")
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			else 
				value = null;

			return value != null ? true : false;
		}
		
		protected override bool InternalValidateData(OutputMessages output)
		{
			// In non-native modes, each child's filter variable must appear in the panel's rules
			// source as "&" plus the variable name. Both sides are upper-cased, so the check
			// ignores case: variable "Name" is satisfied by "&name". A missing variable only adds
			// an Info message and does not make validation fail.
			if (this.VisualizationMode != VisualizationModeEnum.Native && this.Children.Count > 0)
			{
				GarmeLin.Objects.SDPanel panel = this.FormDesignerPart.KBObject as GarmeLin.Objects.SDPanel;

				string rules = panel.Parts.Get<GarmeLin.Parts.VirtualRulesPart>().Source.ToUpper();
				if (rules == null || this.Children.Any((child) => {return !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper());}))
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationMustBeInParm, MessageLevel.Info,
					                           new UrlPosition("http://help.example/wiki/page?20773", LanviRa.Resources.Messages.MoreInformation)));
				}
			}

			// This is the only path that fails validation: native rendering supports a single
			// filter, so two or more children produce a warning and a false result.
			if (this.VisualizationMode == VisualizationModeEnum.Native && this.Children.Count > 1)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationOnlyOneNative, MessageLevel.Warning,
				                           new UrlPosition("http://help.example/wiki/page?20774", LanviRa.Resources.Messages.MoreInformation)));
				return false;
			}
			
			return true;
		}
		
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Native and unrecognised modes throw, because only the two custom modes have a layout
			// template to clone.
			switch(this.VisualizationMode)
			{
				case VisualizationModeEnum.Native:
					throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutCannotBeGeneratedForNativeRender);
					
				case VisualizationModeEnum.FixedPosition:
					return GetLayoutForOnTopFilters(s, layoutRoot);
					
				case VisualizationModeEnum.OnDemand:
					return GetLayoutForOnDemandFilters(s, layoutRoot);

				default:
					throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDFiltersRenderUnknown);
			}
		}
				
		private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
		{		
			StringBuilder result = new StringBuilder();

			// The "dummy" element wraps two sibling canvas items so the returned string is a
			// single well-formed XML fragment.
			result.Append("<dummy>");

			string canvasLeft, canvasWidth, canvasRight, canvasTop, canvasHeight, canvasBottom;
			int zOrder;
			int height = 0;
			bool heightAssigned = true;
			XmlDocument doc = new XmlDocument();

			doc.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));
			// Sums the heights of the table's direct rows when every row states them in dip. For
			// example, rows "40dip" and "60dip" give 100. A row with no rowHeight, or with a value
			// such as "50%", stops the loop and marks the height as unknown.
			Regex regex = new Regex(@"(\d+)dip");
			foreach (XmlNode row in doc.SelectNodes("./table/row"))
			{
				string rowHeight = (string)row.Attributes["rowHeight"]?.Value;

				if (rowHeight == null || !regex.IsMatch(rowHeight))
				{
					heightAssigned = false;
					break;
				}

				height += int.Parse(regex.Matches(rowHeight)[0].Groups[1].Value);
			}

			GetCanvasItemSize(heightAssigned, height, layoutRoot, out canvasLeft, out canvasWidth, out canvasRight, out canvasTop, out canvasHeight, out canvasBottom, out zOrder);
			result.Append(SDLayoutHelper.BeginCanvasItem(canvasLeft, canvasWidth, canvasRight, canvasTop, canvasHeight, canvasBottom, zOrder));
			result.Append(doc.OuterXml);
			result.Append(SDLayoutHelper.EndCanvasItem());

			// Second canvas item: a full-size modal background at zOrder 2, built with the class
			// named in the designer settings. Its control name is the one that the ModalTap, Close
			// and Refresh events hide.
			result.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
			result.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"), new ClassType(this.FormDesignerPart.Model, ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true, null));
			result.Append(SDLayoutHelper.EndTable());
			
			result.Append(SDLayoutHelper.EndCanvasItem());
			result.Append("</dummy>");
			
			return result.ToString();
		}
		
		// Copies the position attributes from the canvas item that wraps the on-demand template
		// table; any attribute that is absent comes back as null.
		private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
		{
			XmlNode canvasItem = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;
			
			left = (string)canvasItem.Attributes["userLeft"]?.Value;
			width = (string)canvasItem.Attributes["userWidth"]?.Value;
			right = (string)canvasItem.Attributes["userRight"]?.Value;
			top = (string)canvasItem.Attributes["userTop"]?.Value;
			bottom = (string)canvasItem.Attributes["userBottom"]?.Value;
			
			// When the template gives no zOrder, the filters item uses 3, one above the background
			// item's 2.
			zOrder = canvasItem.Attributes["zOrder"] != null ? int.Parse((string)canvasItem.Attributes["zOrder"]?.Value) : 3;

			string userHeight = (string)canvasItem.Attributes["userHeight"]?.Value;
			
			// Height rules: absent stays null; percentages and non-zero values pass through
			// unchanged; "0dip" is replaced by the summed row height when it is known. For
			// example, rows totalling 100 give "100dip", and an unknown total gives "100%".
			if (canvasItem.Attributes["userHeight"] == null)
			{
				canvasHeight = null;
			} else if (userHeight.Contains("%")) {
				canvasHeight = userHeight;
			} else if (userHeight.Contains("dip")) {
				if (userHeight == "0dip")
				{
					canvasHeight = heightAssigned ? string.Format("{0}dip", height) : "100%";
				} else {
					canvasHeight = userHeight;
				}
			} else {
				canvasHeight = userHeight;
			}
		}
		
		private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
		{
			// Clones the template so the shared layout root is not modified. The clone is renamed
			// to this node's own control name so the generated visibility statements target it.
			XmlNode filtersPartTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();
			filtersPartTable.Attributes["controlName"].Value = GetControlNameFromId("FiltersContainerTable");
			// Takes the parent of the inner template table, and its whole content is then replaced
			// by the table generated for the current layout size.
			XmlNode filtersTable = filtersPartTable.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;

			filtersTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null);
			#region This fix is for the Grids with Global GD < v16 (not rowHeight implemented)
			// Copies the first generated child's height attribute into rowHeight on the enclosing
			// element. That rowHeight is what the dip summation in GetLayoutForOnDemandFilters
			// reads.
			var filtersTablefirstChild = filtersTable.FirstChild;
			if (filtersTablefirstChild.Attributes["height"] != null && filtersTablefirstChild.Attributes["height"].Value != null)
			{
				SDLayoutHelper.SetProperty(filtersTable.ParentNode, "rowHeight", filtersTablefirstChild.Attributes["height"].Value);
			}
			#endregion

			XmlNode searchButton = filtersPartTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
			// Wires the search button to this node's RefreshFilters event, and sets an empty
			// caption only when the template has none, so any template caption is kept.
			SDLayoutHelper.SetProperty(searchButton, "onClickEvent", GetEventNameFromId("RefreshFilters"));
			if(searchButton.Attributes["caption"] == null)
				SDLayoutHelper.SetProperty(searchButton, "caption", "");

			XmlNode cancelButton = filtersPartTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
			// The close button is wired to CloseFilters, which hides the overlay without applying
			// edits.
			SDLayoutHelper.SetProperty(cancelButton, "onClickEvent", GetEventNameFromId("CloseFilters"));
			if(cancelButton.Attributes["caption"] == null)
				SDLayoutHelper.SetProperty(cancelButton, "caption", "");
						
			return filtersPartTable.OuterXml;
		}
		
		// Same cloning approach as the on-demand table, but the template keeps its own control
		// name and only a search button is wired, since nothing needs to be shown or hidden.
		private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode filtersPartTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();
			XmlNode filtersTable = filtersPartTable.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;

			filtersTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null);

			XmlNode searchButton = filtersPartTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
			SDLayoutHelper.SetProperty(searchButton, "onClickEvent", GetEventNameFromId("RefreshFilters"));
			return filtersPartTable.OuterXml;
		}

		#region IGetRowsCells implementation

		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		#endregion

		#region IMethodsGenerator implementation
		// Tapping the background behaves exactly like CloseFilters. Outside OnDemand mode it
		// returns null, so no event code is generated.
		[BaseDesignerNodeMethodImplementer("ModalTap")]
		public string GenerateModalTapEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine("Composite");
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
				sb.AppendLine ("EndComposite");
							
				return sb.ToString();
			}
			
			return null;
		}
		
		[BaseDesignerNodeMethodImplementer("ShowFilters")]
		public string GenerateShowFiltersEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine("Composite");
				// Only FilterNode children are copied. Seeding the temporaries means the overlay
				// opens with the current filter values, and those values stay unchanged until
				// RefreshFilters runs.
				foreach(FilterNode filter in this.GetChildrenByType<FilterNode>())
					sb.AppendLine("&" + filter.GetVariableNameFromId("TempFilterVariable") + " = &" + filter.GetVariableNameFromId("FilterVariable"));
				sb.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("ModalBackground")));
				sb.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("FiltersContainerTable")));
				sb.AppendLine ("EndComposite");
				
				return sb.ToString();
			}
			
			return null;
		}
				
		[BaseDesignerNodeMethodImplementer("CloseFilters")]
		public string GenerateCloseFiltersEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine("Composite");
				// Hides the overlay without copying the temporaries back, so values changed in the
				// overlay are discarded.
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
				sb.AppendLine ("EndComposite");
				
				return sb.ToString();
			}
			
			return null;
		}
				
		[BaseDesignerNodeMethodImplementer("RefreshFilters")]
		public string GenerateRefreshFiltersEvent()
		{
			// FixedPosition emits only "Refresh", because its controls bind the filter variables
			// directly. OnDemand first hides the overlay, then copies each temporary back. With
			// one filter F, the body is: hide background, hide container, "&F = &TempF", Refresh.
			if (this.VisualizationMode == VisualizationModeEnum.Native)
				return null;

			StringBuilder sb = new StringBuilder();

			sb.AppendLine("Composite");
			
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				sb.AppendLine(GetControlNameFromId("ModalBackground") + ".Visible = False");
				sb.AppendLine(GetControlNameFromId("FiltersContainerTable") + ".Visible = False");
				
				foreach(FilterNode filter in this.GetChildrenByType<FilterNode>())
					sb.AppendLine("&" + filter.GetVariableNameFromId("FilterVariable") + " = &" + filter.GetVariableNameFromId("TempFilterVariable"));
			}
			
			sb.AppendLine("Refresh");
			sb.AppendLine ("EndComposite");
			
			return sb.ToString();
		}

		// No method receives generated parameters, and user-defined parameters are never kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		#endregion
		
		public override Int32 GetHelpPageId()
		{
			return 20000;
		}
	}
}
