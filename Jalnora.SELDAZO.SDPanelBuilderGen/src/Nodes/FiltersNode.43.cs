/*
 * Defines a panel designer node that validates a filter section, produces its layout XML and
 * generates the code for its events. GetLayout dispatches on VisualizationMode. FixedPosition
 * clones a top-filters template from the layout root. OnDemand clones a container template, fills
 * its inner table, wraps it in a canvas item sized from the template and adds a full-screen modal
 * background. The event generators emit Composite blocks that toggle the background and container,
 * and in OnDemand mode copy each filter value into a temporary variable on show and back on
 * refresh, so only a refresh applies edited values.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

using LanviRa.Resources;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// Each MethodDef names an event templated on {InternalName}; the Generate* methods marked with
	// the matching BaseDesignerNodeMethodImplementer supply their bodies, and ModalTap is bound to
	// the Tap event of the ModalBackground control.
	[MethodDef("ShowFilters", MethodType_Enum.Normal, MethodVisibilityType_Enum.Public, "'E_ShowFilters_{InternalName}'")]
	[MethodDef("CloseFilters", MethodType_Enum.Normal, MethodVisibilityType_Enum.Public, "'E_CloseFilters_{InternalName}'")]
	[MethodDef("RefreshFilters", MethodType_Enum.Normal, MethodVisibilityType_Enum.Public, "'E_RefreshFilters_{InternalName}'")]
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
    [ControlDef("GridFilterInner", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "GridFilterInner_{InternalName}")]
    [ControlDef("FiltersContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "FiltersContainerTable_{InternalName}")]
    [ControlDef("RefeshFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "RefeshFilters_{InternalName}")]
    [ControlDef("ModalBackground", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "ModalBackground_{InternalName}")]
    [ControlDef("ShowFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "ShowFilters_{InternalName}")]
    [ControlDef("CloseFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "CloseFilters_{InternalName}")]
    [ControlDef("FiltersTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "FiltersTable_{InternalName}")]
    [MethodDef("ModalTap", MethodType_Enum.Normal, MethodVisibilityType_Enum.Public, "ModalBackground_{InternalName}.Tap")]
	public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
	{
		// Chooses which branch GetLayout takes and whether each event generator emits code; its
		// default comes from GetDefaultValue.
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("")]
		public VisualizationModeEnum VisualizationMode
		{
			get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
			set { SetPropertyValue("VisualizationMode", value); }
		}

		// Passed to GetTableForLayoutSizeForNoSkipSection by both layout paths; IsVisibleProperty
		// hides it in Native mode.
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only ResponsiveSizes can be hidden, and only when the mode is Native; every other
			// property stays visible.
			return propertyName != "ResponsiveSizes" || VisualizationMode != VisualizationModeEnum.Native;
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
				{
					value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				}
				case "VisualizationMode":
				{
					// With zero or one child the single-filter setting applies, with two or more
					// the multiple-filter one; the setting is converted by name through
					// Enum.Parse, so its member names must exist in VisualizationModeEnum or an
					// ArgumentException is thrown.
					if (Children.Count < 2)
						value = (VisualizationModeEnum)Enum.Parse(typeof(VisualizationModeEnum),((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).SingleFilterDefaultVisualization.ToString());
					else
						value = (VisualizationModeEnum)Enum.Parse(typeof(VisualizationModeEnum), ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).MultipleFilterDefaultVisualization.ToString());

					break;
				}
				default:
				{
					value = null;
					break;
				}
			}

			// True only for the two known properties; unknown names yield null and false.
			return value != null;
		}

		// Runs two independent checks. A missing parameter adds an error but leaves the result
		// true. A Native section with more than one child adds a warning and returns false.
		protected override bool InternalValidateData(OutputMessages output)
		{
			GarmeLin.WorkWithDevices.Objects.SDPanel part;

			if (VisualizationMode != VisualizationModeEnum.Native && Children.Count > 0)
			{
				part = (FormDesignerPart.KBObject as SDPanel);
				// Rules and variable names are both upper-cased so the containment test ignores
				// case.
				string rules = ((VirtualRulesPart)(part.Parts.Get<VirtualRulesPart>())).Source.ToUpper();

				// For example, a child whose filter variable is Name needs the text "&NAME" to
				// occur somewhere in the upper-cased rules source.
				if (Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
				{
					output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Error, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20773", Messages.MoreInformation)));
				}
			}

			if (VisualizationMode == VisualizationModeEnum.Native && Children.Count > 1)
			{
				output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.Warning, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20774", Messages.MoreInformation)));
				return false;
			}

			return true;
		}

		// Native mode has no generated layout, so asking for one throws; values outside the three
		// known modes also throw.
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

		// Wraps two sibling canvas items, the filter container and the modal background, under one
		// temporary root element so they can be returned as a single XML string.
		private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<dummy>");

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));

			// The container height is the sum of its rows when every row gives a dip height, e.g.
			// rows "40dip" and "60dip" give 100. The first missing or non-dip rowHeight, such as
			// "50%", clears heightAssigned and stops the sum. With no rows, heightAssigned stays
			// true and height is 0.
			bool heightAssigned = true;
			int height = 0;
			Regex pattern = new Regex(@"(\d+)dip");
			foreach (XmlNode node in doc.SelectNodes("./table/row"))
			{
				string currentHeight = node.Attributes["rowHeight"] != null ? node.Attributes["rowHeight"].Value : null;
				if (currentHeight != null && pattern.IsMatch(currentHeight))
				{
					height += int.Parse(pattern.Matches(currentHeight)[0].Groups[1].Value);
				}
				else
				{
					heightAssigned = false;
					break;
				}
			}
			int zOrder;
			string left, width, right, top, canvasHeight, bottom;
			GetCanvasItemSize(heightAssigned, height, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);

			sb.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
			sb.Append(doc.OuterXml);
			sb.Append(SDLayoutHelper.EndCanvasItem());

			// The background item spans the whole canvas at zOrder 2 and holds an empty table
			// styled with the settings' ModalBackgroundClass; the container's fallback zOrder of 3
			// places it above this background.
			sb.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
			sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"), new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true));
			sb.Append(SDLayoutHelper.EndTable());
			sb.Append(SDLayoutHelper.EndCanvasItem());

			sb.Append("</dummy>");
			return sb.ToString();
		}

		// Reads the placement of the canvas item that holds the OnDemandFiltersContainerTable
		// template. Absent attributes come back as null, and an absent zOrder becomes 3.
		private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
		{
			// Throws a NullReferenceException when the layout root has no such template table.
			XmlNode node = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;
			canvasHeight = node.Attributes["userHeight"] != null ? node.Attributes["userHeight"].Value : null;

			// Only a template height of exactly "0dip" is replaced: with the summed height (100
			// becomes "100dip") when every row had a dip height, otherwise with "100%".
			if (canvasHeight == "0dip")
			{
				canvasHeight = heightAssigned ? string.Format("{0}dip", height) : "100%";
			}

			left = node.Attributes["userLeft"] != null ? node.Attributes["userLeft"].Value : null;
			width = node.Attributes["userWidth"] != null ? node.Attributes["userWidth"].Value : null;
			right = node.Attributes["userRight"] != null ? node.Attributes["userRight"].Value : null;
			top = node.Attributes["userTop"] != null ? node.Attributes["userTop"].Value : null;
			bottom = node.Attributes["userBottom"] != null ? node.Attributes["userBottom"].Value : null;
			zOrder = node.Attributes["zOrder"] != null ? int.Parse(node.Attributes["zOrder"].Value) : 3;
		}

		private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
		{
			// Cloning leaves the template in layoutRoot untouched. The clone is renamed to this
			// node's container control name, which the generated visibility statements refer to.
			XmlNode xnMainTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();
			((XmlAttribute)xnMainTable.Attributes["controlName"]).Value = GetControlNameFromId("FiltersContainerTable");

			// The cell that held the inner template table gets the generated filters table in its
			// place.
			XmlNode rootXn = xnMainTable.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;

			rootXn.InnerXml =
				SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null);


			// Copies the generated table's height onto the enclosing row as rowHeight, so that row
			// can count toward the dip total computed in GetLayoutForOnDemandFilters.
			if (rootXn.FirstChild.Attributes["height"] != null && rootXn.FirstChild.Attributes["height"].Value != null)
			{
				SDLayoutHelper.SetProperty(rootXn.ParentNode, "rowHeight", rootXn.FirstChild.Attributes["height"].Value);
			}

			// The search button raises RefreshFilters and the close button raises CloseFilters; an
			// absent caption is set to empty on each. Both lookups throw if the template lacks the
			// button.
			XmlNode obj = xnMainTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
			SDLayoutHelper.SetProperty(obj, "onClickEvent", GetEventNameFromId("RefreshFilters"));
			if (obj.Attributes["caption"] == null)
				SDLayoutHelper.SetProperty(obj, "caption", "");
			obj = xnMainTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
			SDLayoutHelper.SetProperty(obj, "onClickEvent", GetEventNameFromId("CloseFilters"));
			if (obj.Attributes["caption"] == null)
				SDLayoutHelper.SetProperty(obj, "caption", "");

			return xnMainTable.OuterXml;
		}

		// Works like the on-demand table but keeps the template's container name, adds no canvas
		// item or background, and wires only the search button.
		private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode obj = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();
			
			XmlNode xmlNode = obj.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;
			xmlNode.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null);
			
			SDLayoutHelper.SetProperty(obj.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton")), "onClickEvent", GetEventNameFromId("RefreshFilters"));

			return obj.OuterXml;
		}

		// Delegates to the shared helper, passing this node.
		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		// Produces the same hide statements as CloseFilters, so tapping the background closes the
		// panel without applying edits. Returns null outside OnDemand mode.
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

		// Before showing, each FilterVariable is copied into its TempFilterVariable, so editing
		// starts from the applied values. Only RefreshFilters copies back, so closing or tapping
		// leaves the FilterVariable values as they were.
		[BaseDesignerNodeMethodImplementer("ShowFilters")]
		public string GenerateShowFiltersEvent()
		{
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine("Composite");
				foreach (FilterNode filterNode in GetChildrenByType<FilterNode>())
				{
					sb.AppendLine(string.Format(@"&{0} = &{1}", filterNode.GetVariableNameFromId("TempFilterVariable"), filterNode.GetVariableNameFromId("FilterVariable")));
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
			// Emits code for FixedPosition and OnDemand modes. In OnDemand mode the panel is
			// hidden and every TempFilterVariable is copied back before Refresh, so the refresh
			// already sees the new values.
			if (VisualizationMode != VisualizationModeEnum.Native)
			{
				StringBuilder sb = new StringBuilder();
				
				sb.AppendLine("Composite");
				if (VisualizationMode == VisualizationModeEnum.OnDemand)
				{
					sb.AppendLine($"{GetControlNameFromId("ModalBackground")}.Visible = False");
					sb.AppendLine($"{GetControlNameFromId("FiltersContainerTable")}.Visible = False");
					foreach (FilterNode filterNode in GetChildrenByType<FilterNode>())
					{
						sb.AppendLine($@"&{filterNode.GetVariableNameFromId("FilterVariable")} = &{filterNode.GetVariableNameFromId("TempFilterVariable")}");
					}
				}
				sb.AppendLine("Refresh");
				sb.AppendLine("EndComposite");

				return sb.ToString();
			}

			return null;
		}

		// These methods take no parameters.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Parameters entered by the user are not kept for these methods.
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
