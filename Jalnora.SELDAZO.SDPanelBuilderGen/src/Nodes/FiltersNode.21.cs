/*
 * Turns a group of filter child nodes into panel layout XML and into generated event code. The
 * output depends on VisualizationMode. Native produces no layout at all. FixedPosition clones a
 * top-filters stencil table and fills its inner cell with the filter rows. OnDemand builds a
 * floating filters container plus a full-panel modal background, sized from the stencil's user
 * attributes. The event generators emit Composite blocks that show or hide those two controls and
 * copy each FilterNode's value between its filter variable and its temp variable, so edits in the
 * on-demand table only take effect on Refresh. Validation checks the rules source and the child
 * count for Native mode.
 */
using System;
using System.Text;
using System.Linq;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Helpers.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Parts.DataTemplate;
using Artech.Common.Properties;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Services;
using Artech.Genexus.Common.Parts.Variables;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts.SDPanel;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Packages.Patterns;
using GarmeLin.WorkWithDevices.Parts;
using GarmeLin.WorkWithDevices.Types;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.StxParsing;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UIPartDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.ToolWindows;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.TableEditor;
using Jalnora.SELDAZO.ObjectDesigner.Dialogs;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.GenRules;
using Jalnora.SELDAZO.ObjectDesigner.Generator.XmlToIXml;
using Jalnora.SELDAZO.ObjectDesigner.Generator.WebTranslator;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.ToolTaskEventRouting.MethodImplementors;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common.ObjectDesigner;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.Dialogs.LambdaEventHandler;
using LanviRa.Resources;
using GarmeLin.WorkWithDevices.Objects.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // The controls and methods declared here get per-instance names by substituting InternalName.
    // The FiltersContainerTable and ModalBackground names are what the generated Visible
    // statements target. The three quoted method templates name user events, while ModalTap binds
    // to the Tap event of the ModalBackground control.
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [ControlDef("FiltersTable", ControlType_Enum.NoControl, ControlVisibilityType_Enum.Design, "FiltersTable_{InternalName}", false)]
    [ControlDef("CloseFilters", ControlType_Enum.NoControl, ControlVisibilityType_Enum.Design, "CloseFilters_{InternalName}", false)]
    [ControlDef("ShowFilters", ControlType_Enum.NoControl, ControlVisibilityType_Enum.Design, "ShowFilters_{InternalName}", false)]
    [ControlDef("GridFilterInner", ControlType_Enum.NoControl, ControlVisibilityType_Enum.Design, "GridFilterInner_{InternalName}", false)]
    [ControlDef("RefeshFilters", ControlType_Enum.NoControl, ControlVisibilityType_Enum.Design, "RefeshFilters_{InternalName}", false)]
    [ControlDef("ModalBackground", ControlType_Enum.NoControl, ControlVisibilityType_Enum.Design, "ModalBackground_{InternalName}", false)]
    [ControlDef("FiltersContainerTable", ControlType_Enum.NoControl, ControlVisibilityType_Enum.Design, "FiltersContainerTable_{InternalName}", false)]
    [MethodDef("RefreshFilters", MethodType_Enum.NoMethod, MethodVisibilityType_Enum.Design, "'E_RefreshFilters_{InternalName}'")]
    [MethodDef("CloseFilters", MethodType_Enum.NoMethod, MethodVisibilityType_Enum.Design, "'E_CloseFilters_{InternalName}'")]
    [MethodDef("ShowFilters", MethodType_Enum.NoMethod, MethodVisibilityType_Enum.Design, "'E_ShowFilters_{InternalName}'")]
    [MethodDef("ModalTap", MethodType_Enum.NoMethod, MethodVisibilityType_Enum.Design, "ModalBackground_{InternalName}.Tap")]
    public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue,
                                                    INodeIsVisibleProperty,
                                                    ISDLayoutGenerator,
                                                    IGetRowsCells,
                                                    IMethodsGenerator
    {
        // Stored in the node's property bag. When unset, GetDefaultValue supplies a value from the
        // designer settings that depends on how many children the node has, and the mode then
        // drives layout generation, validation, property visibility and every event generator.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public VisualizationModeEnum VisualizationMode
        {
            get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
            set { SetPropertyValue("VisualizationMode", value); }
        }

        // Passed to the inner-table generator in both the FixedPosition and OnDemand layouts. It
        // is hidden in Native mode, where GetLayout throws and the sizes are never used.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }



        // INodeIsVisibleProperty
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Only ResponsiveSizes is conditional; any other property name is reported visible.
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    return VisualizationMode != VisualizationModeEnum.Native;
            }
            return true;
        }

        // INodeGetDefaultValue
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // The return value tells the caller whether a default was produced, which happens only
            // for the two known property names and only when the computed value is non-null.
            switch (propertyName)
            {
                case "VisualizationMode":
                    // With two or more children the multiple-filter setting is used; for example
                    // three filter children pick MultipleFilterDefaultVisualization, while zero or
                    // one child picks SingleFilterDefaultVisualization. The multiple setting is a
                    // string parsed by Enum.Parse, so it must name a VisualizationModeEnum member
                    // or an exception is thrown.
                    if (this.Children.Count >= 2)
                    {
                        SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
                        value = Enum.Parse(typeof(VisualizationModeEnum), settings.MultipleFilterDefaultVisualization);
                    }
                    else
                    {
                        value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().SingleFilterDefaultVisualization;
                    }
                    return value != null;
                case "ResponsiveSizes":
                    // Uses the same default computation as an attributes section, based on this
                    // node.
                    value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    return value != null;
            }
            // Unknown property names leave value null and return false so the caller falls back to
            // its own default.
            value = null;
            return false;
        }

        // INodeValidationRule
        protected override bool InternalValidateData(OutputMessages output)
        {
            // This check only runs when the mode is not Native and there is at least one child. It
            // adds a warning and never changes the return value.
            if (VisualizationMode != VisualizationModeEnum.Native && this.Children.Count > 0)
            {
                SDPanel sdPanel = FormDesignerPart.KBObject as SDPanel;
                // The rules text is uppercased, and each variable name is uppercased below, so the
                // parm check is a case-insensitive substring search for "&" followed by the name.
                string rules = sdPanel.Parts.Get<VirtualRulesPart>().Source.ToUpper();

                // Every filter variable must be received in the parm rule
                if (rules == null || this.Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
                {
                    output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Warning, new UrlPosition("http://wiki.vendor.example/servlet/hwikibypageid?20773", Messages.MoreInformation)));
                }
            }

            // Native rendering supports only one filter. With two children in Native mode an error
            // is added and validation returns false; with zero or one it passes.
            if (VisualizationMode == VisualizationModeEnum.Native)
            {
                if (this.Children.Count > 1)
                {
                    output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.Error, new UrlPosition("http://wiki.vendor.example/servlet/hwikibypageid?20774", Messages.MoreInformation)));
                    return false;
                }
            }
            return true;
        }

        // Dispatches on VisualizationMode. Native has no generated layout and throws, and any enum
        // value not listed also throws, so callers must only request layouts for FixedPosition or
        // OnDemand.
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            switch(VisualizationMode)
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

        // Both canvas items are wrapped in a single dummy element so they can be returned as one
        // XML string. The filters container comes first and the modal background second.
        private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
        {
            //////////////////////////////////
            // This is the layout
            //
            // |dummy
            //     |CanvasItem
            //         |Table FiltersContainerTable
            //     |CanvasItem
            //         |Table ModalBackground

            StringBuilder sb = new StringBuilder();
            sb.Append("<dummy>");

            //////////////////////////////////
            // Filters container table
            //
            XmlDocument outer = new XmlDocument();
            // The container table is parsed back into a document so its rows can be inspected for
            // their heights before the canvas item is sized.
            outer.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));

            //////////////////////////////////
            // Calculate the height of the filters adding the height of every row
            //
            int height = 0;
            // Starts true, so a table with no rows keeps heightAssigned true with height 0.
            bool heightAssigned = true;

            // Regex to extract just the number of a rowHeight property (eg: "20dip" => 20)
            Regex digitRegex = new Regex(@"(\d+)dip");

            // Sums the rowHeight of each direct row of the container table. For example, rows of
            // "20dip" and "40dip" give 60. The first row whose height is missing or not in dip,
            // such as "50%", stops the loop and marks the height as unknown.
            foreach (XmlNode row in outer.SelectNodes("./table/row"))
            {
                string rowHeight;
                if (row.Attributes["rowHeight"] != null)
                {
                    rowHeight = row.Attributes["rowHeight"].Value as string;
                }
                else
                {
                    rowHeight = null;
                }

                if (rowHeight != null && digitRegex.IsMatch(rowHeight))
                {
                    // Group 1 holds only the digits of the first match, so "12dip" adds 12.
                    height += int.Parse(digitRegex.Matches(rowHeight)[0].Groups[1].Value);
                }
                else
                {
                    // A row without a height in dip, so the height cannot be calculated.
                    heightAssigned = false;
                    break;
                }
            }

            string left;
            string width;
            string right;
            string top;
            string canvasHeight;
            string bottom;
            int zOrder;

            // Position, size and zOrder come from the stencil's container in layoutRoot rather
            // than from the clone. The computed row total is used only when the stencil asks for
            // an automatic height.
            GetCanvasItemSize(heightAssigned, height, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);

            //////////////////////////////////
            // Filters canvas item
            //
            sb.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
            sb.Append(outer.OuterXml);
            sb.Append(SDLayoutHelper.EndCanvasItem());

            //////////////////////////////////
            // Modal background canvas item, covering the whole panel
            //
            sb.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
            // Zero offsets and 100% width and height stretch this canvas item over the panel. Its
            // zOrder of 2 is lower than the filters container's default of 3. The empty table
            // takes its class from the ModalBackgroundClass setting, and its control name is the
            // one that ModalTap and the Visible statements refer to.
            sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"), new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true, null));
            sb.Append(SDLayoutHelper.EndTable());
            sb.Append(SDLayoutHelper.EndCanvasItem());

            // Closes the wrapper opened at the start, so the result holds exactly two canvas
            // items.
            sb.Append("</dummy>");

            return sb.ToString();
        }

        // Requires layoutRoot to contain a table whose controlName is
        // OnDemandFiltersContainerTable; its parent node carries the user positioning attributes.
        // Each missing attribute yields a null output, which is passed on unchanged to
        // BeginCanvasItem.
        private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
        {
            XmlNode newRootOuterTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;

            // Get the real userWidth, userLeft and userRight from the table container, since these were calculated with ResponsiveSizes
            left = newRootOuterTable.Attributes["userLeft"] != null ? newRootOuterTable.Attributes["userLeft"].Value as string : null;
            width = newRootOuterTable.Attributes["userWidth"] != null ? newRootOuterTable.Attributes["userWidth"].Value as string : null;
            right = newRootOuterTable.Attributes["userRight"] != null ? newRootOuterTable.Attributes["userRight"].Value as string : null;
            top = newRootOuterTable.Attributes["userTop"] != null ? newRootOuterTable.Attributes["userTop"].Value as string : null;
            bottom = newRootOuterTable.Attributes["userBottom"] != null ? newRootOuterTable.Attributes["userBottom"].Value as string : null;

            // If the zOrder is defined by the user, use that.
            if (newRootOuterTable.Attributes["zOrder"] != null)
            {
                // A user-set zOrder must be an integer string, or int.Parse throws.
                zOrder = int.Parse(newRootOuterTable.Attributes["zOrder"].Value as string);
            }
            else
            {
                // ZOrder==0 might take precedence over other controls, so assign 3.
                zOrder = 3;
            }

            // The height is taken from the userHeight of the table container.
            if (newRootOuterTable.Attributes["userHeight"] != null)
            {
                canvasHeight = newRootOuterTable.Attributes["userHeight"].Value as string;

                // Percentage heights and explicit non-zero dip heights are kept as given. Only the
                // exact value "0dip" means automatic: it becomes the row total, for example
                // "60dip", or "100%" when some row's height could not be read.
                if (canvasHeight.Contains("%"))
                {
                    canvasHeight = canvasHeight;
                }
                else if (canvasHeight.Contains("dip") && canvasHeight == "0dip")
                {
                    // Autocalculated: the sum of the rows height, or the whole height when it could not be calculated
                    canvasHeight = heightAssigned ? string.Format("{0}dip", height) : "100%";
                }
                else
                {
                    canvasHeight = canvasHeight;
                }
            }
            else
            {
                // Without a userHeight the canvas height is left null.
                canvasHeight = null;
            }
            return;
        }

        // The stencil table is cloned so that layoutRoot stays unchanged and can be reused for
        // later calls and for GetCanvasItemSize.
        private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
        {
            //////////////////////////////////
            //
            //// ********************* MODEL
            //// OnTopFilters
            //// * table [FiltersContainerTable] (export[userclass=blue]) (overriding binding callerproperty from 'TableTemplate')
            //// **| table [FiltersTable] (export[userclass=Table]) (overriding binding callerproperty from 'TableTemplate')
            //// **| action [OnTopFiltersSearchButton] (teClick={@RefreshFilters})
            //
            //// ********************* EXPORT
            //// * table = OnDemandFiltersContainerTable callerproperty=TableTemplate sourcetype=GxObject sourceproperty=FiltersContainerTable
            //// ** table = OnDemandFiltersInnerTable callerproperty=TableTemplate sourcetype=GxObject sourceproperty=FiltersTable
            //// ** action = OnDemandFiltersSearchButton callerproperty=TableTemplate sourcetype=Event sourceproperty=RefreshFilters
            //// ** action = OnDemandFiltersCloseButton callerproperty=TableTemplate sourcetype=Event sourceproperty=CloseFilters

            XmlNode newRootTable = (layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable"))).Clone();
            // Renamed to this node's FiltersContainerTable control so the Show, Close, ModalTap
            // and Refresh code can toggle its visibility.
            newRootTable.Attributes["controlName"].Value = GetControlNameFromId("FiltersContainerTable");

            // Root inner table
            XmlNode newRootInnerTable = newRootTable.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;

            // The cell holding the stencil's inner table has its whole content replaced by a
            // generated table of the filter rows for layout size s. That table is built from
            // ResponsiveSizes and from the root form's grid scroll height map.
            newRootInnerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection
                (this.ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()); 

            // If the generated table carries a height, it is copied as rowHeight onto the cell's
            // parent node. That gives the height-summing loop in GetLayoutForOnDemandFilters a
            // value to read.
            if (newRootInnerTable.FirstChild.Attributes["height"] != null && newRootInnerTable.FirstChild.Attributes["height"].Value != null)
            {
                SDLayoutHelper.SetProperty(newRootInnerTable.ParentNode, "rowHeight", newRootInnerTable.FirstChild.Attributes["height"].Value);
            }
  

            // Search button
            XmlNode searchButton = newRootTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
            // The search button fires RefreshFilters, which in OnDemand mode hides the modal,
            // copies the temp values back and refreshes.
            SDLayoutHelper.SetProperty(searchButton, "onClickEvent", GetEventNameFromId("RefreshFilters"));

            // Caption must be NON null, so either it comes from the stencil, or it is set to ""
            if (searchButton.Attributes["caption"] == null)
            {
                SDLayoutHelper.SetProperty(searchButton, "caption", "");
            }

            // Close button
            XmlNode closeButton = newRootTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
            // The close button fires CloseFilters, which hides the modal without copying the temp
            // values back.
            SDLayoutHelper.SetProperty(closeButton, "onClickEvent", GetEventNameFromId("CloseFilters"));

            // Caption must be NON null, so either it comes from the stencil, or it is set to ""
            if (closeButton.Attributes["caption"] == null)
            {
                SDLayoutHelper.SetProperty(closeButton, "caption", "");
            }

            return newRootTable.OuterXml;
        }

        // Uses the same clone-and-fill approach as the on-demand table, but keeps the stencil's
        // controlName, sets no caption default and binds only the search button. The result is a
        // single table with no canvas items or modal background.
        private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
        {
            ////////////////////////////////////////////////////////////////////
            // Export structure, used to understand with which datasources we
            // are working. Obtained by debugging the OnTopFilter and checking
            // what structure was being replaced by the decorators
            //
            // * table [TopFiltersContainerTable] (Caller Property= "TableTemplate")
            // ** table [TopFiltersInnerTable] => does not exist on the model. It exists on user settings.
            // ** action [TopFiltersSearchButton]

            ////////////////////////////////////////////////////////////////////
            // Model structure
            //
            // * |table = TopFiltersContainerTable
            // * |   table = TopFiltersInnerTable
            // * |           |FiltersTable
            // * |action = TopFiltersSearchButton

            XmlNode newRootTable = (layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable"))).Clone();

            // Inner user table
            XmlNode newRootInnerTable = newRootTable.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;

            // Fills the inner user table's cell with the filter rows, just as in the on-demand
            // layout.
            newRootInnerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection
                (this.ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()); 

            // Search button
            XmlNode searchButton = newRootTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
            SDLayoutHelper.SetProperty(searchButton, "onClickEvent", GetEventNameFromId("RefreshFilters"));

            return newRootTable.OuterXml;
        }

        // Delegates entirely to the shared helper, using this node as the source of rows and
        // cells.
        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        // Tapping the background hides both the background and the filters container, emitting the
        // same statements as CloseFilters. Any mode other than OnDemand returns null.
        [BaseDesignerNodeMethodImplementer("ModalTap")]
        public string GenerateModalTapEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder code = new StringBuilder();
                code.AppendLine("Composite");
                code.AppendLine($"{GetControlNameFromId("ModalBackground")}.Visible = False");
                code.AppendLine($"{GetControlNameFromId("FiltersContainerTable")}.Visible = False");
                code.AppendLine("EndComposite");
                return code.ToString();
            }
            return null;
        }

        // Before the modal is shown, each FilterNode child's FilterVariable is copied into its
        // TempFilterVariable, so the on-demand controls edit copies. For two FilterNode children,
        // two assignment lines precede the two Visible = True lines. Children of other types are
        // skipped, and any mode other than OnDemand returns null.
        [BaseDesignerNodeMethodImplementer("ShowFilters")]
        public string GenerateShowFiltersEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder code = new StringBuilder();
                code.AppendLine("Composite");

                foreach (FilterNode filter in base.GetChildrenByType<FilterNode>())
                {
                    code.AppendLine($"&{filter.GetVariableNameFromId("TempFilterVariable")} = &{filter.GetVariableNameFromId("FilterVariable")}");
                }

                code.AppendLine($"{GetControlNameFromId("ModalBackground")}.Visible = True");
                code.AppendLine($"{ GetControlNameFromId("FiltersContainerTable")}.Visible = True");
                code.AppendLine("EndComposite");
                return code.ToString();
            }
            return null;
        }  

        // Hides the modal without copying the temp variables back, so each FilterVariable keeps
        // the value it had when ShowFilters ran.
        [BaseDesignerNodeMethodImplementer("CloseFilters")]
        public string GenerateCloseFiltersEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder code = new StringBuilder();
                code.AppendLine("Composite");
                code.AppendLine($"{GetControlNameFromId("ModalBackground")}.Visible = False");
                code.AppendLine($"{GetControlNameFromId("FiltersContainerTable")}.Visible = False");
                code.AppendLine("EndComposite");
                return code.ToString();
            }
            return null;
        }
        
        // In FixedPosition mode the block contains only Refresh. In OnDemand mode the modal is
        // hidden and each TempFilterVariable is copied into its FilterVariable before Refresh, so
        // the refresh sees the edited values. Native returns null.
        [BaseDesignerNodeMethodImplementer("RefreshFilters")]
        public string GenerateRefreshFiltersEvent()
        {
            if (VisualizationMode != VisualizationModeEnum.Native)
            {
                StringBuilder code = new StringBuilder();
                code.AppendLine("Composite");

                if (VisualizationMode == VisualizationModeEnum.OnDemand)
                {
                    code.AppendLine(GetControlNameFromId("ModalBackground") + ".Visible = False");
                    code.AppendLine(GetControlNameFromId("FiltersContainerTable") + ".Visible = False");

                    foreach (FilterNode filter in base.GetChildrenByType<FilterNode>())
                    {
                        code.AppendLine($"&{filter.GetVariableNameFromId("FilterVariable")} = &{filter.GetVariableNameFromId("TempFilterVariable")}");
                    }
                }

                code.AppendLine($"Refresh");

                code.AppendLine("EndComposite");
                return code.ToString();
            }
            return null;
        }

        // None of the declared methods takes parameters, so null is returned for every method.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Returning false for every method means no user-defined parameters are kept.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        public override int GetHelpPageId()
        {
            return 20000;
        }
    }
}
