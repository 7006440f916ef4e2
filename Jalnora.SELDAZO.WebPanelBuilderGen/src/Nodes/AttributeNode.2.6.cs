/*
 * Models one knowledge-base attribute placed on a web panel, either as a grid column (parent is a
 * GridColumnsNode) or as a field in an attributes section. IsVisibleProperty decides which
 * designer properties are shown, based on the parent, the attribute's data type and other property
 * values. GetWebForm branches on the parent: grid columns get a single grid attribute built from
 * GetPropertiesForGridAttribute, while section fields get an attribute built from
 * GetPropertiesForAttributesSectionAttribute, wrapped by optional left and right text blocks.
 * GetAbstractWebForm makes the same parent test and hands off to the responsive form builders.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The VariableDef and ControlDef templates all embed the node's InternalName, so each
    // attribute node gets its own set of canonical variable and control names.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons),
        InternalNameVisible = true, InternalNameReadonly = true,
        CaptionProperties = "Attribute",
        ImageProperties = "ElementRelativePosition: Visible:Required")]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Canonical, "Aggregation_{InternalName}")]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Canonical, "S_{InternalName}")]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Canonical, "GridKey_{InternalName}")]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Canonical, "IsVisible_{InternalName}")]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Canonical, "SelectionSummary_{InternalName}")]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Canonical, "TextBlock_var_Required_{InternalName}")]
    [ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Canonical, "Table_Container_{InternalName}")]
    [ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Canonical, "{InternalName}_var_LeftText")]
    [ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Canonical, "{InternalName}_var_RightText")]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Canonical, "RunTimeSelection_TextBlock_{InternalName}")]
    [ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Canonical, "{InternalName}_att_ContextHelpImage")]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Canonical, "{InternalName}_ColumnsFilterSection")]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Canonical, "{InternalName}_GridSettingsContainer")]
    [ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Canonical, "TextBlock_var_{InternalName}")]
    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode,
            IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {
        // Answers per property name, and grid-only properties test the parent type. Any name
        // without a case reaches the default and throws, so every new designer property needs a
        // case here.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "IncludeAggregation":
                    // The null-conditional makes a missing attribute reference yield false, so
                    // aggregation is offered only for a resolvable NUMERIC attribute inside grid
                    // columns.
                    return this.Parent is GridColumnsNode && this.Attribute?.GetKBObject(Model) is Attribute aggregationAttribute && aggregationAttribute.Type == eDBType.NUMERIC;
                case "Display":
                    return this.Attribute?.GetKBObject(Model) is Attribute attribute && attribute.Type == eDBType.MULTIMEDIA; // VieWebPanel_Grids BLOB attribute
                case "UseInExport":
                case "AllowRuntimeColumnSelection":
                    return this.Parent is GridColumnsNode;
                case "AlternateText":
                    // Reads the attribute reference from the property bag being edited rather than
                    // from this.Attribute, so visibility follows the value currently in the bag.
                    return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), this.KBModel);
                case "Width":
                case "Height":
                    // Mirrors the form builders, which emit width and height only when AutoResize
                    // is false.
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");
                case "LeftText":
                case "RightText":
                    // Uses an exact type comparison, unlike the `is` tests in other cases, so only
                    // a parent whose runtime type is exactly GridColumnsNode hides these texts.
                    return this.Visible && this.Parent.GetType() != typeof(GridColumnsNode);
                case "LeftTextTheme":
                    // The theme is offered only once the matching text is non-empty, because
                    // GetWebForm emits the left text block only in that case.
                    return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && this.Parent.GetType() != typeof(GridColumnsNode);
                case "RightTextTheme":
                    return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && this.Parent.GetType() != typeof(GridColumnsNode);
                case "SelectedByDefault":
                    return this.Parent is GridColumnsNode && this.AllowRuntimeColumnSelection;
                case "ShowInSmall":
                case "ShowInExtraSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    // Breakpoint flags apply only to grid columns when the form is generated as
                    // eWeb.Grid.
                    return this.Parent is GridColumnsNode && GetFormGenerationWebForm() == eWeb.Grid;
                case "Tooltip":
                    // Takes Visible from the property bag, whereas ContextualHelpValue below uses
                    // the node's own Visible property.
                    return propertyBag.GetPropertyValue<bool>("Visible");
                case "ContextualHelpValue":
                    return this.Visible;
                case "DescriptionTheme":
                    return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.Parent.GetType() != typeof(GridColumnsNode);
                case "ConditionalCellClasses":
                    return (this.Parent is GridColumnsNode);
                default:
                    throw new WebPanelDesignerException(CommonGenerationResources.PropNotHandledError(propertyName, this.FullyQualifiedName));
            }
        }

        // Returns false for a null reference or for an object that is not an Attribute, and true
        // only for BITMAP attributes.
        private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
        {
            if (kbObjectReference == null)
                return false;

            Attribute attribute = kbObjectReference.GetKBObject(model) as Attribute;
            if (attribute == null)
                return false;

            return attribute.Type == Jalnora.Genexus.Common.eDBType.BITMAP;
        }

        // Names the text block TextBlock_att_ followed by InternalName, and passes an empty theme
        // string when DescriptionTheme is null.
        public string GenerateWebDescription => WebForm.TextBlock("TextBlock_att_{0}".Format(this.InternalName), DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, this.Description);

        // Uses Gx-prefixed keys for width, height and format, while the grid variant below uses
        // Col-prefixed keys and a plain Height.
        private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();

            // Stores the position of Format within the Format_Enum values, not the enum value
            // itself. If Format is the third declared value, 2 is stored, and -1 is stored if it
            // is not found.
            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));

            // The ControlInfo helper fills the same dictionary before the later Add calls.
            // Dictionary.Add throws on a duplicate key, so any key it writes must not be one added
            // afterwards.
            if (this.SelectSingleElement("ControlInfo") is ControlInfoNode controlInfo)
            {
                ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, properties, this.Theme.ToString());
            }

            properties.Add("AutoResize", this.AutoResize);
            if (!string.IsNullOrEmpty(this.Tooltip))
                properties.Add("title", this.Tooltip.ParseQuotesInText());
            if (!string.IsNullOrEmpty(this.AlternateText))
                properties.Add("alt", this.AlternateText);
            // Explicit sizes are emitted only without auto-resize, and an empty width or height is
            // skipped rather than written as blank.
            if (!this.AutoResize)
            {
                if (!string.IsNullOrEmpty(this.Width))
                    properties.Add("GxWidth", this.Width);

                if (!string.IsNullOrEmpty(this.Height))
                    properties.Add("GxHeight", this.Height);

            }
            // VieWebPanel_Grids_BLOB_Attributes_Properties  
            if ((this.Attribute?.GetKBObject(Model) as Attribute)?.Type == eDBType.MULTIMEDIA)
                properties.Add("PROP_BLOB_DISPLAY", this.Display);

            return properties;
        }

        private Dictionary<string, object> GetPropertiesForGridAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            properties.Add("ReturnOnClick", this.ReturnOnClick);
            // A column that returns on click is also forced read-only.
            if (this.ReturnOnClick)
                properties.Add("ColReadOnly", true);

            if (this.SelectSingleElement("ControlInfo") is ControlInfoNode controlInfo)
            {
                ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, properties, this.Theme.ToString());
            }

            properties.Add("ColAutoResize", this.AutoResize);
            if (!string.IsNullOrEmpty(this.Tooltip))
                properties.Add("title", this.Tooltip.ParseQuotesInText());
            if (!string.IsNullOrEmpty(this.AlternateText))
                properties.Add("alt", this.AlternateText);

            if (!this.AutoResize)
            {
                if (!string.IsNullOrEmpty(this.Width))
                    properties.Add("ColWidth", this.Width);

                if (!string.IsNullOrEmpty(this.Height))
                    properties.Add("Height", this.Height);

            }
            // GxFormat is added after the ControlInfo merge here, so a ControlInfo entry with the
            // same key would make this Add throw.
            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));

            // VieWebPanel_Grids_BLOB_Attributes_Properties  
            if ((this.Attribute?.GetKBObject(Model) as Attribute)?.Type == eDBType.MULTIMEDIA)
                properties.Add("PROP_BLOB_DISPLAY", this.Display);

            return properties;
        }

        public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {

            StringBuilder stringBuilder = new StringBuilder();
            string attributeName;

            // Grid columns produce only the grid attribute; left and right texts apply to section
            // fields alone.
            if (this.Parent is GridColumnsNode)
            {
                Dictionary<string, object> gridProperties = GetPropertiesForGridAttribute();
                // The indexer overwrites any ColumnClass set by ControlInfo instead of throwing.
                // Ordering classes are requested only when the column supports ordering and the
                // panel settings allow ordering on column titles; short-circuiting skips reading
                // the settings otherwise.
                gridProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().AllowOrderOnColumnTitle));

                // Becomes null when the reference is missing or cannot be resolved in the model.
                attributeName = this.Attribute?.GetKBObject(this.KBModel)?.Name;
                stringBuilder.Append(WebForm.GridAttribute(attributeName, Theme != null ? Theme.ToString() : string.Empty, this.Description, this.Visible, null, gridProperties));

                return stringBuilder.ToString();
            }

            // The section field's markup is built in order: optional left text, the attribute,
            // then optional right text.
            attributeName = this.Attribute?.GetKBObject(this.KBModel)?.Name;
            Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();

            if (!string.IsNullOrEmpty(this.LeftText))
                stringBuilder.Append(WebForm.TextBlock("{0}_att_LeftText".Format(this.InternalName), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, this.LeftText));

            // A null Theme yields an empty theme string rather than a null.
            stringBuilder.Append(WebForm.Attribute(attributeName, Theme != null ? Theme.ToString() : string.Empty, null, properties));

            if (!string.IsNullOrEmpty(this.RightText))
                stringBuilder.Append(WebForm.TextBlock("{0}_att_RightText".Format(this.InternalName), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, this.RightText));

            return stringBuilder.ToString();
        }

        // labelPosition and labelWidth are used only on the attributes-section path; the grid path
        // ignores them.
        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string labelPosition, string labelWidth)
        {
            if (this.Parent is GridColumnsNode)
            {
                return this.GetResponsiveWebFormGrid();
            }
            else
            {
                return this.GetResponsiveWebFormAttributesSection(labelPosition, labelWidth);
            }

        }

        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            // Passes null label position and width, leaving those choices to the section builder.
            return GetAbstractWebForm(webFormPart, null, null);
        }
    }
}
