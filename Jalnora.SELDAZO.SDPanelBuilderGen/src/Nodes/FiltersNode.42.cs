/*
 * Turns a group of filter child nodes into layout XML and event code in one of three visualization
 * modes. When no mode is set, the default comes from the designer settings and depends on how many
 * children there are. Validation requires each filter variable of a non-native group to appear in
 * the panel's rules, and warns when a native group has more than one child. GetLayout picks a
 * template by mode and fills it with the node's generated filters table; on-demand mode also wraps
 * it in a sized canvas item and adds a modal background. The event generators emit Composite
 * blocks that show or hide the modal, copy filter variables to temporary copies when opening and
 * back when searching, then refresh.
 */
using Artech.Architecture.UI.Framework.Controls;
using Artech.Common.Diagnostics;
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
using Artech.Packages.Patterns;
using LanviRa.Resources;
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM.References;
using Artech.Common.Location;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The ControlDef and MethodDef ids here are the ones passed to GetControlNameFromId and
	// GetEventNameFromId below, and they match the BaseDesignerNodeMethodImplementer ids on the
	// event generators.
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
	[ControlDef("GridFilterInner", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "GridFilterInner_{InternalName}", false)]
	[ControlDef("FiltersContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "FiltersContainerTable_{InternalName}", false)]
	[ControlDef("RefeshFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "RefeshFilters_{InternalName}", false)]
	[ControlDef("ModalBackground", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "ModalBackground_{InternalName}", false)]
	[ControlDef("ShowFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "ShowFilters_{InternalName}", false)]
	[ControlDef("CloseFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "CloseFilters_{InternalName}", false)]
	[ControlDef("FiltersTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "FiltersTable_{InternalName}", false)]
	[MethodDef("ShowFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_ShowFilters_{InternalName}'", false)]
	[MethodDef("CloseFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_CloseFilters_{InternalName}'", false)]
	[MethodDef("RefreshFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_RefreshFilters_{InternalName}'", false)]
	[MethodDef("ModalTap", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ModalBackground_{InternalName}.Tap", false)]
	public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
	{
		// When unset, GetDefaultValue supplies this from SDPanelDesignerSettings, choosing between
		// the single-filter and multiple-filter setting by child count.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public VisualizationModeEnum VisualizationMode
		{
			get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
			set { SetPropertyValue("VisualizationMode", value); }
		}

		// Hidden by IsVisibleProperty in Native mode, since native rendering goes through no
		// generated layout.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}


		// Only the pair ResponsiveSizes plus Native mode is hidden; every other property name,
		// including unknown ones, reports visible.
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "ResponsiveSizes" && VisualizationMode == VisualizationModeEnum.Native)
			{
				return false;
			}

			return true;
		}

		// Returns true only when a value was produced; any other property name leaves value null
		// and returns false.
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "VisualizationMode")
			{
				// With two or more children the multiple-filter setting is a string parsed by
				// Enum.Parse, which throws if it is not a member name. With zero or one child the
				// single-filter setting is used as is.
				if (Children.Count >= 2)
				{
					value = (VisualizationModeEnum)Enum.Parse(typeof(VisualizationModeEnum), ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().MultipleFilterDefaultVisualization);
				}
				else
				{
					value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().SingleFilterDefaultVisualization;
				}
			}
			else if (propertyName == "ResponsiveSizes")
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			return (value != null);
		}


		protected override bool InternalValidateData(OutputMessages output)
		{
			if ((VisualizationMode != VisualizationModeEnum.Native) && (Children.Count > 0))
			{
				SDPanel panel = FormDesignerPart.KBObject as SDPanel;
				// Uppercasing the rules text and each variable name makes the containment test
				// below case-insensitive.
				string rules = panel.Parts.Get<VirtualRulesPart>().Source.ToUpper();
				// A plain substring search on the uppercased text: a child variable Country passes
				// if "&COUNTRY" occurs anywhere in the rules.
				if (Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
				{
					output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Error, new IPosition[] { new UrlPosition("http://wiki.example/servlet/hwikibypageid?20773", Messages.MoreInformation) }));
				}
			}
			// Native rendering supports only one filter, so more than one child gives a warning
			// and fails validation.
			if ((VisualizationMode == VisualizationModeEnum.Native) && (Children.Count > 1))
			{
				output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.Warning, new IPosition[] { new UrlPosition("http://wiki.example/servlet/hwikibypageid?20774", Messages.MoreInformation) }));
				return false;
			}
			return true;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Native has no generated layout and throws; an unrecognised mode also throws rather
			// than returning empty layout.
			switch (this.VisualizationMode)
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

		// Produces two canvas items under a temporary <dummy> root: the filters container, then a
		// full-screen modal background.
		private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder strb = new StringBuilder();
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));
			int height = 0;
			bool heightAssigned = true;
			Regex reg = new Regex(@"(\d+)dip");

			// Sums the "NNdip" rowHeight of each top-level row. Rows of 40dip and 60dip give 100.
			// A row with no rowHeight or with a non-dip value such as "50%" stops the loop and
			// clears heightAssigned, and the partial sum is then ignored.
			foreach (XmlNode child in doc.SelectNodes("./table/row"))
			{
				string rowHeight = null;
				if (child.Attributes["rowHeight"] != null)
				{
					rowHeight = child.Attributes["rowHeight"].Value;
				}
				if (rowHeight == null || !reg.IsMatch(rowHeight))
				{
					heightAssigned = false;
					break;
				}
				height += int.Parse(reg.Matches(rowHeight)[0].Groups[1].Value);
			}

			// Layout for this node
			strb.Append("<dummy>");
			// Position and zOrder come from the template's user attributes, and the computed row
			// height is used only when the template asks for it.
			string left, width, right, top, canvasHeight, bottom;
			int zOrder;
			GetCanvasItemSize(heightAssigned, height, layoutRoot, out left, out width, out right, out top,
				out canvasHeight, out bottom, out zOrder);
			strb.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
			strb.Append(doc.OuterXml);
			strb.Append(SDLayoutHelper.EndCanvasItem());
			// Full-size background at zOrder 2, below the filters canvas whose zOrder defaults to
			// 3, so the filters draw on top of the modal background.
			strb.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
			strb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"), new ClassType(FormDesignerPart.Model, ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true, null));
			strb.Append(SDLayoutHelper.EndTable());
			strb.Append(SDLayoutHelper.EndCanvasItem());
			strb.Append("</dummy>");
			return strb.ToString();
		}

		// Copies the user position attributes from the parent of the template's
		// OnDemandFiltersContainerTable. Any attribute that is missing comes back as null.
		private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, 
			out string left, out string width, out string right, out string top, out string canvasHeight,
			out string bottom, out int zOrder)
		{
			// The layout root must contain a table named OnDemandFiltersContainerTable, or
			// SelectSingleNode returns null and the ParentNode access throws.
			XmlNode layoutNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;
			string userHeight = null;
			if (layoutNode.Attributes["userHeight"] != null)
			{
				userHeight = layoutNode.Attributes["userHeight"].Value;
			}

			left = layoutNode.Attributes["userLeft"] == null ? null : layoutNode.Attributes["userLeft"].Value;
			width = layoutNode.Attributes["userWidth"] == null ? null : layoutNode.Attributes["userWidth"].Value;
			right = layoutNode.Attributes["userRight"] == null ? null : layoutNode.Attributes["userRight"].Value;
			top = layoutNode.Attributes["userTop"] == null ? null : layoutNode.Attributes["userTop"].Value;

			bottom = layoutNode.Attributes["userBottom"] == null ? null : layoutNode.Attributes["userBottom"].Value;

			if (layoutNode.Attributes["zOrder"] != null)
			{
				// zOrder must be an integer string; int.Parse throws otherwise.
				zOrder = int.Parse(layoutNode.Attributes["zOrder"].Value);
			}
			else
			{
				zOrder = 3;
			}
			// A userHeight of "0dip" asks for the computed height. For example, rows summing to
			// 100 give "100dip", and rows without dip heights give "100%". Any other value,
			// whether percent, dip or something else, is passed through unchanged.
			if (userHeight == null)
			{
				canvasHeight = null;
			}
			else if (userHeight == "0dip")
			{
				canvasHeight = heightAssigned ? string.Format("{0}dip", height) : "100%";
			}
			else if (userHeight.Contains("%"))
			{
				canvasHeight = userHeight;
			}
			else if (userHeight.Contains("dip"))
			{
				canvasHeight = userHeight;
			}
			else
			{
				canvasHeight = userHeight;
			}
		}

		// Works on a clone so the shared layoutRoot template stays intact for later calls and
		// other layout sizes.
		private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode filtersContainerTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();
			filtersContainerTable.Attributes["controlName"].Value = GetControlNameFromId("FiltersContainerTable");
			XmlNode filterInnerTableSection = filtersContainerTable.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
			// Replaces the template inner table's parent section with this node's generated
			// filters table for the given layout size.
			filterInnerTableSection.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null);
			// Copies the generated table's height onto the enclosing row as rowHeight. These are
			// the values GetLayoutForOnDemandFilters later sums into a canvas height.
			if (filterInnerTableSection.FirstChild.Attributes["height"] != null && filterInnerTableSection.FirstChild.Attributes["height"].Value != null)
			{
				SDLayoutHelper.SetProperty(filterInnerTableSection.ParentNode, "rowHeight", filterInnerTableSection.FirstChild.Attributes["height"].Value);
			}
			XmlNode searchButton = filtersContainerTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
			// Binds the search button to the RefreshFilters event, whose generated code commits
			// the temporary values and refreshes.
			SDLayoutHelper.SetProperty(searchButton, "onClickEvent", GetEventNameFromId("RefreshFilters"));
			// A missing caption is set to an empty string explicitly.
			if (searchButton.Attributes["caption"] == null)
			{
				SDLayoutHelper.SetProperty(searchButton, "caption", "");
			}
			XmlNode closeButton = filtersContainerTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
			SDLayoutHelper.SetProperty(closeButton, "onClickEvent", GetEventNameFromId("CloseFilters"));
			if (closeButton.Attributes["caption"] == null)
			{
				SDLayoutHelper.SetProperty(closeButton, "caption", "");
			}

			return filtersContainerTable.OuterXml;
		}

		// Same cloning as the on-demand table, but the clone keeps its template control name.
		// There is no rowHeight propagation and no close button, and only the search button is
		// wired.
		private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode filtersContainerTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();
			XmlNode filterInnerTableSection = filtersContainerTable.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;
			filterInnerTableSection.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null);

			XmlNode searchButton = filtersContainerTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
			SDLayoutHelper.SetProperty(searchButton, "onClickEvent", GetEventNameFromId("RefreshFilters"));
			return filtersContainerTable.OuterXml;
		}

		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		// Tapping the background acts like CloseFilters. The real filter variables are not
		// touched, so values edited in the temporary variables are only committed by
		// RefreshFilters.
		[BaseDesignerNodeMethodImplementer("ModalTap")]
		public string GenerateModalTapEvent()
		{
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Composite");
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
				sb.AppendLine("EndComposite");
				return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("ShowFilters")]
		public string GenerateShowFiltersEvent()
		{
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Composite");
				// Before the panel opens, each filter's current value is copied into its temporary
				// variable.
				foreach (FilterNode f in GetChildrenByType<FilterNode>())
				{
					sb.AppendLine(string.Format("&{0} = &{1}", f.GetVariableNameFromId("TempFilterVariable"), f.GetVariableNameFromId("FilterVariable")));
				}
				sb.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("ModalBackground")));
				sb.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("FiltersContainerTable")));
				sb.AppendLine("EndComposite");
				return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("CloseFilters")]
		public string GenerateCloseFiltersEvent()
		{
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Composite");
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
				sb.AppendLine("EndComposite");
				return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("RefreshFilters")]
		public string GenerateRefreshFiltersEvent()
		{
			// FixedPosition emits only Refresh. OnDemand first hides the panel and copies each
			// temporary variable back into its filter variable, and that copy must precede Refresh
			// for the new values to apply.
			if (VisualizationMode != VisualizationModeEnum.Native)
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine("Composite");

				if (VisualizationMode == VisualizationModeEnum.OnDemand)
				{
					sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
					sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
					foreach (FilterNode f in GetChildrenByType<FilterNode>())
					{
						sb.AppendLine(string.Format("&{0} = &{1}", f.GetVariableNameFromId("FilterVariable"), f.GetVariableNameFromId("TempFilterVariable")));
					}
				}
				sb.AppendLine("Refresh");
				sb.AppendLine("EndComposite");
				return sb.ToString();
			}
			return null;
		}

		// No extra parameters are declared for any generated event.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// User-edited parameters are never preserved for these events.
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
