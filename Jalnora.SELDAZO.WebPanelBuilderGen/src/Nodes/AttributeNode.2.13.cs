/*
 * Decides which designer properties an attribute node shows, and renders the node's web-form
 * markup. Nearly every branch turns on whether the parent is a GridColumnsNode. Grid columns get
 * column-specific properties and a GridAttribute element. Any other placement gets an Attribute
 * element, optionally framed by left and right text labels. Both property builders resolve the
 * referenced attribute through the model to add the BLOB display option, and IsVisibleProperty
 * throws for any property name it does not list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Controls;
using Jalnora.Architecture.UI.Framework.DragAndDrop;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CoreSpc;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Interfaces;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Database;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.GridLayout;
using Jalnora.SELDAZO.Common.GridUserPreferences;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Database;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using SELDAZO.Packages.Editors.UI.Core;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.WebComponentsNamer;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The variable and control definitions give names as patterns around the node's internal name,
    // so each attribute node owns its own set of hidden variables and screen elements.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons),
        InternalNameVisible = true, InternalNameReadonly = true,
        CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Invisible, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Invisible, "SelectionSummary_{InternalName}",
        true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Invisible, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Invisible, "IsVisible_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Invisible, "Aggregation_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.ScreenElement, ControlVisibilityType_Enum.Invisible,
        "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.ScreenElement, ControlVisibilityType_Enum.Invisible,
        "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.ScreenElement, ControlVisibilityType_Enum.Invisible,
        "{InternalName}_var_RightText", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.ScreenElement, ControlVisibilityType_Enum.Invisible,
        "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.ScreenElement, ControlVisibilityType_Enum.Invisible,
        "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.ScreenElement, ControlVisibilityType_Enum.Invisible,
        "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("TableContainer", ControlType_Enum.ScreenElement, ControlVisibilityType_Enum.Invisible,
        "Table_Container_{InternalName}", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.ScreenElement, ControlVisibilityType_Enum.Invisible,
        "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.ScreenElement, ControlVisibilityType_Enum.Invisible,
        "{InternalName}_GridSettingsContainer", true)]
    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty,
        INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands,
        IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn

    {
        // Some cases read pending values from propertyBag (LeftText, AutoResize, Attribute,
        // Visible, Description), while others read the node's own state (Visible, Attribute,
        // AllowRuntimeColumnSelection), so results can differ while an edit is not yet applied.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "LeftText":
                case "RightText":
                    if (!Visible)
                        return false;
                    // This is an exact type comparison, so a subclass of GridColumnsNode would not
                    // count here, unlike the `is` checks used by other cases.
                    return Parent.GetType() == typeof(GridColumnsNode);

                case "LeftTextTheme":
                    // The theme is offered only once left text has been entered in the bag; the
                    // RightTextTheme and DescriptionTheme cases follow the same pattern.
                    if (!Visible || string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")))
                        return false;
                    return Parent.GetType() == typeof(GridColumnsNode);

                case "RightTextTheme":
                    if (!Visible || string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")))
                        return false;
                    return Parent.GetType() == typeof(GridColumnsNode);

                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    if (!(Parent is GridColumnsNode))
                        return false;
                    // Responsive breakpoint flags apply only to grid columns, and only when the
                    // root web form uses the WEBRENDERER generator.
                    return (Part.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WEBRENDERER;

                case "Width":
                case "Height":
                    // This matches the property builders below, which emit width and height only
                    // when AutoResize is false.
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");

                case "AlternateText":
                    // This uses the attribute reference from the bag, so the answer follows a
                    // reference that is being edited rather than the stored one.
                    return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("Attribute"),
                        (KBModel) Part.Model);

                case "Display":
                    // A missing reference or an object that is not an Attribute leaves the pattern
                    // unmatched and yields false; only BLOB attributes get Display.
                    if (Attribute?.GetKBObject(Model) is Jalnora.Genexus.Common.Objects.Attribute displayAttribute)
                        return displayAttribute.Type == eDBType.BLOB;

                    return false;

                case "ContextualHelpValue":
                    return Visible;

                case "AllowRuntimeColumnSelection":
                    // The column-level flag is shown only when the grandparent grid allows runtime
                    // column selection.
                    if (Parent is GridColumnsNode)
                        return (Parent.Parent as GridNode).AllowRuntimeColumnSelection;
                    return false;

                case "IncludeAggregation":
                    if (Parent is GridColumnsNode)
                        if (Attribute?.GetKBObject(Model) is Jalnora.Genexus.Common.Objects.Attribute aggregationAttribute)
                            return aggregationAttribute.Type == eDBType.NUMERIC;
                    return false;

                case "ConditionalCellClasses":
                    return Parent is GridColumnsNode;

                case "Tooltip":
                    // This reads Visible from the bag, not the node's Visible used by the LeftText
                    // and ContextualHelpValue cases.
                    return propertyBag.GetPropertyValue<bool>("Visible");

                case "SelectedByDefault":
                    // Both the grid-level and the node-level selection flags must be true before a
                    // default selection makes sense.
                    if (Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection)
                        return AllowRuntimeColumnSelection;
                    return false;

                case "DescriptionTheme":
                    if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
                        return false;
                    return Parent.GetType() == typeof(GridColumnsNode);

                case "UseInExport":
                    if (Parent is GridColumnsNode)
                        return (Parent.Parent as GridNode).RenderingType.HasFlag(ReportTypes.DataProvider);
                    return false;

                default:
                    // An unlisted name throws with the name and the node's full path, so every
                    // property routed here must have a case.
                    throw new WebPanelDesignerException(string.Format(AttributeResources.UnsupportedPropertyName,
                        propertyName, GetFullPath()));
            }
        }

        #region WebForms code

        // Returns false when the reference is null, when it resolves to null, or when the object
        // is not an Attribute; only IMAGE type returns true.
        private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
        {
            Jalnora.Genexus.Common.Objects.Attribute attribute = null;
            if (kbObjectReference != null)
                attribute = kbObjectReference.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
            if (attribute != null)
                return attribute.Type == eDBType.IMAGE;

            return false;
        }

        // A null DescriptionTheme becomes an empty string, and the label control name is prefixed
        // TextBlock_att_ plus the internal name.
        public string GenerateWebDescription =>
            WebLayoutHelper.GridAttributeLabel(
                $"TextBlock_att_{GetInternalName()}",
                DescriptionTheme == null ? string.Empty : DescriptionTheme.ToString(),
                Description);

        // Builds the property set for an attribute outside a grid; keys are GxWidth/GxHeight here,
        // against ColWidth/Height in the grid variant.
        private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
        {
            var properties = new Dictionary<string, object>();

            // GxFormat is the position of Format within the enum's values as returned by
            // Enum.GetValues, not its numeric value; for example, the third value gives 2.
            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

            // The ControlInfo child is optional; when present, the helper adds its entries into
            // the same dictionary before the remaining keys.
            if (SelectSingleElement("ControlInfo") is ControlInfoNode controlInfo)
                ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, properties, Theme.ToString());

            // AutoResize is always written, while size keys below are written only when it is
            // false and the value is non-empty.
            properties.Add("AutoResize", AutoResize);

            if (!string.IsNullOrEmpty(Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));

            if (!string.IsNullOrEmpty(AlternateText))
                properties.Add("alt", AlternateText);

            if (!AutoResize)
            {
                if (!string.IsNullOrEmpty(Width))
                    properties.Add("GxWidth", Width);

                if (!string.IsNullOrEmpty(Height))
                    properties.Add("GxHeight", Height);
            }

            // A null Attribute or an unresolved object gives null, the comparison is false, and
            // PROP_BLOB_DISPLAY is omitted.
            Jalnora.Genexus.Common.Objects.Attribute webAttribute = Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute;
            if (webAttribute?.Type == eDBType.BLOB)
                properties.Add("PROP_BLOB_DISPLAY", Display);

            return properties;
        }

        // Builds the property set for a grid column, using Col-prefixed keys for auto-resize,
        // width and read-only state.
        private Dictionary<string, object> GetPropertiesForGridAttribute()
        {
            var properties = new Dictionary<string, object>();

            properties.Add("ReturnOnClick", ReturnOnClick);

            // A column that returns on click is also marked read-only.
            if (ReturnOnClick)
                properties.Add("ColReadOnly", true);

            // Later Add calls rely on the helper not having placed the same keys, because
            // Dictionary.Add throws on a duplicate key.
            if (SelectSingleElement("ControlInfo") is ControlInfoNode controlInfo)
                ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, properties, Theme.ToString());

            properties.Add("ColAutoResize", AutoResize);

            if (!string.IsNullOrEmpty(Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));

            if (!string.IsNullOrEmpty(AlternateText))
                properties.Add("alt", AlternateText);

            if (!AutoResize)
            {
                if (!string.IsNullOrEmpty(Width))
                    properties.Add("ColWidth", Width);

                if (!string.IsNullOrEmpty(Height))
                    properties.Add("Height", Height);
            }

            // GxFormat is computed as in the other builder; its position among the additions does
            // not affect lookups.
            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

            Jalnora.Genexus.Common.Objects.Attribute webAttribute = Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute;
            if (webAttribute?.Type == eDBType.BLOB)
                properties.Add("PROP_BLOB_DISPLAY", Display);

            return properties;
        }

        // Produces the markup string for this node; the grid branch emits one element, the other
        // branch up to three.
        public string GetWebForm(WebFormPart webFormPart)
        {
            var item = new StringBuilder();

            if (Parent is GridColumnsNode)
            {
                var properties = GetPropertiesForGridAttribute();

                // The indexer overwrites any ColumnClass set earlier. The order-on-title classes
                // are requested only when ShouldGenerateOrderOnColumnTitle and the designer's
                // SmartRendering setting are both true, and the classes are joined with single
                // spaces.
                properties["ColumnClass"] = string.Join(" ",
                    WebLayoutHelper.GetHTMLColumnClasses(
                        ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart) Part).GetSettingsProperties<WebPanelDesignerSettings>()
                            .SmartRendering)
                );

                // The attribute reference must resolve, since its Name is read directly; a null
                // Theme is passed as an empty string.
                item.Append(WebForm.GridAttribute(
                    Attribute.GetKBObject(Part.Model).Name, Theme == null ? string.Empty : Theme.ToString(), Description, Visible,
                    null, properties));
            }
            else
            {
                // The reference must resolve here as well; its name identifies the rendered
                // attribute.
                var objectName = Attribute.GetKBObject(Part.Model).Name;

                var properties = GetPropertiesForAttributesSectionAttribute();

                // The left label, the attribute and the right label are appended in that order,
                // each label only when its text is non-empty.
                if (!string.IsNullOrEmpty(LeftText))
                    item.Append(WebLayoutHelper.GridAttributeLabel($"{GetInternalName()}_att_LeftText",
                        LeftTextTheme == null ? string.Empty : LeftTextTheme.ToString(), LeftText));

                item.Append(WebForm.Attribute(objectName, Theme == null ? string.Empty : Theme.ToString(), null, properties));

                if (!string.IsNullOrEmpty(RightText))
                    item.Append(WebLayoutHelper.GridAttributeLabel($"{GetInternalName()}_att_RightText",
                        RightTextTheme == null ? string.Empty : RightTextTheme.ToString(), RightText));
            }

            // The output is the concatenation of the parts appended in the chosen branch.
            return item.ToString();
        }

        #endregion


    }
}
