/*
 * Builds the filters section of a panel designer: it picks default and visible properties, checks
 * the filter setup, produces layout XML and writes the event code that opens, closes and applies
 * the filters. VisualizationMode drives everything. Native has no layout. FixedPosition clones a
 * top-filters template from the layout root. OnDemand clones an on-demand template, places it in a
 * canvas item sized from the template's attributes, and adds a full-size modal background. In
 * OnDemand mode the events work as a set: ShowFilters copies each filter variable into its temp
 * variable, and RefreshFilters copies the temps back before Refresh, so edits made in the panel
 * apply only on refresh. The layout root must contain the container, inner table and button
 * controls these methods look up, because the lookups use the results directly.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The ids passed below to GetControlNameFromId and GetEventNameFromId, such as
	// ModalBackground, FiltersContainerTable, FiltersTable, RefreshFilters and CloseFilters, are
	// declared in these attributes, each with a name pattern that embeds {InternalName}.
	[NodeDefinition("Filters", false, "Filters", InternalNameVisible = false)]
	[ControlDef("GridFilterInner", ControlType_Enum.Read, ControlVisibilityType_Enum.Show, "GridFilterInner_{InternalName}", false)]
	[MethodDef("RefreshFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_RefreshFilters_{InternalName}'", false)]
	[ControlDef("CloseFilters", ControlType_Enum.Read, ControlVisibilityType_Enum.Show, "CloseFilters_{InternalName}", false)]
	[ControlDef("ShowFilters", ControlType_Enum.Read, ControlVisibilityType_Enum.Show, "ShowFilters_{InternalName}", false)]
	[MethodDef("ModalTap", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ModalBackground_{InternalName}.Tap", false)]
	[MethodDef("CloseFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_CloseFilters_{InternalName}'", false)]
	[MethodDef("ShowFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_ShowFilters_{InternalName}'", false)]
	[ControlDef("RefeshFilters", ControlType_Enum.Read, ControlVisibilityType_Enum.Show, "RefeshFilters_{InternalName}", false)]
	[ControlDef("ModalBackground", ControlType_Enum.Read, ControlVisibilityType_Enum.Show, "ModalBackground_{InternalName}", false)]
	[ControlDef("FiltersTable", ControlType_Enum.Read, ControlVisibilityType_Enum.Show, "FiltersTable_{InternalName}", false)]
	[ControlDef("FiltersContainerTable", ControlType_Enum.Read, ControlVisibilityType_Enum.Show, "FiltersContainerTable_{InternalName}", false)]
	public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
	{
		// Selects which layout GetLayout builds and whether the Show/Close/Refresh event bodies
		// are produced; its default comes from GetDefaultValue.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public VisualizationModeEnum VisualizationMode
		{
			get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
			set { SetPropertyValue("VisualizationMode", value); }
		}

		// Passed to the responsive table builder for both template-based layouts, and hidden by
		// IsVisibleProperty in Native mode.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		// Only the pair ResponsiveSizes plus Native mode is hidden; every other property name
		// stays visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ResponsiveSizes" && this.VisualizationMode == VisualizationModeEnum.Native)
				return false;

			return true;
		}

		// With zero or one child the single-filter default setting is used as is. With two or
		// more, the multiple-filter setting's text is parsed by name, so it must match a
		// VisualizationModeEnum member or Enum.Parse throws. An unknown property name yields null,
		// and the method returns true only when a value was produced.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "VisualizationMode")
			{
				if (this.Children.Count < 2)
					value = ((SDPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).SingleFilterDefaultVisualization;
				else
					value = Enum.Parse(typeof(VisualizationModeEnum), ((SDPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).MultipleFilterDefaultVisualization.ToString());
			}
			else if (propertyName == "ResponsiveSizes")
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else
				value = null;

			return (value != null);
		}

		// In non-Native mode, each child's filter variable must appear as "&Name" in the panel's
		// rules text. Both sides are upper-cased, so variable Name is found by "&NAME" or "&name".
		// A miss only adds a warning. More than one child in Native mode is the one case that
		// fails validation.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.VisualizationMode != VisualizationModeEnum.Native && this.Children.Count > 0)
			{
				SDPanel panel = this.FormDesignerPart.KBObject as SDPanel;
				// The null-conditional leaves rules null when the rules source is null, and the
				// next check then reports the warning.
				string rules = ((string)panel.Parts.Get<VirtualRulesPart>().Source)?.ToUpperInvariant();
				if (rules == null || this.Children.Any(child => !rules.Contains("&" + ((string)child.GetVariableNameFromId("FilterVariable")).ToUpperInvariant())))
				{
					output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Warning, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20773", Messages.MoreInformation)));
				}
			}

			// Native rendering supports a single filter, so two or more children is an error.
			if (this.Children.Count > 1 && this.VisualizationMode == VisualizationModeEnum.Native)
			{
				output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.Error, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20774", Messages.MoreInformation)));
				return false;
			}

			return true;
		}

		// Native mode and any unrecognised mode both throw, because neither has a generated
		// layout.
		public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
		{
			if (this.VisualizationMode == VisualizationModeEnum.Native)
				throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
			else if (this.VisualizationMode == VisualizationModeEnum.FixedPosition)
				return GetLayoutForOnTopFilters(s, layoutRoot);
			else if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
				return GetLayoutForOnDemandFilters(s, layoutRoot);
			else
				throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
		}

		// A <dummy> root holds two sibling canvas items in one string. The first holds the cloned
		// filters table at a computed size. The second covers the whole canvas with the modal
		// background table.
		private string GetLayoutForOnDemandFilters(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<dummy>");

			// Get canvas item size & position 
			XmlDocument xDoc = new XmlDocument();
			xDoc.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));

			// Row heights are summed from their "NNdip" values; for example, rows "40dip" and
			// "60dip" give 100. The first row without a dip height stops the loop and clears
			// heightAssigned, so GetCanvasItemSize falls back to 100%. With no rows the sum is 0
			// and heightAssigned stays true.
			XmlNodeList nodeList = xDoc.SelectNodes("./table/row");
			int height = 0;
			bool heightAssigned = true;
			Regex r = new Regex("(\\d+)dip");
			foreach (XmlNode node in nodeList)
			{
				string rowHeightDip = (string)node.Attributes["rowHeight"]?.Value;
				if (rowHeightDip != null && r.IsMatch(rowHeightDip))
					height += int.Parse(r.Matches(rowHeightDip)[0].Groups[1].Value);
				else
				{
					heightAssigned = false;
					break;
				}
			}
			
			string left, width, right, top, canvasHeight, bottom;
			int zOrder;
			this.GetCanvasItemSize(heightAssigned, height, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);

			// Generate Layout 
			sb.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
			sb.Append(xDoc.OuterXml);
			sb.Append(SDLayoutHelper.EndCanvasItem());

			// The background item spans the full canvas at z-order 2, below the filters item's
			// default of 3 when the template gives no zOrder.
			sb.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));

			sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"), new ClassType(this.FormDesignerPart.Model, ((SDPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).ModalBackgroundClass.ToString()),
				false, InvisibleModeEnum.CollapseSpace, true, null));
			sb.Append(SDLayoutHelper.EndTable());

			sb.Append(SDLayoutHelper.EndCanvasItem());

			sb.Append("</dummy>");

			return sb.ToString();
		}

		// Reads the placement from the parent of the OnDemandFiltersContainerTable template. Each
		// user* attribute is copied, or null when absent. A height in percent, or a nonzero dip
		// height, is kept.
		private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
		{
			XmlNode containerTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;
			if (containerTable.Attributes["userLeft"] != null)
				left = (string)containerTable.Attributes["userLeft"].Value;
			else
				left = null;
			if (containerTable.Attributes["userWidth"] != null)
				width = (string)containerTable.Attributes["userWidth"].Value;
			else
				width = null;
			if (containerTable.Attributes["userRight"] != null)
				right = (string)containerTable.Attributes["userRight"].Value;
			else
				right = null;
			if (containerTable.Attributes["userTop"] != null)
				top = (string)containerTable.Attributes["userTop"].Value;
			else
				top = null;
			if (containerTable.Attributes["userBottom"] != null)
				bottom = (string)containerTable.Attributes["userBottom"].Value;
			else
				bottom = null;
			if (containerTable.Attributes["userHeight"] != null)
			{
				string userHeight = (string)containerTable.Attributes["userHeight"].Value;
				if (userHeight != null)
				{
					if (userHeight.Contains("%"))
						canvasHeight = userHeight;
					else if (userHeight.Contains("dip"))
					{
						// "0dip" means the height was not set, so the summed row height is used
						// instead, e.g. "100dip", or "100%" when some row lacked a dip height.
						if (userHeight != "0dip")
							canvasHeight = userHeight;
						else
							canvasHeight = (heightAssigned? string.Format("{0}dip", height) : "100%");
					}
					else
						canvasHeight = userHeight;
				}
				else
					canvasHeight = null;
			}
			else
				canvasHeight = null;

			// The zOrder attribute must be an integer string, or int.Parse throws.
			if (containerTable.Attributes["zOrder"] != null)
				zOrder = int.Parse((string)containerTable.Attributes["zOrder"].Value);
			else
				zOrder = 3;
		}

		// The template is cloned so the shared layout root is left untouched. The clone is renamed
		// to this node's FiltersContainerTable control name, which the visibility events generated
		// below refer to.
		private string GetLayoutForOnDemandFiltersTable(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
		{
			// Duplicate container table
			XmlNode containerTable = (XmlNode)layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();
			containerTable.Attributes["controlName"].Value = GetControlNameFromId("FiltersContainerTable");

			XmlNode containerInnerTable = containerTable.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
			// The inner table's parent element gets the generated responsive table built from this
			// node's children in place of its template content.
			containerInnerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, (string)GetControlNameFromId("FiltersTable"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());

			// Set height for Inner table from render size
			if (containerInnerTable.FirstChild.Attributes["height"] != null && containerInnerTable.FirstChild.Attributes["height"].Value != null)
			{
				SDLayoutHelper.SetProperty(containerInnerTable.ParentNode, "rowHeight", containerInnerTable.FirstChild.Attributes["height"].Value);
			}

			// The search button raises RefreshFilters and the close button raises CloseFilters. A
			// button with no caption attribute gets an empty one.
			XmlNode btnSearch = (XmlNode)containerTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
			SDLayoutHelper.SetProperty(btnSearch, "onClickEvent", GetEventNameFromId("RefreshFilters"));
			if (btnSearch.Attributes["caption"] == null)
				SDLayoutHelper.SetProperty(btnSearch, "caption", "");

			XmlNode btnClose = (XmlNode)containerTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
			SDLayoutHelper.SetProperty(btnClose, "onClickEvent", GetEventNameFromId("CloseFilters"));
			if (btnClose.Attributes["caption"] == null)
				SDLayoutHelper.SetProperty(btnClose, "caption", "");

			return containerTable.OuterXml;
		}

		// Same cloning as the on-demand table, but without renaming the container, wiring a close
		// button or wrapping the result in a canvas item. Only the search button is wired, to
		// RefreshFilters.
		private string GetLayoutForOnTopFilters(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode containerTable = (XmlNode)layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();

			XmlNode containerInnerTable = containerTable.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;
			containerInnerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, (string)GetControlNameFromId("FiltersTable"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());

			XmlNode btnSearch = containerTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
			SDLayoutHelper.SetProperty(btnSearch, "onClickEvent", GetEventNameFromId("RefreshFilters"));

			return containerTable.OuterXml;
		}

		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		// Tapping the modal background hides both the background and the filters container,
		// exactly like CloseFilters. It returns null outside OnDemand mode.
		[BaseDesignerNodeMethodImplementer("ModalTap")]
		public string GenerateModalTapEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Composite");
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
				sb.AppendLine("EndComposite");
				return sb.ToString();
			}
			else
				return null;
		}

		// Before showing the panel, each FilterNode's temp variable is loaded from its filter
		// variable, so the panel opens with the current filter values.
		[BaseDesignerNodeMethodImplementer("ShowFilters")]
		public string GenerateShowFiltersEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Composite");

				// Assign TempFilter variables (probably with Hidden values) to be usable inside RenderOnDemand
				foreach (FilterNode child in this.GetChildrenByType<FilterNode>())
					sb.AppendLine(string.Format("&{0} = &{1}", child.GetVariableNameFromId("TempFilterVariable"), child.GetVariableNameFromId("FilterVariable")));

				sb.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("ModalBackground")));
				sb.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("FiltersContainerTable")));
				sb.AppendLine("EndComposite");
				return sb.ToString();
			}
			else
				return null;
		}

		// Hides the panel without copying temp variables back, so values edited in the panel never
		// reach the filter variables.
		[BaseDesignerNodeMethodImplementer("CloseFilters")]
		public string GenerateCloseFiltersEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Composite");
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
				sb.AppendLine("EndComposite");
				return sb.ToString();
			}
			else
				return null;
		}

		// FixedPosition produces only Refresh inside the composite. OnDemand hides the panel and
		// copies each temp variable into its filter variable before Refresh, so the refresh sees
		// the new values. Native returns null.
		[BaseDesignerNodeMethodImplementer("RefreshFilters")]
		public string GenerateRefreshFiltersEvent()
		{
			StringBuilder sb = new StringBuilder();
			if (this.VisualizationMode != VisualizationModeEnum.Native)
			{
				sb.AppendLine("Composite");

				if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
				{
					sb.AppendLine(GetControlNameFromId("ModalBackground") + ".Visible = False");
					sb.AppendLine(GetControlNameFromId("FiltersContainerTable") + ".Visible = False");

					// Assign TempFilter variables to be used in Refresh method
					foreach (FilterNode child in this.GetChildrenByType<FilterNode>())
						sb.AppendLine(string.Format("&{0} = &{1}", child.GetVariableNameFromId("FilterVariable"), child.GetVariableNameFromId("TempFilterVariable")));
				}

				sb.AppendLine("Refresh");

				sb.AppendLine("EndComposite");
				return sb.ToString();
			}
			else
				return null;
		}

		// These events take no parameters, and user-written parameters are not kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		public override int GetHelpPageId()
		{
			return 20000;
		}
	}
}
