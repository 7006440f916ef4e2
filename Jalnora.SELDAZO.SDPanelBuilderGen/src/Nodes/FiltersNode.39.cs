/*
 * Defines a designer node that groups filter child nodes of a panel and generates both the layout
 * XML and the event code for them, based on the visualization mode. The mode drives everything:
 * its default depends on how many children exist, validation checks the children against the
 * panel's rules, GetLayout picks a template branch, and each event generator returns null outside
 * the modes it serves. In on-demand mode, Show copies each filter variable into a temporary
 * variable and reveals a modal background and filter container. Refresh copies the temporaries
 * back and refreshes, while Close or a tap on the background hides both and copies nothing back.
 * Layout generation clones template tables from the supplied layout root, fills their inner table
 * from the responsive sizes, and wires the buttons to the generated event names.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Common.Diagnostics;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Location;
using System.Xml;
using System.Text.RegularExpressions;
using LanviRa.Resources;
using Jalnora.Genexus.Common;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Common.Properties;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // The method and control definitions declare the handlers and canvas controls this node owns.
    // Their name templates contain the node's internal name, and the methods below look them up by
    // the first argument through GetEventNameFromId and GetControlNameFromId.
    [NodeDefinition("Filters", false, @"LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
    [MethodDef("ShowFilters", MethodType_Enum.Handler, MethodVisibilityType_Enum.InternalRequired, "'E_ShowFilters_{InternalName}'", false)]
    [MethodDef("CloseFilters", MethodType_Enum.Handler, MethodVisibilityType_Enum.InternalRequired, "'E_CloseFilters_{InternalName}'", false)]
    [MethodDef("RefreshFilters", MethodType_Enum.Handler, MethodVisibilityType_Enum.InternalRequired, "'E_RefreshFilters_{InternalName}'", false)]
    [MethodDef("ModalTap", MethodType_Enum.Handler, MethodVisibilityType_Enum.InternalRequired, "ModalBackground_{InternalName}.Tap", false)]

    [ControlDef("GridFilterInner", ControlType_Enum.Canvas, ControlVisibilityType_Enum.InternalRequired, "GridFilterInner_{InternalName}")]

    [ControlDef("FiltersContainerTable", ControlType_Enum.Canvas, ControlVisibilityType_Enum.InternalRequired, "FiltersContainerTable_{InternalName}")]
    [ControlDef("RefeshFilters", ControlType_Enum.Canvas, ControlVisibilityType_Enum.InternalRequired, "RefeshFilters_{InternalName}")]
    [ControlDef("ModalBackground", ControlType_Enum.Canvas, ControlVisibilityType_Enum.InternalRequired, "ModalBackground_{InternalName}")]

    [ControlDef("ShowFilters", ControlType_Enum.Canvas, ControlVisibilityType_Enum.InternalRequired, "ShowFilters_{InternalName}")]
    [ControlDef("CloseFilters", ControlType_Enum.Canvas, ControlVisibilityType_Enum.InternalRequired, "CloseFilters_{InternalName}")]
    [ControlDef("FiltersTable", ControlType_Enum.Canvas, ControlVisibilityType_Enum.InternalRequired, "FiltersTable_{InternalName}")]

    public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator,IGetRowsCells, IMethodsGenerator
    {
        // Stored in the node's property bag; when no value is stored, GetDefaultValue supplies one
        // based on how many children the node has.
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        public VisualizationModeEnum VisualizationMode
        {
            get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
            set { SetPropertyValue("VisualizationMode", value); }
        }

        // Both layout branches pass this value to the helper that builds the inner filters table,
        // and IsVisibleProperty hides it while the mode is Native.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public CustomTypes.ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property other than ResponsiveSizes is always visible; ResponsiveSizes is
            // hidden only while the mode is Native.
            return !(propertyName == "ResponsiveSizes" && VisualizationMode == VisualizationModeEnum.Native);
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "VisualizationMode")
            {
                // Zero or one child takes the single-filter default as is. Two or more children
                // read the multiple-filter setting, which is text and is parsed into the enum;
                // text that names no enum member makes Enum.Parse throw.
                if (this.Children.Count < 2)
                {
                    value = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().SingleFilterDefaultVisualization;
                }
                else
                {
                    value = Enum.Parse(typeof(VisualizationModeEnum), this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().MultipleFilterDefaultVisualization);
                }
            }
            else if (propertyName == "ResponsiveSizes")
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else
            {
                value = null;
            }

            // Unknown properties leave value null and report that no default exists. Enum.Parse
            // either returns a value or throws, so the VisualizationMode branch with two or more
            // children always reports true.
            return value != null;
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            // In rendered modes each filter variable must appear as "&Name" in the panel's rules.
            // Both the rules text and the names are upper-cased so the match ignores case, and any
            // number of missing children produces a single warning.
            if (this.VisualizationMode != VisualizationModeEnum.Native)
            {
                if (this.Children.Count > 0)
                {
                    SDPanel panel = base.FormDesignerPart.KBObject as SDPanel;
                    string rules = panel.Parts.Get<VirtualRulesPart>().Source.ToUpper();

                    if (this.Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
                    {
                        output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Warning, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20773", Messages.MoreInformation)));
                    }
                }
            }

            // Two or more children in Native mode is an error that fails validation. The warning
            // above is added to the output but does not change the result.
            if (this.Children.Count > 1)
                {
                    if (this.VisualizationMode == VisualizationModeEnum.Native)
                    {
                        output.Add(new OutputError( Messages.SDFilterValidationOnlyOneNative, MessageLevel.Error, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20774", Messages.MoreInformation)));
                        return false;
                    }
                }

            return true;
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Asking for a layout in Native mode throws, as does any mode value not listed here.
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
            StringBuilder sb = new StringBuilder();
            sb.Append("<dummy>");
            XmlDocument tableDoc = new XmlDocument();
            tableDoc.LoadXml(this.GetLayoutForOnDemandFiltersTable(s, layoutRoot));

            // Sums the dip heights of the table's rows so an unsized canvas item can get an exact
            // height; for example, rows "40dip" and "60dip" give 100. The first row without a dip
            // rowHeight stops the sum and marks the total as unusable.
            int height = 0;
            bool heightAssigned = true;

            System.Text.RegularExpressions.Regex indexOfDip = new System.Text.RegularExpressions.Regex(@"(\d+)dip");
            foreach (XmlNode row in tableDoc.SelectNodes("./table/row"))
            {
                string rowHeight = null;
                if (row.Attributes["rowHeight"] != null)
                {
                    rowHeight = row.Attributes["rowHeight"].Value;
                }
                if (rowHeight != null && indexOfDip.IsMatch(rowHeight))
                {
                    height += int.Parse((indexOfDip.Matches(rowHeight)[0].Groups[1].Value));
                }
                else
                {
                    heightAssigned = false;
                    break;
                }
            }

            string userLeft, userWidth, userRight, userTop, canvasHeight, userBottom;
            int zOrder;

            // The container item's position comes from the template, and the summed height
            // replaces the template height only when that height is exactly "0dip".
            GetCanvasItemSize(heightAssigned, height, layoutRoot, out userLeft, out userWidth, out userRight, out userTop, out canvasHeight, out userBottom, out zOrder);

            sb.Append(SDLayoutHelper.BeginCanvasItem(userLeft, userWidth, userRight, userTop, canvasHeight, userBottom, zOrder));

            sb.Append(tableDoc.OuterXml);

            sb.Append(SDLayoutHelper.EndCanvasItem());

            // A second canvas item spanning the whole area at z-order 2 holds the modal background
            // table. The generated events show and hide it together with the filter container, and
            // its Tap is the ModalTap handler.
            sb.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
            sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("ModalBackground"),
                new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true, null));
            sb.Append(SDLayoutHelper.EndTable());
            sb.Append(SDLayoutHelper.EndCanvasItem());

            // Wrapping both canvas items in one root element makes the returned string a single
            // XML element.
            sb.Append("</dummy>");
            return sb.ToString();
        }

        private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
        {
            // Reads position attributes from the element enclosing the template container table,
            // so the layout root must contain a table named OnDemandFiltersContainerTable. Absent
            // attributes yield null, except zOrder, which defaults to 3.
            XmlNode table = layoutRoot.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", "OnDemandFiltersContainerTable")).ParentNode;

            left = (table.Attributes["userLeft"] != null) ? table.Attributes["userLeft"].Value : null;
            width = (table.Attributes["userWidth"] != null) ? table.Attributes["userWidth"].Value : null;
            right = (table.Attributes["userRight"] != null) ? table.Attributes["userRight"].Value : null;
            top = (table.Attributes["userTop"] != null) ? table.Attributes["userTop"].Value : null;
            bottom = (table.Attributes["userBottom"] != null) ? table.Attributes["userBottom"].Value : null;
            zOrder = (table.Attributes["zOrder"] != null) ? int.Parse(table.Attributes["zOrder"].Value) : 3;

            // With no userHeight the height is null. A percentage, or any value without "dip", is
            // kept. "0dip" becomes the summed height (for example "100dip"), or "100%" if some row
            // lacked a dip height. Any other dip value is kept.
            if(table.Attributes["userHeight"] == null)
            {
                canvasHeight = null;
                return;
            }

            canvasHeight = table.Attributes["userHeight"].Value;
            if (canvasHeight.Contains("%") || !canvasHeight.Contains("dip"))
            {
                return;
            }

            if (canvasHeight.Equals("0dip"))
            {
                canvasHeight = (heightAssigned ? string.Format("{0}dip", height) : "100%");
            }
        }

        private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
        {
            // Cloning leaves the template in the layout root unchanged for later calls. The clone
            // is renamed to this node's FiltersContainerTable control so the generated events can
            // toggle its visibility.
            XmlNode clonedContainerTable = layoutRoot.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", "OnDemandFiltersContainerTable")).Clone() as XmlNode;
            clonedContainerTable.Attributes["controlName"].Value = this.GetControlNameFromId("FiltersContainerTable");

            XmlNode innerTable = clonedContainerTable.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", "OnDemandFiltersInnerTable")).ParentNode;

            // The element enclosing the template inner table gets the generated filters table in
            // place of its contents.
            innerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(
                this.ResponsiveSizes, s, layoutRoot,
                this, this.GetControlNameFromId("FiltersTable"));

            // A height on the generated table is copied as rowHeight onto the next enclosing
            // element, which is what GetLayoutForOnDemandFilters reads from each row when it sums
            // heights.
            if (innerTable.FirstChild.Attributes["height"] != null && innerTable.FirstChild.Attributes["height"].Value != null)
            {
                innerTable.ParentNode.SetProperty("rowHeight", innerTable.FirstChild.Attributes["height"].Value);
            }

            //search button
            XmlNode btnSearch = clonedContainerTable.SelectSingleNode(string.Format(@".//action[@controlName=""{0}""]", "OnDemandFiltersSearchButton"));
            // The search button runs the RefreshFilters handler, which in on-demand mode commits
            // the temporary values. A missing caption is set to empty text.
            btnSearch.SetProperty("onClickEvent", this.GetEventNameFromId("RefreshFilters"));

            if (btnSearch.Attributes["caption"] == null)
                btnSearch.SetProperty("caption", "");

            XmlNode btnClose = clonedContainerTable.SelectSingleNode(string.Format(@".//action[@controlName=""{0}""]", "OnDemandFiltersCloseButton"));
            // The close button runs CloseFilters, which hides the dialog and leaves the filter
            // variables unchanged.
            btnClose.SetProperty("onClickEvent", this.GetEventNameFromId("CloseFilters"));

            if (btnClose.Attributes["caption"] == null)
                btnClose.SetProperty("caption", "");


            return clonedContainerTable.OuterXml;
        }

        private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
        {
            // Fixed-position mode uses the template without renaming the container, adds no canvas
            // items or modal background, and wires only the search button.
            XmlNode clonedTopFiltersContainerTable = layoutRoot.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", "TopFiltersContainerTable")).Clone() as XmlNode;

            XmlNode innerTable = clonedTopFiltersContainerTable.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", "TopFiltersInnerTable")).ParentNode;
            innerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(
                this.ResponsiveSizes, s, layoutRoot,
                this, this.GetControlNameFromId("FiltersTable"));

            XmlNode btnSearch = clonedTopFiltersContainerTable.SelectSingleNode(string.Format(@".//action[@controlName=""{0}""]", "TopFiltersSearchButton"));
            btnSearch.SetProperty("onClickEvent", this.GetEventNameFromId("RefreshFilters"));

            return clonedTopFiltersContainerTable.OuterXml;
        }

        /// <summary>
        /// Get the cells to be included in the Layout Custom Editor.
        /// </summary>
        public string[][] GetRowsCells()
        {

            return SDLayoutHelper.GetRowsCells(this);
        }


        /// <summary>
        /// Generates the Modal Tap event
        /// </summary>
        [BaseDesignerNodeMethodImplementer("ModalTap")]
        public string GenerateModalTapEvent()
        {
            // Only on-demand mode has a modal background, so other modes return null. Tapping the
            // background does the same as Close: edits held in the temporary variables are not
            // copied back.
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

        /// <summary>
        /// Generates the Show Filters event
        /// </summary>
        [BaseDesignerNodeMethodImplementer("ShowFilters")]
        public string GenerateShowFiltersEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Composite");

                // Copying the current values into temporaries lets the dialog edit the temporaries
                // only. Since only Refresh copies them back, closing the dialog keeps the previous
                // filter values.
                foreach (FilterNode x in base.GetChildrenByType<FilterNode>())
                {
                    sb.AppendLine("&" + x.GetVariableNameFromId("TempFilterVariable") + " = &" + x.GetVariableNameFromId("FilterVariable"));
                }

                sb.AppendLine(string.Format("{0}.Visible = True", this.GetControlNameFromId("ModalBackground")));
                sb.AppendLine(string.Format("{0}.Visible = True", this.GetControlNameFromId("FiltersContainerTable")));
                sb.AppendLine("EndComposite");
                return sb.ToString();
            }
            return null;
        }

        /// <summary>
        /// Generates the Close Filters event
        /// </summary>
        [BaseDesignerNodeMethodImplementer("CloseFilters")]
        public string GenerateCloseFiltersEvent()
        {
            // Hides the same two controls as the ModalTap handler and, like it, leaves the filter
            // variables untouched.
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

        /// <summary>
        /// Generates the event which refreshes the filtered rows.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("RefreshFilters")]
        public string GenerateRefreshFiltersEvent()
        {
            // Fixed-position mode only runs Refresh. On-demand mode first hides the dialog and
            // copies each temporary back into its filter variable, so the refresh sees the edited
            // values.
            if (this.VisualizationMode != VisualizationModeEnum.Native)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Composite");

                if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
                {
                    sb.AppendLine(this.GetControlNameFromId("ModalBackground") + ".Visible = False");
                    sb.AppendLine(this.GetControlNameFromId("FiltersContainerTable") + ".Visible = False");

                    foreach (FilterNode x in base.GetChildrenByType<FilterNode>())
                    {
                        sb.AppendLine("&" + x.GetVariableNameFromId("FilterVariable") + " = &" + x.GetVariableNameFromId("TempFilterVariable"));
                    }
                }

                sb.AppendLine("Refresh");
                sb.AppendLine("EndComposite");
                return sb.ToString();
            }

            return null;
        }

        // Returns null for every method definition, whichever handler is asked about.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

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
