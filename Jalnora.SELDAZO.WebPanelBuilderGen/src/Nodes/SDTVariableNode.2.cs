/*
 * Declares the settings of a designer node for an SDTVariable element of a web panel. Attributes
 * on the class list the controls, variables and methods the node owns, each with a name template
 * built from its InternalName. Most properties store their values through GetPropertyValue and
 * SetPropertyValue, keyed by a string that matches the property name. AutoResize, Width and Height
 * instead delegate to shared property definition objects and pass the node in as this. Attributes
 * on each property name the resolvers that decide when it is shown and how its default is found,
 * and these often refer to other properties of the same node.
 */
using System.ComponentModel;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layout;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UI.PropertyBrowser;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using IconIds = Jalnora.SELDAZO.ObjectDesigner.IconIds;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef template puts the node's internal name in place
    // of {InternalName}. For an internal name Customer, the Label control becomes
    // TextBlock_var_Customer and RowSelectionVariable becomes S_Customer. The two MethodDef
    // templates keep their surrounding single quotes and leading & as literal text. Changing a
    // template changes the generated name, so any text that refers to the old name no longer
    // matches.
    [NodeDefinition("SDTVariable", false, "SDT", InternalNameVisible = true, InternalNameDescription = "Control Name",
        CaptionProperties = "Field", ImageProperties = "ElementRelativePosition:Visible:Required",
        ShowInternalNamePropertyAfter = "Field")]
    [IconDef("InvisibleSDTItem")]
    [IconDef("SDT")]
    [IconDef("SDTItemRequired")]
    [IconDef("SDTItemSameRow")]
    [IconDef("SDTItemSameRowRequired")]
    [ControlDef("Variable", ControlType_Enum.Edit, ControlVisibilityType_Enum.Visible,
        "{InternalName}", true, "SDTVar_{InternalName}")]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Edit, ControlVisibilityType_Enum.Visible,
        "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("TableContainer", ControlType_Enum.Edit, ControlVisibilityType_Enum.Visible,
        "Table_Container_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Edit, ControlVisibilityType_Enum.Visible,
        "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Edit, ControlVisibilityType_Enum.Visible,
        "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.Edit, ControlVisibilityType_Enum.Visible,
        "{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Edit, ControlVisibilityType_Enum.Visible,
        "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("LeftText", ControlType_Enum.Edit, ControlVisibilityType_Enum.Visible,
        "{InternalName}_var_LeftText", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Edit, ControlVisibilityType_Enum.Visible,
        "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("Label", ControlType_Enum.Edit, ControlVisibilityType_Enum.Visible,
        "TextBlock_var_{InternalName}", true)]
    [VariableDef("MatchCount", VariableVisibilityType_Enum.Visible,"{InternalName}_MatchCount",true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Visible,"{InternalName}_SourceDPItem",true)]
    [VariableDef("Iterator", VariableVisibilityType_Enum.Visible,"{InternalName}_Iterator",true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Visible,"{InternalName}_DynamicComboCategoryValue",true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Visible,"{InternalName}_DynamicComboValue",true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Visible,"{InternalName}_DynamicComboValues",true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Visible,
        "'{InternalName}_SetValues'", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Function, MethodVisibilityType_Enum.Visible,
        "&{InternalName}.CreateItem", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Visible, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,
        IElementRelativePosition, IGridSDTVariableNode, IMethodsGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, IGetAvailableConditionalColumnClasses, ICustomizableColumn
    {
        #region Properties
        // Its visibility resolver lists Required after OnParentChange, the same colon-joined form
        // that the resolvers on RequiredSymbolTheme and SelectedByDefault use.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Required")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseClassType(BaseClassTypesEnum.Sdt)]
        [Category("Behaviour")]
        public string RequiredSymbol
        {
            // The string key must match the property name exactly. A different key would read and
            // write a separate entry in the node's property store.
            get { return GetPropertyValue<string>("RequiredSymbol"); }
            set { this.SetPropertyValue("RequiredSymbol", value); }
        }

        // Unlike most properties here, its visibility resolver is given only Readonly and not
        // OnParentChange.
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Readonly")]
        [Category("Behaviour")]
        public bool ReturnOnClick
        {
            // Reads the stored value under the same key that the setter writes, so a typo in
            // either string splits the two.
            get { return GetPropertyValue<bool>("ReturnOnClick"); }
            set { this.SetPropertyValue("ReturnOnClick", value); }
        }

        // Both this property and SelectedByDefault default to true, and SelectedByDefault names
        // this property in its own visibility resolver.
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Behaviour")]
        public bool AllowRuntimeColumnSelection
        {
            get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
            set { this.SetPropertyValue("AllowRuntimeColumnSelection", value); }
        }

        // Its visibility resolver lists AllowRuntimeColumnSelection, which ties when this option
        // is shown to the runtime column selection setting above.
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
        [Category("Behaviour")]
        public bool SelectedByDefault
        {
            get { return GetPropertyValue<bool>("SelectedByDefault"); }
            set { this.SetPropertyValue("SelectedByDefault", value); }
        }

        // It has no DefaultValue attribute; its default comes only from the OnParentChange default
        // resolver.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Readonly")]
        [Category("Behaviour")]
        public bool DatePicker
        {
            get { return GetPropertyValue<bool>("DatePicker"); }
            set { this.SetPropertyValue("DatePicker", value); }
        }

        // Its visibility resolver names DatePicker after Readonly, which links this option to the
        // DatePicker property declared just above.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Readonly:DatePicker")]
        [DefaultValue(false)]
        [Category("Behaviour")]
        public bool DisplayFlat
        {
            get { return GetPropertyValue<bool>("DisplayFlat"); }
            set { this.SetPropertyValue("DisplayFlat", value); }
        }

        // This is the only theme marked with BaseClassType Other; every other ClassType property
        // here is marked Sdt.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseClassType(BaseClassTypesEnum.Other)]
        [Category("Appearance")]
        [Description("Class")]
        public ClassType Theme
        {
            // Returns the value as ClassType directly from the property store, with no conversion
            // in this accessor.
            get { return GetPropertyValue<ClassType>("Theme"); }
            set { this.SetPropertyValue("Theme", value); }
        }

        // Its visibility resolver lists Description alongside OnParentChange, the way
        // RequiredSymbolTheme lists Required.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseClassType(BaseClassTypesEnum.Sdt)]
        [Category("Appearance")]
        [Description("Description Class")]
        public ClassType DescriptionTheme
        {
            get { return GetPropertyValue<ClassType>("DescriptionTheme"); }
            set { this.SetPropertyValue("DescriptionTheme", value); }
        }

        // This property shares its visibility resolver text with RequiredSymbol, so the symbol and
        // its class are governed by the same inputs.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Required")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseClassType(BaseClassTypesEnum.Sdt)]
        [Category("Appearance")]
        [Description("Required Symbol Class")]
        public ClassType RequiredSymbolTheme
        {
            get { return GetPropertyValue<ClassType>("RequiredSymbolTheme"); }
            set { this.SetPropertyValue("RequiredSymbolTheme", value); }
        }

        // Its visibility resolver is given LeftText alone, without OnParentChange, while its
        // default still uses OnParentChange.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("LeftText")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseClassType(BaseClassTypesEnum.Sdt)]
        [Category("Appearance")]
        [Description("Left Text Class")]
        public ClassType LeftTextTheme
        {
            get { return GetPropertyValue<ClassType>("LeftTextTheme"); }
            set { this.SetPropertyValue("LeftTextTheme", value); }
        }

        // This mirrors LeftTextTheme: its visibility resolver names only RightText.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("RightText")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseClassType(BaseClassTypesEnum.Sdt)]
        [Category("Appearance")]
        [Description("Right Text Class")]
        public ClassType RightTextTheme
        {
            get { return GetPropertyValue<ClassType>("RightTextTheme"); }
            set { this.SetPropertyValue("RightTextTheme", value); }
        }

        // Definition points to AutoResizeProperty, the same class whose shared instance the
        // accessors use, so the attribute and the stored value refer to one definition.
        [NodePropertyDefinition(Definition = typeof(AutoResizeProperty))]
        public bool AutoResize
        {
            // GetProperty returns the shared definition, and GetValue reads this node's value
            // through it rather than through a key string.
            get { return AutoResizeProperty.GetProperty().GetValue(this); }
            set { AutoResizeProperty.GetProperty().SetValue(this, value); }
        }

        // Unlike AutoResize, Width and Height carry no NodePropertyDefinition attribute here. They
        // still read and write through WidthProperty and HeightProperty.
        public string Width
        {
            get { return WidthProperty.GetProperty().GetValue(this); }
            set { WidthProperty.GetProperty().SetValue(this, value); }
        }
        // Uses HeightProperty in the same get and set pattern as Width.
        public string Height
        {
            get { return HeightProperty.GetProperty().GetValue(this); }
            set { HeightProperty.GetProperty().SetValue(this, value); }
        }

        // Of the four responsive flags, this one alone takes its default from the OnParentChange
        // resolver rather than from a larger size.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Responsive Design")]
        public bool ShowInExtraSmall
        {
            get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { this.SetPropertyValue("ShowInExtraSmall", value); }
        }

        // Its default resolver names ShowInMedium, the next larger size. ShowInMedium in turn
        // names ShowInLarge.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        [Category("Responsive Design")]
        public bool ShowInSmall
        {
            get { return GetPropertyValue<bool>("ShowInSmall"); }
            set { this.SetPropertyValue("ShowInSmall", value); }
        }

        // Its default resolver names ShowInLarge. Together with ShowInSmall, this links each
        // smaller size's default to the next larger one.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [Category("Responsive Design")]
        public bool ShowInMedium
        {
            get { return GetPropertyValue<bool>("ShowInMedium"); }
            set { this.SetPropertyValue("ShowInMedium", value); }
        }

        // This is the only responsive flag with a fixed DefaultValue, true, and it sits at the top
        // of the Large, Medium, Small chain of default resolvers.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        [Category("Responsive Design")]
        public bool ShowInLarge
        {
            get { return GetPropertyValue<bool>("ShowInLarge"); }
            set { this.SetPropertyValue("ShowInLarge", value); }
        }
        #endregion
    }
}
