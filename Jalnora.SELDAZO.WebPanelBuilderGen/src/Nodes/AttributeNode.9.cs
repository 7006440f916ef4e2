/*
 * Defines the designer properties of a grid attribute node and derives its caption, icon and
 * description from the attribute it references. Most properties read and write the base node's
 * named property store through GetPropertyValue and SetPropertyValue, keyed by a string. The rest
 * hand the node to a shared property-definition instance from GetBaseInstance, which gets or sets
 * the value for it. The Attribute reference is the root: GetAttribute and InternalCaption resolve
 * it against the model from GetKBModel. PropertyValueChangedHandler copies its resolved value into
 * Description whenever "Attribute" changes. The class attributes declare hidden controls and
 * variables whose names are templates built around {InternalName}.
 */
using System;
using System.ComponentModel;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Appearance.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.WebFormTabularCheck.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.CommonGenerationHelpers;
using Artech.Udm.Framework;
using GenGridHelpers = Jalnora.SELDAZO.Common.CommonGenerationHelpers.GridHelpers;
using GeneratorUtilsHelper = Jalnora.SELDAZO.Common.CommonGenerationHelpers.GeneratorUtilsHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.UserControlGroup.Interop;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Performance;
using LanviRa.Resources.Language;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Attribute node defined in the  <see cref="Artech.K2B.WebPanelBuilderGen.Nodes.GridColumnsNode"/> node.
    /// This node will be represented as a column in the Grid.
    /// </summary>
    [NodeDefinition("Attribute", false, "Attribute", InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
    [IconDef("InvisibleAtt")]
    [IconDef("NoSkipAtt")]
    [ControlDef("Label", ControlType_Enum.BasicLabel, ControlVisibilityType_Enum.Hidden, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.BasicLabel, ControlVisibilityType_Enum.Hidden, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.BasicLabel, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.BasicLabel, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.BasicLabel, ControlVisibilityType_Enum.Hidden, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.BasicLabel, ControlVisibilityType_Enum.Hidden, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.BasicLabel, ControlVisibilityType_Enum.Hidden, "Table_Container_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.BasicLabel, ControlVisibilityType_Enum.Hidden, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.BasicLabel, ControlVisibilityType_Enum.Hidden, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Hidden, "SelectionSummary_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Hidden, "IsVisible_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Hidden, "GridKey_{InternalName}", true)]
    [VariableDef("AggregationsCollectionVariable", VariableVisibilityType_Enum.Hidden, "Aggregations_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Hidden, "Aggregation_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Hidden, "S_{InternalName}", true)]
    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {
        // Builds a node from its parent alone: it gets the web panel builder part from parentNode
        // through GetWebPanelBuilderPart and chains to the two-argument constructor with both
        // values.
        public AttributeNode(BaseDesignerNode parentNode) : this(parentNode, parentNode.GetWebPanelBuilderPart()) { }

        // Reacts only when FullName is exactly "Attribute" and ignores every other property
        // change, so Description follows whichever attribute was last chosen.
        public void PropertyValueChangedHandler(object sender, PropertyValueChangedArgs e)
        {
            if (e.FullName == "Attribute")
            {
                // The as cast gives null when the resolved value is not a string, and Description
                // is then set to null.
                string description = Attribute.GetPropertyValue(GetKBModel()) as string;
                Description = description;
            }
        }

        // Icon name built from Visible and, where it applies, ElementRelativePosition; the first
        // and last arguments to GetImageName are fixed at true and false in both branches.
        public override string ImageName
        {
            get
            {
                // When the grid node is a GridColumnsNode, the position passed is always the enum
                // default, so the icon reflects Visible alone. Otherwise the stored position
                // counts only if IsElementRelativePositionEnabled returns true.
                bool enableExternalKey = this.GetGridNode() is GridColumnsNode;
                if (enableExternalKey)
                    return PropertyImageHelper.GetImageName(true, this.Visible, default(ElementRelativePositionEnum), false);
                return PropertyImageHelper.GetImageName(true, this.Visible, IsElementRelativePositionEnabled() ? this.ElementRelativePosition : default(ElementRelativePositionEnum), false);
            }
        }

        // Falls back to the runtime type name, such as "AttributeNode", while no attribute is
        // referenced.
        public override string InternalCaption
        {
            get
            {
                // Otherwise the resolved value is cast directly, which, unlike the as cast in
                // PropertyValueChangedHandler, throws InvalidCastException for a non-string value.
                if (Attribute == null)
                    return this.GetType().Name;
                else
                    return (string)Attribute.GetPropertyValue(GetKBModel());
            }
        }

        #region PropertyAccessors

        /// <summary>
        /// Gets the attribute object taking into account whether the reference is internal or external.
        /// </summary>
        /// <returns></returns>
        public Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
        {
            // GetTarget resolves the reference to its object in the model, and the as cast returns
            // null when that target is not a Genexus Attribute.
            return Attribute.GetTarget(GetKBModel()) as Jalnora.Genexus.Common.Objects.Attribute;
        }

        // NotNull, AllowNone = false and AllowMissingObject = false mark the reference as
        // required, restricted to Genexus Attribute objects.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            // The store key must equal the property name. The same "Attribute" string is what
            // PropertyValueChangedHandler compares FullName against, so renaming one without the
            // other stops Description from following.
            get { return base.GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        // The default-value resolver ties Description to Attribute, and
        // PropertyValueChangedHandler overwrites it when the attribute changes.
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("Attribute")]
        public string Description
        {
            get { return base.GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        // Carries no NodePropertyDefinition attribute; both get and set hand this node to the
        // shared PropertyWebPanelAttributeName instance instead of the named store.
        public string CalculatedDescription
        {
            get { return PropertyWebPanelAttributeName.GetBaseInstance().GetValue(this); }
            set { PropertyWebPanelAttributeName.GetBaseInstance().SetValue(this, value); }
        }

        // Resolves the Description text against the model and returns null whenever the result is
        // not a string.
        public string GetDescriptionValue()
        {
            return Description.GetPropertyValue(GetKBModel()) as string;
        }

        // Defaults to true; ImageName reads it on every call, so changing it changes the node's
        // icon.
        [DefaultValue(true), Category("Form"), NodePropertyDefinition]
        public bool Visible
        {
            get { return base.GetPropertyValue<bool>("Visible"); }
            set { SetPropertyValue("Visible", value); }
        }

        // Stored through the ElementRelativePositionProperty definition rather than the named
        // store; ImageName ignores it inside a GridColumnsNode or when relative position is not
        // enabled.
        [NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
        public ElementRelativePositionEnum ElementRelativePosition
        {
            get { return PropertyVariableElementRelativePosition.GetBaseInstance().GetValue(this); }
            set { PropertyVariableElementRelativePosition.GetBaseInstance().SetValue(this, value); }
        }

        // Tooltip, LeftText and RightText share the resolver "OnParentChange:Visible", tying their
        // visibility to Visible and to changes in the parent.
        [Category("Form"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public string Tooltip
        {
            get { return base.GetPropertyValue<string>("Tooltip"); }
            set { SetPropertyValue("Tooltip", value); }
        }

        [NodePropertyDefinition, Category("Form"), BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public string LeftText
        {
            get { return base.GetPropertyValue<string>("LeftText"); }
            set { SetPropertyValue("LeftText", value); }
        }

        [NodePropertyDefinition, Category("Form"), BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public string RightText
        {
            get { return base.GetPropertyValue<string>("RightText"); }
            set { SetPropertyValue("RightText", value); }
        }

        // Unlike the three texts above, the resolver here names Visible without the OnParentChange
        // prefix.
        [NodePropertyDefinition, Category("Form"), BaseDesignerNodeVisibleResolver("Visible")]
        public string ContextualHelpValue
        {
            get { return base.GetPropertyValue<string>("ContextualHelpValue"); }
            set { SetPropertyValue("ContextualHelpValue", value); }
        }

        // Explicit values 0, 1 and 2; None is 0, so default(Format_Enum) is None.
        public enum Format_Enum
        {
            [EnumValueDescription(EnumResourcesStringsWebPanelBuilderGen.ControlFormat_None)]
            None = 0,

            [EnumValueDescription(EnumResourcesStringsWebPanelBuilderGen.ControlFormat_Image)]
            Image = 1,

            [EnumValueDescription(EnumResourcesStringsWebPanelBuilderGen.ControlFormat_ImageAndText)]
            ImageAndText = 2
        }

        [NodePropertyDefinition, Category("Form")]
        public Format_Enum Format
        {
            get { return base.GetPropertyValue<Format_Enum>("Format"); }
            set { SetPropertyValue("Format", value); }
        }

        // Both its default value and its visibility are resolved from Attribute.
        [NodePropertyDefinition, Category("Form"), BaseDesignerNodeDefaultValueResolver("Attribute"), BaseDesignerNodeVisibleResolver("Attribute")]
        public string AlternateText
        {
            get { return base.GetPropertyValue<string>("AlternateText"); }
            set { SetPropertyValue("AlternateText", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), Category("Form")]
        public ConditionalThemeClasses ConditionalCellClasses
        {
            get { return base.GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses"); }
            set { SetPropertyValue("ConditionalCellClasses", value); }
        }

        // No NodePropertyDefinition attribute here; the value lives in the shared
        // PropertyIncludeInAggregation instance, keyed by this node.
        public IncludeAggregation_Enum IncludeAggregation
        {
            get { return PropertyIncludeInAggregation.GetBaseInstance().GetValue(this); }
            set { PropertyIncludeInAggregation.GetBaseInstance().SetValue(this, value); }
        }

        // The property type and the definition type share the name AggregateByProperty; get and
        // set go through PropertyAggregateBy.
        [NodePropertyDefinition(Definition = typeof(AggregateByProperty))]
        public KBObjectReference AggregateByProperty
        {
            get { return PropertyAggregateBy.GetBaseInstance().GetValue(this); }
            set { PropertyAggregateBy.GetBaseInstance().SetValue(this, value); }
        }

        [NodePropertyDefinition, Category("Behaviour"), DefaultValue(false)]
        public bool ReturnOnClick
        {
            get { return base.GetPropertyValue<bool>("ReturnOnClick"); }
            set { SetPropertyValue("ReturnOnClick", value); }
        }

        // The default-value resolver takes an empty string, and the description shown for the flag
        // is "Include In Selection Key".
        [NodePropertyDefinition, Category("Behaviour"), Description("Include In Selection Key"), BaseDesignerNodeDefaultValueResolver("")]
        public bool SelectedKey
        {
            get { return base.GetPropertyValue<bool>("SelectedKey"); }
            set { SetPropertyValue("SelectedKey", value); }
        }

        [NodePropertyDefinition, Category("Behaviour"), DefaultValue(true), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool AllowRuntimeColumnSelection
        {
            get { return base.GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
            set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
        }

        // Its visibility follows AllowRuntimeColumnSelection, so it only matters while runtime
        // column selection is allowed; both default to true.
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection"), Category("Behaviour"), DefaultValue(true)]
        public bool SelectedByDefault
        {
            get { return base.GetPropertyValue<bool>("SelectedByDefault"); }
            set { SetPropertyValue("SelectedByDefault", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), Category("Behaviour"), DefaultValue(true), Description("Use in spreadsheet export")]
        public bool UseInExport
        {
            get { return base.GetPropertyValue<bool>("UseInExport"); }
            set { SetPropertyValue("UseInExport", value); }
        }

        // Stored through the UseInCSVImportExportProperty definition, separate from the
        // spreadsheet UseInExport flag above.
        [NodePropertyDefinition(Definition = typeof(UseInCSVImportExportProperty))]
        public bool UseInCSVImportExport
        {
            get { return PropertyUseInCSVImportExport.GetBaseInstance().GetValue(this); }
            set { PropertyUseInCSVImportExport.GetBaseInstance().SetValue(this, value); }
        }

        // A direct cast of the stored object, so Theme returns null when nothing is stored, unlike
        // LeftTextTheme and RightTextTheme, which have a fallback.
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange"), Category("Appearance"), Description("Class"), BaseClassType(BaseClassTypesEnum.Control)]
        public ClassType Theme { get { return (ClassType)GetPropertyValue("Theme"); } set { SetPropertyValue("Theme", value); } }

        // DescriptionTheme's visibility depends on Description, and its default is resolved when
        // the parent changes.
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange:Description"), BaseDesignerNodeDefaultValueResolver("OnParentChange"), Category("Appearance"), Description("Description Class"), BaseClassType(BaseClassTypesEnum.Label)]
        public ClassType DescriptionTheme { get { return (ClassType)GetPropertyValue("DescriptionTheme"); } set { SetPropertyValue("DescriptionTheme", value); } }

        // Defaults to ATT.Display_Enum.GridOnly; its visibility depends on Attribute and on
        // changes in the parent.
        [NodePropertyDefinition, Category("Appearance"), DefaultValue(ATT.Display_Enum.GridOnly), BaseDesignerNodeVisibleResolver("OnParentChange:Attribute")]
        public ATT.Display_Enum Display
        {
            get { return base.GetPropertyValue<ATT.Display_Enum>("Display"); }
            set { SetPropertyValue("Display", value); }
        }
        
        // Never returns null: with no stored value, each get builds a new ClassType on the current
        // model with an empty name, and does not store it.
        [NodePropertyDefinition, Category("Appearance"), Description("Left Text Class"), BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("LeftText"), BaseClassType(BaseClassTypesEnum.Label)]
        public ClassType LeftTextTheme { get { return (ClassType)GetPropertyValue("LeftTextTheme") ?? new ClassType((Jalnora.Architecture.Common.Objects.KBModel)GetKBModel(), ""); } set { SetPropertyValue("LeftTextTheme", value); } }
        // Same fallback as LeftTextTheme; visibility follows RightText.
        [NodePropertyDefinition, Category("Appearance"), Description("Right Text Class"), BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("RightText"), BaseClassType(BaseClassTypesEnum.Label)]
        public ClassType RightTextTheme { get { return (ClassType)GetPropertyValue("RightTextTheme") ?? new ClassType((Jalnora.Architecture.Common.Objects.KBModel)GetKBModel(), ""); } set { SetPropertyValue("RightTextTheme", value); } }

        // Like the other definition-backed properties, the value is kept by the shared
        // PropertyAutoResize instance for this node rather than in the named store.
        [NodePropertyDefinition(Definition = typeof(AutoResizeProperty))]
        public bool AutoResize
        {
            get { return PropertyAutoResize.GetBaseInstance().GetValue(this); }
            set { PropertyAutoResize.GetBaseInstance().SetValue(this, value); }
        }

        #endregion

    }
}
