/*
 * Decides which designer properties an attribute node shows, and builds the name-value property
 * dictionaries used when generating its web controls. IsVisibleProperty answers one property name
 * at a time. Most answers depend on whether the node sits under a GridColumnsNode, on values in
 * the property bag being edited, or on the type of the referenced knowledge-base attribute. That
 * attribute is resolved through Model on every call rather than cached. Two private builders fill
 * dictionaries with different key names: one for grid columns (ColWidth, ColAutoResize) and one
 * for other placements (GxWidth, AutoResize). Both merge properties from an optional ControlInfo
 * child and add size keys only when AutoResize is off.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Localization;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.SDT;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.ObjectsDescription;
using Jalnora.SELDAZO.Common.ObjectsDescription.Modules.Attribute;
using Jalnora.SELDAZO.Common.Parts;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Providers;
using Jalnora.SELDAZO.ObjectDesigner.Resources.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Utils.WPF.NodesInterfaces;
using Jalnora.SELDAZO.ObjectDesigner.Utils.WFC.NodesInterfaces;
using Artech.Udm.Framework;
using BindingPointerPair = Jalnora.SELDAZO.Common.ObjectsDescription.Modules.Attribute.BindingPointerPair;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Providers;
using PropType = Jalnora.SELDAZO.ObjectDesigner.Properties.Metadata.PropertyDescriptor.PropType;
using PropLevel = Jalnora.SELDAZO.ObjectDesigner.Nodes.Providers.PropertiesProvider.PropLevel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using ObjectGenDescriptor = Jalnora.SELDAZO.Common.ObjectsDescription.Modules.ObjectGen.ObjectGenDescriptor;
using ObjectGenPartType = Artech.Genexus.Common.Objects.ObjectGenPart.ObjectGenPartType;
using OptionsAttributeIdentifier = Jalnora.SELDAZO.Common.ObjectsDescription.Modules.Attribute.OptionsAttributeIdentifier;
using Jalnora.SELDAZO.Common.Data;
using RunTimeCalendar_Authorization_Enum = Jalnora.SELDAZO.ObjectDesigner.Nodes.Providers.PropertiesProvider.RunTimeCalendar_Authorization_Enum;
using SeeAlsoTarget = Jalnora.SELDAZO.Common.ObjectsDescription.Modules.Attribute.SeeAlsoTarget;
using RunTimeCalendar_DisableQuick_Enum = Jalnora.SELDAZO.ObjectDesigner.Nodes.Providers.PropertiesProvider.RunTimeCalendar_DisableQuick_Enum;
using RunTimeCalendar_DisableStandard_Enum = Jalnora.SELDAZO.ObjectDesigner.Nodes.Providers.PropertiesProvider.RunTimeCalendar_DisableStandard_Enum;
using RunTimeCalendar_DisableToday_Enum = Jalnora.SELDAZO.ObjectDesigner.Nodes.Providers.PropertiesProvider.RunTimeCalendar_DisableToday_Enum;
using IconsTransparency_Enum = Jalnora.SELDAZO.ObjectDesigner.Nodes.Providers.PropertiesProvider.IconsTransparency_Enum;
using Jalnora.SELDAZO.ObjectDesigner.CommonObjects.Transactions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Providers.Contents;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils.WFC.NodesInterfaces;
using DocumentationAtom = Jalnora.SELDAZO.Common.ObjectsDescription.Modules.Attribute.DocumentationAtom;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils.WPF.NodesInterfaces;
using RunTimeCalendar_CalcDaysFromToday_Enum = Jalnora.SELDAZO.ObjectDesigner.Nodes.Providers.PropertiesProvider.RunTimeCalendar_CalcDaysFromToday_Enum;
using EventGenDescriptor = Jalnora.SELDAZO.Common.ObjectsDescription.Modules.ObjectGen.EventGenDescriptor;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Execute;
using Jalnora.SELDAZO.ObjectDesigner.MasterPagesCommon;
using Jalnora.SELDAZO.ObjectDesigner.MasterPagesCommon.Nodes;
using ControlType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using AttributeNamingStandarRecognizer = Jalnora.SELDAZO.WebPanelBuilderGen.Utils.AttributeNamingStandarRecognizer;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Generator;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common.Interop;
using Jalnora.SELDAZO.Common.Entities.Analysis;
using Jalnora.SELDAZO.Common.Location;
using Jalnora.SELDAZO.WebPanelBuilderGen.GXGrid;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The control and variable definitions below carry an {InternalName} placeholder in their name
    // templates, so each name is formed from the node's internal name. The ImageProperties value
    // lists NoSkip, Visible and Required as the properties that affect the node's icon.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleWhenDialogMode, "TextBlock_var_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.VisibleWhenDialogMode, "Aggregation_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.VisibleWhenDialogMode, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.VisibleWhenDialogMode, "SelectionSummary_{InternalName}", true)]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
    [VariableDef("GridKey", VariableVisibilityType_Enum.VisibleWhenDialogMode, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.VisibleWhenDialogMode, "IsVisible_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleWhenDialogMode, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleWhenDialogMode, "{InternalName}_var_RightText", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleWhenDialogMode, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleWhenDialogMode, "Table_Container_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleWhenDialogMode, "{InternalName}_var_LeftText", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleWhenDialogMode, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleWhenDialogMode, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleWhenDialogMode, "RunTimeSelection_TextBlock_{InternalName}", true)]
    public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,
                                                            IVariablesGenerator,
                                                            IGridAttributeNode,
                                                            IGridItem,
                                                            IGetAvailableConditionalColumnClasses,
                                                            IGetCommands,
                                                            IDataItem,
                                                            ICustomizableColumn
    {
        // Returns whether the designer should show the named property. Some cases read the
        // property bag, so values being edited are used; others read the node's own fields. Any
        // name without a case falls to the default branch and throws WebPanelDesignerException.
        // Every property that asks this method for its visibility therefore needs a case here.
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                // Uses exact type equality, so a subclass of GridColumnsNode as parent hides these
                // texts. The IncludeAggregation, AllowRuntimeColumnSelection and
                // ConditionalCellClasses cases use an "is" test instead, which accepts subclasses.
                case "LeftText":
                    return Visible && (this.ParentNode.GetType() == typeof(GridColumnsNode));
                case "RightText":
                    return Visible && (this.ParentNode.GetType() == typeof(GridColumnsNode));
                // The theme is offered only once its text is non-empty in the property bag. For
                // example, with RightText set to "" the RightTextTheme property stays hidden even
                // in a grid column.
                case "RightTextTheme":
                    return Visible && (!string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && this.ParentNode.GetType() == typeof(GridColumnsNode));
                case "LeftTextTheme":
                    return Visible && (!string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && this.ParentNode.GetType() == typeof(GridColumnsNode));

                // Aggregation is offered only for numeric attributes inside a grid. A null
                // reference, or a referenced object that is not an Attribute, falls through to
                // false.
                case "IncludeAggregation":
                    {
                        if (this.ParentNode is GridColumnsNode)
                        {
                            Jalnora.Genexus.Common.Objects.Attribute aggregatedAttribute = this.Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                            if (aggregatedAttribute != null)
                            {
                                return aggregatedAttribute.Type == eDBType.NUMERIC;
                            }
                        }
                        return false;
                    }

                // Both the grid-level and the column-level AllowRuntimeColumnSelection must be
                // true. The grandparent is expected to be a GridNode: if it is not, the "as" cast
                // yields null and the member access throws.
                case "SelectedByDefault":
                    return this.ParentNode is GridColumnsNode && (this.ParentNode.ParentNode as GridNode).AllowRuntimeColumnSelection && this.AllowRuntimeColumnSelection;

                // Reads the reference from the bag key "attribute" rather than this.Attribute, so
                // a reference that has just been edited decides whether alternate text applies.
                case "AlternateText":
                    return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), Model);

                // Like the left and right themes, DescriptionTheme needs a non-empty Description
                // in the bag and an exact GridColumnsNode parent.
                case "DescriptionTheme":
                    return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && (this.ParentNode.GetType() == typeof(GridColumnsNode));

                // Width and Height share one rule: they are shown only while AutoResize in the
                // property bag is false. The conditional expression simply negates that flag.
                case "Width":
                    return (!propertyBag.GetPropertyValue<bool>("AutoResize")) ? true : false;

                case "Height":
                    return (!propertyBag.GetPropertyValue<bool>("AutoResize")) ? true : false;

                // The four breakpoint flags apply only to grid columns, and only when the
                // instance's web form uses the Abstract generator. Instance.WebForm is cast to
                // WebFormNode, so a different form type gives null and the comparison throws.
                case "ShowInSmall":
                case "ShowInExtraSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    if (this.ParentNode is GridColumnsNode) return (this.Instance.WebForm as WebFormNode).Generator == WebFormGenerators_Enum.Abstract;
                    return false;

                // Tooltip follows Visible as held in the bag, while ContextualHelpValue below
                // follows the node's own Visible field.
                case "Tooltip":
                    return propertyBag.GetPropertyValue<bool>("Visible");

                case "AllowRuntimeColumnSelection":
                    return this.ParentNode is GridColumnsNode && (this.ParentNode.ParentNode as GridNode).AllowRuntimeColumnSelection;

                // Export inclusion is offered only when the owning grid allows export, with the
                // same GridNode expectation on the grandparent.
                case "UseInExport":
                    if (this.ParentNode is GridColumnsNode) return (this.ParentNode.ParentNode as GridNode).AllowExport;
                    return false;

                // NoSkip is limited to direct, exact GridColumnsNode parents.
                case "NoSkip":
                    return this.ParentNode.GetType() == typeof(GridColumnsNode);

                case "ConditionalCellClasses":
                    return (this.ParentNode is GridColumnsNode);

                // Display applies only to BLOB attributes. This matches the builders, which emit
                // PROP_BLOB_DISPLAY under the same condition.
                case "Display":
                    KBObjectReference attributeBlob = this.Attribute;
                    if (attributeBlob != null)
                    {
                        object o = attributeBlob.GetKBObject(this.Model);
                        Jalnora.Genexus.Common.Objects.Attribute attribute = o as Jalnora.Genexus.Common.Objects.Attribute;
                        if (attribute != null)
                        {
                            return attribute.Type == eDBType.BLOB;
                        }
                    }
                    return false;

                case "ContextualHelpValue":
                    return this.Visible;

                // Reached for any name not handled above; the message is formatted with the
                // property name and the node type.
                default:
                    throw new WebPanelDesignerException(string.Format(NodesResources.PropertyDoesntExists, propertyName, this.Type));
            }
        }

        // Returns true only when the reference resolves to an Attribute of type IMAGE. A null
        // reference short-circuits through ?. to null, and the "as" cast turns any other object
        // into null, so both give false.
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
        {
            Jalnora.Genexus.Common.Objects.Attribute attr = null;
            attr = kbObjectReference?.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
            if (attr != null)
            {
                return attr.Type == eDBType.IMAGE;
            }
            return false;
        }

        // Concatenates "TextBlock_att_", the internal name, the theme text and the description
        // with no separators. For example, InternalName "Price", no theme and Description "Unit
        // price" give "TextBlock_att_PriceUnit price". A null DescriptionTheme contributes an
        // empty string.
        public string GenerateWebDescription
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return String.Format("TextBlock_att_{0}", this.InternalName) + (this.DescriptionTheme != null ? this.DescriptionTheme.ToString() : String.Empty) + this.Description;
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
        {
            // Builds properties with the Gx-prefixed size keys and an unprefixed AutoResize key.
            // GxFormat stores the position of Format in Enum.GetValues, which lists values sorted
            // by their underlying numbers, not the enum's raw value. A format that is not in that
            // list gives -1.
            Dictionary<string, object> properties = new Dictionary<string, object>();

            //GxFormat (Before the Grid one because can be overriden)
            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));

            ControlInfoNode controlInfoNode;
            // The ControlInfo child is optional; when present, it writes its properties into the
            // same dictionary. Every later key is added with Dictionary.Add, which throws
            // ArgumentException if the key is already present.
            if ((controlInfoNode = (this.SelectSingleElement("ControlInfo") as ControlInfoNode)) != null)
            {
                controlInfoNode.GetControlInfoProperties(properties);
            }

            // AutoResize is always emitted, whether true or false, while the optional keys below
            // are emitted only when they have values.
            properties.Add("AutoResize", this.AutoResize);

            //Tooltip
            if (!string.IsNullOrEmpty(this.Tooltip))
            {
                // Tooltip text passes through ParseQuotesInText before being stored as "title".
                // Alternate text is stored as "alt" unchanged.
                properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            }

            //Alternate Text.
            if (!string.IsNullOrEmpty(this.AlternateText))
            {
                properties.Add("alt", this.AlternateText);
            }

            //Width
            if (!this.AutoResize)
            {
                // Sizes are emitted only when AutoResize is false, and an empty string leaves the
                // key absent rather than set to "". For example, AutoResize false with Width "200"
                // and Height "" adds only GxWidth.
                if (!string.IsNullOrEmpty(this.Width))
                {
                    properties.Add("GxWidth", this.Width);
                }
                if (!string.IsNullOrEmpty(this.Height))
                {
                    properties.Add("GxHeight", this.Height);
                }
            }

            // The attribute is resolved again here. When the reference is null or resolves to a
            // non-Attribute, attribute?.Type is null, which never equals BLOB, so no display key
            // is added.
            Jalnora.Genexus.Common.Objects.Attribute attribute = this.Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute;
            if (attribute?.Type == eDBType.BLOB)
            {
                properties.Add("PROP_BLOB_DISPLAY", this.Display);
            }

            return properties;
        }


        // Produces the grid-column form of the same data: ColAutoResize, ColWidth and an
        // unprefixed Height replace the section keys. GxFormat is added after ControlInfo here,
        // the reverse of the section builder's order, so a GxFormat key written by ControlInfo
        // would make this Add throw.
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private Dictionary<string, object> GetPropertiesForGridAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();

            // ReturnOnClick is always present. When it is true, the column is also marked
            // ColReadOnly.
            properties.Add("ReturnOnClick", this.ReturnOnClick);
            if (this.ReturnOnClick) properties.Add("ColReadOnly", true);

            ControlInfoNode controlInfoNode;
            if ((controlInfoNode = (this.SelectSingleElement("ControlInfo") as ControlInfoNode)) != null)
            {
                controlInfoNode.GetControlInfoProperties(properties);
            }

            // As in the section builder, the auto-resize flag is always written, here under the
            // grid-specific key.
            properties.Add("ColAutoResize", this.AutoResize);

            //Tooltip
            if (!string.IsNullOrEmpty(this.Tooltip))
            {
                properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            }

            //Alternate Text.
            if (!string.IsNullOrEmpty(this.AlternateText))
            {
                properties.Add("alt", this.AlternateText);
            }

            //Width
            if (!this.AutoResize)
            {
                // Only the width key is column-prefixed; height is stored as plain "Height". Both
                // are skipped when AutoResize is true or when the value is empty.
                if (!string.IsNullOrEmpty(this.Width))
                {
                    properties.Add("ColWidth", this.Width);
                }
                if (!string.IsNullOrEmpty(this.Height))
                {                    
                    properties.Add("Height", this.Height);
                }
            }

            //GxFormat
            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));

            //PROP_BLOB_DISPLAY
            Jalnora.Genexus.Common.Objects.Attribute attribute = this.Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute;
            // Applies the same BLOB-only rule as the section builder and as the Display visibility
            // case, so a display mode is sent only for attributes that can use it.
            if (attribute?.Type == eDBType.BLOB)
            {
                properties.Add("PROP_BLOB_DISPLAY", this.Display);
            }

            return properties;
        }
    }
}
