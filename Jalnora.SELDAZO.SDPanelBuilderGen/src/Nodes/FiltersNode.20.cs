/*
 * Designer node for a panel's filters section, driven by VisualizationMode. It picks a default
 * mode from the designer settings based on how many children it has, and checks that mode against
 * the panel rules and the child count. It builds layout XML by cloning named template tables from
 * the layout root it is given. It also emits the source for the show, close, refresh and modal-tap
 * events. Native mode produces no layout (it throws) and no event code. FixedPosition clones the
 * top-filters template. OnDemand wraps a cloned container in a canvas over a modal background, and
 * its events copy each filter variable into a temporary one on show and back on refresh.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using GarmeLin.WorkWithDevices.Objects;
using LanviRa.Resources;
using GarmeLin.WorkWithDevices.Parts;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Location;
using Artech.Common.Framework.KBVersion;
using Artech.Genexus.Common;
using GarmeLin.WorkWithDevices;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Properties;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // The ControlDef and MethodDef attributes declare controls and events whose names are built
    // from the node's InternalName. The code below resolves them by id through
    // GetControlNameFromId and GetEventNameFromId, and each BaseDesignerNodeMethodImplementer
    // attribute binds a Generate method to one MethodDef id.
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Filters",false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
    [ControlDef("CloseFilters", ControlType_Enum.Button, ControlVisibilityType_Enum.Never, "CloseFilters_{InternalName}", false)]
    [ControlDef("ShowFilters", ControlType_Enum.Button, ControlVisibilityType_Enum.Never, "ShowFilters_{InternalName}", false)]
    [ControlDef("GridFilterInner", ControlType_Enum.Button, ControlVisibilityType_Enum.Never, "GridFilterInner_{InternalName}", false)]
    [ControlDef("RefeshFilters", ControlType_Enum.Button, ControlVisibilityType_Enum.Never, "RefeshFilters_{InternalName}", false)]
    [ControlDef("ModalBackground", ControlType_Enum.Button, ControlVisibilityType_Enum.Never, "ModalBackground_{InternalName}", false)]
    [ControlDef("FiltersContainerTable", ControlType_Enum.Button, ControlVisibilityType_Enum.Never, "FiltersContainerTable_{InternalName}", false)]
    [ControlDef("FiltersTable", ControlType_Enum.Button, ControlVisibilityType_Enum.Never, "FiltersTable_{InternalName}", false)]

    [MethodDefAttribute("CloseFilters", MethodType_Enum.UserSpecific, MethodVisibilityType_Enum.Never, "'E_CloseFilters_{InternalName}'", false)]
    [MethodDefAttribute("ShowFilters", MethodType_Enum.UserSpecific, MethodVisibilityType_Enum.Never, "'E_ShowFilters_{InternalName}'", false)]
    [MethodDefAttribute("RefreshFilters", MethodType_Enum.UserSpecific, MethodVisibilityType_Enum.Never, "'E_RefreshFilters_{InternalName}'", false)]
    [MethodDefAttribute("ModalTap", MethodType_Enum.UserSpecific, MethodVisibilityType_Enum.Never, "ModalBackground_{InternalName}.Tap", false)]

    public class FiltersNode : BaseDesignerNode,INodeGetDefaultValue,INodeIsVisibleProperty,ISDLayoutGenerator,IGetRowsCells,IMethodsGenerator
    {
        // Stored in the property bag; when unset, its default comes from GetDefaultValue, and
        // every layout and event method branches on it.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public VisualizationModeEnum VisualizationMode
        {
            get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
            set { SetPropertyValue("VisualizationMode", value); }
        }

        // Responsive sizes for the generated filters table; IsVisibleProperty hides it in Native
        // mode, where no layout is generated.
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
            // Only ResponsiveSizes is ever hidden, and only when the mode is Native; every other
            // property name returns true.
            return propertyName != "ResponsiveSizes" || VisualizationMode != VisualizationModeEnum.Native;
        }

        // Returns true only when a non-null default was produced; any property name other than the
        // two handled here yields null and false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "VisualizationMode")
            {
                // With zero or one child the single-filter setting is used as is. With two or
                // more, the multiple-filter setting is a string parsed by name, e.g. three
                // children and a setting of "OnDemand" give VisualizationModeEnum.OnDemand; a
                // string naming no member makes Enum.Parse throw.
                if (Children.Count < 2)
                {
                    value = ((SDPanelDesignerSettings) FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).SingleFilterDefaultVisualization;
                }
                else
                {
                    value = Enum.Parse(typeof (VisualizationModeEnum), ((SDPanelDesignerSettings) FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).MultipleFilterDefaultVisualization);
                }
            }
            else
            {
                if (propertyName == "ResponsiveSizes")
                {
                    // The helper may return null, in which case the method reports no default.
                    value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                }
                else
                {
                    value = null;
                }
            }
            return value != null;
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            // For non-native modes with children, each child's filter variable must appear in the
            // rules source as "&" plus its name, compared in upper case. For example a variable
            // Status is searched as "&STATUS". A miss adds only a warning and does not fail
            // validation.
            if (Children.Count > 0&& VisualizationMode != VisualizationModeEnum.Native)
            {
                SDPanel form = FormDesignerPart.KBObject as SDPanel;
                var rules = form.Parts.Get<VirtualRulesPart>().Source.ToUpper();
                if (rules == null || Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
                {
                     output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Warning, new IPosition[]
                    {
            new UrlPosition("http://wiki.example/servlet/hwikibypageid?20773", Messages.MoreInformation)

                    }));
                }
            }

            // Native mode supports a single filter, so two or more children is an error and the
            // only path that returns false.
            if (Children.Count > 1 && VisualizationMode == VisualizationModeEnum.Native)
            {
                output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.Error, new IPosition[]
                {
                new UrlPosition("http://wiki.example/servlet/hwikibypageid?20774", Messages.MoreInformation)
                }));
                return false;
            }
            return true;
        }

        // Dispatches on the mode; FixedPosition and OnDemand return XML text, while Native and any
        // unknown value throw instead of returning.
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            switch (this.VisualizationMode)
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

        // Builds two sibling canvas items, the filters panel and a full-size modal background. It
        // wraps them in a dummy element so the returned fragment has one root.
        private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder intermediaryLayout = new StringBuilder();

            intermediaryLayout.Append("<dummy>");
            XmlDocument filtersDocument = new XmlDocument();
            filtersDocument.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));
            // Sums the dip heights of the top table's rows, e.g. rows of "40dip" and "60dip" give
            // 100. The first row with no rowHeight, or one not matching the pattern, clears
            // heightAssigned and stops the sum. The pattern is unanchored, so the first run of
            // digits directly before "dip" is what gets added.
            int height = 0;
            bool heightAssigned = true;
            Regex r = new Regex(@"(\d+)dip");
            foreach (XmlNode row in filtersDocument.SelectNodes("./table/row"))
            {
                string userHeight = row.Attributes["rowHeight"] == null ? null : row.Attributes["rowHeight"].Value;
                if (userHeight == null || !r.IsMatch(userHeight))
                {
                    heightAssigned = false;
                    break;
                }
                height += int.Parse(r.Matches(userHeight)[0].Groups[1].Value);
            }

            string left;
            string width;
            string right;
            string top;
            string canvasHeight;
            string bottom;

            int zOrder;
           
            // Position, size and z-order come from the template's enclosing element; the summed
            // height is used only when the template height is exactly "0dip".
            GetCanvasItemSize(heightAssigned, height, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom , out zOrder);

            intermediaryLayout.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
            intermediaryLayout.Append(filtersDocument.OuterXml);
            intermediaryLayout.Append(SDLayoutHelper.EndCanvasItem());

            // Full-screen canvas at z-order 2 holding the ModalBackground table. The filters
            // canvas defaults to z-order 3, so it sits above this background unless the template
            // sets another zOrder. The ModalTap event is bound to this control.
            intermediaryLayout.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
            intermediaryLayout.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"), new ClassType(FormDesignerPart.Model, ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true, null));
            intermediaryLayout.Append(SDLayoutHelper.EndTable());
            intermediaryLayout.Append(SDLayoutHelper.EndCanvasItem());

            intermediaryLayout.Append("</dummy>");

            return intermediaryLayout.ToString();
        }

        // Reads the canvas geometry from the parent of the OnDemandFiltersContainerTable template
        // table. Missing attributes come back as null, except zOrder, which defaults to 3 and is
        // parsed as an integer (a non-integer value makes Int32.Parse throw).
        private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top,out string canvasHeight, out string bottom,out int zOrder)
        {
                XmlNode myTable = layoutRoot.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", "OnDemandFiltersContainerTable")).ParentNode;

                left = myTable.Attributes["userLeft"] == null ? null : (string)myTable.Attributes["userLeft"].Value;
                width = myTable.Attributes["userWidth"] == null ? null : (string)myTable.Attributes["userWidth"].Value;
                right = myTable.Attributes["userRight"] == null ? null : (string)myTable.Attributes["userRight"].Value;
                top = myTable.Attributes["userTop"] == null ? null : (string)myTable.Attributes["userTop"].Value;
                bottom = myTable.Attributes["userBottom"] == null ? null : (string)myTable.Attributes["userBottom"].Value;
                zOrder = (myTable.Attributes["zOrder"] == null) ? 3 : Int32.Parse(myTable.Attributes["zOrder"].Value);
                // Height rules, in order: a missing userHeight gives null; a percentage or any
                // value without "dip" is kept; a dip value other than "0dip" is kept; only "0dip"
                // is replaced by a computed value.
                if (myTable.Attributes["userHeight"] == null)
                {
                    canvasHeight = null;
                    return;
                }
                string userHeight = (string)myTable.Attributes["userHeight"].Value;
                if (userHeight.Contains("%"))
                {
                    canvasHeight = userHeight;
                    return;
                }
                if (!userHeight.Contains ("dip"))
                {
                    canvasHeight = userHeight;
                    return;
                }
                canvasHeight = userHeight;
                if (userHeight != "0dip")
                {
                    return;
                }
                // With "0dip" in the template and rows summing to 100 the result is "100dip"; if
                // any row lacked a dip height it becomes "100%".
                canvasHeight = (heightAssigned ? string.Format("{0}dip", height) : "100%");
        }

        private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
        {
            // Works on a clone so the shared layout root is not changed. Renaming the container to
            // the FiltersContainerTable control name is what lets the show, close and tap events
            // toggle its visibility.
            XmlNode myTable = ((XmlNode)layoutRoot.SelectSingleNode(string.Format(@".//table[@controlName = ""{0}""]", "OnDemandFiltersContainerTable"))).Clone();
            myTable.Attributes["controlName"].Value = GetControlNameFromId("FiltersContainerTable");

            // The cell holding the inner template table has its content replaced by the filters
            // table generated for this layout size and the node's responsive sizes.
            var myFiltersTable = ((XmlNode)myTable.SelectSingleNode(string.Format(@".//table[@controlName = ""{0}""]", "OnDemandFiltersInnerTable"))).ParentNode;
            myFiltersTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());


            // If the generated table has a height, it is copied to its cell's parent as rowHeight.
            // That attribute is what GetLayoutForOnDemandFilters sums when it is a row directly
            // under the top table.
            if (myFiltersTable.FirstChild.Attributes["height"] != null && myFiltersTable.FirstChild.Attributes["height"].Value != null) {
                SDLayoutHelper.SetProperty(myFiltersTable.ParentNode, "rowHeight", myFiltersTable.FirstChild.Attributes["height"].Value);
            }

            // The search button raises RefreshFilters; it gets an empty caption only when the
            // template defines none, so a template caption is kept.
            var filtersSearchAction = ((XmlNode)myTable.SelectSingleNode(string.Format(@".//action[@controlName = ""{0}""]", "OnDemandFiltersSearchButton")));
            SDLayoutHelper.SetProperty(filtersSearchAction, "onClickEvent", GetEventNameFromId("RefreshFilters"));
            if (filtersSearchAction.Attributes["caption"] == null)
                SDLayoutHelper.SetProperty(filtersSearchAction, "caption", "");
            
            // The close button raises CloseFilters, which hides the panel without copying the
            // temporary values back; its caption is handled the same way as the search button's.
            var closeFiltersAction = ((XmlNode)myTable.SelectSingleNode(string.Format(@".//action[@controlName = ""{0}""]", "OnDemandFiltersCloseButton")));
            SDLayoutHelper.SetProperty(closeFiltersAction, "onClickEvent", GetEventNameFromId("CloseFilters"));
            if (closeFiltersAction.Attributes["caption"] == null)
                SDLayoutHelper.SetProperty(closeFiltersAction, "caption", "");

            return myTable.OuterXml;
        }

        // FixedPosition layout: a clone of the top-filters template with the generated filters
        // table inserted. There is no canvas or modal background, the container keeps its template
        // name, and only the search button is wired, to RefreshFilters.
        private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
        {
            var myTable = ((XmlNode)layoutRoot.SelectSingleNode(string.Format(@".//table[@controlName = ""{0}""]", "TopFiltersContainerTable"))).Clone();
            
            XmlNode filtersTable = ((XmlNode)myTable.SelectSingleNode(string.Format(@".//table[@controlName = ""{0}""]", "TopFiltersInnerTable"))).ParentNode;
            filtersTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());

            SDLayoutHelper.SetProperty(((XmlNode)myTable.SelectSingleNode(string.Format(@".//action[@controlName = ""{0}""]", "TopFiltersSearchButton"))), "onClickEvent", GetEventNameFromId("RefreshFilters"));

            return myTable.OuterXml;
        }

        // Row and cell structure comes entirely from the shared layout helper for this node.
        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }


        
        // Tapping the modal background hides it and the filters container, the same effect as
        // CloseFilters; modes other than OnDemand produce no code and return null.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("ModalTap")]
        public string GenerateModalTapEvent()
        {

            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder tapSource = new StringBuilder();
                tapSource.AppendLine("Composite");

                tapSource.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
                tapSource.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));

                tapSource.AppendLine("EndComposite");

                return tapSource.ToString();
            }
            return null;
        }

        // Before showing the panel, each filter's current value is copied into its temporary
        // variable, e.g. "&" plus the TempFilterVariable name, " = &", and the FilterVariable
        // name. The FilterVariable itself changes only when RefreshFilters copies the temporary
        // values back.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("ShowFilters")]
        public string GenerateShowFiltersEvent()
        {

            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder showFiltersEvent = new StringBuilder();
                showFiltersEvent.AppendLine("Composite");

                // Only FilterNode children contribute assignments; children of any other type are
                // skipped.
                foreach (FilterNode filter in GetChildrenByType<FilterNode>())
                {
                    showFiltersEvent.AppendLine("&" + filter.GetVariableNameFromId("TempFilterVariable") + " = &" + filter.GetVariableNameFromId("FilterVariable"));
                }
            
                showFiltersEvent.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("ModalBackground")));
                showFiltersEvent.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("FiltersContainerTable")));

                showFiltersEvent.AppendLine("EndComposite");

                return showFiltersEvent.ToString();
            }
            return null;
        }

        // Hides the background and container and leaves every filter variable as it was, so values
        // set since ShowFilters stay only in the temporary variables.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("CloseFilters")]
        public string GenerateCloseFiltersEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder closeFiltersEvent = new StringBuilder();
                closeFiltersEvent.AppendLine("Composite");
               
                closeFiltersEvent.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
                closeFiltersEvent.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));

                closeFiltersEvent.AppendLine("EndComposite");

                return closeFiltersEvent.ToString();
            }
            return null;
        }

        // Returns null for Native. FixedPosition emits just Refresh inside the composite. OnDemand
        // first hides the panel and copies each temporary variable into its filter variable, so
        // the Refresh that follows sees the new values.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("RefreshFilters")]
        public string GenerateRefreshFiltersEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.Native)
            {
                return null;
            }
            
            StringBuilder refreshFiltersEvent = new StringBuilder();

            refreshFiltersEvent.AppendLine("Composite");

            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                refreshFiltersEvent.AppendLine(GetControlNameFromId("ModalBackground") + ".Visible = False");
                refreshFiltersEvent.AppendLine(GetControlNameFromId("FiltersContainerTable") + ".Visible = False");

                foreach (FilterNode filter in GetChildrenByType<FilterNode>())
                {
                    refreshFiltersEvent.AppendLine("&" + filter.GetVariableNameFromId("FilterVariable") + " = &" + filter.GetVariableNameFromId("TempFilterVariable"));
                }
            }

            // Emitted after the copy-back so the refresh runs with the updated filter variables;
            // placing it earlier would refresh with the old values.
            refreshFiltersEvent.AppendLine("Refresh");

            refreshFiltersEvent.AppendLine("EndComposite");

            return refreshFiltersEvent.ToString();
        }

        // None of this node's generated events take parameters, so every method definition gets
        // null.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Returning false means user-set parameters are not kept for any of this node's methods.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }
        // The help page id is a fixed constant that does not depend on the mode or the children.
        public override int GetHelpPageId()
        {
            return 20000;
        }
    }
}
