/*
 * Acts as the designer node for a panel's filters section, whose VisualizationMode property
 * decides how everything else behaves. Defaults for its two properties come from the panel
 * designer settings. Validation checks the filter variables against the panel rules. GetLayout
 * clones a template table from the layout root, fills it with this node's layout table and wires
 * its buttons to the filter events. The event generators emit statement blocks for those buttons:
 * in OnDemand mode, ShowFilters copies each filter variable into a temp variable and
 * RefreshFilters copies the temps back before refreshing, so edits only take effect on refresh and
 * CloseFilters or ModalTap discard them.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using GarmeLin.WorkWithDevices.Parts;
using GarmeLin.WorkWithDevices.Objects;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // The ids passed below to GetControlNameFromId and GetEventNameFromId, such as
    // ModalBackground, FiltersContainerTable, FiltersTable, RefreshFilters, CloseFilters and
    // ShowFilters, are declared here, each with a name template containing {InternalName}.
    [ControlDef("CloseFilters", ControlType_Enum.Action, ControlVisibilityType_Enum.DesignTimeVisible, "CloseFilters_{InternalName}", false)]
    [ControlDef("ShowFilters", ControlType_Enum.Action, ControlVisibilityType_Enum.DesignTimeVisible, "ShowFilters_{InternalName}", false)]
    [ControlDef("GridFilterInner", ControlType_Enum.Action, ControlVisibilityType_Enum.DesignTimeVisible, "GridFilterInner_{InternalName}", false)]
    [ControlDef("RefeshFilters", ControlType_Enum.Action, ControlVisibilityType_Enum.DesignTimeVisible, "RefeshFilters_{InternalName}", false)]
    [ControlDef("ModalBackground", ControlType_Enum.Action, ControlVisibilityType_Enum.DesignTimeVisible, "ModalBackground_{InternalName}", false)]
    [ControlDef("FiltersContainerTable", ControlType_Enum.Action, ControlVisibilityType_Enum.DesignTimeVisible, "FiltersContainerTable_{InternalName}", false)]
    [MethodDef("ModalTap", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.DesignTimeVisible, "ModalBackground_{InternalName}.Tap", false)]
    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [ControlDef("FiltersTable", ControlType_Enum.Action, ControlVisibilityType_Enum.DesignTimeVisible, "FiltersTable_{InternalName}", false)]
    [MethodDef("RefreshFilters", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.DesignTimeVisible, "'E_RefreshFilters_{InternalName}'", false)]
    [MethodDef("CloseFilters", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.DesignTimeVisible, "'E_CloseFilters_{InternalName}'", false)]
    [MethodDef("ShowFilters", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.DesignTimeVisible, "'E_ShowFilters_{InternalName}'", false)]
    public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
    {
        // Stored in the node's property bag; its default value comes from GetDefaultValue, and it
        // selects the layout branch and whether each event generator emits code.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public VisualizationModeEnum VisualizationMode
        {
            get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
            set { SetPropertyValue("VisualizationMode", value); }
        }

        // Default comes from GetDefaultValue; IsVisibleProperty hides this property while
        // VisualizationMode is Native.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }
        #region INodeIsVisibleProperty Members

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Only ResponsiveSizes in Native mode is hidden; every other property, and
            // ResponsiveSizes in FixedPosition or OnDemand, stays visible.
            return !(propertyName == "ResponsiveSizes" && VisualizationMode == VisualizationModeEnum.Native);
        }

        #endregion

        #region INodeGetDefaultValue Members

        // Returns true only for the two known property names, and only when the resolved default
        // is not null; any other name yields false with value set to null.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            bool success = true;
            value = null;
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                case "VisualizationMode":
                    // Zero or one child uses the single-filter default; for example, two filter
                    // children switch to the multiple-filter setting.
                    if (Children.Count < 2)
                    {
                        value = ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).SingleFilterDefaultVisualization;
                    }
                    else
                    {
                        // The multiple-filter setting is held as a string and parsed by enum
                        // member name, so Enum.Parse throws ArgumentException if it names no
                        // VisualizationModeEnum member.
                        value = Enum.Parse(typeof(VisualizationModeEnum), ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).MultipleFilterDefaultVisualization);
                    }
                    break;
                default:
                    success = false;
                    break;
            }

            // A known property whose setting resolves to null still reports false, so callers
            // never receive a null default.
            return success && value != null;
        }

        #endregion
        #region INodeValidateData Members

        // Two checks apply: non-native filters must have their variables in the panel rules, and
        // Native mode allows a single filter only.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (VisualizationMode != VisualizationModeEnum.Native && Children.Count > 0)
            {
                // Requires the part's object to be an SDPanel; otherwise panel is null and the
                // next line throws.
                SDPanel panel = FormDesignerPart.KBObject as SDPanel;
                // Upper-casing both the rules source and the variable name makes the containment
                // test case-insensitive.
                string rules = panel.Parts.Get<VirtualRulesPart>().Source.ToUpper();
                if (Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
                {
                    // One error is added however many children fail the check, and the method
                    // still returns true on this path.
                    output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Error, new UrlPosition(@"http://wiki.example/servlet/hwikibypageid?20773", Messages.MoreInformation)));
                }
            }
            // Although the message is a warning, this case alone makes validation return false.
            if (VisualizationMode == VisualizationModeEnum.Native && Children.Count > 1)
            {
                output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.Warning, new UrlPosition(@"http://wiki.example/servlet/hwikibypageid?20774", Messages.MoreInformation)));
                return false;
            }
            return true;
        }
        #endregion

        #region ISDLayoutGenerator Members

        // Native cannot be laid out and throws; FixedPosition and OnDemand each clone their own
        // template from layoutRoot; any other mode value throws as unknown.
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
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
                    throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
            }
        }

        // Wraps two canvas items in a <dummy> element so the result is one XML root: first the
        // filters container, sized from the template's container, then a full-canvas modal
        // background table.
        private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<dummy>");
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));
            int height = 0;
            bool heightAssigned = true;
            // Captures the digits before "dip", so a row height of "48dip" contributes 48.
            var rHeightInDip = new Regex(@"(\d+)dip");
            // The loaded document's root is the cloned container table, so this walks its rows.
            // Rows of 40dip and 60dip sum to 100, while a single row without a dip height stops
            // the sum and marks it unusable. With no rows the sum stays 0 and is still treated as
            // assigned.
            foreach (XmlNode row in doc.SelectNodes("./table/row"))
            {
                string rowHeight = (string)row.Attributes["rowHeight"]?.Value;
                if (rowHeight != null && rHeightInDip.IsMatch(rowHeight))
                {
                    // Only the first match in the attribute is used.
                    height += int.Parse(rHeightInDip.Matches(rowHeight)[0].Groups[1].Value);
                }
                else
                {
                    heightAssigned = false;
                    break;
                }
            }
            string left;
            string width;
            string canvasHeight;
            string right;
            string top;
            string bottom;
            int zOrder;
            // The summed height only matters when the template container's height is "0dip"; see
            // GetCanvasItemSize.
            GetCanvasItemSize(heightAssigned, height, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);
            sb.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
            sb.Append(doc.OuterXml);
            sb.Append(SDLayoutHelper.EndCanvasItem());
            // Spans the whole canvas at zOrder 2, below the default zOrder 3 of the filters
            // container, so the background sits behind the filters.
            sb.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
            sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"), new ClassType(FormDesignerPart.Model, ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true, null));
            sb.Append(SDLayoutHelper.EndTable());
            sb.Append(SDLayoutHelper.EndCanvasItem());
            sb.Append("</dummy>");
            return sb.ToString();
        }

        // Reads position attributes from the parent of the OnDemandFiltersContainerTable template
        // in layoutRoot; attributes that are absent come back as null strings.
        private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
        {
            canvasHeight = null;
            // SelectSingleNode returns null when the template table is absent, so this line then
            // throws NullReferenceException.
            var container = (XmlNode)(layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable"))).ParentNode;
            var containerHeight = container.Attributes["userHeight"]?.Value;
            if ((container.Attributes["userHeight"] != null))
            {
                if (containerHeight.Contains("%"))
                {
                    canvasHeight = containerHeight;
                }
                else if (containerHeight.Contains("dip") && containerHeight == "0dip")
                {
                    // For example, a "0dip" template height with rows summing to 100 gives
                    // "100dip", while an unsummable row gives "100%"; a percentage or any other
                    // explicit height is kept as is.
                    canvasHeight = (heightAssigned ? string.Format("{0}dip", height) : "100%");
                }
                else
                {
                    canvasHeight = containerHeight;
                }
            }
            left = (string)container.Attributes["userLeft"]?.Value;
            width= (string)container.Attributes["userWidth"]?.Value;
            right = (string)container.Attributes["userRight"]?.Value;
            top = (string)container.Attributes["userTop"]?.Value;
            bottom = (string)container.Attributes["userBottom"]?.Value;
            if ((container.Attributes["zOrder"] != null))
            {
                // int.Parse throws FormatException if the zOrder attribute is not an integer.
                zOrder = int.Parse(container.Attributes["zOrder"].Value);
            }
            else
            {
                // The default keeps the filters container above the modal background, which uses
                // zOrder 2.
                zOrder = 3;
            }
        }

        // Works on a clone so layoutRoot is not modified. It renames the container and replaces
        // the inner table's parent content with this node's responsive layout table. It then
        // copies the first cell's height to the row and points the search and close buttons at
        // this node's events.
        private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode clone = ((XmlNode)(layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")))).Clone();
            //nombre del control
            clone.Attributes["controlName"].Value = GetControlNameFromId("FiltersContainerTable");
            //inner table
            XmlNode inner = (XmlNode)(clone.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable"))).ParentNode;
            //layout table
            inner.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null, (((FormDesignerPart)FormDesignerPart).RootElement as SDForm).GetGridScrollHeightMap());

            //tema de la row de las Filters (la sacamos del outter table)
            if (inner.FirstChild.Attributes["height"] != null &&
                inner.FirstChild.Attributes["height"].Value != null)
                SDLayoutHelper.SetProperty(inner.ParentNode, "rowHeight", inner.FirstChild.Attributes["height"].Value);
            //search action del outter table
            XmlNode ba = (XmlNode)clone.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
            // Search submits the edited values; if the template lacks this action, ba is null and
            // the call receives null.
            SDLayoutHelper.SetProperty(ba, "onClickEvent", GetEventNameFromId("RefreshFilters"));
            // Adds an empty caption only when the template button has none; an existing caption is
            // kept.
            if (ba.Attributes["caption"] == null)
            {
                SDLayoutHelper.SetProperty(ba, "caption", "");
            }

            //close action del outter table
            XmlNode ca = (XmlNode)clone.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
            // Close hides the panel without copying temp variables back, discarding pending edits.
            SDLayoutHelper.SetProperty(ca, "onClickEvent", GetEventNameFromId("CloseFilters"));
            if (ca.Attributes["caption"] == null)
            {
                SDLayoutHelper.SetProperty(ca, "caption", "");
            }

            // The caller parses this with LoadXml, so the cloned table becomes that document's
            // root.
            return clone.OuterXml;
        }

        // Same cloning as the on-demand table, but the control keeps its template name, no row
        // height is copied, there is no close button and the caption is left unchanged.
        private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode clone = ((XmlNode)(layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")))).Clone();
            //inner table
            XmlNode inner = (XmlNode)(clone.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable"))).ParentNode;
            //layout table
            inner.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null, (((FormDesignerPart)FormDesignerPart).RootElement as SDForm).GetGridScrollHeightMap());
            //search action del outter table
            XmlNode ba = (XmlNode)clone.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
            SDLayoutHelper.SetProperty(ba, "onClickEvent", GetEventNameFromId("RefreshFilters"));

            return clone.OuterXml;
        }

        #endregion

        #region IGetRowsCells Members

        // Delegates entirely to SDLayoutHelper using this node.
        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        #endregion

        #region IMethodsGenerator Members

        // Emits the same hide-only block as GenerateCloseFiltersEvent; outside OnDemand it returns
        // null and no code is produced.
        [BaseDesignerNodeMethodImplementer("ModalTap")]
        public string GenerateModalTapEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder sb = new StringBuilder();
                // Composite and EndComposite bracket the generated statements into one block.
                sb.AppendLine("Composite");
                sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
                sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
                sb.AppendLine("EndComposite");
                return sb.ToString();
            }
            return null;
        }

        // For each FilterNode child, copies the live variable into its temp variable and then
        // shows the panel; if the ids resolve to A and TmpA, the line is "&TmpA = &A". Returns
        // null unless OnDemand.
        [BaseDesignerNodeMethodImplementer("ShowFilters")]
        public string GenerateShowFiltersEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Composite");
                // Only children of type FilterNode are copied; any other child kind is skipped.
                foreach (FilterNode child in this.GetChildrenByType<FilterNode>())
                {
                    sb.AppendLine("&" + child.GetVariableNameFromId("TempFilterVariable") + " = &" + child.GetVariableNameFromId("FilterVariable"));
                }
                sb.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("ModalBackground")));
                sb.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("FiltersContainerTable")));
                sb.AppendLine("EndComposite");
                return sb.ToString();
            }
            return null;
        }

        // Hides both controls without touching the filter variables, so values edited in the temps
        // are lost.
        [BaseDesignerNodeMethodImplementer("CloseFilters")]
        public string GenerateCloseFiltersEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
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

        // FixedPosition emits just Composite, Refresh and EndComposite. OnDemand also hides the
        // panel and copies each temp back into its live variable before Refresh, so the refresh
        // uses the edited values. Native returns null.
        [BaseDesignerNodeMethodImplementer("RefreshFilters")]
        public string GenerateRefreshFiltersEvent()
        {
            if (VisualizationMode != VisualizationModeEnum.Native)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Composite");
                if (VisualizationMode == VisualizationModeEnum.OnDemand)
                {
                    sb.AppendLine(GetControlNameFromId("ModalBackground") + ".Visible = False");
                    sb.AppendLine(GetControlNameFromId("FiltersContainerTable") + ".Visible = False");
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

        // None of these events declares parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Generated parameter lists never keep user-entered parameters.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion


#pragma warning disable
        #region MigrationMandatoryMembers

        // Returns a constant help page id.
        public override int GetHelpPageId()
        {
            return 20000;
        }
        #endregion
#pragma warning restore
    }
}
