/*
 * Designer node for a panel's filters section. It checks its settings, builds layout XML from
 * template tables found in a layout root, and generates event code. VisualizationMode picks the
 * path: Native has no generated layout, FixedPosition clones the top template, and OnDemand clones
 * the on-demand template and wraps it in sized canvas items over a modal background. In OnDemand
 * mode the generated events keep user edits in temporary variables: ShowFilters copies each
 * child's filter variable into its temp variable, RefreshFilters copies the temp values back
 * before refreshing, and CloseFilters or ModalTap just hide the panel, so those edits are dropped.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using Artech.Common;
using Artech.Common.Actions;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.UI;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Common.Util;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Core.UI;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen;

using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The attributes declare the internal controls and events the node owns; each name template
	// gets the node's internal name substituted, and the generated layout and event code refer to
	// these names through GetControlNameFromId and GetEventNameFromId.
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false)]

	[ControlDef("ShowFilters", ControlType_Enum.Container, ControlVisibilityType_Enum.Internal,
		"ShowFilters_{InternalName}", false)]
	[MethodDef("ShowFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal,
		"'E_ShowFilters_{InternalName}'", false)]
	[ControlDef("FiltersTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Internal,
		"FiltersTable_{InternalName}", false)]
	[ControlDef("GridFilterInner", ControlType_Enum.Container, ControlVisibilityType_Enum.Internal,
		"GridFilterInner_{InternalName}", false)]

	[ControlDef("CloseFilters", ControlType_Enum.Container, ControlVisibilityType_Enum.Internal,
		"CloseFilters_{InternalName}", false)]
	[MethodDef("CloseFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal,
		"'E_CloseFilters_{InternalName}'", false)]

	[MethodDef("RefreshFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal,
		"'E_RefreshFilters_{InternalName}'", false)]

	//on demand layout
	[ControlDef("ModalBackground", ControlType_Enum.Container, ControlVisibilityType_Enum.Internal,
		"ModalBackground_{InternalName}", false)]
	[MethodDef("ModalTap", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal,
		"ModalBackground_{InternalName}.Tap", false)]
	[ControlDef("FiltersContainerTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Internal,
		"FiltersContainerTable_{InternalName}", false)]
	[ControlDef("RefeshFilters", ControlType_Enum.Container, ControlVisibilityType_Enum.Internal,
		"RefeshFilters_{InternalName}", false)]

	public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
	{
		#region Properties
		// Its default comes from GetDefaultValue below, and it decides which layout and event-code
		// paths run.
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public VisualizationModeEnum VisualizationMode { get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); } set { SetPropertyValue("VisualizationMode", value); } }

		// IsVisibleProperty hides this property when the mode is Native, because responsive sizes
		// are only used when a layout is generated.
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes { get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); } set { SetPropertyValue("ResponsiveSizes", value); } }
		#endregion


		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Returns true for every property except ResponsiveSizes while the mode is Native.
			return propertyName != "ResponsiveSizes" || VisualizationMode != VisualizationModeEnum.Native;
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "VisualizationMode":
					// With zero or one child filter, the single-filter setting is used as is; with
					// two or more, the multiple-filter setting is stored as a string and parsed by
					// member name, and Enum.Parse throws if that string names no member.
					if (Children.Count < 2)
						value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().SingleFilterDefaultVisualization;
					else
						value = (VisualizationModeEnum)Enum.Parse(typeof(VisualizationModeEnum), FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().MultipleFilterDefaultVisualization);
					break;
				case "ResponsiveSizes":
					value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					value = null;
					break;
			}
			// Reports a default only when a value was produced; unknown property names set null
			// and return false.
			return value != null;
		}
		protected override bool InternalValidateData(OutputMessages output)
		{
			// In a non-native mode, each child's filter variable must appear in the rules source
			// as "&" plus its name, compared in upper case; for example, a child variable Status
			// needs "&STATUS" somewhere in the rules, and rules that are null fail at once.
			if (VisualizationMode != VisualizationModeEnum.Native && Children.Count > 0)
			{
				SDPanel part = FormDesignerPart.KBObject as SDPanel;
				string rules = part.Parts.Get<VirtualRulesPart>().Source;
				rules = rules == null ? null : rules.ToUpper();
				if (rules == null || Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
					output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationMustBeInParm, MessageLevel.Error,
						new UrlPosition("http://help.example/wiki/servlet/hwikibypageid?20773", LanviRa.Resources.Messages.MoreInformation)));
			}
			// More than one filter in Native mode adds a warning, and this is the only branch that
			// returns false.
			if (VisualizationMode == VisualizationModeEnum.Native && Children.Count > 1)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationOnlyOneNative, MessageLevel.Warning,
					new UrlPosition("http://help.example/wiki/servlet/hwikibypageid?20774", LanviRa.Resources.Messages.MoreInformation)));
				return false;
			}
			return true;
		}


		// Dispatches on the mode; Native and unknown values throw instead of returning a layout.
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			switch (VisualizationMode)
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


		// Returns two sibling canvas items, the filters panel and a full-size modal background,
		// wrapped in a dummy root so they travel as a single XML string.
		private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();

			XmlDocument layout = new XmlDocument();
			string height, width, top, left, right, bottom;
			int zOrder;
			bool heightAssigned = true;
			string rowHeight;
			int filtersHeight = 0;
			Regex heightRegex;

			sb.Append("<dummy>");

			//Filters
			layout.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));
			// Sums the dip heights of the generated rows; rows of "40dip" and "60dip" give 100. If
			// any row has no rowHeight or no dip value, heightAssigned becomes false and the loop
			// stops, so the sum is not used.
			heightRegex = new Regex("(\\d+)dip");
			foreach (XmlNode row in layout.SelectNodes("./table/row"))
			{
				rowHeight = row.Attributes["rowHeight"] != null ? row.Attributes["rowHeight"].Value : null;
				if (rowHeight != null && heightRegex.IsMatch(rowHeight))
					filtersHeight = filtersHeight + Int32.Parse(heightRegex.Matches(rowHeight)[0].Groups[1].Value);
				else
				{
					heightAssigned = false;
					break;
				}
			}

			// Position and size come from the user's attributes on the template's canvas item,
			// with the computed height used only for a "0dip" user height.
			GetCanvasItemSize(heightAssigned, filtersHeight, layoutRoot, out left, out width, out right, out top, out height, out bottom, out zOrder);
			sb.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, height, bottom, zOrder));
			sb.Append(layout.OuterXml);
			sb.Append(SDLayoutHelper.EndCanvasItem());

			// The background fills the whole canvas at zOrder 2, below the filters item, which
			// defaults to zOrder 3 when the template gives none.
			sb.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
			sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"),
				new ClassType(((KBObjectPart)FormDesignerPart).Model, FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()),
				false, InvisibleModeEnum.CollapseSpace, true));
			sb.Append(SDLayoutHelper.EndTable());
			sb.Append(SDLayoutHelper.EndCanvasItem());
			sb.Append("</dummy>");

			return sb.ToString();
		}

		// Reads the user* attributes of the canvas item that holds the on-demand container
		// template; each missing attribute yields null.
		private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
		{
			XmlNode filtersCanvasItem;
			string userHeight;

			//Recover the user size definition
			filtersCanvasItem = layoutRoot.SelectSingleNode(String.Format(@".//table[@controlName=""{0}""]", "OnDemandFiltersContainerTable")).ParentNode;

			left = (filtersCanvasItem.Attributes["userLeft"] == null ? null : (String)filtersCanvasItem.Attributes["userLeft"].Value);
			width = (filtersCanvasItem.Attributes["userWidth"] == null ? null : (String)filtersCanvasItem.Attributes["userWidth"].Value);
			right = (filtersCanvasItem.Attributes["userRight"] == null ? null : (String)filtersCanvasItem.Attributes["userRight"].Value);
			top = (filtersCanvasItem.Attributes["userTop"] == null ? null : (String)filtersCanvasItem.Attributes["userTop"].Value);
			bottom = (filtersCanvasItem.Attributes["userBottom"] == null ? null : (String)filtersCanvasItem.Attributes["userBottom"].Value);
			if (filtersCanvasItem.Attributes["zOrder"] != null)
				zOrder = (Int32.Parse(filtersCanvasItem.Attributes["zOrder"].Value));
			else
				zOrder = 3;

			// With no userHeight, the height is left null and the method returns early; the other
			// outputs are already set by then.
			if (filtersCanvasItem.Attributes["userHeight"] != null)
				userHeight = (String)filtersCanvasItem.Attributes["userHeight"].Value;
			else
			{
				canvasHeight = null;
				return;
			}

			// Percent heights and non-zero dip heights are kept as given. For "0dip", a summed
			// height of 100 gives "100dip", and an unknown row height falls back to "100%".
			if (userHeight.Contains("%"))
				canvasHeight = userHeight;
			else if (userHeight.Contains("dip"))
			{
				if (userHeight.Equals("0dip"))
					canvasHeight = (heightAssigned ? String.Format("{0}dip", height) : "100%");
				else
					canvasHeight = userHeight;
			}
			else
				canvasHeight = userHeight;
		}

		// Clones the template so the shared layoutRoot is not modified, then renames the clone to
		// this node's own container control.
		private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode container;
			XmlNode innerTable;
			XmlNode search, close;

			container = layoutRoot.SelectSingleNode(String.Format(@".//table[@controlName=""{0}""]", "OnDemandFiltersContainerTable")).Clone();
			container.Attributes["controlName"].Value = this.GetControlNameFromId("FiltersContainerTable");
			// The parent of the inner template table has its content replaced by the table
			// generated for the children at this layout size.
			innerTable = container.SelectSingleNode(String.Format(@".//table[@controlName=""{0}""]", "OnDemandFiltersInnerTable")).ParentNode;
			innerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"));
			//Filters height
			if ((innerTable.FirstChild.Attributes["height"] != null) && (innerTable.FirstChild.Attributes["height"].Value != null))
				SDLayoutHelper.SetProperty(innerTable.ParentNode, "rowHeight", innerTable.FirstChild.Attributes["height"].Value);

			//Controls
			search = container.SelectSingleNode(String.Format(@".//action[@controlName=""{0}""]", "OnDemandFiltersSearchButton"));
			// The search button raises this node's RefreshFilters event, which in OnDemand mode
			// applies the temp values and refreshes.
			SDLayoutHelper.SetProperty(search, "onClickEvent", GetEventNameFromId("RefreshFilters"));
			// A caption is set to empty only when the template has none, so a caption that is
			// already there is kept.
			if (search.Attributes["caption"] == null)
				SDLayoutHelper.SetProperty(search, "caption", "");

			close = container.SelectSingleNode(String.Format(@".//action[@controlName=""{0}""]", "OnDemandFiltersCloseButton"));
			// The close button raises CloseFilters, which hides the panel without copying the temp
			// values back.
			SDLayoutHelper.SetProperty(close, "onClickEvent", GetEventNameFromId("CloseFilters"));
			if (close.Attributes["caption"] == null)
				SDLayoutHelper.SetProperty(close, "caption", "");

			return container.OuterXml;
		}

		// Fixed-position filters need no canvas sizing or modal background: the clone gets the
		// generated table and a wired search button.
		private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode container;
			container = layoutRoot.SelectSingleNode(String.Format(@".//table[@controlName=""{0}""]", "TopFiltersContainerTable")).Clone();

			//Filters
			container.SelectSingleNode(String.Format(@".//table[@controlName=""{0}""]", "TopFiltersInnerTable")).ParentNode.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"));

			//Controls
			SDLayoutHelper.SetProperty(container.SelectSingleNode(String.Format(@".//action[@controlName=""{0}""]", "TopFiltersSearchButton")), "onClickEvent", GetEventNameFromId("RefreshFilters"));
			return container.OuterXml;
		}


		// Delegates to the shared helper, passing this node.
		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}
		// Tapping the modal background hides both the background and the filters panel; other
		// modes generate no code and return null.
		[BaseDesignerNodeMethodImplementer("ModalTap")]
		public string GenerateModalTapEvent()
		{
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder code = new StringBuilder();
				code.AppendLine("Composite");
				code.AppendLine(String.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
				code.AppendLine(String.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
				code.AppendLine("EndComposite");
				return code.ToString();
			}
			else
				return null;
		}
		[BaseDesignerNodeMethodImplementer("ShowFilters")]
		public string GenerateShowFiltersEvent()
		{
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder code;
				code = new StringBuilder();
				code.AppendLine("Composite");
				// Copies each filter's current value into its temp variable, so edits in the open
				// panel go to the temp variables until RefreshFilters applies them.
				foreach (FilterNode child in GetChildrenByType<FilterNode>())
					code.AppendLine("&" + child.GetVariableNameFromId("TempFilterVariable") + " = &" + child.GetVariableNameFromId("FilterVariable"));

				code.AppendLine(String.Format("{0}.Visible = True", GetControlNameFromId("ModalBackground")));
				code.AppendLine(String.Format("{0}.Visible = True", GetControlNameFromId("FiltersContainerTable")));
				code.AppendLine("EndComposite");
				return code.ToString();
			}
			else
				return null;
		}
		[BaseDesignerNodeMethodImplementer("CloseFilters")]
		public string GenerateCloseFiltersEvent()
		{
			// Emits the same hiding code as ModalTap, again only in OnDemand mode.
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder code;
				code = new StringBuilder();
				code.AppendLine("Composite");
				code.AppendLine(String.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
				code.AppendLine(String.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
				code.AppendLine("EndComposite");
				return code.ToString();
			}
			else
				return null;
		}

		[BaseDesignerNodeMethodImplementer("RefreshFilters")]
		public string GenerateRefreshFiltersEvent()
		{
			// Both non-native modes refresh; OnDemand first hides the panel and copies each temp
			// value back into its filter variable, so the refresh uses the edited values.
			if (VisualizationMode != VisualizationModeEnum.Native)
			{
				StringBuilder code = new StringBuilder();
				code.AppendLine("Composite");
				if(VisualizationMode == VisualizationModeEnum.OnDemand)
				{
					code.AppendLine(GetControlNameFromId("ModalBackground") + ".Visible = False");
					code.AppendLine(GetControlNameFromId("FiltersContainerTable") + ".Visible = False");
					foreach (FilterNode child in GetChildrenByType<FilterNode>())
						code.AppendLine("&" + child.GetVariableNameFromId("FilterVariable") + " = &" + child.GetVariableNameFromId("TempFilterVariable"));
				}
				code.AppendLine("Refresh");
				code.AppendLine("EndComposite");
				return code.ToString();
			}
			else
				return null;

		}

		// None of the generated events takes parameters.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
		
		// Returning false means user-edited parameters are not kept for these methods.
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
