/*
 * Declares the designer-facing properties of the SDT variable node. Each property is a thin
 * wrapper whose getter and setter read and write a named value through GetPropertyValue and
 * SetPropertyValue, keyed by an entry name held in SDTVariableDefinitions.Props. AutoResize, Width
 * and Height instead delegate to shared property-definition instances. The attributes on each
 * property set its category and fixed default, and give the resolver keys that decide when it is
 * shown and how its default is computed. The class-level attributes register the icons, controls,
 * variables and methods the node contributes, and no fields are declared here.
 */
using Jalnora.Architecture.Common.Objects;
using System.ComponentModel;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.GeneratorCommon.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.Architecture.Common.Categories;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Images;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Helpers.Xml;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Web;
using Jalnora.SELDAZO.ObjectDesigner.Editor.ApplicationModel.Actions.Search;
using Jalnora.GXplorer.Common;
using Jalnora.Genexus.Common;
using Jalnora.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Class Declaration
    // Registers the node under the type name SDTVariable, with its internal name labelled Control
    // Name and shown right after the Field property. CaptionProperties and ImageProperties name
    // the properties the designer reads for the caption and the image. Every ControlDef,
    // VariableDef and MethodDef name template embeds the {InternalName} placeholder, so nodes with
    // different internal names, say A and B, get distinct generated names such as A_MatchCount and
    // B_MatchCount.
    [NodeDefinition("SDTVariable", false, "SDT", InternalNameVisible = true, InternalNameDescription = "Control Name", CaptionProperties = "Field", ImageProperties = "ElementRelativePosition:Visible:Required", ShowInternalNamePropertyAfter = "Field")]
    [IconDef("SDT")]
    [IconDef("SDTItemRequired")]
    [IconDef("SDTItemSameRow")]
    [IconDef("SDTItemSameRowRequired")]
    [IconDef("InvisibleSDTItem")]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.TempVar, "IsVisibleSDTVar_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.LiteralText_To_Right, ControlVisibilityType_Enum.None, "{InternalName}", true, new string[] { "SDTVar_{InternalName}" })]
    [ControlDef("Label", ControlType_Enum.LiteralText_To_Right, ControlVisibilityType_Enum.None, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.LiteralText_To_Right, ControlVisibilityType_Enum.None, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.LiteralText_To_Right, ControlVisibilityType_Enum.None, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RightText", ControlType_Enum.LiteralText_To_Right, ControlVisibilityType_Enum.None, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.LiteralText_To_Right, ControlVisibilityType_Enum.None, "{InternalName}_var_LeftText", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.LiteralText_To_Right, ControlVisibilityType_Enum.None, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.LiteralText_To_Right, ControlVisibilityType_Enum.None, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.LiteralText_To_Right, ControlVisibilityType_Enum.None, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("TableContainer", ControlType_Enum.LiteralText_To_Right, ControlVisibilityType_Enum.None, "Table_Container_{InternalName}", true)]
    [VariableDef("MatchCount", VariableVisibilityType_Enum.TempVar, "{InternalName}_MatchCount", true)]
    [VariableDef("Iterator", VariableVisibilityType_Enum.TempVar, "{InternalName}_Iterator", true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.TempVar, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.TempVar, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.TempVar, "{InternalName}_SourceDPItem", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.TempVar, "{InternalName}_DynamicComboCategoryValue", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Source, (MethodVisibilityType_Enum.None), "'{InternalName}_SetValues'", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, (MethodVisibilityType_Enum.None), "&{InternalName}.CreateItem", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.TempVar, "GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.TempVar, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.TempVar, "SelectionSummary_{InternalName}", true)]
    #endregion Class Declaration
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,
        IGridSDTVariableNode, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator,
        IVariablesDefinitionGenerator, IVariablesGenerator, IStandardGridDataColumn, IStandardGridColumn
    {
        #region Properties

        #region Behaviour

        /// <summary>
        /// The visibility resolver lists Required after OnParentChange, so whether this entry is
        /// offered depends on the Required property as well as on parent changes. Its default comes
        /// from the OnParentChange resolver rather than from a DefaultValue attribute.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange:Required")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Behaviour")]
        [BaseClassType(BaseClassTypesEnum.RadProgressManager)]
        [NodePropertyDefinition]
        public string RequiredSymbol
        {
            get
            {
                // The value is looked up by the name of its definition entry, so the getter and
                // setter must use the same entry to stay in step.
                return GetPropertyValue<string>(SDTVariableDefinitions.Props.SDTVariable_RequiredSymbol.Name);
            }
            set
            {
                SetPropertyValue(SDTVariableDefinitions.Props.SDTVariable_RequiredSymbol.Name, value);
            }
        }

        /// <summary>
        /// Visibility is resolved from Readonly alone, without the OnParentChange key most
        /// neighbouring properties carry, and its fixed default is false.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Readonly")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [Category("Behaviour")]
        public bool ReturnOnClick
        {
            get
            {
                return GetPropertyValue<bool>(SDTVariableDefinitions.Props.SDTVariable_ReturnOnClick.Name);
            }
            set
            {
                SetPropertyValue(SDTVariableDefinitions.Props.SDTVariable_ReturnOnClick.Name, value);
            }
        }

        /// <summary>
        /// Defaults to true and is shown depending on parent changes. SelectedByDefault names this
        /// property in its own visibility resolver, so its visibility depends on this value as
        /// well.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [Category("Behaviour")]
        [DefaultValue(true)]
        public bool AllowRuntimeColumnSelection
        {
            // Single-line accessors using the same keyed storage as the longer forms above.
            get { return GetPropertyValue<bool>(SDTVariableDefinitions.Props.SDTVariable_AllowRuntimeColumnSelection.Name); }
            set { SetPropertyValue(SDTVariableDefinitions.Props.SDTVariable_AllowRuntimeColumnSelection.Name, value); }
        }

        /// <summary>
        /// Also defaults to true, so with both flags left at their defaults, runtime selection is
        /// allowed and this entry starts as true.
        /// </summary>
        [DefaultValue(true)]
        [Category("Behaviour")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
        [NodePropertyDefinition]
        public bool SelectedByDefault
        {
            get { return GetPropertyValue<bool>(SDTVariableDefinitions.Props.SDTVariable_SelectedByDefault.Name); }
            set { SetPropertyValue(SDTVariableDefinitions.Props.SDTVariable_SelectedByDefault.Name, value); }
        }

        /// <summary>
        /// Has no fixed DefaultValue; its default comes from the OnParentChange resolver, and its
        /// visibility also depends on Readonly.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Readonly")]
        [NodePropertyDefinition]
        [Category("Behaviour")]
        public bool DatePicker
        {
            get
            {
                return GetPropertyValue<bool>(SDTVariableDefinitions.Props.SDTVariable_DatePicker.Name);
            }
            set
            {
                SetPropertyValue(SDTVariableDefinitions.Props.SDTVariable_DatePicker.Name, value);
            }
        }

        /// <summary>
        /// The visibility resolver chains OnParentChange, Readonly and DatePicker, so whether this
        /// flag is offered follows the DatePicker value above. Its fixed default is false.
        /// </summary>
        [DefaultValue(false)]
        [Category("Behaviour")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Readonly:DatePicker")]
        [NodePropertyDefinition]
        public bool DisplayFlat
        {
            get
            {
                return GetPropertyValue<bool>(SDTVariableDefinitions.Props.SDTVariable_DisplayFlat.Name);
            }
            set
            {
                SetPropertyValue(SDTVariableDefinitions.Props.SDTVariable_DisplayFlat.Name, value);
            }
        }
        #endregion Behaviour

        #region Appearance

        /// <summary>
        /// This is the only class property here tagged with the DIVTableRow base class; the others
        /// use RadProgressManager. It has no visibility resolver, and its default is resolved on
        /// parent change.
        /// </summary>
        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseClassType(BaseClassTypesEnum.DIVTableRow)]
        [Description("Class")]
        public ClassType Theme
        {
            get
            {
                return GetPropertyValue<ClassType>(SDTVariableDefinitions.Props.SDTVariable_Theme.Name);
            }
            set
            {
                SetPropertyValue(SDTVariableDefinitions.Props.SDTVariable_Theme.Name, value);
            }
        }

        /// <summary>
        /// The resolver key ties visibility to a Description property alongside parent changes. The
        /// ClassType value is stored under the DescriptionTheme entry.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseClassType(BaseClassTypesEnum.RadProgressManager)]
        [Description("Description Class")]
        public ClassType DescriptionTheme
        {
            get
            {
                return GetPropertyValue<ClassType>(SDTVariableDefinitions.Props.SDTVariable_DescriptionTheme.Name);
            }
            set
            {
                SetPropertyValue(SDTVariableDefinitions.Props.SDTVariable_DescriptionTheme.Name, value);
            }
        }

        /// <summary>
        /// Shares the OnParentChange:Required resolver with RequiredSymbol, so the symbol text and
        /// its class follow the same visibility rule.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Required")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseClassType(BaseClassTypesEnum.RadProgressManager)]
        [Description("Required Symbol Class")]
        public ClassType RequiredSymbolTheme
        {
            get
            {
                return GetPropertyValue<ClassType>(SDTVariableDefinitions.Props.SDTVariable_RequiredSymbolTheme.Name);
            }
            set
            {
                SetPropertyValue(SDTVariableDefinitions.Props.SDTVariable_RequiredSymbolTheme.Name, value);
            }
        }

        /// <summary>
        /// Unlike most class properties, its visibility resolver is LeftText alone, without
        /// OnParentChange. The class also registers a LeftText control named
        /// {InternalName}_var_LeftText.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("LeftText")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseClassType(BaseClassTypesEnum.RadProgressManager)]
        [Description("Left Text Class")]
        public ClassType LeftTextTheme
        {
            get
            {
                return GetPropertyValue<ClassType>(SDTVariableDefinitions.Props.SDTVariable_LeftTextTheme.Name);
            }
            set
            {
                SetPropertyValue(SDTVariableDefinitions.Props.SDTVariable_LeftTextTheme.Name, value);
            }
        }

        /// <summary>
        /// Mirrors LeftTextTheme: visibility is keyed on RightText, and storage uses the
        /// RightTextTheme entry.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("RightText")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseClassType(BaseClassTypesEnum.RadProgressManager)]
        [Description("Right Text Class")]
        public ClassType RightTextTheme
        {
            get
            {
                return GetPropertyValue<ClassType>(SDTVariableDefinitions.Props.SDTVariable_RightTextTheme.Name);
            }
            set
            {
                SetPropertyValue(SDTVariableDefinitions.Props.SDTVariable_RightTextTheme.Name, value);
            }
        }
         #endregion Appearance

        #region Layout
        /// <summary>
        /// Storage goes through the shared AutoResizeProperty instance rather than a Props entry,
        /// and the attribute names that same type as the definition, so metadata and storage come
        /// from one object.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(AutoResizeProperty))]
        public bool AutoResize
        {
            get
            {
                // The node passes itself so the shared instance reads the value belonging to this
                // node.
                return AutoResizeProperty.Instance.GetValue(this);
            }
            set
            {
                AutoResizeProperty.Instance.SetValue(this, value);
            }
        }

        /// <summary>
        /// Carries no attributes here; reads and writes pass through the WidthProperty instance
        /// with this node as the target. The value is a plain string, so which formats or empty
        /// values are accepted is up to that definition.
        /// </summary>
        public string Width 
        {
            get
            {
                return WidthProperty.Instance.GetValue(this);
            }
            set
            {
                WidthProperty.Instance.SetValue(this, value);
            }
        }

        /// <summary>
        /// Works like Width, going through the HeightProperty instance with this node as the
        /// target.
        /// </summary>
        public string Height
        {
            get
            {
                return HeightProperty.Instance.GetValue(this);
            }
            set
            {
                HeightProperty.Instance.SetValue(this, value);
            }
        }
        #endregion Layout

        #region Responsive Design

        /// <summary>
        /// Its default is resolved on parent change, not from ShowInSmall, so it sits outside the
        /// chain that the next three properties form.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Responsive Design")]
        [NodePropertyDefinition]
        public bool ShowInExtraSmall
        {
            get
            {
                return GetPropertyValue<bool>(SDTVariableDefinitions.Props.SDTVariable_ShowInExtraSmall.Name);
            }
            set
            {
                SetPropertyValue(SDTVariableDefinitions.Props.SDTVariable_ShowInExtraSmall.Name, value);
            }
        }

        /// <summary>
        /// The default resolver names ShowInMedium, whose resolver in turn names ShowInLarge, which
        /// has a fixed default of true. With nothing set, the chain traces Large as true, then
        /// Medium from Large, then Small from Medium.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Responsive Design")]
        [NodePropertyDefinition]
        public bool ShowInSmall
        {
            get
            {
                return GetPropertyValue<bool>(SDTVariableDefinitions.Props.SDTVariable_ShowInSmall.Name);
            }
            set
            {
                SetPropertyValue(SDTVariableDefinitions.Props.SDTVariable_ShowInSmall.Name, value);
            }
        }

        /// <summary>
        /// Middle link of the size chain: it takes its default from ShowInLarge and is in turn the
        /// source named by ShowInSmall.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Responsive Design")]
        [NodePropertyDefinition]
        public bool ShowInMedium
        {
            get
            {
                return GetPropertyValue<bool>(SDTVariableDefinitions.Props.SDTVariable_ShowInMedium.Name);
            }
            set
            {
                SetPropertyValue(SDTVariableDefinitions.Props.SDTVariable_ShowInMedium.Name, value);
            }
        }

        /// <summary>
        /// End of the size chain and the only responsive flag here with a fixed DefaultValue, true,
        /// and no default resolver.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Responsive Design")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool ShowInLarge
        {
            get
            {
                return GetPropertyValue<bool>(SDTVariableDefinitions.Props.SDTVariable_ShowInLarge.Name);
            }
            set
            {
                SetPropertyValue(SDTVariableDefinitions.Props.SDTVariable_ShowInLarge.Name, value);
            }
        }
        #endregion Responsive Design
        #endregion Properties


    }
}
