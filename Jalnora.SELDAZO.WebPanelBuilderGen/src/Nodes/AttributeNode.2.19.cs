/*
 * Decides which designer properties an attribute node shows and turns the node into web form
 * markup. Property visibility depends on whether the node's parent is a grid column collection, on
 * the database type of the referenced attribute, and on other values in the property bag.
 * GetWebForm also branches on the parent. Grid columns get a property dictionary built for grid
 * attributes, with a column class added, and pass it to the WebForm grid attribute helper. Any
 * other parent gets the attributes-section dictionary, and the attribute control is framed by
 * optional left and right text blocks. The abstract web form overloads make the same grid versus
 * non-grid choice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Extensions.TypeDescriptor;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Utilities.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Constants;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Interface;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Extensions;
using LanviRa.Resources;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes

{
    // The variable and control definitions below are name templates containing {InternalName}, so
    // each attribute node gets its own set of variables and controls.
    [NodeDefinition("Attribute",
                false,
                "LanviRa.Resources." + nameof(Icons) + ", Attribute",
                typeof(Icons),
                InternalNameVisible = true,
                InternalNameReadonly = true,
                CaptionProperties = "Attribute",
                ImageProperties = "ElementRelativePosition: Visible:Required"
            )]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Session, "IsVisible_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Session, "Aggregation_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Session, "GridKey_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Session, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Session, "S_{InternalName}", true)]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [ControlDef("Label", ControlType_Enum.WebObject, ControlVisibilityType_Enum.Public, "TextBlock_var_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.WebObject, ControlVisibilityType_Enum.Public, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("TableContainer", ControlType_Enum.WebObject, ControlVisibilityType_Enum.Public, "Table_Container_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.WebObject, ControlVisibilityType_Enum.Public, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.WebObject, ControlVisibilityType_Enum.Public, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.WebObject, ControlVisibilityType_Enum.Public, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.WebObject, ControlVisibilityType_Enum.Public, "{InternalName}_var_RightText", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.WebObject, ControlVisibilityType_Enum.Public, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.WebObject, ControlVisibilityType_Enum.Public, "{InternalName}_ColumnsFilterSection", true)]
    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {
        #region INodeIsVisibleProperty Members

        // Answers by property name through the switch, and any name without a case throws. A new
        // property that is routed to this method needs its own case here.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "IncludeAggregation":
                    {
                        // Aggregation is offered only for grid columns whose attribute resolves to
                        // a numeric type. A null reference, or one that does not resolve to an
                        // Attribute, yields false.
                        if (!(ParentElement is GridColumnsNode))
                        {
                            return false;
                        }
                        Attribute attribute = Attribute?.GetKBObject(Model) as Attribute;
                        if (attribute != null)
                        {
                            return attribute.Type == eDBType.NUMERIC;
                        }
                        return false;
                    }
                case "Display":
                    {
                        // Display is offered only when the referenced attribute is a BLOB.
                        Attribute attribute = Attribute?.GetKBObject(Model) as Attribute;
                        if (attribute != null)
                        {
                            return attribute.Type == eDBType.BLOB;
                        }
                        return false;
                    }
                case "LeftText":
                case "RightText":
                    // Hidden when the node is not visible. The exact type comparison means a
                    // subclass of GridColumnsNode would not match, unlike the `is` checks in other
                    // cases.
                    if (!Visible)
                    {
                        return false;
                    }
                    return ParentElement.GetType() == typeof(GridColumnsNode);
                case "DescriptionTheme":
                    // Reads Description from the property bag rather than from the node property,
                    // so visibility follows the value being edited.
                    if (String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
                    {
                        return false;
                    }
                    return ParentElement.GetType() == typeof(GridColumnsNode);
                case "ShowInLarge":
                case "ShowInMedium":
                case "ShowInSmall":
                case "ShowInExtraSmall":
                    if (!(ParentElement is GridColumnsNode))
                    {
                        return false;
                    }
                    // The size-specific flags apply only to grid columns, and only when the root
                    // WebFormNode generates a BootstrapTransaction form.
                    return (Part.RootNode as WebFormNode).WebFormType == WebFormGenerators_Enum.BootstrapTransaction;
                case "UseInExport":
                    {
                        if (!(ParentElement is GridColumnsNode))
                        {
                            return false;
                        }
                        // The grandparent of a grid column is taken as the GridNode. The option
                        // appears only while that grid's Excel report is enabled.
                        GridNode grid = ParentElement.ParentElement as GridNode;
                        return grid.GetReports().GetReport(ReportTypes.Excel).Enabled;
                    }
                case "AllowRuntimeColumnSelection":
                    {
                        if (!(ParentElement is GridColumnsNode))
                        {
                            return false;
                        }
                        // Offered only when the owning grid supports runtime column selection, as
                        // judged by IsGridColumnsSelection.
                        return IsGridColumnsSelection(ParentElement.ParentElement as GridNode);
                    }
                case "SelectedByDefault":
                    if (!(ParentElement is GridColumnsNode))
                    {
                        return false;
                    }
                    // SelectedByDefault needs two conditions: the grid must allow column
                    // selection, and this column must itself set AllowRuntimeColumnSelection.
                    GridNode parentGrid = ParentElement.ParentElement as GridNode;
                    if (!IsGridColumnsSelection(parentGrid))
                    {
                        return false;
                    }
                    return AllowRuntimeColumnSelection;
                case "Height":
                case "Width":
                    // Explicit sizes only matter when AutoResize is off, which matches the
                    // generators below that emit width and height only in that case.
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");
                case "Tooltip":
                    // Tooltip follows the Visible value in the bag, while ContextualHelpValue
                    // follows the node's own Visible property.
                    return propertyBag.GetPropertyValue<bool>("Visible");
                case "ContextualHelpValue":
                    return Visible;
                case "LeftTextTheme":
                    // A theme for the left text needs a visible node, a non-empty LeftText in the
                    // bag and a grid column parent.
                    if (!Visible || String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")))
                    {
                        return false;
                    }
                    return ParentElement.GetType() == typeof(GridColumnsNode);
                case "RightTextTheme":
                    {
                        if (!Visible || String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")))
                        {
                            return false;
                        }
                        return ParentElement.GetType() == typeof(GridColumnsNode);
                    }
                case "AlternateText":
                    {
                        // Alternate text applies only to image attributes. The reference is read
                        // from the bag under the lowercase key "attribute".
                        return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), Part.Model);
                    }
                case "ConditionalCellClasses":
                    {
                        return this.ParentElement is GridColumnsNode;
                    }
            }
            // Reached for every property name without a case, with the name and the node name
            // formatted into the message.
            throw new WebPanelDesignerException(String.Format(MessageStrings.DA_PropertyName_Unknow, propertyName, Name));
        }

        // Returns false when the reference is null, does not resolve to an Attribute, or resolves
        // to a non-image type.
        private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
        {
            Attribute attribute = null;

            if (kbObjectReference != null)
            {
                attribute = kbObjectReference.GetKBObject(model) as Attribute;
            }

            if (attribute != null)
            {
                return attribute.Type == eDBType.IMAGE;
            }
            return false;
        }

        #endregion

        #region IWebFormGenerator Members

        public string GenerateWebDescription
        {
            // The text block name is "TextBlock_att_" followed by the node's X property name. A
            // null DescriptionTheme becomes an empty theme string.
            get { return Jalnora.Genexus.Common.Helpers.WebForm.Control(String.Format("TextBlock_att_{0}", GenerationPartUtils.GetXPropertyName(this)), DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description); }
        }

        // Dictionary.Add throws on a duplicate key, so the keys that ControlInfo writes must not
        // collide with GxFormat, AutoResize, title, alt, GxWidth, GxHeight or PROP_BLOB_DISPLAY.
        private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
        {

            Dictionary<string, object> attributsProperties = new Dictionary<string, object>();
            // GxFormat is the position of Format within Enum.GetValues, which sorts by underlying
            // value. For example, the value with the smallest underlying number gives 0.
            attributsProperties.Add("GxFormat",
                    Array.IndexOf(Enum.GetValues(typeof(AttributeNode.Format_Enum)), Format));

            // The optional ControlInfo child adds its own entries into the same dictionary.
            ControlInfoNode controlInfo = SelectSingleElement("ControlInfo") as ControlInfoNode;
            if (controlInfo != null)
            {
                controlInfo.GetControlInfoProperties(attributsProperties);
            }

            attributsProperties.Add("AutoResize", AutoResize);
            // Quotes in the tooltip are passed through WebLayoutHelper.ParseQuotesInText before
            // being stored as the title.
            if (!String.IsNullOrEmpty(Tooltip))
                attributsProperties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));

            if (!String.IsNullOrEmpty(AlternateText))
                attributsProperties.Add("alt", AlternateText);

            // Width and height are written only when AutoResize is off and the value is non-empty.
            // An empty Width with a set Height emits only GxHeight.
            if (!AutoResize)
            {
                if (!String.IsNullOrEmpty(Width))
                    attributsProperties.Add("GxWidth", Width);
                if (!String.IsNullOrEmpty(Height))
                    attributsProperties.Add("GxHeight", Height);
            }
            Attribute attribute = Attribute?.GetKBObject(Model) as Attribute;
            // PROP_BLOB_DISPLAY is added only for BLOB attributes, matching when the Display
            // property is shown.
            if (attribute?.Type == eDBType.BLOB)
            {
                attributsProperties.Add("PROP_BLOB_DISPLAY", Display);
            }
            return attributsProperties;
        }
        // Same content as the attributes-section version but with grid column keys: ColAutoResize,
        // ColWidth and Height. GxFormat is added after ControlInfo here, so a ControlInfo entry
        // named GxFormat would make the later Add throw.
        private Dictionary<string, object> GetPropertiesForGridAttribute()
        {
            Dictionary<string, object> attributsProperties = new Dictionary<string, object>();
            attributsProperties.Add("ReturnOnClick", ReturnOnClick);
            // A column that returns on click is also forced read-only.
            if (ReturnOnClick)
            {
                attributsProperties.Add("ColReadOnly", true);
            }
            ControlInfoNode controlInfo = SelectSingleElement("ControlInfo") as ControlInfoNode;
            if (controlInfo != null)
            {
                controlInfo.GetControlInfoProperties(attributsProperties);
            }
            attributsProperties.Add("ColAutoResize", AutoResize);
            if (!String.IsNullOrEmpty(Tooltip))
                attributsProperties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));

            if (!String.IsNullOrEmpty(AlternateText))
                attributsProperties.Add("alt", AlternateText);

            if (!AutoResize)
            {
                if (!String.IsNullOrEmpty(Width))
                    attributsProperties.Add("ColWidth", Width);
                if (!String.IsNullOrEmpty(Height))
                    attributsProperties.Add("Height", Height);
            }
            attributsProperties.Add("GxFormat",
                    Array.IndexOf(Enum.GetValues(typeof(AttributeNode.Format_Enum)), Format));
            Attribute attribute = Attribute?.GetKBObject(Model) as Attribute;
            if (attribute?.Type == eDBType.BLOB)
            {
                attributsProperties.Add("PROP_BLOB_DISPLAY", Display);
            }
            return attributsProperties;
        }

        /// <summary>
        /// Gets the generated web layout.
        /// </summary>
        /// <param name="webFormPart">The generation part.</param>
        /// <returns>the generated web layout</returns>
        public string GetWebForm(WebFormPart webFormPart)
        {
            // Either branch below resolves the attribute with GetKBObject and reads Name directly,
            // so the node needs an attribute reference that resolves in the model.
            StringBuilder webForm = new StringBuilder();

            if (this.ParentElement is GridColumnsNode)
            {
                Dictionary<string, object> attributsProperties = GetPropertiesForGridAttribute();

                // The indexer replaces any ColumnClass that ControlInfo supplied. Ordering by
                // column title is requested only when the node allows it and the designer settings
                // enable GenerateOrderOnColumnTitle.
                attributsProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().GenerateOrderOnColumnTitle));

                string attributeName = Attribute.GetKBObject(Part.Model).Name;
                // The grid attribute receives the theme, or an empty string when none is set,
                // along with Description, Visible and the merged property dictionary.
                webForm.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.GridAttribute(attributeName, Theme != null ? Theme.ToString() : string.Empty, Description, Visible, null, attributsProperties));
            }
            else
            {
                // Get the name of the attribute we want to generate.
                string attributeName = Attribute.GetKBObject(Part.Model).Name;

                // Generate properties for the control info node (like HelpInfo).
                Dictionary<string, object> attributsProperties = GetPropertiesForAttributesSectionAttribute();

                // The left text block is emitted before the attribute control and the right text
                // block after it, so the markup keeps that order. Each block appears only when its
                // text is non-empty.
                if (!String.IsNullOrEmpty(LeftText))
                {
                    webForm.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.Control(String.Format("{0}_att_LeftText", GenerationPartUtils.GetXPropertyName(this)), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));
                }

                // Add the web control.
                webForm.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.Attribute(attributeName, Theme != null ? Theme.ToString() : string.Empty, null, attributsProperties));
                if (!String.IsNullOrEmpty(RightText))
                {
                    webForm.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.Control(String.Format("{0}_att_RightText", GenerationPartUtils.GetXPropertyName(this)), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));
                }
            }

            return webForm.ToString();
        }

        // Grid columns ignore the label position and width, which only affect the
        // attributes-section layout.
        public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, String labelWidth)
        {
            if (this.ParentElement is GridColumnsNode)
            {
                return this.GetResponsiveWebFormGrid();
            }
            return this.GetResponsiveWebFormAttributesSection(labelPosition, labelWidth);
        }

        // Calls the full overload with null label position and width.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            return this.GetAbstractWebForm(webFormPart, null, null);
        }



        #endregion
    }
}
