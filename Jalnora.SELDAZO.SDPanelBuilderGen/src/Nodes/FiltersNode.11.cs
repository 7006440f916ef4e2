/*
 * Implements a designer node for a panel's filters section: it holds the section's display mode
 * and responsive sizes, checks the setup, writes the section's layout XML and produces the event
 * code that shows, hides and applies the filters. VisualizationMode is the shared state behind
 * nearly everything: Native cannot produce a layout and gets no event code, FixedPosition gets an
 * inline filter table with a search button, and OnDemand gets a hidden container, a full-canvas
 * modal background and show, close and tap events. Layout generation needs a layoutRoot that
 * already holds the named template tables; these are cloned, renamed and filled with the generated
 * filter table. The OnDemand events work as a pair: showing copies each filter variable into a
 * temporary one, and refreshing copies the temporaries back before refreshing, so closing without
 * refreshing drops the edits.
 */
using System;
using System.Text;
using LanviRa.Utils;
using LanviRa.Resources;
using System.Xml;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Helpers.Strings;
using Artech.Genexus.Common.Parts;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using GarmeLin.WorkWithDevices.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Artech.Genexus.Common.CustomTypes;
using System.Linq;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using GarmeLin.WorkWithDevices.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // All seven controls are tables named per instance through {InternalName}, and the ModalTap
    // method's name is the Tap event of the ModalBackground control, so the tap handler binds to
    // the background table built in GetLayoutForOnDemandFilters.
    [NodeDefinition(
          Id = "Filters",
          Icon = "LanviRa.Resources.Icons, Filters",
          IconType = typeof(LanviRa.Resources.Icons),
          NewRowOnNewSection = false,
          InternalNameVisible = false),
          ControlDef(Id = "FiltersTable", Type = (ControlType_Enum.Table), VisibilityType = ControlVisibilityType_Enum.SelectedDue, NameFormat = "FiltersTable_{InternalName}"),
          ControlDef(Id = "GridFilterInner", Type = (ControlType_Enum.Table), VisibilityType = ControlVisibilityType_Enum.SelectedDue, NameFormat = "GridFilterInner_{InternalName}"),
          ControlDef(Id = "RefeshFilters", Type = (ControlType_Enum.Table), VisibilityType = ControlVisibilityType_Enum.SelectedDue, NameFormat = "RefeshFilters_{InternalName}"),
          ControlDef(Id = "CloseFilters", Type = (ControlType_Enum.Table), VisibilityType = ControlVisibilityType_Enum.SelectedDue, NameFormat = "CloseFilters_{InternalName}"),
          ControlDef(Id = "ShowFilters", Type = (ControlType_Enum.Table), VisibilityType = ControlVisibilityType_Enum.SelectedDue, NameFormat = "ShowFilters_{InternalName}"),
          ControlDef(Id = "ModalBackground", Type = (ControlType_Enum.Table), VisibilityType = ControlVisibilityType_Enum.SelectedDue, NameFormat = "ModalBackground_{InternalName}"),
          ControlDef(Id = "FiltersContainerTable", Type = (ControlType_Enum.Table), VisibilityType = ControlVisibilityType_Enum.SelectedDue, NameFormat = "FiltersContainerTable_{InternalName}"),
          MethodDef(Id = "RefreshFilters", Type = (MethodType_Enum.Normal), VisibilityType = MethodVisibilityType_Enum.SelectedDue, NameFormat = "'E_RefreshFilters_{InternalName}'"),
          MethodDef(Id = "CloseFilters", Type = (MethodType_Enum.Normal), VisibilityType = MethodVisibilityType_Enum.SelectedDue, NameFormat = "'E_CloseFilters_{InternalName}'"),
          MethodDef(Id = "ShowFilters", Type = (MethodType_Enum.Normal), VisibilityType = MethodVisibilityType_Enum.SelectedDue, NameFormat = "'E_ShowFilters_{InternalName}'"),
          MethodDef(Id = "ModalTap", Type= (MethodType_Enum.Normal), VisibilityType= MethodVisibilityType_Enum.SelectedDue, NameFormat= "ModalBackground_{InternalName}.Tap")]
    public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
    {
        // Stored in the property bag under "VisualizationMode"; GetDefaultValue supplies its
        // default from the designer settings, and it selects both the layout path and which events
        // emit code.
        [NodePropertyDefinition,
            BaseDesignerNodeDefaultValueResolver("")]
        public VisualizationModeEnum VisualizationMode
        {
            get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
            set { SetPropertyValue("VisualizationMode", value); }
        }

        // Hidden by IsVisibleProperty when VisualizationMode is Native.
        [NodePropertyDefinition,
            BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"),
            BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        // Returns false only for ResponsiveSizes in Native mode; every other property, and
        // ResponsiveSizes in the other modes, stays visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return (propertyName != "ResponsiveSizes" || VisualizationMode != VisualizationModeEnum.Native);
        }

        // Returns true when a default was produced. For VisualizationMode the choice depends on
        // the child count: two or more children use the multiple-filter setting, fewer use the
        // single-filter setting; any other property name yields null and false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "ResponsiveSizes")
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else if (propertyName == "VisualizationMode")
            {
                // The multiple-filter setting is turned into the enum by name through Enum.Parse,
                // which throws if the stored text names no member; the single-filter setting is
                // used as it is.
                if (Children.Count >= 2)
                    value = Enum.Parse(typeof(VisualizationModeEnum), ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().MultipleFilterDefaultVisualization);
                else
                    value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().SingleFilterDefaultVisualization;
            }
            else
                value = null;
            return value != null;
        }

        // Two checks: in a non-Native mode every child's filter variable must appear in the
        // panel's rules as an error otherwise; in Native mode more than one child gives a warning
        // and a false result.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (this.VisualizationMode != VisualizationModeEnum.Native && this.Children.Count > 0)
            {
                var sdPanel = this.FormDesignerPart.KBObject as SDPanel;
                string rules = sdPanel.Parts.Get<VirtualRulesPart>().Source.ToUpperInvariant();

                // Both sides are uppercased, so the match ignores case; it is a substring search
                // for "&" plus the child's FilterVariable name anywhere in the rules source.
                if (rules == null || Children.Any(child => !rules.Contains(("&" + child.GetVariableNameFromId("FilterVariable")).ToUpperInvariant())))
                {
                    output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Error, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20773", Messages.MoreInformation)));
                }
            }

            if (this.VisualizationMode == VisualizationModeEnum.Native && this.Children.Count > 1)
            {
                output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.Warning, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20774", Messages.MoreInformation)));
                return false;
            }
            return true;
        }

        // Dispatches on VisualizationMode; Native and any unlisted value throw instead of
        // returning a layout.
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            switch (this.VisualizationMode)
            {
                case VisualizationModeEnum.Native:
                    throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
                case VisualizationModeEnum.FixedPosition:
                    return GetLayoutForOnTopFilters(s, layoutRoot);
                case VisualizationModeEnum.OnDemand:
                    return GetLayoutForOnDemandFilters(s, layoutRoot);
                default: throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
            }
        }

        // Produces two sibling canvas items, the filter container and the modal background,
        // wrapped in a <dummy> element so the result has a single root.
        private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder buffer = new StringBuilder();

            buffer.Append("<dummy>");

            XmlDocument doc;
            bool heightAssigned;
            System.Text.RegularExpressions.Regex regEx;

            doc = new XmlDocument();
            // The filled container table is parsed back into a document so its row heights can be
            // read and summed.
            doc.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));

            int height = 0;
            heightAssigned = true;
            // Sums the rowHeight of each row directly under the container table, e.g. rows of
            // "40dip" and "60dip" give 100. The first row with no rowHeight, or one without a
            // digits-then-dip value, stops the loop and clears heightAssigned; with no rows the
            // sum stays 0 and heightAssigned stays true.
            regEx = new System.Text.RegularExpressions.Regex(@"(\d+)dip");
            foreach (XmlNode filterNode in doc.SelectNodes("./table/row"))
            {
                string rowHeight = null;

                if (filterNode.Attributes["rowHeight"] != null)
                    rowHeight = filterNode.Attributes["rowHeight"].Value;
                if (rowHeight != null && regEx.IsMatch(rowHeight))
                {
                    height += int.Parse(regEx.Matches(rowHeight)[0].Groups[1].Value);
                }
                else
                {
                    heightAssigned = false;
                    break;
                }
            }

            string left, width, right, top, canvasHeight, bottom;
            int zOrder;
            // Position and size come from the element wrapping the template container in
            // layoutRoot, with the summed height used only when the template height is "0dip".
            GetCanvasItemSize(heightAssigned, height, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);

            buffer.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));

            buffer.Append(doc.OuterXml);

            buffer.Append(SDLayoutHelper.EndCanvasItem());

            // The background fills the whole canvas at zOrder 2, one less than the default zOrder
            // given to the filters item when the template sets none.
            buffer.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
            // Named from the ModalBackground control id so the generated Visible statements and
            // the ModalTap event refer to it; its class comes from the ModalBackgroundClass
            // designer setting.
            buffer.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"), new ClassType(this.FormDesignerPart.Model, ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true, null));
            buffer.Append(SDLayoutHelper.EndTable());
            buffer.Append(SDLayoutHelper.EndCanvasItem());

            buffer.Append("</dummy>");

            return buffer.ToString();
        }

        // Reads the user* placement attributes of the template's parent element; each missing
        // attribute leaves its out value null. zOrder defaults to 3 and is parsed with int.Parse,
        // which throws on non-integer text.
        private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
        {
            XmlNode Element = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;

            left = Element.Attributes["userLeft"] != null ? (string)Element.Attributes["userLeft"].Value : null;
            width = Element.Attributes["userWidth"] != null ? (string)Element.Attributes["userWidth"].Value : null;
            right = Element.Attributes["userRight"] != null ? (string)Element.Attributes["userRight"].Value : null;
            top = Element.Attributes["userTop"] != null ? (string)Element.Attributes["userTop"].Value : null;
            bottom = Element.Attributes["userBottom"] != null ? (string)Element.Attributes["userBottom"].Value : null;
            if (Element.Attributes["zOrder"] != null)
                zOrder = int.Parse((string)Element.Attributes["zOrder"].Value);
            else
                zOrder = 3;

            // Height rules: a percentage is kept, exactly "0dip" becomes the summed height (e.g.
            // "100dip") or "100%" when a row had no dip height, any other value is kept, and a
            // missing attribute gives null.
            if (Element.Attributes["userHeight"] != null)
            {
                string filterHeight = (string)Element.Attributes["userHeight"].Value;

                if (filterHeight.Contains("%"))
                    canvasHeight = filterHeight;
                else if (filterHeight.Contains("dip") && filterHeight == "0dip")
                    canvasHeight = heightAssigned ? string.Format("{0}dip", height) : "100%";
                else
                    canvasHeight = filterHeight;
            }
            else
            {
                canvasHeight = null;
            }
        }

        // Works on a clone of the template, so layoutRoot is left unchanged for later calls. The
        // clone is renamed to this node's FiltersContainerTable control name, which is the name
        // the show, close and tap events toggle.
        private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode Element = ((XmlNode)layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable"))).Clone();

            Element.Attributes["controlName"].Value = this.GetControlNameFromId("FiltersContainerTable");
            XmlNode OnDemandFiltersInnerTableParent = ((XmlNode)Element.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable"))).ParentNode;

            // Replaces the contents of the inner template table's parent with the table generated
            // for this layout size, named from the FiltersTable control id.
            OnDemandFiltersInnerTableParent.InnerXml = Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(
                this.ResponsiveSizes
                , s
                , layoutRoot
                , this
                , this.GetControlNameFromId("FiltersTable")
                , null
                , ((SDForm)this.FormDesignerPart.RootElement).GetGridScrollHeightMap());

            // Copies the generated table's height attribute to rowHeight on the element two levels
            // up, which is where the summing loop in GetLayoutForOnDemandFilters reads heights
            // when that element is a row of the container table.
            if (OnDemandFiltersInnerTableParent.FirstChild.Attributes["height"] != null
                && OnDemandFiltersInnerTableParent.FirstChild.Attributes["height"].Value != null)
            {
                SDLayoutHelper.SetProperty(
                    OnDemandFiltersInnerTableParent.ParentNode, "rowHeight", 
                    OnDemandFiltersInnerTableParent.FirstChild.Attributes["height"].Value);
            }

            // Both buttons are wired to this node's RefreshFilters and CloseFilters events, and an
            // empty caption is added when the template gives none.
            XmlNode SearchButton = (XmlNode)Element.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
            SDLayoutHelper.SetProperty(SearchButton, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));
            if (SearchButton.Attributes["caption"] == null)
                SDLayoutHelper.SetProperty(SearchButton, "caption", "");
            XmlNode CloseButton = (XmlNode)Element.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
            SDLayoutHelper.SetProperty(CloseButton, "onClickEvent", this.GetEventNameFromId("CloseFilters"));
            if (CloseButton.Attributes["caption"] == null)
                SDLayoutHelper.SetProperty(CloseButton, "caption", "");

            return Element.OuterXml;
        }

        // Same clone-and-fill approach on the top template, but the container keeps its template
        // name and only a search button is wired; there is no close button and no modal
        // background.
        private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode Element = ((XmlNode)layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable"))).Clone();

            XmlNode InnerTableParent = ((XmlNode)Element.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable"))).ParentNode;
            InnerTableParent.InnerXml = Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null, ((SDForm)this.FormDesignerPart.RootElement).GetGridScrollHeightMap());

            XmlNode SearchButton = (XmlNode)Element.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
            SDLayoutHelper.SetProperty(SearchButton, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));

            return Element.OuterXml;
        }

        // Cell layout is delegated to SDLayoutHelper.
        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        // In OnDemand mode emits the same code as GenerateCloseFiltersEvent, hiding the background
        // and the container in one Composite block; other modes get null.
        [BaseDesignerNodeMethodImplementer("ModalTap")]
        public string GenerateModalTapEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder generatedCode = new StringBuilder();

                generatedCode.AppendLine("Composite");

                generatedCode.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
                generatedCode.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));

                generatedCode.AppendLine("EndComposite");

                return generatedCode.ToString();
            }
            return null;
        }

        // In OnDemand mode copies each FilterNode child's filter variable into its temporary
        // variable, then shows the background and container. The filter controls therefore edit
        // copies, which only GenerateRefreshFiltersEvent writes back.
        [BaseDesignerNodeMethodImplementer("ShowFilters")]
        public string GenerateShowFiltersEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder generatedCode = new StringBuilder();

                generatedCode.AppendLine("Composite");

                // Only children of type FilterNode take part here, while validation looks at all
                // children.
                foreach (var child in this.GetChildrenByType<FilterNode>())
                {
                    generatedCode.AppendLine("&" + child.GetVariableNameFromId("TempFilterVariable") + " = &" + child.GetVariableNameFromId("FilterVariable"));
                }

                generatedCode.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("ModalBackground")));
                generatedCode.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("FiltersContainerTable")));

                generatedCode.AppendLine("EndComposite");

                return generatedCode.ToString();
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("CloseFilters")]
        public string GenerateCloseFiltersEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder generatedCode = new StringBuilder();

                generatedCode.AppendLine("Composite");

                generatedCode.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
                generatedCode.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));

                generatedCode.AppendLine("EndComposite");

                return generatedCode.ToString();
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("RefreshFilters")]
        public string GenerateRefreshFiltersEvent()
        {
            if (this.VisualizationMode != VisualizationModeEnum.Native)
            {
                StringBuilder generatedCode = new StringBuilder();

                generatedCode.AppendLine("Composite");

                if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
                {
                    generatedCode.AppendLine(GetControlNameFromId("ModalBackground") + ".Visible = False");
                    generatedCode.AppendLine(GetControlNameFromId("FiltersContainerTable") + ".Visible = False");

                    foreach (var child in this.GetChildrenByType<FilterNode>())
                    {
                        generatedCode.AppendLine("&" + child.GetVariableNameFromId("FilterVariable") + " = &" + child.GetVariableNameFromId("TempFilterVariable"));
                    }
                }

                // Comes after the copy-back, so the refresh runs with the values the user just
                // entered.
                generatedCode.AppendLine("Refresh");

                generatedCode.AppendLine("EndComposite");

                return generatedCode.ToString();
            }
            return null;
        }

        // The generated events take no parameters, and parameters a user adds are not kept.
        public string GetMethodParameters(MethodDefAttribute method) => null;

        public bool KeepUserParameters(MethodDefAttribute method) => false;

        public override int GetHelpPageId()
        {
            return 20000;
        }
    }
}
