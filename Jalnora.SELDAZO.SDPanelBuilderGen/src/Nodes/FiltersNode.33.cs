/*
 * Describes a filters node for a panel designer and turns it into layout XML and event code. The
 * class attributes declare the node's controls and events. VisualizationMode picks the path:
 * FixedPosition fills a cloned top-filters template, OnDemand wraps a cloned container in a canvas
 * item and adds a full-size modal background, and Native produces no layout at all. The event
 * generators emit Composite blocks that show or hide ModalBackground and FiltersContainerTable.
 * For each FilterNode child they also copy values between FilterVariable and TempFilterVariable,
 * so ShowFilters must run before RefreshFilters for the temp values to start from the current
 * filters.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Xml;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using LanviRa.Resources;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Architecture.Common.Objects;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // The methods below look up controls and events by these same id strings (ModalBackground,
    // FiltersContainerTable, FiltersTable, RefreshFilters, CloseFilters), so an id renamed here
    // must also be renamed in those string literals.
    [MethodDef("ShowFilters", MethodType_Enum.ExternalEvent, MethodVisibilityType_Enum.Private, "'E_ShowFilters_{InternalName}'", false)]
    [MethodDef("CloseFilters", MethodType_Enum.ExternalEvent, MethodVisibilityType_Enum.Private, "'E_CloseFilters_{InternalName}'", false)]
    [MethodDef("RefreshFilters", MethodType_Enum.ExternalEvent, MethodVisibilityType_Enum.Private, "'E_RefreshFilters_{InternalName}'", false)]
    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [MethodDef("ModalTap", MethodType_Enum.ExternalEvent, MethodVisibilityType_Enum.Private, "ModalBackground_{InternalName}.Tap", false)]
    [ControlDef("GridFilterInner", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Private, "GridFilterInner_{InternalName}", false)]
    [ControlDef("FiltersContainerTable", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Private, "FiltersContainerTable_{InternalName}", false)]
    [ControlDef("RefeshFilters", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Private, "RefeshFilters_{InternalName}", false)]
    [ControlDef("ModalBackground", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Private, "ModalBackground_{InternalName}", false)]
    [ControlDef("ShowFilters", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Private, "ShowFilters_{InternalName}", false)]
    [ControlDef("CloseFilters", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Private, "CloseFilters_{InternalName}", false)]
    [ControlDef("FiltersTable", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Private, "FiltersTable_{InternalName}", false)]
    public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
    {
        // Drives every later choice: GetLayout's branch, which validation rule applies, and
        // whether the event generators emit code. Its default comes from GetDefaultValue and
        // depends on the child count at that moment.
        [BaseDesignerNodeDefaultValueResolverAttribute("")]
        [NodePropertyDefinition]
        public VisualizationModeEnum VisualizationMode
        {
            get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode");}
            set { SetPropertyValue("VisualizationMode", value); }
        }

        // Only passed to the non-native layout paths, which is why IsVisibleProperty hides it when
        // the mode is Native.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        // Only ResponsiveSizes can be hidden; any other property name is reported visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
                return this.VisualizationMode != VisualizationModeEnum.Native;

            return true;
        }

        // For VisualizationMode, two or more children use the multiple-filter setting, which is a
        // string parsed into the enum; zero or one child use the single-filter setting as is. The
        // result is true only when a value was produced, so unknown property names yield null and
        // false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "VisualizationMode")
            {
                if (Children.Count >= 2)
                {
                    SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
                    // Enum.Parse throws if the setting string does not name a
                    // VisualizationModeEnum member, so a bad setting surfaces here rather than as
                    // a default.
                    value = Enum.Parse(typeof(VisualizationModeEnum), settings.MultipleFilterDefaultVisualization);
                }
                else
                    value = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().SingleFilterDefaultVisualization;
            }
            else if (propertyName == "ResponsiveSizes")
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else
                value = null;

            return value != null;
        }

        // Two independent checks. A non-native node with children warns when any child's
        // FilterVariable is not referenced in the panel's rules. The warning still lets validation
        // pass. A Native node with more than one child is an error and fails validation. For
        // example, children with variables A and B and rules containing only "&A" give the
        // warning.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (this.VisualizationMode != VisualizationModeEnum.Native && this.Children.Count > 0)
            {
                SDPanel p = this.FormDesignerPart.KBObject as SDPanel;
                // The rules source is upper-cased once so the Contains test below ignores case; a
                // null source stays null.
                string rules = p.Parts.Get<VirtualRulesPart>().Source == null ? null : p.Parts.Get<VirtualRulesPart>().Source.ToUpper();
                // A null rules source warns whenever there is at least one child. Otherwise each
                // child's "&NAME" is matched as an upper-cased substring of the rules text.
                if (rules == null || this.Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
                {
                    output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Warning, new UrlPosition("http://help.example/wiki/page?20773", Messages.MoreInformation)));
                }
            }
            if (this.VisualizationMode == VisualizationModeEnum.Native && this.Children.Count > 1)
            {
                output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.Error, new UrlPosition("http://help.example/wiki/page?20774", Messages.MoreInformation)));
                return false;
            }
            return true;
        }

        // Native throws because that render mode has no generated layout. Any enum value without a
        // case also throws instead of returning an empty layout.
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
                default: throw new Exception.SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
            }
        }

        // Builds the container XML, then sums its rows' heights to size the canvas item.
        // heightAssigned stays true only if every direct row has a rowHeight containing a dip
        // value. Rows of "40dip" and "60dip" give 100 and true. A row with "50%" or no rowHeight
        // stops the loop and gives false. With no rows at all the result is 0 and true.
        private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder sb = new StringBuilder();
            string canvasWidth;
            string canvasLeft;
            string canvasRight;
            string canvasTop;
            string canvasHeight;
            string canvasBottom;
            int zOrder;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));
            // The path is relative to the document, so only row children of the top-level table
            // are counted, not rows of nested tables.
            XmlNodeList rows = doc.SelectNodes("./table/row");

            // The two canvas items are appended as siblings, so this wrapper gives the fragment a
            // single root element.
            sb.Append("<dummy>");

            //Calculate height
            int height = 0;
            bool heightAssigned = true;
            string rowHeight;
            // Captures the digits in front of "dip"; "48dip" yields 48.
            Regex sizePattern = new Regex(@"(\d+)dip");

            foreach (XmlNode row in rows)
            {
                if (row.Attributes["rowHeight"] != null)
                    rowHeight = (string)row.Attributes["rowHeight"].Value;
                else
                    rowHeight = null;

                if (rowHeight != null)
                {
                    if (sizePattern.IsMatch(rowHeight))
                    {
                        //More than one match should be an error
                        height += int.Parse(sizePattern.Matches(rowHeight)[0].Groups[1].Value);
                        continue;
                    }
                }

                heightAssigned = false;
                break;
            }

            // The summed height is only used when the template row asks for "0dip"; see
            // GetCanvasItemSize.
            GetCanvasItemSize(heightAssigned, height, layoutRoot, out canvasLeft, out canvasWidth, out canvasRight, out canvasTop, out canvasHeight, out canvasBottom, out zOrder);
            sb.Append(SDLayoutHelper.BeginCanvasItem(canvasLeft, canvasWidth, canvasRight, canvasTop, canvasHeight, canvasBottom, zOrder));
            sb.Append(doc.OuterXml);
            sb.Append(SDLayoutHelper.EndCanvasItem());

            SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            // The background item covers the full width and height with zero offsets. It uses
            // zOrder 2, below the default of 3 that GetCanvasItemSize gives the filters item.
            sb.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
            // This table carries the ModalBackground control name that the generated events switch
            // between visible and hidden. Its class comes from the panel designer settings.
            sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("ModalBackground"), new ClassType(this.FormDesignerPart.Model, settings.ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true, null));
            sb.Append(SDLayoutHelper.EndTable());
            sb.Append(SDLayoutHelper.EndCanvasItem());
            sb.Append("</dummy>");

            return sb.ToString();
        }

        // Reads placement from the parent of the OnDemandFiltersContainerTable template in
        // layoutRoot, so that table must exist there or the ParentNode access throws. Missing
        // position attributes become null, a missing zOrder becomes 3, and a non-numeric zOrder
        // makes int.Parse throw.
        private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
        {
            XmlNode canvasRowIPhone = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;

            left = canvasRowIPhone.Attributes["userLeft"] == null ? null : canvasRowIPhone.Attributes["userLeft"].Value;
            width = canvasRowIPhone.Attributes["userWidth"] == null ? null : canvasRowIPhone.Attributes["userWidth"].Value;
            right = canvasRowIPhone.Attributes["userRight"] == null ? null : canvasRowIPhone.Attributes["userRight"].Value;
            top = canvasRowIPhone.Attributes["userTop"] == null ? null : canvasRowIPhone.Attributes["userTop"].Value;
            bottom = canvasRowIPhone.Attributes["userBottom"] == null ? null : canvasRowIPhone.Attributes["userBottom"].Value;

            if (canvasRowIPhone.Attributes["zOrder"] == null)
                zOrder = 3;
            else
                zOrder = int.Parse(canvasRowIPhone.Attributes["zOrder"].Value);

            // With no userHeight the height is left null and the computed row sum is ignored.
            if (canvasRowIPhone.Attributes["userHeight"] == null)
            {
                canvasHeight = null;
                return;
            }

            string iPhoneSize = canvasRowIPhone.Attributes["userHeight"].Value;

            // Percentages and units other than dip pass through unchanged.
            if (iPhoneSize.Contains("%"))
            {
                canvasHeight = iPhoneSize;
            }
            else if (iPhoneSize.Contains("dip"))
            {
                //the user specified a height so we will use that!
                if (iPhoneSize != "0dip")
                    canvasHeight = iPhoneSize;
                else
                    canvasHeight = heightAssigned ? string.Format("{0}dip", height) : "100%";
            }
            else
            {
                canvasHeight = iPhoneSize;
            }
        }

        // Works on a deep clone, so the template in layoutRoot is never modified. Renaming the
        // clone's controlName to this node's FiltersContainerTable name is what lets the Visible
        // statements in the event code reach it.
        private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
        {            
            XmlNode onDemandFiltersContainerTableCopy = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();
            onDemandFiltersContainerTableCopy.Attributes["controlName"].Value = this.GetControlNameFromId("FiltersContainerTable");

            //Get the inner table
            XmlNode innerTable = onDemandFiltersContainerTableCopy.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
            //Populate the table inner xml with the variables' grids
            innerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null);
            //assign height to innertable
            if (innerTable.FirstChild.Attributes["height"] != null && innerTable.FirstChild.Attributes["height"].Value != null)
            {
                // The generated table's height is copied as rowHeight onto the element above
                // innerTable. GetLayoutForOnDemandFilters counts rowHeight attributes on the top
                // table's direct rows when it sums heights.
                SDLayoutHelper.SetProperty(innerTable.ParentNode, "rowHeight", innerTable.FirstChild.Attributes["height"].Value);
            }

            //SearchButton
            XmlNode searchBtn = onDemandFiltersContainerTableCopy.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
            // The search button fires this node's RefreshFilters event. A missing caption is set
            // explicitly to an empty string; an existing caption is kept.
            SDLayoutHelper.SetProperty(searchBtn, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));
            if (searchBtn.Attributes["caption"] == null)
            {
                SDLayoutHelper.SetProperty(searchBtn, "caption", "");
            }

            //CloseBtn
            XmlNode closeBtn = onDemandFiltersContainerTableCopy.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
            // The close button fires CloseFilters, which hides the panel without copying the temp
            // values back.
            SDLayoutHelper.SetProperty(closeBtn, "onClickEvent", this.GetEventNameFromId("CloseFilters"));
            if (closeBtn.Attributes["caption"] == null)
            {
                SDLayoutHelper.SetProperty(closeBtn, "caption", "");
            }
            return onDemandFiltersContainerTableCopy.OuterXml;
        }

        // Same clone-and-fill as the on-demand table, but with the Top templates. No controlName
        // is renamed, no canvas item or modal background is added, and only the search button is
        // wired.
        private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode topFiltersContainerTableCopy = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();
            topFiltersContainerTableCopy.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null);
            XmlNode searchBtn = topFiltersContainerTableCopy.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
            SDLayoutHelper.SetProperty(searchBtn, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));
            return topFiltersContainerTableCopy.OuterXml;
        }

        #region IGetRowsCells Members
        // Rows and cells are worked out entirely by SDLayoutHelper from this node.
        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        #endregion

        #region IMethodsGenerator Members
        // Emits code only in OnDemand mode and otherwise returns null. Tapping the background
        // produces the same hide statements as CloseFilters, so the temp values are discarded in
        // the same way.
        [BaseDesignerNodeMethodImplementerAttribute("ModalTap")]
        public string GenerateModalTapEvent()
        {
            /* OnDemand logic
             * Tap/CloseButton Event 1 : On Modal
             * Corresponding Action : Collapse "Mask" & "OnDemandFiltersContainerTable".
             */

            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Composite");
                sb.AppendLine(string.Format("{0}.Visible = False", ((BaseDesignerNode)this).GetControlNameFromId("ModalBackground")));
                sb.AppendLine(string.Format("{0}.Visible = False", ((BaseDesignerNode)this).GetControlNameFromId("FiltersContainerTable")));
                sb.AppendLine("EndComposite");
                return sb.ToString();
            }
            return null;
        }

        // In OnDemand mode, copies each FilterNode child's FilterVariable into its
        // TempFilterVariable before showing the panel, so editing starts from the values in
        // effect. Children of other types are skipped. Other modes return null.
        [BaseDesignerNodeMethodImplementerAttribute("ShowFilters")]
        public string GenerateShowFiltersEvent()
        {
            /* OnDemand logic
             * Tap Event : OnFooter
             * Corresponding Action : Expand "Mask" and "OnDemandFiltersContainerTable".
            */
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Composite");

                // Have to copy over the contents of the user controls to the Filter array/table
                foreach (FilterNode child in this.GetChildrenByType<FilterNode>())
                {
                    sb.AppendLine("&" + child.GetVariableNameFromId("TempFilterVariable") + " = &" + child.GetVariableNameFromId("FilterVariable"));
                }

                sb.AppendLine(string.Format("{0}.Visible = True", ((BaseDesignerNode)this).GetControlNameFromId("ModalBackground")));
                sb.AppendLine(string.Format("{0}.Visible = True", ((BaseDesignerNode)this).GetControlNameFromId("FiltersContainerTable")));
                sb.AppendLine("EndComposite");
                return sb.ToString();
            }
            return null;
        }

        // Hides the background and container without copying TempFilterVariable back; only
        // RefreshFilters applies edited values.
        [BaseDesignerNodeMethodImplementerAttribute("CloseFilters")]
        public string GenerateCloseFiltersEvent()
        {
            /* OnDemand logic
             * CloseButton Event : On the CloseFilterButton in the Filters control
             * Corresponding Action : Collapse "Mask" & "OnDemandFiltersContainerTable".
             */

            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Composite");
                sb.AppendLine(string.Format("{0}.Visible = False", ((BaseDesignerNode)this).GetControlNameFromId("ModalBackground")));
                sb.AppendLine(string.Format("{0}.Visible = False", ((BaseDesignerNode)this).GetControlNameFromId("FiltersContainerTable")));
                sb.AppendLine("EndComposite");
                return sb.ToString();
            }
            return null;
        }

        // Native returns null. FixedPosition emits only Refresh inside the Composite block.
        // OnDemand first hides both controls, then copies each TempFilterVariable into its
        // FilterVariable, and only then emits Refresh. This order makes Refresh run with the newly
        // applied values.
        [BaseDesignerNodeMethodImplementerAttribute("RefreshFilters")]
        public string GenerateRefreshFiltersEvent()
        {
            /*
             * OnDemandlogic
             * Event 1: onSearchButton
             * Activity :
             * Collapse Mask & Filters Control in OnDemand Grid View
             * Copy Temp Filter Attribute values to Filter Attributes 
             * Call Refresh
             */

            if (this.VisualizationMode == VisualizationModeEnum.Native)
                return null;

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Composite");

            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                sb.AppendLine(this.GetControlNameFromId("ModalBackground") + ".Visible = False");
                sb.AppendLine(this.GetControlNameFromId("FiltersContainerTable") + ".Visible = False");

                // Have to copy over the contents of the Temp Filter array/table to user controls.
                foreach (FilterNode child in this.GetChildrenByType<FilterNode>())
                {
                    sb.AppendLine("&" + child.GetVariableNameFromId("FilterVariable") + " = &" + child.GetVariableNameFromId("TempFilterVariable"));
                }
            }

            //Fire Refresh to revolve the data / grid 
            sb.AppendLine("Refresh");

            sb.AppendLine("EndComposite");                
            return sb.ToString();
        }

        // None of these generated events take parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Returning false leaves the generated event definitions with no user-supplied parameters
        // kept.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion

        #region BaseDesignerNode Members

        // A fixed help page id, the same for every instance of this node.
        public override int GetHelpPageId()
        {
            return 20000;
        }

        #endregion
    }

}
