/*
 * Turns a group of filter child nodes into panel layout XML and generated event code, according to
 * the node's VisualizationMode. Native mode produces no layout and allows at most one filter.
 * FixedPosition clones a top-filters template table from the layout root. OnDemand clones a modal
 * template, sizes a canvas item from the template's user attributes and the summed row heights,
 * and adds a full-size background item. The event generators emit Composite blocks that toggle
 * those controls; in OnDemand mode, showing copies each filter variable into a temporary variable
 * and refreshing copies it back, so edits apply only when the search action runs.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Types;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Actions;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Resources;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Services;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.RootNode;
using TempSD;
using System.Text.RegularExpressions;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Visual;
using Jalnora.SELDAZO.Core.UI.Framework.Exceptions;
using Artech.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner.DataSource;
using Artech.Common.Framework;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // The ids passed to GetControlNameFromId and GetEventNameFromId below match the first argument
    // of these attributes, and each name template ends in {InternalName}. ModalTap is bound to the
    // Tap event of the ModalBackground control rather than to a named user event.
    [ControlDef("GridFilterInner", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "GridFilterInner_{InternalName}")]
    [ControlDef("FiltersContainerTable", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "FiltersContainerTable_{InternalName}")]
    [ControlDef("RefeshFilters", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "RefeshFilters_{InternalName}")]
    [ControlDef("ModalBackground", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "ModalBackground_{InternalName}")]
    [ControlDef("ShowFilters", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "ShowFilters_{InternalName}")]
    [ControlDef("CloseFilters", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "CloseFilters_{InternalName}")]
    [ControlDef("FiltersTable", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "FiltersTable_{InternalName}")]
    [MethodDef("ShowFilters", MethodType_Enum.BodyEvent, MethodVisibilityType_Enum.Private, "'E_ShowFilters_{InternalName}'")]
    [MethodDef("CloseFilters", MethodType_Enum.BodyEvent, MethodVisibilityType_Enum.Private, "'E_CloseFilters_{InternalName}'")]
    [MethodDef("RefreshFilters", MethodType_Enum.BodyEvent, MethodVisibilityType_Enum.Private, "'E_RefreshFilters_{InternalName}'")]
    [MethodDef("ModalTap", MethodType_Enum.BodyEvent, MethodVisibilityType_Enum.Private, "ModalBackground_{InternalName}.Tap")]
    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
    public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
    {
        // Stored in the property bag under "VisualizationMode"; when unset, its default comes from
        // GetDefaultValue, which looks at how many children the node has.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public VisualizationModeEnum VisualizationMode
        {
            get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
            set { SetPropertyValue("VisualizationMode", value); }
        }

        // Hidden by IsVisibleProperty in Native mode; its default is computed by SDLayoutHelper
        // for this node.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        // INodeIsVisibleProperty implementation
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            // Responsive sizes only feed generated layout, and GetLayout throws for Native, so the
            // property is pointless to show there.
            if (propertyName == "ResponsiveSizes" && VisualizationMode == VisualizationModeEnum.Native)
                return false;

            return true;
        }

        // INodeGetDefaultValue implementation
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            if (propertyName == "VisualizationMode")
            {
                // With zero or one child the single-filter setting is used as is; with two or
                // more, the multiple-filter setting is a string parsed into the enum. For example,
                // with three filters its text must name a VisualizationModeEnum member, or
                // Enum.Parse throws.
                if (Children.Count < 2)
                {
                    value = ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).SingleFilterDefaultVisualization;
                    return true;
                }
                else
                {
                    value = Enum.Parse(typeof(VisualizationModeEnum), ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).MultipleFilterDefaultVisualization);
                    return true;
                }
            }
            else if (propertyName == "ResponsiveSizes")
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                // A null helper result means no default, so false is returned and the caller
                // applies nothing.
                return value != null;
            }
            else
            {
                value = null;
                return false;
            }
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            // Every non-native filter variable must appear in the panel rules with a leading "&".
            // Both sides are upper-cased, so a variable named Name is satisfied by "&name"
            // anywhere in the rules. Because this is a substring test, "&NAMEX" also satisfies it.
            if (this.VisualizationMode != VisualizationModeEnum.Native && this.Children.Count > 0)
            {
                SDPanel panel = this.FormDesignerPart.KBObject as SDPanel;
                string rules = panel.Parts.Get<VirtualRulesPart>().Source.ToUpper();

                if (rules == null || this.Children.Any((child) => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
                {
                    // Only a warning: validation continues and can still return true.
                    output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Warning, new UrlPosition("http://wiki.designer.example/docs/servlet/hwikibypageid?20773", Messages.MoreInformation)));
                }
            }

            // Native can render a single filter only; two or more is an error and the only path
            // that fails validation. Zero or one child passes.
            if (this.VisualizationMode == VisualizationModeEnum.Native && this.Children.Count > 1)
            {
                output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.Error, new UrlPosition("http://wiki.designer.example/docs/servlet/hwikibypageid?20774", Messages.MoreInformation)));
                return false;
            }

            return true;
        }

        // Dispatches on VisualizationMode; Native and any unknown value raise
        // SDPanelDesignerException instead of returning layout.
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

        #region OnDemand filters layout

        // The output holds two sibling canvas items, so they are wrapped in a <dummy> element to
        // form one well-formed XML string for the caller.
        private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("<dummy>");

            XmlDocument rulesSection = new XmlDocument();
            rulesSection.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));

            // heightAssigned starts true, so a table with no rows counts as assigned with a total
            // of 0.
            int rowsHeight = 0;
            bool heightAssigned = true;

            // Captures the digits in front of "dip"; IsMatch searches anywhere in the value, so
            // "40dip" yields 40.
            System.Text.RegularExpressions.Regex heightRegex = new System.Text.RegularExpressions.Regex(@"(\d+)dip");

            //Search for the heights of the filters and calculate the rows heigth

            foreach (XmlNode row in rulesSection.SelectNodes("./table/row"))
            {
                // Each row must carry a dip rowHeight for the total to be used. For example, rows
                // of "40dip" and "60dip" sum to 100. A row with "50%" or no rowHeight stops the
                // loop and marks the height unassigned.
                string userHeight = (row.Attributes["rowHeight"] != null) ? row.Attributes["rowHeight"].Value : null;

                if (userHeight != null && heightRegex.IsMatch(userHeight))
                {
                    rowsHeight += int.Parse(heightRegex.Matches(userHeight)[0].Groups[1].Value);
                }
                else
                {
                    heightAssigned = false;
                    break;
                }
            }

            // Position, size and zOrder come from the parent of the OnDemandFiltersContainerTable
            // template node in layoutRoot.
            GetCanvasItemSize(heightAssigned, rowsHeight, layoutRoot,
                                out string left, out string width, out string right, out string top, 
                                out string canvasHeight, out string bottom, out int zOrder);

            sb.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
            sb.Append(rulesSection.OuterXml);
            sb.Append(SDLayoutHelper.EndCanvasItem());
            // Second canvas item spanning the whole area (zero offsets, 100% width and height)
            // with zOrder 2, one below the filters item's default of 3.
            sb.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
            // The background table takes its class from the designer settings and collapses its
            // space while invisible; the generated events toggle its Visible property.
            sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"), new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace));
            sb.Append(SDLayoutHelper.EndTable());
            sb.Append(SDLayoutHelper.EndCanvasItem());
            sb.Append("</dummy>");

            return sb.ToString();
        }

        // Each position output is the matching user attribute or null when absent. zOrder defaults
        // to 3. canvasHeight is resolved from userHeight together with the summed row height.
        private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
        {
            XmlNode filterContainerTableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]",
                                                          "OnDemandFiltersContainerTable")).ParentNode;

            left = filterContainerTableNode.Attributes["userLeft"] != null ? filterContainerTableNode.Attributes["userLeft"].Value : null;
            width = filterContainerTableNode.Attributes["userWidth"] != null ? filterContainerTableNode.Attributes["userWidth"].Value : null;
            right = filterContainerTableNode.Attributes["userRight"] != null ? filterContainerTableNode.Attributes["userRight"].Value : null;
            top = filterContainerTableNode.Attributes["userTop"] != null ? filterContainerTableNode.Attributes["userTop"].Value : null;
            bottom = filterContainerTableNode.Attributes["userBottom"] != null ? filterContainerTableNode.Attributes["userBottom"].Value : null;

            if (filterContainerTableNode.Attributes["zOrder"] != null)
            {
                zOrder = int.Parse(filterContainerTableNode.Attributes["zOrder"].Value);
            }
            else
            {
                zOrder = 3;
            }

            // All other outputs are already assigned here, so this early return leaves only
            // canvasHeight null.
            if (filterContainerTableNode.Attributes["userHeight"] == null)
            {
                canvasHeight = null;
                return;
            }

            string userHeightValue = (string)filterContainerTableNode.Attributes["userHeight"].Value;
 
            // Percent heights pass through unchanged.
            if (userHeightValue.Contains("%"))
            {
                canvasHeight = userHeightValue;
            }
            else if (userHeightValue.Contains("dip"))
            {
                // "0dip" is treated as automatic: with rows of 40 and 60 dip it becomes "100dip".
                // If any row lacked a dip height, it becomes "100%".
                if (userHeightValue.Equals("0dip"))
                {
                    canvasHeight = heightAssigned ? string.Format("{0}dip", height) : "100%";
                }
                else
                {
                    canvasHeight = userHeightValue;
                }
            }
            else
            {
                // Values in any other unit are passed through as given.
                canvasHeight = userHeightValue;
            }
        }

        // Works on a clone so the template in layoutRoot stays unchanged for other nodes. The
        // container is renamed to this node's FiltersContainerTable control, the same name the
        // event generators hide and show.
        private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode cloned = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]",
                "OnDemandFiltersContainerTable")).Clone();
            cloned.Attributes["controlName"].Value = GetControlNameFromId("FiltersContainerTable");
            XmlNode node = cloned.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]",
                "OnDemandFiltersInnerTable")).ParentNode;

            // Replaces the content of the inner table's parent with the table generated for this
            // node's filters at the requested layout size.
            node.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes,
                                                                            s,
                                                                            layoutRoot,
                                                                            this,
                                                                            GetControlNameFromId("FiltersTable"));

            // Copies the generated element's height onto the enclosing node as rowHeight.
            // GetLayoutForOnDemandFilters later sums these values to size the canvas item.
            if (node.FirstChild.Attributes["height"] != null && node.FirstChild.Attributes["height"].Value != null)
            {
                SDLayoutHelper.SetProperty(node.ParentNode, "rowHeight", node.FirstChild.Attributes["height"].Value);
            }
            

            XmlNode buttonSearchNode = cloned.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]",
                "OnDemandFiltersSearchButton"));

            // The search button raises this node's RefreshFilters event. A missing caption is set
            // explicitly to empty text.
            SDLayoutHelper.SetProperty(buttonSearchNode, "onClickEvent", GetEventNameFromId("RefreshFilters"));
            if (buttonSearchNode.Attributes["caption"] == null)
            {
                SDLayoutHelper.SetProperty(buttonSearchNode, "caption", "");
            }

            XmlNode buttonCloseNode = cloned.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]",
                "OnDemandFiltersCloseButton"));

            // The close button raises CloseFilters, with the same empty-caption default.
            SDLayoutHelper.SetProperty(buttonCloseNode, "onClickEvent", GetEventNameFromId("CloseFilters"));
            if (buttonCloseNode.Attributes["caption"] == null)
            {
                SDLayoutHelper.SetProperty(buttonCloseNode, "caption", "");
            }

            return cloned.OuterXml;
        }
        #endregion

        #region OnTop filters layout

        // Unlike the on-demand path, the container keeps its template control name, and only the
        // search button is wired, to RefreshFilters.
        private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode cloned = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]",
                "TopFiltersContainerTable")).Clone();
            XmlNode node = cloned.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]",
                "TopFiltersInnerTable")).ParentNode;

            node.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes,
                                                                            s,
                                                                            layoutRoot,
                                                                            this,
                                                                            GetControlNameFromId("FiltersTable"));

            XmlNode buttonNode = cloned.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]",
                "TopFiltersSearchButton"));

            SDLayoutHelper.SetProperty(buttonNode, "onClickEvent", GetEventNameFromId("RefreshFilters"));

            return cloned.OuterXml;
        }

        #endregion

        // Delegates the row and cell breakdown of the filters to SDLayoutHelper.
        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        #region IMethodsGenerator Members

        [BaseDesignerNodeMethodImplementerAttribute("ModalTap")]
        public string GenerateModalTapEvent()
        {
            // Emits the same code as GenerateCloseFiltersEvent, so tapping the background
            // dismisses the filters. Other modes return null.
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder code = new StringBuilder();

                code.AppendLine("Composite");
                code.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
                code.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
                code.AppendLine("EndComposite");

                return code.ToString();
            }

            return null;
        }

        [BaseDesignerNodeMethodImplementerAttribute("ShowFilters")]
        public string GenerateShowFiltersEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder code = new StringBuilder();

                code.AppendLine("Composite");
                // For a filter with variables F and temporary T, this emits "&T = &F", so the
                // on-demand dialog starts from the current filter values.
                foreach (FilterNode filter in this.GetChildrenByType<FilterNode>())
                {
                    code.AppendLine("&" + filter.GetVariableNameFromId("TempFilterVariable") + " = &" + filter.GetVariableNameFromId("FilterVariable"));
                }

                // Shown after the copies, inside the same Composite block.
                code.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("ModalBackground")));
                code.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("FiltersContainerTable")));
                code.AppendLine("EndComposite");

                return code.ToString();
            }

            return null;
        }

        [BaseDesignerNodeMethodImplementerAttribute("CloseFilters")]
        public string GenerateCloseFiltersEvent()
        {
            // Hides the dialog without copying the temporary values back, so changes made in it
            // are dropped.
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder code = new StringBuilder();

                code.AppendLine("Composite");
                code.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
                code.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
                code.AppendLine("EndComposite");

                return code.ToString();
            }

            return null;
        }

        [BaseDesignerNodeMethodImplementerAttribute("RefreshFilters")]
        public string GenerateRefreshFiltersEvent()
        {
            // Both non-native modes emit a Refresh.
            if (VisualizationMode != VisualizationModeEnum.Native)
            {
                StringBuilder code = new StringBuilder();

                code.AppendLine("Composite");

                // In OnDemand mode the dialog is hidden and each temporary value is copied back
                // ("&F = &T") before Refresh, so the refresh uses the edited values. FixedPosition
                // only refreshes.
                if (VisualizationMode == VisualizationModeEnum.OnDemand)
                {
                    code.AppendLine(GetControlNameFromId("ModalBackground") + ".Visible = False");
                    code.AppendLine(GetControlNameFromId("FiltersContainerTable") + ".Visible = False");

                    foreach (FilterNode filter in this.GetChildrenByType<FilterNode>())
                    {
                        code.AppendLine("&" + filter.GetVariableNameFromId("FilterVariable") + " = &" + filter.GetVariableNameFromId("TempFilterVariable"));
                    }
                }

                code.AppendLine("Refresh");
                code.AppendLine("EndComposite");

                return code.ToString();
            }

            return null;
        }

        // These generated events take no parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Returning false means user-supplied parameters on these methods are not kept.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        public override int GetHelpPageId()
        {
            return 20000;
        }
        #endregion
    }
}
