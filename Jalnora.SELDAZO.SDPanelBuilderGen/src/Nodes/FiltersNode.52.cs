/*
 * Designer node that groups filter children on a panel and turns them into layout XML and event
 * source. Two properties, VisualizationMode and ResponsiveSizes, get their defaults from the
 * designer settings and the node's children, and validation checks them against the panel's rules.
 * GetLayout branches on VisualizationMode. Fixed-position mode clones a template container from
 * the layout root and fills its inner table. On-demand mode clones a different template, sizes it
 * from its row heights, and places it in a canvas item beside a full-screen modal background. The
 * generated events share the control names declared in the class attributes: ShowFilters opens the
 * overlay, CloseFilters and ModalTap hide it, and RefreshFilters applies the values and refreshes.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using GarmeLin.WorkWithDevices.Parts;
using GarmeLin.WorkWithDevices.Objects;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // The ids declared here, such as ModalBackground, FiltersContainerTable and RefreshFilters,
    // are the ones the methods below pass to GetControlNameFromId and GetEventNameFromId. Renaming
    // an id here means updating those calls too.
    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [MethodDef("ShowFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_ShowFilters_{InternalName}'", false)]
    [MethodDef("CloseFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_CloseFilters_{InternalName}'", false)]
    [MethodDef("RefreshFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_RefreshFilters_{InternalName}'", false)]
    [MethodDef("ModalTap", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ModalBackground_{InternalName}.Tap", false)]

    [ControlDef("ShowFilters", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "ShowFilters_{InternalName}", false)]
    [ControlDef("CloseFilters", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "CloseFilters_{InternalName}", false)]
    [ControlDef("GridFilterInner", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "GridFilterInner_{InternalName}", false)]
    [ControlDef("FiltersTable", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "FiltersTable_{InternalName}", false)]
    [ControlDef("ModalBackground", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "ModalBackground_{InternalName}", false)]
    [ControlDef("FiltersContainerTable", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "FiltersContainerTable_{InternalName}", false)]
    [ControlDef("RefeshFilters", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "RefeshFilters_{InternalName}", false)]
    public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells
                                                , IMethodsGenerator
    {
        // Decides which layout branch GetLayout takes and whether each event generator emits code.
        // Its default comes from GetDefaultValue.
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        public VisualizationModeEnum VisualizationMode
        {
            get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
            set { SetPropertyValue("VisualizationMode", value); }
        }

        // Passed to the helper that builds the inner filters table in both non-native layouts.
        // IsVisibleProperty hides it in Native mode.
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Only ResponsiveSizes is ever hidden. For example, ("ResponsiveSizes", Native) gives
            // false, while any other property name gives true in every mode.
            return propertyName != "ResponsiveSizes" || this.VisualizationMode != VisualizationModeEnum.Native;
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "VisualizationMode")
            {
                // The default depends on the child count at the moment it is asked for. With two
                // or more children, the multiple-filter setting is a string parsed into the enum,
                // and Enum.Parse throws if it names no member. With zero or one child, the
                // single-filter setting is used as it is.
                if (this.Children.Count >= 2)
                    value = Enum.Parse(typeof(VisualizationModeEnum), (this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().MultipleFilterDefaultVisualization));
                else
                    value = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().SingleFilterDefaultVisualization;

                return true;
            }
            else if (propertyName == "ResponsiveSizes")
            {
                // A default is reported only when the helper returns a non-null value; otherwise
                // the caller gets false.
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                return value != null;
            }
            else
            {
                // No other property has a default from this node.
                value = null;
                return false;
            }
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            // In non-native modes, each child's FilterVariable must appear as "&name" in the rules
            // source of the panel that owns this designer part. The check is a substring match
            // after both sides are uppercased, so case does not matter. The owning object is
            // expected to be an SDPanel.
            if (this.VisualizationMode != VisualizationModeEnum.Native && this.Children.Count > 0)
            {
                SDPanel parentPanel = this.FormDesignerPart.KBObject as SDPanel;

                VirtualRulesPart rulesPart = parentPanel.Parts.Get<VirtualRulesPart>();

                string rules = rulesPart.Source.ToUpper();
                if (rules == null || this.Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
                {
                    // Adding the error does not change the return value; the method still reaches
                    // the later checks and can return true.
                    output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationMustBeInParm, MessageLevel.Error, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20773", LanviRa.Resources.Messages.MoreInformation)));
                }
            }

            // Native mode supports only one filter. More than one is reported as a warning, yet
            // validation returns false.
            if (this.VisualizationMode == VisualizationModeEnum.Native && this.Children.Count > 1)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationOnlyOneNative, MessageLevel.Warning, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20774", LanviRa.Resources.Messages.MoreInformation)));
                return false;
            }

            return true;
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Native mode has no generated layout and throws, as does any value outside the three
            // known modes.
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

        private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder sb = new StringBuilder();
            // The dummy root wraps the two sibling canvas items, so the result is a single
            // well-formed XML string.
            sb.Append("<dummy>");
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));

            // The rowHeight values of the container's rows are added up so a "0dip" user height
            // can be replaced by the real content height. For example, rows of 40dip and 60dip
            // give 100. The first row without a dip height sets heightAssigned to false and stops
            // the loop, and GetCanvasItemSize then falls back to "100%".
            int sumHeight = 0;
            bool heightAssigned = true;
            Regex r = new Regex(@"(\d+)dip");
            string height;
            foreach (XmlNode n in doc.SelectNodes("./table/row"))
            {
                height = n.Attributes["rowHeight"]?.Value;
                if (height != null && r.IsMatch(height))
                {
                    sumHeight += int.Parse(r.Matches(height)[0].Groups[1].Value);
                }
                else
                {
                    heightAssigned = false;
                    break;
                }
            }

            string left, width, right, top, canvasHeight, bottom;
            int zOrder;
            // Position, size and zOrder come from the canvas item in the layout template that
            // holds the on-demand container.
            GetCanvasItemSize(heightAssigned, sumHeight, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);

            sb.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
            sb.Append(doc.OuterXml);
            sb.Append(SDLayoutHelper.EndCanvasItem());

            // The modal background fills the whole canvas with a fixed zOrder of 2, while the
            // filters item uses the template's zOrder or 3. The show, close, tap and refresh
            // events toggle the Visible property of both controls.
            sb.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
            sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("ModalBackground"), new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true, null));
            sb.Append(SDLayoutHelper.EndTable());
            sb.Append(SDLayoutHelper.EndCanvasItem());

            sb.Append("</dummy>");
            return sb.ToString();
        }

        // Reads attributes from the parent of the OnDemandFiltersContainerTable template, which is
        // the element that carries the user position values. If the template is absent,
        // SelectSingleNode returns null and ParentNode throws a NullReferenceException.
        private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
        {
            XmlNode n = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;

            if (n.Attributes["zOrder"] != null)
            {
                zOrder = int.Parse(n.Attributes["zOrder"].Value);
            }
            else
            {
                zOrder = 3;
            }

            // Height rules: a percentage is kept, "0dip" becomes the summed row height or "100%",
            // any other value is kept, and a missing attribute gives null. For example, "0dip"
            // with rows totalling 100 gives "100dip".
            if (n.Attributes["userHeight"] != null)
            {
                String userHeight = (string)n.Attributes["userHeight"].Value;

                if (userHeight.Contains("%"))
                {
                    canvasHeight = userHeight;
                }
                else if (userHeight.Contains("dip"))
                {
                    if (userHeight.Equals("0dip"))
                    {
                        canvasHeight = heightAssigned ? String.Format("{0}dip", height) : "100%";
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
            // The remaining edges are copied verbatim and are null when the template lacks them.
            left = (string)n.Attributes["userLeft"]?.Value;
            width = (string)n.Attributes["userWidth"]?.Value;
            right = (string)n.Attributes["userRight"]?.Value;
            top = (string)n.Attributes["userTop"]?.Value;
            bottom = (string)n.Attributes["userBottom"]?.Value;
        }

        private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
        {
            // The template is cloned so the shared layout root is not modified. The copy is
            // renamed to this node's container control name, which the events show and hide.
            XmlNode innerContainer = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();
            innerContainer.Attributes["controlName"].Value = this.GetControlNameFromId("FiltersContainerTable");

            // ParentNode is the element that contains the inner template table, so its whole
            // content is replaced by the generated filters table.
            XmlNode innerTable = innerContainer.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
            innerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null);
            // A height on the generated table is copied as rowHeight onto that element's parent.
            // The summing loop in GetLayoutForOnDemandFilters then reads it from there.
            if (innerTable.FirstChild.Attributes["height"] != null)
                if (innerTable.FirstChild.Attributes["height"].Value != null)
                    SDLayoutHelper.SetProperty(innerTable.ParentNode, "rowHeight", innerTable.FirstChild.Attributes["height"].Value);

            // The search button raises RefreshFilters. A caption is set to empty only when the
            // template has none, so a template caption is kept.
            XmlNode buttonSearch = innerContainer.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
            SDLayoutHelper.SetProperty(buttonSearch, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));
            if (buttonSearch.Attributes["caption"] == null)
                SDLayoutHelper.SetProperty(buttonSearch, "caption", "");

            // The close button raises CloseFilters. Its caption is filled the same way as the
            // search button's.
            XmlNode buttonClose = innerContainer.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
            SDLayoutHelper.SetProperty(buttonClose, "onClickEvent", this.GetEventNameFromId("CloseFilters"));
            if (buttonClose.Attributes["caption"] == null)
                SDLayoutHelper.SetProperty(buttonClose, "caption", "");

            return innerContainer.OuterXml;
        }

        private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
        {
            // Unlike the on-demand path, the container keeps its template name and is not wrapped
            // in a canvas item. Only the search button is wired.
            XmlNode innerContainer = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();
            XmlNode innerTable = innerContainer.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;

            innerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null);
            XmlNode buttonSearch = innerContainer.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
            SDLayoutHelper.SetProperty(buttonSearch, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));

            return innerContainer.OuterXml;
        }

        public string[][] GetRowsCells()
        {
            // Delegates to the shared helper, which derives rows and cells from this node.
            return SDLayoutHelper.GetRowsCells(this);
        }

        [BaseDesignerNodeMethodImplementer("ModalTap")]
        public string GenerateModalTapEvent(){
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand) {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Composite");
                sb.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
                sb.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
                sb.AppendLine("EndComposite");
                return sb.ToString();
            }
            return null;
        }
  
        [BaseDesignerNodeMethodImplementer("ShowFilters")]
        public string GenerateShowFiltersEvent()
        {
                StringBuilder sb;
            switch (this.VisualizationMode)
            {
                case VisualizationModeEnum.Native:
                case VisualizationModeEnum.FixedPosition:
                    break;

                case VisualizationModeEnum.OnDemand:
                    sb = new StringBuilder();
                    sb.AppendLine("Composite");

                    // Only FilterNode children take part. Each FilterVariable is copied into its
                    // TempFilterVariable before the overlay appears. RefreshFilters copies the
                    // values back, but CloseFilters and ModalTap do not, so dismissing the overlay
                    // leaves FilterVariable unchanged.
                    foreach (FilterNode filter in this.GetChildrenByType<FilterNode>())
                    {
                        sb.AppendLine("&" + filter.GetVariableNameFromId("TempFilterVariable") + " = &" + filter.GetVariableNameFromId("FilterVariable"));
                    }
                    sb.AppendLine(String.Format("{0}.Visible = True", this.GetControlNameFromId("ModalBackground")));
                    sb.AppendLine(String.Format("{0}.Visible = True", this.GetControlNameFromId("FiltersContainerTable")));

                    sb.AppendLine("EndComposite");
                    return sb.ToString();
            }
            // Native, FixedPosition and any other mode produce no event body.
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

        [BaseDesignerNodeMethodImplementer("RefreshFilters")]
        public string GenerateRefreshFiltersEvent()
        {
            // Native mode generates nothing. Fixed-position mode gets only the Refresh inside
            // Composite.
            if (this.VisualizationMode == VisualizationModeEnum.Native)
                return null;

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Composite");

            // The overlay is hidden first, and then each TempFilterVariable is written back to its
            // FilterVariable. The later Refresh therefore runs with the values applied.
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                sb.AppendLine(this.GetControlNameFromId("ModalBackground") + ".Visible = False");
                sb.AppendLine(this.GetControlNameFromId("FiltersContainerTable") + ".Visible = False");

                foreach (FilterNode filter in this.GetChildrenByType<FilterNode>())
                {
                    sb.AppendLine("&" + filter.GetVariableNameFromId("FilterVariable") + " = &" + filter.GetVariableNameFromId("TempFilterVariable"));
                }
            }

            sb.AppendLine("Refresh");
            sb.AppendLine("EndComposite");
            return sb.ToString();
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            // None of the declared events get generated parameters.
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            // Returning false means user-defined parameters are not kept for any method.
            return false;
        }

        public override int GetHelpPageId()
        {
            // The same fixed help page id is returned for every instance.
            return 20000;
        }
    }   
}
