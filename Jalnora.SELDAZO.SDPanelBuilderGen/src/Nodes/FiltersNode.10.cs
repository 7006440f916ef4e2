/*
 * Defines a designer node for a panel's filters section, with two editable properties
 * (visualization mode and responsive sizes), validation, layout generation and composite event
 * code. GetLayout branches on VisualizationMode. FixedPosition and OnDemand each clone a template
 * table from the supplied layout root and fill it with the generated filters table. OnDemand also
 * wraps the result in a sized canvas item and adds a full-screen modal background. The event
 * generators share per-filter temp variables: ShowFilters copies each FilterVariable into its
 * TempFilterVariable, and RefreshFilters copies them back before refreshing. CloseFilters and
 * ModalTap only hide the modal, so the temp values are not copied back.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;

using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Wizards;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.SDForms;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using GarmeLin.WorkWithDevices.Parts;
using IMethodsGenerator = Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Resources;
using Artech.Common.Location;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // Control and method names contain an {InternalName} placeholder. The event-name generators
    // and the layout methods below reach these controls and events through their ids
    // (ModalBackground, FiltersContainerTable, RefreshFilters and others).
    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [ControlDef("CloseFilters", ControlType_Enum.Container, ControlVisibilityType_Enum.FromChildren, "CloseFilters_{InternalName}")]
    [ControlDef("ShowFilters", ControlType_Enum.Container, ControlVisibilityType_Enum.FromChildren, "ShowFilters_{InternalName}")]
    [ControlDef("GridFilterInner", ControlType_Enum.Container, ControlVisibilityType_Enum.FromChildren, "GridFilterInner_{InternalName}")]
    [ControlDef("RefeshFilters", ControlType_Enum.Container, ControlVisibilityType_Enum.FromChildren, "RefeshFilters_{InternalName}")]
    [ControlDef("ModalBackground", ControlType_Enum.Container, ControlVisibilityType_Enum.FromChildren, "ModalBackground_{InternalName}")]
    [ControlDef("FiltersTable", ControlType_Enum.Container, ControlVisibilityType_Enum.FromChildren, "FiltersTable_{InternalName}")]
    [ControlDef("FiltersContainerTable", ControlType_Enum.Container, ControlVisibilityType_Enum.FromChildren, "FiltersContainerTable_{InternalName}")]
    [MethodDef("ModalTap", MethodType_Enum.Composite, MethodVisibilityType_Enum.FromChildren, "ModalBackground_{InternalName}.Tap")]

    [MethodDef("RefreshFilters", MethodType_Enum.Composite, MethodVisibilityType_Enum.FromChildren, "'E_RefreshFilters_{InternalName}'")]
    [MethodDef("CloseFilters", MethodType_Enum.Composite, MethodVisibilityType_Enum.FromChildren, "'E_CloseFilters_{InternalName}'")]
    [MethodDef("ShowFilters", MethodType_Enum.Composite, MethodVisibilityType_Enum.FromChildren, "'E_ShowFilters_{InternalName}'")]
    public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
    {
        // Stored in the property bag under its own name. When nothing is stored, its default comes
        // from the VisualizationMode case of GetDefaultValue.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public VisualizationModeEnum VisualizationMode
        {
            get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
            set { this.SetPropertyValue("VisualizationMode", value); }
        }


        // Shown only when VisualizationMode is not Native (see IsVisibleProperty). Its default
        // comes from the ResponsiveSizes case of GetDefaultValue.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }


        // Hides ResponsiveSizes in Native mode, because GetLayout throws for Native and the sizes
        // would never be used. Every other property stays visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
            {
                return this.VisualizationMode != VisualizationModeEnum.Native;
            }
            return true;
        }

        // Returns true only when a non-null default was produced, and hands that default back
        // through value.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "VisualizationMode":
                    {
                        SDPanelDesignerSettings settings = (SDPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
                        // With two or more child filters, the default is the multi-filter setting,
                        // a string parsed to an enum member. Enum.Parse throws if that string is
                        // not a member name. With zero or one child, the single-filter setting is
                        // used as is.
                        if (this.Children.Count >= 2)
                        {
                            value = Enum.Parse(typeof(VisualizationModeEnum), settings.MultipleFilterDefaultVisualization);
                        }
                        else
                        {
                            value = settings.SingleFilterDefaultVisualization;
                        }
                        return value != null;
                    }
                case "ResponsiveSizes":
                    {
                        value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                        return value != null;
                    }
                // Unknown properties get no default from this node, so false is returned with a
                // null value.
                default:
                    value = null;
                    return false;
            }
        }


        // In non-native modes this can only add a warning and always returns true. In Native mode
        // with more than one child it adds an error and returns false.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (this.VisualizationMode != VisualizationModeEnum.Native)
            {
                if (this.Children.Count > 0)
                {
                    // Each child's filter variable must appear as "&NAME" in the panel's rules
                    // source. Both sides are uppercased, so the match ignores case. Because it is
                    // a substring test, "&CUSTOMER" is also found inside "&CUSTOMERID".
                    SDPanel panel = this.FormDesignerPart.KBObject as SDPanel;
                    string rules = panel.Parts.Get<VirtualRulesPart>().Source;
                    // A rules part with no source leaves rules null, which always produces the
                    // warning below.
                    rules = rules != null ? rules.ToUpperInvariant() : null;
                    if (rules == null || this.Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpperInvariant())))
                    {
                        // Warning level only, so the method still returns true when this message
                        // is added.
                        output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Warning, new IPosition[]
                        {
                            new UrlPosition("http://wiki.example/wiki/servlet/hwikibypageid?20773", Messages.MoreInformation)
                        }));
                    }
                }
                return true;
            }
            // Native rendering supports at most one filter. Zero or one child passes.
            if (this.Children.Count > 1)
            {
                output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.Error, new IPosition[]
                {
                    new UrlPosition("http://wiki.example/wiki/servlet/hwikibypageid?20774", Messages.MoreInformation)
                }));
                return false;
            }
            return true;
        }

        // Dispatches on VisualizationMode. The result is an XML fragment string built from
        // templates found in layoutRoot.
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            switch (this.VisualizationMode)
            {
                case VisualizationModeEnum.Native:
                    // Native filters have no generated layout, so callers must not request one in
                    // this mode.
                    throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
                case VisualizationModeEnum.FixedPosition:
                    {
                        return this.GetLayoutForOnTopFilters(s, layoutRoot);
                    }
                case VisualizationModeEnum.OnDemand:
                    {
                        return this.GetLayoutForOnDemandFilters(s, layoutRoot);
                    }
                default:
                    throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
            }
        }

        // Returns two sibling canvas items inside a <dummy> root, so the result parses as a single
        // XML element.
        private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder layout = new StringBuilder();
            layout.Append("<dummy>");

            XmlDocument filtersTable = new XmlDocument();
            filtersTable.LoadXml(this.GetLayoutForOnDemandFiltersTable(s, layoutRoot));

            // heightAssigned starts true, so a table with no rows yields height 0 with
            // heightAssigned still true.
            int height = 0;
            bool heightAssigned = true;
            Regex sizeRegex = new Regex("(\\d+)dip");
            // Sums the dip row heights, for example "40dip" and "60dip" give 100. The first row
            // without a rowHeight, or without a dip value, stops the sum and marks the height as
            // unassigned. These rowHeight values are set in GetLayoutForOnDemandFiltersTable.
            foreach (XmlNode row in filtersTable.SelectNodes("./table/row"))
            {
                string rowHeight = row.Attributes["rowHeight"] != null ? row.Attributes["rowHeight"].Value : null;
                if (rowHeight == null || !sizeRegex.IsMatch(rowHeight))
                {
                    heightAssigned = false;
                    break;
                }
                // Only the first "digits followed by dip" match in each rowHeight is counted.
                height += int.Parse(sizeRegex.Matches(rowHeight)[0].Groups[1].Value);
            }

            string left;
            string width;
            string right;
            string top;
            string canvasHeight;
            string bottom;
            int zOrder;
            // Position and size come from the template container's user attributes, so the filters
            // panel sits where the template places it.
            GetCanvasItemSize(heightAssigned, height, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);
            layout.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
            layout.Append(filtersTable.OuterXml);
            layout.Append(SDLayoutHelper.EndCanvasItem());

            // Full-size background canvas at zOrder 2. The filters canvas defaults to zOrder 3
            // when the template gives none, which puts it above the background.
            layout.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
            layout.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("ModalBackground"), new ClassType(this.FormDesignerPart.Model, ((SDPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true, null));
            layout.Append(SDLayoutHelper.EndTable());
            layout.Append(SDLayoutHelper.EndCanvasItem());

            layout.Append("</dummy>");
            return layout.ToString();
        }

        // Precondition: layoutRoot must contain a table named OnDemandFiltersContainerTable,
        // otherwise ParentNode is read from null and throws. Position values come from that
        // table's parent; each missing attribute gives null.
        private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
        {
            XmlNode container = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;

            left = container.Attributes["userLeft"] != null ? container.Attributes["userLeft"].Value : null;
            width = container.Attributes["userWidth"] != null ? container.Attributes["userWidth"].Value : null;
            right = container.Attributes["userRight"] != null ? container.Attributes["userRight"].Value : null;
            top = container.Attributes["userTop"] != null ? container.Attributes["userTop"].Value : null;
            bottom = container.Attributes["userBottom"] != null ? container.Attributes["userBottom"].Value : null;
            // Defaults to 3 when absent. A zOrder that is not an integer makes int.Parse throw.
            zOrder = container.Attributes["zOrder"] != null ? int.Parse(container.Attributes["zOrder"].Value) : 3;

            // With no userHeight, canvasHeight is null. The other outputs are already assigned
            // above, so the early return is valid.
            if (container.Attributes["userHeight"] == null)
            {
                canvasHeight = null;
                return;
            }

            string userHeight = container.Attributes["userHeight"].Value;
            // "0dip" means size to the content: the summed height is used, for example 100 gives
            // "100dip". If any row lacked a dip height, "100%" is used instead. Any other value is
            // kept as written.
            if (userHeight == "0dip")
            {
                canvasHeight = heightAssigned ? string.Format("{0}dip", height) : "100%";
            }
            else
            {
                canvasHeight = userHeight;
            }
        }

        private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
        {
            // Cloned so that the shared template in layoutRoot is not changed when the copy is
            // renamed and filled.
            XmlNode nodeToAdd = (XmlNode)layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();
            nodeToAdd.Attributes["controlName"].Value = this.GetControlNameFromId("FiltersContainerTable");
            XmlNode xmlNode = nodeToAdd.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
            // Replaces the inner template table's container contents with the generated filters
            // table, named from the FiltersTable id.
            xmlNode.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
            // Copies the generated table's height onto the enclosing row as rowHeight.
            // GetLayoutForOnDemandFilters later sums these rowHeight values to size the canvas.
            if (xmlNode.FirstChild.Attributes["height"] != null && xmlNode.FirstChild.Attributes["height"].Value != null)
            {
                SDLayoutHelper.SetProperty((XmlElement)xmlNode.ParentNode, "rowHeight", xmlNode.FirstChild.Attributes["height"].Value);
            }
            XmlNode xmlNode2 = (XmlNode)nodeToAdd.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
            // The search button fires this node's RefreshFilters event, which commits the temp
            // values and refreshes.
            SDLayoutHelper.SetProperty((XmlElement)xmlNode2, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));
            if (xmlNode2.Attributes["caption"] == null)
            {
                // When the template has no caption, an explicit empty caption is written.
                SDLayoutHelper.SetProperty((XmlElement)xmlNode2, "caption", "");
            }
            XmlNode xmlNode3 = (XmlNode)nodeToAdd.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
            // The close button fires CloseFilters, which hides the modal without copying temp
            // values back.
            SDLayoutHelper.SetProperty((XmlElement)xmlNode3, "onClickEvent", this.GetEventNameFromId("CloseFilters"));
            if (xmlNode3.Attributes["caption"] == null)
            {
                SDLayoutHelper.SetProperty((XmlElement)xmlNode3, "caption", "");
            }
            return nodeToAdd.OuterXml;
        }

        // FixedPosition layout: the same table substitution as on-demand but on the top-filters
        // template. There is no canvas, modal, close button or row-height copying, and only the
        // search button is wired.
        private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode nodeToAdd = (XmlNode)layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();
            nodeToAdd.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
            SDLayoutHelper.SetProperty((XmlElement)nodeToAdd.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton")), "onClickEvent", this.GetEventNameFromId("RefreshFilters"));
            return nodeToAdd.OuterXml;
        }

        // Delegates entirely to the helper and casts its result to a jagged string array.
        public string[][] GetRowsCells()
        {
            return (string[][])SDLayoutHelper.GetRowsCells(this);
        }

        // Tapping the background behaves like CloseFilters: it hides both containers and discards
        // edits, because the temp values are not copied back. Returns null, meaning no code,
        // outside OnDemand mode.
        [BaseDesignerNodeMethodImplementer("ModalTap")]
        public string GenerateModalTapEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder code = new StringBuilder();
                code.AppendLine("Composite");
                code.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
                code.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
                code.AppendLine("EndComposite");
                return code.ToString();
            }
            return null;
        }

        // Before the modal is shown, each temp variable is seeded from its live filter, for
        // example "&TempX = &X". Edits made in the modal therefore start from the current values.
        [BaseDesignerNodeMethodImplementer("ShowFilters")]
        public string GenerateShowFiltersEvent()
        {
            if (this.VisualizationMode != VisualizationModeEnum.OnDemand)
            {
                return null;
            }
            StringBuilder code = new StringBuilder();
            code.AppendLine("Composite");
            foreach (FilterNode filter in this.GetChildrenByType<FilterNode>())
            {
                code.AppendLine("&" + filter.GetVariableNameFromId("TempFilterVariable") + " = &" + filter.GetVariableNameFromId("FilterVariable"));
            }
            code.AppendLine(string.Format("{0}.Visible = True", this.GetControlNameFromId("ModalBackground")));
            code.AppendLine(string.Format("{0}.Visible = True", this.GetControlNameFromId("FiltersContainerTable")));
            code.AppendLine("EndComposite");
            return code.ToString();
        }

        // Hides the modal without copying temp values back, so edits made in the modal are
        // discarded. Returns null outside OnDemand.
        [BaseDesignerNodeMethodImplementer("CloseFilters")]
        public string GenerateCloseFiltersEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder code = new StringBuilder();
                code.AppendLine("Composite");
                code.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
                code.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
                code.AppendLine("EndComposite");
                return code.ToString();
            }
            return null;
        }

        // Native gets no code. FixedPosition emits only "Refresh". OnDemand also hides the modal
        // and copies each temp value back to its filter variable, for example "&X = &TempX".
        [BaseDesignerNodeMethodImplementer("RefreshFilters")]
        public string GenerateRefreshFiltersEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.Native)
            {
                return null;
            }
            StringBuilder code = new StringBuilder();
            code.AppendLine("Composite");
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                code.AppendLine(this.GetControlNameFromId("ModalBackground") + ".Visible = False");
                code.AppendLine(this.GetControlNameFromId("FiltersContainerTable") + ".Visible = False");
                foreach (FilterNode filter in this.GetChildrenByType<FilterNode>())
                {
                    code.AppendLine("&" + filter.GetVariableNameFromId("FilterVariable") + " = &" + filter.GetVariableNameFromId("TempFilterVariable"));
                }
            }
            // Refresh is emitted after the copy-back, so it runs with the newly committed filter
            // values.
            code.AppendLine("Refresh");
            code.AppendLine("EndComposite");
            return code.ToString();
        }

        // None of this node's events take parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Returns false for every method.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // A constant help page id, independent of node state.
        public override int GetHelpPageId()
        {
            return 20000;
        }
    }
}
