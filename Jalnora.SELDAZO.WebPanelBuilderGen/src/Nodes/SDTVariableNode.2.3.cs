/*
 * Declares a designer node for an SDT variable placed on a generated web panel. Class-level
 * attributes register its icons and the variables, controls and methods it contributes, each named
 * from a template over the node's InternalName. The implemented interfaces hook the node into
 * form, grid, variable and method generation. Every property reads and writes its value through
 * GetPropertyValue and SetPropertyValue under a string key. Resolver attributes name other
 * properties, or OnParentChange, as the inputs for a property's default or visibility, which
 * chains flags such as Required, DatePicker, AutoResize and the ShowIn series together.
 */
#pragma warning disable 109

using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Artech.Common.Framework.Properties;
using Artech.Common.Helpers;
using Artech.Core.UI.Search;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Data;
using BaseTypes = Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each IconDef pairs a key with a "type, resource" locator read from LanviRa.Resources.Icons.
	// The item icon keys line up with the ElementRelativePosition, Visible and Required properties
	// that ImageProperties lists below. In the variable, control and method templates,
	// {InternalName} takes the node's name: for Customer, the Variable control becomes
	// SDTVar_Customer, SetValues becomes the quoted 'Customer_SetValues', and CreateItem becomes
	// &Customer.CreateItem.
	[IconDef("SDT",                        "LanviRa.Resources.Icons, SDT",                        typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRow",             "LanviRa.Resources.Icons, SDTItemSameRow",             typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRowRequired",     "LanviRa.Resources.Icons, SDTItemSameRowRequired",     typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemRequired",            "LanviRa.Resources.Icons, SDTItemRequired",            typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleSDTItem",           "LanviRa.Resources.Icons, InvisibleSDTItem",           typeof(LanviRa.Resources.Icons))]

    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),InternalNameVisible= false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")] 

	#region Variables and controls
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.External, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.External, "GridKey_{InternalName}", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.External, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.External, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.External, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.External, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.External, "SelectionSummary_{InternalName}", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.External, "{InternalName}_SourceDPItem", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.External, "{InternalName}_Iterator", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.External, "{InternalName}_MatchCount", true)]
	[ControlDef("Variable",                ControlType_Enum.External, ControlVisibilityType_Enum.External, "SDTVar_{InternalName}",                     true)]
	[ControlDef("TableContainer", ControlType_Enum.External, ControlVisibilityType_Enum.External, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer",  ControlType_Enum.External, ControlVisibilityType_Enum.External, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection",   ControlType_Enum.External, ControlVisibilityType_Enum.External, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("Label",                   ControlType_Enum.External, ControlVisibilityType_Enum.External, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RequiredTextBlock",       ControlType_Enum.External, ControlVisibilityType_Enum.External, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ContextHelpImage",        ControlType_Enum.External, ControlVisibilityType_Enum.External, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectorTextBlock",ControlType_Enum.External, ControlVisibilityType_Enum.External, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("LeftText",                ControlType_Enum.External, ControlVisibilityType_Enum.External, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText",               ControlType_Enum.External, ControlVisibilityType_Enum.External, "{InternalName}_var_RightText", true)]
	#endregion

	#region Method
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.External, MethodVisibilityType_Enum.External, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Internal, MethodVisibilityType_Enum.External, "&{InternalName}.CreateItem", true)]
	#endregion

	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator,
	IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator,
	IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
        #region Grid Properties
		// The only visibility input is OnParentChange, and no DefaultValue is declared, so a new
		// node starts with whatever the store yields for an unset key.
		[NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Form")]
        public ConditionalThemeClasses ConditionalCellClasses 
        { 
            // The key string must equal the property name exactly, and the getter and setter must
            // use the same key. A mismatch would read or write a different slot, with no error
            // raised.
            get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses"); } 
            set { SetPropertyValue("ConditionalCellClasses", value); } 
        }
		#endregion

		#region Variable & Control
		// DefaultValue from System.ComponentModel is designer metadata and does not assign the
		// value. Visible and Readonly are the visibility inputs here, and Required in turn feeds
		// the visibility of RequiredSymbol and RequiredSymbolTheme and the node's image.
		[NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Visible:Readonly")]
        [DefaultValue(false)]
        [Category("Behaviour")]
        public Boolean Required 
        { 
            get { return GetPropertyValue<Boolean>("Required"); } 
            set { SetPropertyValue("Required", value); } 
        }

        // Visibility needs both OnParentChange and Required. The default comes from a resolver
        // rather than a constant, so the symbol text can differ by parent.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Required")]
        [BaseClassTypeAttribute(BaseClassTypesEnum.TextBlock)]
        [Category("Behaviour")]
        public String RequiredSymbol 
        { 
            get { return GetPropertyValue<String>("RequiredSymbol"); } 
            set { SetPropertyValue("RequiredSymbol", value); } 
        }

        // Readonly is the only visibility input, and the flag defaults to false.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Readonly")]
        [DefaultValue(false)]
        [Category("Behaviour")]
        public bool ReturnOnClick 
        { 
            get { return GetPropertyValue<bool>("ReturnOnClick"); } 
            set { SetPropertyValue("ReturnOnClick", value); } 
        }

		// SelectedByDefault names this flag as a visibility input. Both flags declare true as
		// their default.
		[NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        [Category("Behaviour")]
        public bool AllowRuntimeColumnSelection 
        { 
            get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); } 
            set { SetPropertyValue("AllowRuntimeColumnSelection", value); } 
        }

        // Visibility depends on OnParentChange and on AllowRuntimeColumnSelection above, so this
        // setting sits under that flag.
        [NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
        [DefaultValue(true)]
        [Category("Behaviour")]
        public bool SelectedByDefault 
        { 
            get { return GetPropertyValue<bool>("SelectedByDefault"); } 
            set { SetPropertyValue("SelectedByDefault", value); } 
        }

		// No constant default is declared; the value resolves from the parent. Readonly joins
		// OnParentChange as a visibility input.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Readonly")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Behaviour")]
        public bool DatePicker
        {
            get { return GetPropertyValue<bool>("DatePicker"); }
            set { SetPropertyValue("DatePicker", value); }
        }

        // Visibility has three inputs: OnParentChange, Readonly and DatePicker. DatePicker itself
        // has no constant default, so whether this flag shows can change with the parent.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Readonly:DatePicker")]
        [DefaultValue(false)]
        [Category("Behaviour")]
        public bool DisplayFlat
        { 
            get { return GetPropertyValue<bool>("DisplayFlat"); } 
            set { SetPropertyValue("DisplayFlat", value); } 
        }

        // The main class uses the VariablePrimary base class kind, while the description, required
        // symbol and side-text classes below all use TextBlock.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Appearance")]
        [Description("Class")]
        [BaseClassTypeAttribute(BaseClassTypesEnum.VariablePrimary)]
        public ClassType Theme 
        { 
            get { return GetPropertyValue<ClassType>("Theme"); } 
            set { SetPropertyValue("Theme", value); } 
        }

		// Visibility names Description alongside OnParentChange, and the default comes from the
		// parent.
		[NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
        [Category("Appearance")]
        [Description("Description Class")]
        [BaseClassTypeAttribute(BaseClassTypesEnum.TextBlock)]
        public ClassType DescriptionTheme 
        { 
            get { return GetPropertyValue<ClassType>("DescriptionTheme"); } 
            set { SetPropertyValue("DescriptionTheme", value); } 
        }

        // Visibility follows the same OnParentChange and Required pair as RequiredSymbol, so the
        // symbol and its class appear together.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Required")]
        [BaseClassTypeAttribute(BaseClassTypesEnum.TextBlock)]
        [Category("Appearance")]
        [Description("Required Symbol Class")]
		public ClassType RequiredSymbolTheme 
        { 
            get { return GetPropertyValue<ClassType>("RequiredSymbolTheme"); } 
            set { SetPropertyValue("RequiredSymbolTheme", value); } 
        }

        // Visibility is keyed on LeftText, which shares its name with the LeftText control
        // template {InternalName}_var_LeftText.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("LeftText")]
        [Category("Appearance")]
        [BaseClassTypeAttribute(BaseClassTypesEnum.TextBlock)]
        [Description("Left Text Class")]
		public ClassType LeftTextTheme 
        { 
            get { return GetPropertyValue<ClassType>("LeftTextTheme"); } 
            set { SetPropertyValue("LeftTextTheme", value); } 
        }

        // This mirrors LeftTextTheme, keyed on RightText instead.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("RightText")]
        [Category("Appearance")]
        [BaseClassTypeAttribute(BaseClassTypesEnum.TextBlock)]
        [Description("Right Text Class")]
        public ClassType RightTextTheme 
        { 
            get { return GetPropertyValue<ClassType>("RightTextTheme"); } 
            set { SetPropertyValue("RightTextTheme", value); } 
        }

        // The default comes from the BasedOn resolver rather than from the parent.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        [Category("Appearance")]
        public bool AutoResize 
        { 
            get { return GetPropertyValue<bool>("AutoResize"); } 
            set { SetPropertyValue("AutoResize", value); } 
        }

        // MeasureValidResolver checks entered values, and AutoResize is the visibility input.
        // BasedOn supplies the default, as it does for AutoResize.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
        [Category("Appearance")]
        public String Width 
        { 
            get { return GetPropertyValue<String>("Width"); } 
            set { SetPropertyValue("Width", value); } 
        }

        // Height follows the same rules as Width: measure validation, visibility tied to
        // AutoResize, and a default resolved from BasedOn.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
        [Category("Appearance")]
        public String Height 
        { 
            get { return GetPropertyValue<String>("Height"); } 
            set { SetPropertyValue("Height", value); } 
        }

		#endregion

		#region Responsive Design
		// This is the only ShowIn flag whose default resolves from the parent rather than from the
		// next size up.
		[NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Responsive Design")]
        public Boolean ShowInExtraSmall 
        { 
            get { return GetPropertyValue<Boolean>("ShowInExtraSmall"); } 
            set { SetPropertyValue("ShowInExtraSmall", value); } 
        }

        // The default resolver names ShowInMedium, which in turn names ShowInLarge. With
        // ShowInLarge at its declared default of true, both Medium and Small trace back to true
        // unless someone sets them.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        [Category("Responsive Design")]
        public Boolean ShowInSmall 
        { 
            get { return GetPropertyValue<Boolean>("ShowInSmall"); } 
            set { SetPropertyValue("ShowInSmall", value); } 
        }

        // This is the middle link of the size chain: its default comes from ShowInLarge and feeds
        // ShowInSmall.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [Category("Responsive Design")]
        public Boolean ShowInMedium 
        { 
            get { return GetPropertyValue<Boolean>("ShowInMedium"); } 
            set { SetPropertyValue("ShowInMedium", value); } 
        }

        // This is the top of the chain, with a constant default of true and no default resolver.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        [Category("Responsive Design")]
        public Boolean ShowInLarge 
        { 
            get { return GetPropertyValue<Boolean>("ShowInLarge"); } 
            set { SetPropertyValue("ShowInLarge", value); } 
        }

		#endregion
	}
}
