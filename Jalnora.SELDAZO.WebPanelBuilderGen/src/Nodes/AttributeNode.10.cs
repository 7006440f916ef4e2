/*
 * Defines a designer node that points at a knowledge base attribute and exposes that attribute's
 * form, behaviour and appearance settings as node properties. Most properties read and write the
 * node's property store by string key through GetPropertyValue and SetPropertyValue. Others hand
 * that work to shared property-definition instances such as
 * ElementRelativePositionProperty.Instance or WPTypesDefinition.AggregateBy. Changing the
 * Attribute reference copies the referenced attribute's name into Description and refreshes the
 * knowledge base object's actions. InternalCaption and GetAttribute resolve the same reference
 * against the model.
 */
using System;
using System.ComponentModel;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Common.Properties;
using Artech.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.IDL;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Artech.UI.Framework.Actions.Designers;
using Artech.UI.Framework.Attributes;
using Artech.UI.Framework.Commands;
using Artech.UI.Framework.Elements;
using Artech.UI.Framework.Forms;
using Artech.UI.Framework.Properties;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.IDE;
using Jalnora.SELDAZO.Common.Selection;
using Jalnora.SELDAZO.Common.Util;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Util.WorkingWithExternalObjects;
using Jalnora.SELDAZO.Common.Report;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Artech.Genexus.Common.Properties;
using Artech.Common.Helpers;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The nine ControlDef entries all declare GxLabel controls that are never visible, and their
    // name patterns embed the {InternalName} token. The six VariableDef entries below are also
    // never visible and use the same token. The NodeDefinition shows the internal name but makes
    // it read-only, and its ImageProperties lists the properties the ImageName getter reads.
    [ControlDef("TableContainer", ControlType_Enum.GxLabel, ControlVisibilityType_Enum.NeverVisible, "Table_Container_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.GxLabel, ControlVisibilityType_Enum.NeverVisible, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("LeftText", ControlType_Enum.GxLabel, ControlVisibilityType_Enum.NeverVisible, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.GxLabel, ControlVisibilityType_Enum.NeverVisible, "{InternalName}_var_RightText", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.GxLabel, ControlVisibilityType_Enum.NeverVisible, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.GxLabel, ControlVisibilityType_Enum.NeverVisible, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.GxLabel, ControlVisibilityType_Enum.NeverVisible, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.GxLabel, ControlVisibilityType_Enum.NeverVisible, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.GxLabel, ControlVisibilityType_Enum.NeverVisible, "{InternalName}_GridSettingsContainer", true)]
    [NodeDefinition("Attribute", false, "Attribute",
        InternalNameVisible=true,
        InternalNameReadonly=true,
        CaptionProperties="Attribute",
        ImageProperties="ElementRelativePosition: Visible:Required")]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.NeverVisible, "Aggregation_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NeverVisible, "S_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.NeverVisible, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.NeverVisible, "IsVisible_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.NeverVisible, "SelectionSummary_{InternalName}", true)]
    [VariableDef("AggregationsCollectionVariable", VariableVisibilityType_Enum.NeverVisible, "Aggregations_{InternalName}", true)]
    [IconDef("NoSkipAtt")]
    [IconDef("InvisibleAtt")]
    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IVariablesGenerator, INodeGetDefaultValue, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {
        /// <summary>
        /// Passes the parent as the parent node and the parent's FormDesignerPart as the owning
        /// part.
        /// </summary>
        public AttributeNode(BaseDesignerNode parentNode)
            : this(parentNode, parentNode.FormDesignerPart)
        {
        }

        /// <summary>
        /// Only a change to the property named "Attribute" has any effect. Matching is
        /// case-insensitive, so "attribute" also triggers it, and every other property change is
        /// ignored.
        /// </summary>
        public void PropertyValueChangedHandler(object sender, PropertyValueChangedArgs e)
        {
            if (StringUtil.EqualsIgnoreCase(e.PropertyName, "Attribute"))
            {
                // Description is set to the same name that InternalCaption shows, so the caption
                // and the description start out equal after the reference changes.
                string descriptionVal = Attribute.GetValue(KBObject.Model).Name;
                Description = descriptionVal;

                // Actions are refreshed only after Description has been written, so they see the
                // new description.
                KBObject.UpdateActions(this);
            }
        }

        public override string ImageName
        {
            get
            {
                // Inside a GridColumnsNode the icon never shows a relative position, whatever
                // ElementRelativePosition holds.
                if (Parent is GridColumnsNode)
                    return IconNameProcessor(true, Visible, ElementRelativePositionEnum.NotSpecified);

                // The first argument is always true. The stored position counts only when
                // IsGridColumnNode is true; otherwise NotSpecified is passed, as in the branch
                // above.
                return IconNameProcessor(true, Visible, IsGridColumnNode ? ElementRelativePosition : ElementRelativePositionEnum.NotSpecified );

            }
        }

        public override string InternalCaption
        {
            // With no reference set, the caption falls back to GetDefaultName(). Otherwise it is
            // the name of the attribute that the reference resolves to in the current model.
            get { return Attribute == null ? GetDefaultName() : Attribute.GetValue(this.KBObject.Model).Name; }
        }

        public Attribute GetAttribute()
        {
            // Both casts use "as", so an object that resolves but is not an Attribute yields null
            // instead of throwing.
            KBObject att = Attribute.GetValue(this.KBObject.Model) as KBObject;
            return att as Attribute;
        }

        /// <summary>
        /// Reference to the Attribute
        /// </summary>
        [KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
        [NodePropertyDefinition( NotNull = true )]
        public KBObjectReference Attribute
        {
            // The key "Attribute" is the same string PropertyValueChangedHandler compares against.
            // The settings above forbid None and missing objects, and NotNull marks the value as
            // required.
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        /// <summary>
        /// "new" hides the base Description. The default-value resolver is keyed on "Attribute",
        /// which ties the default to the referenced attribute.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        public new string Description
        {
            get { return base.GetPropertyValue<string>("Description"); }
            set { base.SetPropertyValue("Description", value); }
        }

        public string CalculatedDescription
        {
            // This property has no NodePropertyDefinition attribute. Reads and writes go through
            // the CalculatedDescriptionProperty singleton instead of a string key.
            get { return CalculatedDescriptionProperty.Instance.GetValue(this); }
            set { CalculatedDescriptionProperty.Instance.SetValue(this, value); }
        }

        public string GetDescriptionValue()
        {
            // Resolves Description against the current model through GetValue instead of returning
            // the stored string as is.
            return Description.GetValue(this.KBObject.Model);
        }

        /// <summary>
        /// Defaults to true. ImageName uses it, and the Tooltip, LeftText and RightText visibility
        /// resolvers name it.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(true)]
        public bool Visible
        {
            get { return GetPropertyValue<bool>( "Visible" ); }
            set { SetPropertyValue( "Visible", value ); }
        }

        [NodePropertyDefinition( Definition = typeof( ElementRelativePositionProperty ) )]
        public ElementRelativePositionEnum ElementRelativePosition
        {
            // The value is held by ElementRelativePositionProperty.Instance. It affects the icon
            // only for grid column nodes whose parent is not a GridColumnsNode.
            get { return ElementRelativePositionProperty.Instance.GetValue(this); }
            set { ElementRelativePositionProperty.Instance.SetValue(this, value); }
        }

        /// <summary>
        /// Control Tooltip.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public string Tooltip
        {
            get { return GetPropertyValue<string>("Tooltip"); }
            set { SetPropertyValue("Tooltip", value); }
        }
        /// <summary>
        /// Sets the text in the Left control of the attribute.   
        /// </summary>
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public string LeftText
        {
            get { return GetPropertyValue<string>("LeftText"); }
            set { SetPropertyValue("LeftText", value); }
        }

        /// <summary>
        /// Sets the text in the Right control of the attribute.   
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        [Category("Form")]
        public string RightText
        {
            get { return GetPropertyValue<string>("RightText"); }
            set { SetPropertyValue("RightText", value); }
        }


        /// <summary>
        /// Unlike Tooltip, LeftText and RightText, its visibility resolver string is "Visible" with
        /// no OnParentChange prefix.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("Visible")]
        public string ContextualHelpValue
        {
            get { return GetPropertyValue<string>("ContextualHelpValue"); }
            set { SetPropertyValue("ContextualHelpValue", value); }
        }
        /// <summary>
        /// Sets the format that the help text will be interpreted.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Form")]
        public Format_Enum Format
        {
            // This property has no DefaultValue and no resolver, so whatever the store returns for
            // "Format" is used.
            get { return GetPropertyValue<Format_Enum>("Format"); }
            set { SetPropertyValue("Format", value); }
        }


        /// <summary>
        /// Both its visibility and its default value are resolved from the Attribute property.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("Attribute")]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        public string AlternateText
        {
            get { return GetPropertyValue<string>("AlternateText"); }
            set { SetPropertyValue("AlternateText", value); }
        }

        /// <summary>
        /// The "OnParentChange" resolver controls the visibility of these per-cell conditional
        /// classes.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ConditionalThemeClasses ConditionalCellClasses
        {
            get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses"); }
            set { SetPropertyValue("ConditionalCellClasses", value); }
        }

        public IncludeAggregation_Enum IncludeAggregation
        {
            // This property carries no NodePropertyDefinition attribute. It is read and written
            // through SpreadSheetProperties.IncludeAggregation.
            get { return SpreadSheetProperties.IncludeAggregation.GetValue(this); }
            set { SpreadSheetProperties.IncludeAggregation.SetValue(this, value); }
        }

        [NodePropertyDefinition(Definition = typeof(AggregateByProperty))]
        public KBObjectReference AggregateByProperty
        {
            // The property has the same name as its definition type. Storage goes through
            // WPTypesDefinition.AggregateBy, not a string key.
            get { return WPTypesDefinition.AggregateBy.GetValue(this); }
            set { WPTypesDefinition.AggregateBy.SetValue(this, value); }
        }

        [NodePropertyDefinition]
        [Category("Behaviour")]
        [DefaultValue(false)]
        public bool ReturnOnClick
        {
            // Defaults to false, unlike most of the Behaviour booleans here, which default to
            // true.
            get { return GetPropertyValue<bool>("ReturnOnClick" ); }
            set { SetPropertyValue( "ReturnOnClick", value ); }
        }
        
        #region IncludeInSelectionKey related methods

        /// <summary>
        /// Determines if the Attribute is Included in Selection Key.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Behaviour")]
        [Description("Include In Selection Key")]
        [BaseDesignerNodeDefaultValueResolver(WPTypesDefinition.NOT_OVERRIDABLE_PROPERTY)]
        public bool SelectedKey
        {
            // Its default-value resolver is WPTypesDefinition.NOT_OVERRIDABLE_PROPERTY, and it
            // declares no DefaultValue attribute.
            get { return GetPropertyValue<bool>("SelectedKey"); }
            set { SetPropertyValue("SelectedKey", value); }
        }

        /// <summary>
        /// Determines if the Column can be included in run time in the grid (the user will be able to select it)
        /// </summary>
        [NodePropertyDefinition]
        [Category("Behaviour")]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool AllowRuntimeColumnSelection
        {
            // Defaults to true. SelectedByDefault below names this property in its visibility
            // resolver.
            get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
            set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
        }

        [NodePropertyDefinition]
        [Category("Behaviour")]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
        public bool SelectedByDefault
        {
            // Also defaults to true. Its visibility resolver combines OnParentChange with
            // AllowRuntimeColumnSelection.
            get { return GetPropertyValue<bool>("SelectedByDefault"); }
            set { SetPropertyValue("SelectedByDefault", value); }
        }

        #endregion


        [NodePropertyDefinition]
        [Category("Behaviour")]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Description("Use in spreadsheet export")]
        public bool UseInExport
        {
            // Defaults to true. Visibility depends on the parent through the "OnParentChange"
            // resolver.
            get { return GetPropertyValue<bool>("UseInExport"); }
            set { SetPropertyValue("UseInExport", value); }
        }

        [NodePropertyDefinition(Definition=typeof(UseInCSVImportExportProperty))]
        public bool UseInCSVImportExport
        {
            // Delegated to UseInCSVImportExportProperty.Instance, the same type named in its
            // NodePropertyDefinition.
            get { return UseInCSVImportExportProperty.Instance.GetValue(this);}
            set { UseInCSVImportExportProperty.Instance.SetValue(this, value); }
        }


        /// <summary>
        /// BaseClassType restricts the class kind to AttributeStyleClass. The default comes from
        /// the "OnParentChange" resolver.
        /// </summary>
        [NodePropertyDefinition, Category("Appearance"), Description("Class"), BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseClassType(BaseClassTypesEnum.AttributeStyleClass)]
        public ClassType Theme
        {
            get { return GetPropertyValue<ClassType>("Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// Defaults to TextBox. Visibility depends on both the parent and the Attribute property.
        /// </summary>
        [NodePropertyDefinition, Category("Appearance"), DefaultValue(ATT.Display_Enum.TextBox), BaseDesignerNodeVisibleResolver("OnParentChange:Attribute")]
        public ATT.Display_Enum Display
        {
            get { return GetPropertyValue<ATT.Display_Enum>("Display"); }
            set { SetPropertyValue("Display", value); }
        }

        [NodePropertyDefinition, BaseClassType(BaseClassTypesEnum.TextBlockStyleClass), Description("Left Text Class"), Category("Appearance"), BaseDesignerNodeVisibleResolver("LeftText"), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ClassType LeftTextTheme
        {
            // When nothing is stored, the getter returns a new ClassType with an empty name for
            // the current model, so this getter never returns null. Its visibility depends on
            // LeftText.
            get { return GetPropertyValue<ClassType >("LeftTextTheme") ?? new ClassType(this.KBObject.Model, "");}
            set { SetPropertyValue("LeftTextTheme", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("RightText"), Description("Right Text Class"), BaseClassType(BaseClassTypesEnum.TextBlockStyleClass), Category("Appearance"), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ClassType RightTextTheme
        {
            // Uses the same empty-name ClassType fallback as LeftTextTheme, and its visibility
            // depends on RightText.
            get { return GetPropertyValue<ClassType >("RightTextTheme") ?? new ClassType(this.KBObject.Model, "");}
            set { SetPropertyValue("RightTextTheme", value); }
        }
        
        [NodePropertyDefinition, BaseClassType(BaseClassTypesEnum.TextBlockStyleClass), Description("Description Class"), Category("Appearance"), BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
        public ClassType DescriptionTheme
        {
            // Unlike LeftTextTheme and RightTextTheme, this getter has no fallback and returns
            // whatever is stored under "DescriptionTheme".
            get { return GetPropertyValue<ClassType>("DescriptionTheme"); }
            set { SetPropertyValue("DescriptionTheme", value); }
        }

    }
}
