/*
 * Turns a group of filter children on a panel into designer properties, validation messages,
 * layout XML and event code, with VisualizationMode choosing the path in each of them. Layout
 * generation clones template tables found by control name in the incoming layout XML, fills in the
 * generated filters table, and wires the template's buttons to this node's RefreshFilters and
 * CloseFilters events. In OnDemand mode the layout adds a full-size modal background under the
 * filters container. The generated events show and hide that pair, and they copy each FilterNode's
 * FilterVariable to a TempFilterVariable and back, so edits take effect only on refresh. In Native
 * mode no layout can be produced, and the event generators return null.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Structures;
using Jalnora.Common.Location;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Program;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using LanviRa.Resources;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    #region Controls Definitions

    // Each ControlDef and MethodDef attribute pairs an id with a name pattern in which
    // {InternalName} is substituted. The ids passed to GetControlNameFromId and GetEventNameFromId
    // below ("ModalBackground", "FiltersContainerTable", "FiltersTable", "RefreshFilters",
    // "CloseFilters", "ShowFilters") must match the first argument of these attributes. ModalTap
    // is bound to the Tap event of the ModalBackground control.
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("CloseFilters", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Custom, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.All, "CloseFilters_{InternalName}")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ShowFilters", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Custom, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.All, "ShowFilters_{InternalName}")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("GridFilterInner", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Custom, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.All, "GridFilterInner_{InternalName}")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RefeshFilters", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Custom, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.All, "RefeshFilters_{InternalName}")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ModalBackground", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Custom, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.All, "ModalBackground_{InternalName}")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("FiltersContainerTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Custom, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.All, "FiltersContainerTable_{InternalName}")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ModalTap", MethodType_Enum.Custom, MethodVisibilityType_Enum.All, "ModalBackground_{InternalName}.Tap")]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("FiltersTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Custom, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.All, "FiltersTable_{InternalName}")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("RefreshFilters", MethodType_Enum.Custom, MethodVisibilityType_Enum.All, "'E_RefreshFilters_{InternalName}'")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("CloseFilters", MethodType_Enum.Custom, MethodVisibilityType_Enum.All, "'E_CloseFilters_{InternalName}'")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ShowFilters", MethodType_Enum.Custom, MethodVisibilityType_Enum.All, "'E_ShowFilters_{InternalName}'")]
    #endregion
    public class FiltersNode : BaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.ISDLayoutGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IGetRowsCells, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator
    {
        // Drives validation, layout and every event generator. When no value has been set,
        // GetDefaultValue supplies one based on the number of children.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute()]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute("")]
        public VisualizationModeEnum VisualizationMode
        {
            get
            {
                return this.GetPropertyValue<VisualizationModeEnum>("VisualizationMode");
            }
            set
            {
                this.SetPropertyValue("VisualizationMode", value);
            }
        }

        // Passed to the helper that builds the filters table for a given LayoutSize.
        // IsVisibleProperty hides it in Native mode, where no layout is generated.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute()]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
        public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return this.GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes");
            }
            set
            {
                this.SetPropertyValue("ResponsiveSizes", value);
            }
        }

        #region Implementation of IIsVisibleProperty

        // Only ResponsiveSizes is ever hidden, and only while VisualizationMode is Native. Every
        // other property name returns true.
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes" && VisualizationMode == VisualizationModeEnum.Native)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Implementation of IGetDefaultValue
        // Returns true only when a default was produced, that is, for "ResponsiveSizes" or
        // "VisualizationMode". Any other name leaves value null and returns false.
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            value = null;
            if (propertyName == "ResponsiveSizes")
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            if (propertyName == "VisualizationMode")
            {
                // Zero or one child uses the single-filter setting, which is assigned as is. Two
                // or more children use the multiple-filter setting, which is stored as a name and
                // parsed into the enum, so Enum.Parse throws if that name is not a member.
                if (this.Children.Count < 2)
                {
                    value = ((SDPanelDesignerSettings)base.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).SingleFilterDefaultVisualization;
                }
                else
                {
                    value = Enum.Parse(typeof(VisualizationModeEnum), ((SDPanelDesignerSettings)base.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).MultipleFilterDefaultVisualization);
                }
            }
            return value != null;
        }
        #endregion

        // Non-native modes require every child's filter variable to appear in the panel's virtual
        // rules source. Any child that fails adds one error. Native mode with more than one child
        // adds a warning and makes the method return false.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (this.VisualizationMode != VisualizationModeEnum.Native)
            {
                if (this.Children.Count > 0)
                {
                    SDPanel panel = base.FormDesignerPart.KBObject as SDPanel;
                    var virtualRules = panel.Parts.Get<VirtualRulesPart>();
                    // Both sides are upper-cased, so the check ignores case.
                    var rules = virtualRules.Source.ToUpperInvariant();
                    // Contains is a plain substring test. For example, "&ID" is satisfied by a
                    // rules source that only contains "&IDFROM".
                    if (this.Children.Any((BaseDesignerNode child) => { return !rules.Contains(((string)("&" + child.GetVariableNameFromId("FilterVariable")).ToUpperInvariant()))  ; }))
                    {
                        output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Error, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20773", Messages.MoreInformation)));
                    }
                }
            }
            if (this.VisualizationMode == VisualizationModeEnum.Native && this.Children.Count > 1)
            {
                output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.Warning, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20774", Messages.MoreInformation)));
                return false;
            }
            return true;
        }

        #region Implementation of ILayoutGenerator
        /// <summary>
        /// Get a layout based on the XML document received.  
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Native and any unknown mode throw SDPanelDesignerException. Callers must therefore
            // not ask for a layout in Native mode.
            switch (VisualizationMode)
            {
                case VisualizationModeEnum.Native:
                    throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
                case VisualizationModeEnum.FixedPosition:
                    return this.GetLayoutForOnTopFilters(s, layoutRoot);
                case VisualizationModeEnum.OnDemand:
                    return this.GetLayoutForOnDemandFilters(s, layoutRoot);
                default:
                    throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
            }
        }

        // Returns two canvas items wrapped in a "<dummy>" element. The first is the filters
        // container, positioned by the template's user attributes with a default zOrder of 3. The
        // second is the modal background, drawn at zOrder 2 and so placed below the container.
        string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<dummy>");

            XmlDocument layoutNode = new XmlDocument();
            // The container XML is parsed back into a document so its row heights can be read
            // before it is appended.
            layoutNode.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));

            #region Determine the height
            
            // Sums the "<n>dip" rowHeight of each row directly under the table. For example, rows
            // "40dip" and "60dip" give height 100. A row with no rowHeight, or one without a dip
            // number such as "50%", sets heightAssigned to false and stops the loop. With no rows
            // at all, heightAssigned stays true and height stays 0.
            int height = 0;
            bool heightAssigned = true;
            Regex regEx = new Regex(@"(\d+)dip");
            foreach (XmlNode tableNode in layoutNode.SelectNodes("./table/row"))
            {
                string h = null;
                if (tableNode.Attributes["rowHeight"] != null)
                    h = tableNode.Attributes["rowHeight"].Value;
                if (h == null || !regEx.IsMatch(h))
                {
                    heightAssigned = false;
                    break;
                }

                // The regex is unanchored, so the first number followed by "dip" anywhere in the
                // value is used.
                height += int.Parse(regEx.Matches(h)[0].Groups[1].Value);
            }
            string left, width, right, top, canvasHeight, bottom;
            int zOrder;
            this.GetCanvasItemSize(heightAssigned, height, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);
            #endregion

            sb.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
            sb.Append(layoutNode.OuterXml);
            sb.Append(SDLayoutHelper.EndCanvasItem());

            // The background canvas spans the whole area: left 0, width 100%, right 0, top 0,
            // height 100%, bottom 0, zOrder 2.
            sb.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
            // The background is a table named from the "ModalBackground" id and uses the
            // ModalBackgroundClass from the designer settings. Its name is the control that
            // ModalTap, ShowFilters, CloseFilters and RefreshFilters toggle.
            sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("ModalBackground"), new ClassType(base.FormDesignerPart.Model, ((SDPanelDesignerSettings)base.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true));
            sb.Append(SDLayoutHelper.EndTable());
            sb.Append(SDLayoutHelper.EndCanvasItem());
            sb.Append("</dummy>");
            return sb.ToString();
        }

        // Reads the user position attributes from the parent of the OnDemandFiltersContainerTable
        // template in the original layoutRoot, not from the clone. A missing attribute yields
        // null, except zOrder, which defaults to 3; int.Parse throws on a non-numeric zOrder.
        private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
        {
            XmlNode node = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;
            string userHeight = (node.Attributes["userHeight"] != null) ? (string)node.Attributes["userHeight"].Value : null;
            if (userHeight != null)
            {
                // A percentage height is kept as is. "0dip" is replaced by the summed row height,
                // for example "100dip", or by "100%" when the rows could not be summed. Any other
                // value, with or without "dip", is kept unchanged.
                if (userHeight.Contains(@"%"))
                    canvasHeight = userHeight;
                else
                {
                    if (userHeight.Contains(@"dip"))
                    {
                        if (userHeight == @"0dip")
                            canvasHeight = heightAssigned ? String.Format("{0}dip", height) : @"100%";
                        else
                            canvasHeight = userHeight;
                    }
                    else
                        canvasHeight = userHeight;
                }
            }
            else
                canvasHeight = null;

            object userLeftObject = node.Attributes["userLeft"];
            left = (userLeftObject != null) ? (string)((System.Xml.XmlNode)userLeftObject).Value : null;
            object userWidthObject = node.Attributes["userWidth"];
            width = (userWidthObject != null) ? (string)((System.Xml.XmlNode)userWidthObject).Value : null;
            object userRightObject = node.Attributes["userRight"];
            right = (userRightObject != null) ? (string)((System.Xml.XmlNode)userRightObject).Value : null;
            object userTopObject = node.Attributes["userTop"];
            top = (userTopObject != null) ? (string)((System.Xml.XmlNode)userTopObject).Value : null;
            object userBottomObject = node.Attributes["userBottom"];
            bottom = (userBottomObject != null) ? (string)((System.Xml.XmlNode)userBottomObject).Value : null;

            zOrder = (node.Attributes["zOrder"] != null) ? int.Parse(node.Attributes["zOrder"].Value) : 3;
        }

        // Works on a deep clone of the template, so layoutRoot itself is not modified and can be
        // read again by GetCanvasItemSize.
        string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable"));
            XmlNode tableContainerNode = tableNode.Clone();
            // Renames the clone to this node's FiltersContainerTable control, so the Visible
            // statements in the generated events refer to it.
            tableContainerNode.Attributes["controlName"].Value = base.GetControlNameFromId("FiltersContainerTable");
            // The parent of the OnDemandFiltersInnerTable template has all of its content replaced
            // by the generated filters table.
            XmlNode filtersInnerXmlNode = tableContainerNode.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
            filtersInnerXmlNode. InnerXml = Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, base.GetControlNameFromId("FiltersTable"), null, (base.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
            // Copies the generated table's height attribute to the enclosing node as rowHeight.
            // That is where the dip sum in GetLayoutForOnDemandFilters looks for it.
            if (filtersInnerXmlNode.FirstChild.Attributes["height"] != null && filtersInnerXmlNode.FirstChild.Attributes["height"].Value != null)
                SDLayoutHelper.SetProperty(filtersInnerXmlNode.ParentNode, "rowHeight", filtersInnerXmlNode.FirstChild.Attributes["height"].Value);

            XmlNode searchActionNode = tableContainerNode.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
            // The template search button raises this node's RefreshFilters event. The matching
            // code comes from GenerateRefreshFiltersEvent.
            SDLayoutHelper.SetProperty(searchActionNode, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));
            // Adds an empty caption only when the template button has none; an existing caption is
            // left untouched.
            if (searchActionNode.Attributes["caption"] == null)
                SDLayoutHelper.SetProperty(searchActionNode, "caption", "");

            XmlNode closeActionNode = tableContainerNode.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
            // The close button raises CloseFilters. That event hides the background and the
            // container without copying the temporary filter values back.
            SDLayoutHelper.SetProperty(closeActionNode, "onClickEvent", this.GetEventNameFromId("CloseFilters"));
            if (closeActionNode.Attributes["caption"] == null)
                SDLayoutHelper.SetProperty(closeActionNode, "caption", "");

            return tableContainerNode.OuterXml;
        }


        // Unlike the on-demand path, the cloned container keeps its template control name, and
        // only the search button is wired. There is no close button, background or caption
        // default.
        string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode tableContainerNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();
            XmlNode filtersInnerXmlNode = tableContainerNode.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;
            filtersInnerXmlNode.InnerXml = Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, base.GetControlNameFromId("FiltersTable"), null, (base.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());

            XmlNode searchActionNode = tableContainerNode.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
            SDLayoutHelper.SetProperty(searchActionNode, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));
            return tableContainerNode.OuterXml;
        }
        #endregion

        #region Protected Methods

        #region Implementation of IMethodsGenerator
        // Delegates entirely to SDLayoutHelper, passing this node.
        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("ModalTap")]
        public string GenerateModalTapEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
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
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("ShowFilters")]
        public string GenerateShowFiltersEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Composite");

                // Only FilterNode children are included here, whereas validation checks every
                // child.
                foreach (FilterNode child in base.GetChildrenByType<FilterNode>())
                {
                    sb.AppendLine("&" + child.GetVariableNameFromId("TempFilterVariable") + " = &" + child.GetVariableNameFromId("FilterVariable"));
                }

                sb.AppendLine(string.Format("{0}.Visible = True", this.GetControlNameFromId("ModalBackground")));
                sb.AppendLine(string.Format("{0}.Visible = True", this.GetControlNameFromId("FiltersContainerTable")));
                sb.AppendLine("EndComposite");
                return sb.ToString();
            }
            return null;
        }
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("CloseFilters")]
        public string GenerateCloseFiltersEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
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
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("RefreshFilters")]
        public string GenerateRefreshFiltersEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.Native)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Composite");
            // OnDemand also hides both controls and copies each TempFilterVariable back into its
            // FilterVariable. The copy must come before "Refresh" so that the refresh uses the
            // values edited in the open panel.
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                sb.AppendLine(this.GetControlNameFromId("ModalBackground") + ".Visible = False");
                sb.AppendLine(this.GetControlNameFromId("FiltersContainerTable") + ".Visible = False");

                foreach (FilterNode child in base.GetChildrenByType<FilterNode>())
                {
                    sb.AppendLine("&" + child.GetVariableNameFromId("FilterVariable") + " = &" + child.GetVariableNameFromId("TempFilterVariable"));
                }
            }
            sb.AppendLine("Refresh");
            sb.AppendLine("EndComposite");
            return sb.ToString();
        }
        // The generated events take no parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }
        // Returning false keeps no parameters entered by the user.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        #endregion
        #region Overrides of BaseDesignerNode
        // Returns a fixed page id for this node type.
        public override int GetHelpPageId()
        {
            return 20000;
        }
        #endregion
        #endregion
    }
}
