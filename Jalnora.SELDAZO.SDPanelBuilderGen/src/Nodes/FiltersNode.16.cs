/*
 * Builds one panel-designer node that groups filter children and turns them into layout XML and
 * event code, all driven by its visualization mode. The mode controls whether ResponsiveSizes is
 * shown, which validation checks fail, which layout template GetLayout clones from the supplied
 * layout root, and whether the event generators emit anything. In on-demand mode the layout is two
 * canvas items: a copy of the container table holding the filters, and a full-screen modal
 * background. The generated events toggle both controls' visibility and copy each filter's
 * variable to a temporary variable on show and back on refresh. Native mode has no generated
 * layout, and GetLayout throws for it.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.BL.Framework;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.CustomTypes; 
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using GarmeLin.WorkWithDevices.Parts;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Text.RegularExpressions; 
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // Every control and event name template declared here embeds {InternalName}. The ids the
    // methods below pass to GetControlNameFromId and GetEventNameFromId, such as
    // "ModalBackground", "FiltersContainerTable" and "RefreshFilters", are declared in this list.
    [NodeDefinitionAttribute("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [MethodDefAttribute("ModalTap", MethodType_Enum.Event, MethodVisibilityType_Enum.SetCaption, "ModalBackground_{InternalName}.Tap", false)]
    [MethodDefAttribute("RefreshFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.SetCaption, "'E_RefreshFilters_{InternalName}'", false)]
    [MethodDefAttribute("CloseFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.SetCaption, "'E_CloseFilters_{InternalName}'", false)]
    [MethodDefAttribute("ShowFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.SetCaption, "'E_ShowFilters_{InternalName}'", false)]
    [ControlDefAttribute("GridFilterInner", ControlType_Enum.Undefined, ControlVisibilityType_Enum.VisibleInProperties, "GridFilterInner_{InternalName}", false)]
    [ControlDefAttribute("FiltersTable", ControlType_Enum.Undefined, ControlVisibilityType_Enum.VisibleInProperties, "FiltersTable_{InternalName}", false)]
    [ControlDefAttribute("FiltersContainerTable", ControlType_Enum.Undefined, ControlVisibilityType_Enum.VisibleInProperties, "FiltersContainerTable_{InternalName}", false)]
    [ControlDefAttribute("ModalBackground", ControlType_Enum.Undefined, ControlVisibilityType_Enum.VisibleInProperties, "ModalBackground_{InternalName}", false)]
    [ControlDefAttribute("RefeshFilters", ControlType_Enum.Undefined, ControlVisibilityType_Enum.VisibleInProperties, "RefeshFilters_{InternalName}", false)]
    [ControlDefAttribute("CloseFilters", ControlType_Enum.Undefined, ControlVisibilityType_Enum.VisibleInProperties, "CloseFilters_{InternalName}", false)]
    [ControlDefAttribute("ShowFilters", ControlType_Enum.Undefined, ControlVisibilityType_Enum.VisibleInProperties, "ShowFilters_{InternalName}", false)]
    public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
    {
        // Stored in the property bag under "VisualizationMode". GetDefaultValue below supplies a
        // value for this same property name, chosen by how many children the node has.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public VisualizationModeEnum VisualizationMode
        {
            get
            {
                return GetPropertyValue<VisualizationModeEnum>("VisualizationMode");
            }
            set
            {
                SetPropertyValue("VisualizationMode", value);
            }
        }

        // Stored under "ResponsiveSizes". IsVisibleProperty hides it whenever the mode is Native,
        // and GetDefaultValue takes its default from SDLayoutHelper.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }
            set
            {
                SetPropertyValue("ResponsiveSizes", value);
            }
        }
        
        // Only ResponsiveSizes can be hidden, and only in Native mode; every other property name
        // reports visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
                return (VisualizationMode != VisualizationModeEnum.Native);
            return true;
        }

        // Returns true only when a value was produced, so any property name other than the two
        // handled here yields false with value null.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            if (propertyName == "VisualizationMode")
            {
                // Zero or one child uses the single-filter setting as is. Two or more children
                // parse the multiple-filter setting string into the enum, and Enum.Parse throws if
                // that string names no member.
                if (this.Children.Count < 2)
                {
                    value = ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).SingleFilterDefaultVisualization; 
                }
                else
                    value = (VisualizationModeEnum)Enum.Parse(typeof(VisualizationModeEnum), ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).MultipleFilterDefaultVisualization);
            }
            else if (propertyName == "ResponsiveSizes")
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }

            return (value != null);
        }

        // Runs two independent checks. A filter variable missing from the parameters adds an error
        // but still lets the method return true. Only the second check, several filters in Native
        // mode, makes it return false.
        protected override bool InternalValidateData(OutputMessages output)
        {
            //Validate that IN Parameters [FilterExpression] are defined
            if (this.VisualizationMode != VisualizationModeEnum.Native && this.Children.Count > 0)
            {
                // The rules text is uppercased so the match below ignores case on both sides.
                SDPanel panel = this.FormDesignerPart.KBObject as SDPanel;

                string rules = panel.Parts.Get<VirtualRulesPart>().Source.ToUpper();

                // Each child's FilterVariable name must appear with an "&" prefix somewhere in the
                // rules. For example, a child whose variable is Name requires "&NAME" in the
                // uppercased rules. One missing variable among all children is enough to add the
                // error.
                if (rules == null || this.Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
                    output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationMustBeInParm,
                        MessageLevel.Error,
                        new UrlPosition("http://wiki.example/servlet/hwikibypageid?20773", LanviRa.Resources.Messages.MoreInformation)));
            }

            //Validate that only one filter can be where visualization mode is native
            if (this.Children.Count > 1 && this.VisualizationMode == VisualizationModeEnum.Native)
            {
                // This check adds its message at warning level but still ends validation with
                // false.
                output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationOnlyOneNative,
                        MessageLevel.Warning,
                        new UrlPosition("http://wiki.example/servlet/hwikibypageid?20774", LanviRa.Resources.Messages.MoreInformation)));
                return false;
            }

            return true;
        }

        // Only FixedPosition and OnDemand produce layout. Native and any other value throw
        // SDPanelDesignerException instead of returning.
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

        // Wraps its output in a <dummy> element so that the filters canvas item and the modal
        // background canvas item form a single element with one root.
        private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
        {
            bool heightAssigned = true;
            StringBuilder filtersLayout = new StringBuilder();

            filtersLayout.Append("<dummy>");
            
            XmlDocument doc = new XmlDocument();
            // The on-demand table is parsed back into a document so its rows can be measured
            // before it is placed.
            doc.LoadXml(this.GetLayoutForOnDemandFiltersTable(s, layoutRoot));

            // Captures the digits in front of "dip"; "48dip" yields the group "48".
            Regex r = new Regex(@"(\d+)dip");
            int height = 0;

            // Calculate filters container height
            foreach (XmlNode filter in doc.SelectNodes(@"./table/row"))
            {
                object ObjheightValue = null;
                if (filter.Attributes["rowHeight"] != null)
                    ObjheightValue = filter.Attributes["rowHeight"].Value;
                string heightValue = (string)ObjheightValue;

                if (heightValue == null || !r.IsMatch(heightValue))
                {
                    heightAssigned = false;
                    break;
                }

                // Only the first dip number in the attribute is added.
                height += int.Parse(r.Matches(heightValue)[0].Groups[1].Value);
            }

            string left, width, right, top, bottom, canvasHeight;
            int zOrder;
            // Position and size come from the template's placement in layoutRoot; only a "0dip"
            // height is replaced by the computed sum.
            GetCanvasItemSize(heightAssigned, height, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);
            
            filtersLayout.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
            filtersLayout.Append(doc.OuterXml);
            filtersLayout.Append(SDLayoutHelper.EndCanvasItem());

            // The second canvas item spans the full width and height at z-order 2. It holds an
            // empty table with the ModalBackground control name and the modal background class
            // from the designer settings; the ModalTap, Show and Close events toggle its
            // visibility.
            filtersLayout.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
            filtersLayout.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"), new ClassType(FormDesignerPart.Model, ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true, null));
            filtersLayout.Append(SDLayoutHelper.EndTable());
            filtersLayout.Append(SDLayoutHelper.EndCanvasItem());

            filtersLayout.Append("</dummy>");

            return filtersLayout.ToString();
        }

        // Reads placement attributes from the parent of the "OnDemandFiltersContainerTable"
        // template in layoutRoot. Each attribute that is missing comes back as null.
        private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
        {
            XmlNode innerTable = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;

            left = (innerTable.Attributes["userLeft"] != null) ? innerTable.Attributes["userLeft"].Value : null;
            width = (innerTable.Attributes["userWidth"] != null) ? innerTable.Attributes["userWidth"].Value : null;
            right = (innerTable.Attributes["userRight"] != null) ? innerTable.Attributes["userRight"].Value : null;
            top = (innerTable.Attributes["userTop"] != null) ? innerTable.Attributes["userTop"].Value : null;
            bottom = (innerTable.Attributes["userBottom"] != null) ? innerTable.Attributes["userBottom"].Value : null;

            // zOrder defaults to 3 when absent; a value that is not an integer makes int.Parse
            // throw.
            if (innerTable.Attributes["zOrder"] != null)
            {
                zOrder = int.Parse(innerTable.Attributes["zOrder"].Value);
            }
            else
            {
                zOrder = 3;
            }

            // Percent values and values without "dip" pass through unchanged, as do non-zero dip
            // values. "0dip" becomes the summed row height, for example "100dip", or "100%" when a
            // row height could not be read. With no userHeight attribute at all, the height is
            // null.
            if (innerTable.Attributes["userHeight"] != null)
            {
                string heightStr = innerTable.Attributes["userHeight"].Value;

                if (heightStr.Contains("%"))
                    canvasHeight = heightStr;
                else if (!heightStr.Contains("dip"))
                    canvasHeight = heightStr;
                else if (heightStr == "0dip")
                    canvasHeight = (heightAssigned) ? string.Format("{0}dip", height) : "100%";
                else
                    canvasHeight = heightStr;
            }
            else
            {
                canvasHeight = null;
            }
        }

        // Works on a clone, so the template inside layoutRoot is left unchanged. The clone is
        // renamed to this node's FiltersContainerTable name, the same name the generated event
        // code makes visible and hidden.
        private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode onDemandFiltersContainerTable = (XmlNode)layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable"));
            
            onDemandFiltersContainerTable = (XmlNode) onDemandFiltersContainerTable.Clone();
            onDemandFiltersContainerTable.Attributes["controlName"].Value = this.GetControlNameFromId("FiltersContainerTable");
            // The parent of the "OnDemandFiltersInnerTable" template has its whole content
            // replaced by the generated table of this node's filters, sized for the requested
            // layout size.
            XmlNode innerTable = onDemandFiltersContainerTable.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
            
            innerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());

            // Copies the generated table's height onto the enclosing node as rowHeight. When that
            // node is a direct row of the container, this is the value the height sum in
            // GetLayoutForOnDemandFilters reads.
            if (innerTable.FirstChild.Attributes["height"] != null && innerTable.FirstChild.Attributes["height"].Value != null)
                SDLayoutHelper.SetProperty(innerTable.ParentNode, "rowHeight", innerTable.FirstChild.Attributes["height"].Value);
            
            // The search button raises this node's RefreshFilters event. A missing caption is set
            // to the empty string so the attribute is always present on the output.
            XmlNode refreshButton = (XmlNode)onDemandFiltersContainerTable.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
            SDLayoutHelper.SetProperty(refreshButton, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));
            
            if (refreshButton.Attributes["caption"] == null)
                SDLayoutHelper.SetProperty(refreshButton, "caption", "");

            // The close button raises CloseFilters. It gets the same empty-caption default.
            XmlNode closeButton = (XmlNode)onDemandFiltersContainerTable.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
            SDLayoutHelper.SetProperty(closeButton, "onClickEvent", this.GetEventNameFromId("CloseFilters"));
            
            if (closeButton.Attributes["caption"] == null)
                SDLayoutHelper.SetProperty(closeButton, "caption", "");

            return onDemandFiltersContainerTable.OuterXml;
        }

        // Same cloning approach as the on-demand table, but from the "TopFiltersContainerTable"
        // template. The container keeps its template control name, and only the search button is
        // wired, to RefreshFilters. No close button or modal background is involved.
        private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode onTopilterContainerTable = (XmlNode)layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable"));
            
            onTopilterContainerTable = (XmlNode) onTopilterContainerTable.Clone();
            XmlNode innerTable = onTopilterContainerTable.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;

            innerTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());

            XmlNode refreshButton = (XmlNode)onTopilterContainerTable.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
            SDLayoutHelper.SetProperty(refreshButton, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));
            
            return onTopilterContainerTable.OuterXml;
        }

        // Delegates to SDLayoutHelper with this node as the source.
        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        // Emits code only in OnDemand mode and returns null otherwise. It produces Composite, a
        // "<ModalBackground>.Visible = False" line, the same for the filters container, then
        // EndComposite.
        [BaseDesignerNodeMethodImplementerAttribute("ModalTap")]
        public string GenerateModalTapEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder composite = new StringBuilder();

                composite.AppendLine("Composite");
                composite.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
                composite.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
                composite.AppendLine("EndComposite");

                return composite.ToString();
            }

            return null;
        }

        // Before showing the modal, each filter's current value is copied into its temporary
        // variable with lines such as "&TempX = &X".
        [BaseDesignerNodeMethodImplementerAttribute("ShowFilters")]
        public string GenerateShowFiltersEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder composite = new StringBuilder();

                composite.AppendLine("Composite");
                // Only FilterNode children contribute; any other child type is skipped here,
                // though it still counts in Children.Count elsewhere.
                foreach (FilterNode node in this.GetChildrenByType<FilterNode>())
                {
                    composite.AppendLine("&" + node.GetVariableNameFromId("TempFilterVariable") + " = &" + node.GetVariableNameFromId("FilterVariable"));
                }
                composite.AppendLine(String.Format("{0}.Visible = True", this.GetControlNameFromId("ModalBackground")));
                composite.AppendLine(String.Format("{0}.Visible = True", this.GetControlNameFromId("FiltersContainerTable")));
                composite.AppendLine("EndComposite");
                return composite.ToString();
            }
            return null;
        }

        // Hides the modal and the container but copies nothing back, so values edited in the
        // temporary variables are not applied.
        [BaseDesignerNodeMethodImplementerAttribute("CloseFilters")]
        public string GenerateCloseFiltersEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder composite = new StringBuilder();

                composite.AppendLine("Composite");
                composite.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
                composite.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
                composite.AppendLine("EndComposite");

                return composite.ToString();
            }
         return null;
 
        }

        // Native mode emits nothing. FixedPosition emits just Refresh inside
        // Composite/EndComposite. OnDemand first hides both controls and copies each temporary
        // variable back into its filter variable, so the Refresh runs with the newly chosen
        // values.
        [BaseDesignerNodeMethodImplementerAttribute("RefreshFilters")]
        public string GenerateRefreshFiltersEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.Native)
                return null;

            StringBuilder composite = new StringBuilder();

            composite.AppendLine("Composite");
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                composite.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
                composite.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));

                foreach (FilterNode node in this.GetChildrenByType<FilterNode>())
                {
                    composite.AppendLine("&" + node.GetVariableNameFromId("FilterVariable") + " = &" + node.GetVariableNameFromId("TempFilterVariable"));
                }
            }
            composite.AppendLine("Refresh");
            composite.AppendLine("EndComposite");
            return composite.ToString();
        }

        // No method takes parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // User-edited parameters are never kept.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        // Returns a fixed help page id.
        public override int GetHelpPageId()
        {
            return 20000;
        }

    }
}
