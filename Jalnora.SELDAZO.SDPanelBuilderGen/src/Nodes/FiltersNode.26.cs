/*
 * Describes a filters section of a panel designer and turns it into layout XML and event source
 * text, based on the section's visualization mode. The mode defaults from the designer settings:
 * one setting applies when the section has more than one child filter, another when it has zero or
 * one. GetLayout clones template tables from the supplied layout root and fills them with the
 * generated filters table. On-demand mode adds a full-size modal background. The event generators
 * move each child's value between its FilterVariable and its TempFilterVariable, so edits only
 * take effect on refresh. Validation warns about filter variables that are missing from the rules,
 * and rejects several children in native mode.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Architecture.UI.Framework.Services;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The ids declared here are the ones later passed to GetControlNameFromId and
	// GetEventNameFromId, so renaming an id here requires the matching change in the generators
	// below.
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[MethodDef("ShowFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Implicit, "'E_ShowFilters_{InternalName}'")]
	[MethodDef("CloseFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Implicit, "'E_CloseFilters_{InternalName}'")]
	[MethodDef("RefreshFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Implicit, "'E_RefreshFilters_{InternalName}'")]
	[MethodDef("ModalTap", MethodType_Enum.Event, MethodVisibilityType_Enum.Implicit, "ModalBackground_{InternalName}.Tap")]
	[ControlDef("ModalBackground", ControlType_Enum.Table, ControlVisibilityType_Enum.Implicit, "ModalBackground_{InternalName}")]
	[ControlDef("FiltersContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Implicit, "FiltersContainerTable_{InternalName}")]
	[ControlDef("FiltersTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Implicit, "FiltersTable_{InternalName}")]
	[ControlDef("GridFilterInner", ControlType_Enum.Table, ControlVisibilityType_Enum.Implicit, "GridFilterInner_{InternalName}")]
	[ControlDef("RefeshFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.Implicit, "RefeshFilters_{InternalName}")]
	[ControlDef("ShowFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.Implicit, "ShowFilters_{InternalName}")]
	[ControlDef("CloseFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.Implicit, "CloseFilters_{InternalName}")]
	public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
	{
		#region Properties

		// GetDefaultValue has a case for this property, and its result depends on the child count
		// when the default is resolved.
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public VisualizationModeEnum VisualizationMode
		{
			get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
			set { SetPropertyValue("VisualizationMode", value); }
		}

		// IsVisibleProperty hides this property in Native mode; its default is computed by
		// SDLayoutHelper in GetDefaultValue.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#endregion

		#region IsVisible

		// Returns true for every property except ResponsiveSizes, which is hidden only in Native
		// mode, where GetLayout throws instead of producing a layout.
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			return propertyName != "ResponsiveSizes" || VisualizationMode != VisualizationModeEnum.Native;
		}

		#endregion

		#region Default values

		// Returns false, with value left null, for any property name not handled by the switch.
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "VisualizationMode":
					// With several children, the multiple-filter setting is read as text and
					// parsed by member name, so "OnDemand" becomes VisualizationModeEnum.OnDemand;
					// Enum.Parse throws if the text names no member.
					if (Children.Count > 1)
					{
						object modeObjSetting = ((SDPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).MultipleFilterDefaultVisualization;
						value = Enum.Parse(typeof(VisualizationModeEnum), (string)modeObjSetting);
					}
					else
					{
						// With zero or one child, the single-filter setting is already typed, so
						// no parsing is needed.
						VisualizationModeEnum modeSetting = ((SDPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).SingleFilterDefaultVisualization;
						value = modeSetting;
					}
					break;
				case "ResponsiveSizes":
						value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
			}

			// True only when a case above assigned a value.
			return value != null;
        }

        #endregion

        #region Validations

        // A missing rule is only a warning and still returns true; several children in Native mode
        // is an error and returns false.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (VisualizationMode != VisualizationModeEnum.Native && Children.Count > 0)
            {
                SDPanel sdPanelKbObject = (this.FormDesignerPart.KBObject) as SDPanel;
                // Upper-casing the rules source makes the Contains test below case-insensitive;
                // the null-conditional leaves rules null when there is no source.
                string rules = sdPanelKbObject.Parts.Get<VirtualRulesPart>().Source?.ToUpper();

                // Every child's FilterVariable must appear as "&NAME" somewhere in the rules; a
                // child variable Country needs "&COUNTRY". This is a substring test, so a longer
                // name sharing the prefix, such as "&COUNTRYID", also satisfies it.
                if (rules == null || Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
                {
                    output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Warning, new UrlPosition("http://wiki.example/docs/servlet/hwikibypageid?20773", Messages.MoreInformation)));
                }
            }

            // A single child is accepted in Native mode; two or more fail validation.
            if (VisualizationMode == VisualizationModeEnum.Native && Children.Count > 1)
            {
                output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.Error, new UrlPosition("http://wiki.example/docs/servlet/hwikibypageid?20774", Messages.MoreInformation)));
                return false;
            }

            return true;
        }

        #endregion

        #region Layout generator

        // Native and unrecognized modes have no layout and throw, so callers must not request a
        // layout in those modes.
        public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            switch (VisualizationMode)
            {
                case VisualizationModeEnum.FixedPosition:
                    return this.GetLayoutForOnTopFilters(s, layoutRoot);
                case VisualizationModeEnum.OnDemand:
                    return this.GetLayoutForOnDemandFilters(s, layoutRoot);
                case VisualizationModeEnum.Native:
                    throw new Exception.SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
                default:
                    throw new Exception.SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
            }
        }

        // The "<dummy>" root wraps two sibling canvas items, the filters panel and the full-screen
        // modal background, into one well-formed XML fragment.
        private string GetLayoutForOnDemandFilters(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            StringBuilder layout = new StringBuilder();
            layout.Append("<dummy>");

            System.Xml.XmlDocument tableDocument = new System.Xml.XmlDocument();
            tableDocument.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));
            // The height starts as assigned and becomes unassigned at the first row that has no
            // "dip" rowHeight; the loop then stops summing.
            int height = 0;
            bool heightAssigned = true;

            // Captures the digits before "dip": rows of "40dip" and "60dip" give a height of 100,
            // while a row of "50%" or a row without rowHeight clears heightAssigned.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"(\d+)dip");
            // Only direct rows of the top-level cloned table are counted, not rows of nested
            // tables.
            var filterRows = tableDocument.SelectNodes("./table/row");

            foreach (System.Xml.XmlNode node in filterRows)
            {
                string strHeight = null;
                if (node.Attributes["rowHeight"] != null)
                    strHeight = (string)node.Attributes["rowHeight"].Value;

                if (strHeight != null && regex.IsMatch(strHeight))
                    height += int.Parse(regex.Matches(strHeight)[0].Groups[1].Value);
                else
                {
                    heightAssigned = false;
                    break;
                }
            }

            // The summed height is used only when the template's userHeight is "0dip"; see
            // GetCanvasItemSize.
            GetCanvasItemSize(heightAssigned, height, layoutRoot, out var left, out var width, out var right, out var top, out var canvasHeight, out var bottom, out int zOrder);

            layout.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder: zOrder));

            layout.Append(tableDocument.OuterXml);

            layout.Append(SDLayoutHelper.EndCanvasItem());

            // The background canvas item spans the whole canvas with zOrder 2, below the panel's
            // default zOrder of 3, so the panel is drawn above it unless the template sets a lower
            // zOrder.
            layout.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
            // The table takes the ModalBackground control name, which matches the ModalTap method
            // target "ModalBackground_{InternalName}.Tap", so tapping it runs
            // GenerateModalTapEvent's code.
            layout.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"),
               new ClassType(this.FormDesignerPart.Model, ((SDPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).ModalBackgroundClass.ToString()),
               false, InvisibleModeEnum.CollapseSpace, true, null));
            layout.Append(SDLayoutHelper.EndTable());
            layout.Append(SDLayoutHelper.EndCanvasItem());

            layout.Append("</dummy>");

            return layout.ToString();
        }

        // Reads the position of the canvas item from the parent of the on-demand template table,
        // so the user's positioning of the template is kept. Each missing attribute yields null.
        private void GetCanvasItemSize(bool heightAssigned, int height, System.Xml.XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
        {
            var referenceTable = (System.Xml.XmlNode)layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;
            if (referenceTable.Attributes["userHeight"] == null)
                canvasHeight = null;
            else
            {
                string heightStr = (string)referenceTable.Attributes["userHeight"].Value;
                // Percentage heights are copied unchanged.
                if (heightStr.Contains("%"))
                {
                    canvasHeight = heightStr;
                }
                else if (heightStr.Contains("dip"))
                {
                    // "0dip" acts as automatic sizing: rows summing to 100 give "100dip", and any
                    // row without a dip height falls back to "100%". Other dip values are kept as
                    // given.
                    if (heightStr == "0dip")
                        canvasHeight = heightAssigned ? string.Format("{0}dip", height) : "100%";
                    else
                        canvasHeight = heightStr;
                }
                else
                    canvasHeight = heightStr;
            }

            if (referenceTable.Attributes["userLeft"] != null)
                left = (string)referenceTable.Attributes["userLeft"].Value;
            else
                left = null;

            if (referenceTable.Attributes["userWidth"] != null)
                width = (string)referenceTable.Attributes["userWidth"].Value;
            else
                width = null;

            if (referenceTable.Attributes["userRight"] != null)
                right = (string)referenceTable.Attributes["userRight"].Value;
            else
                right = null;

            if (referenceTable.Attributes["userTop"] != null)
                top = (string)referenceTable.Attributes["userTop"].Value;
            else
                top = null;

            if (referenceTable.Attributes["userBottom"] != null)
                bottom = (string)referenceTable.Attributes["userBottom"].Value;
            else
                bottom = null;

            if (referenceTable.Attributes["zOrder"] != null)
            {
                zOrder = Int32.Parse(referenceTable.Attributes["zOrder"].Value);
            }
            else
            {
                // A default of 3 keeps the panel above the modal background item, which is placed
                // at zOrder 2.
                zOrder = 3;
            }

        }

        private string GetLayoutForOnDemandFiltersTable(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            // Cloning keeps the shared template in layoutRoot unchanged, because the clone is
            // edited and renamed to this node's container control name.
            System.Xml.XmlNode filtersContainerTable = (System.Xml.XmlNode)layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();

            filtersContainerTable.Attributes["controlName"].Value = base.GetControlNameFromId("FiltersContainerTable");

            // The whole content of the inner template table's parent is replaced by the filters
            // table generated for layout size s. The row height of that parent is then taken from
            // the generated table's height attribute when one is present.
            var filtersContainerInnerTableNode = (System.Xml.XmlNode)filtersContainerTable.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;

            filtersContainerInnerTableNode.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, base.GetControlNameFromId("FiltersTable"),
                null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());

            //Change row Height
            if (filtersContainerInnerTableNode.FirstChild.Attributes["height"] != null && filtersContainerInnerTableNode.FirstChild.Attributes["height"].Value != null)
                SDLayoutHelper.SetProperty(filtersContainerInnerTableNode.ParentNode, "rowHeight", filtersContainerInnerTableNode.FirstChild.Attributes["height"].Value);

            // The search button raises this node's RefreshFilters event; it gets an empty caption
            // only when the template gives it none.
            var refreshButton = (System.Xml.XmlNode)filtersContainerTable.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
            SDLayoutHelper.SetProperty(refreshButton, "onClickEvent", base.GetEventNameFromId("RefreshFilters"));
            if (refreshButton.Attributes["caption"] == null)
                SDLayoutHelper.SetProperty(refreshButton, "caption", "");

            // The close button raises CloseFilters, which hides the panel without copying temp
            // values back.
            var closeButton = (System.Xml.XmlNode)filtersContainerTable.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
            SDLayoutHelper.SetProperty(closeButton, "onClickEvent", base.GetEventNameFromId("CloseFilters"));
            if (closeButton.Attributes["caption"] == null)
                SDLayoutHelper.SetProperty(closeButton, "caption", "");

            return filtersContainerTable.OuterXml;
        }



        // Fixed-position filters are placed inline with no canvas, modal background or close
        // button. Only the search button is wired, to RefreshFilters.
        private string GetLayoutForOnTopFilters(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            System.Xml.XmlNode rootTable = (System.Xml.XmlNode)layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();

            var contextTable = rootTable.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;

            contextTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, base.GetControlNameFromId("FiltersTable"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());

            var refreshButton = (System.Xml.XmlNode)rootTable.SelectSingleNode(String.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
            
            SDLayoutHelper.SetProperty(refreshButton, "onClickEvent", base.GetEventNameFromId("RefreshFilters"));

            return rootTable.OuterXml;
        }

        #endregion

        #region IMethodsGenerator members

        // Delegates the row and cell structure entirely to SDLayoutHelper.
        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        // Hides the background and the filters panel; this output is identical to
        // GenerateCloseFiltersEvent. In other modes it returns null.
        [BaseDesignerNodeMethodImplementer("ModalTap")]
        public string GenerateModalTapEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                var sbModalTapEvent = new StringBuilder();
                sbModalTapEvent.AppendLine("Composite");
                sbModalTapEvent.AppendLine(String.Format("{0}.Visible = False", base.GetControlNameFromId("ModalBackground")));
                sbModalTapEvent.AppendLine(String.Format("{0}.Visible = False", base.GetControlNameFromId("FiltersContainerTable")));
                sbModalTapEvent.AppendLine("EndComposite");
                return sbModalTapEvent.ToString();
            }

            return null;
        }
        
        // Copies each FilterVariable into its TempFilterVariable before showing the panel, so the
        // panel edits copies. A child with variables F and T emits "&T = &F".
        [BaseDesignerNodeMethodImplementer("ShowFilters")]
        public string GenerateShowFiltersEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                StringBuilder sbShowFiilterEvent = new StringBuilder();
                sbShowFiilterEvent.AppendLine("Composite");

                // Only children of type FilterNode take part; other child types are skipped.
                foreach (var child in base.GetChildrenByType<FilterNode>())
                {
                    sbShowFiilterEvent.AppendLine(String.Format("&{0} = &{1}", child.GetVariableNameFromId("TempFilterVariable"), child.GetVariableNameFromId("FilterVariable")));
                }

                sbShowFiilterEvent.AppendLine(String.Format("{0}.Visible = True", base.GetControlNameFromId("ModalBackground")));
                sbShowFiilterEvent.AppendLine(String.Format("{0}.Visible = True", base.GetControlNameFromId("FiltersContainerTable")));
                sbShowFiilterEvent.AppendLine("EndComposite");
                return sbShowFiilterEvent.ToString();
            }

            return null;
        }

        // Hides the panel without copying TempFilterVariable back, so edits made since ShowFilters
        // are discarded.
        [BaseDesignerNodeMethodImplementer("CloseFilters")]
        public string GenerateCloseFiltersEvent()
        {
            if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                var sbModalTapEvent = new StringBuilder();
                sbModalTapEvent.AppendLine("Composite");
                sbModalTapEvent.AppendLine(String.Format("{0}.Visible = False", base.GetControlNameFromId("ModalBackground")));
                sbModalTapEvent.AppendLine(String.Format("{0}.Visible = False", base.GetControlNameFromId("FiltersContainerTable")));
                sbModalTapEvent.AppendLine("EndComposite");
                return sbModalTapEvent.ToString();
            }

            return null;
        }

        // In OnDemand mode it hides the panel and copies each TempFilterVariable back into its
        // FilterVariable before "Refresh", the reverse of ShowFilters. In FixedPosition mode it
        // emits only "Refresh"; in Native mode it returns null.
        [BaseDesignerNodeMethodImplementer("RefreshFilters")]
        public string GenerateRefreshFiltersEvent()
        {
            if (this.VisualizationMode != VisualizationModeEnum.Native)
            {
                var sbRefreshFiltersEvent = new StringBuilder();

                sbRefreshFiltersEvent.AppendLine("Composite");

                if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
                {
                    sbRefreshFiltersEvent.AppendLine(String.Format("{0}.Visible = False", base.GetControlNameFromId("ModalBackground")));
                    sbRefreshFiltersEvent.AppendLine(String.Format("{0}.Visible = False", base.GetControlNameFromId("FiltersContainerTable")));

                    foreach (var child in base.GetChildrenByType<FilterNode>())
                    {
                        sbRefreshFiltersEvent.AppendLine(String.Format("&{0} = &{1}", child.GetVariableNameFromId("FilterVariable"), child.GetVariableNameFromId("TempFilterVariable")));
                    }
                }

                sbRefreshFiltersEvent.AppendLine("Refresh");

                sbRefreshFiltersEvent.AppendLine("EndComposite");

                return sbRefreshFiltersEvent.ToString();
            }

            return null;
        }

        #endregion

        #region IMethodsGenerator members

        // None of this node's methods take parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }
        #endregion

        #region IMethodsGenerator members

        // User-edited parameters are never kept for these methods.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion

        public override int GetHelpPageId()
        {
            return 20000;
        }
    }

    
}
