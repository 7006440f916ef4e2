/*
 * Provides a panel designer node for a filters section: it picks and checks a visualization mode,
 * builds layout XML for that mode and writes the event code that shows, hides and refreshes the
 * filters. GetLayout branches on VisualizationMode. Both non-native branches clone a template
 * table from the layout root and fill its inner table with the rows that SDLayoutHelper builds for
 * this node. In OnDemand mode the show event copies each child FilterNode's filter variable into
 * its temp variable, and the refresh event copies the temp values back before Refresh. Edits made
 * in the modal therefore reach the filter variables only on refresh, and close just hides the
 * modal. Defaults for the mode come from the panel designer settings and depend on whether the
 * node has fewer than two children.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    using Artech.Architecture.Common.Collections;
    using Artech.Architecture.Common.Diagnostics;
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Diagnostics;
    using Artech.Common.Helpers;
    using Artech.Common.Location;
    using Artech.Common.Properties;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Artech.Genexus.Common.Types;
    using Artech.Genexus.Common.CustomTypes;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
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

    // The first argument of each ControlDef and MethodDef is the id that the methods below pass to
    // GetControlNameFromId and GetEventNameFromId, such as "ModalBackground",
    // "FiltersContainerTable", "FiltersTable", "RefreshFilters" and "CloseFilters".
    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false),
	 ControlDef("FiltersTable", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "FiltersTable_{InternalName}"),
     ControlDef("ModalBackground", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "ModalBackground_{InternalName}"),
     ControlDef("FiltersContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "FiltersContainerTable_{InternalName}"),
     ControlDef("GridFilterInner", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "GridFilterInner_{InternalName}"),
     ControlDef("ShowFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "ShowFilters_{InternalName}"),
     ControlDef("CloseFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "CloseFilters_{InternalName}"),
     ControlDef("RefeshFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "RefeshFilters_{InternalName}"),
	 MethodDef("ModalTap", Common.CodeParseHelper.MethodType_Enum.EventBind, Common.CodeParseHelper.MethodVisibilityType_Enum.None, "ModalBackground_{InternalName}.Tap"),
	 MethodDef("RefreshFilters", Common.CodeParseHelper.MethodType_Enum.EventBind, Common.CodeParseHelper.MethodVisibilityType_Enum.None, "'E_RefreshFilters_{InternalName}'"),
	 MethodDef("CloseFilters", Common.CodeParseHelper.MethodType_Enum.EventBind, Common.CodeParseHelper.MethodVisibilityType_Enum.None, "'E_CloseFilters_{InternalName}'"),
	 MethodDef("ShowFilters", Common.CodeParseHelper.MethodType_Enum.EventBind, Common.CodeParseHelper.MethodVisibilityType_Enum.None, "'E_ShowFilters_{InternalName}'")
    ]
    public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
    {
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition()]
        public VisualizationModeEnum VisualizationMode
        {
            get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
            set { SetPropertyValue("VisualizationMode", value); }
        }

        // IsVisibleProperty hides this property in Native mode, and GetDefaultValue supplies its
        // default.
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        #region Design

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Only ResponsiveSizes can be hidden, and only in Native mode; every other property
            // name gives true.
            return propertyName != "ResponsiveSizes" || VisualizationMode != VisualizationModeEnum.Native;
        }

        // Returns true exactly when a default was produced; any other property name sets value to
        // null and returns false. With 0 or 1 child the single-filter setting is used as is. With
        // 2 or more children the multiple-filter setting is parsed by name into
        // VisualizationModeEnum, so a name missing from the enum makes Enum.Parse throw.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "ResponsiveSizes")
            {
                value = Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else if (propertyName == "VisualizationMode" && Children.Count < 2)
            {
                value = (((FormDesignerPart)(this.FormDesignerPart)).GetSettingsProperties<SDPanelDesignerSettings>().SingleFilterDefaultVisualization);
            }
            else if (propertyName == "VisualizationMode" && Children.Count >= 2)
            {
                value = Enum.Parse(typeof(VisualizationModeEnum), ((FormDesignerPart)(this.FormDesignerPart)).GetSettingsProperties<SDPanelDesignerSettings>().MultipleFilterDefaultVisualization);
            }
            else
            {
                value = null;
            }
            return value != null;
        }

        // Two checks. In a non-native mode with children, each child's filter variable must appear
        // as "&Name" in the panel's rules source, or one error is added; the method still returns
        // true in that case. Native mode with more than one child adds a warning and returns
        // false. Example: children whose filter variables are FilterA and FilterB, with rules
        // "parm(&filtera);", add the error because "&FILTERB" is absent.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (VisualizationMode != VisualizationModeEnum.Native && Children.Count > 0)
            {
                var sdPanel = FormDesignerPart.KBObject as SDPanel;
                VirtualRulesPart vRules = sdPanel.Parts.Get<VirtualRulesPart>();
                // Both the rules text and each searched name are upper-cased, so the Contains test
                // below ignores case; it is a plain substring search over the whole rules text.
                var rules = vRules.Source.ToUpperInvariant();

                if (Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpperInvariant())))
                {
                    output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationMustBeInParm,
                        MessageLevel.Error,
                        new UrlPosition("http://docs.example/pages/byid?20773",
                            LanviRa.Resources.Messages.MoreInformation)));
                }
            }

            if (VisualizationMode == VisualizationModeEnum.Native && Children.Count > 1)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationOnlyOneNative,
                    MessageLevel.Warning,
                    new UrlPosition("http://docs.example/pages/byid?20774",
                        LanviRa.Resources.Messages.MoreInformation)));
                return false;
            }
            return true;
        }
        #endregion

        #region Layout

        // FixedPosition builds the top filters bar and OnDemand builds the modal overlay. Native
        // and any unlisted value throw SDPanelDesignerException, so callers must not ask for
        // layout in Native mode.
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            switch (VisualizationMode)
            {
                case VisualizationModeEnum.Native:
                    throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutCannotBeGeneratedForNativeRender);
                case VisualizationModeEnum.FixedPosition:
                    return GetLayoutForOnTopFilters(s, layoutRoot);
                case VisualizationModeEnum.OnDemand:
                    return GetLayoutForOnDemandFilters(s, layoutRoot);
                default:
                    throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDFiltersRenderUnknown);
            }
        }

        // Wraps two sibling canvas items in a <dummy> element. The first is the filters container
        // placed where the template says, and the second is a full-screen ModalBackground table at
        // z-order 2. The container's default z-order of 3 keeps it above the background unless the
        // template sets its own zOrder.
        private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder layout = new StringBuilder();

            layout.Append("<dummy>");

            XmlDocument innerLayout = new XmlDocument();
            innerLayout.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));

            // Sums the dip heights of the container's rows. Rows "40dip" and "120dip" give height
            // 160. If any row lacks rowHeight or has no "<n>dip" text, the loop stops and
            // autoWidth becomes false, so a "0dip" template height falls back to "100%" in
            // GetCanvasItemSize.
            int height = 0;
            bool autoWidth = true;
            Regex reg = new Regex(@"(\d+)dip");
            // The path is relative to the document, so only rows directly under the root table are
            // counted, not rows of nested tables.
            foreach (XmlNode row in innerLayout.SelectNodes("./table/row"))
            {
                string rowHeight = row.Attributes["rowHeight"] != null ? row.Attributes["rowHeight"].Value : null;
                if (rowHeight == null || !reg.IsMatch(rowHeight))
                {
                    autoWidth = false;
                    break;
                }
                // Only the first number in the attribute is added; "48dip" adds 48.
                height += int.Parse(reg.Matches(rowHeight)[0].Groups[1].Value);
            }

            string left, width, right, top, canvasHeight, bottom;
            int zOrder;
            this.GetCanvasItemSize(autoWidth, height, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);

            layout.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
            layout.Append(innerLayout.OuterXml);
            layout.Append(SDLayoutHelper.EndCanvasItem());

            // Left, right, top and bottom are "0" and width and height are "100%", so the
            // background covers the whole canvas behind the filters.
            layout.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
            layout.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("ModalBackground"),
                new ClassType(this.FormDesignerPart.Model, ((FormDesignerPart)(this.FormDesignerPart)).GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()),
                false,
                InvisibleModeEnum.CollapseSpace,
                true));
            layout.Append(SDLayoutHelper.EndTable());
            layout.Append(SDLayoutHelper.EndCanvasItem());

            layout.Append("</dummy>");

            return layout.ToString();
        }

        // Reads the position attributes from the element that holds the
        // OnDemandFiltersContainerTable template; each missing attribute yields null. zOrder
        // defaults to 3. A missing userHeight gives a null canvasHeight and an early return, after
        // every other out parameter is set. "0dip" becomes the summed height when heightAssigned
        // is true, else "100%", and any other value is kept. Example: "0dip", true and 160 give
        // "160dip".
        private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot,
            out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
        {
            // The template table must exist in layoutRoot; if it does not, SelectSingleNode
            // returns null and the ParentNode access throws.
            XmlNode table = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;

            left = table.Attributes["userLeft"] != null ? table.Attributes["userLeft"].Value : null;
            width = table.Attributes["userWidth"] != null ? table.Attributes["userWidth"].Value : null;
            right = table.Attributes["userRight"] != null ? table.Attributes["userRight"].Value : null;
            top = table.Attributes["userTop"] != null ? table.Attributes["userTop"].Value : null;
            bottom = table.Attributes["userBottom"] != null ? table.Attributes["userBottom"].Value : null;

            zOrder = 3;
            if (table.Attributes["zOrder"] != null)
            {
                // A zOrder value that is not an integer makes int.Parse throw a FormatException.
                zOrder = int.Parse(table.Attributes["zOrder"].Value);
            }

            if (table.Attributes["userHeight"] == null)
            {
                canvasHeight = null;
                return;
            }

            string s = table.Attributes["userHeight"].Value;
            if (s == "0dip")
            {
                canvasHeight = heightAssigned ? string.Format("{0}dip", height) : "100%";
            }
            else
            {
                canvasHeight = s;
            }
        }

        // Works on a clone, so the template in layoutRoot is not modified. The clone is renamed to
        // this node's container name. The content of the inner table's parent is replaced with the
        // filter rows for size s, and the search and close buttons are bound to this node's
        // RefreshFilters and CloseFilters events.
        private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode newNode = layoutRoot.SelectSingleNode(
                string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();
            newNode.Attributes["controlName"].Value = this.GetControlNameFromId("FiltersContainerTable");

            XmlNode filtersInnerTableNode = newNode.SelectSingleNode(
                string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;

            filtersInnerTableNode.InnerXml =
                SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null, (((FormDesignerPart)(this.FormDesignerPart)).RootElement as SDForm).GetGridScrollHeightMap());

            // When the generated table carries a height, that height is written as rowHeight on
            // the element two levels up. That is the attribute GetLayoutForOnDemandFilters sums
            // when it sizes the canvas item.
            if (filtersInnerTableNode.FirstChild.Attributes["height"] != null &&
                filtersInnerTableNode.FirstChild.Attributes["height"].Value != null)
            {
                filtersInnerTableNode.ParentNode.SetProperty("rowHeight", filtersInnerTableNode.FirstChild.Attributes["height"].Value);
            }

            XmlNode actionNode = newNode.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
            actionNode.SetProperty("onClickEvent", this.GetEventNameFromId("RefreshFilters"));
            // An empty caption is added only when the template has none; an existing caption is
            // kept.
            if (actionNode.Attributes["caption"] == null)
            {
                actionNode.SetProperty("caption", "");
            }

            XmlNode closeButtonNode = newNode.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
            closeButtonNode.SetProperty("onClickEvent", this.GetEventNameFromId("CloseFilters"));
            if (closeButtonNode.Attributes["caption"] == null)
            {
                closeButtonNode.SetProperty("caption", "");
            }

            return newNode.OuterXml;
        }

        // The fixed-position variant. It fills the TopFiltersContainerTable clone the same way but
        // keeps the template's controlName. It binds only the search button, and no caption
        // default is applied.
        private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode newNode = layoutRoot.SelectSingleNode(
                string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();

            XmlNode filtersInnerTableNode = newNode.SelectSingleNode(
                string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;

            filtersInnerTableNode.InnerXml =
                SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null, (((FormDesignerPart)(this.FormDesignerPart)).RootElement as SDForm).GetGridScrollHeightMap());

            XmlNode actionNode = newNode.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
            actionNode.SetProperty("onClickEvent", this.GetEventNameFromId("RefreshFilters"));
            return newNode.OuterXml;
        }
#endregion

        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        [BaseDesignerNodeMethodImplementer("ModalTap")]
        public string GenerateModalTapEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {

                StringBuilder innerCode = new StringBuilder();

                innerCode.AppendLine("Composite");

                innerCode.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
                innerCode.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));

                innerCode.AppendLine("EndComposite");

                return innerCode.ToString();
            }
            else
            {
                return null;
            }
        }

        [BaseDesignerNodeMethodImplementer("ShowFilters")]
        public string GenerateShowFiltersEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder innerCode = new StringBuilder();

                innerCode.AppendLine("Composite");

                foreach (var filterNode in this.GetChildrenByType<FilterNode>())
                {
                    innerCode.AppendLine("&" + filterNode.GetVariableNameFromId("TempFilterVariable") + " = &" + filterNode.GetVariableNameFromId("FilterVariable"));
                }

                innerCode.AppendLine(string.Format("{0}.Visible = True", this.GetControlNameFromId("ModalBackground")));

                innerCode.AppendLine(string.Format("{0}.Visible = True", this.GetControlNameFromId("FiltersContainerTable")));

                innerCode.AppendLine("EndComposite");

                return innerCode.ToString();
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("CloseFilters")]
        public string GenerateCloseFiltersEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {

                StringBuilder innerCode = new StringBuilder();

                innerCode.AppendLine("Composite");

                innerCode.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
                innerCode.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));

                innerCode.AppendLine("EndComposite");

                return innerCode.ToString();
            }
            else
            {
                return null;
            }
        }

        [BaseDesignerNodeMethodImplementer("RefreshFilters")]
        public string GenerateRefreshFiltersEvent()
        {
            if (this.VisualizationMode != VisualizationModeEnum.Native)
            {

                StringBuilder innerCode = new StringBuilder();

                innerCode.AppendLine("Composite");

                if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
                {
                    innerCode.AppendLine(this.GetControlNameFromId("ModalBackground") + ".Visible = False");

                    innerCode.AppendLine(this.GetControlNameFromId("FiltersContainerTable") + ".Visible = False");

                    foreach (var filterNode in this.GetChildrenByType<FilterNode>())
                    {
                        innerCode.AppendLine("&" + filterNode.GetVariableNameFromId("FilterVariable") + " = &" + filterNode.GetVariableNameFromId("TempFilterVariable"));
                    }
                }

                innerCode.AppendLine("Refresh");

                innerCode.AppendLine("EndComposite");

                return innerCode.ToString();
            }
            else
            {
                return null;
            }
        }

        // Every method of this node returns null here, and KeepUserParameters returns false for
        // every method.
        public string GetMethodParameters(Common.CodeParseHelper.MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(Common.CodeParseHelper.MethodDefAttribute method)
        {
            return false;
        }

        public override int GetHelpPageId()
        {
            return 20000;
        }
    }
}
