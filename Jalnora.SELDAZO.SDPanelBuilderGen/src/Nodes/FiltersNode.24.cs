/*
 * Groups filter children on a panel and renders them in the mode chosen by VisualizationMode.
 * Native mode produces no layout and allows at most one child. FixedPosition clones a top-filters
 * template table from the layout root and fills it with the children's rows. OnDemand clones a
 * container template, wraps it in a canvas item sized from the template, and adds a full-size
 * modal background behind it. The event generators emit source text that shows, hides and
 * refreshes these controls, copying each child's filter variable into a temporary one on show and
 * back on refresh.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Location;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Design.UDM.Nodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using LanviRa.Resources;
using Artech.Genexus.Common.CustomTypes;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The ids in these control and method definitions are the ones this class passes to
	// GetControlNameFromId and GetEventNameFromId, and each name pattern carries {InternalName}.
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
	[ControlDef("FiltersTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Property, "FiltersTable_{InternalName}")]
    [ControlDef("FiltersContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Property, "FiltersContainerTable_{InternalName}")]
    [ControlDef("ShowFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.Property, "ShowFilters_{InternalName}")]
    [ControlDef("CloseFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.Property, "CloseFilters_{InternalName}")]
    [ControlDef("RefeshFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.Property, "RefeshFilters_{InternalName}")]
    [ControlDef("ModalBackground", ControlType_Enum.Table, ControlVisibilityType_Enum.Property, "ModalBackground_{InternalName}")]
    [ControlDef("GridFilterInner", ControlType_Enum.Table, ControlVisibilityType_Enum.Property, "GridFilterInner_{InternalName}")]
    [MethodDef("ShowFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Property, "'E_ShowFilters_{InternalName}'")]
    [MethodDef("CloseFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Property, "'E_CloseFilters_{InternalName}'")]
    [MethodDef("RefreshFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Property, "'E_RefreshFilters_{InternalName}'")]
    [MethodDef("ModalTap", MethodType_Enum.Event, MethodVisibilityType_Enum.Property, "ModalBackground_{InternalName}.Tap")]
    public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
    {
        // GetDefaultValue below supplies this property's default, choosing it by the number of
        // children.
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("")]
        public VisualizationModeEnum VisualizationMode
        {
            get
            {
                return this.GetPropertyValue<VisualizationModeEnum>("VisualizationMode");
            }
            set
            {
                this.SetPropertyValue("VisualizationMode", value);
            }
        }

        // IsVisibleProperty hides this property in Native mode, and GetDefaultValue takes its
        // default from the layout helper for this node.
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }
            set
            {
                this.SetPropertyValue("ResponsiveSizes", value);
            }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Only ResponsiveSizes can be hidden, and only in Native mode; any other property name
            // yields true whatever the mode.
            return propertyName != "ResponsiveSizes" || this.VisualizationMode != VisualizationModeEnum.Native;
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "VisualizationMode")
            {
                // Zero or one child uses the single-filter setting as it is, while two or more use
                // the multiple-filter setting. That setting is held as text and parsed to the
                // enum, so a value that names no member makes Enum.Parse throw.
                if (this.Children.Count < 2)
                {
                    value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().SingleFilterDefaultVisualization;
                }
                else
                {
                    value = Enum.Parse(typeof(VisualizationModeEnum), FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().MultipleFilterDefaultVisualization);
                }
            }
            else if (propertyName == "ResponsiveSizes")
            {
                value = Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else
            {
                value = null;
            }

            // Returns false for property names other than the two handled here, and for a handled
            // name only when the setting or helper yields null.
            return value != null;
        }

        // Non-native modes with children only add a warning and still return true when any child's
        // filter variable is missing from the panel's rules text. Native mode with more than one
        // child adds an error and fails.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (this.VisualizationMode != VisualizationModeEnum.Native && this.Children.Count > 0)
            {
                SDPanel panel = FormDesignerPart.KBObject as SDPanel;
                // A null Source is left as null for the check below. The cast of KBObject is not
                // checked.
                string rules = panel.Parts.Get<VirtualRulesPart>().Source;
                // Both sides are upper-cased, so the test ignores case: a child variable Name is
                // looked for as "&NAME". It is a substring test, so "&NAME" is also found inside
                // "&NAMEX".
                rules = rules == null ? null : rules.ToUpper();
                if (rules == null || this.Children.Any(child => (!rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper()))))
                {
                    output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Warning, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20773", Messages.MoreInformation)));
                }
            }

            // Native mode accepts zero or one child; with two or more it fails.
            if (this.VisualizationMode == VisualizationModeEnum.Native && this.Children.Count > 1)
            {
                output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.Error, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20774", Messages.MoreInformation)));
                return false;
            }

            return true;
        }

        // Returns the layout as XML text. Native mode and any unlisted mode throw instead of
        // returning.
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            switch (VisualizationMode)
            {
                case VisualizationModeEnum.Native: throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
                case VisualizationModeEnum.FixedPosition: return GetLayoutForOnTopFilters(s, layoutRoot);
                case VisualizationModeEnum.OnDemand: return GetLayoutForOnDemandFilters(s, layoutRoot);
                default: throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
            }
        }

        // Builds a "<dummy>" root holding two canvas items. The first is the filled container,
        // placed as the template's parent is placed. The second is the modal background, which
        // spans the whole canvas at zOrder 2.
        private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder ret = new StringBuilder();
            ret.Append("<dummy>");

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));

            // The container's row heights are summed: rows of "40dip" and "60dip" give 100. A row
            // with no rowHeight, or with one containing no "<digits>dip", stops the loop and marks
            // the height unknown. A table with no rows leaves the height at 0, still marked known.
            int height = 0;
            bool heightAssigned = true;
            Regex regex = new Regex(@"(\d+)dip");

            foreach (XmlNode o in doc.SelectNodes("./table/row"))
            {
                string v;
                if (o.Attributes["rowHeight"] == null || ((v = o.Attributes["rowHeight"].Value) == null) || !regex.IsMatch(v))
                {
                    heightAssigned = false;
                    break;
                }
                height += int.Parse(regex.Matches(v)[0].Groups[1].Value);
            }

            string left;
            string width;
            string right;
            string top;
            string cheight;
            string bottom;
            int zOrder;
            // The position is read from the template in layoutRoot, not from the clone, because
            // the clone was loaded into a separate document.
            GetCanvasItemSize(heightAssigned, height, layoutRoot, out left, out width, out right, out top, out cheight, out bottom, out zOrder);
            ret.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, cheight, bottom, zOrder));
            ret.Append(doc.OuterXml);
            ret.Append(SDLayoutHelper.EndCanvasItem());

            // The background is opened and closed as an empty table: it has no content and serves
            // only as the ModalBackground control that the tap event and the visibility toggles
            // use.
            ret.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
            ret.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("ModalBackground"), new ClassType(FormDesignerPart.Model, ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true));
            ret.Append(SDLayoutHelper.EndTable());
            ret.Append(SDLayoutHelper.EndCanvasItem());
            ret.Append("</dummy>");

            return ret.ToString();
        }

        // Reads the placement from the user* attributes of the template container's parent. Each
        // attribute that is absent becomes null, and a missing zOrder defaults to 3, which puts
        // the filters above the background's 2.
        private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
        {
            XmlNode parentNode = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;

            if (parentNode.Attributes["userLeft"] != null) left = (string)parentNode.Attributes["userLeft"].Value;
            else left = null;
            if (parentNode.Attributes["userWidth"] != null) width = (string)parentNode.Attributes["userWidth"].Value;
            else width = null;
            if (parentNode.Attributes["userRight"] != null) right = (string)parentNode.Attributes["userRight"].Value;
            else right = null;
            if (parentNode.Attributes["userTop"] != null) top = (string)parentNode.Attributes["userTop"].Value;
            else top = null;
            if (parentNode.Attributes["userBottom"] != null) bottom = (string)parentNode.Attributes["userBottom"].Value;
            else bottom = null;
            if (parentNode.Attributes["zOrder"] != null) zOrder = int.Parse((string)parentNode.Attributes["zOrder"].Value);
            else zOrder = 3;

            if (parentNode.Attributes["userHeight"] == null) canvasHeight = null;
            else
            {
                string userHeight = (string)parentNode.Attributes["userHeight"].Value;
                // A userHeight of "0dip" means size to content. A summed height of 100 gives
                // "100dip", an unknown height gives "100%", and an empty row set gives "0dip". Any
                // other userHeight is copied as it is.
                if (userHeight == "0dip") canvasHeight = (heightAssigned ? String.Format("{0}dip", height) : "100%");
                else canvasHeight = userHeight;
            }
        }

        private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
        {
            // The template is cloned so layoutRoot itself is not edited. The clone is renamed to
            // this node's FiltersContainerTable so each filters node gets its own control.
            XmlNode tableNode = ((XmlNode)layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable"))).Clone();
            tableNode.Attributes["controlName"].Value = this.GetControlNameFromId("FiltersContainerTable");

            // The parent of the inner template table, not the table itself, has its content
            // replaced, so the generated filters table takes the template table's place inside it.
            XmlNode tableNode2 = ((XmlNode)tableNode.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable"))).ParentNode;
            tableNode2.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
            // The generated table's height is moved onto the element above the replaced cell as
            // rowHeight. GetLayoutForOnDemandFilters later sums that attribute when it sizes the
            // canvas.
            if (tableNode2.FirstChild.Attributes["height"] != null && tableNode2.FirstChild.Attributes["height"].Value != null)
            {
                //Legacy , moved to rowHeight
                SDLayoutHelper.SetProperty(tableNode2.ParentNode, "rowHeight", tableNode2.FirstChild.Attributes["height"].Value);
            }

            XmlNode actionNode = (XmlNode)tableNode.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
            // Both the search and close buttons are wired to this node's events, so the buttons
            // run the code generated below.
            SDLayoutHelper.SetProperty(actionNode, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));
            // A blank caption is added only when the template gives none, so a template caption is
            // kept.
            if (actionNode.Attributes["caption"] == null) SDLayoutHelper.SetProperty(actionNode, "caption", "");

            XmlNode actionNode2 = (XmlNode)tableNode.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
            SDLayoutHelper.SetProperty(actionNode2, "onClickEvent", this.GetEventNameFromId("CloseFilters"));
            if (actionNode2.Attributes["caption"] == null) SDLayoutHelper.SetProperty(actionNode2, "caption", "");

            return tableNode.OuterXml;
        }

        private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
        {
            // Fixed-position filters reuse the cloning approach but get no canvas item or modal.
            // Only the search button is wired, because there is nothing to close.
            XmlNode parentNode = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();
            XmlNode inner = parentNode.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;
            inner.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());

            XmlNode actionNode = (XmlNode)parentNode.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
            SDLayoutHelper.SetProperty(actionNode, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));

            return parentNode.OuterXml;
        }

        // Rows and cells come from the shared layout helper for this node's children.
        public string[][] GetRowsCells()
        {
            return Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.GetRowsCells(this);
        }

        // Hides the same two controls as CloseFilters, so tapping the background closes the
        // filters. Other modes return null, and no code is generated.
        [BaseDesignerNodeMethodImplementer("ModalTap")]
        public string GenerateModalTapEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder source = new StringBuilder();
                source.AppendLine("Composite");
                source.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
                source.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
                source.AppendLine("EndComposite");
                return source.ToString();
            }

            return null;
        }

        [BaseDesignerNodeMethodImplementer("ShowFilters")]
        public string GenerateShowFiltersEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder source = new StringBuilder();
                source.AppendLine("Composite");
                // Each filter's current value is copied into its temporary variable before the
                // modal opens. Edits in the modal therefore reach the real filter variables only
                // through RefreshFilters, and CloseFilters discards them by leaving those
                // variables untouched.
                foreach (var child in this.GetChildrenByType<FilterNode>())
                {
                    source.AppendLine(String.Format("&{0} = &{1}", child.GetVariableNameFromId("TempFilterVariable"), child.GetVariableNameFromId("FilterVariable")));
                }
                source.AppendLine(String.Format("{0}.Visible = True", this.GetControlNameFromId("ModalBackground")));
                source.AppendLine(String.Format("{0}.Visible = True", this.GetControlNameFromId("FiltersContainerTable")));
                source.AppendLine("EndComposite");
                return source.ToString();
            }

            return null;
        }

        [BaseDesignerNodeMethodImplementer("CloseFilters")]
        public string GenerateCloseFiltersEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder source = new StringBuilder();
                source.AppendLine("Composite");
                source.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
                source.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
                source.AppendLine("EndComposite");
                return source.ToString();
            }

            return null;
        }

        [BaseDesignerNodeMethodImplementer("RefreshFilters")]
        public string GenerateRefreshFiltersEvent()
        {
            // FixedPosition emits only "Refresh". OnDemand first hides the modal and copies each
            // temporary variable back into its filter variable. The copy comes before "Refresh" so
            // the refresh uses the edited values.
            if (this.VisualizationMode != VisualizationModeEnum.Native)
            {
                StringBuilder source = new StringBuilder();
                source.AppendLine("Composite");
                if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
                {
                    source.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
                    source.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
                    foreach (var child in this.GetChildrenByType<FilterNode>())
                    {
                        source.AppendLine(String.Format("&{0} = &{1}", child.GetVariableNameFromId("FilterVariable"), child.GetVariableNameFromId("TempFilterVariable")));
                    }
                }
                source.AppendLine("Refresh");
                source.AppendLine("EndComposite");
                return source.ToString();
            }

            return null;
        }

        // No generated method takes parameters, so null is returned for every method definition.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Returning false means user-written parameters are not kept for any of these methods.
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
