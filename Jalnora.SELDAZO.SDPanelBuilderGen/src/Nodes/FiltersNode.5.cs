/*
 * Designer node for a group of filters on a panel. It stores a visualization mode and responsive
 * sizes in the node's property bag, supplies their defaults and visibility, and checks the mode
 * against the child count and the panel's rules. GetLayout picks a builder by mode; each builder
 * clones template tables from the layout root, fills in the generated filters table and wires the
 * buttons to this node's events. The event generators emit composite blocks that show or hide the
 * modal background and the container table. Show copies each filter variable into its temporary
 * variable, and Refresh copies the temporary values back before refreshing, so values reach the
 * filter variables only through the refresh event.
 */
#region Imports

using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using KB = Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Helpers.Xml;
using Artech.Architecture.UI.Framework.Errors;
using GarmeLin.WorkWithDevices.Parts;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;


#endregion

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	#region SDListView Generation Attributes

	// Each control id maps to a name pattern with the {InternalName} placeholder, so several
	// Filters nodes on one panel get distinct control and event names.
	[ControlDefAttribute("ShowFilters", ControlType_Enum.Event, ControlVisibilityType_Enum.Always, "ShowFilters_{InternalName}")]
	[ControlDef("CloseFilters", ControlType_Enum.Event, ControlVisibilityType_Enum.Always, "CloseFilters_{InternalName}")]
	[ControlDef("RefeshFilters", ControlType_Enum.Event, ControlVisibilityType_Enum.Always, "RefeshFilters_{InternalName}")]

	[ControlDef("FiltersContainerTable", ControlType_Enum.Event, ControlVisibilityType_Enum.Always, "FiltersContainerTable_{InternalName}")]
	[ControlDef("FiltersTable", ControlType_Enum.Event, ControlVisibilityType_Enum.Always, "FiltersTable_{InternalName}")]

	[ControlDef("ModalBackground", ControlType_Enum.Event, ControlVisibilityType_Enum.Always, "ModalBackground_{InternalName}")]

	[ControlDef("GridFilterInner", ControlType_Enum.Event, ControlVisibilityType_Enum.Always, "GridFilterInner_{InternalName}")]

	#endregion

	#region SDListView Red Sun Method Attributes

	[MethodDef("ShowFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "'E_ShowFilters_{InternalName}'")]
	[MethodDef("CloseFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "'E_CloseFilters_{InternalName}'")]
	[MethodDef("RefreshFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "'E_RefreshFilters_{InternalName}'")]

	[MethodDef("ModalTap", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "ModalBackground_{InternalName}.Tap", false)]
	#endregion


	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
	{

		#region Designer properties

		// Read and written through the property bag; when unset, its default comes from
		// GetDefaultValue and depends on how many filters the node holds.
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public VisualizationModeEnum VisualizationMode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("VisualizationMode", value); }
		}

		// Hidden by IsVisibleProperty while the mode is Native; its default comes from the
		// attributes-section helper in GetDefaultValue.
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion

		#region UDM Property handling

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only ResponsiveSizes is ever hidden, and only in Native mode; every other property
			// name is reported as visible.
			if (propertyName == "ResponsiveSizes" && VisualizationMode == VisualizationModeEnum.Native)
			{
				return false;
			}
			return true;

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Cleared first so that any property name not handled below yields null and a false
			// result.
			value = null;

			if (propertyName == "VisualizationMode")
			{
				// Zero or one child uses the single-filter setting, assigned directly; two or more
				// use the multiple-filter setting, converted through its string name with
				// Enum.Parse, so that name must match a VisualizationModeEnum member or Parse
				// throws.
				if (this.Children.Count < 2)
				{
					value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().SingleFilterDefaultVisualization;
				}
				else
				{
					value = (VisualizationModeEnum)Enum.Parse(typeof(VisualizationModeEnum), ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().MultipleFilterDefaultVisualization.ToString());
				}
			}


			if (propertyName == "ResponsiveSizes")
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);

			// True only when one of the two branches produced a value.
			return (value != null);

		}


		#region Validators

		// A missing parm rule only adds a warning and lets validation pass; only Native mode with
		// more than one filter adds an error and returns false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
			// "SD Filter Validation: Filters in a Main (Page) Container must be set with In Parm Rule. See ...."
			// We require that all the FindByX has the InParm property setted. 
			if (this.VisualizationMode != VisualizationModeEnum.Native && this.Children.Count > 0)
			{
				// The panel is taken from the designer part's object with an "as" cast.
				SDPanel sdPanel = ((FormDesignerPart)this.FormDesignerPart).KBObject as SDPanel;

				// Get the rules in uppercase
				string rules = null;
				// The rules source is upper-cased so the lookup below matches variable names
				// regardless of case.
				rules = sdPanel.Parts.Get<VirtualRulesPart>().Source.ToUpperInvariant();

				// For each filter we validate its Variable is in the rules.
				bool filterWithoutInParm = rules == null || this.Children.Any(child => rules.Contains(("&" + child.GetVariableNameFromId("FilterVariable").ToUpperInvariant())) == false);
				// The warning is raised if any child's filter variable, upper-cased and prefixed
				// with "&", does not appear as a substring of the rules; this check only runs for
				// non-Native modes with at least one child.
				if (filterWithoutInParm)
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationMustBeInParm, MessageLevel.Warning,
						new UrlPosition("http://docs.example/wiki?20773", LanviRa.Resources.Messages.MoreInformation)));
				}
			}

			// "SD Filter Validation: Only one filter can be select with Native render visualization. See ...."
			// If there are more than one filter, we don't allow the Native mode.
			if (this.VisualizationMode == VisualizationModeEnum.Native && this.Children.Count > 1)
			{
				// With zero or one child, Native mode passes this check.
				output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationOnlyOneNative, MessageLevel.Error,
						 new UrlPosition("http://docs.example/wiki?20774", LanviRa.Resources.Messages.MoreInformation)));
				return false;
			}

			return true;
		}

		#endregion
		#endregion

		#region INodeGenerateLayout Members

		/// <summary>
		/// Call the right method to get the layout.
		/// </summary>
		/// <param name="s"></param>
		/// <param name="layoutRoot"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Native has no generated layout and any unknown mode is rejected; both throw
			// SDPanelDesignerException.
			switch (this.VisualizationMode)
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

		/// <summary>
		/// Create and process a layout for the ondemand filters.
		/// </summary>
		/// <param name="s"></param>
		/// <param name="layoutRoot"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
		{
			// Wrapped in a dummy element so the two sibling canvas items below form a single
			// well-formed XML fragment.
			StringBuilder sb = new StringBuilder();
			sb.Append("<dummy>");

			XmlDocument doc = new XmlDocument();
			// The processed container table is loaded into its own document so its row heights can
			// be read.
			doc.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));

			// The height sum is kept only if every row states a dip height. Rows of "40dip" and
			// "60dip" give 100; a row with no rowHeight or a value such as "50%" clears
			// heightAssigned and ends the loop.
			bool heightAssigned = true;
			int height = 0;
			// Captures the digits in front of "dip" in a row height.
			Regex re = new Regex(@"(\d+)dip");

			// The loaded document's root element is the container table, so this selects its
			// direct rows.
			foreach (XmlNode row in doc.SelectNodes("./table/row"))
			{
				string sheight = (string)(row.Attributes["rowHeight"] != null ? row.Attributes["rowHeight"].Value : null);
				if (sheight != null && re.IsMatch(sheight))
				{
					// Get the height in dip.
					height += int.Parse(re.Matches(sheight)[0].Groups[1].Value);
				}
				else
				{
					heightAssigned = false;
					break;
				}
			}

			string left, width, right, top, canvasHeight, bottom;
			int zOrder;
			// Position, size and z-order come from the template canvas item that holds the
			// on-demand container table in the layout root.
			GetCanvasItemSize(heightAssigned, height, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);

			// Filters canvas item
			sb.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
			// The first canvas item holds the processed filters container table.
			sb.Append(doc.OuterXml);
			sb.Append(SDLayoutHelper.EndCanvasItem());

			// Modal background canvas item
			sb.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
			// The second canvas item covers the whole area at z-order 2 and holds an empty table
			// named after this node's ModalBackground control, styled with the modal background
			// class from the designer settings. The Show, Close, Tap and Refresh events toggle
			// this table's visibility.
			sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"), new ClassType(((FormDesignerPart)this.FormDesignerPart).Model, ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString())));
			sb.Append(SDLayoutHelper.EndTable());
			sb.Append(SDLayoutHelper.EndCanvasItem());

			sb.Append("</dummy>");

			return sb.ToString();
		}

		/// <summary>
		/// Set the canvas sizes
		/// </summary>
		/// <param name="heightAssigned"></param>
		/// <param name="height"></param>
		/// <param name="layoutRoot"></param>
		/// <param name="left"></param>
		/// <param name="width"></param>
		/// <param name="right"></param>
		/// <param name="top"></param>
		/// <param name="canvasHeight"></param>
		/// <param name="bottom"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
		{
			// Get the canvasItem values from the parent of the filterTable.
			XmlNode tableFilters = (XmlNode)layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;
			// A percentage height is kept as is, and so is any dip height other than "0dip".
			// "0dip" is replaced by the summed row height, for example "100dip" for rows of 40 and
			// 60, or by "100%" when some row height was unknown. A missing userHeight gives null.
			string tmpHeight = tableFilters.Attributes["userHeight"] != null ? (string)tableFilters.Attributes["userHeight"].Value : null;
			if (tmpHeight != null)
			{
				if(tmpHeight.Contains("%"))
				{
					canvasHeight = tmpHeight;
				}
				else
				{
					if (tmpHeight != "0dip")
						canvasHeight = tmpHeight;
					else
						canvasHeight = (string)(heightAssigned ? string.Format("{0}dip", height) : "100%");
				}
			}
			else
			{
				canvasHeight = null;
			}


			// Each position value is copied from the template's user attribute, or left null when
			// that attribute is absent.
			left = tableFilters.Attributes["userLeft"] != null ? (string)tableFilters.Attributes["userLeft"].Value : null;
			width = tableFilters.Attributes["userWidth"] != null ? (string)tableFilters.Attributes["userWidth"].Value : null;
			right = tableFilters.Attributes["userRight"] != null ? (string)tableFilters.Attributes["userRight"].Value : null;
			top = tableFilters.Attributes["userTop"] != null ? (string)tableFilters.Attributes["userTop"].Value : null;
			bottom = tableFilters.Attributes["userBottom"] != null ? (string)tableFilters.Attributes["userBottom"].Value : null;
			// Falls back to z-order 3 when the template has none; int.Parse throws if the
			// attribute is not an integer.
			zOrder = tableFilters.Attributes["zOrder"] != null ? int.Parse((string)tableFilters.Attributes["zOrder"].Value) : 3;
		}


		/// <summary>
		/// Gets the layout for on demand filters.
		/// </summary>
		/// <param name="s">The s.</param>
		/// <param name="layoutRoot">The layout root.</param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
		{
			// Cloned so the template in the layout root stays unchanged; the copy is renamed to
			// this node's FiltersContainerTable control name.
			XmlNode filtersContainerTable = (XmlNode)layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();
			// OnDemand filter container table
			filtersContainerTable.Attributes["controlName"].Value = this.GetControlNameFromId("FiltersContainerTable");

			// Inner filters table
			XmlNode filtersInnerTable = (XmlNode)filtersContainerTable.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
			// The parent of the template inner table, its cell, has its content replaced by the
			// generated filters table, so the template inner table itself is dropped. If the
			// generated table carries a height, that height is copied as rowHeight onto the cell's
			// parent, and GetLayoutForOnDemandFilters then counts it in the summed canvas height.
			filtersInnerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null, (((FormDesignerPart)this.FormDesignerPart).RootElement as SDForm).GetGridScrollHeightMap());


			// Add the height to the parent if the table have its height setted.
			if (filtersInnerTable.FirstChild.Attributes["height"] != null && filtersInnerTable.FirstChild.Attributes["height"].Value != null)
				filtersInnerTable.ParentNode.SetProperty("rowHeight", filtersInnerTable.FirstChild.Attributes["height"].Value);


			// Search action
			XmlNode searchAction = (XmlNode)filtersContainerTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
			// The search button raises this node's RefreshFilters event; an empty caption is set
			// when the template gives none.
			searchAction.SetProperty("onClickEvent", this.GetEventNameFromId("RefreshFilters"));
			if (searchAction.Attributes["caption"] == null)
				searchAction.SetProperty("caption", "");

			// Close action
			XmlNode closeAction = (XmlNode)filtersContainerTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
			// The close button raises this node's CloseFilters event, again with an empty caption
			// when none is given.
			closeAction.SetProperty("onClickEvent", this.GetEventNameFromId("CloseFilters"));
			if (closeAction.Attributes["caption"] == null)
				closeAction.SetProperty("caption", "");

			return filtersContainerTable.OuterXml;
		}

		/// <summary>
		/// Create and process a layout for the on top filters.
		/// </summary>
		/// <param name="s"></param>
		/// <param name="layoutRoot"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
		{
			// The fixed-position layout clones the top template without renaming the container,
			// adds no canvas item or modal background, and sets no caption defaults.
			XmlNode filtersTable = (XmlNode)layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();

			XmlNode filtersInnerTable = (XmlNode)filtersTable.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;
			// Same replacement as the on-demand layout: the generated filters table takes the
			// place of the template inner table inside its cell.
			filtersInnerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null, (((FormDesignerPart)this.FormDesignerPart).RootElement as SDForm).GetGridScrollHeightMap());

			XmlNode searchAction = (XmlNode)filtersTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
			// Only the search button is wired here, to the RefreshFilters event.
			searchAction.SetProperty("onClickEvent", this.GetEventNameFromId("RefreshFilters"));

			return filtersTable.OuterXml;
		}

		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[][] GetRowsCells()
		{
			// Row and cell data come from the shared layout helper for this node.
			return SDLayoutHelper.GetRowsCells(this);
		}


		#region IMethodsGenerator Members

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ModalTap")]
		public string GenerateModalTapEvent()
		{
			// Only on-demand mode has a modal to close; tapping the background hides it and the
			// container table, like the close event, and other modes return null.
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ShowFilters")]
		public string GenerateShowFiltersEvent()
		{
			// Returns null outside on-demand mode.
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Composite");

				//Saves the last filter values for each filter
				foreach (FilterNode filterNode in this.GetChildrenByType<FilterNode>())
				{
					// Emits one line per FilterNode child, for example "&TempX = &X", so the
					// temporary variables start from the current filter values each time the panel
					// opens.
					sb.AppendLine("&" + filterNode.GetVariableNameFromId("TempFilterVariable") + " = &" + filterNode.GetVariableNameFromId("FilterVariable"));
				}

				sb.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("ModalBackground")));

				sb.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("FiltersContainerTable")));
				sb.AppendLine("EndComposite");

				return sb.ToString();
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("CloseFilters")]
		public string GenerateCloseFiltersEvent()
		{
			// Only hides the modal and the container table. The temporary values are not copied
			// back, and the next Show overwrites them from the filter variables.
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Composite");

				// We close the modal
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));

				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));

				sb.AppendLine("EndComposite");

				return sb.ToString();
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("RefreshFilters")]
		public string GenerateRefreshFiltersEvent()
		{
			// Fixed-position and on-demand modes both get a body; Native returns null.
			if (this.VisualizationMode != VisualizationModeEnum.Native)
			{
				StringBuilder evt = new StringBuilder();
				evt.AppendLine("Composite");

				// In on-demand mode the panel is hidden and each temporary value is copied into
				// its filter variable before Refresh runs, so the refresh sees the newly chosen
				// values.
				if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
				{
					evt.AppendLine(GetControlNameFromId("ModalBackground") + ".Visible = False");
					evt.AppendLine(GetControlNameFromId("FiltersContainerTable") + ".Visible = False");

					foreach (FilterNode filterNode in this.GetChildrenByType<FilterNode>())
					{
						evt.AppendLine("&" + filterNode.GetVariableNameFromId("FilterVariable") + " = &" + filterNode.GetVariableNameFromId("TempFilterVariable"));
					}
				}

				evt.AppendLine("Refresh");

				evt.AppendLine("EndComposite");

				return evt.ToString();
			}
			return null;
		}

		// No method in this node takes parameters.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion
		
		#region Help

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 20000;
		}

		#endregion

	}


}
