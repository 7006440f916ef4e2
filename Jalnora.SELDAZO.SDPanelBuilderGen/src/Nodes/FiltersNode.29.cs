/*
 * Defines a designer node that turns a group of filter child nodes into generated panel layout XML
 * and event code, in one of three visualization modes. Its properties are stored in the base
 * property bag; GetDefaultValue picks the default mode from designer settings by child count, and
 * IsVisibleProperty hides ResponsiveSizes in Native mode. For FixedPosition and OnDemand,
 * GetLayout clones a template table from the supplied layout root, fills its inner cell with the
 * children's responsive table, and points the buttons at the generated RefreshFilters and
 * CloseFilters events. The OnDemand path also wraps that table in a canvas item sized from the
 * template and adds a full-size modal background canvas item. The method generators emit Composite
 * blocks that toggle visibility and copy each filter's value between its filter variable and a
 * temporary variable, so edits made in the modal only take effect on refresh.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using GarmeLin.WorkWithDevices.Parts;
using GarmeLin.WorkWithDevices.Objects;
using LanviRa.Resources;
using LanviRa.Utils;
using Artech.Udm.Framework;
using Artech.Genexus.Common.CustomTypes;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The ids given as the first argument of these MethodDef and ControlDef attributes are the
	// ones later passed to GetControlNameFromId and GetEventNameFromId; ModalTap is tied to the
	// Tap event of the ModalBackground control.
	[MethodDef("ShowFilters", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "'E_ShowFilters_{InternalName}'")]
	[MethodDef("CloseFilters", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "'E_CloseFilters_{InternalName}'")]
	[MethodDef("RefreshFilters", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "'E_RefreshFilters_{InternalName}'")]
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
	[ControlDef("GridFilterInner", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "GridFilterInner_{InternalName}")]
	[ControlDef("FiltersContainerTable", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "FiltersContainerTable_{InternalName}")]
	[ControlDef("RefeshFilters", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "RefeshFilters_{InternalName}")]
	[ControlDef("ModalBackground", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "ModalBackground_{InternalName}")]
	[ControlDef("ShowFilters", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "ShowFilters_{InternalName}")]
	[ControlDef("CloseFilters", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "CloseFilters_{InternalName}")]
	[ControlDef("FiltersTable", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "FiltersTable_{InternalName}")]
	[MethodDef("ModalTap", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "ModalBackground_{InternalName}.Tap")]
	public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
	{

		// Selects the rendering path for every layout and event generator below; when unset, its
		// default comes from GetDefaultValue.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public VisualizationModeEnum VisualizationMode
		{
			get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
			set { base.SetPropertyValue("VisualizationMode", value); }

		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]

		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { base.SetPropertyValue("ResponsiveSizes", value); }
		}



		#region Visibility Properties 

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{

			// Only ResponsiveSizes is ever hidden, and only in Native mode; every other property
			// name reports visible.
			return propertyName != "ResponsiveSizes" || VisualizationMode != VisualizationModeEnum.Native;
		}

		#endregion

		#region Default Values

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "VisualizationMode")
			{
				// Two or more children take the multiple-filter default, which is parsed from its
				// setting string into the enum; fewer children, zero included, take the
				// single-filter setting as it is.
				if (Children.Count >= 2)
					value = Enum.Parse(typeof(VisualizationModeEnum), ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).MultipleFilterDefaultVisualization);
				else
					value = ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).SingleFilterDefaultVisualization;
			}
			else if (propertyName == "ResponsiveSizes")
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else
			{
				value = null;
			}
			// Reports a default only when one was produced, so property names other than the two
			// handled here get false and a null value.
			return value != null;
		}

		#endregion

		#region Validations

		// Native mode and the other modes are validated separately: Native checks the child count,
		// the others check that each filter variable appears in the panel rules.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (VisualizationMode == VisualizationModeEnum.Native)
			{
				// Native mode supports at most one filter; a second child yields an error and
				// fails validation.
				if (Children.Count > 1)
				{
					output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.Error, new UrlPosition("http://help.example/wiki/servlet/hwikibypageid?20774", Messages.MoreInformation)));
					return false;
				}
				return true;
			}

			if (Children.Count > 0)
			{
				var sdPanel = this.FormDesignerPart.KBObject as SDPanel;
				// Upper-casing both the rules source and the variable names makes the containment
				// check case-insensitive; a missing source leaves rules null and is treated as a
				// failure of the check.
				var rules = sdPanel.Parts.Get<VirtualRulesPart>().Source?.ToUpper();
				// For example, a child whose filter variable is Country passes only if the rules
				// text contains "&COUNTRY". A failing check adds a warning, not an error, so
				// validation still returns true.
				if (rules == null || Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
				{
					output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Warning, new UrlPosition("http://help.example/wiki/servlet/hwikibypageid?20773", Messages.MoreInformation)));
				}
			}
			return true;

		}

		#endregion

		#region Layout

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Native mode has no generated layout, so asking for one throws, as does any
			// unrecognized mode.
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

		private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
		{
			var result = new StringBuilder();
			// The placeholder root holds the two sibling canvas items together as one well-formed
			// fragment for the caller.
			result.Append("<dummy>");

			XmlDocument filtersLayout = new XmlDocument();
			var layoutEditorFiltersNodeTables = GetLayoutForOnDemandFiltersTable(s, layoutRoot);
			filtersLayout.LoadXml(layoutEditorFiltersNodeTables);
			// The canvas height is the sum of the rows' dip heights, for example rows of "40dip"
			// and "60dip" give 100. The first row without a dip height stops the sum and clears
			// heightAssigned, so no partial total is used.
			int height = 0;
			bool heightAssigned = true;
			var regex = new Regex(@"(\d+)dip");
			var rows = filtersLayout.SelectNodes("./table/row");

			//calculate modal canvas height based on layout generated size
			foreach (XmlNode row in rows)
			{
				string rowHeight = (string)row.Attributes["rowHeight"]?.Value;
				if (rowHeight != null && regex.IsMatch(rowHeight))
				{
					height += int.Parse(regex.Matches(rowHeight)[0].Groups[1].Value);
				}
				else
				{
					heightAssigned = false;
					break;
				}
			}

			string left = null, width = null, right = null, top = null, canvasHeight = null, bottom = null;
			int zOrder;
			// Position, size and z-order of the filters canvas item come from the template element
			// in the layout root, with the computed height used only when the template asks for
			// it.
			GetCanvasItemSize(heightAssigned, height, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);
			result.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));

			result.Append(filtersLayout.OuterXml);
			result.Append(SDLayoutHelper.EndCanvasItem());
			// A second canvas item spans the whole area at z-order 2 and holds the modal
			// background table, which the generated show, close and tap events make visible or
			// hide.
			result.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
			result.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"), new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true));
			result.Append(SDLayoutHelper.EndTable());
			result.Append(SDLayoutHelper.EndCanvasItem());
			result.Append("</dummy>");
			return result.ToString();
		}

		// Reads the parent of the OnDemandFiltersContainerTable template element, whose user
		// attributes carry the position the designer set for the filters panel.
		private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
		{
			XmlNode layoutEditorFiltersNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;
			string layoutEditorFiltersTableHeight = null;
			if (layoutEditorFiltersNode.Attributes["userHeight"] != null)
			{
				layoutEditorFiltersTableHeight = layoutEditorFiltersNode.Attributes["userHeight"].Value;
			}
			if (layoutEditorFiltersNode.Attributes["zOrder"] != null)
			{
				zOrder = int.Parse(layoutEditorFiltersNode.Attributes["zOrder"].Value);
			}
			else
			{
				// Without an explicit zOrder the filters sit at 3, above the background item's 2.
				zOrder = 3;
			}

			// No userHeight gives a null height. Percentages and values without "dip" pass through
			// unchanged, as does any dip value except "0dip", which means size to content: the
			// summed rows such as "100dip", or "100%" when any row could not be measured.
			if (layoutEditorFiltersNode.Attributes["userHeight"] == null)
			{
				canvasHeight = null;
			}
			else if (!layoutEditorFiltersTableHeight.Contains("%"))
			{
				if (!layoutEditorFiltersTableHeight.Contains("dip"))
				{
					canvasHeight = layoutEditorFiltersTableHeight;
				}
				else
				{
					if (layoutEditorFiltersTableHeight == "0dip")
					{
						canvasHeight = heightAssigned ? string.Format("{0}dip", height) : "100%";
					}
					else
					{
						canvasHeight = layoutEditorFiltersTableHeight;
					}
				}
			}
			else
			{
				canvasHeight = layoutEditorFiltersTableHeight;
			}

			left = layoutEditorFiltersNode.Attributes["userLeft"]?.Value;
			width = layoutEditorFiltersNode.Attributes["userWidth"]?.Value;
			right = layoutEditorFiltersNode.Attributes["userRight"]?.Value;
			top = layoutEditorFiltersNode.Attributes["userTop"]?.Value;
			bottom = layoutEditorFiltersNode.Attributes["userBottom"]?.Value;
		}

		private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
		{
			// The template is cloned so renaming controls and replacing cells never alters the
			// caller's layout root.
			XmlNode layoutEditorOnDemandFiltersContainerTable = ((layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")) as XmlNode).Clone() as XmlNode);

			//controland de la tabla 
			layoutEditorOnDemandFiltersContainerTable.Attributes["controlName"].Value = GetControlNameFromId("FiltersContainerTable");

			// The parent of the inner table placeholder is the cell whose content is replaced by
			// the children's generated table.
			XmlNode layoutEditorOnDemandFiltersInnerTable = (layoutEditorOnDemandFiltersContainerTable.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")) as XmlNode).ParentNode;

			//inner table container
			layoutEditorOnDemandFiltersInnerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null);
			// Copies the generated table's height onto the enclosing row as rowHeight, which is
			// the attribute the height summation in GetLayoutForOnDemandFilters reads.
			if (layoutEditorOnDemandFiltersInnerTable.FirstChild.Attributes["height"] != null && layoutEditorOnDemandFiltersInnerTable.FirstChild.Attributes["height"].Value != null)
			{
				SDLayoutHelper.SetProperty(layoutEditorOnDemandFiltersInnerTable.ParentNode, "rowHeight", layoutEditorOnDemandFiltersInnerTable.FirstChild.Attributes["height"].Value);
			}

			XmlNode layoutEditorOnDemandFiltersSearchButton = layoutEditorOnDemandFiltersContainerTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
			SDLayoutHelper.SetProperty(layoutEditorOnDemandFiltersSearchButton, "onClickEvent", GetEventNameFromId("RefreshFilters"));
			// An empty caption is written only when the template gives none, so a designer-set
			// caption is kept.
			if (layoutEditorOnDemandFiltersSearchButton.Attributes["caption"] == null)
			{
				SDLayoutHelper.SetProperty(layoutEditorOnDemandFiltersSearchButton, "caption", "");
			}

			// The close button runs the same hide logic as a tap on the modal background.
			XmlNode layoutEditorOnDemandFiltersCloseButton = layoutEditorOnDemandFiltersContainerTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
			SDLayoutHelper.SetProperty(layoutEditorOnDemandFiltersCloseButton, "onClickEvent", GetEventNameFromId("CloseFilters"));
			if (layoutEditorOnDemandFiltersCloseButton.Attributes["caption"] == null)
			{
				SDLayoutHelper.SetProperty(layoutEditorOnDemandFiltersCloseButton, "caption", "");
			}

			return layoutEditorOnDemandFiltersContainerTable.OuterXml;
		}

		// Follows the OnDemand table path but has no close button, no rowHeight copy and no canvas
		// wrapping, so the result is the container table alone.
		private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
		{
			// Obtiene el container table
			XmlNode layoutEditorTopFiltersContainerTable = ((layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")) as XmlNode).Clone() as XmlNode);

			XmlNode layoutEditorTopFiltersTable = layoutEditorTopFiltersContainerTable.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;
			// Actualiza las columnas de la tabla top filters
			layoutEditorTopFiltersTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null);

			XmlNode layoutEditorTopFiltersSearchButton = layoutEditorTopFiltersContainerTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
			SDLayoutHelper.SetProperty(layoutEditorTopFiltersSearchButton, "onClickEvent", GetEventNameFromId("RefreshFilters"));

			return layoutEditorTopFiltersContainerTable.OuterXml;
		}
		#endregion

		#region Rows Cells

		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		#endregion

		#region Methods Generation

		// A tap on the background hides both the background and the filters panel, the same code
		// as CloseFilters; other modes return null and get no event code.
		[BaseDesignerNodeMethodImplementer("ModalTap")]
		public string GenerateModalTapEvent()
		{
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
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
			StringBuilder sb;
			// Before the modal is shown, each filter's applied value is copied into its temporary
			// variable so the modal opens with the current values.
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				sb = new StringBuilder();
				sb.AppendLine("Composite");
				foreach (FilterNode childNode in base.GetChildrenByType<FilterNode>())
				{
					sb.AppendLine("&" + childNode.GetVariableNameFromId("TempFilterVariable") + " = &" + childNode.GetVariableNameFromId("FilterVariable"));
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
			// Closing only hides the modal; the temporary values are not copied back, so edits are
			// discarded.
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

		[BaseDesignerNodeMethodImplementer("RefreshFilters")]
		public string GenerateRefreshFiltersEvent()
		{
			StringBuilder sb;
			// FixedPosition just refreshes. OnDemand first hides the modal and copies each
			// temporary value back into its filter variable, and Refresh comes last so it runs
			// with the new values.
			if (this.VisualizationMode != VisualizationModeEnum.Native)
			{
				sb = new StringBuilder();
				sb.AppendLine("Composite");
				if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
				{
					sb.AppendLine(this.GetControlNameFromId("ModalBackground") + ".Visible = False");
					sb.AppendLine(this.GetControlNameFromId("FiltersContainerTable") + ".Visible = False");
					foreach (FilterNode childNode in base.GetChildrenByType<FilterNode>())
					{
						sb.AppendLine("&" + childNode.GetVariableNameFromId("FilterVariable") + " = &" + childNode.GetVariableNameFromId("TempFilterVariable"));
					}
				}
				sb.AppendLine("Refresh");
				sb.AppendLine("EndComposite");
				return sb.ToString();
			}
			return null;
		}

		#endregion

		#region Parent Overrides

		// Returns null, so none of these generated methods takes parameters.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public override int GetHelpPageId()
		{
			return 20000;
		}

		// Returns false for every method definition, so no user-defined parameters are kept.
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		#endregion

	}
}
