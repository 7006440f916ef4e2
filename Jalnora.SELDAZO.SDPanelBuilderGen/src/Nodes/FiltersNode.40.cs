/*
 * Defines a designer node for a panel's filters section. It validates the node's settings, builds
 * layout XML for the chosen visualization mode, and writes the event code that shows, closes and
 * refreshes the filters. GetLayout branches on VisualizationMode. FixedPosition clones the
 * TopFilters template from the layout root. OnDemand clones the OnDemand template, works out its
 * height and wraps it in two canvas items: the filter table and a full-size modal background. The
 * generated events rely on each child FilterNode's FilterVariable and TempFilterVariable.
 * ShowFilters copies live values into the temporaries and RefreshFilters copies them back, so
 * closing without refreshing drops the edits.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Designer;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Framework.Wizard;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Genexus.Common.CustomTypes;
using GarmeLin.WorkWithDevices.Parts;
using LanviRa.Utils;
using System.Xml.Schema;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // Each ControlDef and MethodDef pairs an id with a name pattern containing {InternalName}, so
    // every instance of this node gets its own control and event names; the code below refers to
    // them only by id through GetControlNameFromId and GetEventNameFromId.
    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("GridFilterInner", ControlType_Enum.Panel, ControlVisibilityType_Enum.TypeSpecified, "GridFilterInner_{InternalName}")]
	[ControlDef("FiltersContainerTable", ControlType_Enum.Panel, ControlVisibilityType_Enum.TypeSpecified, "FiltersContainerTable_{InternalName}")]
	[ControlDef("RefeshFilters", ControlType_Enum.Panel, ControlVisibilityType_Enum.TypeSpecified, "RefeshFilters_{InternalName}")]
	[ControlDef("ModalBackground", ControlType_Enum.Panel, ControlVisibilityType_Enum.TypeSpecified, "ModalBackground_{InternalName}")]
	[ControlDef("ShowFilters", ControlType_Enum.Panel, ControlVisibilityType_Enum.TypeSpecified, "ShowFilters_{InternalName}")]
	[ControlDef("CloseFilters", ControlType_Enum.Panel, ControlVisibilityType_Enum.TypeSpecified, "CloseFilters_{InternalName}")]
	[ControlDef("FiltersTable", ControlType_Enum.Panel, ControlVisibilityType_Enum.TypeSpecified, "FiltersTable_{InternalName}")]
	[MethodDef("ShowFilters", MethodType_Enum.PublicInstanceMethod, MethodVisibilityType_Enum.TypeSpecified, "'E_ShowFilters_{InternalName}'")]
	[MethodDef("CloseFilters", MethodType_Enum.PublicInstanceMethod, MethodVisibilityType_Enum.TypeSpecified, "'E_CloseFilters_{InternalName}'")]
	[MethodDef("RefreshFilters", MethodType_Enum.PublicInstanceMethod, MethodVisibilityType_Enum.TypeSpecified, "'E_RefreshFilters_{InternalName}'")]
	[MethodDef("ModalTap", MethodType_Enum.PublicInstanceMethod, MethodVisibilityType_Enum.TypeSpecified, "ModalBackground_{InternalName}.Tap")]
	public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
	{
		// Chooses which layout path GetLayout takes and which event bodies are generated; its
		// default is supplied by GetDefaultValue.
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public VisualizationModeEnum VisualizationMode
		{
			get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
			set { SetPropertyValue("VisualizationMode", value); }
		}
		
		// Its default comes from GetDefaultValue, and IsVisibleProperty hides it when the mode is
		// Native.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#region Implementations

		// ResponsiveSizes only feeds the generated layouts, and GetLayout throws for Native, so
		// the property is hidden in that mode; every other property stays visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ResponsiveSizes" && VisualizationMode == VisualizationModeEnum.Native)
			{
				return false;
			}

			return true;
		}

		// The default mode depends on the child count. With two or more children, the
		// multiple-filter setting is parsed from text into the enum, and Enum.Parse throws if the
		// text names no member. With fewer children, the single-filter setting is used as it
		// stands. Returns true only when a value was produced, so unrecognised property names
		// yield false and null.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "VisualizationMode" && Children.Count >= 2)
			{
				value = Enum.Parse(typeof(VisualizationModeEnum), ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).MultipleFilterDefaultVisualization);
			}
			else if (propertyName == "VisualizationMode")
			{
				value = ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).SingleFilterDefaultVisualization;
			}
			else if (propertyName == "ResponsiveSizes")
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			return value != null;
		}

		// For non-Native modes with children, every child's FilterVariable must appear in the
		// panel's rules source as an ampersand reference, compared in upper case. For example, a
		// variable FilterName needs "&FILTERNAME" somewhere in the rules. A panel with no rules
		// source reports the same error. The Native check runs afterwards and is the only branch
		// that returns false.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (VisualizationMode != VisualizationModeEnum.Native && Children.Count > 0)
			{
				SDPanel panel = this.FormDesignerPart.KBObject as SDPanel;

				String rules = panel.Parts.Get<VirtualRulesPart>().Source?.ToUpper();

				if (rules == null || Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationMustBeInParm, MessageLevel.Error, new UrlPosition(@"http://help.example/servlet/hwikibypageid?20773", LanviRa.Resources.Messages.MoreInformation)));
				}
			}

			if (VisualizationMode == VisualizationModeEnum.Native && Children.Count > 1)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationOnlyOneNative, MessageLevel.Warning, new UrlPosition(@"http://help.example/servlet/hwikibypageid?20774", LanviRa.Resources.Messages.MoreInformation)));
				return false;
			}

			return true;
		}

		// FixedPosition and OnDemand each produce XML text; Native and any unrecognised value
		// throw instead of returning a layout.
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			switch (VisualizationMode)
			{
				case VisualizationModeEnum.Native: throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutCannotBeGeneratedForNativeRender);
				case VisualizationModeEnum.FixedPosition: return this.GetLayoutForOnTopFilters(s, layoutRoot);
				case VisualizationModeEnum.OnDemand: return this.GetLayoutForOnDemandFilters(s, layoutRoot);
				default: throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDFiltersRenderUnknown);
			}
		}

		// The "<dummy>" wrapper lets two sibling canvas items travel as one well-formed XML
		// string.
		private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<dummy>");
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));

			int height = 0;
			// Row heights are summed only while every row has a rowHeight containing a number
			// followed by "dip". For example, rows of "40dip" and "60dip" give 100. The first row
			// that fails clears heightAssigned and stops the loop, leaving a partial sum that
			// GetCanvasItemSize then ignores.
			bool heightAssigned = true;
			Regex rx = new Regex(@"(\d+)dip");
			foreach (XmlNode row in doc.SelectNodes("./table/row"))
			{
				string rowHeight = row.Attributes["rowHeight"]?.Value;
				if (rowHeight == null || !rx.IsMatch(rowHeight))
				{
					heightAssigned = false;
					break;
				}
				height += int.Parse(rx.Matches(rowHeight)[0].Groups[1].Value);
			}

			string left;
			string width;
			string right;
			string top;
			string canvasHeight;
			string bottom;
			int zOrder;
			// Position and size come from the template's OnDemandFiltersContainerTable wrapper,
			// with the summed height used when the template asks for a zero height.
			GetCanvasItemSize(heightAssigned, height, layoutRoot, out left,  out width,  out right,  out top, out canvasHeight, out bottom, out zOrder);

			sb.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
			sb.Append(doc.OuterXml);
			sb.Append(SDLayoutHelper.EndCanvasItem());
			// Second canvas item covering the whole area at zOrder 2, holding the ModalBackground
			// panel styled with the class from the designer settings; the filters item defaults to
			// zOrder 3.
			sb.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
			sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("ModalBackground"), new ClassType(this.FormDesignerPart.Model, ((SDPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true));
			sb.Append(SDLayoutHelper.EndTable());
			sb.Append(SDLayoutHelper.EndCanvasItem());
			sb.Append("</dummy>");

			return sb.ToString();
		}

        // Reads the canvas position attributes from the parent of the
        // OnDemandFiltersContainerTable placeholder, and any missing attribute becomes null.
        // Height: no userHeight gives null, a percentage is kept, and "0dip" is replaced by the
        // summed height. For example, 100 gives "100dip", or "100%" when any row height was
        // unknown. Any other value is kept. zOrder falls back to 3.
        private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
        {
			XmlNode table = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;
			left = table.Attributes["userLeft"] != null ? (string)table.Attributes["userLeft"].Value : null;
			width = table.Attributes["userWidth"] != null ? (string)table.Attributes["userWidth"].Value : null;
			right = table.Attributes["userRight"] != null ? (string)table.Attributes["userRight"].Value : null;
			top = table.Attributes["userTop"] != null ? (string)table.Attributes["userTop"].Value : null;
			bottom = table.Attributes["userBottom"] != null ? (string)table.Attributes["userBottom"].Value : null;

			if (table.Attributes["zOrder"] != null)
			{
				zOrder = int.Parse(table.Attributes["zOrder"].Value);
			}
			else
			{
				zOrder = 3;
			}

			string userHeight = table.Attributes["userHeight"]?.Value;
            if (userHeight == null)
            {
				canvasHeight = null;
				return;
            }

			if (userHeight.Contains("%"))
			{
				canvasHeight = userHeight;
				return;
			}

			if (userHeight == "0dip")
			{
				canvasHeight = heightAssigned ? String.Format("{0}dip", height) : "100%";
				return;
			}

			canvasHeight = userHeight;
		}

		private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
		{
			#region Get User Section

			// Cloned so the shared layout root is left unchanged. The container is renamed to this
			// node's FiltersContainerTable control, which is the name the generated events toggle.
			XmlNode userFiltersTable = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();
            userFiltersTable.Attributes["controlName"].Value = this.GetControlNameFromId("FiltersContainerTable");

			// The parent of the inner placeholder table receives the generated filters table for
			// this layout size, replacing its contents.
			XmlNode userInnerTable = userFiltersTable.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
			userInnerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"));

            // Copies the generated table's height onto the placeholder's grandparent as rowHeight,
            // which is the attribute the height-summing loop in GetLayoutForOnDemandFilters reads.
            if (userInnerTable.FirstChild.Attributes["height"] != null && userInnerTable.FirstChild.Attributes["height"].Value != null)
            {
				SDLayoutHelper.SetProperty(userInnerTable.ParentNode, "rowHeight", userInnerTable.FirstChild.Attributes["height"].Value);
            }

			// The search button raises RefreshFilters; a missing caption is set to an empty
			// string.
			XmlNode searchButton = userFiltersTable.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
			SDLayoutHelper.SetProperty(searchButton, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));
			if (searchButton.Attributes["caption"] == null)
			{
				SDLayoutHelper.SetProperty(searchButton, "caption", "");
			}

			// The close button raises CloseFilters; a missing caption is likewise set to an empty
			// string.
			XmlNode closeButton = userFiltersTable.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
			SDLayoutHelper.SetProperty(closeButton, "onClickEvent", this.GetEventNameFromId("CloseFilters"));
			if (closeButton.Attributes["caption"] == null)
			{
				SDLayoutHelper.SetProperty(closeButton, "caption", "");
			}

			return userFiltersTable.OuterXml;

			#endregion
		}

		// Same cloning as the on-demand path but simpler: the container keeps its template name,
		// no height is derived, and only the search button is wired to RefreshFilters.
		private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
		{
			#region Get User Section

			XmlNode userFiltersTable = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();
			XmlNode userInnerTable = userFiltersTable.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;
			userInnerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"));
			XmlNode searchButton = userFiltersTable.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
			SDLayoutHelper.SetProperty(searchButton, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));
			return userFiltersTable.OuterXml;

			#endregion
		}

		// Row and cell structure comes entirely from SDLayoutHelper for this node.
		public String[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		#endregion

		#region Code Generation (Methods Generation)

		// Tapping the modal background hides it and the filters container, matching CloseFilters,
		// so temporary filter edits are not copied back. Other modes get null.
		[BaseDesignerNodeMethodImplementer("ModalTap")]
		public string GenerateModalTapEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Composite");
				sb.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
				sb.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
				sb.AppendLine("EndComposite");
				return sb.ToString();
			}

			return null;
		}

		// Before the modal opens, each FilterNode child's live value is copied into its temporary
		// variable, so the controls edit the temporaries rather than the live filter values. Other
		// modes get null.
		[BaseDesignerNodeMethodImplementer("ShowFilters")]
		public string GenerateShowFiltersEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Composite");
				foreach (FilterNode child in this.GetChildrenByType<FilterNode>())
				{
					sb.AppendLine("&" + child.GetVariableNameFromId("TempFilterVariable") + " = &" + child.GetVariableNameFromId("FilterVariable"));
				}
				sb.AppendLine(String.Format("{0}.Visible = True", this.GetControlNameFromId("ModalBackground")));
				sb.AppendLine(String.Format("{0}.Visible = True", this.GetControlNameFromId("FiltersContainerTable")));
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
				sb.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
				sb.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
				sb.AppendLine("EndComposite");
				return sb.ToString();
			}

			return null;
		}

		// Produces a body in every non-Native mode. OnDemand also hides the modal and copies each
		// temporary back into its FilterVariable before Refresh, so the refresh sees the edited
		// values; FixedPosition emits only Refresh.
		[BaseDesignerNodeMethodImplementer("RefreshFilters")]
		public string GenerateRefreshFiltersEvent()
		{
			if (this.VisualizationMode != VisualizationModeEnum.Native)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Composite");

				if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
				{
					sb.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
					sb.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));

					foreach (FilterNode child in this.GetChildrenByType<FilterNode>())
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

		#endregion

		#region IMethodsGenerator Members

		// None of the node's methods declare parameters, and user-defined parameters are not kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		#endregion

		#region Help

		public override int GetHelpPageId()
		{
			return 20000;
		}

		#endregion
	}
}
