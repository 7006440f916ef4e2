/*
 * Defines the designer node for a panel's filters section. Its properties choose how the filters
 * render (Native, FixedPosition or OnDemand) and which responsive sizes apply. Validation checks
 * the panel rules against the children and the child count. GetLayout dispatches by mode and
 * builds layout XML by cloning template tables out of the layout root and filling them with the
 * table generated from the children. The Generate* methods emit event code that shows or hides the
 * modal background and the container table. ShowFilters copies each FilterNode child's
 * FilterVariable into its TempFilterVariable, and RefreshFilters copies it back, so CloseFilters
 * and ModalTap discard pending edits.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Enumerators;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // Each MethodDef and ControlDef name template embeds {InternalName}, so two filter sections in
    // one panel get distinct event and control names. The ids used by GetControlNameFromId and
    // GetEventNameFromId below ("ModalBackground", "FiltersContainerTable", "FiltersTable",
    // "RefreshFilters", "CloseFilters") match first arguments declared here.
    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [MethodDef("ShowFilters", MethodType_Enum.VOID_METHOD, MethodVisibilityType_Enum.PRIVATE_METHOD, "'E_ShowFilters_{InternalName}'", false)]
    [MethodDef("CloseFilters", MethodType_Enum.VOID_METHOD, MethodVisibilityType_Enum.PRIVATE_METHOD, "'E_CloseFilters_{InternalName}'", false)]
    [MethodDef("RefreshFilters", MethodType_Enum.VOID_METHOD, MethodVisibilityType_Enum.PRIVATE_METHOD, "'E_RefreshFilters_{InternalName}'", false)]
    [MethodDef("ModalTap", MethodType_Enum.VOID_METHOD, MethodVisibilityType_Enum.PRIVATE_METHOD, "ModalBackground_{InternalName}.Tap", false)]
    [ControlDef("GridFilterInner", ControlType_Enum.GRIDCELL, ControlVisibilityType_Enum.PRIVATE_CONTROL, "GridFilterInner_{InternalName}", false)]
    [ControlDef("FiltersContainerTable", ControlType_Enum.GRIDCELL, ControlVisibilityType_Enum.PRIVATE_CONTROL, "FiltersContainerTable_{InternalName}", false)]
    [ControlDef("RefeshFilters", ControlType_Enum.GRIDCELL, ControlVisibilityType_Enum.PRIVATE_CONTROL, "RefeshFilters_{InternalName}", false)]
    [ControlDef("ModalBackground", ControlType_Enum.GRIDCELL, ControlVisibilityType_Enum.PRIVATE_CONTROL, "ModalBackground_{InternalName}", false)]
    [ControlDef("ShowFilters", ControlType_Enum.GRIDCELL, ControlVisibilityType_Enum.PRIVATE_CONTROL, "ShowFilters_{InternalName}", false)]
    [ControlDef("CloseFilters", ControlType_Enum.GRIDCELL, ControlVisibilityType_Enum.PRIVATE_CONTROL, "CloseFilters_{InternalName}", false)]
    [ControlDef("FiltersTable", ControlType_Enum.GRIDCELL, ControlVisibilityType_Enum.PRIVATE_CONTROL, "FiltersTable_{InternalName}", false)]
    public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
    {
        // Stored in the node's property bag. GetDefaultValue below computes its default from the
        // current child count.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public VisualizationModeEnum VisualizationMode
        {
            get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
            set { SetPropertyValue("VisualizationMode", value); }
        }

        // IsVisibleProperty hides this property while the mode is Native, since GetLayout
        // generates no layout for that mode.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        // Only ResponsiveSizes is conditional, and the name comparison is ordinal and
        // case-sensitive. Any other property name is reported visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (String.Equals(propertyName, "ResponsiveSizes"))
            {
                return VisualizationMode != VisualizationModeEnum.Native;
            }

            return true;
        }

        // The return value is true only when a default was produced, so unknown property names
        // yield null and false. With two or more children the multiple-filter setting is run
        // through Enum.Parse, so it must hold a VisualizationModeEnum member name or Parse throws.
        // With zero or one child the single-filter setting is used as is.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (String.Equals(propertyName, "VisualizationMode"))
            {
                if (Children.Count >= 2)
                {
                    value = Enum.Parse(typeof(VisualizationModeEnum), base.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().MultipleFilterDefaultVisualization);
                }
                else
                {
                    value = base.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().SingleFilterDefaultVisualization;
                }
            }
            else if (String.Equals(propertyName, "ResponsiveSizes"))
            {
                // If the helper returns null, the method reports no default.
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else
            {
                value = null;
            }

            return value != null;
        }

        // Runs two checks that cannot both apply, because one needs a non-Native mode and the
        // other Native. A missing rules reference only adds an error message, and the method still
        // returns true. Native mode with more than one child adds a warning and is the only case
        // that returns false.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (this.VisualizationMode != VisualizationModeEnum.Native && this.Children.Count > 0)
            {
                SDPanel panel = base.FormDesignerPart.KBObject as SDPanel;
                // Source is tested for null before ToUpper is called on it, so a panel with no
                // rules text reports the error below.
                string rules = panel.Parts.Get<VirtualRulesPart>().Source;

                // The match ignores case on both sides. For example, a child whose FilterVariable
                // is named Age passes if the rules contain "&age" anywhere, and fails if no "&AGE"
                // substring exists. One failing child is enough to add the single error.
                if (rules == null || this.Children.Any(child => !rules.ToUpper().Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
                {
                    output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationMustBeInParm, MessageLevel.Error, new UrlPosition("http://wiki.example/help/servlet/hwikibypageid?20773", LanviRa.Resources.Messages.MoreInformation)));
                }
            }

            // Native rendering supports only one filter, so two or more children make validation
            // fail.
            if (this.VisualizationMode == VisualizationModeEnum.Native && this.Children.Count > 1)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationOnlyOneNative, MessageLevel.Warning, new UrlPosition("http://wiki.example/help/servlet/hwikibypageid?20774", LanviRa.Resources.Messages.MoreInformation)));
                return false;
            }

            return true;
        }

        // Native has no generated layout and throws. FixedPosition and OnDemand each clone a
        // different template from layoutRoot, so the matching template tables must exist there.
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            switch (this.VisualizationMode)
            {
                case VisualizationModeEnum.Native:
                    throw new Exception.SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutCannotBeGeneratedForNativeRender);
                case VisualizationModeEnum.FixedPosition:
                    return this.GetLayoutForOnTopFilters(s, layoutRoot);
                case VisualizationModeEnum.OnDemand:
                    return this.GetLayoutForOnDemandFilters(s, layoutRoot);
                default:
                    throw new Exception.SDPanelDesignerException(LanviRa.Resources.Messages.SDFiltersRenderUnknown);
            }
        }

        // Returns two canvas items wrapped in a <dummy> element so the result parses as one XML
        // fragment. The first item holds the filters container, and the second a full-size
        // ModalBackground table whose Tap event is ModalTap.
        private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder layout = new StringBuilder();

            layout.Append("<dummy>");
            {
                XmlDocument filtersContainer = new XmlDocument();
                filtersContainer.LoadXml(this.GetLayoutForOnDemandFiltersTable(s, layoutRoot));

                // If the container has no rows, height stays 0 and heightAssigned stays true.
                int height = 0;
                bool heightAssigned = true;
                // Captures the digits in front of "dip", so "120dip" yields 120.
                Regex regex = new Regex(@"(\d+)dip");

                // Each row's rowHeight is set by GetLayoutForOnDemandFiltersTable from the
                // generated table's height. Rows of "40dip" and "120dip" sum to 160. A row with no
                // rowHeight, or with a value such as "50%", stops the loop and marks the total as
                // unknown.
                foreach (XmlNode filter in filtersContainer.SelectNodes("./table/row"))
                {
                    string rowHeight = filter.Attributes["rowHeight"] != null ? filter.Attributes["rowHeight"].Value : null;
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

                string left;
                string width;
                string right;
                string top;
                string canvasHeight;
                string bottom;
                int zOrder;
                // Placement comes from the template's canvas item, and the computed total only
                // replaces a "0dip" height.
                this.GetCanvasItemSize(heightAssigned, height, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);
                layout.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
                {
                    layout.Append(filtersContainer.OuterXml);
                }
                layout.Append(SDLayoutHelper.EndCanvasItem());

                // Covers the whole canvas at zOrder 2, while the container defaults to zOrder 3
                // when the template gives none.
                layout.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
                {
                    layout.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("ModalBackground"), new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true, null));
                    layout.Append(SDLayoutHelper.EndTable());
                }
                layout.Append(SDLayoutHelper.EndCanvasItem());
            }
            layout.Append("</dummy>");

            return layout.ToString();
        }

        // Reads placement from the element that holds the OnDemandFiltersContainerTable template.
        // That table must exist, or ParentNode is read on null. Missing position attributes come
        // back as null.
        private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
        {
            XmlNode fc = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;

            left = fc.Attributes["userLeft"] != null ? fc.Attributes["userLeft"].Value : null;
            width = fc.Attributes["userWidth"] != null ? fc.Attributes["userWidth"].Value : null;
            right = fc.Attributes["userRight"] != null ? fc.Attributes["userRight"].Value : null;
            top = fc.Attributes["userTop"] != null ? fc.Attributes["userTop"].Value : null;
            bottom = fc.Attributes["userBottom"] != null ? fc.Attributes["userBottom"].Value : null;

            if (fc.Attributes["zOrder"] != null)
            {
                zOrder = int.Parse(fc.Attributes["zOrder"].Value);
            }
            else
            {
                zOrder = 3;
            }

            // A percentage height, or any height other than "0dip", is kept as written. "0dip"
            // becomes the summed row height, for example "160dip" for rows of 40 and 120. If any
            // row height was unknown, "0dip" becomes "100%" instead. A missing userHeight gives
            // null.
            if (fc.Attributes["userHeight"] != null)
            {
                string userHeight = fc.Attributes["userHeight"].Value;

                if (userHeight.Contains("%"))
                {
                    canvasHeight = userHeight;
                }
                else if (userHeight.Contains("dip"))
                {
                    if (userHeight.Equals("0dip"))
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
                    canvasHeight = userHeight;
                }
            }
            else
            {
                canvasHeight = null;
            }
        }
        
        // Works on a clone, so layoutRoot keeps its template for later calls and other layout
        // sizes.
        private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode filtersContainer = (XmlNode)layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();
            // We "force" the filter container table to have the appropriate control name since the panel could be copied.
            filtersContainer.Attributes["controlName"].Value = this.GetControlNameFromId("FiltersContainerTable");
            // Despite its name, this holds the element containing the template inner table. All of
            // its content is replaced by the table generated for size s.
            XmlNode innerTable = (XmlNode)filtersContainer.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
            innerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null);
            
            // FirstChild is the generated table's root element. Its height is copied to the
            // enclosing row as rowHeight, which GetLayoutForOnDemandFilters sums.
            if (innerTable.FirstChild.Attributes["height"] != null && innerTable.FirstChild.Attributes["height"].Value != null)
            {
                innerTable.ParentNode.SetProperty("rowHeight", innerTable.FirstChild.Attributes["height"].Value);
            }
            
            // The search button raises RefreshFilters, which applies the temporary values and
            // refreshes. The close button raises CloseFilters, which only hides the modal.
            XmlNode searchButton = filtersContainer.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
            searchButton.SetProperty("onClickEvent", this.GetEventNameFromId("RefreshFilters"));

            // Ensures a caption attribute exists, left empty when the template had none.
            if (searchButton.Attributes["caption"] == null)
            {
                searchButton.SetProperty("caption", "");
            }

            XmlNode closeButton = filtersContainer.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
            closeButton.SetProperty("onClickEvent", this.GetEventNameFromId("CloseFilters"));

            if (closeButton.Attributes["caption"] == null)
            {
                closeButton.SetProperty("caption", "");
            }

            return filtersContainer.OuterXml;
        }

        // Unlike the on-demand template, the container keeps the template's control name. Only the
        // search button is wired, and no modal background or height calculation is involved.
        private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode filtersContainer = (XmlNode)layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();
            XmlNode innerTable = (XmlNode)filtersContainer.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;
            innerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null);

            XmlNode searchButton = filtersContainer.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
            searchButton.SetProperty("onClickEvent", this.GetEventNameFromId("RefreshFilters"));

            return filtersContainer.OuterXml;
        }

        // Delegates to SDLayoutHelper, passing this node.
        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        // Emits the same code as CloseFilters, so tapping the backdrop dismisses the modal without
        // applying edits. Returns null outside OnDemand mode.
        [BaseDesignerNodeMethodImplementer("ModalTap")]
        public string GenerateModalTapEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("Composite");
                sb.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
                sb.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
                sb.AppendLine("EndComposite");

                return sb.ToString();
            }
            else
            {
                return null;
            }
        }

        // Before the modal becomes visible, each FilterNode child gets a line of the form
        // "&TempVar = &Var". The modal therefore edits copies, seeded with the currently applied
        // values each time it opens.
        [BaseDesignerNodeMethodImplementer("ShowFilters")]
        public string GenerateShowFiltersEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("Composite");

                foreach (FilterNode cond in this.GetChildrenByType<FilterNode>())
                {
                    sb.AppendLine(string.Format("&{0} = &{1}", cond.GetVariableNameFromId("TempFilterVariable"), cond.GetVariableNameFromId("FilterVariable")));
                }

                sb.AppendLine(string.Format("{0}.Visible = True", this.GetControlNameFromId("ModalBackground")));
                sb.AppendLine(string.Format("{0}.Visible = True", this.GetControlNameFromId("FiltersContainerTable")));
                sb.AppendLine("EndComposite");
                return sb.ToString();
            }

            return null;
        }

        // Hides the modal without copying the temporary variables back, so the applied filter
        // values stay unchanged.
        [BaseDesignerNodeMethodImplementer("CloseFilters")]
        public string GenerateCloseFiltersEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("Composite");
                sb.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
                sb.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
                sb.AppendLine("EndComposite");

                return sb.ToString();
            }
            else
            {
                return null;
            }
        }

        // In FixedPosition mode the filter variables are bound directly, and the output is just
        // Refresh inside Composite. In OnDemand mode the modal is hidden and each "&Var =
        // &TempVar" copy runs before Refresh, so the refresh sees the edited values. Native
        // returns null.
        [BaseDesignerNodeMethodImplementer("RefreshFilters")]
        public string GenerateRefreshFiltersEvent()
        {
            if (this.VisualizationMode != VisualizationModeEnum.Native)
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("Composite");

                if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
                {
                    sb.AppendLine(this.GetControlNameFromId("ModalBackground") + ".Visible = False");
                    sb.AppendLine(this.GetControlNameFromId("FiltersContainerTable") + ".Visible = False");

                    foreach (FilterNode cond in this.GetChildrenByType<FilterNode>())
                    {
                        sb.AppendLine(string.Format("&{0} = &{1}", cond.GetVariableNameFromId("FilterVariable"), cond.GetVariableNameFromId("TempFilterVariable")));
                    }
                }

                sb.AppendLine("Refresh");
                sb.AppendLine("EndComposite");

                return sb.ToString();
            }
            else
            {
                return null;
            }
        }

        // None of this node's generated methods take parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // User-edited parameters are never kept for these methods.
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
