/*
 * Builds the filters section of a panel designer: it validates the filter children, produces
 * layout XML for fixed-position or on-demand display, and generates the event code that drives
 * them. Property visibility and defaults depend on VisualizationMode and on how many children the
 * node has. Layout methods clone template tables found in the layout root, put in the generated
 * filters table and wire the buttons to this node's events. In on-demand mode the show, close, tap
 * and refresh events toggle the modal background and container visibility, and copy values between
 * each filter's variable and its temporary variable.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Common;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common;
using Artech.Common.Properties;
using Artech.Common.Location;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// Each id declared here ("ModalBackground", "FiltersContainerTable", "FiltersTable",
	// "RefreshFilters" and so on) is looked up below through GetControlNameFromId or
	// GetEventNameFromId, so renaming an id means changing both places.
	[ControlDef("CloseFilters", ControlType_Enum.Composite, ControlVisibilityType_Enum.None, "CloseFilters_{InternalName}")]
	[ControlDef("ShowFilters", ControlType_Enum.Composite, ControlVisibilityType_Enum.None, "ShowFilters_{InternalName}")]
	[ControlDef("GridFilterInner", ControlType_Enum.Composite, ControlVisibilityType_Enum.None, "GridFilterInner_{InternalName}")]
	[ControlDef("RefeshFilters", ControlType_Enum.Composite, ControlVisibilityType_Enum.None, "RefeshFilters_{InternalName}")]
	[ControlDef("ModalBackground", ControlType_Enum.Composite, ControlVisibilityType_Enum.None, "ModalBackground_{InternalName}")]
	[ControlDef("FiltersContainerTable", ControlType_Enum.Composite, ControlVisibilityType_Enum.None, "FiltersContainerTable_{InternalName}")]
	[MethodDef("ModalTap", MethodType_Enum.Composite, MethodVisibilityType_Enum.None, "ModalBackground_{InternalName}.Tap")]
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("FiltersTable", ControlType_Enum.Composite, ControlVisibilityType_Enum.None, "FiltersTable_{InternalName}")]
	[MethodDef("RefreshFilters", MethodType_Enum.Composite, MethodVisibilityType_Enum.None, "'E_RefreshFilters_{InternalName}'")]
	[MethodDef("CloseFilters", MethodType_Enum.Composite, MethodVisibilityType_Enum.None, "'E_CloseFilters_{InternalName}'")]
	[MethodDef("ShowFilters", MethodType_Enum.Composite, MethodVisibilityType_Enum.None, "'E_ShowFilters_{InternalName}'")]
	public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
	{
		// Chooses among the three code paths: Native, FixedPosition and OnDemand. GetLayout
		// rejects Native, and every generated event returns null for Native.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public VisualizationModeEnum VisualizationMode
		{
			get { return GetPropertyValue<VisualizationModeEnum>(); }
			set { this.SetPropertyValue("VisualizationMode", value); }
		}

		/// <summary>
		/// Gets or sets sizes breakpoints sizesArray
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>(); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// ResponsiveSizes is hidden in Native mode because GetLayout throws for Native, so no
			// layout is ever sized by it.
			if (propertyName == "ResponsiveSizes" && this.VisualizationMode == VisualizationModeEnum.Native)
				return false;

			return true;
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			if (propertyName == "VisualizationMode")
			{
				// With two or more children, the multiple-filter setting is a string parsed into
				// the enum, and Enum.Parse throws if it names no member. With zero or one child,
				// the single-filter setting is used as it is.
				if (Children.Count >= 2)
				{
					value = Enum.Parse(typeof(VisualizationModeEnum), ((SDPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>()).MultipleFilterDefaultVisualization);
				}
				else
				{
					value = ((SDPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>()).SingleFilterDefaultVisualization;
				}
			}
			
			else if (propertyName == "ResponsiveSizes")
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}

			// Returns true only when a default was produced. Any other property name leaves value
			// null and returns false.
			return value != null;
		}

		#region IDesignerNodeValidator Members
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			// In non-native modes, each child's filter variable must appear in the panel rules as
			// "&" plus its name. Both sides are upper-cased, so a variable named Status matches
			// "&status" in the rules.
			if (VisualizationMode != VisualizationModeEnum.Native && Children.Count > 0)
			{
				SDPanel sdPanel = this.FormDesignerPart.KBObject as SDPanel;
				string rules = ((string)sdPanel.Parts.Get<VirtualRulesPart>().Source).ToUpperInvariant();

				if (Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpperInvariant())))
				{
					output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm,
								MessageLevel.Error,
								new UrlPosition("http://wiki.example/servlet/hwikibypageid?20773", Messages.MoreInformation)));
				}
			}

			// Native mode supports only a single filter, so two or more children add a warning and
			// fail validation.
			if (VisualizationMode == VisualizationModeEnum.Native && Children.Count > 1)
			{
				output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative,
							MessageLevel.Warning,
							new UrlPosition("http://wiki.example/servlet/hwikibypageid?20774", Messages.MoreInformation)));
				return false;
			}

			return true;
		}
		#endregion

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			switch (this.VisualizationMode)
			{
				case VisualizationModeEnum.Native:
					throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);

				case VisualizationModeEnum.FixedPosition:
					return GetLayoutForOnTopFilters(s, layoutRoot);

				case VisualizationModeEnum.OnDemand:
					return GetLayoutForOnDemandFilters(s, layoutRoot);

				default:
					throw new SDPanelDesignerException (Messages.SDFiltersRenderUnknown);
			}
		}

		// Returns two canvas items wrapped in one "<dummy>" element, so the string has a single
		// XML root. The first item holds the filters container and the second holds the full-size
		// modal background.
		private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<dummy>");

			XmlDocument layoutDoc = new XmlDocument();

			layoutDoc.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));

			// Sums the dip heights of the container's rows. For rows "40dip" and "60dip", height
			// is 100. A row that has no rowHeight, or has a value such as "50%", sets
			// heightAssigned to false and stops the sum.
			int height = 0;
			bool heightAssigned = true;
			System.Text.RegularExpressions.Regex dipRegex = new System.Text.RegularExpressions.Regex(@"(\d+)dip");
			foreach (XmlNode fTRow in layoutDoc.SelectNodes(@"./table/row"))
			{	
				string fTRowHeight = fTRow.Attributes["rowHeight"]?.Value;
				
				if (fTRowHeight != null && dipRegex.IsMatch(fTRowHeight))
				{
					// Only the first "digits dip" match in the attribute is counted.
					height += int.Parse(dipRegex.Matches(fTRowHeight)[0].Groups[1].Value);
				}
				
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

			// Position and size come from the attributes on the parent of the on-demand template
			// container in layoutRoot.
			GetCanvasItemSize(heightAssigned, height, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);
			
			sb.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
			sb.Append(layoutDoc.OuterXml);
			sb.Append(SDLayoutHelper.EndCanvasItem());

			// The modal background fills the whole canvas at zOrder 2, which is below the default
			// of 3 that GetCanvasItemSize uses for the filters canvas.
			sb.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
			sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("ModalBackground"),
					new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.FormDesignerPart.Model, ((SDPanelDesignerSettings)((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>()).ModalBackgroundClass.ToString()),
					false, InvisibleModeEnum.CollapseSpace, true)); 
			sb.Append(SDLayoutHelper.EndTable());
			sb.Append(SDLayoutHelper.EndCanvasItem());

			sb.Append("</dummy>");
			return sb.ToString();
		}

		// Missing position attributes come back as null strings. zOrder falls back to 3 when the
		// template has none and is parsed as an int otherwise.
		void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
		{
			XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", "OnDemandFiltersContainerTable")).ParentNode;

			left = tableNode.Attributes["userLeft"]?.Value;
			width = tableNode.Attributes["userWidth"]?.Value;
			right = tableNode.Attributes["userRight"]?.Value;
			top = tableNode.Attributes["userTop"]?.Value;
			bottom = tableNode.Attributes["userBottom"]?.Value;
			if (tableNode.Attributes["zOrder"] != null)
				zOrder = int.Parse(tableNode.Attributes["zOrder"].Value);
			else
				zOrder = 3;

			string userHeight = tableNode.Attributes["userHeight"]?.Value;
			// A missing userHeight gives null, and an explicit non-zero value is kept as it is.
			// "0dip" means "fit content": it becomes the summed height, such as "100dip", or
			// "100%" when some row could not be measured.
			if (userHeight == null)
			{
				canvasHeight = null;
			}
			else if (userHeight == "0dip")
			{ 
				canvasHeight =
					heightAssigned ?
					string.Format("{0}dip", height) :
					"100%";
			}
			else
			{
				canvasHeight = userHeight;
			}
		}

		/*
		Obtine el layout para los filtros bajo Demanda
		*/
		private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
		{
			// Clones the template so layoutRoot stays unchanged across calls and layout sizes. The
			// clone is renamed to this node's container control, the name the show, close and tap
			// events make visible or hidden.
			XmlNode ondemandFilters = layoutRoot.SelectSingleNode(
				string.Format(@".//table[@controlName=""{0}""]", "OnDemandFiltersContainerTable")).Clone();

			ondemandFilters.Attributes["controlName"].Value = this.GetControlNameFromId("FiltersContainerTable");

			XmlNode ondemandFiltersTable = ondemandFilters.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", "OnDemandFiltersInnerTable")).ParentNode;

			// The parent of the template inner table receives the filters table generated for
			// layout size s, built from this node's ResponsiveSizes and the form's grid scroll
			// height map.
			ondemandFiltersTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null, (((FormDesignerPart)this.FormDesignerPart).RootElement as SDForm).GetGridScrollHeightMap());

			// When the generated table carries a height, it is copied onto the enclosing row as
			// rowHeight, so that row takes the table's height.
			if (ondemandFiltersTable.FirstChild.Attributes["height"] != null && ondemandFiltersTable.FirstChild.Attributes["height"].Value != null)
				SDLayoutHelper.SetProperty(ondemandFiltersTable.ParentNode, "rowHeight", ondemandFiltersTable.FirstChild.Attributes["height"].Value);

			// The search button raises this node's RefreshFilters event. When the template gives
			// no caption, an empty caption is set explicitly.
			XmlNode searchButton = ondemandFilters.SelectSingleNode(string.Format(@".//action[@controlName=""{0}""]", "OnDemandFiltersSearchButton"));
			SDLayoutHelper.SetProperty(searchButton, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));
			if (searchButton.Attributes["caption"] == null)
				SDLayoutHelper.SetProperty(searchButton, "caption", "");

			// The close button raises CloseFilters, with the same caption default as the search
			// button.
			XmlNode closeButton = ondemandFilters.SelectSingleNode(string.Format(@".//action[@controlName=""{0}""]", "OnDemandFiltersCloseButton"));
			SDLayoutHelper.SetProperty(closeButton, "onClickEvent", this.GetEventNameFromId("CloseFilters"));
			if (closeButton.Attributes["caption"] == null)
				SDLayoutHelper.SetProperty(closeButton, "caption", "");
			
			return ondemandFilters.OuterXml;
		}

		/*
		Obtine el layout para los filtros en posición Fija
		*/
		private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
		{
			// Fixed-position layout clones its own template the same way, but it keeps the
			// template's container name and wires only the search button, since it has no close
			// button or modal background.
			XmlNode onTopFilters = layoutRoot.SelectSingleNode(
				string.Format(@".//table[@controlName=""{0}""]", "TopFiltersContainerTable")).Clone();
			XmlNode onTopFiltersInnerTable = onTopFilters.SelectSingleNode(
				string.Format(@".//table[@controlName=""{0}""]", "TopFiltersInnerTable")).ParentNode;

			onTopFiltersInnerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null, (((FormDesignerPart)this.FormDesignerPart).RootElement as SDForm).GetGridScrollHeightMap());

			XmlNode searchButton = onTopFilters.SelectSingleNode(
				string.Format(@".//action[@controlName=""{0}""]", "TopFiltersSearchButton"));

			SDLayoutHelper.SetProperty(searchButton, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));

			return onTopFilters.OuterXml;
		}

		// Row and cell data are computed entirely by SDLayoutHelper from this node.
		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		#region IMethodsGenerator Members
		[BaseDesignerNodeMethodImplementer("ModalTap")]
		public string GenerateModalTapEvent()
		{
			// Only on-demand filters have a modal. Tapping the background hides it and the
			// container, the same as CloseFilters, without copying temporary values back.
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
			// Before the filters are shown, each filter's temporary variable is loaded from its
			// current filter variable, so the temporary variables start from the values in use.
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Composite");

				// Only FilterNode children take part. Any other child type gets no assignment.
				foreach (FilterNode child in base.GetChildrenByType<FilterNode>())
				{
					sb.AppendLine(
						"&" +
						child.GetVariableNameFromId("TempFilterVariable") +
						" = &" + 
						child.GetVariableNameFromId("FilterVariable"));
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
			// Closing hides the modal without copying temporary values back, so the filter
			// variables keep the values they had before the filters were shown.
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
			// FixedPosition yields just "Composite", "Refresh", "EndComposite". OnDemand also
			// hides the modal and copies each temporary variable into its filter variable before
			// the refresh.
			if (this.VisualizationMode == VisualizationModeEnum.Native)
				return null;

			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Composite");

			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				sb.AppendLine(this.GetControlNameFromId("ModalBackground") + ".Visible = False");
				sb.AppendLine(this.GetControlNameFromId("FiltersContainerTable") + ".Visible = False");

				foreach (FilterNode child in base.GetChildrenByType<FilterNode>())
				{
					sb.AppendLine(
						"&" +
						child.GetVariableNameFromId("FilterVariable") +
						" = &" +
						child.GetVariableNameFromId("TempFilterVariable"));
				}
			}

			// Refresh runs after the copy-back, so it sees the updated filter values.
			sb.AppendLine("Refresh");

			sb.AppendLine("EndComposite");

			return sb.ToString();
		}

		// None of the generated methods take parameters, and user parameters are never kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		#region IUdmHelpPage Members
		// A fixed help page id is returned regardless of mode or children.
		public override int GetHelpPageId()
		{
			return 20000;
		}
		#endregion
	}
}
