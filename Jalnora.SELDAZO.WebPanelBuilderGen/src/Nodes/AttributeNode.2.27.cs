/*
 * Supplies the designer behaviour and generation properties of an attribute node in a web panel
 * tree. It picks a default description text style from the active form generator and the node's
 * place in the tree. It decides which designer properties are shown, based on the parent's type
 * and on other property values. It also builds two property dictionaries, one with Gx-prefixed
 * keys and one with column keys for grids. Both dictionaries merge in an optional ControlInfo
 * child and add size only when AutoResize is off.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

    using System;
    using System.Collections.Generic;

    using Artech.Architecture.Common.Objects;
    using Artech.Common.Properties;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.Report;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

    using LanviRa.Resources;


    // Declares the controls, icons and variables tied to each attribute node; every name pattern
    // includes {InternalName}, so the names differ from node to node.
    [ControlDef("Label", ControlType_Enum.UserControl, ControlVisibilityType_Enum.AlwaysVisible, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.UserControl, ControlVisibilityType_Enum.AlwaysVisible, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.UserControl, ControlVisibilityType_Enum.AlwaysVisible, "{InternalName}_var_LeftText", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.UserControl, ControlVisibilityType_Enum.AlwaysVisible, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.UserControl, ControlVisibilityType_Enum.AlwaysVisible, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.AlwaysVisible, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.AlwaysVisible, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("TableContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.AlwaysVisible, "Table_Container_{InternalName}", true)]

    [ControlDef("ContextHelpImage", ControlType_Enum.UserControl, ControlVisibilityType_Enum.AlwaysVisible, "{InternalName}_att_ContextHelpImage", true)]
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons),
    CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required", InternalNameVisible = true, InternalNameReadonly = true)]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.AlwaysVisible, "SelectionSummary_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.AlwaysVisible, "Aggregation_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.AlwaysVisible, "GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.AlwaysVisible, "S_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.AlwaysVisible, "IsVisible_{InternalName}", true)]
    public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
    {
        // Tries each case in order and uses the first that matches. BlackBird gives "Label", then
        // comes a filter, then an AttributesNode under a grid or multiple selection, and otherwise
        // the transaction style. The "_Block" suffix is added only when DescriptionLayout is
        // "Top": a filter with "Top" gives "TextBlock_FilterDesc_Block", and any other layout
        // gives "TextBlock_FilterDesc".
        private ClassType GetDescriptionThemeDefaultValue()
        {
            // Tested first, so BlackBird ignores both placement and DescriptionLayout.
            if (WebFormGenerator == WebFormGenerators_Enum.BlackBird)
            {
                return new ClassType(Model, "Label");
            }

            if (IsInsideParentType<FiltersNode>())
            {
                return new ClassType(Model, string.Format("TextBlock_FilterDesc{0}",
                    DescriptionLayout == "Top" ? "_Block" : ""));
            }

            // Only the direct parent of the nearest AttributesNode is checked, not any higher
            // ancestors.
            AttributesNode attributesNode = GetParent<AttributesNode>();
            if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
            {
                return new ClassType(Model, string.Format("TextBlock_BoxTitle{0}",
                    DescriptionLayout == "Top" ? "_Block" : ""));
            }

            return new ClassType(Model, string.Format("TextBlock_TrnAttDesc{0}",
                DescriptionLayout == "Top" ? "_Block" : ""));
        }

        // Climbs Parent links from this node's parent and stops at the first BaseGridNode. Returns
        // null when the chain ends or reaches a parent that is not a BaseDesignerNode, because the
        // as cast then yields null. The node itself is never tested.
        private BaseGridNode GetParentBaseGridNode()
        {
            BaseDesignerNode node = this.Parent as BaseDesignerNode;

            while (!(node is BaseGridNode) && node != null)
            {
                node = node.Parent as BaseDesignerNode;
            }
            return node as BaseGridNode;
        }

        // Maps a property name to its visibility. Some cases read values being edited from
        // propertyBag, and others read this node's own properties. Any name without a case throws
        // WebPanelDesignerException, so each property routed here needs its own case.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "DescriptionTheme":
                    // A null or empty description hides its theme. The parent test compares exact
                    // types, so a subclass of GridColumnsNode does not count here, unlike the is
                    // checks below.
                    if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
                    {
                        return false;
                    }
                    return this.Parent.GetType() != typeof(GridColumnsNode);
                case "Width":
                case "Height":
                    // Matches the dictionary builders, which also drop Width and Height while
                    // AutoResize is on.
                    return !(propertyBag.GetPropertyValue<bool>("AutoResize"));

                case "ShowInLarge":
                case "ShowInMedium":
                case "ShowInSmall":
                case "ShowInExtraSmall":
                    return this.Parent is GridColumnsNode && WebFormGenerator == WebFormGenerators_Enum.BlackBird;
                case "Display":
                    // Display applies only to BINARY_LONG attributes, the same condition under
                    // which PROP_BLOB_DISPLAY is emitted.
                    return Attribute?.GetKBObject(this.Model) is Jalnora.Genexus.Common.Objects.Attribute displayAttribute && displayAttribute.Type == eDBType.BINARY_LONG;
                case "AlternateText":
                    return this.IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), this.Model);
                case "ContextualHelpValue":
                    return Visible;
                case "AllowRuntimeColumnSelection":
                    // Dereferences the result of the as cast directly, so it requires that a
                    // GridColumnsNode's parent is a GridNode.
                    return this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;
                case "UseInExport":
                    return this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowExport;

                case "IncludeAggregation":
                    return this.Parent is GridColumnsNode && Attribute?.GetKBObject(this.Model) is Jalnora.Genexus.Common.Objects.Attribute aggregationAttribute && aggregationAttribute.Type == eDBType.NUMERIC;
                case "SelectedByDefault":
                    // Needs runtime column selection both on the grid and on this column.
                    return this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;
                case "Tooltip":
                    // Reads Visible from the bag, while ContextualHelpValue, RightText and
                    // LeftText use the node's own Visible.
                    return propertyBag.GetPropertyValue<bool>("Visible");
                case "NoSkip":
                    return this.Parent.GetType() != typeof(GridColumnsNode);
                case "RightText":
                case "LeftText":
                    return Visible && this.Parent.GetType() != typeof(GridColumnsNode);
                case "RightTextTheme":
                    // A side text's theme is offered only once that text is non-empty.
                    return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && this.Parent.GetType() != typeof(GridColumnsNode);
                case "LeftTextTheme":
                    return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && this.Parent.GetType() != typeof(GridColumnsNode);
                case "ConditionalCellClasses":
                    return this.Parent is GridColumnsNode;
                default:
                    throw new WebPanelDesignerException(string.Format(MessagesGeneratorWeb.ExceptionInvalidProperty, propertyName, this.DescriptiveName));
            }

        }

        // A null reference, or an object that is not an Attribute, makes attribute null; null
        // compared with IMAGE is false, so the method returns false.
        private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
        {
            Jalnora.Genexus.Common.Objects.Attribute attribute = kbObjectReference?.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
            return attribute?.Type == eDBType.IMAGE;
        }

        // Joins the parts with no separator. If GetBoxTitleName returns "X", DescriptionTheme is
        // null and Description is "Name", the result is "TextBlock_att_XName".
        public string GenerateWebDescription
        {
            get
            {
                return string.Format("TextBlock_att_{0}", GetBoxTitleName()) + (DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty) + Description;
            }
        }

        // Every entry goes in with Add, so if GetControlInfoProperties has already added a key
        // such as "title" or "AutoResize", the later Add throws ArgumentException.
        private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            // Stores the position of Format in Enum.GetValues, which is ordered by underlying
            // value, not the enum value itself. A value that is not defined gives -1.
            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));



            // The ControlInfo child is optional; it is skipped when absent or of another node
            // type.
            ControlInfoNode controlInfo = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
            if (controlInfo != null)
            {
                controlInfo.GetControlInfoProperties(properties);
            }


            properties.Add("AutoResize", this.AutoResize);
            if (!string.IsNullOrEmpty(Tooltip))
            {
                // The tooltip goes through ParseQuotesInText, while the alt text is stored
                // unchanged.
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            }
            if (!string.IsNullOrEmpty(AlternateText))
            {
                properties.Add("alt", AlternateText);
            }
            if (!this.AutoResize)
            {
                if (!string.IsNullOrEmpty(Width))
                {
                    properties.Add("GxWidth", Width);
                }
                if (!string.IsNullOrEmpty(Height))
                {
                    properties.Add("GxHeight", Height);
                }
            }

            if (Attribute?.GetKBObject(this.Model) is Jalnora.Genexus.Common.Objects.Attribute att && att.Type == eDBType.BINARY_LONG)
            {
                properties.Add("PROP_BLOB_DISPLAY", this.Display);
            }

            return properties;

        }

        // Mirrors the other builder with grid column keys (ColAutoResize, ColWidth) and adds
        // ReturnOnClick. Height keeps the plain key "Height", and GxFormat is added after the
        // ControlInfo merge instead of before it.
        private Dictionary<string, object> GetPropertiesForGridAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            properties.Add("ReturnOnClick", this.ReturnOnClick);
            // A column that returns on click is also made read-only.
            if (ReturnOnClick)
            {
                properties.Add("ColReadOnly", true);
            }

            ControlInfoNode controlInfo = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
            if (controlInfo != null)
            {
                controlInfo.GetControlInfoProperties(properties);
            }

            properties.Add("ColAutoResize", this.AutoResize);
            if (!string.IsNullOrEmpty(Tooltip))
            {
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            }
            if (!string.IsNullOrEmpty(AlternateText))
            {
                properties.Add("alt", this.AlternateText);
            }
            if (!this.AutoResize)
            {
                if (!string.IsNullOrEmpty(Width))
                {
                    properties.Add("ColWidth", Width);
                }
                if (!string.IsNullOrEmpty(Height))
                {
                    properties.Add("Height", Height);
                }
            }

            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));
            // Uses the same BINARY_LONG test as the Display visibility case.
            if (Attribute?.GetKBObject(this.Model) is Jalnora.Genexus.Common.Objects.Attribute att && att.Type == eDBType.BINARY_LONG)
            {
                properties.Add("PROP_BLOB_DISPLAY", this.Display);
            }

            return properties;
        }
    }
}
