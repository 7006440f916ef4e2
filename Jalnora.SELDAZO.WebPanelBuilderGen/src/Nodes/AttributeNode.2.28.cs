/*
 * Holds the designer-side behaviour of an attribute node in a web panel builder. It decides which
 * properties the designer shows, based on the node's parent, the owning grid's settings and the
 * data type of the knowledge-base attribute it references. It picks a default description class
 * from where the node sits: Cozy generator, filter, grid or multiple selection, or plain form. It
 * also builds two property dictionaries for the generated control, one for an attribute in an
 * attributes section and one for a grid column. They share ControlInfo handling but use different
 * key names.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Properties;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using LanviRa.Resources;
    using Attribute = Artech.Genexus.Common.Objects.Attribute;

    // Every VariableDef and ControlDef name pattern embeds {InternalName}, so each attribute node
    // gets its own set of variable and control names, distinct from its siblings.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]

    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ControlVariable, "SelectionSummary_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.ControlVariable, "Aggregation_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.ControlVariable, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.ControlVariable, "IsVisible_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ControlVariable, "S_{InternalName}", true)]

    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]

    [ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.ControlVariable, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.ControlVariable, "TextBlock_var_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.ControlVariable, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.ControlVariable, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.ControlVariable, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.ControlVariable, "Table_Container_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.ControlVariable, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.ControlVariable, "{InternalName}_var_RightText", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.ControlVariable, "{InternalName}_ColumnsFilterSection", true)]
    public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, Common.Report.IDataItem, Common.CommonGenerationHelpers.ICustomizableColumn
    {
        // The checks run in priority order and the first match wins: Cozy generator, then inside a
        // filter, then an attributes node owned by a grid or multiple selection, then the
        // transaction-style fallback. The "_Block" suffix is added only when DescriptionLayout
        // equals "Top" exactly. For example, a node inside a filter with layout "Top" yields
        // "TextBlock_FilterDesc_Block", and with any other layout it yields
        // "TextBlock_FilterDesc".
        private ClassType GetDescriptionThemeDefaultValue()
        {
            if (Model.GetWebFormGenerator() == WebFormGenerators_Enum.Cozy)
            {
                return new ClassType(Model, "Label");
            }

            // The filter test comes before the grid test, so a node that is inside a FiltersNode
            // gets the filter class even if a grid also encloses it.
            if (base.IsInsideParentType<FiltersNode>())
            {
                return new ClassType(Model, string.Format("TextBlock_FilterDesc{0}", (this.DescriptionLayout == "Top") ? "_Block" : ""));
            }

            AttributesNode parentDefinition = GetParent<AttributesNode>();
            if (parentDefinition != null)
            {
                // Only the parent returned for the AttributesNode is tested here. This differs
                // from GetParentBaseGridNode, which keeps climbing until it finds a grid.
                if (parentDefinition.GetParent<BaseDesignerNode>() is BaseGridNode
                    || parentDefinition.GetParent<BaseDesignerNode>() is MultipleSelectionNode)
                {
                    return new ClassType(Model, string.Format("TextBlock_BoxTitle{0}", (this.DescriptionLayout == "Top") ? "_Block" : ""));
                }
            }

            return new ClassType(Model, string.Format("TextBlock_TrnAttDesc{0}", (this.DescriptionLayout == "Top") ? "_Block" : ""));
        }

        // Climbs one BaseDesignerNode at a time until it reaches a BaseGridNode or runs out of
        // parents. It returns null when no grid encloses the node.
        private BaseGridNode GetParentBaseGridNode()
        {
            BaseDesignerNode parentNode = GetParent<BaseDesignerNode>();

            while (parentNode != null && !(parentNode is BaseGridNode))
            {
                parentNode = parentNode.GetParent<BaseDesignerNode>();
            }
            return parentNode as BaseGridNode;
        }

        // Many cases compare the parent with GetType() == typeof(GridColumnsNode), which rejects
        // subclasses of GridColumnsNode. The "is" checks used by other cases accept them. Any
        // property name routed here without a case reaches the default and throws.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "DescriptionTheme":
                    // A description theme is meaningless without a description, so a null or empty
                    // Description hides it before the parent check runs.
                    if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
                    {
                        return false;
                    }

                    return this.GetParent<BaseNode>().GetType() == typeof(GridColumnsNode);

                case "RightText":
                    // The left and right text properties and their themes apply only to a visible
                    // attribute. They are hidden first when Visible is false.
                    if (!this.Visible)
                    {
                        return false;
                    }

                    return this.GetParent<BaseNode>().GetType() == typeof(GridColumnsNode);

                case "LeftText":
                    if (!this.Visible)
                    {
                        return false;
                    }

                    return this.GetParent<BaseNode>().GetType() == typeof(GridColumnsNode);

                case "LeftTextTheme":
                    if (!this.Visible)
                    {
                        return false;
                    }

                    if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")))
                    {
                        return false;
                    }

                    return this.GetParent<BaseNode>().GetType() == typeof(GridColumnsNode);

                case "RightTextTheme":
                    if (!this.Visible)
                    {
                        return false;
                    }

                    if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")))
                    {
                        return false;
                    }

                    return this.GetParent<BaseNode>().GetType() == typeof(GridColumnsNode);

                case "NoSkip":
                    return this.GetParent<BaseNode>().GetType() == typeof(GridColumnsNode);

                case "SelectedByDefault":
                    if (!(this.GetParent<BaseNode>() is GridColumnsNode))
                    {
                        return false;
                    }

                    // Both switches must be on: the grid's AllowRuntimeColumnSelection and this
                    // column's own flag. With either off, SelectedByDefault stays hidden.
                    if (!this.GetParent<GridColumnsNode>().GetParent<GridNode>().AllowRuntimeColumnSelection)
                    {
                        return false;
                    }

                    return this.AllowRuntimeColumnSelection;

                case "UseInExport":
                    if (!(this.GetParent<BaseNode>() is GridColumnsNode))
                    {
                        return false;
                    }

                    return this.GetParent<GridColumnsNode>().GetParent<GridNode>().AllowExport;

                case "IncludeAggregation":
                    if (!(this.GetParent<BaseNode>() is GridColumnsNode))
                    {
                        return false;
                    }

                    // Aggregation is offered only for numeric attributes. A missing reference, or
                    // one that does not resolve to an Attribute, hides the option.
                    var attAtt = this.Attribute;
                    if (attAtt == null)
                    {
                        return false;
                    }

                    var kbAttribute = attAtt.GetKBObject(this.Model) as Attribute;
                    if (kbAttribute != null)
                    {
                        return kbAttribute.Type == eDBType.NUMERIC;
                    }

                    return false;

                case "Height":
                case "Width":
                    // Reads AutoResize from the property bag rather than from the node. Width and
                    // Height show only while AutoResize is false.
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");

                case "Display":
                    {
                        // Display appears only when the referenced attribute resolves to a
                        // GX_IMAGE attribute. A null reference or an unresolved object hides it.
                        var attribute = Attribute;
                        if (attribute == null)
                        {
                            return false;
                        }

                        var attributeObject = attribute.GetKBObject(this.Model) as Attribute;
                        if (attributeObject == null)
                        {
                            return false;
                        }

                        return attributeObject.Type == eDBType.GX_IMAGE;
                    }

                case "AlternateText":
                    // Reads the "attribute" reference from the property bag and tests it with
                    // IsImageAttribute. That test checks for BITMAP, unlike the GX_IMAGE check
                    // used for Display.
                    return this.IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), this.Model);

                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    // Responsive visibility flags apply only to grid columns, and only when the
                    // model uses the Cozy web form generator.
                    return (this.GetParent<BaseNode>() is GridColumnsNode)
                        && Model.GetWebFormGenerator() == WebFormGenerators_Enum.Cozy;

                case "AllowRuntimeColumnSelection":
                    if (!(base.GetParent<BaseNode>() is GridColumnsNode))
                    {
                        return false;
                    }

                    return this.GetParent<GridColumnsNode>().GetParent<GridNode>().AllowRuntimeColumnSelection;

                case "Tooltip":
                    // Tooltip visibility follows the Visible value in the property bag.
                    // ContextualHelpValue below uses the node's own Visible property instead.
                    return propertyBag.GetPropertyValue<bool>("Visible");

                case "ConditionalCellClasses":
                    return (this.GetParent<BaseNode>()) is GridColumnsNode;

                case "ContextualHelpValue":
                    return Visible;
                default:
                    // Unknown property names fail loudly with a WebPanelDesignerException naming
                    // the property and this node.
                    throw new WebPanelDesignerException(string.Format(NodesResources.PropertyNotRecognized, propertyName, this.Name));
            }
        }

        // Returns false for a null reference or one that does not resolve to an Attribute. It
        // returns true only for the BITMAP type.
        private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
        {
            if (kbObjectReference != null)
            {
                var attAtt = kbObjectReference.GetKBObject(model) as Attribute;
                if (attAtt != null)
                {
                    return attAtt.Type == eDBType.BITMAP;
                }
            }

            return false;
        }

        // Joins three parts with no separators: the control name, the theme's string form (empty
        // when the theme is null) and the description. For example, InternalName "Price", a null
        // theme and Description "Unit price" give "TextBlock_att_PriceUnit price".
        public string GenerateWebDescription
        {
            get
            {
                return string.Concat(string.Format("TextBlock_att_{0}", InternalName),
                    DescriptionTheme == null
                        ? string.Empty
                        : DescriptionTheme.ToString(),
                    Description);
            }
        }

        // Builds the generation properties for an attribute placed in an attributes section, using
        // the GxWidth and GxHeight key names. Entries go in with Add, so ControlInfo must not
        // already supply a key that is added after it, such as "AutoResize" or "title". Otherwise
        // Add throws ArgumentException.
        private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            // GxFormat stores Format's position in the array that Enum.GetValues returns, not its
            // numeric value. If Format is the third defined member, the result is 2. A value that
            // is not a defined member gives -1.
            properties.Add("GxFormat", 
                Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

            ControlInfoNode controlInfo = SelectSingleElement("ControlInfo") as ControlInfoNode;
            if (controlInfo != null)
            {
                controlInfo.GetControlInfoProperties(properties);
            }

            properties.Add("AutoResize", this.AutoResize);

            if (!string.IsNullOrEmpty(this.Tooltip))
            {
                // The tooltip goes through ParseQuotesInText before being stored as "title". The
                // alternate text is stored as is.
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            }

            if (!string.IsNullOrEmpty(this.AlternateText))
            {
                properties.Add("alt", this.AlternateText);
            }

            // Explicit sizes are emitted only when AutoResize is off, and each only when
            // non-empty. This keeps fixed dimensions away from auto-sized controls.
            if (!AutoResize)
            {
                if (!string.IsNullOrEmpty(this.Width))
                {
                    properties.Add("GxWidth", this.Width);
                }
                if (!string.IsNullOrEmpty(this.Height))
                {
                    properties.Add("GxHeight", this.Height);
                }
            }

            // The null-conditional makes a missing Attribute reference yield null. The blob
            // display setting is then skipped, as it is for non-image types.
            Attribute attAtt = this.Attribute?.GetKBObject(this.Model) as Attribute;
            if (attAtt != null && attAtt.Type == eDBType.GX_IMAGE)
            {
                properties.Add("PROP_BLOB_DISPLAY", this.Display);
            }

            return properties;
        }

        // The grid-column counterpart of the section builder. It uses column-specific keys
        // (ColAutoResize, ColWidth) but plain "Height", and it adds GxFormat after ControlInfo
        // rather than before it.
        private Dictionary<string, object> GetPropertiesForGridAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();

            properties.Add("ReturnOnClick", this.ReturnOnClick);
            // A column that returns on click is also marked read-only. Because this entry is added
            // before ControlInfo, ControlInfo supplying "ColReadOnly" would make Add throw.
            if (this.ReturnOnClick)
            {
                properties.Add("ColReadOnly", true);
            }

            ControlInfoNode controlInfo = SelectSingleElement("ControlInfo") as ControlInfoNode;
            if (controlInfo != null)
            {
                controlInfo.GetControlInfoProperties(properties);
            }

            properties.Add("ColAutoResize", this.AutoResize);

            if (!string.IsNullOrEmpty(this.Tooltip))
            {
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            }

            if (!string.IsNullOrEmpty(AlternateText))
            {
                properties.Add("alt", this.AlternateText);
            }

            if (!AutoResize)
            {
                if (!string.IsNullOrEmpty(this.Width))
                {
                    properties.Add("ColWidth", this.Width);
                }
                if (!string.IsNullOrEmpty(this.Height))
                {
                    properties.Add("Height", this.Height);
                }
            }

            // The same positional encoding as the section builder. If Format is the first member
            // returned by Enum.GetValues, the value is 0.
            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

            Attribute attAtt = this.Attribute?.GetKBObject(this.Model) as Attribute;
            if (attAtt != null && attAtt.Type == eDBType.GX_IMAGE)
            {
                properties.Add("PROP_BLOB_DISPLAY", this.Display);
            }

            return properties;
        }
    }
}
