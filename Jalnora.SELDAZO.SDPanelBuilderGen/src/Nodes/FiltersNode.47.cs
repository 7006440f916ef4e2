/*
 * Generates the filters section of a panel designer: it holds a visualization mode and responsive
 * sizes, checks its filter children, builds layout XML from a template tree, and emits event code
 * for showing, closing and applying filters. GetLayout picks a builder by mode. The on-demand
 * builder clones the template container, fills it with the generated filter table, and places it
 * in a canvas item over a full-size modal background. The event generators share one scheme:
 * on-demand filters are edited in temporary variables, which are copied back only on refresh.
 * Native mode gets no layout and no event code.
 */
using Artech.Genexus.Common.CustomTypes;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Collections;
using Artech.Common.Util;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;
using Artech.Common.Location;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // Each {InternalName} placeholder makes control and event names unique per node; the IDs
    // declared here are what GetControlNameFromId and GetEventNameFromId resolve in the layout and
    // event generators below.
    [NodeDefinition("Filters", false,
        "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [ControlDef("ShowFilters", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.ALWAYS, "ShowFilters_{InternalName}")]
    [ControlDef("GridFilterInner", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.ALWAYS, "GridFilterInner_{InternalName}")]
    [ControlDef("CloseFilters", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.ALWAYS, "CloseFilters_{InternalName}")]
    [ControlDef("ModalBackground", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.ALWAYS, "ModalBackground_{InternalName}")]
    [ControlDef("FiltersContainerTable", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.ALWAYS, "FiltersContainerTable_{InternalName}")]
    [ControlDef("RefeshFilters", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.ALWAYS, "RefeshFilters_{InternalName}")]
    [ControlDef("FiltersTable", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.ALWAYS, "FiltersTable_{InternalName}")]
    [MethodDef("ModalTap", MethodType_Enum.SUB, MethodVisibilityType_Enum.ALWAYS, "ModalBackground_{InternalName}.Tap")]
    [MethodDef("RefreshFilters", MethodType_Enum.SUB, MethodVisibilityType_Enum.ALWAYS, "'E_RefreshFilters_{InternalName}'")]
    [MethodDef("CloseFilters", MethodType_Enum.SUB, MethodVisibilityType_Enum.ALWAYS, "'E_CloseFilters_{InternalName}'")]
    [MethodDef("ShowFilters", MethodType_Enum.SUB, MethodVisibilityType_Enum.ALWAYS, "'E_ShowFilters_{InternalName}'")]
    public class FiltersNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
    {
        // Only ResponsiveSizes is ever hidden, and only in Native mode; every other property name
        // is reported visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return ((propertyName != "ResponsiveSizes") || (VisualizationMode != VisualizationModeEnum.Native)); 
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public VisualizationModeEnum VisualizationMode
        {
            get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
            set { SetPropertyValue("VisualizationMode", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        // Supplies defaults for the two node properties and returns true only when a value was
        // produced; any other property name leaves value null and returns false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "VisualizationMode":
                    {
                        // Two or more children take the multiple-filter default, so adding a
                        // second filter can change the default mode.
                        if (Children.Count >= 2)
                        {
                            // The settings value is turned into VisualizationModeEnum by its name
                            // through Enum.Parse, so the names in both enums must match or the
                            // parse throws.
                            value = Enum.Parse(typeof(VisualizationModeEnum), ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().MultipleFilterDefaultVisualization.ToString());
                        }
                        else
                        {
                            value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().SingleFilterDefaultVisualization;
                        }
                    }
                    break;
                case "ResponsiveSizes":
                    {
                        value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    }
                    break;
            }
            return (value != null);
        }

        #region Validation

        // Native mode allows at most one child; going over adds a warning and returns false. Other
        // modes with children require each child's filter variable to appear in the panel rules.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (VisualizationMode == VisualizationModeEnum.Native)
            {
                if (Children.Count > 1)
                {
                    output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative,MessageLevel.Warning,
                        new UrlPosition("http://wiki.example/servlet/hwikibypageid?20774", Messages.MoreInformation)));
                    return false;
                }
            }
            if ((VisualizationMode != VisualizationModeEnum.Native) && (Children.Count > 0))
            {
                // The rules source and each variable name are both upper-cased, making the check
                // that follows case-insensitive.
                var rules = (FormDesignerPart.KBObject as SDPanel).Parts.Get<VirtualRulesPart>().Source.ToUpper();
                // A child passes when the rules text contains "&" followed by its filter variable
                // name anywhere, so this is a plain substring test with no parsing of the rules.
                if (Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
                {
                    output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Error,
                        new UrlPosition("http://wiki.example/servlet/hwikibypageid?20773", Messages.MoreInformation)));
                }
            }
            // A missing variable adds an error to output, yet the method still returns true.
            return true;
        }

        #endregion

        #region Layoyt generation

        // FixedPosition and OnDemand each build from their own template tables in layoutRoot;
        // Native and any unrecognized value throw instead of returning XML.
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            switch (VisualizationMode)
            {
                case VisualizationModeEnum.Native:
                    {
                        throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
                    }
                case VisualizationModeEnum.FixedPosition:
                    {
                        return GetLayoutForOnTopFilters(s, layoutRoot);
                    }
                case VisualizationModeEnum.OnDemand:
                    {
                        return GetLayoutForOnDemandFilters(s, layoutRoot);
                    }
                default:
                    {
                        throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
                    }
            }
        }

        // The result has two sibling canvas items, so a "<dummy>" element wraps them into one XML
        // root for the caller.
        private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
        {            
            StringBuilder result = new StringBuilder();
            result.Append("<dummy>");
            XmlDocument filtersContent = new XmlDocument();
            // Builds the filled container from a clone of the template, so layoutRoot itself is
            // not changed here.
            filtersContent.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));
            // Row heights are summed so a "0dip" panel height can shrink to its content;
            // heightAssigned drops to false as soon as one row's height can't be read.
            int height = 0;
            bool heightAssigned = true;
            foreach (XmlNode child in filtersContent.SelectNodes("./table/row"))
            {
                string rowHeight;
                if (child.Attributes["rowHeight"] != null)
                    rowHeight = child.Attributes["rowHeight"].Value;
                else
                    rowHeight = null;

                if (rowHeight == null)
                {
                    heightAssigned = false;
                    break;
                }                    
                // Takes the digits before "dip" from the first match: rows "40dip" and "60dip"
                // give a height of 100, while a row of "50%" fails the match and stops the sum.
                Regex rgx = new Regex(@"(\d+)dip");
                if (rgx.IsMatch(rowHeight))
                {
                    height += int.Parse(rgx.Matches(rowHeight)[0].Groups[1].Value);
                }
                else
                {
                    heightAssigned = false;
                    break;
                }
            }
                    
            string left, width, right, top, canvasHeight, bottom;
            int zOrder;
            // Position, size and zOrder come from the template's user attributes; only the height
            // uses the sum computed above.
            GetCanvasItemSize(heightAssigned, height, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);
        
            result.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
            result.Append(filtersContent.OuterXml);
            result.Append(SDLayoutHelper.EndCanvasItem());
            // The second canvas item spans the whole panel at zOrder 2, below the filters item,
            // which defaults to zOrder 3.
            result.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
            // The modal background is an empty table styled with the class set in the designer
            // settings; its Tap event is handled by GenerateModalTapEvent.
            result.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"), new ClassType(FormDesignerPart.Model,
                ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString())));
            result.Append(SDLayoutHelper.EndTable());     
            result.Append(SDLayoutHelper.EndCanvasItem());
            result.Append("</dummy>");
            
            return result.ToString();
        }
        
        // Reads the canvas geometry from the element wrapping the template table
        // "OnDemandFiltersContainerTable"; the template must contain that table, or the lookup's
        // null result fails at ParentNode.
        private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
        {
            XmlNode ctrlTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;
            string panelHeight;
            if (ctrlTable.Attributes["userHeight"] != null)
                panelHeight = (string)ctrlTable.Attributes["userHeight"].Value;
            else
                panelHeight = null;
            // canvasHeight is first set to the raw userHeight; this value is kept when it holds
            // neither "%" nor "dip", since the branches below do not assign it in that case.
            if (ctrlTable.Attributes["userHeight"] == null)
            {
                canvasHeight = null;
            }
            else
            {
                canvasHeight = ctrlTable.Attributes["userHeight"].Value;
            }
            left = ctrlTable.Attributes["userLeft"]==null? null : ctrlTable.Attributes["userLeft"].Value;
            width = ctrlTable.Attributes["userWidth"] == null ? null : ctrlTable.Attributes["userWidth"].Value;
            right = ctrlTable.Attributes["userRight"] == null ? null : ctrlTable.Attributes["userRight"].Value;
            top = ctrlTable.Attributes["userTop"] == null ? null : ctrlTable.Attributes["userTop"].Value;
            bottom = ctrlTable.Attributes["userBottom"] == null ? null : ctrlTable.Attributes["userBottom"].Value;
            if (ctrlTable.Attributes["zOrder"] != null)
            {
                zOrder = int.Parse(ctrlTable.Attributes["zOrder"].Value);
            }
            else
            {
                // With no zOrder attribute the filters item uses 3, which keeps it above the modal
                // background's 2.
                zOrder = 3;
            }
            if (panelHeight == null)
            {
                canvasHeight = null;
            }
            else
            {
                if (panelHeight.Contains("%"))
                {
                    canvasHeight = panelHeight;
                }
                else if (panelHeight.Contains("dip"))
                {
                    // Only an exact "0dip" means "fit to content": with rows of 40dip and 60dip
                    // the height becomes "100dip", and if any row height was unreadable the panel
                    // takes "100%".
                    if (panelHeight == "0dip")
                    {
                        if (heightAssigned)
                            canvasHeight = string.Format("{0}dip", height);
                        else
                            canvasHeight = "100%";
                    }
                    else
                    {
                        canvasHeight = panelHeight;
                    }
                }
            }
        }
     
        // Clones the on-demand template container, renames it to this node's FiltersContainerTable
        // control, and puts the generated filter table in place of the inner template table.
        private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode result = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();
            result.Attributes["controlName"].Value = GetControlNameFromId("FiltersContainerTable");
            var body = result.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
            // Replaces the whole content of the inner table's parent, so anything else the
            // template placed there is dropped.
            body.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"));
            // When the generated table carries a height, it is copied to the enclosing element as
            // rowHeight; rowHeight on the clone's rows is what GetLayoutForOnDemandFilters sums.
            if (body.FirstChild.Attributes["height"] != null && body.FirstChild.Attributes["height"].Value != null)
            {
                SDLayoutHelper.SetProperty(body.ParentNode, "rowHeight", body.FirstChild.Attributes["height"].Value);
            }

            XmlNode ctrlAction;
            // The template's search button is wired to this node's RefreshFilters event, which
            // applies the temporary filter values.
            ctrlAction = result.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
            SDLayoutHelper.SetProperty(ctrlAction, "onClickEvent", GetEventNameFromId("RefreshFilters"));
            // A caption is set to empty only when the template has none, so a template caption is
            // kept.
            if (ctrlAction.Attributes["caption"] == null)
            {
                SDLayoutHelper.SetProperty(ctrlAction, "caption", "");
            }
            // The close button is wired to CloseFilters, which hides the panel without applying
            // edits; this lookup, like the search one, needs the button in the template.
            ctrlAction = result.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
            SDLayoutHelper.SetProperty(ctrlAction, "onClickEvent", GetEventNameFromId("CloseFilters"));
            if (ctrlAction.Attributes["caption"] == null)
            {
                SDLayoutHelper.SetProperty(ctrlAction, "caption", "");
            }
            return result.OuterXml;
        }

        // Fixed-position filters are not drawn in a canvas or with a modal background, and only
        // the search button gets an event; a clone keeps layoutRoot unchanged.
        private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
        {            
            var container = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();
            var body = container.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;
            body.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"));

            var ctrlAction = container.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
            SDLayoutHelper.SetProperty(ctrlAction, "onClickEvent", GetEventNameFromId("RefreshFilters"));

            return container.OuterXml;
        }

        #endregion

        #region IGetRowsCells

        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        #endregion

        #region Methods

        // In OnDemand mode a tap on the modal background hides it and the filters panel without
        // copying the temporary values back, which matches CloseFilters; other modes return null.
        [BaseDesignerNodeMethodImplementer("ModalTap")]
        public string GenerateModalTapEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder result = new StringBuilder();

                result.AppendLine("Composite");
                result.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
                result.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
                result.AppendLine("EndComposite");

                return result.ToString();
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("ShowFilters")]
        public string GenerateShowFiltersEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder result = new StringBuilder();

                result.AppendLine("Composite");
                // Copies each applied filter value into its temporary variable before showing the
                // panel, so edits made in the panel don't touch the applied filter until refresh.
                foreach (FilterNode f in GetChildrenByType<FilterNode>())
                {
                    result.AppendLine("&" + f.GetVariableNameFromId("TempFilterVariable") + " = &" + f.GetVariableNameFromId("FilterVariable"));
                }
                result.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("ModalBackground")));
                result.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("FiltersContainerTable")));

                result.AppendLine("EndComposite");

                return result.ToString();                
            }
            else
            {
                return null;
            }
        }

        // Closing only hides the background and panel; the temporary values are left as they are
        // and are overwritten the next time ShowFilters runs.
        [BaseDesignerNodeMethodImplementer("CloseFilters")]
        public string GenerateCloseFiltersEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder result = new StringBuilder();

                result.AppendLine("Composite");
                result.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
                result.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
                result.AppendLine("EndComposite");

                return result.ToString();
            }
            else
            {
                return null;
            }
        }

        // In FixedPosition mode the result is just a Refresh inside the composite, since no
        // temporary variables are used; OnDemand first hides the panel and copies the temporary
        // values back.
        [BaseDesignerNodeMethodImplementer("RefreshFilters")]
        public string GenerateRefreshFiltersEvent()
        {
            if (VisualizationMode == VisualizationModeEnum.Native)
            {
                return null;
            }

            StringBuilder result = new StringBuilder();

            result.AppendLine("Composite");
            if (VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                result.AppendLine(GetControlNameFromId("ModalBackground") + ".Visible = False");
                result.AppendLine(GetControlNameFromId("FiltersContainerTable") + ".Visible = False");
                // Only FilterNode children take part in the copy, while validation above checks
                // every child in Children.
                foreach (FilterNode f in GetChildrenByType<FilterNode>())
                {
                    result.AppendLine("&" + f.GetVariableNameFromId("FilterVariable") + " = &" + f.GetVariableNameFromId("TempFilterVariable"));
                }
            }
            // Refresh runs after the copy so the refreshed data uses the newly applied filter
            // values.
            result.AppendLine("Refresh");
            result.AppendLine("EndComposite");

            return result.ToString();
        }

        #endregion

        // Methods generated by this node take no parameters, and KeepUserParameters returning
        // false means user-entered parameters are not kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #region Help

        public override int GetHelpPageId()
        {
            return 20000;
        }

        #endregion
    }
}
