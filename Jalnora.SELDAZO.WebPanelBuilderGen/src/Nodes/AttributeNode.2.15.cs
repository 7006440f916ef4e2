/*
 * Makes an attribute node in the web panel designer decide which of its properties the designer
 * shows, and emit its web form markup. The node works in two modes, picked by whether its parent
 * is a GridColumnsNode: as a grid column or as a field in an attributes section.
 * IsVisibleProperty, GetWebForm and GetAbstractWebForm all branch on that parent test. Each markup
 * mode builds its own dictionary of control properties. Both dictionaries look up the referenced
 * model attribute so they can add BLOB display settings only when that attribute is a BLOB.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The variable and control definitions below give name patterns that contain an {InternalName}
    // placeholder, so each attribute node has its own set of variables and controls.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Used, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Used, "IsVisible_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Used, "S_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Used, "Aggregation_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Used, "SelectionSummary_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Html, ControlVisibilityType_Enum.Used, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("Label", ControlType_Enum.Html, ControlVisibilityType_Enum.Used, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Html, ControlVisibilityType_Enum.Used, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Html, ControlVisibilityType_Enum.Used, "{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Html, ControlVisibilityType_Enum.Used, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("TableContainer", ControlType_Enum.Html, ControlVisibilityType_Enum.Used, "Table_Container_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Html, ControlVisibilityType_Enum.Used, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Html, ControlVisibilityType_Enum.Used, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Html, ControlVisibilityType_Enum.Used, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {
        #region Visible properties

        // Answers whether the designer should show the named property. Some cases read this node's
        // own fields, such as Visible or AllowRuntimeColumnSelection. Others read the property bag
        // that is passed in, so they reflect the values currently being edited.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "LeftText":
                case "RightText":
                    // Exact type equality is used here, so a subclass of GridColumnsNode does not
                    // count, whereas the cases using "is" below accept subclasses.
                    return Visible && (Parent.GetType() == typeof(GridColumnsNode));
                case "LeftTextTheme":
                    // The theme only matters when there is text to style: a LeftText of "   " or
                    // an empty one hides LeftTextTheme.
                    return Visible && !string.IsNullOrWhiteSpace(propertyBag.GetPropertyValue<string>("LeftText")) && (Parent.GetType() == typeof(GridColumnsNode));
                case "RightTextTheme":
                    return Visible && !string.IsNullOrWhiteSpace(propertyBag.GetPropertyValue<string>("RightText")) && (Parent.GetType() == typeof(GridColumnsNode));
                case "DescriptionTheme":
                    return !string.IsNullOrWhiteSpace(propertyBag.GetPropertyValue<string>("Description")) && (Parent.GetType() == typeof(GridColumnsNode));
                case "Tooltip":
                    // Reads Visible from the bag rather than from the node field, so the tooltip
                    // appears as soon as the edited value changes.
                    return propertyBag.GetPropertyValue<bool>("Visible");
                case "Height":
                case "Width":
                    // Explicit sizes are hidden while AutoResize is on, matching the property
                    // builders, which emit sizes only when AutoResize is false.
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");
                case "AlternateText":
                    return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), Part.Model);
                case "ConditionalCellClasses":
                    return (Parent is GridColumnsNode);
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    // The responsive breakpoint flags apply only to grid columns when the form is
                    // produced by the AbstractLayout generator.
                    return (Parent is GridColumnsNode) && ((Part.Root as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout);
                case "UseInExport":
                    // A column's grandparent is treated as its GridNode; the export option is
                    // hidden for grids whose report type is Form.
                    return (Parent is GridColumnsNode) && (((GridNode)Parent.Parent).ReportType != ReportTypes.Form);
                case "AllowRuntimeColumnSelection":
                    return (Parent is GridColumnsNode) && ((GridNode)Parent.Parent).AllowRuntimeColumnSelection;
                case "SelectedByDefault":
                    // SelectedByDefault needs runtime column selection enabled on both the grid
                    // and this column.
                    return (Parent is GridColumnsNode) && ((GridNode)Parent.Parent).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;
                case "IncludeAggregation":
                    if (!(Parent is GridColumnsNode))
                        return false;
                    // Aggregation is offered only for numeric attributes. A missing reference or a
                    // non-attribute object gives a null type, which yields false.
                    return (Attribute?.GetKBObject(Model) as Attribute)?.Type == eDBType.NUMERIC;

                // Properties for columns of type Attribute
                case "Display":
                    // No parent check here, so the BLOB Display option shows in both grids and
                    // sections.
                    return (Attribute?.GetKBObject(Model) as Attribute)?.Type == eDBType.BLOB;

                case "ContextualHelpValue":
                    return Visible;

                default:
                    // Any name without a case throws, so every new property must be added to this
                    // switch.
                    throw new WebPanelDesignerException(string.Format(AttributeMessages.PropertyNotDefined, propertyName, GUID.ToString()));
            }
        }

        #endregion Visible properties

        #region Generate Controls

        // Resolves the reference against the given model. Returns false for a null reference, an
        // unresolved object or a non-attribute object, and true only for IMAGE attributes.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
        {
            Attribute attribute = kbObjectReference?.GetKBObject(model) as Attribute;
            if (attribute == null)
                return false;

            return attribute.Type == eDBType.IMAGE;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            // GxFormat holds the position of Format within the enum's value array, not its
            // underlying value: the third declared value gives 2.
            properties.Add("GxFormat", System.Array.IndexOf(System.Enum.GetValues(typeof(Format_Enum)), Format));

            ControlInfoNode controlInfo = SelectSingleElement("ControlInfo") as ControlInfoNode;
            // Control info writes its entries first. Later Add calls throw ArgumentException if it
            // has already set one of the same keys.
            if (controlInfo != null)
                controlInfo.GetControlInfoProperties(properties);

            properties.Add("AutoResize", AutoResize);
            if (!string.IsNullOrEmpty(Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            if (!string.IsNullOrEmpty(AlternateText))
                properties.Add("alt", AlternateText);

            // With AutoResize on, width and height are left out entirely, and an empty string also
            // omits its key.
            if (!AutoResize)
            {
                if (!string.IsNullOrEmpty(Width))
                    properties.Add("GxWidth", Width);
                if (!string.IsNullOrEmpty(Height))
                    properties.Add("GxHeight", Height);
            }

            Attribute attribute = Attribute?.GetKBObject(Model) as Attribute;
            if (attribute != null && attribute.Type == eDBType.BLOB)
                properties.Add("PROP_BLOB_DISPLAY", Display);

            return properties;
        }

        // Grid counterpart of the section builder, using Col-prefixed keys for auto resize and
        // width, and plain Height.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<string, object> GetPropertiesForGridAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            properties.Add("ReturnOnClick", ReturnOnClick);
            // A column that returns on click is also forced read-only.
            if (ReturnOnClick)
                properties.Add("ColReadOnly", true);

            ControlInfoNode controlInfo = SelectSingleElement("ControlInfo") as ControlInfoNode;
            if (controlInfo != null)
                controlInfo.GetControlInfoProperties(properties);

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

            // Unlike the section builder, GxFormat is added after the control info entries here.
            properties.Add("GxFormat", System.Array.IndexOf(System.Enum.GetValues(typeof(Format_Enum)), Format));

            Attribute attribute = Attribute?.GetKBObject(Model) as Attribute;
            if (attribute != null && attribute.Type == eDBType.BLOB)
                properties.Add("PROP_BLOB_DISPLAY", Display);

            return properties;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder html = new StringBuilder();
            // A null Theme becomes an empty class name.
            string theme = Theme != null ? Theme.ToString() : string.Empty;

            // The same parent test as IsVisibleProperty picks grid column markup or section
            // markup.
            if (Parent is GridColumnsNode)
            {
                Dictionary<string, object> gridProperties = GetPropertiesForGridAttribute();
                // Ordering on the column title requires both this node's own check and the
                // OrderOnColumnTitle setting of the designer part.
                bool orderOnColumnTitle = ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().OrderOnColumnTitle;
                // The indexer replaces any ColumnClass already set, including one from control
                // info, with the classes joined by spaces.
                gridProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(orderOnColumnTitle));
                html.Append(WebForm.GridAttribute(Attribute.GetAttributeName(Part.Model), theme, Description, Visible, null, gridProperties));
            }
            else
            {
                string attributeName = Attribute.GetAttributeName(Part.Model);
                Dictionary<string, object> sectionProperties = GetPropertiesForAttributesSectionAttribute();

                // Blank or whitespace-only side texts produce no text block at all.
                if (!string.IsNullOrWhiteSpace(LeftText))
                    html.Append(WebForm.TextBlock(string.Format("{0}_att_LeftText", InternalName), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));

                html.Append(WebForm.Attribute(attributeName, theme, null, sectionProperties));

                if (!string.IsNullOrWhiteSpace(RightText))
                    html.Append(WebForm.TextBlock(string.Format("{0}_att_RightText", InternalName), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));
            }

            return html.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
        {
            // Grid columns and section fields are delegated to separate responsive builders; label
            // position and width only reach the section builder.
            if (Parent is GridColumnsNode)
                return GetResponsiveWebFormGrid();

            return GetResponsiveWebFormAttributesSection(labelPosition, labelWidth);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // Without label settings, null is passed for both label position and width.
            return GetAbstractWebForm(webFormPart, null, null);
        }

        #endregion Generate Controls

        #region Description Method

        public string GenerateWebDescription
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The description text block is keyed by InternalName with a TextBlock_att_
                // prefix, and a null DescriptionTheme becomes an empty class.
                return WebForm.TextBlock(string.Format("TextBlock_att_{0}", InternalName), DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description);
            }
        }

        #endregion Description Method
    }
}
