/*
 * Works out how an attribute node in a web panel designer is themed, which of its properties the
 * designer shows, and which properties go with it when it is generated as a form field or as a
 * grid column. Nearly every choice depends on where the node sits: its direct parent
 * (GridColumnsNode, FileUploadColumnsNode), a FiltersNode or AttributesNode ancestor, or the web
 * form generator in use. The two property builders read the same node values, such as format,
 * control info, tooltip, size and blob display, but write them under different keys.
 */
using System;
using Artech.Udm.Framework;
using System.ComponentModel;
using Artech.Common.Helpers.Strings;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Destinations.WebPanel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Picture.ControlInfos;
using Jalnora.SELDAZO.Common.Helpers;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using SELDAZO.Common;
using Jalnora.SELDAZO.Common.ControlInfo;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef and VariableDef pairs a key with a name pattern containing {InternalName},
    // so the control and variable names follow the node's internal name.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
    [ControlDef("TableContainer", ControlType_Enum.InUserControl, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.InUserControl, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.InUserControl, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.InUserControl, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.InUserControl, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.InUserControl, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.InUserControl, ControlVisibilityType_Enum.Visible, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.InUserControl, ControlVisibilityType_Enum.Visible, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.InUserControl, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Visible, "Aggregation_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Visible, "IsVisible_{InternalName}", true)]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
    {

        // Picks the default class for the description text. The filter check runs before the
        // parent kind is looked at, so a filter always gets a filter class. For example,
        // DescriptionLayout "Top" inside filters gives TextBlock_FilterDesc_Block. Multiple
        // selection and grid parents both use ClassIdDefaultValue. A transaction form section gets
        // "Label". Anything else falls back to TextBlock_TrnAttDesc, with or without "_Block".
        ClassType GetDescriptionThemeDefaultValue()
        {
            AttributesNode attributesNode = GetParent<AttributesNode>();
            if (IsInsideParentType(typeof(FiltersNode)))
                return new ClassType(Model, $"TextBlock_FilterDesc{(DescriptionLayout == "Top" ? "_Block" : "")}");

            if (attributesNode != null)
            {
                if (attributesNode is MultipleSelectionNode)
                    return new ClassType(Model, ClassIdDefaultValue);
                else if (attributesNode is BaseGridNode)
                    return new ClassType(Model, ClassIdDefaultValue);
                else if (this.GetWebFormGenerator() == WebFormGenerators_Enum.TransactionFormSection)
                    return new ClassType(Model, "Label");
            }

            return new ClassType(Model, $"TextBlock_TrnAttDesc{(DescriptionLayout == "Top" ? "_Block" : "")}");
        }

        // Walks up the Parent chain until it reaches a BaseGridNode and returns it, or returns
        // null once the chain ends without one.
        private BaseGridNode GetParentBaseGridNode()
        {
            BaseDesignerNode parentNode = (BaseDesignerNode)(Parent);
            while (parentNode != null && !(parentNode is BaseGridNode))
            {
                parentNode = (BaseDesignerNode)(parentNode.Parent);
            }

            return (BaseGridNode)parentNode;
        }

        // Tells the designer whether a named property should be shown for this node. Most answers
        // depend on whether the direct parent is a grid column list. Any name without a case
        // throws, so every new property needs a case here.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ContextualHelpValue":
                    return Visible;
                case "Width":
                case "Height":
                    // Width and Height are shown only while AutoResize is off in the bag being
                    // edited, not in the node's stored value.
                    return !(bool)propertyBag.GetPropertyValue("AutoResize");
                case "UseInExport":
                    return this.Parent is GridColumnsNode; // Only GridAttribute
                case "AllowRuntimeColumnSelection":
                    // Shown only for grid columns whose grandparent grid allows the user to pick
                    // columns at run time.
                    return (this.Parent is GridColumnsNode) && ((BaseGridNode)this.Parent.Parent).AllowRuntimeColumnSelection;
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    return this.Parent is GridColumnsNode; // Only GridAttribute
                case "SelectedByDefault":
                    if (!(this.Parent is GridColumnsNode))
                        return false;
                    // Shown for a grid column when its grid allows run-time column selection or
                    // uses the Normal layout style, even if column selection is off.
                    return (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection || (this.Parent.Parent as GridNode).GridLayoutStyle == GridLayoutStyle_Enum.Normal;
                case "RightText":
                case "LeftText":
                    // In a transaction form the side texts are always shown; elsewhere they follow
                    // the Visible flag.
                    return this.GetWebFormGenerator() == WebFormGenerators_Enum.TransactionForm ? true : Visible;
                case "DescriptionTheme":
                    // Compares the value in the bag with the node's own value, so the theme is
                    // shown only while the two differ.
                    return (propertyBag.GetPropertyValue<string>("Description") != Description);
                case "RightTextTheme":
                    return ((propertyBag.GetPropertyValue<string>("RightText") != RightText) && Visible);
                case "LeftTextTheme":
                    return ((propertyBag.GetPropertyValue<string>("LeftText") != LeftText) && Visible);
                case "IncludeAddNew":
                case "IncludeEdit":
                case "IncludeDelete":
                case "IncludeDisplay":
                case "IncludeToPDF":
                case "IncludeToCSV":
                case "IncludeToXLS":
                case "IncludeToWord":
                case "IncludeSelectAll":
                case "IncludeFiltering":
                case "IncludePagination":
                    return (this.Parent as GridColumnsNode) != null;
                case "ConditionalCellClasses":
                    return (this.Parent as GridColumnsNode) != null;
                case "IncludeRefresh":
                    // Like the cases above, the parent is checked first, so this is hidden when
                    // the parent is not a GridColumnsNode.
                    return (this.Parent as GridColumnsNode) != null && UsesAjax((this.Parent as GridColumnsNode).Parent as GridNode);
                case "AlternateText":
                    return this.Parent is GridColumnsNode || this.Parent is FileUploadColumnsNode;
                case "NoSkip":
                case "IncludeNotifyEdition":
                    return this.Parent is GridColumnsNode;
                case "Attribute":
                    KBObjectReference kbObjectReference = Attribute;
                    // Grid and file upload columns always show the attribute picker; elsewhere it
                    // appears only when the chosen attribute is an image (BLOB_GXI) type.
                    return this.Parent is GridColumnsNode || this.Parent is FileUploadColumnsNode
                        || (kbObjectReference != null && IsImageAttribute(kbObjectReference, Model));
                case "Tooltip":
                    return propertyBag.GetPropertyValue<bool>("Visible");
                case "Display":
                    Attribute displayAttribute = Attribute?.GetKBObject(Model) as Attribute;
                    // Display applies only to BLOB_GXI attributes; a missing or unresolved
                    // reference hides it.
                    return displayAttribute != null && displayAttribute.Type == eDBType.BLOB_GXI;
                default:
                    throw new WebPanelDesignerException(MessageManager.GetMessage("WEBPANEL_DESIGNER_INVALID_PROPERTYNAME", propertyName, this.FullNameForDescription));
            }
        }

        // Resolves the reference in the given model. A null reference or a non-attribute object
        // gives false.
        private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
        {
            Attribute attr = kbObjectReference?.GetKBObject(model) as Attribute;
            return attr != null && attr.Type == eDBType.BLOB_GXI;
        }

        // Joins the control name, the theme text and the description with no separator. For
        // example, InternalName "Price", no theme and Description "Unit price" give
        // "TextBlock_att_PriceUnit price".
        public string GenerateWebDescription
        {
            get { return string.Format("TextBlock_att_{0}", this.InternalName) + (DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty) + Description; }
        }

        // Builds the properties for the attribute as a form field. The dictionary uses Add, which
        // throws on a key that is already present, so control info must not add keys that are
        // added after it here.
        Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            // GxFormat is the position of Format in the array from Enum.GetValues, not its
            // underlying value. For example, the third member gives 2, and a value that is not a
            // member gives -1.
            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

            ControlInfoNode ci;
            if ((ci = SelectSingleElement("ControlInfo") as ControlInfoNode) != null)
            {
                // Control info writes its own entries into the same dictionary before the size and
                // text keys are added.
                ci.GetControlInfoProperties(properties);
            }

            properties.Add("AutoResize", AutoResize);

            if (!String.IsNullOrEmpty(Tooltip))
            {
                // Quotes in the tooltip go through the layout helper before the text is used as
                // the title.
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            }

            if (!String.IsNullOrEmpty(AlternateText))
            {
                properties.Add("alt", AlternateText);
            }

            // A size is sent only when AutoResize is off, and an empty Width or Height is skipped,
            // so no size key appears for it.
            if (!AutoResize)
            {
                if (!String.IsNullOrEmpty(Width))
                {
                    properties.Add("GxWidth", Width);
                }

                if (!String.IsNullOrEmpty(Height))
                {
                    properties.Add("GxHeight", Height);
                }
            }

            Attribute attr = Attribute?.GetKBObject(Model) as Attribute;
            if (attr != null && attr.Type == eDBType.BLOB_GXI)
            {
                // The blob display mode is added only for image attributes, the same test
                // IsVisibleProperty uses for Display.
                properties.Add("PROP_BLOB_DISPLAY", Display);
            }

            return properties;
        }

        // Builds the properties for the attribute as a grid column. It reads the same values as
        // the form builder but uses column keys (ColAutoResize, ColWidth) and a plain Height key.
        private Dictionary<string, object> GetPropertiesForGridAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            properties.Add("ReturnOnClick", ReturnOnClick);

            // Returning on click also makes the column read-only.
            if (ReturnOnClick == true)
            {
                properties.Add("ColReadOnly", true);
            }

            ControlInfoNode ci;
            if ((ci = SelectSingleElement("ControlInfo") as ControlInfoNode) != null)
            {
                ci.GetControlInfoProperties(properties);
            }

            properties.Add("ColAutoResize", AutoResize);

            if (!String.IsNullOrEmpty(Tooltip))
            {
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            }

            if (!String.IsNullOrEmpty(AlternateText))
            {
                properties.Add("alt", AlternateText);
            }

            if (!AutoResize)
            {
                if (!String.IsNullOrEmpty(Width))
                {
                    properties.Add("ColWidth", Width);
                }

                if (!String.IsNullOrEmpty(Height))
                {
                    properties.Add("Height", Height);
                }
            }

            // Here GxFormat is added after control info instead of before it, so a GxFormat key
            // from control info would make this Add throw.
            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

            Attribute attr = Attribute?.GetKBObject(Model) as Attribute;
            if (attr != null && attr.Type == eDBType.BLOB_GXI)
            {
                // As in the form builder, only BLOB_GXI attributes carry the display mode.
                properties.Add("PROP_BLOB_DISPLAY", Display);
            }

            return properties;
        }
    }
}
