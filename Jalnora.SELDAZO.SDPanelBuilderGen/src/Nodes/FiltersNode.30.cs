/*
 * Builds the Filters section of a panel designer. It validates the section's setup, produces its
 * layout XML and produces the event code that drives it at run time. GetLayout chooses a builder
 * by VisualizationMode. Each builder clones a template table from the existing layout root, fills
 * it with the generated filters table and wires the button events. The on-demand builder also
 * sizes a canvas item from the row heights and adds a full-size modal background. ShowFilters
 * copies each FilterVariable into its TempFilterVariable, and RefreshFilters copies the values
 * back. CloseFilters and ModalTap only hide the panel, so the FilterVariable values stay as they
 * were.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Xml;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // Each definition's first argument is the id that GetEventNameFromId and GetControlNameFromId
    // receive below. The third argument is a pattern with {InternalName}, which gives several
    // Filters nodes on one panel separate event and control names.
    [MethodDef("ShowFilters", MethodType_Enum.Single, MethodVisibilityType_Enum.PrivateMethod, "'E_ShowFilters_{InternalName}'")]
	[MethodDef("CloseFilters", MethodType_Enum.Single, MethodVisibilityType_Enum.PrivateMethod, "'E_CloseFilters_{InternalName}'")]
    [MethodDef("RefreshFilters", MethodType_Enum.Single, MethodVisibilityType_Enum.PrivateMethod, "'E_RefreshFilters_{InternalName}'")]
    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[MethodDef("ModalTap", MethodType_Enum.Single, MethodVisibilityType_Enum.PrivateMethod, "ModalBackground_{InternalName}.Tap")]
    [ControlDef("GridFilterInner", ControlType_Enum.Single, ControlVisibilityType_Enum.PrivateControl, "GridFilterInner_{InternalName}")]
	[ControlDef("FiltersContainerTable", ControlType_Enum.Single, ControlVisibilityType_Enum.PrivateControl, "FiltersContainerTable_{InternalName}")]
	[ControlDef("RefeshFilters", ControlType_Enum.Single, ControlVisibilityType_Enum.PrivateControl, "RefeshFilters_{InternalName}")]
	[ControlDef("ModalBackground", ControlType_Enum.Single, ControlVisibilityType_Enum.PrivateControl, "ModalBackground_{InternalName}")]
    [ControlDef("ShowFilters", ControlType_Enum.Single, ControlVisibilityType_Enum.PrivateControl, "ShowFilters_{InternalName}")]
    [ControlDef("CloseFilters", ControlType_Enum.Single, ControlVisibilityType_Enum.PrivateControl, "CloseFilters_{InternalName}")]
    [ControlDef("FiltersTable", ControlType_Enum.Single, ControlVisibilityType_Enum.PrivateControl, "FiltersTable_{InternalName}")]
	public class FiltersNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode,
        INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
    {
        #region Designer properties
        // The empty resolver key leaves the real default to GetDefaultValue, which picks it by the
        // number of children.
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        public VisualizationModeEnum VisualizationMode
        {
            get { return GetPropertyValue<VisualizationModeEnum>(); }
            set { SetPropertyValue(value); }
        }

        // The default comes from GetDefaultValue through the shared attributes-section helper, and
        // IsVisibleProperty hides this property in Native mode.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>(); }
            set { SetPropertyValue(value); }
        }
        #endregion

        #region Properties

        #region Property 'ResponsiveSizes'
        // Hides ResponsiveSizes only when the mode is Native, and every other property name is
        // always visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return propertyName != "ResponsiveSizes" || VisualizationMode != VisualizationModeEnum.Native;
        }

        // Returns true only when a default was found, so any property name other than these two
        // gives null and false. With zero or one child, the single-filter setting is used as it
        // is. With two or more, the multiple-filter setting is a string and is parsed into
        // VisualizationModeEnum, which throws if the text names no member.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "ResponsiveSizes")
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else if (propertyName == "VisualizationMode")
            {
                if (this.Children.Count < 2)
                {
                    value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().SingleFilterDefaultVisualization;
                }
                else
                {
                    value = Enum.Parse(typeof(VisualizationModeEnum), FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().MultipleFilterDefaultVisualization);
                }
            }
            else
            {
                value = null;
            }            
            return value != null;
        }
        #endregion

        #endregion

        #region Validations
        // Native mode with more than one filter is an error that fails validation. In any
        // non-Native mode, the rules source is uppercased, and each child's FilterVariable must
        // appear in it with an & prefix. For example, a variable named Name must be found as
        // "&NAME". If any variable is missing, or the rules source is null, a warning is added but
        // validation still passes.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (Children.Count > 1)
            {
                if (VisualizationMode == VisualizationModeEnum.Native)
                {
                    output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationOnlyOneNative, MessageLevel.Error, new UrlPosition("http://wiki.example/help/servlet/hwikibypageid?20774", LanviRa.Resources.Messages.MoreInformation)));
                    return false;
                }
            }
			if (VisualizationMode != VisualizationModeEnum.Native && Children.Count > 0)
			{
				SDPanel sdPanel = FormDesignerPart.KBObject as SDPanel;
				string rules = sdPanel.Parts.Get<VirtualRulesPart>().Source;
				rules = rules != null ? rules.ToUpper() : null;
				if (rules == null || Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationMustBeInParm, MessageLevel.Warning, new UrlPosition("http://wiki.example/help/servlet/hwikibypageid?20773", LanviRa.Resources.Messages.MoreInformation)));
				}
			}
			return true;
        }
        #endregion

        #region SD Layout Generation / Parsing
        // Native mode has no generated layout and throws. An enum value not handled here also
        // throws, so a new mode needs its own case.
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            switch(VisualizationMode)
            {
                case VisualizationModeEnum.Native :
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
        /// Generates the layout for the Filters on-demand way: a canvasItem with the filters container table, followed by a full size canvasItem with the modal background table.
        /// </summary>
        string GetLayoutForOnDemandFilters(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
        {
            // The result is two canvas items in a row. They are wrapped in a single dummy root so
            // the caller gets one well-formed XML element.
            StringBuilder ret = new StringBuilder();

            XmlDocument doc = new XmlDocument();
            // Parses the container XML so that each row's rowHeight can be read. This includes the
            // rowHeight that GetLayoutForOnDemandFiltersTable copies from the generated filters
            // table.
            doc.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));
            XmlNodeList nl = doc.SelectNodes("./table/row");
            int height = 0;
            // Starts as true, so a container with no rows counts as assigned with a total height
            // of 0.
            bool heightAssigned = true;
            Regex re = new Regex(@"(\d+)dip");

            ret.Append("<dummy>");

            // Adds up the dip heights of the rows. For example, rows of "40dip" and "60dip" give
            // 100. The first row with no rowHeight, or with no dip value, stops the loop and marks
            // the height as unknown.
            foreach (XmlNode item in nl)
            {
                string rowHeight = null;
                if (item.Attributes["rowHeight"] != null)
                    rowHeight = (string)item.Attributes["rowHeight"].Value;

                if (rowHeight == null || !re.IsMatch(rowHeight))
                {
                    heightAssigned = false;
                    break;
                }
                else
                {
                    MatchCollection lista = re.Matches(rowHeight);
                    // Only the first number followed by dip in the attribute is counted.
                    height += int.Parse(lista[0].Groups[1].Value);
                }
            }
            // If no rowHeight assigned, we assume the grid table is the only item in the middle zone of the page (i.e. a "take all the height" table)

            string left, width, right, top, canvasHeight, bottom;
            int zOrder;
            // The on-demand template's canvas item supplies the position. The computed height is
            // used only when the template's height is "0dip".
            GetCanvasItemSize(heightAssigned, height, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);

            ret.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
            ret.Append(doc.OuterXml);
            ret.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndCanvasItem());

            // This second canvas item covers the whole area with the modal background table. It is
            // given zOrder 2, while the filters container's canvas item defaults to 3.
            ret.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
            // The background's class comes from the designer settings.
            // InvisibleModeEnum.CollapseSpace is passed so the table can be hidden by the
            // generated Visible = False events.
            ret.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"), new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()), false, Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.InvisibleModeEnum.CollapseSpace, true));
            ret.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndTable());
            ret.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndCanvasItem());

            ret.Append("</dummy>");

            return ret.ToString();
        }

        /// <summary>
        /// Determines the userWidth and userLeft, userTop, userRight, userBottom properties of the CanvasItem elements onDemand. Used in the onDemand layout generation.
        /// </summary>
        /// <param name="layoutRoot">The root of the .sdlayout</param>
        void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
        {
            // Searches the original layout root rather than the clone. The clone was renamed, but
            // the template still has the name "OnDemandFiltersContainerTable". The template's
            // parent canvas item holds the user* attributes read below.
            XmlNode node = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;

            string userHeight = node.Attributes["userHeight"] != null ? (string)node.Attributes["userHeight"].Value : null;
            if (userHeight != null)
            {
                // "0dip" means the height is computed. For example, rows summing to 100 give
                // "100dip", and rows with an unknown height give "100%". Any other stored height
                // is used as it is, and a missing attribute gives null.
                if (userHeight == "0dip")
                {
                    canvasHeight = heightAssigned ? string.Format("{0}dip", height) : "100%";
                }
                else
                {
                    canvasHeight = userHeight;
                }
            }
            else
            {
                canvasHeight = null;
            }

            // A position attribute that is missing is passed on as null and is not given a
            // default.
            XmlAttribute oleft = node.Attributes["userLeft"];
            left = oleft != null ? (string)oleft.Value : null;

            XmlAttribute owidth = node.Attributes["userWidth"];
            width = owidth != null ? (string)owidth.Value : null;

            XmlAttribute oright = node.Attributes["userRight"];
            right = oright != null ? (string)oright.Value : null;

            XmlAttribute otop = node.Attributes["userTop"];
            top = otop != null ? (string)otop.Value : null;

            XmlAttribute obottom = node.Attributes["userBottom"];
            bottom = obottom != null ? (string)obottom.Value : null;

            // A missing zOrder defaults to 3, and a value that is not an integer makes int.Parse
            // throw.
            zOrder = node.Attributes["zOrder"] != null ? int.Parse((string)node.Attributes["zOrder"].Value) : 3;
        }
        
        /// <summary>
        /// Returns the xml of the Filters on-demand container table, with the Filters table and the events of its search and close buttons.
        /// </summary>
        private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
        {
            // Cloning keeps the template in layoutRoot unchanged for GetCanvasItemSize. The clone
            // gets this node's own container name, which the Show, Close and ModalTap events
            // toggle.
            XmlNode containerNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();
            containerNode.Attributes["controlName"].Value = this.GetControlNameFromId("FiltersContainerTable");

            XmlNode actionNode;

            // The parent of the inner-table placeholder has all of its content replaced by the
            // filters table generated for this layout size.
            XmlNode gridNode = containerNode.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;

            gridNode.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null);
            
            // Copies the generated table's height onto the enclosing row as rowHeight.
            // GetLayoutForOnDemandFilters later adds these rowHeight values up to size the canvas
            // item.
            if (gridNode.FirstChild.Attributes["height"] != null && gridNode.FirstChild.Attributes["height"].Value != null)
                SDLayoutHelper.SetProperty(gridNode.ParentNode, "rowHeight", gridNode.FirstChild.Attributes["height"].Value);

            actionNode = containerNode.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));

            #region Set up Search button events
            // Clicking Search runs the RefreshFilters event, which copies the temporary values
            // back and refreshes.
            SDLayoutHelper.SetProperty(actionNode, "onClickEvent", GetEventNameFromId( "RefreshFilters"));
            // An empty caption is written only when the template has none, so a caption already in
            // the template is kept.
            if (actionNode.Attributes["caption"] == null)
            {
                SDLayoutHelper.SetProperty(actionNode, "caption", "");
            }
            #endregion

            #region Set up Close button events
            actionNode = containerNode.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));

            // Clicking Close runs CloseFilters, which hides the panel without copying any values
            // back.
            SDLayoutHelper.SetProperty(actionNode, "onClickEvent", GetEventNameFromId("CloseFilters"));
            if (actionNode.Attributes["caption"] == null)
            {
                SDLayoutHelper.SetProperty(actionNode, "caption", "");
            }
            #endregion

            return containerNode.OuterXml;
        }

        /// <summary>
        /// Generates the table for the filters on-top way, with the Filters table inside the container table and the search button event.
        /// </summary>
        string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
        {
            // The fixed-position layout clones the top-filters template and has no canvas item or
            // modal background, so only a Search event is wired.
            XmlNode containerNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();

            XmlNode gridNode = containerNode.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;

            gridNode.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null);

            XmlNode actionNode = containerNode.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));

            #region Set up Search button events
            SDLayoutHelper.SetProperty(actionNode, "onClickEvent", GetEventNameFromId("RefreshFilters"));
            #endregion

            return containerNode.OuterXml;
        }
        #endregion

        #region IGetRowsCells Members
        // Passes this node to the shared helper, which returns the rows and cells.
        public string[][] GetRowsCells()
        {
            return Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.GetRowsCells(this);
        }
        #endregion

        // Emits code only in OnDemand mode and returns null otherwise. Tapping the background
        // hides both the background and the container in one Composite block, the same as
        // CloseFilters.
        [BaseDesignerNodeMethodImplementer("ModalTap")]
		public string GenerateModalTapEvent()
		{
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(@"Composite");
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
				sb.AppendLine(@"EndComposite");
				return sb.ToString();
			}
			return null;
		}
        // In OnDemand mode, each filter's value is copied into its temporary variable before the
        // panel is shown. For a child whose variables are Temp1 and Var1, this emits "&Temp1 =
        // &Var1". The modal background and the container are then made visible. Other modes give
        // null.
        [BaseDesignerNodeMethodImplementer("ShowFilters")]
        public string GenerateShowFiltersEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(@"Composite");
                foreach (FilterNode child in GetChildrenByType<FilterNode>())
                {
                    sb.AppendLine(string.Format("&{0} = &{1}", child.GetVariableNameFromId("TempFilterVariable"), child.GetVariableNameFromId("FilterVariable")));
                }
				sb.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("ModalBackground")));
                if (VisualizationMode == VisualizationModeEnum.OnDemand)
                {
                    sb.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("FiltersContainerTable")));
                }
                sb.AppendLine(@"EndComposite");
                return sb.ToString();
            }
            return null;
        }

        // Hides the modal background and the container without touching any filter variables, so
        // values changed in the temporary variables are not applied.
        [BaseDesignerNodeMethodImplementer("CloseFilters")]
        public string GenerateCloseFiltersEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(@"Composite");
                sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
                if (VisualizationMode == VisualizationModeEnum.OnDemand)
                {
                    sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
                }
                sb.AppendLine(@"EndComposite");
                return sb.ToString();
            }
            return null;
        }

        // Native mode gives null. FixedPosition mode only copies each TempFilterVariable into its
        // FilterVariable and then emits Refresh. OnDemand mode first hides the background and the
        // container. The copy must come before Refresh so that the refresh sees the new values.
        [BaseDesignerNodeMethodImplementer("RefreshFilters")]
        public string GenerateRefreshFiltersEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.Native)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(@"Composite");
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
                sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
            }
            foreach (FilterNode child in GetChildrenByType<FilterNode>())
            {
                sb.AppendLine(string.Format("&{0} = &{1}", child.GetVariableNameFromId("FilterVariable"), child.GetVariableNameFromId("TempFilterVariable")));
            }
            sb.AppendLine(@"Refresh");
            sb.AppendLine(@"EndComposite");
            return sb.ToString();
        }

		// None of the generated methods take parameters.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Returning false means parameters entered by the user are not kept for these methods.
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
        // Gives a fixed help page id for this node type.
        public override int GetHelpPageId()
        {
            return 20000;
        }
	}
}
