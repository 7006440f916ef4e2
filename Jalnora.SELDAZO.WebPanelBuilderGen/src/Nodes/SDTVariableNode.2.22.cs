/*
 * Declares the designer node named SDTVariable for web panels. Its class attributes register the
 * controls, variables and methods that are generated for the node, and its properties hold the
 * node's designer settings. No property keeps a field of its own: each getter and setter goes
 * through GetPropertyValue and SetPropertyValue on the base node with a WebPanelProperties key, so
 * the value lives in the base node's store. Resolver attributes pick each property's default and
 * visibility. Several resolver strings name other properties of this class, so editing one setting
 * can change how another is resolved.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.CodeParseHelper.Macros;
    using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilder;
    using Jalnora.SELDAZO.WebPanelBuilder.AuxNodes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Genexus.Properties;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Parts.Attributes;
    using Artech.Genexus.Common.Parts.SDT;
    using Artech.Genexus.Common.Types;
    using Artech.Genexus.Common.Types.DesignProperties;
    using LanviRa.Resources;
    using System;
    using Artech.Architecture.Common.Entities;
    using Artech.Genexus.Common.Types.UI;
    using System.ComponentModel;
    using static Jalnora.Genexus.Common.Types.DynamicComboAdvancedTypes;
    using Artech.Genexus.Common.Entities.UI;
    using Artech.Genexus.Common.Resolvers;

    // The ControlDef, VariableDef and MethodDef attributes each pair a logical name with a name
    // pattern that embeds the {InternalName} token, such as SDTVar_{InternalName} for the Variable
    // control or the quoted '{InternalName}_SetValues' for a method. Every listed control and
    // variable is marked NonVisual. NodeDefinition hides the internal name in the designer, labels
    // it Name and takes captions from SDT:Field.
    [ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.NonVisual, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.NonVisual, "{InternalName}_var_LeftText", true)]
    [ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.NonVisual, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.NonVisual, "SDTVar_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.NonVisual, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.NonVisual, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.NonVisual, "Table_Container_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.NonVisual, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.NonVisual, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.NonVisual, "TextBlock_var_Required_{InternalName}", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.NonVisual, "{InternalName}_SourceDPItem", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.NonVisual, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.NonVisual, "GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NonVisual, "S_{InternalName}", true)]
    [VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.NonVisual, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.NonVisual, "SelectionSummary_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.FullEntry, MethodVisibilityType_Enum.NonVisual, "&{InternalName}.CreateItem", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.EntryParameter, MethodVisibilityType_Enum.NonVisual, "'{InternalName}_SetValues'", true)]
    [VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.NonVisual, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.NonVisual, "{InternalName}_DynamicComboCategoryValue", true)]
    public class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses, ICustomizableColumn
    {
        #region NodePropertiesDefinitions

        // Its visibility follows the OnParentChange resolver. SelectedByDefault below names this
        // property in its own visibility resolver string, so the two settings are linked.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Behaviour")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        public bool AllowRuntimeColumnSelection
        {
            // Nothing is cached in this class, so the getter returns whatever the base store holds
            // for this key, read as bool.
            get { return GetPropertyValue<bool>(WebPanelProperties.ALLOW_RUNTIME_COLUMNSELECTION); }
            // The value is written straight to the base store with no check here, so any
            // validation happens in the base node or its resolvers.
            set { SetPropertyValue(WebPanelProperties.ALLOW_RUNTIME_COLUMNSELECTION, value); }
        }

        #endregion

        #region ICustomizableColumn Members
        // This belongs to ICustomizableColumn. Its visibility resolver string adds
        // AllowRuntimeColumnSelection after OnParentChange, which ties whether it appears to the
        // column-selection switch above.
        [BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
        [Category("Behaviour")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool SelectedByDefault
        {
            get { return GetPropertyValue<bool>(WebPanelProperties.SELECTED_BY_DEFAULT); }
            set { SetPropertyValue(WebPanelProperties.SELECTED_BY_DEFAULT, value); }
        }
        #endregion

        // Unlike the neighbouring flags, this has no fixed DefaultValue, so its default comes only
        // from the OnParentChange resolver. Its visibility string also names Readonly.
        [Category("Behaviour")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Readonly")]
        [NodePropertyDefinition]
        public bool DatePicker
        {
            get { return GetPropertyValue<bool>(WebPanelProperties.DATE_PICKER); }
            set { SetPropertyValue(WebPanelProperties.DATE_PICKER, value); }
        }

        // The visibility string names both Readonly and DatePicker, so this setting depends on the
        // DatePicker property above. Its fixed default is false.
        [BaseDesignerNodeVisibleResolver("OnParentChange:Readonly:DatePicker")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [Category("Behaviour")]
        public bool DisplayFlat
        {
            get { return GetPropertyValue<bool>(WebPanelProperties.DISPLAY_FLAT); }
            set { SetPropertyValue(WebPanelProperties.DISPLAY_FLAT, value); }
        }

        // BaseClassType marks this class choice as the Attribute kind, while the description,
        // required-symbol and side-text themes below use the TextBlock kind.
        [BaseClassType(BaseClassTypesEnum.Attribute)]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Description("Class")]
        [NodePropertyDefinition]
        public ClassType Theme
        {
            get { return GetPropertyValue<ClassType>(WebPanelProperties.THEME); }
            set { SetPropertyValue(WebPanelProperties.THEME, value); }
        }

        // The visibility string names Description, so this theme is tied to whether the node shows
        // a description.
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
        [BaseClassType(BaseClassTypesEnum.TextBlock)]
        [Category("Appearance")]
        [Description("Description Class")]
        [NodePropertyDefinition]
        public ClassType DescriptionTheme
        {
            get { return GetPropertyValue<ClassType>(WebPanelProperties.DESCRIPTION_THEME); }
            set { SetPropertyValue(WebPanelProperties.DESCRIPTION_THEME, value); }
        }
        
        // The visibility string names Required, and it pairs with the RequiredTextBlock control
        // declared on the class.
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Required")]
        [BaseClassType(BaseClassTypesEnum.TextBlock)]
        [Category("Appearance")]
        [Description("Required Symbol Class")]
        [NodePropertyDefinition]
        public ClassType RequiredSymbolTheme
        {
            get { return GetPropertyValue<ClassType>(WebPanelProperties.REQUIRED_SYMBOL_THEME); }
            set { SetPropertyValue(WebPanelProperties.REQUIRED_SYMBOL_THEME, value); }
        }

        // Its visibility resolver is LeftText alone, without OnParentChange. It pairs with the
        // LeftText control declared on the class.
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("LeftText")]
        [Description("Left Text Class")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.TextBlock)]
        public ClassType LeftTextTheme
        {
            get { return GetPropertyValue<ClassType>(WebPanelProperties.LEFT_TEXT_THEME); }
            set { SetPropertyValue(WebPanelProperties.LEFT_TEXT_THEME, value); }
        }

        // This mirrors LeftTextTheme and is tied to RightText and the RightText control.
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("RightText")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Description("Right Text Class")]
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.TextBlock)]
        public ClassType RightTextTheme
        {
            get { return GetPropertyValue<ClassType>(WebPanelProperties.RIGHT_TEXT_THEME); }
            set { SetPropertyValue(WebPanelProperties.RIGHT_TEXT_THEME, value); }
        }

        #region Width and height properties
        // The default comes from the BasedOn resolver. Width and Height name AutoResize in their
        // visibility resolvers, so this flag governs them.
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        [NodePropertyDefinition]
        [Category("Appearance")]
        public bool AutoResize
        {
            get { return GetPropertyValue<bool>(WebPanelProperties.AUTORESIZE); }
            set { SetPropertyValue(WebPanelProperties.AUTORESIZE, value); }
        }

        // The width is stored as a string, not a number, and MeasureValidResolver is the type
        // named to judge whether an entered measure is valid. Its default comes from BasedOn, as
        // with AutoResize.
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance")]
        public string Width
        {
            // The raw string is returned as stored; no unit parsing happens in this class.
            get { return GetPropertyValue<string>(WebPanelProperties.WIDTH); }
            set { SetPropertyValue(WebPanelProperties.WIDTH, value); }
        }

        // Height follows the same rules as Width, with its own HEIGHT key in the store.
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance")]
        public string Height
        {
            get { return GetPropertyValue<string>(WebPanelProperties.HEIGHT); }
            set { SetPropertyValue(WebPanelProperties.HEIGHT, value); }
        }
        #endregion

        #region Responsive Design

        // Unlike the other three sizes, this default comes from OnParentChange rather than from a
        // larger size.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Responsive Design")]
        [NodePropertyDefinition]
        public bool ShowInExtraSmall
        {
            get { return GetPropertyValue<bool>(WebPanelProperties.SHOW_IN_EXTRA_SMALL); }
            set { SetPropertyValue(WebPanelProperties.SHOW_IN_EXTRA_SMALL, value); }
        }

        // The default resolver names ShowInMedium, which in turn names ShowInLarge, whose fixed
        // default is true. Small therefore takes its default through Medium from Large.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        [Category("Responsive Design")]
        [NodePropertyDefinition]
        public bool ShowInSmall
        {
            get { return GetPropertyValue<bool>(WebPanelProperties.SHOW_IN_SMALL); }
            set { SetPropertyValue(WebPanelProperties.SHOW_IN_SMALL, value); }
        }

        // This is the middle link of the default chain: its default follows ShowInLarge, and
        // ShowInSmall's default follows this property.
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Responsive Design")]
        [NodePropertyDefinition]
        public bool ShowInMedium
        {
            get { return GetPropertyValue<bool>(WebPanelProperties.SHOW_IN_MEDIUM); }
            set { SetPropertyValue(WebPanelProperties.SHOW_IN_MEDIUM, value); }
        }

        // This is the only size flag with a fixed DefaultValue, so it anchors the
        // Small-Medium-Large default chain. Its visibility still follows OnParentChange.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Responsive Design")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        public bool ShowInLarge
        {
            // The value is read from the store as bool under SHOW_IN_LARGE. Changing the key here
            // would detach it from values already stored for existing nodes.
            get { return GetPropertyValue<bool>(WebPanelProperties.SHOW_IN_LARGE); }
            set { SetPropertyValue(WebPanelProperties.SHOW_IN_LARGE, value); }
        }

        #endregion

    }
}
