/*
 * Models one SDT variable element of a web panel design as a designer node. Attributes on the
 * class register the node kind and the controls, variables and methods generated for it, and each
 * of those is named by a template built from the node's InternalName. No editable setting is kept
 * in a field. Each property reads and writes through GetPropertyValue and SetPropertyValue under a
 * string key equal to its own name. Resolver attributes name other sources, such as
 * OnParentChange, BasedOn or a sibling property, for visibility and default values, so renaming a
 * property means updating every string that refers to it.
 */
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Codegen.Impl;
using Jalnora.SELDAZO.ObjectDesigner.Codegen;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Auxiliary;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef below pairs a logical name with a template in
	// which {InternalName} is replaced by this node's internal name. With Customer as
	// InternalName, the Variable control becomes SDTVar_Customer, the Label becomes
	// TextBlock_var_Customer, and LanviRaDynamicComboSetValues becomes 'Customer_SetValues' with
	// its quotes kept. The internal name itself is declared not visible, and captions come from
	// the SDT:Field caption spec.
	[NodeDefinition("SDTVariable", false, 
		@"LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), 
		CaptionProperties = @"SDT:Field",
					InternalNameDescription = "Name", InternalNameVisible = false
	)]

     [ControlDef("RightText", ControlType_Enum.Input, ControlVisibilityType_Enum.GeneratedAsReadOnly, @"{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Input, ControlVisibilityType_Enum.GeneratedAsReadOnly, @"{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("Variable", ControlType_Enum.Input, ControlVisibilityType_Enum.GeneratedAsReadOnly, @"SDTVar_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Input, ControlVisibilityType_Enum.GeneratedAsReadOnly, @"{InternalName}_var_LeftText", true)]
    [ControlDef("Label", ControlType_Enum.Input, ControlVisibilityType_Enum.GeneratedAsReadOnly, @"TextBlock_var_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Input, ControlVisibilityType_Enum.GeneratedAsReadOnly, @"TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Input, ControlVisibilityType_Enum.GeneratedAsReadOnly, @"{InternalName}_GridSettingsContainer", true)]
    [ControlDef("TableContainer", ControlType_Enum.Input, ControlVisibilityType_Enum.GeneratedAsReadOnly, @"Table_Container_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Input, ControlVisibilityType_Enum.GeneratedAsReadOnly, @"RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Input, ControlVisibilityType_Enum.GeneratedAsReadOnly, @"{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.GeneratedAsReadOnly, @"IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.GeneratedAsReadOnly, @"{InternalName}_DynamicComboValue", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.GeneratedAsReadOnly, @"{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.GeneratedAsReadOnly, @"{InternalName}_SourceDPItem", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.GeneratedAsReadOnly, @"{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.GeneratedAsReadOnly, @"GridKey_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.GeneratedAsReadOnly, @"SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.GeneratedAsReadOnly, @"S_{InternalName}", true)]

    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.AjaxCall, MethodVisibilityType_Enum.GeneratedAsReadOnly, "&{InternalName}.CreateItem", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.BeforeLevel, MethodVisibilityType_Enum.GeneratedAsReadOnly, @"'{InternalName}_SetValues'", true)]

    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
	{

        // Visibility comes from the OnParentChange and Readonly sources, and the default comes
        // from OnParentChange. DisplayFlat lists DatePicker among its own visibility sources, so
        // this property's name is also a key that another attribute depends on.
        [NodePropertyDefinition]
        [Category("Behaviour")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Readonly")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool DatePicker
        {
            // The getter and setter must use the same key, here DatePicker, or a value written
            // through one would not be read back by the other; a mistyped key is not caught at
            // compile time.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return GetPropertyValue<bool>("DatePicker"); }
            // The value is stored under the DatePicker key in the node's property storage rather
            // than in a field on this class.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { SetPropertyValue("DatePicker", value); }
        }

        // The visibility sources extend DatePicker's own two with DatePicker itself, tying this
        // flag to that setting. Unlike most properties here, it has a fixed DefaultValue of false
        // instead of a default-value resolver.
        [BaseDesignerNodeVisibleResolver("OnParentChange:Readonly:DatePicker")]
        [Category("Behaviour")]
        [DefaultValue(false)]
        [NodePropertyDefinition]
        public bool DisplayFlat
        {
            // Reads under the key DisplayFlat, which must match the setter below.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return GetPropertyValue<bool>("DisplayFlat"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { SetPropertyValue("DisplayFlat", value); }
        }

        // Marked BaseClassTypesEnum.Class, while the four theme properties that follow use
        // BaseClassTypesEnum.Description. All five take their default from OnParentChange.
        [BaseClassType(BaseClassTypesEnum.Class)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Description("Class")]
        [NodePropertyDefinition]
        [Category("Appearance")]
        public ClassType Theme
        {
            // Theme values travel as ClassType under the key Theme; the setter must use the same
            // key.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return GetPropertyValue<ClassType>("Theme"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { SetPropertyValue("Theme", value); }
        }

        // Visibility depends on OnParentChange together with the Description source.
        [BaseClassType(BaseClassTypesEnum.Description)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
        [Description("Description Class")]
        [NodePropertyDefinition]
        [Category("Appearance")]
        public ClassType DescriptionTheme
        {
            // Stored under DescriptionTheme, the same string as the property name.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return GetPropertyValue<ClassType>("DescriptionTheme"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { SetPropertyValue("DescriptionTheme", value); }
        }

        // Visibility depends on OnParentChange together with the Required source, and it shares
        // the Description base class type with the other text themes.
        [BaseClassType(BaseClassTypesEnum.Description)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Required")]
        [Category("Appearance")]
        [Description("Required Symbol Class")]
        [NodePropertyDefinition]
        public ClassType RequiredSymbolTheme
        {
            // Reads and writes under RequiredSymbolTheme; both accessors must keep this key.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return GetPropertyValue<ClassType>("RequiredSymbolTheme"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { SetPropertyValue("RequiredSymbolTheme", value); }
        }

        // The visibility source LeftText is the same string as the LeftText control declared on
        // the class, just as RightText below matches the RightText control.
        [BaseClassType(BaseClassTypesEnum.Description)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("LeftText")]
        [Category("Appearance")]
        [Description("Left Text Class")]
        [NodePropertyDefinition]
        public ClassType LeftTextTheme
        {
            // Stored under LeftTextTheme.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return GetPropertyValue<ClassType>("LeftTextTheme"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { SetPropertyValue("LeftTextTheme", value); }
        }

        // Visibility hangs on the RightText source only, with no OnParentChange part, mirroring
        // LeftTextTheme.
        [BaseClassType(BaseClassTypesEnum.Description)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("RightText")]
        [Category("Appearance")]
        [Description("Right Text Class")]
        [NodePropertyDefinition]
        public ClassType RightTextTheme
        {
            // Stored under RightTextTheme.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return GetPropertyValue<ClassType>("RightTextTheme"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { SetPropertyValue("RightTextTheme", value); }
        }

		// The default comes from BasedOn rather than from OnParentChange. Height and Width both
		// name AutoResize as their visibility source, so this flag controls whether they are
		// offered.
		[NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        public bool AutoResize
        {
            // The key AutoResize is also used by the Height and Width resolvers, so a rename has
            // to change all three strings.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return GetPropertyValue<bool>("AutoResize"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { SetPropertyValue("AutoResize", value); }
        }

        // A measure kept as text, not as a number, and checked by MeasureValidResolver. The
        // default comes from BasedOn, and visibility depends on AutoResize.
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        [Category("Appearance")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        public string Height
        {
            // Returns the stored string under the Height key as is, with no parsing here.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return GetPropertyValue<string>("Height"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { SetPropertyValue("Height", value); }
        }

        // Follows the same rules as Height: text validated by MeasureValidResolver, defaulted from
        // BasedOn, shown according to AutoResize.
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        [Category("Appearance")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        public string Width
        {
            // Returns the stored string under the Width key.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return GetPropertyValue<string>("Width"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { SetPropertyValue("Width", value); }
        }

        // Unlike the other breakpoint flags, this one takes its default from OnParentChange rather
        // than from a larger breakpoint.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Responsive Design")]
        [NodePropertyDefinition]
        public bool ShowInExtraSmall
        {
            // Stored under ShowInExtraSmall.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { SetPropertyValue("ShowInExtraSmall", value); }
        }

        // The default source is the ShowInMedium property, and ShowInMedium in turn names
        // ShowInLarge. This forms the chain Large to Medium to Small for defaults.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        [Category("Responsive Design")]
        [NodePropertyDefinition]
        public bool ShowInSmall
        {
            // Stored under ShowInSmall, the key the chain does not reference further.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return GetPropertyValue<bool>("ShowInSmall"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { SetPropertyValue("ShowInSmall", value); }
        }

        // The default source is ShowInLarge, and ShowInSmall names this property as its own
        // default source. Changing this key therefore breaks the chain for Small as well.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [Category("Responsive Design")]
        [NodePropertyDefinition]
        public bool ShowInMedium
        {
            // Stored under ShowInMedium, which the ShowInSmall default resolver also refers to by
            // name.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return GetPropertyValue<bool>("ShowInMedium"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { SetPropertyValue("ShowInMedium", value); }
        }

        // This is the only breakpoint flag with a fixed default, true, and it sits at the start of
        // the default chain used by ShowInMedium and, through it, ShowInSmall.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        [Category("Responsive Design")]
        [NodePropertyDefinition]
        public bool ShowInLarge
        {
            // Stored under ShowInLarge, the key ShowInMedium's default resolver refers to.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return GetPropertyValue<bool>("ShowInLarge"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { SetPropertyValue("ShowInLarge", value); }
        }
    }
}
