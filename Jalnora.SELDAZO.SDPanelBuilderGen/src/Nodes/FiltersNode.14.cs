/*
 * Builds the layout XML and generated event code for a filters section of a panel designer,
 * choosing the shape from VisualizationMode. Native mode produces no layout and allows only one
 * child filter. FixedPosition clones a top-filters template from the layout root, fills its inner
 * table and wires its search button. OnDemand clones an on-demand template, sums its row heights
 * to size a canvas item, and adds a full-size modal background canvas item beneath it. The
 * generated events toggle the visibility of those two controls. They also copy each child's
 * FilterVariable into TempFilterVariable on show, and back again on refresh, so edits only take
 * effect when the user searches.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Objects;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using LanviRa.Resources;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // The control and method ids declared here are the ones passed to GetControlNameFromId and
    // GetEventNameFromId below. Each name template embeds {InternalName}, so two filter nodes in
    // one panel get distinct control and event names.
    [NodeDefinition("Filters",
        false,
        "LanviRa.Resources.Icons, Filters",
        typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false)]

    [ControlDef("FiltersTable", ControlType_Enum.Generated, ControlVisibilityType_Enum.None, "FiltersTable_{InternalName}")]
    [ControlDef("CloseFilters", ControlType_Enum.Generated, ControlVisibilityType_Enum.None, "CloseFilters_{InternalName}")]
    [ControlDef("ShowFilters", ControlType_Enum.Generated, ControlVisibilityType_Enum.None, "ShowFilters_{InternalName}")]
    [ControlDef("GridFilterInner", ControlType_Enum.Generated, ControlVisibilityType_Enum.None, "GridFilterInner_{InternalName}")]
    [ControlDef("RefeshFilters", ControlType_Enum.Generated, ControlVisibilityType_Enum.None, "RefeshFilters_{InternalName}")]
    [ControlDef("ModalBackground", ControlType_Enum.Generated, ControlVisibilityType_Enum.None, "ModalBackground_{InternalName}")]
    [ControlDef("FiltersContainerTable", ControlType_Enum.Generated, ControlVisibilityType_Enum.None, "FiltersContainerTable_{InternalName}")]

    [MethodDef("RefreshFilters", MethodType_Enum.Generated, MethodVisibilityType_Enum.None, "'E_RefreshFilters_{InternalName}'")]
    [MethodDef("CloseFilters", MethodType_Enum.Generated, MethodVisibilityType_Enum.None, "'E_CloseFilters_{InternalName}'")]
    [MethodDef("ShowFilters", MethodType_Enum.Generated, MethodVisibilityType_Enum.None, "'E_ShowFilters_{InternalName}'")]
    [MethodDef("ModalTap", MethodType_Enum.Generated, MethodVisibilityType_Enum.None, "ModalBackground_{InternalName}.Tap")]
    public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
    {
        // GetDefaultValue has a case for this property; the value picks which layout method and
        // which event bodies are produced.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public VisualizationModeEnum VisualizationMode
        {
            // The bag key must match the string cases in GetDefaultValue and IsVisibleProperty, so
            // renaming one without the others breaks defaults or visibility.
            get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
            set { SetPropertyValue("VisualizationMode", value); }
        }

        // IsVisibleProperty hides this property when VisualizationMode is Native.
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        #region Methods

        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            // Native mode never produces a layout (GetLayout throws), and ResponsiveSizes is only
            // read by the layout methods, so the property has no effect there.
            if (propertyName == "ResponsiveSizes" && this.VisualizationMode == VisualizationModeEnum.Native)
            {
                return false;
            }
            return true;
        }

        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "VisualizationMode":
                    // Zero or one child uses the single-filter default as it is; two or more use
                    // the multiple-filter setting, which is stored as a string and parsed by name.
                    if (this.Children.Count < 2)
                    {
                        value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().SingleFilterDefaultVisualization;
                    }
                    else
                    {
                        // Enum.Parse throws if the settings string is not a VisualizationModeEnum
                        // member name.
                        value = Enum.Parse(typeof(VisualizationModeEnum), ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().MultipleFilterDefaultVisualization);
                    }
                    break;
                case "ResponsiveSizes":
                    value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;

                default:
                    value = null;
                    break;
            }
            // Unknown property names, and defaults that resolve to null, report false so the
            // caller knows no default was supplied.
            return (value != null);
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            // Native mode allows at most one child. With two or more, a warning is added and
            // validation fails.
            if (this.VisualizationMode == VisualizationModeEnum.Native)
            {
                //only one filter can be shown natively
                if (this.Children.Count > 1)
                {
                    output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.WARNING, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20774", Messages.MoreInformation)));
                    return false;
                }
            }
            else if (this.Children.Count > 0)
            {
                //filters must be received as parameters
                SDPanel panel = ((FormDesignerPart)this.FormDesignerPart).KBObject as SDPanel;
                // The rules source is upper-cased so the parameter check below ignores case.
                string rules = panel.Parts.Get<VirtualRulesPart>().Source.ToUpperInvariant();
                // Each child's FilterVariable must appear as "&NAME" somewhere in the rules. This
                // is a plain substring test, and one missing variable adds a single error.
                if (this.Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpperInvariant())))
                    output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.ERROR, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20773", Messages.MoreInformation)));
            }

            // Only the Native multi-child case returns false; the parameter error is reported but
            // validation still returns true.
            return true;
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Dispatches on the mode; Native and any unlisted value throw instead of returning a
            // layout.
            switch (this.VisualizationMode)
            {
                case VisualizationModeEnum.Native:
                    throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
                case VisualizationModeEnum.FixedPosition:
                    return this.GetLayoutForOnTopFilters(s, layoutRoot);
                case VisualizationModeEnum.OnDemand:
                    return GetLayoutForOnDemandFilters(s, layoutRoot);
                default:
                    throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
            }
        }

        // Returns two canvas items wrapped in a <dummy> element so the result is a single XML
        // root. The first holds the filters container, with its z-order coming from
        // GetCanvasItemSize (default 3). The second is the full-size modal background at z-order
        // 2.
        private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder sb = new StringBuilder();
            //dummy root element
            sb.Append("<dummy>");
            //filters container
            XmlDocument filtersDoc = new XmlDocument();
            // The container XML is parsed again so its row heights can be read before the canvas
            // item is sized.
            filtersDoc.LoadXml(this.GetLayoutForOnDemandFiltersTable(s, layoutRoot));

            // heightChange accumulates the numeric part of each row's "NNdip" rowHeight. For rows
            // "40dip" and "60dip" the total is 100. If any row has no rowHeight or a non-dip value
            // such as "50%", heightAssigned turns false and the loop stops. With no rows it stays
            // true with a total of 0.
            int heightChange = 0;
            bool heightAssigned = true;
            Regex regex = new Regex(@"(\d+)dip");
            //child table heights
            foreach (XmlNode row in filtersDoc.SelectNodes(@"./table/row"))
            {
                string height = row.Attributes["rowHeight"] != null ? ((string)row.Attributes["rowHeight"].Value) : null;
                if (height == null)
                {
                    heightAssigned = false;
                    break;
                }
                else
                {
                    if (regex.IsMatch(height))
                    {
                        MatchCollection mc = regex.Matches(height);
                        int actualHeight = int.Parse(mc[0].Groups[1].Value);
                        heightChange += actualHeight;
                    }
                    else
                    {
                        heightAssigned = false;
                        break;
                    }
                }
            }

            string left, width, right, top, canvasHeight, bottom;
            int ls;
            // Geometry comes from user attributes on the template's container; the computed total
            // is only used when the user height is "0dip".
            GetCanvasItemSize(heightAssigned, heightChange, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out ls);
            sb.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, ls));
            sb.Append(filtersDoc.OuterXml);
            sb.Append(SDLayoutHelper.EndCanvasItem());
            //modal background for tap
            sb.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
            // The background is an empty table whose class comes from the designer settings; its
            // name matches the one hidden and shown by the generated events.
            sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("ModalBackground"), new ClassType(((FormDesignerPart)this.FormDesignerPart).Model, ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true));
            sb.Append(SDLayoutHelper.EndTable());
            sb.Append(SDLayoutHelper.EndCanvasItem());
            sb.Append("</dummy>");

            return sb.ToString();
        }

        // Reads user-set geometry from the parent of the OnDemandFiltersContainerTable template
        // node, which must exist in layoutRoot. A userHeight of "0dip" means the height is
        // computed: with heightAssigned true and height 100 it becomes "100dip", otherwise "100%".
        // A missing userHeight, or any other missing attribute, yields null.
        private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
        {
            XmlNode userCustomizations = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;
            string px = null;
            zOrder = 3;
            if (userCustomizations.Attributes["userHeight"] != null)
            {
                px = (string)userCustomizations.Attributes["userHeight"].Value;
                if (px == "0dip")
                {
                    canvasHeight = (heightAssigned ? string.Format("{0}dip", height) : "100%");
                }
                else
                {
                    canvasHeight = px;
                }
            }
            else
            {
                canvasHeight = null;
            }

            left = userCustomizations.Attributes["userLeft"] != null ? ((string)userCustomizations.Attributes["userLeft"].Value) : null;
            width = userCustomizations.Attributes["userWidth"] != null ? ((string)userCustomizations.Attributes["userWidth"].Value) : null;
            right = userCustomizations.Attributes["userRight"] != null ? ((string)userCustomizations.Attributes["userRight"].Value) : null;
            top = userCustomizations.Attributes["userTop"] != null ? ((string)userCustomizations.Attributes["userTop"].Value) : null;
            bottom = userCustomizations.Attributes["userBottom"] != null ? ((string)userCustomizations.Attributes["userBottom"].Value) : null;
            if (userCustomizations.Attributes["zOrder"] != null)
            {
                // int.Parse throws if the stored zOrder is not an integer.
                zOrder = int.Parse((string)userCustomizations.Attributes["zOrder"].Value);
            }
        }

        private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
        {
            // XmlNode.Clone copies the subtree deeply, so the edits below never change the
            // template in layoutRoot. The copy is renamed to this node's own FiltersContainerTable
            // control.
            XmlNode userCustomizations = ((XmlNode)layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable"))).Clone();
            userCustomizations.Attributes["controlName"].Value = this.GetControlNameFromId("FiltersContainerTable");
            XmlNode innerTableDesigner = (XmlNode)userCustomizations.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
            // The inner template's parent element has its contents replaced by the generated table
            // for this layout size. The table is named with this node's FiltersTable control.
            innerTableDesigner.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null, (((FormDesignerPart)this.FormDesignerPart).RootElement as SDForm).GetGridScrollHeightMap());
            // A height on the generated table is copied as rowHeight onto the enclosing row;
            // GetLayoutForOnDemandFilters later sums these rowHeight values to size the canvas
            // item.
            if (innerTableDesigner.FirstChild.Attributes["height"] != null && innerTableDesigner.FirstChild.Attributes["height"].Value != null)
            {
                SDLayoutHelper.SetProperty(innerTableDesigner.ParentNode, "rowHeight", (string)innerTableDesigner.FirstChild.Attributes["height"].Value);
            }

            // The search button is wired to this node's RefreshFilters event. If it has no caption
            // attribute, an empty one is set.
            XmlNode refeshBt = (XmlNode)userCustomizations.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
            SDLayoutHelper.SetProperty(refeshBt, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));
            if (refeshBt.Attributes["caption"] == null)
            {
                SDLayoutHelper.SetProperty(refeshBt, "caption", "");
            }
            // The close button is wired to CloseFilters and gets the same empty-caption default.
            XmlNode closeBt = (XmlNode)userCustomizations.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
            SDLayoutHelper.SetProperty(closeBt, "onClickEvent", this.GetEventNameFromId("CloseFilters"));
            if (closeBt.Attributes["caption"] == null)
            {
                SDLayoutHelper.SetProperty(closeBt, "caption", "");
            }
            return userCustomizations.OuterXml;
        }

        // Works like the on-demand table, but on the TopFilters template. It keeps the template's
        // container name, copies no rowHeight, and wires only the search button.
        private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
        {
            //container node
            XmlNode userCustomizations = ((XmlNode)layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable"))).Clone();
            //inner table
            XmlNode innerTableDesigner = (XmlNode)userCustomizations.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;
            innerTableDesigner.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null, (((FormDesignerPart)this.FormDesignerPart).RootElement as SDForm).GetGridScrollHeightMap());
            //search button
            XmlNode refeshBt = (XmlNode)userCustomizations.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
            SDLayoutHelper.SetProperty(refeshBt, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));
            return userCustomizations.OuterXml;
        }

        // Row and cell grouping is computed entirely by the shared layout helper.
        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }
        // Tapping the background produces the same code as CloseFilters. In modes other than
        // OnDemand it returns null, since there is no modal background to hide.
        [BaseDesignerNodeMethodImplementer("ModalTap")]
        public string GenerateModalTapEvent()
        {
            if (VisualizationMode != VisualizationModeEnum.OnDemand)
                return null;
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Composite");
            sb.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
            sb.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
            sb.AppendLine("EndComposite");            

            return sb.ToString();
        }
        [BaseDesignerNodeMethodImplementer("ShowFilters")]
        public string GenerateShowFiltersEvent()
        {
            if (VisualizationMode != VisualizationModeEnum.OnDemand)
                return null;
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Composite");
            // Only FilterNode children are copied. Each current filter value is staged into its
            // temporary variable, so the open panel edits the temps and not the live filters.
            foreach (FilterNode child in this.GetChildrenByType<FilterNode>())
            {                             
                sb.AppendLine(string.Format("&{0} = &{1}", child.GetVariableNameFromId("TempFilterVariable"), child.GetVariableNameFromId("FilterVariable")));
            }
            // Both controls are made visible in one composite block, together with the staging
            // assignments.
            sb.AppendLine(string.Format("{0}.Visible = True", this.GetControlNameFromId("ModalBackground")));
            sb.AppendLine(string.Format("{0}.Visible = True", this.GetControlNameFromId("FiltersContainerTable")));
            sb.AppendLine("EndComposite");
            return sb.ToString();
        }
        [BaseDesignerNodeMethodImplementer("CloseFilters")]
        public string GenerateCloseFiltersEvent()
        {
            // Hides the same two controls as the modal tap, and the temporary values are discarded
            // without being copied back.
            if (VisualizationMode != VisualizationModeEnum.OnDemand)
                return null;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Composite");
            sb.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
            sb.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));            
            sb.AppendLine("EndComposite");
            return sb.ToString();
        }
        [BaseDesignerNodeMethodImplementer("RefreshFilters")]
        public string GenerateRefreshFiltersEvent()
        {
            // FixedPosition produces just a Composite with Refresh. OnDemand first hides the panel
            // and commits each temp back, for example "&Filter = &TempFilter", before refreshing,
            // so the refresh sees the new values.
            if (VisualizationMode == VisualizationModeEnum.Native)
                return null;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Composite");
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                sb.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
                sb.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
                foreach (var child in this.GetChildrenByType<FilterNode>())
                {
                    sb.AppendLine(string.Format("&{0} = &{1}", child.GetVariableNameFromId("FilterVariable"), child.GetVariableNameFromId("TempFilterVariable")));
                }
            }
            sb.AppendLine("Refresh");
            sb.AppendLine("EndComposite");
            return sb.ToString();
        }
        // No generated method here takes parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }
        // User-edited parameters are not preserved for any of these generated methods.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion

        // Returns a fixed help page id, without regard to mode or children.
        public override int GetHelpPageId()
        {
            return 20000;
        }
    }
}
