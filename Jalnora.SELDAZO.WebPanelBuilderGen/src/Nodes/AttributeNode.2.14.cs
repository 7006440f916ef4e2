/*
 * Holds the part of the designer node that places a model attribute on a web panel form, either in
 * a plain attributes section or as a grid column. It decides which design-time properties are
 * visible for a given property name. It also builds the property dictionaries passed to the web
 * layout for each placement and renders the description text block. Several checks resolve the
 * node's Attribute reference against the model and branch on its database type: BLOB enables
 * Display, BLOBFILE enables AlternateText, and NUMERIC enables IncludeAggregation. Grid-specific
 * choices require the parent to be a GridColumnsNode whose own parent is taken as the GridNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Extension;
using LanviRa.Utils;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes

{
    // These attributes declare the node kind, its named controls and variables, and two icons.
    // Each name template substitutes the node's InternalName, so an InternalName of "Price" yields
    // the control "TextBlock_var_Price" and the variable "S_Price".
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true,
        CaptionProperties = "Attribute",
        ImageProperties = "ElementRelativePosition: Visible:Required")]
    //Controls
    [ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.Logic, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.Logic, "{InternalName}_var_LeftText", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Logic, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.Logic, "{InternalName}_var_RightText", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Logic, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Logic, "Table_Container_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.Logic, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.Logic, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Logic, "RunTimeSelection_TextBlock_{InternalName}", true)]

    //Variables
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Logic, "S_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Logic, "Aggregation_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Logic, "SelectionSummary_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Logic, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Logic, "IsVisible_{InternalName}", true)]
    //Icons
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]

    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue
                                , IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {
        /// <summary>
        /// Gets the related transaction.
        /// </summary>
        /// <returns></returns>
        private Transaction GetRelatedTransaction()
        {
            // A transaction is returned only when a grid ancestor exists, has Data set, and lists
            // this exact node among its GridAttributes; every other case falls through to null.
            BaseGridNode baseGridNode = GetParent<BaseGridNode>();
            if (baseGridNode != null)
            {
                if ((baseGridNode.Data != null) && (baseGridNode.GridAttributes.Contains(this)))
                {
                    // The "as" cast gives null when the grid's data object resolves to something
                    // other than a Transaction.
                    return baseGridNode.Data.GetKBObject(this.Instance.Model) as Transaction;
                }
            }

            return null;
        }

        private ClassType GetDescriptionThemeDefaultValue()
        {
            return this.ComputeGetThemeDefaultValue();
        }

        private BaseGridNode GetParentBaseGridNode()
        {
            // The walk moves up one BaseDesignerNode at a time and returns the first BaseGridNode.
            // It stops when a parent is missing or is not a BaseDesignerNode, so the last line can
            // only return null.
            BaseDesignerNode parent = Parent as BaseDesignerNode;

            while (parent != null)
            {
                if (parent is BaseGridNode)
                {
                    return parent as BaseGridNode;
                }
                else
                {
                    parent = parent.Parent as BaseDesignerNode;
                }
            }

            return parent as BaseGridNode;
        }

        // Takes a property name and the bag of current values, and reads some values from the bag
        // and others from this node. Unknown names throw WebPanelDesignerException, so every
        // property the node exposes needs a case here.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {

            switch (propertyName)
            {
                case "Width":
                    // Width and Height are hidden while AutoResize is on, which matches both
                    // builders below, as they emit a size only when AutoResize is off.
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");
                case "Height":
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");
                case "Display":
                    Jalnora.Architecture.Common.Objects.KBObjectReference attributeReference = this.Attribute;
                    if (attributeReference != null)
                    {
                        KBObject attribute = attributeReference.GetKBObject(this.Model);
                        // Display is shown only when the reference resolves to an Attribute of
                        // type BLOB; any other object or type gives false.
                        return (attribute as Attribute != null) ? ((Attribute)attribute).Type == eDBType.BLOB : false;
                    }
                    else
                    {
                        return false;
                    }
                case "LeftText":
                    // This uses an exact type comparison, so a subclass of GridColumnsNode fails
                    // here even though it passes the "is" checks used by other cases.
                    return this.Visible && (this.Parent.GetType() == typeof(GridColumnsNode));
                case "RightText":
                    return this.Visible && (this.Parent.GetType() == typeof(GridColumnsNode));
                case "LeftTextTheme":
                    return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && (this.Parent.GetType() == typeof(GridColumnsNode));
                case "RightTextTheme":
                    return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && (this.Parent.GetType() == typeof(GridColumnsNode));
                case "ShowInLarge":
                case "ShowInMedium":
                case "ShowInSmall":
                case "ShowInExtraSmall":
                    // The ShowIn breakpoint properties need a grid column and the Abstract form
                    // generator; the WebForm is cast to WebFormNode to read that generator.
                    return (this.Parent is GridColumnsNode) && ((this.Instance.WebForm as WebFormNode).Generator == WebFormGenerators_Enum.Abstract);
                case "AllowRuntimeColumnSelection":
                    // Parent.Parent is taken as the GridNode that owns the columns node.
                    return (this.Parent is GridColumnsNode) && Grid.ShowToolBarInGrid(this.Parent.Parent as GridNode);
                case "UseInExport":
                    return (this.Parent is GridColumnsNode) && (this.Parent.Parent as GridNode).GridExportNode.GetReportNode(ReportTypes.SingleLine).Include;
                case "SelectedByDefault":
                    // SelectedByDefault repeats the AllowRuntimeColumnSelection conditions and
                    // also needs that property enabled, so it only appears alongside it.
                    return (this.Parent is GridColumnsNode) && Grid.ShowToolBarInGrid(this.Parent.Parent as GridNode) && this.AllowRuntimeColumnSelection;
                case "Tooltip":
                    return propertyBag.GetPropertyValue<bool>("Visible");
                case "AlternateText":
                    // AlternateText applies to image attributes, meaning attributes of type
                    // BLOBFILE, as checked by IsImageAttribute.
                    return this.IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("Attribute"), this.Instance.Model);
                case "ContextualHelpValue":
                    return this.Visible;
                case "DescriptionTheme":
                    return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && (this.Parent.GetType() == typeof(GridColumnsNode));
                case "ConditionalCellClasses":
                    return (this.Parent is GridColumnsNode);
                case "IncludeAggregation":
                    if (!(this.Parent is GridColumnsNode))
                    {
                        return false;
                    }

                    // Aggregation is offered only for NUMERIC attributes; a null reference or a
                    // non-Attribute object gives false.
                    Attribute aggregatedAttribute = this.Attribute?.GetKBObject(this.Model) as Attribute;
                    return (aggregatedAttribute != null) && (aggregatedAttribute.Type == eDBType.NUMERIC);
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.InvalidProperty, propertyName, this.Name));
            }
        }

        public String GenerateWebDescription
        {
            // The text block is named TextBlock_att_ plus UniqueName and uses the theme name as
            // its class, or an empty class when DescriptionTheme is null.
            get { return WebLayoutHelper.GenerateTextBlock(string.Format("TextBlock_att_{0}", this.UniqueName), this.DescriptionTheme != null ? this.DescriptionTheme.ToString() : string.Empty, this.Description); }
        }

        // Builds the properties for an attribute placed outside a grid, using the Gx-prefixed keys
        // GxWidth and GxHeight.
        private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            // GxFormat stores the position of Format within the Enum.GetValues array, not its
            // numeric value. For example, the third entry gives 2, and a value missing from the
            // array gives -1.
            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));
            ControlInfoNode controlInfo = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
            if (controlInfo != null)
            {
                // ControlInfo writes into the same dictionary first. Since Add throws on a
                // duplicate key, any key it writes must not match one added after it here.
                controlInfo.GetControlInfoProperties(properties);
            }
            properties.Add("AutoResize", this.AutoResize);
            if (!string.IsNullOrEmpty(this.Tooltip))
            {
                // Quotes in the tooltip go through ParseQuotesInText before being stored as the
                // title.
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            }

            if (!string.IsNullOrEmpty(this.AlternateText))
            {
                properties.Add("alt", this.AlternateText);
            }

            if (!this.AutoResize)
            {
                // Example: with AutoResize false, Width "100" and Height empty, only GxWidth is
                // added.
                if (!string.IsNullOrEmpty(this.Width))
                {
                    properties.Add("GxWidth", this.Width);
                }
                if (!string.IsNullOrEmpty(this.Height))
                {
                    properties.Add("GxHeight", this.Height);
                }
            }

            Attribute attribute = this.Attribute?.GetKBObject(this.Model) as Attribute;
            // When there is no reference or it resolves to a non-Attribute, attribute?.Type is
            // null and never equals BLOB, so the key is skipped.
            if (attribute?.Type == eDBType.BLOB)
            {
                properties.Add("PROP_BLOB_DISPLAY", this.Display);
            }
            
            return properties;
        }

        // This is the grid-column counterpart, with the same inputs but the keys ColAutoResize,
        // ColWidth and an unprefixed Height. GxFormat is added last here rather than first.
        private Dictionary<string, object> GetPropertiesForGridAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            // ReturnOnClick is always written as true or false, while ColReadOnly appears only
            // when it is true.
            properties.Add("ReturnOnClick", ReturnOnClick);
            if (this.ReturnOnClick)
            {
                // If this column is used to return a value, it must be read-only
                properties.Add("ColReadOnly", true);
            }
            // As in the section builder, ControlInfo fills the dictionary before the remaining
            // keys, so the duplicate-key rule for Add applies here as well.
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

            if (!string.IsNullOrEmpty(this.AlternateText))
            {
                properties.Add("alt", this.AlternateText);
            }

            // Example: with AutoResize false, Width "100" and Height empty, only ColWidth is
            // added; with AutoResize true, neither size is written.
            if (!this.AutoResize)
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
            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));

            Attribute attribute = this.Attribute?.GetKBObject(this.Model) as Attribute;
            // The BLOB Display property is emitted under the same key in both placements.
            if (attribute?.Type == eDBType.BLOB)
            {
                properties.Add("PROP_BLOB_DISPLAY", this.Display);
            }

            return properties;
        }

        // Returns true only when the reference resolves, in the given model, to an Attribute of
        // type BLOBFILE; a null reference or any other object gives false.
        private bool IsImageAttribute(Jalnora.Architecture.Common.Objects.KBObjectReference kbObjectReference, Jalnora.Architecture.Common.Objects.KBModel model)
        {
            Attribute attribute = null;
            if (kbObjectReference != null)
            {
                attribute = kbObjectReference.GetKBObject(model) as Attribute;
            }
            return ((attribute != null) && (attribute.Type == eDBType.BLOBFILE));
        }
    }
}
