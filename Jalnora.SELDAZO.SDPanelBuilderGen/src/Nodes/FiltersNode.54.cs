/*
 * Defines a designer node that groups filter children and, based on its visualization mode,
 * produces both layout XML and event source. In Native mode no layout is produced, because
 * GetLayout throws. In FixedPosition mode a top-filters template is cloned from the layout root,
 * its inner table is filled with the children's responsive table, and its search button is wired
 * to the refresh event. OnDemand mode does the same with another template, wraps it in a canvas
 * item sized from the template's user attributes and the summed dip row heights, and adds a
 * full-screen modal background. The generated events toggle that modal and the container: Show
 * copies each filter variable into a temporary one, and Refresh copies the temporaries back before
 * refreshing.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The ids declared here, such as ModalBackground, FiltersContainerTable and RefreshFilters,
	// are the ones passed to GetControlNameFromId and GetEventNameFromId below. Each name pattern
	// carries an {InternalName} placeholder.
	[ControlDef("ShowFilters", ControlType_Enum.Button, ControlVisibilityType_Enum.Default, "ShowFilters_{InternalName}", false)]
	[ControlDef("CloseFilters", ControlType_Enum.Button, ControlVisibilityType_Enum.Default, "CloseFilters_{InternalName}", false)]
	[ControlDef("GridFilterInner", ControlType_Enum.Button, ControlVisibilityType_Enum.Default, "GridFilterInner_{InternalName}", false)]
	[ControlDef("FiltersTable", ControlType_Enum.Button, ControlVisibilityType_Enum.Default, "FiltersTable_{InternalName}", false)]
	[ControlDef("ModalBackground", ControlType_Enum.Button, ControlVisibilityType_Enum.Default, "ModalBackground_{InternalName}", false)]
	[ControlDef("FiltersContainerTable", ControlType_Enum.Button, ControlVisibilityType_Enum.Default, "FiltersContainerTable_{InternalName}", false)]
	[ControlDef("RefeshFilters", ControlType_Enum.Button, ControlVisibilityType_Enum.Default, "RefeshFilters_{InternalName}", false)]
	[MethodDef("ShowFilters", MethodType_Enum.Focus, MethodVisibilityType_Enum.Default, "'E_ShowFilters_{InternalName}'", false)]
	[MethodDef("CloseFilters", MethodType_Enum.Focus, MethodVisibilityType_Enum.Default, "'E_CloseFilters_{InternalName}'", false)]
	[MethodDef("RefreshFilters", MethodType_Enum.Focus, MethodVisibilityType_Enum.Default, "'E_RefreshFilters_{InternalName}'", false)]
	[MethodDef("ModalTap", MethodType_Enum.Focus, MethodVisibilityType_Enum.Default, "ModalBackground_{InternalName}.Tap", false)]
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
	public class FiltersNode : BaseDesignerNode, IGetRowsCells, IMethodsGenerator, ISDLayoutGenerator, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		#region Properties

		// Stored in the node's property bag. When no value is set, GetDefaultValue supplies it
		// from the designer settings according to the child count.
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public VisualizationModeEnum VisualizationMode
		{
			get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
			set { SetPropertyValue("VisualizationMode", value); }
		}

		// Its default is resolved on adding or removing a node, and its visibility on a parent
		// change. IsVisibleProperty hides it in Native mode.
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		// ResponsiveSizes only feeds the table generation used by the FixedPosition and OnDemand
		// layouts, which is why it is hidden when the mode is Native. Every other property stays
		// visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ResponsiveSizes" && VisualizationMode == VisualizationModeEnum.Native)
			{
				return false;
			}

			return true;
		}

		// Returns true only when a default was produced. Any property name other than the two
		// handled here leaves value null and returns false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			if (propertyName == "VisualizationMode")
			{
				// Zero or one child takes the single-filter setting as is. Two or more children
				// parse the multiple-filter setting string into the enum, and Enum.Parse throws if
				// that string names no member.
				if (Children.Count < 2)
				{
					value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().SingleFilterDefaultVisualization;
				}
				else
				{
					value = Enum.Parse(typeof(VisualizationModeEnum), FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().MultipleFilterDefaultVisualization);
				}
			}
			else if (propertyName == "ResponsiveSizes")
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}

			return value != null;
		}

		#endregion

		#region Overrides

		// Any mode other than Native with children checks that the rules mention every filter
		// variable. Native mode allows at most one child.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (VisualizationMode != VisualizationModeEnum.Native && Children.Count > 0)
			{
				SDPanel sdPanel = FormDesignerPart.KBObject as SDPanel;
				// Both the rules source and the variable names are upper-cased, so the containment
				// test below ignores case.
				string rules = sdPanel.Parts.Get<VirtualRulesPart>().Source?.ToUpper();

				// A child with variable Name passes when "&NAME" occurs anywhere in the rules,
				// since this is a plain substring test. Null rules flag the node even when every
				// child would otherwise match.
				if (rules == null || Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
				{
					// Logged at Attention level, so it does not make validation return false.
					output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Attention, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20773", Messages.MoreInformation)));
				}
			}

			if (VisualizationMode == VisualizationModeEnum.Native)
			{
				if (this.Children.Count > 1)
				{
					// This is the only path that fails validation.
					output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.GenerationError, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20774", Messages.MoreInformation)));
					return false;
				}
			}

			return true;
		}

		// Dispatches on the mode. Native and any unrecognized value throw instead of returning a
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

		#endregion

		#region Methods

		// Both canvas items are appended under a single <dummy> element, so the returned string
		// has one root element.
		private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder layout = new StringBuilder();
			layout.Append("<dummy>");

			XmlDocument TopFiltersContainerTable = new XmlDocument();
			// The generated table is parsed back into a document so its row heights can be read.
			TopFiltersContainerTable.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));

			int filterHeight = 0;
			bool heightAssigned = true;

			Regex regex = new Regex(@"(\d+)dip");
			// The rows must all carry a dip height for a total to exist. For example, rows of
			// 40dip and 60dip give 100. The first row that has no rowHeight, or no digits followed
			// by dip, clears heightAssigned and stops the loop.
			foreach (XmlNode row in TopFiltersContainerTable.SelectNodes("./table/row"))
			{
				string rowHeight = row.Attributes["rowHeight"] == null ? null : row.Attributes["rowHeight"].Value;
				if (rowHeight != null && regex.IsMatch(rowHeight))
				{
					// This match collection should have groups "0" (original string) and "1" (only the number)
					var matches = regex.Matches(rowHeight);
					filterHeight += int.Parse(matches[0].Groups[1].Value);
				}
				else
				{
					heightAssigned = false;
					break;
				}
			}

			// The filters container canvas height calculation:
			//  If there are rows with height and they are not defined as dips... the height cannot be calculated and it
			//  wont have height.
			// If there are only dip formatted rows, the height is the sum of these heights.

			// Canvas params defaults
			string left;
			string width;
			string right;
			string top;
			string canvasHeight;
			string bottom;
			int zOrder;

			// Calculate the canvas size based on the filter height
			GetCanvasItemSize(heightAssigned, filterHeight, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);

			// The filters table goes inside a canvas item whose geometry comes from
			// GetCanvasItemSize, with a default zOrder of 3 against the modal background's 2.
			layout.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
			layout.Append(TopFiltersContainerTable.OuterXml);
			layout.Append(SDLayoutHelper.EndCanvasItem());

			// Modal background layout
			layout.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
			// The background is an empty table covering the whole canvas and styled with the
			// settings' ModalBackgroundClass. Its control name is the ModalBackground control that
			// the generated events show and hide and whose Tap event is ModalTap.
			layout.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"), new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true));
			layout.Append(SDLayoutHelper.EndTable());
			layout.Append(SDLayoutHelper.EndCanvasItem());

			layout.Append("</dummy>");

			return layout.ToString();
		}

		// Reads its attributes from the parent of the original OnDemandFiltersContainerTable in
		// layoutRoot, not from the clone. userHeight wins when present, and a missing userHeight
		// yields a null height.
		private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
		{
			// Get from the layout definition the node that holds the filters container table
			XmlNode TopFiltersContainerTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;
			// If the container has an userHeight property, it has priority over everything
			if (TopFiltersContainerTable.Attributes["userHeight"] != null)
			{
				canvasHeight = (string)TopFiltersContainerTable.Attributes["userHeight"].Value;
				if (canvasHeight.Contains("%"))
				{
					// Percentage heights are used as the user set them
				}
				else if (canvasHeight.Contains("dip"))
				{
					// Only the exact value "0dip" is recomputed. Any other dip value, a
					// percentage, or an unrecognized format is passed through unchanged.
					if (canvasHeight == "0dip")
					{
						// With rows of 40dip and 60dip this gives "100dip". If any row lacked a
						// dip height it gives "100%".
						canvasHeight = (heightAssigned ? string.Format("{0}dip", height) : "100%");
					}
				}
				else
				{
					// No format specified or not recognized, just use what the user said
				}
			}
			else
			{
				// User height is not specified, the canvas gets no height
				canvasHeight = null;
			}

			// Parse the calculated user properties from the XML node
			if (TopFiltersContainerTable.Attributes["zOrder"] != null)
			{
				// int.Parse throws if the attribute is not an integer.
				zOrder = int.Parse(TopFiltersContainerTable.Attributes["zOrder"].Value);
			}
			else
			{
				zOrder = 3;
			}

			// Absent user attributes reach BeginCanvasItem as null.
			left = TopFiltersContainerTable.Attributes["userLeft"] == null ? null : TopFiltersContainerTable.Attributes["userLeft"].Value;
			width = TopFiltersContainerTable.Attributes["userWidth"] == null ? null : TopFiltersContainerTable.Attributes["userWidth"].Value;
			right = TopFiltersContainerTable.Attributes["userRight"] == null ? null : TopFiltersContainerTable.Attributes["userRight"].Value;
			top = TopFiltersContainerTable.Attributes["userTop"] == null ? null : TopFiltersContainerTable.Attributes["userTop"].Value;
			bottom = TopFiltersContainerTable.Attributes["userBottom"] == null ? null : TopFiltersContainerTable.Attributes["userBottom"].Value;
		}

		/// <summary>
		/// Gets the layout for the SD Filters when the properties is set to OnDemand
		/// </summary>
		/// <param name="s">Layout size</param>
		/// <returns></returns>
		private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
		{
			// The template is cloned so layoutRoot stays untouched for later lookups. Renaming the
			// clone to this node's FiltersContainerTable control lets the generated events toggle
			// its visibility.
			XmlNode TopFiltersContainerTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();
			TopFiltersContainerTable.Attributes["controlName"].Value = GetControlNameFromId("FiltersContainerTable");

			// The parent of the inner-table placeholder has its whole content replaced by the
			// table generated for this layout size. The placeholder table itself is discarded.
			XmlNode TopFiltersInnerTable = TopFiltersContainerTable.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
			TopFiltersInnerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"));

			// A height on the generated table is copied as rowHeight onto the cell's parent. That
			// rowHeight is what GetLayoutForOnDemandFilters later sums as dips.
			if (TopFiltersInnerTable.FirstChild.Attributes["height"] != null && TopFiltersInnerTable.FirstChild.Attributes["height"].Value != null)
			{
				SDLayoutHelper.SetProperty(TopFiltersInnerTable.ParentNode, "rowHeight", TopFiltersInnerTable.FirstChild.Attributes["height"].Value);
			}

			// The search button raises this node's RefreshFilters event. A missing caption is set
			// to empty.
			XmlNode searchButton = TopFiltersContainerTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
			SDLayoutHelper.SetProperty(searchButton, "onClickEvent", GetEventNameFromId("RefreshFilters"));
			if (searchButton.Attributes["caption"] == null)
			{
				SDLayoutHelper.SetProperty(searchButton, "caption", "");
			}

			// The close button raises CloseFilters and gets the same empty-caption default.
			XmlNode closeButton = TopFiltersContainerTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
			SDLayoutHelper.SetProperty(closeButton, "onClickEvent", GetEventNameFromId("CloseFilters"));
			if (closeButton.Attributes["caption"] == null)
			{
				SDLayoutHelper.SetProperty(closeButton, "caption", "");
			}

			return TopFiltersContainerTable.OuterXml;
		}

		/// <summary>
		/// Gets the layout for the SD Filters when the properties is set to TopScreen
		/// </summary>
		/// <param name="s">Layout size</param>
		/// <returns></returns>
		private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
		{
			// Unlike the OnDemand layout, this keeps the template's container name, adds no canvas
			// or modal background, and sets no captions.
			XmlNode TopFiltersContainerTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();

			XmlNode TopFiltersInnerTable = TopFiltersContainerTable.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;
			TopFiltersInnerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"));

			XmlNode searchButton = TopFiltersContainerTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
			SDLayoutHelper.SetProperty(searchButton, "onClickEvent", GetEventNameFromId("RefreshFilters"));

			return TopFiltersContainerTable.OuterXml;
		}

		#endregion

		#region IGetRowsCells members

		// Delegates the row and cell computation for this node to SDLayoutHelper.
		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		#endregion

		#region IMethodsGenerator members

		// Only OnDemand mode gets an implementation, which hides the modal background and the
		// container together. Other modes return null.
		[BaseDesignerNodeMethodImplementer("ModalTap")]
		public string GenerateModalTapEvent()
		{
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder method = new StringBuilder();

				method.AppendLine("Composite");
				// Make the modal invisible
				method.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
				// Make the containter invisible
				method.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));

				method.AppendLine("EndComposite");

				return method.ToString();
			}

			return null;
		}

		// Before showing the panel in OnDemand mode, each FilterNode's temporary variable is
		// loaded from its applied filter variable. Other modes return null.
		[BaseDesignerNodeMethodImplementer("ShowFilters")]
		public string GenerateShowFiltersEvent()
		{
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder showEvent = new StringBuilder();

				showEvent.AppendLine("Composite");

				var children = base.GetChildrenByType<FilterNode>();
				foreach (FilterNode child in children)
				{
					showEvent.AppendLine(string.Format("&{0} = &{1}", child.GetVariableNameFromId("TempFilterVariable"), child.GetVariableNameFromId("FilterVariable")));
				}

				showEvent.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("ModalBackground")));
				showEvent.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("FiltersContainerTable")));

				showEvent.AppendLine("EndComposite");

				return showEvent.ToString();
			}

			return null;
		}

		// Close only hides the panel. The temporaries are not copied back, so the applied filter
		// variables keep their previous values.
		[BaseDesignerNodeMethodImplementer("CloseFilters")]
		public string GenerateCloseFiltersEvent()
		{
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder close = new StringBuilder();

				close.AppendLine("Composite");

				// Close the modal
				close.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
				close.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));

				close.AppendLine("EndComposite");

				return close.ToString();
			}

			return null;
		}

		// In OnDemand mode the panel is hidden and each temporary is copied into its filter
		// variable before Refresh. FixedPosition mode emits only Refresh inside the Composite
		// block, and Native mode returns null.
		[BaseDesignerNodeMethodImplementer("RefreshFilters")]
		public string GenerateRefreshFiltersEvent()
		{
			if (VisualizationMode == VisualizationModeEnum.Native)
			{
				return null;
			}

			StringBuilder refresh = new StringBuilder();

			refresh.AppendLine("Composite");

			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				// Hide the modal
				refresh.AppendLine(GetControlNameFromId("ModalBackground") + ".Visible = False");
				refresh.AppendLine(GetControlNameFromId("FiltersContainerTable") + ".Visible = False");

				// Save filter variables
				var children = base.GetChildrenByType<FilterNode>();
				foreach (FilterNode child in children)
				{
					refresh.AppendLine(string.Format("&{0} = &{1}", child.GetVariableNameFromId("FilterVariable"), child.GetVariableNameFromId("TempFilterVariable")));
				}
			}

			refresh.AppendLine("Refresh");

			refresh.AppendLine("EndComposite");

			return refresh.ToString();
		}

		#endregion

		#region IMethodsGenerator members

		// None of this node's methods take parameters, and user-entered parameters are never kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		#endregion

		#region BaseDesignerNode overrides

		public override int GetHelpPageId()
		{
			return 20000;
		}

		#endregion
	}
}
