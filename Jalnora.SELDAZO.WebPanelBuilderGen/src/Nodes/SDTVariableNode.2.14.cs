/*
 * Defines a designer node for an SDT variable on a web panel, whose settings are typed properties
 * kept in the BaseDesignerNode property store under string keys. Class-level attributes give the
 * node its type name and icon, and declare the controls, variables and events it owns, each with a
 * naming template built around {InternalName}. Property-level attributes give each setting a
 * category, sometimes a literal default, and resolvers whose string arguments name other settings.
 * The properties are therefore linked to one another through matching text in those arguments
 * rather than through code.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Resources;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Packages;
using Jalnora.Architecture.UI.Framework.Explorer;
using Jalnora.Architecture.UI.Framework.Properties;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Packages;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers.Types;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.GXplorer.Common.Framework.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeParseHelper.WebPanel;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.WebGrid;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.WebGrid.Columns.DataColumns;
using Jalnora.SELDAZO.Common.Framework.Attributes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Validators.Designers;
using Jalnora.SELDAZO.ObjectDesigner.WebPanel.Grid;
using Jalnora.SELDAZO.ObjectDesigner.WebPanel.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.WebPanel.Validators;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Validators;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resolvers.WebPanelWebGridDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resolvers.WebPanelWebGridSectionDesigner;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using LanviRa.Resources;
using LanviRa.Utils.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The NodeDefinition registers the node as SDTVariable, hides its internal name while
    // labelling it Name, and takes its icon from the SDT entry of the Icons resource type. Every
    // ControlDef, VariableDef and MethodDef template below contains {InternalName}. If that
    // placeholder is replaced by a node name such as Orders, the Variable control becomes
    // SDTVar_Orders and RowSelectionVariable becomes S_Orders. Two nodes with the same name would
    // then produce the same generated names.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("Variable", ControlType_Enum.CONTROL_TYPE_FOR_CONTROL, ControlVisibilityType_Enum.SHOW, "SDTVar_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.CONTROL_TYPE_FOR_CONTROL, ControlVisibilityType_Enum.SHOW, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.CONTROL_TYPE_FOR_CONTROL, ControlVisibilityType_Enum.SHOW, "{InternalName}_var_LeftText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.CONTROL_TYPE_FOR_CONTROL, ControlVisibilityType_Enum.SHOW, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.CONTROL_TYPE_FOR_CONTROL, ControlVisibilityType_Enum.SHOW, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.CONTROL_TYPE_FOR_CONTROL, ControlVisibilityType_Enum.SHOW, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.CONTROL_TYPE_FOR_CONTROL, ControlVisibilityType_Enum.SHOW, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.CONTROL_TYPE_FOR_CONTROL, ControlVisibilityType_Enum.SHOW, "Table_Container_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.CONTROL_TYPE_FOR_CONTROL, ControlVisibilityType_Enum.SHOW, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.CONTROL_TYPE_FOR_CONTROL, ControlVisibilityType_Enum.SHOW, "{InternalName}_GridSettingsContainer", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.DISABLE, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.DISABLE, "S_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.DISABLE, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.DISABLE, "GridKey_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.DISABLE, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.DISABLE, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.DISABLE, "{InternalName}_SourceDPItem", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.DISABLE, "{InternalName}_DynamicComboCategoryValue", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.WEBPANEL_EVENT, MethodVisibilityType_Enum.DISABLE, "'{InternalName}_SetValues'", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.CONTROL_EVENT, MethodVisibilityType_Enum.DISABLE, "&{InternalName}.CreateItem", true)]
    public class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
    {
        // Has a literal default of true. Its visibility resolver argument adds
        // AllowRuntimeColumnSelection after OnParentChange, separated by a colon.
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Behaviour")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
        public bool SelectedByDefault
        {
            // The key text matches the property name. Keeping them identical matters because other
            // resolver arguments in this class refer to settings by that same text.
            get { return base.GetPropertyValue<bool>("SelectedByDefault"); }
            set { base.SetPropertyValue("SelectedByDefault", value); }
        }

        // Carries no DefaultValue attribute, unlike SelectedByDefault and DisplayFlat, so its
        // default is left to the resolver given OnParentChange. Its visibility argument lists
        // Readonly after OnParentChange.
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Readonly")]
        [NodePropertyDefinition]
        [Category("Behaviour")]
        public bool DatePicker
        {
            // DisplayFlat names DatePicker in its visibility resolver argument. This key, the
            // property name and that argument have to change together.
            get { return base.GetPropertyValue<bool>("DatePicker"); }
            set { base.SetPropertyValue("DatePicker", value); }
        }

        // Its visibility argument chains Readonly and DatePicker after OnParentChange, so this
        // setting depends on the DatePicker property declared just above. Its literal default is
        // false.
        [BaseDesignerNodeVisibleResolver("OnParentChange:Readonly:DatePicker")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [Category("Behaviour")]
        public bool DisplayFlat
        {
            get { return base.GetPropertyValue<bool>("DisplayFlat"); }
            set { base.SetPropertyValue("DisplayFlat", value); }
        }

        // Theme is the only class-type setting here marked with BaseClassTypesEnum.Attribute;
        // every other ClassType property uses TextBlock. Its Description text is Class, not the
        // property name.
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseClassType(BaseClassTypesEnum.Attribute)]
        [Description("Class")]
        [Category("Appearance")]
        [NodePropertyDefinition]
        public ClassType Theme
        {
            get { return base.GetPropertyValue<ClassType>("Theme"); }
            set { base.SetPropertyValue("Theme", value); }
        }

        // Uses the TextBlock class type. Its visibility argument names Description after
        // OnParentChange, and its default comes from the OnParentChange resolver.
        [BaseClassType(BaseClassTypesEnum.TextBlock)]
        [NodePropertyDefinition]
        [Category("Appearance")]
        [Description("Description Class")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
        public ClassType DescriptionTheme
        {
            get { return base.GetPropertyValue<ClassType>("DescriptionTheme"); }
            set { base.SetPropertyValue("DescriptionTheme", value); }
        }

        // Uses the TextBlock class type. Its visibility argument names Required after
        // OnParentChange, and it shares the same OnParentChange default resolver as the other text
        // classes.
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.TextBlock)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Description("Required Symbol Class")]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Required")]
        public ClassType RequiredSymbolTheme
        {
            get { return base.GetPropertyValue<ClassType>("RequiredSymbolTheme"); }
            set { base.SetPropertyValue("RequiredSymbolTheme", value); }
        }

        // Unlike the themes above, its visibility argument is only LeftText, with no
        // OnParentChange prefix. That text equals the name of the LeftText ControlDef on the
        // class.
        [BaseDesignerNodeVisibleResolver("LeftText")]
        [Description("Left Text Class")]
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.TextBlock)]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ClassType LeftTextTheme
        {
            get { return base.GetPropertyValue<ClassType>("LeftTextTheme"); }
            set { base.SetPropertyValue("LeftTextTheme", value); }
        }

        // Mirrors LeftTextTheme. Its visibility argument is only RightText, which matches the
        // RightText ControlDef name.
        [BaseDesignerNodeVisibleResolver("RightText")]
        [NodePropertyDefinition]
        [Description("Right Text Class")]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseClassType(BaseClassTypesEnum.TextBlock)]
        public ClassType RightTextTheme
        {
            get { return base.GetPropertyValue<ClassType>("RightTextTheme"); }
            set { base.SetPropertyValue("RightTextTheme", value); }
        }

        // Its default resolver takes BasedOn rather than OnParentChange, and it has no visibility
        // resolver of its own. Width and Height both name AutoResize in their visibility
        // arguments, so the key text here must stay AutoResize.
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        [NodePropertyDefinition]
        public bool AutoResize
        {
            get { return base.GetPropertyValue<bool>("AutoResize"); }
            set { base.SetPropertyValue("AutoResize", value); }
        }

        // Kept as a string rather than a number. Its text is checked by MeasureValidResolver,
        // passed as ValidResolverType. Visibility follows AutoResize and the default comes from
        // BasedOn.
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        public string Width
        {
            // Reads and writes the Width key.
            get { return base.GetPropertyValue<string>("Width"); }
            set { base.SetPropertyValue("Width", value); }
        }

        // Shares Width's validation, visibility and default setup. Its attributes are listed in a
        // different order, which does not affect how C# applies them.
        [Category("Appearance")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        public string Height
        {
            get { return base.GetPropertyValue<string>("Height"); }
            set { base.SetPropertyValue("Height", value); }
        }

        // Its default resolver takes OnParentChange, so it sits outside the ShowInSmall,
        // ShowInMedium, ShowInLarge chain below.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Responsive Design")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        public bool ShowInExtraSmall
        {
            get { return base.GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { base.SetPropertyValue("ShowInExtraSmall", value); }
        }

        // Its default resolver argument names ShowInMedium. This makes it the first link of a
        // chain that runs ShowInSmall, ShowInMedium, ShowInLarge.
        [Category("Responsive Design")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInSmall
        {
            get { return base.GetPropertyValue<bool>("ShowInSmall"); }
            set { base.SetPropertyValue("ShowInSmall", value); }
        }

        // Its default resolver argument names ShowInLarge, the next and last link of that chain.
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        public bool ShowInMedium
        {
            get { return base.GetPropertyValue<bool>("ShowInMedium"); }
            set { base.SetPropertyValue("ShowInMedium", value); }
        }

        // The end of the chain and the only responsive setting with a literal default, which is
        // true. The two smaller sizes point toward this value through their resolver arguments.
        [DefaultValue(true)]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public bool ShowInLarge
        {
            // Renaming this key would break the text that ShowInMedium passes to its default
            // resolver.
            get { return base.GetPropertyValue<bool>("ShowInLarge"); }
            set { base.SetPropertyValue("ShowInLarge", value); }
        }
    }
}
