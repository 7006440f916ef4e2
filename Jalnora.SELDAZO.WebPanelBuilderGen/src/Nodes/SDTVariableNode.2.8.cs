/*
 * Declares a designer node for a structured data type (SDT) variable field. Its settings are
 * properties with no backing fields: each one reads and writes a shared per-node store through
 * GetPropertyValue and SetPropertyValue, keyed by a string equal to the property name. Class-level
 * attributes register the runtime variables, web controls, icons and methods tied to the node,
 * each with a name template carrying {InternalName}. Property-level attributes sort the settings
 * into Form, Behaviour, Appearance and Responsive Design categories. They also attach visibility
 * and default-value resolvers whose arguments are colon-separated tokens, such as OnParentChange,
 * or names of sibling properties.
 */
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UI.TypeEditors.Editors;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generation;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework.Services;
using System.Drawing.Design;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeGeneration;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Generators;
using Artech.GXplorer.Common.ControlSelector;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Generation;
using Artech.Architecture.Common.Events;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every variable, control and method template embeds {InternalName}, and the text around it
    // differs from entry to entry, so the templates only stay distinct if each one keeps the
    // placeholder. The two MethodDef entries are the only ones that wrap it, one in single quotes
    // for the event type and one after an ampersand with .CreateItem for the external type.
    // ImageProperties lists Required, which is also a property name below.
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType.Runtime, "IsVisibleSDTVar_{InternalName}")]
	[VariableDef("GridKeySDT", VariableVisibilityType.Runtime, "GridKey_{InternalName}")]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType.Runtime, "{InternalName}_DynamicComboCategoryValue")]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType.Runtime, "{InternalName}_SourceDPItem")]
	[VariableDef("MatchCount", VariableVisibilityType.Runtime, "{InternalName}_MatchCount")]
	[VariableDef("Iterator", VariableVisibilityType.Runtime, "{InternalName}_Iterator")]
	[VariableDef("RowSelectionVariable", VariableVisibilityType.Runtime, "S_{InternalName}")]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType.Runtime, "{InternalName}_DynamicComboValues")]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType.Runtime, "{InternalName}_DynamicComboValue")]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType.Runtime, "SelectionSummary_{InternalName}")]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), CaptionProperties = "SDT:Field", InternalNameDescription = "Name",
		ImageProperties = "ElementRelativePosition:Visible:Required", InternalNameVisible = false)]
	[ControlDef("Variable", ControlType.Web, ControlVisibilityType.Always, "SDTVar_{InternalName}")]
	[ControlDef("Label", ControlType.Web, ControlVisibilityType.Always, "TextBlock_var_{InternalName}")]
	[ControlDef("RunTimeSelectorTextBlock", ControlType.Web, ControlVisibilityType.Always, "RunTimeSelector_TextBlock_{InternalName}")]
	[ControlDef("RequiredTextBlock", ControlType.Web, ControlVisibilityType.Always, "TextBlock_var_Required_{InternalName}")]
	[ControlDef("LeftText", ControlType.Web, ControlVisibilityType.Always, "{InternalName}_var_LeftText")]
	[ControlDef("RightText", ControlType.Web, ControlVisibilityType.Always, "{InternalName}_var_RightText")]
	[ControlDef("ContextHelpImage", ControlType.Web, ControlVisibilityType.Always, "{InternalName}_var_ContextHelpImage")]
	[ControlDef("TableContainer", ControlType.Web, ControlVisibilityType.Always, "Table_Container_{InternalName}")]
	[ControlDef("GridSettingsContainer", ControlType.Web, ControlVisibilityType.Always, "{InternalName}_GridSettingsContainer")]
	[ControlDef("ColumnsFilterSection", ControlType.Web, ControlVisibilityType.Always, "{InternalName}_ColumnsFilterSection")]
    [IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType.Event, MethodVisibilityType.Runtime, "'{InternalName}_SetValues'")]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType.External, MethodVisibilityType.Runtime, "&{InternalName}.CreateItem")]
	public class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IVariablesGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IGridItem, IStandardGridDataColumn, IStandardGridColumn, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		// Visibility is tied to the OnParentChange token only, and no DefaultValue is declared.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public ConditionalThemeClasses ConditionalCellClasses
		{
			// The key string must match the one the setter writes, because the getter casts
			// whatever the store holds under that key.
			get { return (ConditionalThemeClasses)GetPropertyValue("ConditionalCellClasses"); }
			set { SetPropertyValue("ConditionalCellClasses", value); }
		}

		// Casting to bool unboxes the stored value, so the store must hold a bool under Required.
		// A null there would throw rather than read as false. The name Required recurs in the
		// visibility tokens of RequiredSymbol and RequiredSymbolTheme and in ImageProperties on
		// the class, so renaming it means updating those strings too.
		[DefaultValue(false)]
		[NodePropertyDefinition]
		[Category("Behaviour")]
		[BaseDesignerNodeVisibleResolver("Visible:Readonly")]
		public bool Required
		{
			get { return (bool)GetPropertyValue("Required"); }
			set { SetPropertyValue("Required", value); }
		} 

        // No fixed default is declared, because the default comes from the OnParentChange
        // resolver. Its visibility lists both OnParentChange and the Required property.
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Required")]
        [Category("Behaviour")]
        [BaseClassType(BaseClassTypesEnum.SDT)]
        public string RequiredSymbol
        {
            get { return (string)GetPropertyValue("RequiredSymbol"); }
            set { SetPropertyValue("RequiredSymbol", value); }
        }

		// Defaults to false, and its visibility resolver lists only the Readonly token.
		[Category("Behaviour")]                    
		[NodePropertyDefinition]		
		[DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Readonly")]
		public bool ReturnOnClick
		{
			get { return (bool)GetPropertyValue("ReturnOnClick"); }
			set { SetPropertyValue("ReturnOnClick", value); }
		}

		// Both this property and SelectedByDefault default to true. SelectedByDefault names this
		// property among its visibility tokens, so the pair must be renamed together.
		[Category("Behaviour")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool AllowRuntimeColumnSelection
		{
			get { return (bool)GetPropertyValue("AllowRuntimeColumnSelection"); }
			set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
		}

		// Visibility combines OnParentChange with AllowRuntimeColumnSelection, the property above.
		[Category("Behaviour")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
		public bool SelectedByDefault
		{
			get { return (bool)GetPropertyValue("SelectedByDefault"); }
			set { SetPropertyValue("SelectedByDefault", value); }
		}

		// No DefaultValue attribute is declared, so the value comes from the OnParentChange
		// resolver. DisplayFlat lists this property's name in its visibility tokens.
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Readonly")]
		[Category("Behaviour")]		
		public bool DatePicker
		{
			get { return (bool)GetPropertyValue("DatePicker"); }
			set { SetPropertyValue("DatePicker", value); }
		}

		// Visibility chains three tokens: OnParentChange, Readonly and the DatePicker property
		// above. Defaults to false.
		[Category("Behaviour")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Readonly:DatePicker")]
		public bool DisplayFlat
		{
			get { return (bool)GetPropertyValue("DisplayFlat"); }
			set { SetPropertyValue("DisplayFlat", value); }
		}                

		// This is the only ClassType property here marked BaseClassTypesEnum.Web; the other four
		// use SDT.
		[Description("Class")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseClassType(BaseClassTypesEnum.Web)]
		public ClassType Theme
		{
			get { return (ClassType)GetPropertyValue("Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		// Visibility depends on OnParentChange and a Description token. The default comes from the
		// OnParentChange resolver.
		[Description("Description Class")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
		[BaseClassType(BaseClassTypesEnum.SDT)]
		public ClassType DescriptionTheme
		{
			get { return (ClassType)GetPropertyValue("DescriptionTheme"); }
			set { SetPropertyValue("DescriptionTheme", value); }
		}

		// Shares the OnParentChange:Required visibility tokens with RequiredSymbol, so both are
		// gated by the same conditions.
		[Description("Required Symbol Class")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Required")]
		[BaseClassType(BaseClassTypesEnum.SDT)]
		public ClassType RequiredSymbolTheme
		{
			get { return (ClassType)GetPropertyValue("RequiredSymbolTheme"); }
			set { SetPropertyValue("RequiredSymbolTheme", value); }
		}        

		// The visibility token LeftText is the same string as the LeftText ControlDef name on the
		// class.
		[Description("Left Text Class")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("LeftText")]
		[BaseClassType(BaseClassTypesEnum.SDT)]
		public ClassType LeftTextTheme
		{
			get { return (ClassType)GetPropertyValue("LeftTextTheme"); }
			set { SetPropertyValue("LeftTextTheme", value); }
		}

		// Mirrors LeftTextTheme, with the RightText token and the RightText ControlDef name.
		[Description("Right Text Class")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("RightText")]
		[BaseClassType(BaseClassTypesEnum.SDT)]
		public ClassType RightTextTheme
		{
			get { return (ClassType)GetPropertyValue("RightTextTheme"); }
			set { SetPropertyValue("RightTextTheme", value); }
		}
		
		// The default comes from a BasedOn resolver rather than OnParentChange. Width and Height
		// both list AutoResize in their visibility tokens.
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		public bool AutoResize
		{
			get { return (bool)GetPropertyValue("AutoResize"); }
			set { SetPropertyValue("AutoResize", value); }
		}

		// Held as a string and checked by MeasureValidResolver, as given through
		// NodePropertyDefinition. The string cast passes a null stored value through unchanged.
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		public string Width
		{
			get { return (string)GetPropertyValue("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		// Uses the same BasedOn default, MeasureValidResolver check and AutoResize visibility as
		// Width.
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		public string Height
		{
			get { return (string)GetPropertyValue("Height"); }
			set { SetPropertyValue("Height", value); }
		}
        
		// The four ShowIn properties all list OnParentChange for visibility. Only this one takes
		// its default from OnParentChange.
		[Category("Responsive Design")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool ShowInExtraSmall
		{
			get { return (bool)GetPropertyValue("ShowInExtraSmall"); }
			set { SetPropertyValue("ShowInExtraSmall", value); }
		}

		// Names ShowInMedium as its default resolver argument. This forms the chain Small → Medium
		// → Large, which ends at ShowInLarge's fixed default.
		[Category("Responsive Design")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		public bool ShowInSmall
		{
			get { return (bool)GetPropertyValue("ShowInSmall"); }
			set { SetPropertyValue("ShowInSmall", value); }
		}

		// Names ShowInLarge as its default resolver argument. This makes Medium the middle link
		// between Small and Large.
		[Category("Responsive Design")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		public bool ShowInMedium
		{
			get { return (bool)GetPropertyValue("ShowInMedium"); }
			set { SetPropertyValue("ShowInMedium", value); }
		}

		// The only ShowIn property with a fixed default, DefaultValue(true). It anchors the chain
		// that ShowInMedium and then ShowInSmall point to.
		[Category("Responsive Design")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInLarge
		{
			get { return (bool)GetPropertyValue("ShowInLarge"); }
			set { SetPropertyValue("ShowInLarge", value); }
		}
	}
}
