/*
 * Turns a group of filter child nodes into panel layout XML and generated event code, following
 * the node's VisualizationMode. Native mode produces neither: GetLayout throws and every event
 * generator returns null. FixedPosition clones a template table from the layout root, fills it
 * with the filters table and wires its search button to RefreshFilters. OnDemand builds a filters
 * canvas over a full-size modal background, and its events work through temp variables.
 * ShowFilters copies each filter value into its temp variable, RefreshFilters copies the temps
 * back before refreshing, and CloseFilters or a background tap only hide the panel, so unsaved
 * edits are dropped.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Tasks.Status;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using GarmeLin.WorkWithDevices.StandardTopLevel;
using LanviRa.Resources;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // The ids passed to GetControlNameFromId and GetEventNameFromId below match the first
    // arguments of these entries. Each name pattern embeds {InternalName}, which lets two Filters
    // nodes in one panel produce different control and event names.
    [NodeDefinition("Filters", false, @"LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
    [ControlDef("GridFilterInner", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "GridFilterInner_{InternalName}", false)]
    [ControlDef("FiltersContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "FiltersContainerTable_{InternalName}", false)]
    [ControlDef("RefeshFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "RefeshFilters_{InternalName}", false)]
    [ControlDef("ModalBackground", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "ModalBackground_{InternalName}", false)]
    [ControlDef("ShowFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "ShowFilters_{InternalName}", false)]
    [ControlDef("CloseFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "CloseFilters_{InternalName}", false)]
    [ControlDef("FiltersTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "FiltersTable_{InternalName}", false)]

    [MethodDef("ShowFilters", MethodType_Enum.All, MethodVisibilityType_Enum.Private, "'E_ShowFilters_{InternalName}'", false)]
    [MethodDef("CloseFilters", MethodType_Enum.All, MethodVisibilityType_Enum.Private, "'E_CloseFilters_{InternalName}'", false)]
    [MethodDef("RefreshFilters", MethodType_Enum.All, MethodVisibilityType_Enum.Private, "'E_RefreshFilters_{InternalName}'", false)]
    [MethodDef("ModalTap", MethodType_Enum.All, MethodVisibilityType_Enum.Private, "ModalBackground_{InternalName}.Tap", false)]
    public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
    {
        #region
        // Selects which path GetLayout, validation and the event generators take; the default
        // comes from the designer settings through GetDefaultValue.
        [BaseDesignerNodeDefaultValueResolverAttribute("")]
        [NodePropertyDefinition]
        public VisualizationModeEnum VisualizationMode
        {
            get
            {
                return GetPropertyValue <VisualizationModeEnum>("VisualizationMode");
            }
            set
            {
                this.SetPropertyValue("VisualizationMode", value);
            }
        }

        // Passed to SDLayoutHelper when the inner filters table is built for each layout size;
        // IsVisibleProperty hides it in Native mode, where no layout is generated.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return GetPropertyValue <ResponsiveSizes>("ResponsiveSizes");
            }
            set
            {
                this.SetPropertyValue("ResponsiveSizes", value);
            }
        }
        #endregion

        #region IIsVisibleProperty implementation
        // Only this one property and mode combination is hidden; every other property name gives
        // true, and propertyBag is not read.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // ResponsiveSizes is hidden when the filters are rendered natively.
            if (propertyName == "ResponsiveSizes" && VisualizationMode == VisualizationModeEnum.Native)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region IGetDefaultValue implementation
        // Returns true only when a default was produced; an unknown property name, or a helper
        // returning null, leaves value null and gives false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            if (propertyName == "VisualizationMode")
            {
                // The single-filter setting is used as it is, while the multiple-filter setting
                // below is a name parsed into the enum, so Enum.Parse throws if that setting holds
                // an unknown name.
                value = (FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).SingleFilterDefaultVisualization;
                // Counts all children. With 0 or 1 child the single-filter default stays; with 2
                // or more the multiple-filter default replaces it.
                if (Children.Count > 1)
                {
                    value = Enum.Parse(typeof(VisualizationModeEnum), (FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).MultipleFilterDefaultVisualization);
                }
            }
            else if (propertyName == "ResponsiveSizes")
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            return value != null;
        }
        #endregion

        #region InternalValidation
        /// <summary>
        /// Non-native filters must be received in the parm rule, and it is only possible to have one native filter.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            // A missing variable only adds a warning and never makes this method return false; the
            // return value depends solely on the Native check below.
            if ((VisualizationMode != VisualizationModeEnum.Native) && (Children.Count > 0))
            {
                SDPanel kbObject = FormDesignerPart.KBObject as SDPanel;
                // A missing object, rules part or Source leaves rules null for the check below.
                // The comparison is case-insensitive because both
                // the rules and the variable names are upper-cased.
                VirtualRulesPart rulesPart = kbObject == null ? null : kbObject.Parts.Get<VirtualRulesPart>();
                string rules = (rulesPart == null || rulesPart.Source == null) ? null : rulesPart.Source.ToUpper();

                // The test looks for each child's filter variable as an "&NAME" substring of the
                // rules. When the rules could not be read, every non-native node with children
                // gets the warning.
                if (rules == null || Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
                {
                    output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm,
                        MessageLevel.Warning,
                        new[] {
                            new UrlPosition("http://wiki.tools.example/servlet/hwikibypageid?20773", Messages.MoreInformation)
                        }));
                }
            }

            // The only failing case is a Native node with two or more children, which is reported
            // as an error.
            if ((VisualizationMode == VisualizationModeEnum.Native) && (Children.Count > 1))
            {
                output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative,
                    MessageLevel.Error,
                    new[] {
                        new UrlPosition("http://wiki.tools.example/servlet/hwikibypageid?20774", Messages.MoreInformation)
                    }));
                return false;
            }
            else
            {
                return true;
            }
        }
        #endregion

        #region ISDLayoutGenerator implementation
        // Native filters have no panel layout of their own, so asking for one is an error; a mode
        // this switch does not know also throws rather than returning empty layout.
        public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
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

        #region Layout for OnDemand grids

        /// <summary>
        /// Gets the canvas items for the filters panel and its modal background.
        /// </summary>
        private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
        {
            // The result holds two sibling canvas items, the filters panel and the modal
            // background, so a wrapper element keeps it a single XML fragment.
            StringBuilder layout = new StringBuilder();
            layout.Append("<dummy>");

            XmlDocument rowsLayout = new XmlDocument();
            rowsLayout.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));

            // heightAssigned starts true, so a table with no rows yields height 0 and a "0dip"
            // canvas height.
            int height = 0;
            bool heightAssigned = true;

            Regex regex = new Regex(@"(\d+)dip");

            // Adds up the row heights. Rows of "40dip" and "60dip" give 100. A row with no
            // rowHeight, or one without a number before "dip" such as "50%", stops the sum and
            // makes the canvas fall back to "100%".
            foreach (XmlNode row in rowsLayout.SelectNodes("./table/row"))
            {
                string cellheight = row.Attributes["rowHeight"] == null ? null : (string)row.Attributes["rowHeight"].Value;
                if (cellheight == null || !regex.IsMatch(cellheight))
                {
                    heightAssigned = false;
                    break;
                }
                height += Int32.Parse(regex.Matches(cellheight)[0].Groups[1].Value);
            }

            string left, width, right, top, canvasHeight, bottom;
            int zOrder;
            // The canvas position comes from the template's wrapper around
            // OnDemandFiltersContainerTable, with the summed height used only when the template
            // height is "0dip".
            GetCanvasItemSize(heightAssigned, height, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);
            layout.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
            layout.Append(rowsLayout.OuterXml);
            layout.Append(SDLayoutHelper.EndCanvasItem());

            // The background canvas covers the whole panel at zOrder 2, one below the default of 3
            // that GetCanvasItemSize gives the filters canvas when the template sets none.
            layout.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
            // The ModalBackground control is the one that the ShowFilters, CloseFilters, ModalTap
            // and RefreshFilters events toggle; its class is read from the designer settings.
            layout.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"), new ClassType(this.FormDesignerPart.Model, (this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true, null));
            layout.Append(SDLayoutHelper.EndTable());
            layout.Append(SDLayoutHelper.EndCanvasItem());
            layout.Append("</dummy>");

            return layout.ToString();
        }

        /// <summary>
        /// Gets the position and size of the canvas item that holds the filters.
        /// </summary>
        private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
        {
            // Requires the layout root to contain a table named OnDemandFiltersContainerTable;
            // without it SelectSingleNode returns null and the ParentNode access throws.
            XmlNode layoutOnDemandFiltersTable = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;
            // For example height 100 with heightAssigned true gives "100dip"; heightAssigned false
            // gives "100%".
            string responsiveCanvasHeight = heightAssigned ? String.Format("{0}dip", height) : "100%";
            canvasHeight = layoutOnDemandFiltersTable.Attributes["userHeight"] != null ? (string)layoutOnDemandFiltersTable.Attributes["userHeight"].Value : null;
            // Only the exact value "0dip" is replaced. A missing userHeight stays null, and any
            // other explicit height is kept.
            if (canvasHeight == "0dip")
            {
                canvasHeight = responsiveCanvasHeight;
            }

            // Each missing position attribute leaves its out value null.
            left = layoutOnDemandFiltersTable.Attributes["userLeft"] != null ? (string)layoutOnDemandFiltersTable.Attributes["userLeft"].Value : null;
            width = layoutOnDemandFiltersTable.Attributes["userWidth"] != null ? (string)layoutOnDemandFiltersTable.Attributes["userWidth"].Value : null;
            right = layoutOnDemandFiltersTable.Attributes["userRight"] != null ? (string)layoutOnDemandFiltersTable.Attributes["userRight"].Value : null;
            top = layoutOnDemandFiltersTable.Attributes["userTop"] != null ? (string)layoutOnDemandFiltersTable.Attributes["userTop"].Value : null;
            bottom = layoutOnDemandFiltersTable.Attributes["userBottom"] != null ? (string)layoutOnDemandFiltersTable.Attributes["userBottom"].Value : null;
            // A missing zOrder defaults to 3; a zOrder that is not an integer makes Int32.Parse
            // throw.
            zOrder = layoutOnDemandFiltersTable.Attributes["zOrder"] != null ? Int32.Parse((string)layoutOnDemandFiltersTable.Attributes["zOrder"].Value) : 3;
        }

        /// <summary>
        /// Gets the layout for the multi-row sub-element of Filters when VisualizationMode = OnDemand.
        /// </summary>
        private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
        {
            // Clones the template so layoutRoot is left unchanged for other nodes and sizes. It is
            // renamed to this node's FiltersContainerTable so the generated Visible statements
            // target it.
            XmlNode layoutOnDemandFiltersTable = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();
            layoutOnDemandFiltersTable.Attributes["controlName"].Value = GetControlNameFromId("FiltersContainerTable");

            XmlNode layoutOnDemandFiltersInnerTable = layoutOnDemandFiltersTable.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
            // The parent of the template inner table has its content replaced by this node's
            // filters table generated for size s.
            layoutOnDemandFiltersInnerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null);
            // A height on the generated table is copied as rowHeight onto the enclosing element,
            // which is what GetLayoutForOnDemandFilters later sums to size the canvas.
            if (layoutOnDemandFiltersInnerTable.FirstChild.Attributes["height"] != null && layoutOnDemandFiltersInnerTable.FirstChild.Attributes["height"].Value != null)
            {
                SDLayoutHelper.SetProperty(layoutOnDemandFiltersInnerTable.ParentNode, "rowHeight", layoutOnDemandFiltersInnerTable.FirstChild.Attributes["height"].Value);
            }

            // The template must contain the search button action, or SetProperty receives null.
            // Clicking it runs RefreshFilters, which copies the temp values back and refreshes.
            XmlNode searchButton = layoutOnDemandFiltersTable.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
            SDLayoutHelper.SetProperty(searchButton, "onClickEvent", GetEventNameFromId("RefreshFilters"));
            // An explicit empty caption is written only when the template gives none; an existing
            // caption is kept.
            if (searchButton.Attributes["caption"] == null)
            {
                SDLayoutHelper.SetProperty(searchButton, "caption", "");
            }

            // The close button runs CloseFilters, which hides the panel without copying temp
            // values back.
            XmlNode closeButton = layoutOnDemandFiltersTable.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
            SDLayoutHelper.SetProperty(closeButton, "onClickEvent", GetEventNameFromId("CloseFilters"));
            if (closeButton.Attributes["caption"] == null)
            {
                SDLayoutHelper.SetProperty(closeButton, "caption", "");
            }

            return layoutOnDemandFiltersTable.OuterXml;
        }

        #endregion

        #region Layout for non-grid filters

        /// <summary>
        /// Gets the layout for the Filters sub-element when VisualizationMode = FixedPosition.
        /// </summary>
        private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
        {
            // Unlike the OnDemand path, the cloned container keeps its template controlName, and
            // there is no close button or row-height handling. Only the search button is wired.
            XmlNode layoutOnTopFiltersContainerTable = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();
            XmlNode layoutOnTopFiltersInnerTable = layoutOnTopFiltersContainerTable.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;
            layoutOnTopFiltersInnerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null);
            XmlNode searchButton = layoutOnTopFiltersContainerTable.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
            SDLayoutHelper.SetProperty(searchButton, "onClickEvent", GetEventNameFromId("RefreshFilters"));
            return layoutOnTopFiltersContainerTable.OuterXml;
        }
        #endregion
        #endregion

        #region IGetRowsCells implementation
        // Row and cell data for this node are computed entirely by SDLayoutHelper.
        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }
        #endregion

        #region IMethodsGenerator

        // Tapping the modal background does the same as CloseFilters: both controls are hidden and
        // temp variables are not copied back. Other modes produce no code.
        [BaseDesignerNodeMethodImplementer("ModalTap")]
        public string GenerateModalTapEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {

                // The statements are wrapped in a Composite block so they run as one action.
                StringBuilder msResult = new StringBuilder();
                msResult.AppendLine("Composite");
                msResult.AppendLine(String.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
                msResult.AppendLine(String.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
                msResult.AppendLine("EndComposite");
                return msResult.ToString();
            }
            else
            {
                return null;
            }
        }

        // Copies each filter variable into its temp variable before showing the panel, so edits in
        // the panel change only the temps until RefreshFilters applies them.
        [BaseDesignerNodeMethodImplementer("ShowFilters")]
        public string GenerateShowFiltersEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder msResult = new StringBuilder();
                msResult.AppendLine("Composite");

                // Only children of type FilterNode take part; other child types are skipped.
                foreach (FilterNode filter in GetChildrenByType<FilterNode>())
                {
                    msResult.AppendLine(String.Format("&{0} = &{1}", filter.GetVariableNameFromId("TempFilterVariable"), filter.GetVariableNameFromId("FilterVariable")));
                }

                msResult.AppendLine(String.Format("{0}.Visible = True", GetControlNameFromId("ModalBackground")));
                msResult.AppendLine(String.Format("{0}.Visible = True", GetControlNameFromId("FiltersContainerTable")));
                msResult.AppendLine("EndComposite");

                return msResult.ToString();
            }
            else
            {
                return null;
            }
        }

        // Hides the panel and discards pending edits, because the next ShowFilters copies the real
        // filter values into the temps again.
        [BaseDesignerNodeMethodImplementer("CloseFilters")]
        public string GenerateCloseFiltersEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder msResult = new StringBuilder();
                msResult.AppendLine("Composite");
                msResult.AppendLine(String.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
                msResult.AppendLine(String.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
                msResult.AppendLine("EndComposite");
                return msResult.ToString();
            }
            else
            {
                return null;
            }
        }

        // FixedPosition filters edit the filter variables directly, so only Refresh is emitted.
        // OnDemand hides the panel and copies every temp back first; for one filter the output is
        // Composite, two Visible = False lines, &Filter = &Temp, Refresh and EndComposite.
        [BaseDesignerNodeMethodImplementer("RefreshFilters")]
        public string GenerateRefreshFiltersEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.Native)
            {
                return null;
            }

            StringBuilder msResult = new StringBuilder();
            msResult.AppendLine("Composite");
            // The copy has to come before Refresh so the refresh sees the values the user entered
            // in the panel.
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                msResult.AppendLine(GetControlNameFromId("ModalBackground") + ".Visible = False");
                msResult.AppendLine(GetControlNameFromId("FiltersContainerTable") + ".Visible = False");

                foreach (FilterNode filter in GetChildrenByType<FilterNode>())
                {
                    msResult.AppendLine(String.Format("&{0} = &{1}", filter.GetVariableNameFromId("FilterVariable"), filter.GetVariableNameFromId("TempFilterVariable")));
                }
            }

            msResult.AppendLine("Refresh");
            msResult.AppendLine("EndComposite");

            return msResult.ToString();
        }

        // No generated event takes parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Parameters edited by the user are not kept for these methods.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }
        #endregion

        #region IDesignerNodeHelp
        // The help page is a fixed id, whatever the visualization mode.
        public override int GetHelpPageId()
        {
            return 20000;
        }
        #endregion
    }
}
