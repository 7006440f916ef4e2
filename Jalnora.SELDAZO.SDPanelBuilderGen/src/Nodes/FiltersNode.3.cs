/*
 * Generates the layout XML and event code for a filters section of a panel, and checks that its
 * settings are consistent. The section's VisualizationMode chooses the path: Native produces no
 * layout and no events, FixedPosition produces an inline table whose search button refreshes, and
 * OnDemand produces a popup with a modal background and show, close and refresh events. Layout is
 * built by cloning template tables from the theme layout passed in as layoutRoot and filling their
 * inner cell with the generated table of filter children. Events are built as
 * Composite…EndComposite blocks that toggle the visibility of named controls and copy values
 * between each filter's FilterVariable and TempFilterVariable.
 */
using System;
using System.Text;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Properties;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Ia = Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The control and method ids declared here use {InternalName}, so each filters section gets
	// its own control and event names; the GetControlNameFromId and GetEventNameFromId calls below
	// look these up by the first argument.
	[ControlDef( "FiltersContainerTable", type: ControlType_Enum.Control, visible: ControlVisibilityType_Enum.Hidden, id: "FiltersContainerTable_{InternalName}")]
	[ControlDef( "RefeshFilters", type: ControlType_Enum.Control, visible: ControlVisibilityType_Enum.Hidden, id: "RefeshFilters_{InternalName}")]
	[ControlDef( "ModalBackground", type: ControlType_Enum.Control, visible: ControlVisibilityType_Enum.Hidden, id: "ModalBackground_{InternalName}")]
	[ControlDef( "FiltersTable", type: ControlType_Enum.Control, visible: ControlVisibilityType_Enum.Hidden, id: "FiltersTable_{InternalName}")]
	[MethodDef( "ModalTap", type: MethodType_Enum.Control, visible: MethodVisibilityType_Enum.Hidden, id: "ModalBackground_{InternalName}.Tap")]
	[MethodDef( "ShowFilters", type: MethodType_Enum.Control, visible: MethodVisibilityType_Enum.Hidden, id: "'E_ShowFilters_{InternalName}'")]
	[NodeDefinition("Filters", InternalNameVisible = false)]
	[MethodDef( "CloseFilters", type: MethodType_Enum.Control, visible: MethodVisibilityType_Enum.Hidden, id: "'E_CloseFilters_{InternalName}'")]
	[ControlDef( "ShowFilters", type: ControlType_Enum.Control, visible: ControlVisibilityType_Enum.Hidden, id: "ShowFilters_{InternalName}")]
	[ControlDef( "GridFilterInner", type: ControlType_Enum.Control, visible: ControlVisibilityType_Enum.Hidden, id: "GridFilterInner_{InternalName}")]
	[ControlDef( "CloseFilters", type: ControlType_Enum.Control, visible: ControlVisibilityType_Enum.Hidden, id: "CloseFilters_{InternalName}")]
	[MethodDef( "RefreshFilters", type: MethodType_Enum.Control, visible: MethodVisibilityType_Enum.Hidden, id: "'E_RefreshFilters_{InternalName}'")]
    public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
    {
        // The default comes from GetDefaultValue, which reads the panel designer settings and
        // depends on how many filters the section holds.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public VisualizationModeEnum VisualizationMode
        {
            get { return GetPropertyValue<VisualizationModeEnum>(); }
            set { SetPropertyValue(value); }
        }

        // Hidden by IsVisibleProperty whenever VisualizationMode is Native; the layout paths pass
        // it on when building the inner filter table.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver(nameof(OnParentChange))]
        [BaseDesignerNodeDefaultValueResolver(nameof(OnAddOrRemoveNode))]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>(); }
            set { SetPropertyValue(value); }
        }

        #region IVisibleResolver

        // Only ResponsiveSizes is ever hidden, and only in Native mode; every other property name
        // gets true.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == nameof(ResponsiveSizes))
            {
                if (this.VisualizationMode == VisualizationModeEnum.Native)
                    return false;
            }

            return true;
        }

        #endregion
        #region IDefaultValueResolver

        // Returns false only when no value can be produced; any property name other than the two
        // cases below gets a null value and false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "VisualizationMode":
                    // With zero or one filter, the single-filter setting is used directly; two or
                    // more filters use the multiple-filter setting, which is stored as text and
                    // parsed into VisualizationModeEnum.
                    if (this.Children.Count < 2)
                    {
                        value = ((this.FormDesignerPart.GetSettingsProperties<Nodes.Settings.SDPanelDesignerSettings>()).SingleFilterDefaultVisualization);
                    }
                    else
                    {
                        // Enum.Parse throws if the setting text is not a VisualizationModeEnum
                        // member name.
                        value = Enum.Parse(typeof(VisualizationModeEnum), (this.FormDesignerPart.GetSettingsProperties<Nodes.Settings.SDPanelDesignerSettings>()).MultipleFilterDefaultVisualization);
                    }
                    break;

                case "ResponsiveSizes":
                    {
                        value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    }
                    break;

                default:
                    value = null;
                    break;
            }

            // Success is judged only by whether a value was produced.
            return (value != null);
        }

        #endregion

        // Adds a warning for filter variables missing from the rules, and an error, returning
        // false, for several filters in Native mode. The warning alone still returns true.
        protected override bool InternalValidateData(OutputMessages output)
        {
            // For non-native rendering, each filter variable must appear as "&Name" in the panel's
            // virtual rules. The check is case-insensitive because both sides are upper-cased.
            if (this.VisualizationMode != VisualizationModeEnum.Native && this.Children.Count > 0)
            {
                var sdPanel = this.FormDesignerPart.KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;
                string rules = sdPanel.Parts.Get<GarmeLin.WorkWithDevices.Parts.VirtualRulesPart>().Source?.ToUpperInvariant();
                // Missing rules text counts as a failure for all filters. A single child whose
                // variable is absent is enough to raise the warning once.
                if (rules == null || this.Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpperInvariant())))
                {
                    output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationMustBeInParm, MessageLevel.Warning, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20773", LanviRa.Resources.Messages.MoreInformation)));
                }
            }

            // Native mode supports one filter only; this error stops validation with false.
            if (this.Children.Count > 1 && this.VisualizationMode == VisualizationModeEnum.Native)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationOnlyOneNative, MessageLevel.Error, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20774", LanviRa.Resources.Messages.MoreInformation)));
                return false;
            }

            return true;
        }

        #region ISDLayoutGenerator
                
        // Native mode and any unrecognised mode throw instead of returning layout, so callers must
        // not request layout for native filters.
        public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            switch(this.VisualizationMode)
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

        // Returns two sibling canvas items wrapped in a <dummy> element so they travel as one XML
        // string. The first holds the filters panel; the second is a full-size modal background at
        // z-order 2. Under the default z-order of 3, the panel sits above the background.
        private string GetLayoutForOnDemandFilters(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<dummy>");
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));
            string left, width, right, top, canvasHeight, bottom;
            bool heightAssigned = true;
            int zOrder, height = 0;
            // Captures the leading number of a "NNdip" value, e.g. "48dip" yields 48.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"(\d+)dip");
            foreach (System.Xml.XmlNode node in doc.SelectNodes("./table/row"))
            {
                string h;
                // Sums the fixed row heights of the filled table; rows "40dip" and "60dip" give
                // 100. A row without a dip rowHeight stops the sum and marks the height as
                // unknown.
                if ((h = (string)node.Attributes["rowHeight"]?.Value) != null && regex.IsMatch(h))
                {
                    height += int.Parse(regex.Matches(h)[0].Groups[1].Value);
                }
                else
                {
                    heightAssigned = false;
                    break;
                }
            }
            // The summed height only matters when the template's userHeight is "0dip"; see
            // GetCanvasItemSize.
            GetCanvasItemSize(heightAssigned, height, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);
            sb.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
            sb.Append(doc.OuterXml);
            sb.Append(SDLayoutHelper.EndCanvasItem());
            // Left 0, width 100%, right 0, top 0, height 100% and bottom 0 make the background
            // cover the whole parent. It is hidden and shown by the generated events through the
            // ModalBackground control name.
            sb.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
            sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"), new ClassType(this.FormDesignerPart.Model, (this.FormDesignerPart.GetSettingsProperties<Nodes.Settings.SDPanelDesignerSettings>()).ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true, null));
            sb.Append(SDLayoutHelper.EndTable());
            sb.Append(SDLayoutHelper.EndCanvasItem());
            sb.Append("</dummy>");
            return sb.ToString();
        }

        // Reads the canvas placement from the element that wraps the OnDemandFiltersContainerTable
        // template in the theme layout. A missing user attribute comes out as null.
        private void GetCanvasItemSize(bool heightAssigned, int height, System.Xml.XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
        {
            XmlNode node = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;

            left = node.Attributes["userLeft"]?.Value;
            width = node.Attributes["userWidth"]?.Value;
            right = node.Attributes["userRight"]?.Value;
            top = node.Attributes["userTop"]?.Value;
            bottom = node.Attributes["userBottom"]?.Value;

            // An explicit zOrder in the template wins over the default of 3.
            if (node.Attributes["zOrder"] != null)
            {
                zOrder = int.Parse(node.Attributes["zOrder"].Value);
            }
            else
            {
                // z-order = 3 --> On Demand Filters appears above the rest of the controls.
                zOrder = 3;
            }

            // Height rules: absent stays null, a percentage is kept as is, and exactly "0dip"
            // means size to content. Any other value is copied unchanged.
            string userHeight = node.Attributes["userHeight"]?.Value;
            if (userHeight == null)
            {
                canvasHeight = null;
            }
            else if (userHeight.Contains("%"))
            {                
                canvasHeight = userHeight;  // defined as % in the theme --> % relative to the parent
            }
            else if (userHeight.Contains("dip") && userHeight == "0dip")
            {
                // For "0dip", a known row total such as 100 becomes "100dip". If any row lacked a
                // fixed height, the panel fills its parent at "100%".
                if (heightAssigned)
                {
                    canvasHeight = String.Format("{0}dip", height);             // if AUTOGROW -> height defined (sum of every filter) --> Fixed desired value
                }
                else
                {
                    canvasHeight = "100%";      // if not defined -> % relative to the parent
                }
            }
            else
            {
                canvasHeight = userHeight;
            }
        }
        
        // Works on a clone so the theme template in layoutRoot is left untouched for other
        // sections and layout sizes. The result is the XML that GetLayoutForOnDemandFilters parses
        // and measures.
        private string GetLayoutForOnDemandFiltersTable(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            // The clone is renamed to this section's FiltersContainerTable so the generated
            // Visible statements address it.
            XmlNode cloned = ((XmlNode)layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable"))).Clone();
            cloned.SelectSingleNode("./@controlName").Value = (string)GetControlNameFromId("FiltersContainerTable");

            XmlNode innerTableCell = (XmlNode)cloned.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
            // The cell that held the inner template table is replaced with the generated table of
            // filter children for this layout size.
            innerTableCell.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, (string)GetControlNameFromId("FiltersTable"), null, ((SDForm)FormDesignerPart.RootElement).GetGridScrollHeightMap());

            //rowHeight moven in each row in case of Button Style Map option
            if (innerTableCell.FirstChild.Attributes["height"] != null && innerTableCell.FirstChild.Attributes["height"].Value != null)
            {
                // Moves the generated table's height onto the enclosing row as rowHeight, which is
                // the attribute GetLayoutForOnDemandFilters sums.
                SDLayoutHelper.SetProperty(innerTableCell.ParentNode, "rowHeight", innerTableCell.FirstChild.Attributes["height"].Value);
            }

            //search button
            var button = (XmlNode)cloned.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
            // The search button fires RefreshFilters, which copies the temporary filter values
            // back and refreshes the panel.
            SDLayoutHelper.SetProperty(button, "onClickEvent", GetEventNameFromId("RefreshFilters"));

           //If the caption is not defined, we will render it empty(for Title visibility ANDROID and ANDROIDX DEVICE SearchButton)
            if (button.Attributes["caption"] == null)
            {
                // An empty caption is written explicitly rather than leaving the attribute absent.
                SDLayoutHelper.SetProperty(button, "caption", ""); 
            }

            //close button
            var closeButton = (XmlNode)cloned.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
            SDLayoutHelper.SetProperty(closeButton, "onClickEvent", GetEventNameFromId("CloseFilters"));
            //If the caption is not defined, we will render it empty(for Title visibility ANDROID and ANDROIDX DEVICE SearchButton)
            if (closeButton.Attributes["caption"] == null)
            {
                SDLayoutHelper.SetProperty(closeButton, "caption", "");
            }

            return (string)cloned.OuterXml;
        }

        // Same cloning approach as the on-demand table, from the TopFiltersContainerTable
        // template, but without renaming, row heights, a close button or a modal wrapper. The
        // result is returned as a single table element.
        private string GetLayoutForOnTopFilters(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            XmlNode cloned = ((XmlNode)layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable"))).Clone();
            XmlNode innerTableCell = (XmlNode)cloned.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;
            innerTableCell.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, (string)GetControlNameFromId("FiltersTable"), null, ((SDForm)FormDesignerPart.RootElement).GetGridScrollHeightMap());

            //search button
            var button = (XmlNode)cloned.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
            SDLayoutHelper.SetProperty(button, "onClickEvent", GetEventNameFromId("RefreshFilters"));

            return (string)cloned.OuterXml;
        }

        #region IGetRowsCell

        // Row and cell arrangement is delegated entirely to the shared layout helper.
        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }
        
        #endregion

        #endregion

        #region IMethodsGenerator

        [BaseDesignerNodeMethodImplementer("ModalTap")]
        public string GenerateModalTapEvent()
        {
            // Tapping the background closes the popup the same way CloseFilters does, so any edits
            // are not applied. In other modes no code is generated.
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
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

        // Before showing the popup, each filter's current value is copied into its temporary
        // variable. This is why the popup's controls are expected to edit the temporary variables.
        [BaseDesignerNodeMethodImplementer("ShowFilters")]
        public string GenerateShowFiltersEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Composite");
                
                // Only FilterNode children take part; other child types are skipped.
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

        // Hides the popup without copying temporary values back, so changes made in it are
        // discarded. This produces the same code as the modal tap.
        [BaseDesignerNodeMethodImplementer("CloseFilters")]
        public string GenerateCloseFiltersEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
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

        // Generated in both FixedPosition and OnDemand modes; only Native yields null.
        [BaseDesignerNodeMethodImplementer("RefreshFilters")]
        public string GenerateRefreshFiltersEvent()
        {
            if (this.VisualizationMode != VisualizationModeEnum.Native)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Composite");

                // In on-demand mode, the popup is hidden and each temporary value is committed to
                // its filter variable before the refresh, so the refresh sees the new values.
                if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
                {
                    sb.AppendLine(this.GetControlNameFromId("ModalBackground") + ".Visible = False");
                    sb.AppendLine(this.GetControlNameFromId("FiltersContainerTable") + ".Visible = False");

                    foreach (FilterNode child in base.GetChildrenByType<FilterNode>())
                    {
                        sb.AppendLine("&" + child.GetVariableNameFromId("FilterVariable") + " = &" + child.GetVariableNameFromId("TempFilterVariable"));
                    }
                }
                
                // In FixedPosition mode the block only refreshes, because the inline controls work
                // directly on the filter variables.
                sb.AppendLine("Refresh");
                sb.AppendLine("EndComposite");
                return sb.ToString();
            }
            return null;
        }

        // None of this node's generated methods takes parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // User-defined parameters on these methods are not preserved.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion

        // Returns a fixed help page number that is the same for every filters section.
        public override int GetHelpPageId()
        {
            return 20000;
        }
    }	
}
