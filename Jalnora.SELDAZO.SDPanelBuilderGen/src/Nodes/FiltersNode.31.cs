/*
 * Acts as the designer node for a panel's filter group and turns its settings into layout XML and
 * event code for one of three renderings: native, fixed position or on demand. GetDefaultValue
 * picks the starting rendering from designer settings according to how many children the node has.
 * InternalValidateData warns when a filter variable is missing from the panel rules and rejects
 * more than one native filter. GetLayout clones template tables from the layout root for the
 * chosen rendering; on demand it also wraps them in canvas items over a full-size modal
 * background. The Generate*Event methods emit Composite blocks that show or hide those modal
 * controls and copy each child's filter value to and from a temporary variable, so edits made in
 * the modal only take effect on refresh.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Common.Controls;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Common.Helpers;

using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Base;
using Jalnora.SELDAZO.SDPanelBuilderGen.DataProviderDesign;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.DataProvidersNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ActionsNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.UsesNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

using LanviRa.Resources;
using GarmeLin.WorkWithDevices.Parts;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Common.Framework.Commands.Actions;
using Jalnora.Common;
using Jalnora.Common.Framework.Commands;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// Each control and method name carries the node's internal name through the {InternalName}
	// placeholder, so several filter groups on one panel get distinct names; the ModalTap method
	// binds to the Tap event of the ModalBackground control declared here.
	[NodeDefinitionAttribute("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(global::LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("GridFilterInner", ControlType_Enum.Placeholder, ControlVisibilityType_Enum.Design_Time, "GridFilterInner_{InternalName}", false)]
	[ControlDef("FiltersContainerTable", ControlType_Enum.Placeholder, ControlVisibilityType_Enum.Design_Time, "FiltersContainerTable_{InternalName}", false)]
	[ControlDef("RefeshFilters", ControlType_Enum.Placeholder, ControlVisibilityType_Enum.Design_Time, "RefeshFilters_{InternalName}", false)]
	[ControlDef("ModalBackground", ControlType_Enum.Placeholder, ControlVisibilityType_Enum.Design_Time, "ModalBackground_{InternalName}", false)]
	[ControlDef("ShowFilters", ControlType_Enum.Placeholder, ControlVisibilityType_Enum.Design_Time, "ShowFilters_{InternalName}", false)]
	[ControlDef("CloseFilters", ControlType_Enum.Placeholder, ControlVisibilityType_Enum.Design_Time, "CloseFilters_{InternalName}", false)]
	[ControlDef("FiltersTable", ControlType_Enum.Placeholder, ControlVisibilityType_Enum.Design_Time, "FiltersTable_{InternalName}", false)]

	// OnDemand

	[MethodDef("ShowFilters",   MethodType_Enum.NormalMethod, MethodVisibilityType_Enum.Design_Time, "'E_ShowFilters_{InternalName}'", false)]
	[MethodDef("CloseFilters",  MethodType_Enum.NormalMethod, MethodVisibilityType_Enum.Design_Time, "'E_CloseFilters_{InternalName}'", false)]
	[MethodDef("RefreshFilters",MethodType_Enum.NormalMethod, MethodVisibilityType_Enum.Design_Time, "'E_RefreshFilters_{InternalName}'", false)]

	// SingleFilter + OnDemand
	[MethodDef("ModalTap",      MethodType_Enum.NormalMethod, MethodVisibilityType_Enum.Design_Time, "ModalBackground_{InternalName}.Tap", false)]
	public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
	{

		#region Properties

		// Read from the node's property bag; when unset, the value comes from GetDefaultValue,
		// which depends on the current child count.
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinitionAttribute]
		public VisualizationModeEnum VisualizationMode
		{
			get { return this.GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
			set { this.SetPropertyValue("VisualizationMode", value); }
		}

		// Visibility is re-evaluated when the parent changes, and the default is recomputed
		// whenever a child node is added or removed.
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

        // Native rendering makes GetLayout throw instead of producing a layout, so responsive
        // sizes have nothing to act on and the property is hidden.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes" && this.VisualizationMode == VisualizationModeEnum.Native)
                return false;

            return true;
        }

        // Returns true only when a value was produced; any other property name leaves value null
        // and returns false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            if (propertyName == "ResponsiveSizes")
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            else if (propertyName == "VisualizationMode")
            {
                // With two or more children the multiple-filter setting is a string, parsed by
                // name into the enum; with fewer, the single-filter setting is already typed and
                // is used as is.
                if (this.Children.Count >= 2)
                    value = Enum.Parse(typeof(VisualizationModeEnum), (FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).MultipleFilterDefaultVisualization);
                else
                    value = (FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).SingleFilterDefaultVisualization;
            }
            return value != null;
        }
        #endregion

		#region Private methods
		// Returns false only for the native case with more than one child; a filter variable
		// missing from the rules gives a warning but still returns true.
		protected override bool InternalValidateData(OutputMessages output)
        {
             if ((this.VisualizationMode != VisualizationModeEnum.Native) && (this.Children.Count > 0))
             {
                // Every filter variable must appear in the panel's rules
                SDPanel panel = this.FormDesignerPart.KBObject as SDPanel;
                // Upper-casing both the rules text and each variable name makes the containment
                // check ignore case.
                string rules = panel.Parts.Get<VirtualRulesPart>().Source.ToUpper();
                if ((rules == null) ||
                    (this.Children.Any((child) =>
                                {
                                    // The variable is prefixed with & as it appears in rules text;
                                    // a single child whose variable is not found is enough to add
                                    // the one warning.
                                    string filterVariableName = "&" + child.GetVariableNameFromId("FilterVariable").ToUpper();
                                    return (!rules.Contains(filterVariableName));
                                })))
                    output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Warning, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20773", Messages.MoreInformation)));
            }
            // Native rendering accepts a single filter, so two or more children are reported as an
            // error and validation stops here.
            if ((this.VisualizationMode == VisualizationModeEnum.Native) && (this.Children.Count > 1))
            {
                output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.Error, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20774", Messages.MoreInformation)));
                return false;
            }
            return true;
        }
        #endregion

		#region Methods Section

		// Returns an XML fragment for layout size s; layoutRoot must contain the template tables
		// that the chosen rendering clones.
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

		// The two canvas items are wrapped in a <dummy> element so that they come back as one
		// well-formed XML string.
		private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
        {
            System.Text.StringBuilder layout = new StringBuilder();
            layout.Append("<dummy>");

            // The filled-in table is parsed again only so that its row heights can be read back.
            XmlDocument filtersContainerTable = new XmlDocument();
            filtersContainerTable.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));

            // Sum the height of the rows, as long as all of them have a known height
            int height = 0;
            bool heightAssigned = true;
            // Takes the digits in front of "dip" in each rowHeight; for rows "40dip" and "60dip"
            // the height is 100, while a row with no rowHeight or a value such as "50%" stops the
            // loop and marks the total as unknown.
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"(\d+)dip");
            foreach (XmlNode row in filtersContainerTable.SelectNodes("./table/row"))
            {
                string h = null;
                if ((row.Attributes)["rowHeight"] != null)
                    h = ((row.Attributes)["rowHeight"].Value);
                if ((h == null) || (!r.IsMatch(h)))
                {
                    heightAssigned = false;
                    break;
                }
                // Only the first match's digits are added, so each row contributes one number.
                height += int.Parse(r.Matches(h)[0].Groups[1].Value);
            }

            string left;
            string width;
            string right;
            string top;
            string canvasHeight;
            string bottom;
            int zOrder = 0;
            // Position, size and z-order are taken from the canvas item around the on-demand
            // template table, with the summed height used only when that template's height is
            // "0dip".
            this.GetCanvasItemSize(heightAssigned, height, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);

            // First canvas item: the filters container table, placed where the template places it.
            layout.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
            layout.Append(filtersContainerTable.OuterXml);
            layout.Append(SDLayoutHelper.EndCanvasItem());

            // Second canvas item covers the whole canvas with zero offsets and 100% size at
            // z-order 2; it holds only the empty ModalBackground table, whose Tap event runs
            // GenerateModalTapEvent.
            layout.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
            layout.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("ModalBackground"), new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true, null));
            layout.Append(SDLayoutHelper.EndTable());
            layout.Append(SDLayoutHelper.EndCanvasItem());
            layout.Append("</dummy>");
            return layout.ToString();
        }

		// Reads the user placement attributes from the parent of the template table, the element
		// that holds it on the canvas; any attribute that is absent comes back as null.
		private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out String left, out String width, out String right, out String top, out String canvasHeight, out String bottom, out int zOrder)
        {
            // The on-demand container template must be present in layoutRoot, because this looks
            // up its parent without checking.
            XmlNode table = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;

            if ((table.Attributes["userLeft"] != null))
            {
                left = ((String)(table.Attributes["userLeft"].Value));
            }
            else
            {
                left = null;
            }


            if ((table.Attributes["userWidth"] != null))
            {
                width = ((String)(table.Attributes["userWidth"].Value));
            }
            else
            {
                width = null;
            }


            if ((table.Attributes["userRight"] != null))
            {
                right = ((String)(table.Attributes["userRight"].Value));
            }
            else
            {
                right = null;
            }


            if ((table.Attributes["userTop"] != null))
            {
                top = ((String)(table.Attributes["userTop"].Value));
            }
            else
            {
                top = null;
            }


            if ((table.Attributes["userBottom"] != null))
            {
                bottom = ((String)(table.Attributes["userBottom"].Value));
            }
            else
            {
                bottom = null;
            }

            // Defaults to 3 unless the template sets it, while the modal background item is always
            // given 2.
            if ((table.Attributes["zOrder"] != null))
                zOrder = int.Parse((String)(table.Attributes["zOrder"].Value));
            else
                zOrder = 3;

            // Every other out value is already assigned, so returning early here only needs to set
            // the height.
            if (table.Attributes["userHeight"] == null)
            {
                canvasHeight = null;
                return;
            }

            String canvasItemHeight = (String)table.Attributes["userHeight"].Value;

            //If the canvasHeight is "0dip" we give it the by-default value
            if (canvasItemHeight == "0dip")
                canvasHeight = heightAssigned ? String.Format("{0}dip", height) : "100%";
            else
                canvasHeight = canvasItemHeight;
        }
        // The template is cloned so that layoutRoot is left unchanged; renaming the container to
        // this node's control name lets the Visible rules from the Show, Close, Refresh and
        // ModalTap events find it.
        private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode table = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();
            table.Attributes["controlName"].Value = this.GetControlNameFromId("FiltersContainerTable");

            // The cell holding the inner template table has its contents replaced by the
            // responsive table generated for the node's children at size s.
            XmlNode filtersNodeTable = table.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
            filtersNodeTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null);

            // This is done because we are unable to read the table attributes when the grid is in a modal rendering.
            var cellWithHeight = filtersNodeTable.FirstChild;
            // The height copied onto the row as rowHeight is the value GetLayoutForOnDemandFilters
            // later sums to size the canvas item.
            if ((cellWithHeight.Attributes["height"] != null) && (((String)cellWithHeight.Attributes["height"].Value) != null))
                SDLayoutHelper.SetProperty(filtersNodeTable.ParentNode, "rowHeight", ((String)cellWithHeight.Attributes["height"].Value));

            // The search button runs this node's RefreshFilters event; a missing caption is set to
            // an empty string.
            XmlNode searchButton = (XmlNode)table.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
            SDLayoutHelper.SetProperty(searchButton, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));
            if (searchButton.Attributes["caption"] == null)
                SDLayoutHelper.SetProperty(searchButton, "caption", "");

            // The close button runs CloseFilters and gets the same empty-caption default.
            XmlNode closeButton = (XmlNode)table.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
            SDLayoutHelper.SetProperty(closeButton, "onClickEvent", this.GetEventNameFromId("CloseFilters"));
            if (closeButton.Attributes["caption"] == null)
                SDLayoutHelper.SetProperty(closeButton, "caption", "");

            return table.OuterXml;
        }

        // Fixed position fills its template like the on-demand table, but the container keeps its
        // template name, there is no close button or modal background, and the search button's
        // caption is left as the template has it.
        private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode table = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();
            XmlNode filtersNodeTable = table.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;
            filtersNodeTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null);

            XmlNode searchButton = (XmlNode)table.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
            SDLayoutHelper.SetProperty(searchButton, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));

            return table.OuterXml;

        }

		#endregion

		#region Dependencies

		// Rows and cells come from the shared layout helper, which works from this node.
		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

        // Tapping the modal background hides the background and the filters container just as
        // CloseFilters does; the method returns null, meaning no code, outside on-demand mode.
        [BaseDesignerNodeMethodImplementer("ModalTap")]
        public string GenerateModalTapEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {

                System.Text.StringBuilder rules = new StringBuilder();
                rules.AppendLine("Composite");
                rules.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
                rules.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
                rules.AppendLine("EndComposite");

                return rules.ToString();
            }
            return null;
        }

        // Copies each filter's current value into its temporary variable before showing the modal,
        // so edits made there go to the copies.
        [BaseDesignerNodeMethodImplementer("ShowFilters")]
        public string GenerateShowFiltersEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                System.Text.StringBuilder rules = new StringBuilder();
                rules.AppendLine("Composite");
                // Only FilterNode children take part; children of other types are skipped.
                foreach (FilterNode child in this.GetChildrenByType<FilterNode>())
                {
                  rules.AppendLine("&" + child.GetVariableNameFromId("TempFilterVariable") + " = &" + child.GetVariableNameFromId("FilterVariable"));
                }
                rules.AppendLine(string.Format("{0}.Visible = True", this.GetControlNameFromId("ModalBackground")));
                rules.AppendLine(string.Format("{0}.Visible = True", this.GetControlNameFromId("FiltersContainerTable")));
                rules.AppendLine("EndComposite");

                return rules.ToString();
            }
            return null;
        }

        // Hides the modal without copying the temporary variables back, so edits made since
        // ShowFilters are discarded.
        [BaseDesignerNodeMethodImplementer("CloseFilters")]
        public string GenerateCloseFiltersEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                System.Text.StringBuilder rules = new StringBuilder();
                rules.AppendLine("Composite");
                rules.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
                rules.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
                rules.AppendLine("EndComposite");

                return rules.ToString();
            }
            return null;
        }

        // Emits code for both fixed-position and on-demand modes; for on demand with one filter
        // the block is Composite, the two Visible = False lines, the filter variable set from its
        // temporary variable, Refresh, then EndComposite, and fixed position emits only Composite,
        // Refresh and EndComposite.
        [BaseDesignerNodeMethodImplementer("RefreshFilters")]
        public string GenerateRefreshFiltersEvent()
        {
            if (this.VisualizationMode != VisualizationModeEnum.Native)
            {
                System.Text.StringBuilder rules = new StringBuilder();
                rules.AppendLine("Composite");
                if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
                {
                    rules.AppendLine(this.GetControlNameFromId("ModalBackground") + ".Visible = False");
                    rules.AppendLine(this.GetControlNameFromId("FiltersContainerTable") + ".Visible = False");
                    foreach (FilterNode child in this.GetChildrenByType<FilterNode>())
                    {
                        rules.AppendLine("&" + child.GetVariableNameFromId("FilterVariable") + " = &" + child.GetVariableNameFromId("TempFilterVariable"));
                    }
                }
                rules.AppendLine("Refresh");
                rules.AppendLine("EndComposite");

                return rules.ToString();
            }
            return null;
        }

        #region Implementación de IMethodsGenerator

        // None of the generated methods take parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Parameters a user has written for these methods are not kept.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion


        // Returns a fixed help page id for this node type.
        public override int GetHelpPageId()
        {
            return 20000;
        }

		#endregion

	}
}
