/*
 * Generates the designer node for a panel's filter section: it picks and validates a visualization
 * mode, builds the layout XML for it, and emits the event code that shows, hides and applies the
 * filters. GetLayout sends FixedPosition and OnDemand modes to builders that clone a template
 * table from the layout root. The builders put the generated filters table inside the clone and
 * wire its buttons to the node's RefreshFilters and CloseFilters events. In OnDemand mode, the
 * Show, Refresh, Close and ModalTap generators share one protocol: the filters are edited in
 * temporary variables and only copied back on refresh.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using GarmeLin.WorkWithDevices.Parts;
using GarmeLin.WorkWithDevices.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
	[ControlDef("ShowFilters", ControlType_Enum.Normal, ControlVisibilityType_Enum.DesignAndRun, "ShowFilters_{InternalName}")]
	[ControlDef("CloseFilters", ControlType_Enum.Normal, ControlVisibilityType_Enum.DesignAndRun, "CloseFilters_{InternalName}")]
	[ControlDef("GridFilterInner", ControlType_Enum.Normal, ControlVisibilityType_Enum.DesignAndRun, "GridFilterInner_{InternalName}")]
	[MethodDef("ShowFilters", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.DesignAndRun, "'E_ShowFilters_{InternalName}'")]
	[MethodDef("CloseFilters", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.DesignAndRun, "'E_CloseFilters_{InternalName}'")]
	[MethodDef("RefreshFilters", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.DesignAndRun, "'E_RefreshFilters_{InternalName}'")]
	[ControlDef("FiltersTable", ControlType_Enum.Normal, ControlVisibilityType_Enum.DesignAndRun, "FiltersTable_{InternalName}")]
	[MethodDef("ModalTap", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.DesignAndRun, "ModalBackground_{InternalName}.Tap")]
	[ControlDef("ModalBackground", ControlType_Enum.Normal, ControlVisibilityType_Enum.DesignAndRun, "ModalBackground_{InternalName}")]
	[ControlDef("FiltersContainerTable", ControlType_Enum.Normal, ControlVisibilityType_Enum.DesignAndRun, "FiltersContainerTable_{InternalName}")]
	[ControlDef("RefeshFilters", ControlType_Enum.Normal, ControlVisibilityType_Enum.DesignAndRun, "RefeshFilters_{InternalName}")]
	public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
	{
		// An empty resolver key sends the default through GetDefaultValue, which depends on how
		// many filters the node holds.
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

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition()]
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
			// Responsive sizes are hidden in Native mode because GetLayout builds no layout for
			// it, so they would have no effect.
			if (propertyName == "ResponsiveSizes" && VisualizationMode == VisualizationModeEnum.Native)
				return false;

			return true;
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			// With zero or one child filter the single-filter setting applies. From two children
			// up, the multiple-filter setting is converted to VisualizationModeEnum by parsing its
			// name, so both setting types must share member names.
			if (propertyName == "VisualizationMode")
			{
				if (Children.Count < 2)
					value = ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).SingleFilterDefaultVisualization;
				else
					value = (VisualizationModeEnum)Enum.Parse(typeof(VisualizationModeEnum), ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).MultipleFilterDefaultVisualization.ToString());
			}
			else if (propertyName == "ResponsiveSizes")
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}

			// The method reports a default only when one of the two known properties produced a
			// non-null value; any other property name gives false.
			return value != null;
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			// Non-native modes bind each filter to a variable that must arrive as a parameter. The
			// rules source is searched case-insensitively for "&" plus each child's FilterVariable
			// name, and one missing variable is enough to add the error.
			if (VisualizationMode != VisualizationModeEnum.Native && this.Children.Count > 0)
			{
				SDPanel panel = FormDesignerPart.KBObject as SDPanel;
				string rules = panel.Parts.Get<VirtualRulesPart>().Source.ToUpper();

				if (Children.Any(x => !rules.Contains("&" + x.GetVariableNameFromId("FilterVariable").ToUpper())))
				{
					output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Error, new UrlPosition("http://wiki.docs.example/docs/servlet/hwikibypageid?20773", Messages.MoreInformation)));
				}
			}

			// Native rendering supports a single filter, so two or more children produce a warning
			// and make validation return false.
			if (this.Children.Count > 1 &&
				VisualizationMode == VisualizationModeEnum.Native)
			{
				output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.Warning, new UrlPosition("http://wiki.docs.example/docs/servlet/hwikibypageid?20774", Messages.MoreInformation)));
				return false;
			}

			return true;
		}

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

		// The result wraps two canvas items in a dummy root so it stays a single XML element. The
		// first item is the positioned filters table. The second is a full-size modal background
		// table at zOrder 2.
		private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<dummy>");

			XmlDocument layoutDoc = new XmlDocument();
			layoutDoc.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));

			// Sums the dip heights of the table's direct rows. For example, rows of "40dip" and
			// "60dip" give 100. One row with no rowHeight, or without a dip value, clears
			// heightAssigned and stops the sum.
			int height = 0;
			bool heightAssigned = true;
			Regex expr = new Regex(@"(\d+)dip");
			foreach (XmlNode row in layoutDoc.SelectNodes("./table/row"))
			{
				string rowHeight = (row.Attributes["rowHeight"] != null) ? (string)row.Attributes["rowHeight"].Value : null;
				if (rowHeight != null && expr.IsMatch(rowHeight))
					height += int.Parse(expr.Matches(rowHeight)[0].Groups[1].Value);
				else
				{
					heightAssigned = false;
					break;
				}
			}
			string left;
			string width;
			string right;
			string top;
			string canvasHeight;
			string bottom;
			int zOrder;
			GetCanvasItemSize(heightAssigned, height, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);

			sb.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
			sb.Append(layoutDoc.OuterXml);
			sb.Append(SDLayoutHelper.EndCanvasItem());

			sb.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
			sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("ModalBackground"), new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true));
			sb.Append(SDLayoutHelper.EndTable());
			sb.Append(SDLayoutHelper.EndCanvasItem());

			sb.Append("</dummy>");

			return sb.ToString();
		}

		// Reads the position the user gave the template container, which is held on the parent of
		// the OnDemandFiltersContainerTable element. Any absent user attribute comes back null.
		private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
		{
			XmlNode table = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;

			left = table.Attributes["userLeft"] != null ? (string)table.Attributes["userLeft"].Value : null;
			width = table.Attributes["userWidth"] != null ? (string)table.Attributes["userWidth"].Value : null;
			right = table.Attributes["userRight"] != null ? (string)table.Attributes["userRight"].Value : null;
			top = table.Attributes["userTop"] != null ? (string)table.Attributes["userTop"].Value : null;
			bottom = table.Attributes["userBottom"] != null ? (string)table.Attributes["userBottom"].Value : null;

			if (table.Attributes["zOrder"] != null)
				zOrder = int.Parse((string)table.Attributes["zOrder"].Value);
			else
				zOrder = 3;

			if (table.Attributes["userHeight"] == null)
			{
				canvasHeight = null;
				return;
			}

			string hRendered = table.Attributes["userHeight"].Value;

			// Only a user height of exactly "0dip" is replaced. It becomes the summed row height,
			// such as "100dip", or "100%" when some row had no dip height. Any other value,
			// including percentages, is kept as given.
			if (hRendered.Contains("%") || !hRendered.Contains("dip") || hRendered != "0dip")
				canvasHeight = hRendered;
			else
				canvasHeight = heightAssigned ? string.Format("{0}dip", height) : "100%";
		}

		private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
		{
			// The template is cloned so that renaming and filling it never changes the shared
			// layout root. The root must contain the OnDemand container, inner table and both
			// action controls.
			XmlNode table = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();

			table.Attributes["controlName"].Value = this.GetControlNameFromId("FiltersContainerTable");

			XmlNode rightTable = table.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;

			// The inner table's parent cell gets the generated filters table for the current
			// layout size, in place of the template placeholder.
			rightTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"));
			// The generated table's height is copied to the enclosing row as rowHeight, which lets
			// the row-height sum in GetLayoutForOnDemandFilters count this row.
			if (rightTable.FirstChild.Attributes["height"] != null && rightTable.FirstChild.Attributes["height"].Value != null)
				SDLayoutHelper.SetProperty(rightTable.ParentNode, "rowHeight", rightTable.FirstChild.Attributes["height"].Value);

			XmlNode searchButton = table.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));

			SDLayoutHelper.SetProperty(searchButton, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));
			// An empty caption is written when the template gives none, so the button has an
			// explicit caption attribute.
			if (searchButton.Attributes["caption"] == null)
			{
				SDLayoutHelper.SetProperty(searchButton, "caption", "");
			}

			XmlNode closeButton = table.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));

			SDLayoutHelper.SetProperty(closeButton, "onClickEvent", this.GetEventNameFromId("CloseFilters"));
			if (closeButton.Attributes["caption"] == null)
			{
				SDLayoutHelper.SetProperty(closeButton, "caption", "");
			}

			return table.OuterXml;
		}

		// FixedPosition mode has no modal and no close button. Only the search button is wired to
		// refresh, and the container keeps the template's control name.
		private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode table = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();
			XmlNode rightTable = table.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;

			rightTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"));

			XmlNode searchButton = table.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));

			SDLayoutHelper.SetProperty(searchButton, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));

			return table.OuterXml;
		}

		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		[BaseDesignerNodeMethodImplementer("ModalTap")]
		public string GenerateModalTapEvent()
		{
			// A tap on the modal background acts like Close: in OnDemand mode both the background
			// and the container are hidden. Other modes get no code (null).
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine("Composite");
				sb.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
				sb.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
				sb.AppendLine("EndComposite");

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

				// Each filter's current value is copied into its temporary variable before the
				// panel opens. The user then edits the temporaries, so cancelling leaves the real
				// filters unchanged.
				foreach (var child in this.GetChildrenByType<FilterNode>())
				{
					sb.AppendLine("&" + child.GetVariableNameFromId("TempFilterVariable") + " = &" + child.GetVariableNameFromId("FilterVariable"));
				}

				sb.AppendLine(string.Format("{0}.Visible = True", this.GetControlNameFromId("ModalBackground")));

				sb.AppendLine(string.Format("{0}.Visible = True", this.GetControlNameFromId("FiltersContainerTable")));

				sb.AppendLine("EndComposite");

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
				// No values are copied back, so edits made in the temporary variables are dropped
				// when the filters are closed.
				sb.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
				sb.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
				sb.AppendLine("EndComposite");

				return sb.ToString();
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("RefreshFilters")]
		public string GenerateRefreshFiltersEvent()
		{
			if (this.VisualizationMode != VisualizationModeEnum.Native)
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine("Composite");

				// In OnDemand mode the modal is hidden and the temporaries are copied into the
				// real filter variables before Refresh. FixedPosition edits the real variables
				// directly and needs only the Refresh.
				if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
				{
					sb.AppendLine(this.GetControlNameFromId("ModalBackground") + ".Visible = False");

					sb.AppendLine(this.GetControlNameFromId("FiltersContainerTable") + ".Visible = False");

					foreach (var child in this.GetChildrenByType<FilterNode>())
					{
						sb.AppendLine("&" + child.GetVariableNameFromId("FilterVariable") + " = &" + child.GetVariableNameFromId("TempFilterVariable"));
					}
				}

				sb.AppendLine("Refresh");

				sb.AppendLine("EndComposite");

				return sb.ToString();
			}

			return null;
		}

		// Null here and false below: the generated methods take no parameters, and any
		// user-supplied parameters are not kept.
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
