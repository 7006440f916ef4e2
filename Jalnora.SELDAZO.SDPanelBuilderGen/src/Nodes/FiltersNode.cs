/*
 * Defines a designer node for a group of filter children, whose visualization mode drives its
 * validation, its layout and the event code it generates. In the two non-native modes, the layout
 * clones template tables found in the supplied layout root. It inserts the generated filters table
 * and points the search and close buttons at this node's trigger events. The on-demand mode also
 * emits a canvas overlay: a modal background at z-order 2 with the filters container above it,
 * shown by ShowFilters and hidden by CloseFilters, ModalTap and RefreshFilters. ShowFilters copies
 * each filter variable into its temp variable, and RefreshFilters copies them back before
 * refreshing, so edits made in the on-demand panel take effect only on refresh.
 */
using Artech.Architecture.BL.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Packages.Patterns.WorkWithDevices.Objects;
using Artech.Packages.Patterns.WorkWithDevices.Parts;
using LanviRa.Resources;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The method and control names contain the {InternalName} placeholder, so each Filters node
	// gets its own event and control names, which the Get*NameFromId calls below resolve by id.
	[NodeDefinition("Filters", false, "Filters", InternalNameVisible = false, Description = "Filters")]

	[ChildDefinition(typeof(FilterNode), true, false)]

	[MethodDef("CloseFilters", MethodType_Enum.Trigger, MethodVisibilityType_Enum.None, "'E_CloseFilters_{InternalName}'")]
	[MethodDef("ShowFilters", MethodType_Enum.Trigger, MethodVisibilityType_Enum.None, "'E_ShowFilters_{InternalName}'")]
	[MethodDef("RefreshFilters", MethodType_Enum.Trigger, MethodVisibilityType_Enum.None, "'E_RefreshFilters_{InternalName}'")]
	[MethodDef("ModalTap", MethodType_Enum.Trigger, MethodVisibilityType_Enum.None, "ModalBackground_{InternalName}.Tap")]

	[ControlDef("ModalBackground", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ModalBackground_{InternalName}")]
	[ControlDef("RefeshFilters", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "RefeshFilters_{InternalName}")]
	[ControlDef("GridFilterInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "GridFilterInner_{InternalName}")]
	[ControlDef("CloseFilters", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "CloseFilters_{InternalName}")]
	[ControlDef("ShowFilters", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ShowFilters_{InternalName}")]
	[ControlDef("FiltersContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "FiltersContainerTable_{InternalName}")]
	[ControlDef("FiltersTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "FiltersTable_{InternalName}")]
	public class FiltersNode : BaseDesignerNode,
		INodeGetDefaultValue,
		INodeIsVisibleProperty,
		ISDLayoutGenerator,
		IGetRowsCells,
		IMethodsGenerator
	{
		// Help position attached to the error raised when a filter variable does not appear in the
		// panel's parm rule.
		private const string FILTER_NOT_IN_PARM_HELP_PAGE = "http://help.example/servlet/hwikibypageid?20773";
		// Help position attached to the warning raised when Native mode has more than one filter.
		private const string ONLY_ONE_FILTER_IN_NATIVE_HELP_PAGE = "http://help.example/servlet/hwikibypageid?20774"; 

		//Constructor
		public FiltersNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

		#region Public Properties
		// Drives validation, layout and every generated event; GetDefaultValue supplies its
		// default from the designer settings according to how many filters the node has.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public VisualizationModeEnum VisualizationMode
		{
			get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
			set { this.SetPropertyValue("VisualizationMode", value); }
		}

		// Hidden in Native mode by IsVisibleProperty; its default comes from the
		// attributes-section helper in GetDefaultValue.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion
		#region INodeIsVisibleProperty Members

		// ResponsiveSizes is the only property that can be hidden; any other name stays visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			bool isVisible = true;
			switch (propertyName)
			{
				case "ResponsiveSizes":
					isVisible = (VisualizationMode != VisualizationModeEnum.Native);
					break;
			}
			return isVisible;
		}
		#endregion

		
		#region INodeGetDefaultValue Members
		// Returns true only when a default was produced; any other property name leaves value null
		// and returns false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "VisualizationMode":
					// With zero or one filter the single-filter setting is used as is; with two or
					// more the multiple-filter setting is a string that Enum.Parse converts, so a
					// value that is not an enum name throws here. For example, three filters read
					// the multiple-filter setting.
					if (this.Children.Count < 2)
					{
						value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().SingleFilterDefaultVisualization;
					}
					else
					{
						value = Enum.Parse(typeof(VisualizationModeEnum), FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().MultipleFilterDefaultVisualization);
					}
					break;
				case "ResponsiveSizes":
					value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
			}
			return value != null;
		}

		#endregion
		#region Public Methods
		// In non-native modes every filter variable must appear as a parameter of the panel;
		// Native mode allows at most one filter.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if(this.VisualizationMode != VisualizationModeEnum.Native && this.Children.Count > 0)
			{
				SDPanel sdPanel = this.FormDesignerPart.KBObject as SDPanel;
				string rules = sdPanel.Parts.Get<VirtualRulesPart>().Source;
				// The rule source and each variable name are upper-cased so the containment test
				// ignores case; for example, the variable CustomerName is searched as
				// "&CUSTOMERNAME". A null source counts as missing every filter.
				if (rules != null)
					rules = rules.ToUpperInvariant();
				//Check if all filters are in sdpanel parm rule
				if (rules == null || this.Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpperInvariant())))
				{
					// A single error is added, however many filters are missing.
					output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Error,new UrlPosition(FILTER_NOT_IN_PARM_HELP_PAGE,Messages.MoreInformation)));
				}
			}
			// Only this case makes the method return false; the parm-rule check reports through
			// output alone and still returns true.
			if(this.VisualizationMode == VisualizationModeEnum.Native && this.Children.Count > 1)
			{
				output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.Warning,new UrlPosition(ONLY_ONE_FILTER_IN_NATIVE_HELP_PAGE, Messages.MoreInformation)));
				return false;
			}
			return true;
		}

		#region Layout
		// Control names of the template tables and actions inside layoutRoot that the layout
		// methods look up and clone.
		static class LayoutConstants
		{
			public const string TopFiltersInnerTable = "TopFiltersInnerTable";
			public const string TopFiltersContainerTable = "TopFiltersContainerTable";
			public const string TopFiltersSearchButton = "TopFiltersSearchButton";

			public const string OnDemandFiltersContainerTable = "OnDemandFiltersContainerTable";
			public const string OnDemandFiltersInnerTable = "OnDemandFiltersInnerTable";
			public const string OnDemandFiltersSearchButton = "OnDemandFiltersSearchButton";
			public const string OnDemandFiltersCloseButton = "OnDemandFiltersCloseButton";
		}

		// Native mode throws because no layout is generated for it, and an unknown mode throws as
		// well.
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			switch (this.VisualizationMode)
			{
				case VisualizationModeEnum.Native:
					throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
				case VisualizationModeEnum.FixedPosition:
					return this.GetLayoutForOnTopFilters(s, layoutRoot);
				case VisualizationModeEnum.OnDemand:
					return this.GetLayoutForOnDemandFilters(s, layoutRoot);
				default:
					throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
			}
		}

		// Returns two canvas items: first the filters container, sized from the template, then the
		// full-screen modal background.
		private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			// The dummy element gives the two sibling canvas items a single root.
			sb.Append("<dummy>");
			XmlDocument layout = new XmlDocument();
			layout.LoadXml(this.GetLayoutForOnDemandFiltersTable(s, layoutRoot));

			//Fix height of container
			int height = 0;
			// Sums the dip heights of the top-level rows; the first row without a dip rowHeight
			// clears heightAssigned and stops the sum. For example, rows of "40dip" and "120dip"
			// give 160, while a "50%" row makes the sum unusable. With no rows, heightAssigned
			// stays true and height stays 0.
			bool heightAssigned = true;
			Regex heightRegex = new Regex("(\\d+)dip");
			foreach (XmlNode rowNode in layout.SelectNodes("./table/row"))
			{
				string rowHeight = rowNode.Attributes["rowHeight"] != null ? rowNode.Attributes["rowHeight"].Value : null;

				if (rowHeight == null || !heightRegex.IsMatch(rowHeight))
				{
					heightAssigned = false;
					break;
				}
				// Only the first number followed by "dip" in the attribute is added.
				height += int.Parse(heightRegex.Matches(rowHeight)[0].Groups[1].Value);
			}

			string left;
			string width;
			string right;
			string top;
			string canvasHeight;
			string bottom;
			int zOrder;
			// Position and z-order come from the template container in layoutRoot, not from the
			// cloned copy.
			this.GetCanvasItemSize(heightAssigned, height,layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);

			sb.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
			sb.Append(layout.OuterXml);
			sb.Append(SDLayoutHelper.EndCanvasItem());

			//Background
			sb.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
			// The background uses the ModalBackground control name, so tapping it fires the
			// ModalTap trigger that hides the overlay; its canvas item fills the screen at z-order
			// 2, under the container.
			sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("ModalBackground"),new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true, null));
			sb.Append(SDLayoutHelper.EndTable());
			sb.Append(SDLayoutHelper.EndCanvasItem());
			
			sb.Append("</dummy>");
			return sb.ToString();
		}

		// Reads the user position attributes from the parent of the template container table; any
		// missing attribute becomes null, and zOrder falls back to 3.
		private void GetCanvasItemSize(bool heightAssigned, int height,XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
		{
			XmlNode containerTable = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", LayoutConstants.OnDemandFiltersContainerTable)).ParentNode;
			left = containerTable.Attributes["userLeft"] != null ? containerTable.Attributes["userLeft"].Value : null;
			width = containerTable.Attributes["userWidth"] != null ? containerTable.Attributes["userWidth"].Value : null;
			right = containerTable.Attributes["userRight"] != null ? containerTable.Attributes["userRight"].Value : null;
			top = containerTable.Attributes["userTop"] != null ? containerTable.Attributes["userTop"].Value : null;
			bottom = containerTable.Attributes["userBottom"] != null ? containerTable.Attributes["userBottom"].Value : null;
			if(containerTable.Attributes["zOrder"] != null)
			{
				zOrder = int.Parse(containerTable.Attributes["zOrder"].Value);
			}
			else
			{
				//Above the background (2)
				zOrder = 3;
			}
			// A percent height is kept; a height of exactly "0dip" becomes the summed row height,
			// or "100%" when not every row had a fixed dip height; any other value is kept. For
			// example, "0dip" with rows of 40 and 120 gives "160dip".
			if (containerTable.Attributes["userHeight"] != null)
			{
				string containerHeight = containerTable.Attributes["userHeight"].Value;
				if (containerHeight.Contains("%"))
				{
					canvasHeight = containerHeight;
				}
				else if (containerHeight.Contains("dip"))
				{
					if (containerHeight == "0dip")
					{
						//Fix container height
						canvasHeight = heightAssigned ? String.Format("{0}dip", height) : "100%";
					}
					else
					{
						//Height is size + dip
						canvasHeight = containerHeight;
					}
				}
				else
				{
					//Height has no suffix, use as it is
					canvasHeight = containerHeight;
				}
			}
			else
			{
				//No height set
				canvasHeight = null;
			}
		}

		// The template container is cloned so that layoutRoot is left unchanged, then renamed to
		// this node's FiltersContainerTable control, which the generated events show and hide.
		private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode container = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", LayoutConstants.OnDemandFiltersContainerTable)).Clone();
			//update controlName for container
			container.Attributes["controlName"].Value = this.GetControlNameFromId("FiltersContainerTable");		
			// Takes the parent of the template inner table, so replacing its InnerXml swaps the
			// template table for the generated filters table.
			XmlNode innerTable = container.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", LayoutConstants.OnDemandFiltersInnerTable)).ParentNode;
			innerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"),null,(this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
			// Height for this container
			if (innerTable.FirstChild.Attributes["height"] != null && innerTable.FirstChild.Attributes["height"].Value != null)
			{
				// The generated table's height is written as rowHeight on the enclosing node,
				// where GetLayoutForOnDemandFilters reads it when summing row heights.
				SDLayoutHelper.SetProperty(innerTable.ParentNode, "rowHeight", innerTable.FirstChild.Attributes["height"].Value);
			}

			// The search button fires RefreshFilters; a missing caption is set to an empty string.
			XmlNode searchButton = container.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", LayoutConstants.OnDemandFiltersSearchButton));
			SDLayoutHelper.SetProperty(searchButton, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));
			if(searchButton.Attributes["caption"] == null)
			{
				SDLayoutHelper.SetProperty(searchButton, "caption", "");
			}

			// The close button fires CloseFilters; its caption gets the same empty default.
			XmlNode closeButton = container.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", LayoutConstants.OnDemandFiltersCloseButton));
			SDLayoutHelper.SetProperty(closeButton, "onClickEvent", this.GetEventNameFromId("CloseFilters"));
			if(closeButton.Attributes["caption"] == null)
			{
				SDLayoutHelper.SetProperty(closeButton, "caption", "");
			}
			return container.OuterXml;
		}

		// Fixed position keeps the template container's control name and wires only a search
		// button; no height is fixed and no background is added.
		private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode container = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", LayoutConstants.TopFiltersContainerTable)).Clone();
			
			XmlNode innerTable = container.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", LayoutConstants.TopFiltersInnerTable)).ParentNode;
			innerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"),null,(this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());

			XmlNode searchButton = container.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", LayoutConstants.TopFiltersSearchButton));
			SDLayoutHelper.SetProperty(searchButton, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));
			
			return container.OuterXml;
		}

		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}
		#endregion

		#region IMethodsGranetorimplementation
		// Returns null outside OnDemand mode; in OnDemand it hides the background and the
		// container, the same code that CloseFilters produces.
		[BaseDesignerNodeMethodImplementer(EventsId.ModalTap)]
		public string GenerateModalTapEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Composite");
				sb.AppendLine(String.Format("{0}.Visible = False",this.GetControlNameFromId("ModalBackground")));
				sb.AppendLine(String.Format("{0}.Visible = False",this.GetControlNameFromId("FiltersContainerTable")));
				sb.AppendLine("EndComposite");
				return sb.ToString();
			}
			return null;
		}

		// Copies each applied filter value into its temp variable before showing the overlay, so
		// the panel opens with the current values.
		[BaseDesignerNodeMethodImplementer(EventsId.ShowFilters)]
		public string GenerateShowFiltersEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Composite");
				foreach (FilterNode filterNode in this.GetChildrenByType<FilterNode>())
				{
					sb.AppendLine("&" + filterNode.GetVariableNameFromId("TempFilterVariable") + " = &" + filterNode.GetVariableNameFromId("FilterVariable"));
				}
				sb.AppendLine(String.Format("{0}.Visible = True", this.GetControlNameFromId("ModalBackground")));
				sb.AppendLine(String.Format("{0}.Visible = True", this.GetControlNameFromId("FiltersContainerTable")));
				sb.AppendLine("EndComposite");
				return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer(EventsId.CloseFilters)]
		public string GenerateCloseFiltersEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Composite");
				sb.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
				sb.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
				sb.AppendLine("EndComposite");
				return sb.ToString();
			}
			return null;
		}

		// FixedPosition only refreshes. In OnDemand mode, the temp values are copied back to the
		// filter variables before Refresh, so the refresh sees the user's edits. Native mode
		// returns null.
		[BaseDesignerNodeMethodImplementer(EventsId.RefreshFilters)]
		public string GenerateRefreshFiltersEvent()
		{
			if (this.VisualizationMode != VisualizationModeEnum.Native)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Composite");
				if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
				{
					sb.AppendLine(this.GetControlNameFromId("ModalBackground") + ".Visible = False");
					sb.AppendLine(this.GetControlNameFromId("FiltersContainerTable") + ".Visible = False");
					foreach (FilterNode filterNode in this.GetChildrenByType<FilterNode>())
					{
						sb.AppendLine("&" + filterNode.GetVariableNameFromId("FilterVariable") + " = &" + filterNode.GetVariableNameFromId("TempFilterVariable"));
					}
				}
				sb.AppendLine("Refresh");
				sb.AppendLine("EndComposite");
				return sb.ToString();
			}
			return null;
		}

		// None of the triggers take parameters.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Returning false means user-edited parameters of these methods are not kept.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		/// <summary>
		/// Help proper argument
		/// </summary>
		/// <returns>HelpID</returns>
		public override int GetHelpPageId()
		{
			return 20000;
		}

		#endregion

		// Ids matching the ControlDef attributes; RefeshFilters keeps the same spelling as its
		// ControlDef so the lookup by id matches.
		internal static class ControlsId
		{
			public const string FiltersTable = "FiltersTable";
			public const string FiltersContainerTable = "FiltersContainerTable";
			
			public const string RefeshFilters = "RefeshFilters";
			public const string CloseFilters = "CloseFilters";
			public const string GridFilterInner = "GridFilterInner";
			public const string ShowFilters = "ShowFilters";
			public const string ModalBackground = "ModalBackground";
		}

		/// <summary>
		/// Trigger methods
		/// </summary>
		internal static class EventsId
		{
			/// <summary>
			/// Ids matching the MethodDef attributes and the BaseDesignerNodeMethodImplementer
			/// attributes of the Generate*Event methods.
			/// </summary>
			public const string RefreshFilters = "RefreshFilters";
			public const string CloseFilters = "CloseFilters";
			public const string ShowFilters = "ShowFilters";
			public const string ModalTap = "ModalTap";
		}
	}
}
