/*
 * Defines a designer node that groups filter children of a panel and generates both their layout
 * XML and the event code that shows, hides and applies them. VisualizationMode drives everything:
 * Native mode cannot produce a layout and generates no event code, FixedPosition clones a
 * top-filters template table from the layout root, and OnDemand clones a container template and
 * wraps it in a canvas item next to a full-size modal background. In OnDemand mode the generated
 * events copy each filter variable into a temporary variable on show and copy it back only on
 * refresh. Validation checks that in non-native modes every child's filter variable appears in the
 * panel's rules, and that native mode has at most one child. The layout methods expect the layout
 * root to contain template tables and actions with fixed control names.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    
    using Artech.Architecture.Common;

    using Artech.Common.Collections;
    using Artech.Common.Diagnostics;
    using Artech.Common.Extensions;
    using Artech.Common.Location;
    using Artech.Common.Properties;
    using LanviRa.Resources;

    using Artech.Genexus.Common;
    using Artech.Genexus.Common.CustomTypes;
    using Artech.Genexus.Common.Objects;

    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.DesignTime;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    

    using GarmeLin.WorkWithDevices.Objects;
    using GarmeLin.WorkWithDevices.Parts;

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Text;
    using System.Xml;

    using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
    using SDLayoutHelper = Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper;
    using Exception = Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

    // The ids declared here, such as ModalBackground, FiltersContainerTable and RefreshFilters,
    // are the ones the layout and event generators below pass to GetControlNameFromId and
    // GetEventNameFromId; the {InternalName} suffix keeps each Filters node's controls and events
    // apart.
    [NodeDefinition(
        "Filters",
        false,
        "LanviRa.Resources.Icons, Filters",
        typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false
    )]
    //Generation
    [ControlDef("CloseFilters", ControlType_Enum.Button, ControlVisibilityType_Enum.Excluded, "CloseFilters_{InternalName}")]
    [ControlDef("ShowFilters", ControlType_Enum.Button, ControlVisibilityType_Enum.Excluded, "ShowFilters_{InternalName}")]
    [ControlDef("GridFilterInner", ControlType_Enum.Grid, ControlVisibilityType_Enum.Excluded, "GridFilterInner_{InternalName}")]

    [ControlDef("ModalBackground", ControlType_Enum.Image, ControlVisibilityType_Enum.Excluded, "ModalBackground_{InternalName}")]
    [ControlDef("FiltersContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Excluded, "FiltersContainerTable_{InternalName}")]
    [ControlDef("FiltersTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Excluded, "FiltersTable_{InternalName}")]
    [ControlDef("RefeshFilters", ControlType_Enum.Button, ControlVisibilityType_Enum.Excluded, "RefeshFilters_{InternalName}")]

    //Events
    [MethodDef("ModalTap", MethodType_Enum.Event, MethodVisibilityType_Enum.Included, "ModalBackground_{InternalName}.Tap")]
    [MethodDef("RefreshFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Included, "'E_RefreshFilters_{InternalName}'")]
    [MethodDef("CloseFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Included, "'E_CloseFilters_{InternalName}'")]
    [MethodDef("ShowFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Included, "'E_ShowFilters_{InternalName}'")]
    public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
    {
        // Selects which layout path GetLayout takes and whether each event generator emits code or
        // returns null.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public VisualizationModeEnum VisualizationMode
        {
            get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
            set { SetPropertyValue("VisualizationMode", value); }
        }

        // Passed to SDLayoutHelper when the inner filters table is built for a layout size;
        // IsVisibleProperty hides it in Native mode.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Native rendering never builds a layout, so the responsive sizes would have no effect
            // there.
            if (propertyName == "ResponsiveSizes" && VisualizationMode == VisualizationModeEnum.Native)
                return false;

            return true;
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "VisualizationMode")
            {
                // Zero or one child takes the single-filter default from the settings as it
                // stands; two or more children parse the multiple-filter setting string into the
                // enum, and Enum.Parse throws if that string names no member.
                if (Children.Count < 2)
                {
                    value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().SingleFilterDefaultVisualization;
                }
                else
                {
                    value = Enum.Parse(typeof(VisualizationModeEnum), FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().MultipleFilterDefaultVisualization);
                }
                return true;
            }

            if (propertyName == "ResponsiveSizes")
            {
                // Reports a default only when the helper produced one; a null result means no
                // default for this property.
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                return value != null;
            }

            value = null;
            return false;
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            IEnumerable<BaseDesignerNode> filters = Children;

            // Each filter variable must be a panel parameter: the rules source and the variable
            // name are both upper-cased before the substring search, so a child whose variable
            // resolves to CustomerId passes when the rules contain parm(in:&customerid).
            if (VisualizationMode != VisualizationModeEnum.Native && Children.Count > 0)
            {
                var sDPanel = this.FormDesignerPart.KBObject as SDPanel;

                var virtualRules = sDPanel.Parts.Get<VirtualRulesPart>();
                string rules = (virtualRules.Source).ToUpper();

                // A single missing variable is enough, and only one error is added however many
                // children are missing.
                bool notSuperParameter = filters.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper()));

                // The error is recorded but execution continues, so the method can still return
                // true; only the native-mode check below returns false.
                if (notSuperParameter)
                    output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Error, new UrlPosition(@"http://wiki.example/servlet/hwikibypageid?20773", Messages.MoreInformation)));
            }

            // Native mode supports one filter; with two or more children a warning is added and
            // validation fails.
            if (VisualizationMode == VisualizationModeEnum.Native && Children.Count > 1)
            {
                output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.Warning, new UrlPosition(@"http://wiki.example/servlet/hwikibypageid?20774", Messages.MoreInformation)));
                return false;
            }

            return true;
        }

        // Native mode and any unrecognised mode throw rather than return a layout, so callers
        // should only ask for layouts in FixedPosition or OnDemand mode.
        public string GetLayout(SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
        {
            switch (VisualizationMode)
            {
                case VisualizationModeEnum.Native:
                    throw new Exception.SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
                case VisualizationModeEnum.FixedPosition:
                    return GetLayoutForOnTopFilters(s, layoutRoot);
                case VisualizationModeEnum.OnDemand:
                    return GetLayoutForOnDemandFilters(s, layoutRoot);
                default:
                    throw new Exception.SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
            }
        }

        // Builds two canvas items inside a <dummy> wrapper: the filters table, then a full-size
        // modal background. The canvas height can be derived from the table's row heights: rows
        // with rowHeight 40dip and 60dip sum to 100.
        private string GetLayoutForOnDemandFilters(SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder layout = new StringBuilder();
            layout.Append(@"<dummy>");

            XmlDocument tableLayoutForFilters = new XmlDocument();
            tableLayoutForFilters.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));

            int height = 0;
            // Starts true so that a table with no rows keeps heightAssigned true with height 0;
            // any row without a rowHeight matching digits followed by dip stops the sum and marks
            // the height as unknown.
            bool heightAssigned = true;

            Regex validDigitsPlusdip = new Regex(@"(\d+)dip");
            foreach (XmlNode row in tableLayoutForFilters.SelectNodes(@"./table/row"))
            {
                string rowHeightString = row.Attributes["rowHeight"]?.Value;

                if (rowHeightString == null || !validDigitsPlusdip.IsMatch(rowHeightString))
                {
                    heightAssigned = false;
                    break;
                }

                height += int.Parse((validDigitsPlusdip.Matches(rowHeightString)[0].Groups[1].Value));
            }

            string left;
            string width;
            string right;
            string top;
            string canvasHeight;
            string bottom;
            int zOrder;

            GetCanvasItemSize(heightAssigned, height, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);

            layout.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
            layout.Append(tableLayoutForFilters.OuterXml);
            layout.Append(SDLayoutHelper.EndCanvasItem());

            // The background spans the whole canvas at a fixed z-order of 2, whereas the filters
            // item takes the template's zOrder or 3 when it has none.
            layout.Append(SDLayoutHelper.BeginCanvasItem(@"0", @"100%", @"0", @"0", @"100%", @"0", 2));
            // This control name is the one whose Visible the ModalTap, ShowFilters, CloseFilters
            // and RefreshFilters events toggle; its class comes from the designer settings.
            layout.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId(@"ModalBackground"), new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()), false, Helpers.InvisibleModeEnum.CollapseSpace, true, null));
            layout.Append(SDLayoutHelper.EndTable());
            layout.Append(SDLayoutHelper.EndCanvasItem());

            layout.Append(@"</dummy>");

            return layout.ToString();
        }
        // Reads position attributes from the parent of the OnDemandFiltersContainerTable template;
        // each absent attribute yields a null string. The template must be present in layoutRoot,
        // otherwise ParentNode is read on null and throws.
        private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot,
            out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
        {
            var filtersContainerNode = layoutRoot.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", @"OnDemandFiltersContainerTable")).ParentNode;

            left = filtersContainerNode.Attributes["userLeft"]?.Value;
            width = filtersContainerNode.Attributes["userWidth"]?.Value;
            right = filtersContainerNode.Attributes["userRight"]?.Value;
            top = filtersContainerNode.Attributes["userTop"]?.Value;
            bottom = filtersContainerNode.Attributes["userBottom"]?.Value;

            if (filtersContainerNode.Attributes["zOrder"] != null)
            {
                // Int32.Parse throws if the template's zOrder is not an integer.
                zOrder = Int32.Parse(filtersContainerNode.Attributes["zOrder"].Value);
            }
            else
            {
                zOrder = 3;
            }

            // All other out values are already assigned, so returning early with a null height
            // still satisfies the out contract.
            if (filtersContainerNode.Attributes["userHeight"] == null)
            {
                canvasHeight = null;
                return;
            }

            string userHeight = filtersContainerNode.Attributes["userHeight"].Value;

            // A percentage height is kept; exactly 0dip is replaced by the summed row height, e.g.
            // 100dip, or by 100% when a row lacked a dip height; any other value is kept as
            // written.
            if (userHeight.Contains("%"))
            {
                canvasHeight = userHeight;
            }
            else if (userHeight.Contains("dip") && userHeight == "0dip")
            {
                canvasHeight = (heightAssigned) ? string.Format(@"{0}dip", height) : @"100%";
            }
            else
            {
                canvasHeight = userHeight;
            }
        }

        private string GetLayoutForOnDemandFiltersTable(SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
        {

            // The template is cloned so layoutRoot stays unchanged, and the clone is renamed to
            // this node's FiltersContainerTable control, the one the show and hide events toggle.
            var filtersContainerNode = layoutRoot.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", @"OnDemandFiltersContainerTable")).Clone();
            filtersContainerNode.Attributes["controlName"].Value = this.GetControlNameFromId(@"FiltersContainerTable");

            var filtersContainerInnerNode = filtersContainerNode.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", @"OnDemandFiltersInnerTable")).ParentNode;
            // Replaces the content around the inner template table with the filters table
            // generated for this layout size.
            filtersContainerInnerNode.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId(@"FiltersTable"), null, ((SDForm)FormDesignerPart.RootElement).GetGridScrollHeightMap());
            // Copies the generated table's height as rowHeight onto the element enclosing the
            // inner cell; rowHeight values on the cloned table's rows are what
            // GetLayoutForOnDemandFilters sums.
            if (filtersContainerInnerNode.FirstChild.Attributes[@"height"] != null && filtersContainerInnerNode.FirstChild.Attributes[@"height"].Value != null)
                SDLayoutHelper.SetProperty(filtersContainerInnerNode.ParentNode, @"rowHeight", filtersContainerInnerNode.FirstChild.Attributes[@"height"].Value);


            // The template must contain both actions, or SetProperty receives null. The search
            // button triggers the refresh event and the close button the close event; each gets an
            // empty caption only when the template gives none.
            var searchInput = filtersContainerNode.SelectSingleNode(string.Format(@".//action[@controlName=""{0}""]", @"OnDemandFiltersSearchButton"));
            SDLayoutHelper.SetProperty(searchInput, @"onClickEvent", GetEventNameFromId(@"RefreshFilters"));
            if (searchInput.Attributes["caption"] == null)
                SDLayoutHelper.SetProperty(searchInput, @"caption", @"");

            var closeInput = filtersContainerNode.SelectSingleNode(string.Format(@".//action[@controlName=""{0}""]", @"OnDemandFiltersCloseButton"));
            SDLayoutHelper.SetProperty(closeInput, @"onClickEvent", GetEventNameFromId(@"CloseFilters"));
            if (closeInput.Attributes["caption"] == null)
                SDLayoutHelper.SetProperty(closeInput, @"caption", @"");

            return filtersContainerNode.OuterXml;
        }

        // Same clone-and-fill as the on-demand table but from the top templates: only the search
        // button is wired, there is no close button, no caption default and no canvas item or
        // modal background.
        private string GetLayoutForOnTopFilters(SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
        {
            var filtersContainerNode = layoutRoot.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", @"TopFiltersContainerTable")).Clone();

            filtersContainerNode.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", @"TopFiltersInnerTable")).ParentNode.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId(@"FiltersTable"), null, ((SDForm)FormDesignerPart.RootElement).GetGridScrollHeightMap());

            var searchInput = filtersContainerNode.SelectSingleNode(string.Format(@".//action[@controlName=""{0}""]", @"TopFiltersSearchButton"));
            SDLayoutHelper.SetProperty(searchInput, @"onClickEvent", GetEventNameFromId(@"RefreshFilters"));

            return filtersContainerNode.OuterXml;
        }

        #region IGetRowsCells Members
        // Delegates to the shared helper, which derives the rows and cells from this node.
        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        #endregion

        #region IMethodsGenerator Members
        // Tapping the modal background hides it and the filters container, the same code
        // CloseFilters emits; a null result in other modes means no code is generated for the
        // event.
        [BaseDesignerNodeMethodImplementer("ModalTap")]
        public string GenerateModalTapEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder result = new StringBuilder();
                result.AppendLine(@"Composite");
                result.AppendLine(string.Format(@"{0}.Visible = False", this.GetControlNameFromId(@"ModalBackground")));
                result.AppendLine(string.Format(@"{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
                result.AppendLine(@"EndComposite");

                return result.ToString();
            }

            return null;
        }

        // Before showing the panel, each filter's current value is copied into its temporary
        // variable, so edits made in the panel act on temporaries; if the ids resolve to Status
        // and TmpStatus, the line is &TmpStatus = &Status.
        [BaseDesignerNodeMethodImplementer("ShowFilters")]
        public string GenerateShowFiltersEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder result = new StringBuilder();
                result.AppendLine(@"Composite");
                // Only children of type FilterNode contribute a copy line; other children are
                // skipped.
                foreach (FilterNode child in GetChildrenByType<FilterNode>())
                    result.AppendLine("&" + child.GetVariableNameFromId("TempFilterVariable") + " = &" + child.GetVariableNameFromId("FilterVariable"));
                result.AppendLine(string.Format(@"{0}.Visible = True", this.GetControlNameFromId("ModalBackground")));
                result.AppendLine(string.Format(@"{0}.Visible = True", this.GetControlNameFromId("FiltersContainerTable")));
                result.AppendLine("EndComposite");

                return result.ToString();
            }

            return null;
        }

        // Hides the panel without copying temporaries back, so edits made since ShowFilters are
        // discarded.
        [BaseDesignerNodeMethodImplementer("CloseFilters")]
        public string GenerateCloseFiltersEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder result = new StringBuilder();
                result.AppendLine(@"Composite");
                result.AppendLine(string.Format(@"{0}.Visible = False", this.GetControlNameFromId(@"ModalBackground")));
                result.AppendLine(string.Format(@"{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
                result.AppendLine("EndComposite");

                return result.ToString();
            }

            return null;
        }

        // In OnDemand mode the panel is hidden and each temporary value is copied back into its
        // filter variable before Refresh, so the refresh sees the edited values; FixedPosition
        // emits only Refresh inside the Composite block, and Native emits nothing.
        [BaseDesignerNodeMethodImplementer("RefreshFilters")]
        public string GenerateRefreshFiltersEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.Native)
                return null;

            StringBuilder result = new StringBuilder();
            result.AppendLine(@"Composite");

            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                result.AppendLine(this.GetControlNameFromId(@"ModalBackground") + @".Visible = False");

                result.AppendLine(this.GetControlNameFromId(@"FiltersContainerTable") + @".Visible = False");

                foreach (FilterNode child in GetChildrenByType<FilterNode>())
                    result.AppendLine("&" + child.GetVariableNameFromId("FilterVariable") + " = &" + child.GetVariableNameFromId("TempFilterVariable"));
            }

            result.AppendLine(@"Refresh");

            result.AppendLine("EndComposite");

            return result.ToString();
        }

        // No event declared by this node takes parameters, so every method name falls to the null
        // default.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            switch (method.Name)
            {
                default:
                    return null;
            }
        }

        // Every method name falls to the default, so user-edited parameters are never kept.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            switch (methodDef.Name)
            {
                default:
                    return false;
            }
        }
        #endregion

        // Fixed help page id for this node type.
        public override int GetHelpPageId()
        {
            return 20000;
        }
    }
}
