/*
 * Generates the layout, validation and event code for a panel's filters section. It works in one
 * of three visualization modes: fixed position, on demand or native. Layout methods clone template
 * tables from the layout root XML, fill in the filters grid for the requested layout size, and
 * hook the search and close buttons to this node's events. On-demand mode also wraps the result in
 * canvas items with a full-screen modal background. The event generators emit Composite blocks
 * that show or hide that background and container and copy values between each FilterNode child's
 * TempFilterVariable and FilterVariable, so on-demand edits reach the filter variables only
 * through RefreshFilters.
 */
using System;
using System.Linq;
using System.Xml;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Text.RegularExpressions;
using Artech.Common.Location;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Common.Properties;

using GarmeLin.WorkWithDevices.Parts;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // The ids declared here are the ones passed to GetControlNameFromId and GetEventNameFromId
    // below; each template carries an {InternalName} placeholder.
    [ControlDef("CloseFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "CloseFilters_{InternalName}")]
    [ControlDef("ShowFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "ShowFilters_{InternalName}")]
    [ControlDef("GridFilterInner", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "GridFilterInner_{InternalName}")]
    [ControlDef("RefeshFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "RefeshFilters_{InternalName}")]
    [ControlDef("ModalBackground", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "ModalBackground_{InternalName}")]
    [ControlDef("FiltersContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "FiltersContainerTable_{InternalName}")]
    [ControlDef("FiltersTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "FiltersTable_{InternalName}")]

    [MethodDef("CloseFilters", MethodType_Enum.Internal, MethodVisibilityType_Enum.Internal, "'E_CloseFilters_{InternalName}'")]
    [MethodDef("ModalTap", MethodType_Enum.Internal, MethodVisibilityType_Enum.Internal, "ModalBackground_{InternalName}.Tap")]
    [MethodDef("ShowFilters", MethodType_Enum.Internal, MethodVisibilityType_Enum.Internal, "'E_ShowFilters_{InternalName}'")]
    [MethodDef("RefreshFilters", MethodType_Enum.Internal, MethodVisibilityType_Enum.Internal, "'E_RefreshFilters_{InternalName}'")]

    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
    {

        // Its default is produced in GetDefaultValue from the panel designer settings and depends
        // on how many children the node has.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public VisualizationModeEnum VisualizationMode
        {
            get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
            set { SetPropertyValue("VisualizationMode", value); }
        }

        // Hidden in Native mode by IsVisibleProperty; its default comes from the
        // attributes-section helper via GetDefaultValue.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        // Returns false only for ResponsiveSizes while the mode is Native; every other property,
        // and ResponsiveSizes in the other modes, stays visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return propertyName != "ResponsiveSizes" || VisualizationMode != VisualizationModeEnum.Native;
        }

        // Returns true only when a default was produced; any property name other than the two
        // handled leaves value null and returns false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "VisualizationMode":
                    {
                        // Zero or one child uses the single-filter setting as is, while two or
                        // more children use the multiple-filter setting.
                        if (Children.Count < 2)
                        {
                            var settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
                            value = settings.SingleFilterDefaultVisualization;
                        }
                        else
                        {
                            var settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
                            // The multiple-filter setting is a string, so it is parsed by member
                            // name; Enum.Parse throws if it names no VisualizationModeEnum member.
                            value = Enum.Parse(typeof(VisualizationModeEnum), settings.MultipleFilterDefaultVisualization);
                        }

                        break;
                    }
                case "ResponsiveSizes":
                    {
                        value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                        break;
                    }

            }

            return value != null;
        }


        // Native mode with more than one child is a Severe error that ends validation with false;
        // the parm check below only adds a Critical message and still lets the method return true.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if ((this.VisualizationMode == VisualizationModeEnum.Native) && (this.Children.Count > 1))
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationOnlyOneNative, MessageLevel.Severe, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20774", LanviRa.Resources.Messages.MoreInformation)));
                return false;
            }

            if (this.VisualizationMode != VisualizationModeEnum.Native && this.Children.Count > 0)
            {
                SDPanel sdForm = FormDesignerPart.KBObject as SDPanel;

                var RulesPart = sdForm.Parts.Get<VirtualRulesPart>();
                // Uppercasing both the rules text and the searched names makes the check
                // case-insensitive; a null Source leaves rules null, which counts as every filter
                // being absent.
                string rules = RulesPart.Source == null ? null : RulesPart.Source.ToUpper();

                // For a child whose FilterVariable is named Name, the rules must contain "&NAME"
                // somewhere; one missing child is enough to add the message.
                if (rules == null || this.Children.Any(child => !rules.Contains("&" + (child.GetVariableNameFromId("FilterVariable")).ToUpper())))
                {
                    output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationMustBeInParm, MessageLevel.Critical, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20773", LanviRa.Resources.Messages.MoreInformation)));
                }
            }

            return true;
        }

        // Native and unrecognised modes throw, so this must only be called for FixedPosition or
        // OnDemand nodes.
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {

            switch (VisualizationMode)
            {
                case VisualizationModeEnum.FixedPosition:
                    {
                        return GetLayoutForOnTopFilters(s, layoutRoot);
                    }
                case VisualizationModeEnum.OnDemand:
                    {
                        return GetLayoutForOnDemandFilters(s, layoutRoot);
                    }
                case VisualizationModeEnum.Native:
                    {
                        throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutCannotBeGeneratedForNativeRender);
                    }
                default:
                    {
                        throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDFiltersRenderUnknown);
                    }
            }

        }

        // The wrapping <dummy> element lets the two sibling canvas items travel as one well-formed
        // XML string.
        private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder layout = new StringBuilder();
            layout.Append("<dummy>");
            XmlDocument buutonsContainer = new XmlDocument();
            buutonsContainer.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));

            int prevHeight = 0;
            bool actualButtonsWorkAsFilters = true;
            // Captures the number before "dip"; for rows of "40dip" and "60dip" the loop below
            // sums prevHeight to 100.
            Regex regex = new Regex("(\\d+)dip");


            var it = buutonsContainer.SelectNodes("./table/row").GetEnumerator();
            while (it.MoveNext())
            {
                var item = (XmlNode)it.Current;

                string rowHeight;
                if (item.Attributes["rowHeight"] != null)
                    rowHeight = item.Attributes["rowHeight"].Value;
                else
                    rowHeight = null;
                // A row without rowHeight, or without a dip value, stops the summing and marks the
                // height as unknown, so GetCanvasItemSize falls back to a percentage.
                if (rowHeight == null || !regex.IsMatch(rowHeight))
                {
                    actualButtonsWorkAsFilters = false;
                    break;
                }
                else
                    prevHeight += int.Parse(regex.Matches(rowHeight)[0].Groups[1].Value);
            }

            string left, width, right, top, canvasHeight, bottom;
            int zOrder;
            GetCanvasItemSize(actualButtonsWorkAsFilters, prevHeight, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);

            // The filters container sits in the first canvas item, using the template's position
            // and its zOrder, which is 3 when the template gives none.
            layout.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
            layout.Append(buutonsContainer.OuterXml);
            layout.Append(SDLayoutHelper.EndCanvasItem());

            // The second canvas item spans the whole area at zOrder 2 and holds the
            // ModalBackground table, which CollapseSpace hides without reserving room until the
            // show event makes it visible.
            layout.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
            layout.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"), new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true, null));
            layout.Append(SDLayoutHelper.EndTable());
            layout.Append(SDLayoutHelper.EndCanvasItem());
            layout.Append("</dummy>");

            return layout.ToString();

        }

        // Reads the user position attributes from the element enclosing the
        // OnDemandFiltersContainerTable template; each one the template lacks is returned as null.
        private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
        {
            XmlNode item;
            item = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;

            if (item.Attributes["userHeight"] != null)
            {
                string userHeight = item.Attributes["userHeight"].Value;
                // "0dip" asks for a computed height: with heightAssigned and height 100 it becomes
                // "100dip", otherwise "100%"; any other value is used as given.
                if (userHeight == "0dip")
                    canvasHeight = heightAssigned ? string.Format("{0}dip", height) : "100%";
                else
                    canvasHeight = userHeight;
            }
            else
                canvasHeight = null;

            if (item.Attributes["userLeft"] != null)
                left = (string)item.Attributes["userLeft"].Value;
            else
                left = null;

            if (item.Attributes["userWidth"] != null)
                width = (string)item.Attributes["userWidth"].Value;
            else
                width = null;

            if (item.Attributes["userRight"] != null)
                right = (string)item.Attributes["userRight"].Value;
            else
                right = null;

            if (item.Attributes["userTop"] != null)
                top = (string)item.Attributes["userTop"].Value;
            else
                top = null;

            if (item.Attributes["userBottom"] != null)
                bottom = (string)item.Attributes["userBottom"].Value;
            else
                bottom = null;

            // Defaults to 3, which stacks the container above the modal background canvas item at
            // zOrder 2.
            if (item.Attributes["zOrder"] != null)
                zOrder = Convert.ToInt32(item.Attributes["zOrder"].Value);
            else
                zOrder = 3;
        }

        private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
        {
            // Cloning keeps the shared layout root untouched, since this node edits the copy's
            // names, contents and buttons.
            XmlNode result = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();

            result.Attributes["controlName"].Value = GetControlNameFromId("FiltersContainerTable");       

            // The element enclosing the inner-table template has its whole content replaced by the
            // generated grid for layout size s, so the template's own inner table is discarded.
            XmlNode outerTable = result.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
            outerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());

            // When the generated grid reports a height, it is copied as rowHeight onto the next
            // element up, where the row-height sum in GetLayoutForOnDemandFilters can pick it up.
            if (outerTable.FirstChild.Attributes["height"] != null && outerTable.FirstChild.Attributes["height"].Value != null)
                SDLayoutHelper.SetProperty(outerTable.ParentNode, "rowHeight", outerTable.FirstChild.Attributes["height"].Value);

            //Search Button
            XmlNode SearchButton = result.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
            // Search runs the RefreshFilters event, which hides the panel and applies the
            // temporary values.
            SDLayoutHelper.SetProperty(SearchButton, "onClickEvent", GetEventNameFromId("RefreshFilters"));
            // When the template has no caption, an empty one is set so the attribute exists.
            if (SearchButton.Attributes["caption"] == null)
                SDLayoutHelper.SetProperty(SearchButton, "caption", "");

            //Close Button
            XmlNode CloseButton = result.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
            // Close runs the CloseFilters event, which hides the panel without applying the
            // temporary values.
            SDLayoutHelper.SetProperty(CloseButton, "onClickEvent", GetEventNameFromId("CloseFilters"));
            if (CloseButton.Attributes["caption"] == null)
                SDLayoutHelper.SetProperty(CloseButton, "caption", "");

            return result.OuterXml;

        }

        // Fixed-position filters keep the template container name and get only a search button;
        // there is no close button, modal background or canvas wrapping.
        private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode result = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();

            XmlNode innerTable = result.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;

            innerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());

            XmlNode OnTopFiltersSearchButton = result.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
            SDLayoutHelper.SetProperty(OnTopFiltersSearchButton, "onClickEvent", GetEventNameFromId("RefreshFilters"));


            return result.OuterXml;

        }


        // Delegates to the layout helper, which builds the rows and cells from this node.
        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }


        // Produces the same hide pair as CloseFilters, so tapping the background discards
        // on-demand edits; any mode other than OnDemand returns null.
        [BaseDesignerNodeMethodImplementer("ModalTap")]
        public string GenerateModalTapEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("Composite");
                sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
                sb.AppendLine( String.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable") ));
                sb.AppendLine("EndComposite");

                return sb.ToString();
            }

            return null;
        }

        // Before showing the panel, each FilterNode child's committed FilterVariable is copied
        // into its TempFilterVariable, so the panel opens with the values currently applied.
        [BaseDesignerNodeMethodImplementer("ShowFilters")]
        public string GenerateShowFiltersEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("Composite");

                // Only FilterNode children are visited; children of other types get no assignment.
                var it = this.GetChildrenByType<FilterNode>().GetEnumerator();
                while (it.MoveNext())
                {
                    FilterNode node = it.Current;

                    sb.AppendLine(String.Format("&{0} = &{1}", node.GetVariableNameFromId("TempFilterVariable"), node.GetVariableNameFromId("FilterVariable")));
                }

                sb.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("ModalBackground")));
                sb.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("FiltersContainerTable")));
                sb.AppendLine("EndComposite");
                return sb.ToString();
            }

            return null;

        }

        // No temporary values are copied back here, so whatever was changed while the panel was
        // open never reaches the FilterVariable values.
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

        [BaseDesignerNodeMethodImplementer("RefreshFilters")]
        public string GenerateRefreshFiltersEvent()
        {
            // Both FixedPosition and OnDemand produce a Refresh; only Native returns null.
            if (VisualizationMode != VisualizationModeEnum.Native)
            {

                StringBuilder sb = new StringBuilder();

                sb.AppendLine("Composite");

                // In OnDemand the panel is hidden and each TempFilterVariable is copied into its
                // FilterVariable before Refresh, so the refresh runs with the edited values.
                if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
                {
                    sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
                    sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));

                    var it = this.GetChildrenByType<FilterNode>().GetEnumerator();
                    while (it.MoveNext())
                    {
                        FilterNode node = it.Current;

                        sb.AppendLine(String.Format("&{0} = &{1}", node.GetVariableNameFromId("FilterVariable"), node.GetVariableNameFromId("TempFilterVariable")));
                    }
                }

                // In FixedPosition the block holds only Refresh.
                sb.AppendLine("Refresh");
                sb.AppendLine("EndComposite");
                return sb.ToString();
            }

            return null;
        }

        // None of this node's methods declare parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Returning false means user-entered parameters for these methods are not kept.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        public override int GetHelpPageId()
        {
            int pgid = 20000;
            return pgid;
        }

    }





}
