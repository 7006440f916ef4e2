/*
 * Generates the design-time behaviour, layout XML and event source for a container of filter nodes
 * shown in one of three visualization modes: Native, FixedPosition or OnDemand. The mode drives
 * everything else: it hides ResponsiveSizes for Native, picks the layout builder in GetLayout, and
 * selects which event bodies the generator methods emit. For OnDemand, ShowFilters copies each
 * filter variable into its temp variable, RefreshFilters copies the temps back before refreshing,
 * and CloseFilters and ModalTap only hide the panel and its modal background. Layouts are built by
 * cloning template tables found by control name in the layout root.
 */
using Jalnora.Architecture.UI.Framework.Designer;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Common.UI;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.PartDesigner.Elements;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The control and method name patterns carry an {InternalName} placeholder, and ModalTap is
	// bound to the Tap event of this node's ModalBackground control.
	[ControlDef("GridFilterInner", ControlType_Enum.Container, ControlVisibilityType_Enum.License, "GridFilterInner_{InternalName}", false)]
	[ControlDef("FiltersContainerTable", ControlType_Enum.Container, ControlVisibilityType_Enum.License, "FiltersContainerTable_{InternalName}", false)]
	[ControlDef("RefeshFilters", ControlType_Enum.Container, ControlVisibilityType_Enum.License, "RefeshFilters_{InternalName}", false)]
	[ControlDef("ModalBackground", ControlType_Enum.Container, ControlVisibilityType_Enum.License, "ModalBackground_{InternalName}", false)]
	[ControlDef("ShowFilters", ControlType_Enum.Container, ControlVisibilityType_Enum.License, "ShowFilters_{InternalName}", false)]
	[ControlDef("CloseFilters", ControlType_Enum.Container, ControlVisibilityType_Enum.License, "CloseFilters_{InternalName}", false)]
	[ControlDef("FiltersTable", ControlType_Enum.Container, ControlVisibilityType_Enum.License, "FiltersTable_{InternalName}", false)]
	[MethodDef("ShowFilters", MethodType_Enum.Public, MethodVisibilityType_Enum.License, "'E_ShowFilters_{InternalName}'", false)]
	[MethodDef("CloseFilters", MethodType_Enum.Public, MethodVisibilityType_Enum.License, "'E_CloseFilters_{InternalName}'", false)]
	[MethodDef("RefreshFilters", MethodType_Enum.Public, MethodVisibilityType_Enum.License, "'E_RefreshFilters_{InternalName}'", false)]
	[MethodDef("ModalTap", MethodType_Enum.Public, MethodVisibilityType_Enum.License, "ModalBackground_{InternalName}.Tap", false)]
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
	{
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public VisualizationModeEnum VisualizationMode
		{
			get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
			set { SetPropertyValue("VisualizationMode", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		// ResponsiveSizes is hidden only in Native mode, where GetLayout refuses to build a
		// layout, so the sizes would have no effect.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ResponsiveSizes")
			{
				if (VisualizationMode == VisualizationModeEnum.Native)
					return false;
			}
			return true;
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The VisualizationMode default depends on the child count. Two or more children use
			// the multiple-filter setting, parsed from its string form into the enum; zero or one
			// child use the single-filter setting as is.
			if (propertyName == "VisualizationMode")
			{
				if (this.Children.Count >= 2)
					value = Enum.Parse(typeof(VisualizationModeEnum), FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().MultipleFilterDefaultVisualization);
				else
				{
					value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().SingleFilterDefaultVisualization;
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

			// A default counts as found only when non-null, so unknown property names return
			// false.
			return value != null;
		}

		// A filters node that is not Native must receive each child's filter variable through the
		// rules source. A missing variable adds an error, but the method still returns true; only
		// Native mode with more than one child returns false.
		protected override bool InternalValidateData(Common.Diagnostics.OutputMessages output)
		{
			if (VisualizationMode != VisualizationModeEnum.Native && Children.Count > 0)
			{
				SDPanel sdp = FormDesignerPart.KBObject as SDPanel;
				string rules = sdp.Parts.Get<VirtualRulesPart>().Source.ToUpper();
				// The match is case-insensitive because both sides are upper-cased. For example, a
				// child variable named Country passes if the rules text contains "&COUNTRY"
				// anywhere.
				if (rules == null || Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationMustBeInParm, MessageLevel.Error, new IPosition[] { new UrlPosition("http://wiki.example/help/servlet/hwikibypageid?20773", LanviRa.Resources.Messages.MoreInformation) }));
				}
			}

			if (VisualizationMode == VisualizationModeEnum.Native && Children.Count > 1)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationOnlyOneNative, MessageLevel.Warning, new IPosition[] { new UrlPosition("http://wiki.example/help/servlet/hwikibypageid?20774", LanviRa.Resources.Messages.MoreInformation) }));
				return false;
			}

			return true;
		}

		// Only FixedPosition and OnDemand produce layout XML. Native, or any other enum value,
		// throws instead of returning an empty layout.
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			if (VisualizationMode == VisualizationModeEnum.Native)
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutCannotBeGeneratedForNativeRender);
			if (VisualizationMode == VisualizationModeEnum.FixedPosition)
				return GetLayoutForOnTopFilters(s, layoutRoot);
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
				return GetLayoutForOnDemandFilters(s, layoutRoot);

			throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDFiltersRenderUnknown);
		}

		// The output holds two canvas items inside the dummy wrapper: first the filters panel,
		// sized from the template and its summed row heights, then a full-screen modal background
		// at zOrder 2.
		private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("<dummy>"); //To make it work with CollapseSpace, we have to use MakeRelativeLayoutOldStyle which expects the condition to be in a relativelayout inside another relativelayout, so using a dummy set of tags solves it.

			XmlDocument doc = new XmlDocument();
			// The filters table is parsed back into a document so its row heights can be read
			// before it is wrapped in the canvas item.
			doc.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));
			int height = 0;
			bool heightAssigned = true;
			// Takes the leading digits of a dip value, so "40dip" yields 40.
			var reg = new Regex(@"(\d+)dip");
			var rows = doc.SelectNodes(@"./table/row");
			foreach (XmlNode xnRow in rows)
			{
				string rowHeight = null;
				if (xnRow.Attributes["rowHeight"] != null)
					rowHeight = xnRow.Attributes["rowHeight"].Value;

				// A single row without a dip height makes the total unknown, and the loop stops.
				// Later, a "0dip" canvas height then falls back to "100%".
				if (rowHeight == null || !reg.IsMatch(rowHeight))
				{
					heightAssigned = false;
					break;
				}

				// Rows of "40dip" and "60dip" add up to a height of 100.
				height += int.Parse(reg.Matches(rowHeight)[0].Groups[1].Value);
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

			sb.Append(doc.OuterXml);

			sb.Append(SDLayoutHelper.EndCanvasItem());

			sb.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));

			// The modal background is an empty table whose class comes from the panel settings and
			// which uses CollapseSpace, so it covers the screen only while visible.
			sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"), new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true));

			sb.Append(SDLayoutHelper.EndTable());

			sb.Append(SDLayoutHelper.EndCanvasItem());
			sb.Append("</dummy>");

			return sb.ToString();
		}

		// Reads the position attributes from the parent of the OnDemandFiltersContainerTable
		// template, so a user-placed template keeps its left, width, right, top and bottom values.
		// Any missing attribute yields null.
		private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
		{
			var node = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;

			left = (string)node.Attributes["userLeft"]?.Value;
			width = (string)node.Attributes["userWidth"]?.Value;
			right = (string)node.Attributes["userRight"]?.Value;
			top = (string)node.Attributes["userTop"]?.Value;
			bottom = (string)node.Attributes["userBottom"]?.Value;

			// Without an explicit zOrder the panel uses 3, which places it above the modal
			// background at 2.
			if (node.Attributes["zOrder"] != null)
				zOrder = int.Parse(node.Attributes["zOrder"].Value);
			else
				zOrder = 3;

			// No userHeight leaves the canvas height null.
			if (node.Attributes["userHeight"] == null)
			{
				canvasHeight = null;
				return;
			}

			string height2 = node.Attributes["userHeight"].Value;
			// Percentage heights are copied unchanged.
			if (height2.Contains("%"))
			{
				canvasHeight = height2;
				return;
			}
			// Only "0dip" is treated as "fit the content": with rows summing to 100 it becomes
			// "100dip", and with any row height unknown it becomes "100%".
			if (height2.Contains("dip") && height2 == "0dip")
			{
				canvasHeight = heightAssigned ? string.Format("{0}dip", height) : "100%";
				return;
			}

			// Any other explicit height, such as "250dip", is kept as the user set it.
			canvasHeight = height2;
		}

		private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
		{
			// The template is cloned so the renaming and rewiring below leave the layout root
			// itself untouched.
			var tableContainer = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();
			tableContainer.Attributes["controlName"].Value = GetControlNameFromId("FiltersContainerTable");

			var sdContainerTable = tableContainer.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
			// The parent of the inner template table gets the generated table of this node's
			// children for the requested layout size.
			sdContainerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"));

			// A height on the generated table is copied to the enclosing row's rowHeight, which
			// lets GetLayoutForOnDemandFilters sum the row heights later.
			if (sdContainerTable.FirstChild.Attributes["height"] != null && sdContainerTable.FirstChild.Attributes["height"].Value != null)
			{
				SDLayoutHelper.SetProperty(sdContainerTable.ParentNode, "rowHeight", sdContainerTable.FirstChild.Attributes["height"].Value);
			}

			var searchButton = tableContainer.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
			SDLayoutHelper.SetProperty(searchButton, "onClickEvent", GetEventNameFromId("RefreshFilters"));
			// A missing caption is set to an empty string, so the button does not show a default
			// caption.
			if (searchButton.Attributes["caption"] == null)
				SDLayoutHelper.SetProperty(searchButton, "caption", "");

			var closeButton = tableContainer.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
			SDLayoutHelper.SetProperty(closeButton, "onClickEvent", GetEventNameFromId("CloseFilters"));
			if (closeButton.Attributes["caption"] == null)
				SDLayoutHelper.SetProperty(closeButton, "caption", "");

			return tableContainer.OuterXml;
		}

		// The fixed-position variant keeps the template's control name and wires only the search
		// button, because it has no close button or modal.
		private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
		{
			var tableContainer = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();
			var topFiltersInnerTable = tableContainer.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;
			topFiltersInnerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"));

			var searchButton = tableContainer.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
			SDLayoutHelper.SetProperty(searchButton, "onClickEvent", GetEventNameFromId("RefreshFilters"));

			return tableContainer.OuterXml;
		}

		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		// Tapping the modal background emits the same hide-only body as CloseFilters. It leaves
		// the filter variables unchanged, so edits in the temp variables are discarded.
		[BaseDesignerNodeMethodImplementer("ModalTap")]
		public string GenerateModalTapEvent()
		{
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder source = new StringBuilder();

				source.AppendLine("Composite");

				//hide modal
				source.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));

				//hide filters
				source.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));

				source.AppendLine("EndComposite");

				return source.ToString();
			}

			// Returns null outside OnDemand mode, where no modal exists.
			return null;
		}

		[BaseDesignerNodeMethodImplementer("ShowFilters")]
		public string GenerateShowFiltersEvent()
		{
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder source = new StringBuilder();

				source.AppendLine("Composite");

				// Seeding each temp variable from its live filter variable lets the user edit the
				// temp values in the panel without affecting the grid until RefreshFilters runs.
				foreach (FilterNode childFilter in GetChildrenByType<FilterNode>())
				{
					source.AppendLine($"&{childFilter.GetVariableNameFromId("TempFilterVariable")} = &{childFilter.GetVariableNameFromId("FilterVariable")}");
				}

				//show modal
				source.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("ModalBackground")));

				//show filters
				source.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("FiltersContainerTable")));

				source.AppendLine("EndComposite");

				return source.ToString();
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("CloseFilters")]
		public string GenerateCloseFiltersEvent()
		{
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder source = new StringBuilder();

				source.AppendLine("Composite");

				//hide modal
				source.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));

				//hide filters
				source.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));

				source.AppendLine("EndComposite");

				return source.ToString();
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("RefreshFilters")]
		public string GenerateRefreshFiltersEvent()
		{
			// Native mode gets no generated refresh event.
			if (VisualizationMode == VisualizationModeEnum.Native)
			{
				return null;
			}

			StringBuilder source = new StringBuilder();

			source.AppendLine("Composite");

			// In OnDemand mode, hiding the panel and copying the temp variables back must come
			// before Refresh, so the refresh uses the values just edited. FixedPosition only
			// refreshes.
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				//hide modal
				source.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));

				//hide filters
				source.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));

				foreach (FilterNode childFilter in GetChildrenByType<FilterNode>())
				{
					source.AppendLine($"&{childFilter.GetVariableNameFromId("FilterVariable")} = &{childFilter.GetVariableNameFromId("TempFilterVariable")}");
				}
			}

			source.AppendLine("Refresh");

			source.AppendLine("EndComposite");

			return source.ToString();
		}

		// No event parameters are generated for any of these methods.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// User-edited parameters are never kept.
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
