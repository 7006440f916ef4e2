/*
 * Turns a group of filter child nodes into panel layout XML and event code, with the output chosen
 * by the node's visualization mode. The mode's default comes from designer settings and depends on
 * how many children there are. The mode also decides whether ResponsiveSizes is shown, and
 * validation checks it. GetLayout copies a template container from the layout root and fills its
 * inner table with the children's cells; the on-demand branch also wires the buttons, measures the
 * rows and adds a full-size modal background. The generated event bodies share control names built
 * from the node's internal name. In on-demand mode the user edits temporary variables: showing the
 * filters copies the real values into them, and refreshing copies them back.
 */
using System;
using System.Text;
using System.Xml;
using Artech.Architecture.UI.Framework.Services.Common;
using Artech.Architecture.UI.Framework.Services.BL.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Location;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Architecture.BL.Framework.Helpers;
using Artech.Common;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Properties;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Support;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using System.Linq;
using Artech.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Common.Controls;
using Artech.Common.Wizards;
using Artech.Common.UI;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Each ControlDef and MethodDef pairs an id with a name pattern that contains {InternalName}.
    /// The ids passed to GetControlNameFromId and GetEventNameFromId below are the ones declared
    /// here, so renaming an id means changing both places.
    /// </summary>
    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [ControlDef(ToControlId: "ModalBackground", name: "ModalBackground_{InternalName}")]
    [ControlDef(ToControlId: "GridFilterInner", name: "GridFilterInner_{InternalName}")]
    [ControlDef(ToControlId: "FiltersContainerTable", name: "FiltersContainerTable_{InternalName}")]
    [ControlDef(ToControlId: "FiltersTable", name: "FiltersTable_{InternalName}")]
    [ControlDef(ToControlId: "ShowFilters", name: "ShowFilters_{InternalName}")]
    [ControlDef(ToControlId: "RefeshFilters", name: "RefeshFilters_{InternalName}")]
    [ControlDef(ToControlId: "CloseFilters", name: "CloseFilters_{InternalName}")]
    [MethodDef(ToMethodId: "ModalTap", name: "ModalBackground_{InternalName}.Tap")]
    [MethodDef(ToMethodId: "ShowFilters", name: "'E_ShowFilters_{InternalName}'")]
    [MethodDef(ToMethodId: "RefreshFilters", name: "'E_RefreshFilters_{InternalName}'")]
    [MethodDef(ToMethodId: "CloseFilters", name: "'E_CloseFilters_{InternalName}'")]

    public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
    {
        /// <summary>
        /// Selects which layout and event code the node produces. When no value is stored, the
        /// default comes from GetDefaultValue.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        public VisualizationModeEnum VisualizationMode
        {
            get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
            set { SetPropertyValue("VisualizationMode", value); }
        }

        /// <summary>
        /// Only used to build the generated filters table; IsVisibleProperty hides it in Native
        /// mode.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Only ResponsiveSizes can ever be hidden, and only when the mode is Native; every
            // other property name returns true.
            return propertyName != "ResponsiveSizes" || VisualizationMode != VisualizationModeEnum.Native;
        }

        /// <summary>
        /// Returns true only when a default was produced. Any property name other than the two
        /// handled here gets null and false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "VisualizationMode")
            {
                // The count is taken when the default is requested. For example, three children
                // use MultipleFilterDefaultVisualization and one or zero use
                // SingleFilterDefaultVisualization. The multiple setting is a string, so
                // Enum.Parse throws if it does not name a VisualizationModeEnum member.
                if (Children.Count >= 2)
                {
                    value = Enum.Parse(typeof(VisualizationModeEnum), ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).MultipleFilterDefaultVisualization);
                }
                else
                    value = ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).SingleFilterDefaultVisualization;
            }
            else if (propertyName == "ResponsiveSizes")
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            else
                value = null;


            // The result follows the value, so a default that resolves to null reports that no
            // default exists.
            return value != null;
        }

        /// <summary>
        /// More than one child in Native mode is a blocking error. In the other modes a missing
        /// parameter produces only a warning, and the method still returns true.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (Children.Count > 1 && VisualizationMode == VisualizationModeEnum.Native)
            {
                output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.Error, new UrlPosition("http://help.example/docs/servlet/hwikibypageid?20774", Messages.MoreInformation)));
                return false;
            }

            if (Children.Count > 0 && VisualizationMode != VisualizationModeEnum.Native)
            {
                var part = this.FormDesignerPart.KBObject as SDPanel;
                var rules = part.Parts.Get<VirtualRulesPart>().Source.ToUpper();
                // Uses a substring test on the uppercased rules source. Each child's
                // FilterVariable name, prefixed with "&", must appear somewhere in the
                // VirtualRulesPart, or the warning is added once for the whole node.
                if (Children.Any(child => !rules.Contains("&" + ((BaseDesignerNode)child).GetVariableNameFromId("FilterVariable").ToUpper())))
                    output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Warning, new UrlPosition("http://help.example/docs/servlet/hwikibypageid?20773", Messages.MoreInformation)));
            }
            return true;
        }

        public override int GetHelpPageId()
        {
            return 20000;
        }

        /// <summary>
        /// Native and any unrecognised mode both throw, so callers must only ask for a layout in
        /// FixedPosition or OnDemand mode.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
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

        /// <summary>
        /// Builds two sibling canvas items, the filters container and a modal background, and wraps
        /// them in a dummy element so the returned string has a single root.
        /// </summary>
        private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
        {

            StringBuilder layout = new StringBuilder();
            layout.Append("<dummy>");

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));

            // Adds up the dip heights of the container's direct rows. For example, rows of "40dip"
            // and "60dip" give 100. heightAssigned turns false and the loop stops at the first row
            // that has no rowHeight or whose value has no digits followed by "dip", such as "50%".
            // With no rows the height stays 0 and the flag stays true.
            int height = 0;
            bool heightAssigned = true;
            Regex dipRegex = new Regex("(\\d+)dip");
            foreach (XmlNode child in doc.SelectNodes("./table/row"))
            {
                var rowHeightAttribute = child.Attributes["rowHeight"];
                string rowHeight = rowHeightAttribute != null ? rowHeightAttribute.Value : null;
                if (rowHeight != null && dipRegex.IsMatch(rowHeight))
                {
                    height += int.Parse(dipRegex.Matches(rowHeight)[0].Groups[1].Value);
                }
                else
                {
                    heightAssigned = false;
                    break;
                }
            }

            string left, width, right, top, canvasHeight, bottom;
            int zOrder;
            // Position, size and z-order come from the template's canvas item, with the measured
            // height standing in for a "0dip" height.
            GetCanvasItemSize(heightAssigned, height, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);
            layout.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
            layout.Append(doc.OuterXml);
            layout.Append(SDLayoutHelper.EndCanvasItem());

            // The background item spans the whole canvas with z-order 2, while the filters item
            // defaults to 3 when the template gives none. Its table takes its class from the
            // ModalBackgroundClass designer setting.
            layout.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
            layout.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"),
                                                    new ClassType(FormDesignerPart.Model, ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).ModalBackgroundClass.ToString()),
                                                    false, InvisibleModeEnum.CollapseSpace, true, null));
            layout.Append(SDLayoutHelper.EndTable());
            layout.Append(SDLayoutHelper.EndCanvasItem());
            layout.Append("</dummy>");

            return layout.ToString();
        }

        /// <summary>
        /// Reads the attributes of the element that holds the template container table in the
        /// original layout root, not the renamed clone. Any missing position attribute comes back
        /// as null.
        /// </summary>
        private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
        {
            XmlNode table = (XmlNode)layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;
            left = table.Attributes["userLeft"]?.Value;
            width = table.Attributes["userWidth"]?.Value;
            right = table.Attributes["userRight"]?.Value;
            top = table.Attributes["userTop"]?.Value;
            bottom = table.Attributes["userBottom"]?.Value;

            // A missing zOrder falls back to 3; a value that is present but not an integer makes
            // int.Parse throw.
            zOrder = table.Attributes["zOrder"] != null ? int.Parse(table.Attributes["zOrder"].Value) : 3;

            var userheight = table.Attributes["userHeight"] != null ? table.Attributes["userHeight"].Value : null;
            // Percentages and non-dip values pass through unchanged, and so do dip values other
            // than "0dip". "0dip" becomes the summed row height when every row was measured, for
            // example "100dip" from rows of 40 and 60, and "100%" otherwise.
            if (userheight == null)
                canvasHeight = null;
            else if (userheight.Contains("%"))
                canvasHeight = userheight;
            else if (userheight.Contains("dip"))
                canvasHeight = userheight == "0dip" ? (heightAssigned ? string.Format("{0}dip", height) : "100%") : userheight;
            else
                canvasHeight = userheight;
        }

        /// <summary>
        /// Works on a deep clone, so the shared layout root stays unchanged for other nodes and
        /// sizes. The clone is renamed to this node's FiltersContainerTable control name, which is
        /// the name the show, close and tap events toggle.
        /// </summary>
        private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode outerFiltersContainer = (XmlNode)layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();
            outerFiltersContainer.Attributes["controlName"].Value = GetControlNameFromId("FiltersContainerTable");

            // The element that holds the template's inner table has its whole content replaced by
            // the table generated from this node's children for the requested layout size.
            XmlNode filtersTable = (XmlNode)outerFiltersContainer.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;

            filtersTable.InnerXml = (SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot,
                                                                     this,
                                                                     GetControlNameFromId("FiltersTable"),
                                                                     null,
                                                                     (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));

            // Copies the generated table's height onto the element above its holder as rowHeight,
            // which gives the height-summing loop in GetLayoutForOnDemandFilters a value to read.
            if (filtersTable.FirstChild.Attributes["height"] != null && filtersTable.FirstChild.Attributes["height"].Value != null)
            {
                SDLayoutHelper.SetProperty(filtersTable.ParentNode, "rowHeight", filtersTable.FirstChild.Attributes["height"].Value);
            }


            // The search button raises this node's RefreshFilters event. A missing caption is set
            // to an empty string rather than being left absent.
            XmlNode searchButton = (XmlNode)outerFiltersContainer.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
            SDLayoutHelper.SetProperty(searchButton, "onClickEvent", GetEventNameFromId("RefreshFilters"));
            if (searchButton.Attributes["caption"] == null)
                SDLayoutHelper.SetProperty(searchButton, "caption", "");

            // The close button raises CloseFilters and gets the same caption defaulting.
            XmlNode closeButton = (XmlNode)outerFiltersContainer.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
            SDLayoutHelper.SetProperty(closeButton, "onClickEvent", GetEventNameFromId("CloseFilters"));
            if (closeButton.Attributes["caption"] == null)
                SDLayoutHelper.SetProperty(closeButton, "caption", "");

            return outerFiltersContainer.OuterXml;
        }

        /// <summary>
        /// Fixed-position filters use their own template. The container keeps its template control
        /// name, there is no canvas wrapping or row measuring, and only the search button is wired.
        /// </summary>
        private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode outerLayout = (XmlNode)layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();

            var innerTable = (XmlNode)outerLayout.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;
            innerTable.InnerXml = (SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this,
                                                                     GetControlNameFromId("FiltersTable"),
                                                                     null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));


            XmlNode searchButton = (XmlNode)outerLayout.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
            SDLayoutHelper.SetProperty(searchButton, "onClickEvent", GetEventNameFromId("RefreshFilters"));

            return outerLayout.OuterXml;
        }


        /// <summary>
        /// Delegates to the shared helper, which works from this node's children.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        #region IMethodsGenerator Members

        /// <summary>
        /// Hides the same two controls as the close event and copies no variables. Temporary edits
        /// are therefore dropped and are set again from the real values on the next show. Returns
        /// null outside OnDemand mode.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("ModalTap")]
        public string GenerateModalTapEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder ret = new StringBuilder();
                ret.AppendLine("Composite");
                ret.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
                ret.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
                ret.AppendLine("EndComposite");

                return ret.ToString();
            }
            else
                return null;

        }


        /// <summary>
        /// Before showing the modal, copies each FilterNode child's FilterVariable into its
        /// TempFilterVariable, for example "&amp;TempX = &amp;X". The modal then edits the copies,
        /// and closing without refreshing leaves the real filters untouched. Children that are not
        /// FilterNode get no line.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("ShowFilters")]
        public string GenerateShowFiltersEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                // Temporal filter initialization
                StringBuilder ret = new StringBuilder();

                ret.AppendLine("Composite");
                foreach (FilterNode filter in this.GetChildrenByType<FilterNode>())
                {
                    ret.AppendLine(string.Format("&{0} = &{1}", filter.GetVariableNameFromId("TempFilterVariable"), filter.GetVariableNameFromId("FilterVariable")));
                }
                ret.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("ModalBackground")));
                ret.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("FiltersContainerTable")));
                ret.AppendLine("EndComposite");

                return ret.ToString();
            }
            else
                return null;
        }


        /// <summary>
        /// Hides the background and the container without copying, so pending edits in the
        /// temporary variables are not applied. Returns null outside OnDemand mode.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("CloseFilters")]
        public string GenerateCloseFiltersEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder ret = new StringBuilder();

                ret.AppendLine("Composite");
                ret.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
                ret.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
                ret.AppendLine("EndComposite");

                return ret.ToString();
            }
            else
                return null;
        }

        /// <summary>
        /// Returns null only for Native. In FixedPosition the body is just "Refresh" inside
        /// Composite. In OnDemand it first hides the modal, then copies each TempFilterVariable
        /// back into FilterVariable, the reverse of the show event, so the refresh runs with the
        /// edited values.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("RefreshFilters")]
        public string GenerateRefreshFiltersEvent()
        {
            if (VisualizationMode != VisualizationModeEnum.Native)
            {

                StringBuilder ret = new StringBuilder();

                ret.AppendLine("Composite");
                if (VisualizationMode == VisualizationModeEnum.OnDemand)
                {
                    ret.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
                    ret.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
                    foreach (FilterNode filter in this.GetChildrenByType<FilterNode>())
                    {
                        ret.AppendLine(string.Format("&{0} = &{1}", filter.GetVariableNameFromId("FilterVariable"), filter.GetVariableNameFromId("TempFilterVariable")));
                    }
                }
                ret.AppendLine("Refresh");
                ret.AppendLine("EndComposite");

                return ret.ToString();
            }
            else
                return null;
        }

        /// <summary>
        /// Every method of this node is generated without parameters, whatever MethodDefAttribute
        /// is passed.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returns false for every method, independent of methodDef.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion

    }
}
