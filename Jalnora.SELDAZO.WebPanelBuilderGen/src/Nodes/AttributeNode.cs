/*
 * Binds one KB attribute to a web panel designer element that sits either in a grid's columns
 * (parent GridColumnsNode) or in an attributes section, and nearly every member branches on that
 * placement. The property grid relies on GetDefaultValue and IsVisibleProperty to fill defaults
 * and to show or hide properties, and InternalValidateData blocks invalid placements and control
 * types. Generation then reads the same properties to build form markup (GetWebForm for the
 * classic form, GetAbstractWebForm for the responsive one), to declare the variables the node
 * needs (GetVariables) and to append generated event code lines for initialization, column
 * classes, visibility and pills. Setting the Attribute property renames the node after the chosen
 * attribute.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.CustomTypes;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Artech.Genexus.Common.Properties;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
    using Jalnora.SELDAZO.Common.ControlInfoHelpers;
    using Jalnora.SELDAZO.Common.Report;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
    using Artech.Architecture.Common.Objects;
    using Artech.Udm.Framework;
    using Artech.Common.Diagnostics;
    using LanviRa.Utils;
    using LanviRa.Utils.PropertiesDefinition;
    using LanviRa.Resources;
    using Artech.Common.Collections;
    using Artech.Common.Properties;
    using Artech.Common.Helpers.Language;
    using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
    using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.Pills;
    using Jalnora.SELDAZO.Common.Types;
    using ElementRelativePositionEnum = Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum;
    using ConditionalPills = Jalnora.SELDAZO.Common.PropertyDefinitions.Pills.ConditionalPills;
    using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;
    using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;
    using OutputError = Artech.Common.Diagnostics.OutputError;
    using Messages = LanviRa.Resources.Messages;
    using TransactionAttribute = Artech.Genexus.Common.Parts.TransactionAttribute;
    using EDBTypeHelper = Jalnora.SELDAZO.Common.Helpers.EDBTypeHelper;
    using WebFormHelper = Jalnora.SELDAZO.WebPanelBuilderGen.WebFormHelper;

    /// <summary>
    /// NodeDefinitionAttribute properties:
    ///     Name: Display name.
    ///     ImageProperties: In the format: [General content]:[Additional 1 content]:[Additional 2 content]...:[Additional 4 content]
    ///         General content:
    ///             -no content: No image is displayed
    ///             -Any property name: The property will be used as latin-1 character to display. e.g: BackColor
    ///             -#<character to display>: The character will be displayed. e.g: #?
    ///         Additional content:
    ///             Any property name
    ///     CaptionProperties: Constant text or text composed with property values; E.g: "Captiontext" or "Prop1 - Prop2"
    ///     InternalNameMask: Hardcoded name. If it's not specified takes the form {typeName}_{nextsequencenumber}. E.g: Attribute_1
    ///     InternalNameVisible: Determines if the InternalName property is visible. Default value: True.
    ///     InternalNameReadonly: Determines if the InternalName property is readonly or editable. Default value: False.
    /// </summary>
    [NodeDefinitionAttribute("Attribute", false, "Attribute", InternalNameVisible = true, InternalNameReadonly = true,
        CaptionProperties = "Attribute",
        ImageProperties = "ElementRelativePosition: Visible:Required")]
    [ChildDefinitionAttribute(typeof(ControlInfoNode), false, true)]
    [ChildDefinitionAttribute(typeof(PopOverNode), false, true)]
    [MethodDefAttribute(EventsId.LoadPills, MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "'{InternalName}_" + EventsId.LoadPills + "'", true, MayBeDefinedByUser = true)]
    [VariableDefAttribute(VariablesInternalId.GridKey, VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
    [VariableDefAttribute(VariablesInternalId.IsVisibleVariable, VariableVisibilityType_Enum.Private, "IsVisible_{InternalName}", true)]
    [VariableDefAttribute(VariablesInternalId.AggregationVariable, VariableVisibilityType_Enum.Private, "Aggregation_{InternalName}", true)]
    [VariableDefAttribute(VariablesInternalId.AggregationsCollectionVariable, VariableVisibilityType_Enum.Private, "Aggregations_{InternalName}", true)]
    [VariableDefAttribute(VariablesInternalId.RowSelectionVariable, VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
    [VariableDefAttribute(VariablesInternalId.SelectionSummaryVariable, VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
    [VariableDefAttribute("PillColumnVariableName", VariableVisibilityType_Enum.Private, "PillColumn_{InternalName}", true)]
    [VariableDefAttribute("PillVariableName", VariableVisibilityType_Enum.Private, "Pill_{InternalName}", true)]
    [VariableDefAttribute("PillCollectionVariableName", VariableVisibilityType_Enum.Private, "PillCollection_{InternalName}", true)]
    [ControlDefAttribute(ControlsId.Label, ControlType_Enum.UserDefined, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
    [ControlDefAttribute(ControlsId.LeftText, ControlType_Enum.UserDefined, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
    [ControlDefAttribute(ControlsId.RightText, ControlType_Enum.UserDefined, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
    [ControlDefAttribute(ControlsId.RequiredTextBlock, ControlType_Enum.UserDefined, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDefAttribute(ControlsId.TableContainer, ControlType_Enum.UserDefined, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
    [ControlDefAttribute(ControlsId.RunTimeSelectionTextBlock, ControlType_Enum.UserDefined, ControlVisibilityType_Enum.Private, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDefAttribute(ControlsId.ColumnsFilterSection, ControlType_Enum.UserDefined, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDefAttribute(ControlsId.GridSettingsContainer, ControlType_Enum.UserDefined, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
    [ControlDefAttribute(ControlsId.ContextHelpImage, ControlType_Enum.UserDefined, ControlVisibilityType_Enum.Private, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDefAttribute(ControlsId.PillsUserControl, ControlType_Enum.UserDefined, ControlVisibilityType_Enum.Private, "{InternalName}_Pills", true)]
    [IconDef("NoSkipAtt")]
    [IconDef("InvisibleAtt")]
    public class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesDefinitionGenerator, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn, IDataItem, IDataItemWithPills, IMethodsGenerator
    {
        // Each constant is the id of one ControlDefAttribute on the class; GetControlNameFromId is
        // called with these ids, so a constant and its attribute must stay identical or the lookup
        // no longer finds the control's name mask.
        internal static class ControlsId
        {
            public const string Label = "Label";
            public const string LeftText = "LeftText";
            public const string RightText = "RightText";
            public const string RequiredTextBlock = "RequiredTextBlock";
            public const string TableContainer = "TableContainer";
            public const string RunTimeSelectionTextBlock = "RunTimeSelectionTextBlock";
            public const string ColumnsFilterSection = "ColumnsFilterSection";
            public const string GridSettingsContainer = "GridSettingsContainer";
            public const string ContextHelpImage = "ContextHelpImage";
            public const string PillsUserControl = "PillsUserControl";
        }


        // LoadPills ties together three places: the MethodDefAttribute on the class, the
        // BaseDesignerNodeMethodImplementerAttribute on GenerateLoadPillsSubroutine and the name
        // lookup in LoadCollectionSubroutineName.
        internal static class EventsId
        {
            public const string LoadPills = "LoadPills";

        }
        // Generated GxFormat values are the member's position in Enum.GetValues, which follows the
        // underlying values, here the declaration order: Text gives 0, HTML 1, RawHTML 2 and
        // TextWithMeaningfulSpaces 3. Reordering or inserting members changes the emitted numbers.
        public enum Format_Enum
        {
            Text,
            HTML,
            RawHTML,
            TextWithMeaningfulSpaces
        }

        // Ids for the VariableDefAttribute entries on the class; GetVariables tags each
        // FormVariable with one of them and the *VariableName properties resolve names through
        // them. The three pill variables use string literals instead, repeated in PillVariableId,
        // PillCollectionVariableId and PillColumnVariableId.
        internal static class VariablesInternalId
        {
            public const string GridKey = "GridKey";
            public const string IsVisibleVariable = "IsVisibleVariable";
            public const string RowSelectionVariable = "RowSelectionVariable";
            public const string SelectionSummaryVariable = "SelectionSummaryVariable";
            public const string AggregationVariable = "AggregationVariable";
            public const string AggregationsCollectionVariable = "AggregationsCollectionVariable";
        }

        #region Constructor

        // Takes the designer part from the parent, so parentNode must not be null.
        public AttributeNode(BaseDesignerNode parentNode) : this(parentNode, parentNode.FormDesignerPart) { }

        public AttributeNode(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart)
            : base(parentNode, formDesignerPart)
        {
            // Each instance subscribes to its own property bag, so a change to Attribute on this
            // node triggers the rename in PropertyValueChangedHandler.
            this.Attributes.PropertyValueChanged += new PropertyValueChangedHandler(this.PropertyValueChangedHandler);
        }

        #endregion

        #region Public Methods
        // Reacts only to the "Attribute" property: the new attribute's name becomes the candidate
        // internal name and the designer part then assigns the final internal name, so picking
        // another attribute renames the node and the controls and variables whose masks use
        // {InternalName}.
        public void PropertyValueChangedHandler(object sender, PropertyValueChangedArgs e)
        {
            if (e.Name == "Attribute")
            {
                string attUserDefinedId = Attribute.GetName(this.FormDesignerPart.Model);

                this.CandidateInternalName = attUserDefinedId;
                this.FormDesignerPart.SetNewInternalName(this);
            }
        }
        #endregion

        #region Overridden
        // Grid columns always show the NoSkipLines position; elsewhere the stored
        // ElementRelativePosition is used only while ElementRelativePositionProperty says it is
        // visible for this node, otherwise NoSkipLines is shown too. Visibility always comes from
        // Visible.
        public override string ImageName
        {
            get
            {
                if (!(this.Parent is GridColumnsNode))
                    return IconHelper.GetIconNameFromProperties(
                        true,
                        this.Visible,
                        PropertyDefinitions.ElementRelativePositionProperty.IsVisible(this) ? this.ElementRelativePosition : ElementRelativePositionEnum.NoSkipLines,
                        false);
                else
                    return IconHelper.GetIconNameFromProperties(
                        true,
                        this.Visible,
                        ElementRelativePositionEnum.NoSkipLines,
                        false);
            }
        }

        // Shows the attribute's name once one is chosen and the base caption before that.
        public override string InternalCaption
        {
            get
            {
                if (this.Attribute != null)
                    return this.Attribute.GetName(FormDesignerPart.Model);
                else
                    return base.InternalCaption;
            }
        }
        #endregion

        #region Public Methods

        // Yields null both when no attribute is set and when the reference resolves to something
        // other than an Attribute, so callers that dereference the result require a resolvable
        // attribute.
        public Artech.Genexus.Common.Objects.Attribute GetAttribute()
        {
            return this.Attribute?.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute;
        }
        #endregion

        #region Nodes Properties

        /// <summary>
        /// Referenced Attribute
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Artech.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            // Required by NodePropertyDefinition(NotNull = true); the KBObjectReferenceSettings
            // allow only Attribute objects and neither none nor missing ones.
            get { return this.GetPropertyValue<KBObjectReference>("Attribute"); }
            set { this.SetPropertyValue("Attribute", value); }
        }

        /// <summary>
        /// Column Title caption.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        public string Description
        {
            // Has no stored default; GetDefaultValue builds one from the attribute's description
            // expression or, without an attribute, from InternalName.
            get { return this.GetPropertyValue<string>("Description"); }
            set { this.SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// The calculated description, only visible in the designer.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(CalculatedDescriptionProperty))]
        public string CalculatedDescription
        {
            // Value lives in the shared property bag under CalculatedDescriptionProperty's own
            // definition rather than under a name string.
            get { return CalculatedDescriptionProperty.Instance.GetValue(this.Attributes); }
            set { CalculatedDescriptionProperty.Instance.SetValue(this.Attributes, value); }
        }

        // Description can hold a dynamic expression; the resolver evaluates it against the model,
        // and the result is what the grid title in AppendContextualHelpInitializationCode shows.
        public string GetDescriptionValue()
        {
            return DynamicDescriptionResolver.GetDescriptionValue(this.Description, this.FormDesignerPart.Model);
        }

        /// <summary>
        /// If the property is "True" the image if signed as Visible.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Form")]
        public bool Visible
        {
            // Used both for the designer icon and for generation: hidden elements outside grids
            // get a Visible = False line, grid columns get ColVisible.
            get { return this.GetPropertyValue<bool>("Visible"); }
            set { this.SetPropertyValue("Visible", value); }
        }

        /// <summary>
        /// Indicates where the element should be placed, relative to the preceding element.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
        public ElementRelativePositionEnum ElementRelativePosition
        {
            // Kept through ElementRelativePositionProperty so its own visibility rule and legacy
            // warning apply; ImageName consults that rule.
            get { return ElementRelativePositionProperty.Instance.GetValue(this.Attributes); }
            set { ElementRelativePositionProperty.Instance.SetValue(this.Attributes, value); }

        }

        /// <summary>
        /// The text to be displayed, as a tooltip, when hovering the column.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        [Category("Form")]

        public string Tooltip
        {
            // Shown only while Visible is true; emitted as the "title" entry after quote parsing
            // by WebLayoutHelper.
            get { return this.GetPropertyValue<string>("Tooltip"); }
            set { this.SetPropertyValue("Tooltip", value); }
        }

        /// <summary>
        /// The text that will be displayed, in "readonly" mode, at the left of the image or data, or when the form is rendered in "text only" mode.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        [Category("Form")]
        public string LeftText
        {
            // Non-empty LeftText adds a text block before the attribute in GetWebForm; it is
            // hidden for grid columns and invisible nodes.
            get { return this.GetPropertyValue<string>("LeftText"); }
            set { this.SetPropertyValue("LeftText", value); }
        }

        /// <summary>
        /// The text that will be displayed, in "readonly" mode, at the right of the image or data, or when the form is rendered in "text only" mode.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        [Category("Form")]
        public string RightText
        {
            // Mirror of LeftText, placed after the attribute in GetWebForm.
            get { return this.GetPropertyValue<string>("RightText"); }
            set { this.SetPropertyValue("RightText", value); }
        }

        /// <summary>
        /// The text to be displayed in a ToolTip associated in design time with this column.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Visible")]
        [Category("Form")]
        public string ContextualHelpValue
        {
            // Read through GetContextualHelpValue and inserted unquoted into generated code, so
            // the value must already be a valid expression there.
            get { return this.GetPropertyValue<string>("ContextualHelpValue"); }
            set { this.SetPropertyValue("ContextualHelpValue", value); }
        }

        /// <summary>
        /// The format to be applied to the column text or data.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Form")]
        public Format_Enum Format
        {
            // GetPropertyValue is already typed, so the cast does not convert; the stored member's
            // position becomes GxFormat.
            get { return (Format_Enum)this.GetPropertyValue<Format_Enum>("Format"); }
            set { this.SetPropertyValue("Format", value); }
        }

        /// <summary>
        /// Short description of the image content, that will be displayed when the image cannot be rendered.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Attribute")]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [Category("Form")]
        public string AlternateText
        {
            // Defaults to the resolved Description only for image attributes; emitted as "alt"
            // when non-empty.
            get { return this.GetPropertyValue<string>("AlternateText"); }
            set { this.SetPropertyValue("AlternateText", value); }
        }

        /// <summary>
        /// <para>Determines the classes that will be generated for this attribute when a certain condition is met. The first condition met will be taken into account, overriding the class defined as the 'Theme' property of this attribute.</para>
        /// <para>The condition, in which the class or classes will be generated, is an expression that is evaluated each time a row or the complete grid is generated.</para>
        /// <para> The classes can be any number of classes or a complete 'Class2 C3 C4' valid class list for the web browser. If more than one class is defined, they are appended to any other class list.</para>
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Form")]
        public ConditionalThemeClasses ConditionalCellClasses
        {
            // Each entry's condition is written into a generated Do Case block by
            // AppendConditionalCellClassCode; the property is visible only for grid columns.
            get { return this.GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses"); }
            set { this.SetPropertyValue("ConditionalCellClasses", value); }
        }

        /// <summary>
        /// <para>The aggregation type to be included in the grid summary.</para>
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(IncludeAggregationProperty))]
        public IncludeAggregation_Enum IncludeAggregation
        {
            // Any value other than None makes GetVariables declare the aggregation variable and
            // its collection, provided the node is inside a BaseGridNode.
            get { return IncludeAggregationProperty.Instance.GetValue(this.Attributes); }
            set { IncludeAggregationProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(PropertyDefinitions.AggregateByProperty))]
        public KBObjectReference AggregateByProperty
        {
            // Read as an Attribute through AggregateBy, which gives null when nothing is set.
            get { return PropertyDefinitions.AggregateByProperty.Instance.GetValue(this.Attributes); }
            set { PropertyDefinitions.AggregateByProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// “Attribute Node” OWN PROPERTIES
        /// </summary>
        /// 

        /// <summary>
        /// Activates a column as response button.
        /// </summary>
        [DefaultValue(false)]
        [NodePropertyDefinition]
        [Category("Behaviour")]
        public bool ReturnOnClick
        {
            // When true, both grid property builders also mark the column ColReadOnly.
            get { return this.GetPropertyValue<bool>("ReturnOnClick"); }
            set { this.SetPropertyValue("ReturnOnClick", value); }
        }

        /// <summary>
        /// Determines if the column will be included in the Multi Selection key.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Description("Include In Selection Key")]
        [Category("Behaviour")]
        public bool SelectedKey
        {
            // Its default comes from GetDefaultValue: true when the attribute is part of the
            // related transaction's root primary key. GetVariables declares the GridKey variable
            // only when this is true and NeedShowGridKey holds.
            get { return this.GetPropertyValue<bool>("SelectedKey"); }
            set { this.SetPropertyValue("SelectedKey", value); }
        }


        /// <summary>
        /// When true, indicates that this column is available in the Grid Settings. This property overrides the same property at the Grid level, which in turn overrides the preference at the module level.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Behaviour")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool AllowRuntimeColumnSelection
        {
            // Shown only when the parent grid allows runtime column selection; together with that
            // grid value and grid settings generation it decides whether the IsVisible variable is
            // declared.
            get { return this.GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
            set { this.SetPropertyValue("AllowRuntimeColumnSelection", value); }
        }

        /// <summary>
        /// When true, indicates that this column is, by default, selected in the Grid Settings.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Behaviour")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
        public bool SelectedByDefault
        {
            // Shown only while both the grid and this column allow runtime column selection.
            get { return this.GetPropertyValue<bool>("SelectedByDefault"); }
            set { this.SetPropertyValue("SelectedByDefault", value); }
        }

        /// <summary>
        /// When true, the column will be available in spreadsheet format report.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Description("Use in spreadsheet export")]
        [Category("Behaviour")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool UseInExport
        {
            // Shown only when the grid's Export generator is set to be generated.
            get { return this.GetPropertyValue<bool>("UseInExport"); }
            set { this.SetPropertyValue("UseInExport", value); }
        }

        /// <summary>
        /// When true, the column will be available in CSV file import and export.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(UseInCSVImportExportProperty))]
        public bool UseInCSVImportExport
        {
            get { return UseInCSVImportExportProperty.Instance.GetValue(this.Attributes); }
            // Stored through UseInCSVImportExportProperty, whose definition controls its default
            // and visibility.
            set { UseInCSVImportExportProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Determines the primary look of the image or data associated with this column.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseClassType(BaseClassTypesEnum.DynamicControlDescriptionClassFilter)]
        [Description("Class")]
        [Category("Appearance")]
        public ClassType Theme
        {
            get
            {
                // The default applies only when GetDefaultValue returns true; for a grid column
                // with no attribute that case returns false, leaving GetClassType to fall back on
                // whatever it does without a default.
                return GetClassType(this, "Theme");
            }
            set
            {
                this.SetPropertyValue("Theme", value);
            }
        }

        /// <summary>
        /// Determines the class of the description.
        /// </summary>
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.LabelWebClasses)]
        [Description("Description Class")]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ClassType DescriptionTheme
        {
            get
            {
                // Compared with its default by ForceGenerateSeparateDescription, so a value equal
                // to the default does not count as customised.
                return GetClassType(this, "DescriptionTheme");
            }
            set
            {
                this.SetPropertyValue("DescriptionTheme", value);
            }
        }

        /// <summary>
        /// Determines whether a BLOB attribute displays its value or its related URL.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(ATT.Display_Enum.ImageInsteadOfURL)]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Attribute")]
        [Category("Appearance")]
        public ATT.Display_Enum Display
        {
            // Emitted as PROP_BLOB_DISPLAY only for VARCHAR attributes, the same condition that
            // makes it visible in IsVisibleProperty.
            get { return (ATT.Display_Enum)this.GetPropertyValue<ATT.Display_Enum>("Display"); }
            set { this.SetPropertyValue("Display", value); }
        }

        /// <summary>
        /// Determines the class of the left text.
        /// </summary>
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.LabelWebClasses)]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("LeftText")]

        [Description("Left Text Class")]
        public ClassType LeftTextTheme
        {
            get
            {
                // Never returns null: with no resolved class an empty ClassType is returned, so
                // the null checks in GetWebForm always see a value.
                ClassType original = GetClassType(this, "LeftTextTheme");
                return original != null ? original : new ClassType(this.FormDesignerPart.Model, string.Empty);
            }
            set { this.SetPropertyValue("LeftTextTheme", value); }
        }

        /// <summary>
        /// Determines the class of the right text.
        /// </summary>
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.LabelWebClasses)]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("RightText")]

        [Description("Right Text Class")]
        public ClassType RightTextTheme
        {
            get
            {
                // Same empty-class fallback as LeftTextTheme.
                ClassType original = GetClassType(this, "RightTextTheme");
                return original != null ? original : new ClassType(this.FormDesignerPart.Model, string.Empty);
            }
            set { this.SetPropertyValue("RightTextTheme", value); }
        }

        [NodePropertyDefinition(Definition = typeof(AutoResizeProperty))]
        public bool AutoResize
        {
            // While true, Width and Height are left out of both property dictionaries even when
            // set.
            get { return AutoResizeProperty.Instance.GetValue(this.Attributes); }
            set { AutoResizeProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(WidthProperty))]
        public string Width
        {
            // Passed through as text, unparsed; emitted as GxWidth in attribute sections and
            // ColWidth in grids.
            get { return WidthProperty.Instance.GetValue(this.Attributes); }
            set { WidthProperty.Instance.SetValue(this.Attributes, value); }
        }
        [NodePropertyDefinition(Definition = typeof(HeightProperty))]
        public string Height
        {
            // Emitted as GxHeight in attribute sections and Height in grids, only when AutoResize
            // is false.
            get { return HeightProperty.Instance.GetValue(this.Attributes); }
            set { HeightProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// <para>Determines whether the data or image in this column will be displayed or not in extra small widths.</para>
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInExtraSmall
        {
            // Default computed in GetDefaultValue from the grid's base transaction or the node's
            // position, not from the other breakpoints.
            get { return this.GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { this.SetPropertyValue("ShowInExtraSmall", value); }
        }


        /// <summary>
        /// <para>Determines whether the data or image in this column will be displayed or not in small widths.</para>
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInSmall
        {
            // Defaults chain downwards: ShowInLarge defaults to true, ShowInMedium defaults to
            // ShowInLarge and ShowInSmall to ShowInMedium. With nothing set all three are true;
            // setting only ShowInLarge to false makes Medium and Small default to false as well.
            get { return this.GetPropertyValue<bool>("ShowInSmall"); }
            set { this.SetPropertyValue("ShowInSmall", value); }
        }

        /// <summary>
        /// <para>Determines whether the data or image in this column will be displayed or not in medium widths.</para>
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInMedium
        {
            get { return this.GetPropertyValue<bool>("ShowInMedium"); }
            set { this.SetPropertyValue("ShowInMedium", value); }
        }

        /// <summary>
        /// <para>Determines whether the data or image in this column will be displayed or not in large widths.</para>
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInLarge
        {
            get { return this.GetPropertyValue<bool>("ShowInLarge"); }
            set { this.SetPropertyValue("ShowInLarge", value); }
        }

        [NodePropertyDefinition(Definition = typeof(ConditionalPillsProperty))]
        public ConditionalPills ConditionalPills
        {
            // Pill settings are stored through their own property definitions;
            // DataItemWithPillsHelper reads them to decide HasPills and to build pill code.
            get { return ConditionalPillsProperty.Instance.GetValue(this.Attributes); }
            set { ConditionalPillsProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(PillProviderProperty))]
        public KBObjectReference PillProvider
        {
            // Checked by PillProviderProperty.IsValidPropertyValue during validation; an invalid
            // provider stops validation there.
            get { return PillProviderProperty.Instance.GetValue(this.Attributes); }
            set { PillProviderProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(PillProviderParametersProperty))]
        public ObjectParametersType PillProviderParameters
        {
            get { return PillProviderParametersProperty.Instance.GetValue(this.Attributes); }
            set { PillProviderParametersProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ShowPillsOnlyProperty))]
        public bool ShowPillsOnly
        {
            get { return ShowPillsOnlyProperty.Instance.GetValue(this.Attributes); }
            set { ShowPillsOnlyProperty.Instance.SetValue(this.Attributes, value); }
        }

        // Checks run in order and each fatal one returns at once, so only the first blocking error
        // is reported. The legacy position warning comes first because it never stops validation.
        protected override bool InternalValidateData(OutputMessages output)
        {
            //Fix retrocompatibilidad.
            ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);

            // An attribute among the grid attributes of a MultipleSelectionNode's grid is rejected
            // as fatal.
            if (this.IsMultirowGridData)
            {
                output.Add(new OutputError(Messages.MultirowGridsCannotHaveAttributes, MessageLevel.Fatal, new FormDesignerPosition(this)));
                return false;
            }

            ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
            // Both dynamic combo and combo box control types are rejected;
            // AppendControlInfoInitialization accordingly emits nothing for them.
            if ((controlInfoNode != null && controlInfoNode.ControlType == LanviRaControlType_Enum.SELDAZODynamicComboWeb) ||
                (controlInfoNode != null && controlInfoNode.ControlType == LanviRaControlType_Enum.SELDAZOComboBoxWeb))
            {
                output.Add(new OutputError(Messages.LanviRaDynamicComboBoxNotAvailableInPELRETECAttributes, MessageLevel.Fatal, new FormDesignerPosition(this)));
                return false;
            }

            if (!Jalnora.SELDAZO.Common.PropertyDefinitions.Pills.PillProviderProperty.IsValidPropertyValue(this.Model, this.PillProvider, output, new FormDesignerPosition(this)))
                return false;

            return true;
        }

        #region IBaseDesignerNodeDefaultValueResolver
        // Serves every property marked with BaseDesignerNodeDefaultValueResolver on this node;
        // returning false means no default was produced. A name with no case throws, so adding
        // such a resolver to a property needs a matching case here.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Description":
                    properties.GetPropertyValue<KBObjectReference>("Attribute");
                    // With an attribute, the description comes from the attribute and the related
                    // transaction, and the third argument differs only by whether the direct
                    // parent is exactly GridColumnsNode. Without one it falls back to
                    // Pluralizer.ToSingular of the InternalName.
                    if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                    {
                        Artech.Genexus.Common.Objects.Attribute genexusAttribute = GetAttribute();
                        if (this.Parent.GetType() == typeof(GridColumnsNode))
                            value = Jalnora.SELDAZO.Common.Helpers.Helpers.GetAttributeDescriptionExpression(this.GetRelatedTransaction(), genexusAttribute, false, false);
                        else
                            value = Jalnora.SELDAZO.Common.Helpers.Helpers.GetAttributeDescriptionExpression(this.GetRelatedTransaction(), genexusAttribute, true, false);
                    }
                    else
                        value = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
                    return true;

                // Decision tree: grid column with an image attribute gives Attribute_Image_Grid,
                // other grid columns Attribute_Grid, and a grid column with no attribute returns
                // false. Outside grid columns, anything under FiltersNode gets Attribute_Filter,
                // an AttributesNode directly under a grid or MultipleSelectionNode gives
                // Attribute_Box, and all else gets Attribute_Trn. The parent test uses exact type
                // equality, so GridColumnsNode subclasses fall to the non-grid branch.
                case "Theme":
                    value = null;
                    if (this.Parent.GetType() == typeof(GridColumnsNode))
                    {
                        if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                        {
                            if (this.GetAttribute()?.Type == eDBType.IMAGE)
                                value = new ClassType(this.FormDesignerPart.Model, "Attribute_Image_Grid");
                            else
                                value = new ClassType(this.FormDesignerPart.Model, "Attribute_Grid");
                        }
                    }
                    else
                    {
                        if (this.IsInsideParentType<FiltersNode>())
                            value = new ClassType(this.FormDesignerPart.Model, "Attribute_Filter");
                        else
                        {
                            AttributesNode parentAttributesNode = this.GetParent<AttributesNode>();
                            if (parentAttributesNode != null && (parentAttributesNode.Parent is BaseGridNode || parentAttributesNode.Parent is MultipleSelectionNode))
                                value = new ClassType(this.FormDesignerPart.Model, "Attribute_Box");
                            else
                                value = new ClassType(this.FormDesignerPart.Model, "Attribute_Trn");
                        }
                    }
                    return value != null;

                case "DescriptionTheme":
                    value = this.GetDescriptionThemeDefaultValue();
                    return true;

                case "ShowInExtraSmall":
                    // Inside a grid with a base transaction, the column shows in extra small only
                    // when its matching transaction attribute is a description attribute, and only
                    // the first match is checked. Without such a grid the rule is positional: in a
                    // parent with columns A, B and C, only A defaults to true.
                    BaseGridNode baseGridNode = this.GetParentBaseGridNode();
                    if (baseGridNode != null && baseGridNode.BaseTrn != null)
                    {
                        // Matches by attribute name. When Attribute is null the names compare
                        // against null, so no attribute matches and value becomes false. When the
                        // transaction no longer resolves (deleted since) there is nothing to match either.
                        IEnumerable<TransactionAttribute> trnAtts = (baseGridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Transaction)?.Structure.GetAttributes().Where(tAtt => tAtt.Name == Attribute?.GetName(this.FormDesignerPart.Model));
                        value = (trnAtts != null && trnAtts.Any() && trnAtts.First().IsDescriptionAttribute);
                    }
                    else
                    {
                        value = (this.Parent.Children.First() == this);
                    }
                    return true;

                case "ShowInSmall":
                    // Both read the bag, so the chain reflects current values rather than cached
                    // ones.
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;

                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;

                case "RightTextTheme":
                    // The generator mode is read from the root element, which this case assumes is
                    // a WebFormNode. User mode uses SideLabel, other modes TextBlock_RightText.
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.User)
                    {
                        value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
                    }
                    else
                    {
                        value = new ClassType(this.FormDesignerPart.Model, "TextBlock_RightText");
                        return value != null;
                    }
                    return value != null;

                case "LeftTextTheme":
                    // Same split as RightTextTheme, with TextBlock_LeftText outside User mode.
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.User)
                    {
                        value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
                    }
                    else
                    {
                        value = new ClassType(this.FormDesignerPart.Model, "TextBlock_LeftText");
                    }
                    return value != null;

                case "AlternateText":
                    // Non-image attributes yield null and therefore false, leaving AlternateText
                    // without a default.
                    value = null;
                    if (this.IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), this.FormDesignerPart.Model))
                        value = DynamicDescriptionResolver.GetDescriptionValue(properties.GetPropertyValue<string>("description"), this.FormDesignerPart.Model); ;
                    return value != null;


                case "SelectedKey":
                    // Stays false outside a grid, when the node is not one of the grid attributes,
                    // or when the base transaction does not resolve. It becomes true when a
                    // root-level primary key attribute has the same name as this attribute; with
                    // key CustomerId, a CustomerId column defaults to being in the selection key.
                    value = false;
                    Artech.Genexus.Common.Objects.Transaction transaction = GetRelatedTransaction();
                    if (transaction != null)
                        if (transaction.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == Attribute?.GetKBObject(this.FormDesignerPart.Model)?.Name) != null)
                            value = true;
                    return true;

                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        // Yields a transaction only when this node is listed in the nearest BaseGridNode's
        // GridAttributes and that grid has a base transaction; nodes elsewhere in the grid, such
        // as filters, get null.
        private Artech.Genexus.Common.Objects.Transaction GetRelatedTransaction()
        {
            BaseGridNode baseGridNode = this.GetParent<BaseGridNode>();
            if (baseGridNode != null &&
                baseGridNode.GridAttributes.Contains(this) &&
                baseGridNode.BaseTrn != null)
            {
                return baseGridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Transaction;
            }
            return null;
        }

        // Shared by GetDefaultValue and ForceGenerateSeparateDescription so both use the same
        // reference class.
        private ClassType GetDescriptionThemeDefaultValue()
        {
            return FieldGenerationHelper.GetResponsiveLabelClass(this);
        }

        // Walks up ancestors until a BaseGridNode is found; reaching the root yields null, and
        // casting null is allowed.
        private BaseGridNode GetParentBaseGridNode()
        {
            BaseDesignerNode parentNode = this.Parent;
            while (parentNode != null && !(parentNode is BaseGridNode))
                parentNode = parentNode.Parent;
            return (BaseGridNode)parentNode;
        }
        #endregion

        #region IBaseDesignerNodeIsVisibleResolver
        // Serves every property marked with BaseDesignerNodeVisibleResolver; a name with no case
        // throws. Most cases hide the property for grid columns or for invisible nodes, while
        // breakpoint and runtime selection properties show only for grid columns.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "LeftTextTheme":
                    return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && this.Parent.GetType() != typeof(GridColumnsNode);

                case "RightTextTheme":
                    return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && this.Parent.GetType() != typeof(GridColumnsNode);

                case "DescriptionTheme":
                    return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.Parent.GetType() != typeof(GridColumnsNode);

                case "Tooltip":
                    // Reads Visible from the bag being edited, whereas the neighbouring cases read
                    // this.Visible.
                    return propertyBag.GetPropertyValue<bool>("Visible");

                case "LeftText":
                case "RightText":
                    return this.Visible && this.Parent.GetType() != typeof(GridColumnsNode);

                case "ShowInExtraSmall":
                case "ShowInLarge":
                case "ShowInSmall":
                case "ShowInMedium":
                    // The four breakpoint flags matter only in the responsive grid path, so they
                    // show only for grid columns under the User generator.
                    return this.Parent is GridColumnsNode && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.User;

                case "AllowRuntimeColumnSelection":
                    // The grid-level setting is read from the grandparent, the grid that owns the
                    // GridColumnsNode.
                    return this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).GetAllowRuntimeColumnSelectionValue();

                case "AlternateText":
                    return this.IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("Attribute"), this.FormDesignerPart.Model);

                case "ConditionalCellClasses":
                    return this.Parent is GridColumnsNode;

                case "SelectedByDefault":
                    return (this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).GetAllowRuntimeColumnSelectionValue() && this.AllowRuntimeColumnSelection);

                case "UseInExport":
                    return (this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).ExportGenerators.Get(ReportTypes.Export).ShouldBeGenerated);

                case "Display":
                    // Shown only when the attribute resolves and is VARCHAR, the same test that
                    // adds PROP_BLOB_DISPLAY.
                    Artech.Genexus.Common.Objects.Attribute genexusAttribute = Attribute?.GetKBObject(this.Model) as Artech.Genexus.Common.Objects.Attribute;
                    if (genexusAttribute == null)
                        return false;
                    return genexusAttribute.Type == eDBType.VARCHAR;

                case "ContextualHelpValue":
                    return this.Visible;

                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }
        #endregion

        #region GetControl
        // Gives false for a null reference, for a reference that does not resolve to an Attribute,
        // and for any non-IMAGE type.
        private bool IsImageAttribute(KBObjectReference kbObjectReference, Artech.Architecture.Common.Objects.KBModel model)
        {
            if (kbObjectReference != null)
            {
                Artech.Genexus.Common.Objects.Attribute atribbute = kbObjectReference.GetKBObject(model) as Artech.Genexus.Common.Objects.Attribute;
                if (atribbute != null)
                {
                    return atribbute.Type == eDBType.IMAGE;
                }
            }
            return false;
        }

        public string GenerateWebDescription
        {
            get
            {
                // The text block's name follows TextBlock_att_ plus InternalName, and a null
                // DescriptionTheme becomes an empty class.
                return Artech.Genexus.Common.Helpers.WebForm.TextBlock(
                    string.Format("TextBlock_att_{0}", this.InternalName),
                    this.DescriptionTheme != null ? this.DescriptionTheme.ToString() : "",
                    this.Description);
            }
        }

        // Builds the attribute-section properties: GxFormat first, then the ControlInfo child's
        // entries, then AutoResize, title, alt, size and BLOB display. The entries after the
        // ControlInfo call use Dictionary.Add, which throws on a duplicate key, so
        // ControlInfoProperties must not write those keys.
        private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
        {
            Dictionary<string, object> attributeProperties = new Dictionary<string, object>()
                { { "GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format) } };
            ControlInfoNode childControlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
            if (childControlInfoNode != null)
                childControlInfoNode.ControlInfoProperties(attributeProperties, Theme != null ? Theme.ToString() : null);
            attributeProperties.Add("AutoResize", this.AutoResize);
            if (!string.IsNullOrEmpty(Tooltip))
                attributeProperties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            if (!string.IsNullOrEmpty(AlternateText))
                attributeProperties.Add("alt", AlternateText);
            if (!AutoResize)
            {
                if (!string.IsNullOrEmpty(Width))
                    attributeProperties.Add("GxWidth", Width);
                if (!string.IsNullOrEmpty(Height))
                    attributeProperties.Add("GxHeight", Height);
            }
            // PROP_BLOB_DISPLAY is added only for a resolved VARCHAR attribute, matching the
            // Display property's visibility.
            if (this.Attribute?.GetKBObject(this.Model) is Artech.Genexus.Common.Objects.Attribute genexusAttribute && genexusAttribute.Type == eDBType.VARCHAR)
                attributeProperties.Add("PROP_BLOB_DISPLAY", this.Display);
            return attributeProperties;
        }

        // Grid counterpart of the section builder, using Col-prefixed keys (ColAutoResize,
        // ColWidth) except Height. GxFormat is added last with Add, so ControlInfoProperties must
        // not have set it.
        private Dictionary<string, object> GetPropertiesForGridAttribute()
        {
            Dictionary<string, object> attributeProperties = new Dictionary<string, object>() { {"ReturnOnClick", ReturnOnClick} };
            if (ReturnOnClick)
                attributeProperties.Add("ColReadOnly", true);
            ControlInfoNode childControlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
            if (childControlInfoNode != null)
                childControlInfoNode.ControlInfoProperties(attributeProperties, Theme != null ? Theme.ToString() : null);
            attributeProperties.Add("ColAutoResize", this.AutoResize);
            if (!string.IsNullOrEmpty(Tooltip))
                attributeProperties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            if (!string.IsNullOrEmpty(AlternateText))
                attributeProperties.Add("alt", AlternateText);
            if (!AutoResize)
            {
                if (!string.IsNullOrEmpty(Width))
                    attributeProperties.Add("ColWidth", Width);
                if (!string.IsNullOrEmpty(Height))
                    attributeProperties.Add("Height", Height);
            }
            attributeProperties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));
            if (this.Attribute?.GetKBObject(this.Model) is Artech.Genexus.Common.Objects.Attribute genexusAttribute && genexusAttribute.Type == eDBType.VARCHAR)
                attributeProperties.Add("PROP_BLOB_DISPLAY", this.Display);

            return attributeProperties;
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder strBuilder = new StringBuilder();

            // Grid columns take the grid attribute markup; the ColumnClass indexer assignment
            // replaces any earlier value. The sorting class is requested only when the title
            // carries the order and server-side header sorting is enabled in the designer
            // settings.
            if (this.Parent is GridColumnsNode)
            {
                Dictionary<string, object> attributeProperties = GetPropertiesForGridAttribute();
                attributeProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer)); ;
                strBuilder.Append(Artech.Genexus.Common.Helpers.WebForm.GridAttribute(
                    this.Attribute.GetName(this.FormDesignerPart.Model),
                    this.Theme != null ? this.Theme.ToString() : "",
                    this.Description,
                    this.Visible,
                    null,
                    attributeProperties));
            }
            else
            {
                // Section markup is concatenated in order: left text block, attribute, right text
                // block, with each side text only when non-empty. The side text names use the
                // _att_LeftText and _att_RightText suffixes.
                string attName = this.Attribute.GetName(this.FormDesignerPart.Model);
                Dictionary<string, object> attributeProperties = GetPropertiesForAttributesSectionAttribute();
                if (!string.IsNullOrEmpty(LeftText))
                    strBuilder.Append(Artech.Genexus.Common.Helpers.WebForm.TextBlock(
                        string.Format("{0}_att_LeftText", this.InternalName),
                        this.LeftTextTheme != null ? this.LeftTextTheme.ToString() : "",
                        this.LeftText));
                strBuilder.Append(Artech.Genexus.Common.Helpers.WebForm.Attribute(attName,
                    this.Theme != null ? this.Theme.ToString() : "",
                    null,
                    attributeProperties));
                if (!string.IsNullOrEmpty(RightText))
                    strBuilder.Append(Artech.Genexus.Common.Helpers.WebForm.TextBlock(
                        string.Format("{0}_att_RightText", this.InternalName),
                        this.RightTextTheme != null ? this.RightTextTheme.ToString() : "",
                        this.RightText));
            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// Gets the web form generated for the node.
        /// </summary>
        /// <returns>The web form.</returns>
        public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
        {
            if (this.Parent is GridColumnsNode)
            {
                return GetResponsiveWebFormGrid();
            }
            else
            {
                return GetResponsiveWebFormAttributesSection(labelPosition, labelWidth);
            }
        }

        // Passes null label position and width, leaving the defaults to
        // WebFormHelper.SetLabelPositionProperty.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            return GetAbstractWebForm(webFormPart, null, null);
        }

        // Applies the label position to the same dictionary used by the classic form before
        // building the responsive attribute.
        private string GetResponsiveWebFormAttributesSection(string labelPosition, string labelWidth)
        {
            Dictionary<string, object> attributeProperties = GetPropertiesForAttributesSectionAttribute();
            WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, attributeProperties);
            return WebLayoutHelper.Attribute(
                this.Attribute.GetName(this.FormDesignerPart.Model),
                this.Theme != null ? this.Theme.ToString() : "",
                this.Description,
                null,
                attributeProperties);
        }

        // ColumnClass combines column-filter presence, server-sorting on the title and the four
        // breakpoint flags; ColVisible then overrides any visibility entry, since grid columns are
        // not hidden by AppendVisibilityInitializationCode. The pill auxiliary column is appended
        // right after the attribute column.
        private string GetResponsiveWebFormGrid()
        {
            Dictionary<string, object> attributeProperties = GetPropertiesForGridAttribute();
            attributeProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(
                this.GetParent<GridNode>().ColumnFiltersExistForColumn(this),
                this.ShouldGenerateOrderOnColumnTitle() && this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer,
                this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());
            attributeProperties["ColVisible"] = this.Visible;

            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(WebLayoutHelper.SimpleGridAttribute(
                this.Attribute.GetName(this.FormDesignerPart.Model),
                this.Theme != null ? this.Theme.ToString() : "",
                this.Description,
                null,
                attributeProperties));

            DataItemWithPillsHelper.AppendAttributePillStandardGridAuxiliaryColumn(this, strBuilder);

            return strBuilder.ToString();

        }


        // Looks only at direct VariableNode children of the grid's FiltersNode, matched by BasedOn
        // entity key and effective DetailedSection display; no grid or no filters gives false
        // through the ?? operator.
        internal bool DetailedSectionFilterExistsForAttribute()
        {
            // Filters de detalle
            return this.GetParent<BaseGridNode>()?.GetChildByType<FiltersNode>()?.GetChildrenByType<VariableNode>()
                                      .Any(v => v.BasedOn.ObjKey == this.Attribute.EntityKey && v.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.DetailedSection) ?? false;
        }
        // Selects filter variables with the ".//Variable" path rather than direct children, and
        // counts only those shown in the column header.
        internal bool ColumnFilterExistsForAttribute()
        {
            // Filters de columna
            return this.GetParent<BaseGridNode>()?.GetChildByType<FiltersNode>()?.SelectElements(".//Variable")
                                      .Any(v => (v as VariableNode).BasedOn.ObjKey == this.Attribute.EntityKey && (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.ColumnHeader) ?? false;
        }
        // True when any SimpleOrderNode under the grid's OrdersNode orders by this attribute's
        // entity key.
        internal bool OrderExistsForAttribute()
        {
            return this.GetParent<BaseGridNode>()?.GetChildByType<OrdersNode>()?.GetChildrenByType<SimpleOrderNode>().FirstOrDefault(s => s.Attribute.EntityKey == this.Attribute.EntityKey) != null;
        }

        // Needs both a GridNode ancestor that uses the order user control and an order on this
        // attribute; outside a GridNode the comparison with true yields false.
        public bool ShouldGenerateOrderOnColumnTitle()
        {
            return this.GetParent<GridNode>()?.ShouldGenerateOrderByUserControl() == true && OrderExistsForAttribute();
        }

        // Explicit implementation so the definition-level list is only the pill variables,
        // separate from the form variables of GetVariables.
        IEnumerable<VariableDefinition> IVariablesDefinitionGenerator.GetVariables()
        {
            return DataItemWithPillsHelper.GetPillDefinitionVariables(this, this.Model);
        }

        // Iterator evaluated lazily, yielding in fixed order GridKey, IsVisible, RowSelection,
        // SelectionSummary, Aggregation and the aggregations collection, each only when its
        // condition holds. All but the boolean and aggregation variables are based on the node's
        // attribute.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.SelectedKey && NeedShowGridKey)
            {
                Variable variable = new Variable(varPart)
                {
                    AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute
                };

                yield return new FormVariable(variable, VariablesInternalId.GridKey);
            }

            // Declared only for visible columns that the grid and the column allow for runtime
            // selection while grid settings are generated.
            if (this.Visible && NeedsIsVisibleVariable())
            {
                Variable variable = new Variable(varPart)
                {
                    // Boolean
                    Type = eDBType.BOOLEAN,
                    Description = String.Empty
                };
                yield return new FormVariable(variable, VariablesInternalId.IsVisibleVariable);
            }

            if (this.GenerateRowSelectionVariable)
            {
                Variable variable = new Variable(varPart)
                {
                    AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute
                };
                yield return new FormVariable(variable, VariablesInternalId.RowSelectionVariable);
            }

            BaseGridNode grid = this.GetParent<BaseGridNode>();
            if (grid != null)
            {
                // The selection summary and aggregation variables require a BaseGridNode ancestor.
                if (grid.ContainsGridItemInSummary(this))
                {
                    Variable variable = new Variable(varPart)
                    {
                        AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute
                    };
                    yield return new FormVariable(variable, VariablesInternalId.SelectionSummaryVariable);
                }

                // The aggregation variable is NUMERIC with the attribute's decimals and sign, and
                // format settings come from the attribute's domain when it has one, otherwise from
                // the attribute. Its length is the KB's MAX_NUMERIC_LEN instead of the attribute's
                // length, so a total may exceed the attribute's own length.
                if (IncludeAggregation != IncludeAggregation_Enum.None)
                {
                    var attAggregation = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute;
                    Variable variable = new Variable(varPart)
                    {
                        Type = eDBType.NUMERIC,
                        Decimals = attAggregation.Decimals,
                        Signed = attAggregation.Signed
                    };

                    // Precedence is DomainBasedOn ?? (attAggregation as IPropertyBag), so the
                    // domain wins whenever it is set.
                    IPropertyBag basedOnObject = attAggregation.DomainBasedOn ?? attAggregation as IPropertyBag;

                    Artech.Genexus.Common.Properties.ATT.SetThousandSeparator(variable, Artech.Genexus.Common.Properties.ATT.GetThousandSeparator(basedOnObject));
                    Artech.Genexus.Common.Properties.ATT.SetLeftFill(variable, Artech.Genexus.Common.Properties.ATT.GetLeftFill(basedOnObject));

                    // An empty prefix is not copied, leaving the variable's own prefix untouched.
                    if (!string.IsNullOrEmpty(Artech.Genexus.Common.Properties.ATT.GetPrefix(basedOnObject)))
                    {
                        Artech.Genexus.Common.Properties.ATT.SetPrefix(variable, Artech.Genexus.Common.Properties.ATT.GetPrefix(basedOnObject));
                    }

                    variable.Length = this.Model.KB.Properties.GetPropertyValue<int>("MAX_NUMERIC_LEN");
                    yield return new FormVariable(variable, VariablesInternalId.AggregationVariable);

                    // A fresh variable is typed by parsing the given type name into it and then
                    // made a collection; the first variable was already yielded, so reassigning
                    // the local does not change it.
                    variable = new Variable(varPart);

                    Artech.Genexus.Common.Types.DataType.ParseInto(this.FormDesignerPart.Model, "K2BT_ExtendedGridMetadata.Column.Aggregation", variable);
                    variable.IsCollection = true;
                    yield return new FormVariable(variable, VariablesInternalId.AggregationsCollectionVariable);

                }
            }
        }

        // Name of the pills user control, looked up through the PillsUserControl mask.
        public string UserControlControlName => this.GetControlNameFromId(ControlsId.PillsUserControl);

        public string LoadCollectionSubroutineName => this.GetEventNameFromId(EventsId.LoadPills);

        // True for any BaseGridNode ancestor, not only a direct grid parent;
        // AppendInitializationCode skips outside-grid pill initialization on the same test.
        public bool IsInStandardGridContext => this.IsInsideParentType<BaseGridNode>();



        public string PillsColumnVariableName => this.GetVariableNameFromId("PillColumnVariableName");

        public string PillVariableName => this.GetVariableNameFromId("PillVariableName");

        public string PillCollectionVariableName => this.GetVariableNameFromId("PillCollectionVariableName");

        // These ids must match the literal names in the pill VariableDefAttribute entries on the
        // class.
        public string PillVariableId => "PillVariableName";

        public string PillCollectionVariableId => "PillCollectionVariableName";

        public string PillColumnVariableId => "PillColumnVariableName";

        // Computed by FieldGenerationHelper from this node on each read.
        public string DescriptionLayout => FieldGenerationHelper.DescriptionLayout(this);
        #endregion

        #region ControlParameters

        // Body of the generated LoadPills subroutine; null is returned when the node has no pills,
        // and otherwise the helper writes the pill collection loading code.
        [BaseDesignerNodeMethodImplementerAttribute(EventsId.LoadPills)]
        public string GenerateLoadPillsSubroutine()
        {
            if (!DataItemWithPillsHelper.HasPills(this))
                return null;

            StringBuilder sb = new StringBuilder();

            DataItemWithPillsHelper.AppendPillLoadCollectionSubrutineContents(this, sb, this.Model);
            return sb.ToString();
        }

        // Finds the nearest MultipleSelectionNode ancestor and checks whether this node is one of
        // the grid attributes of its BaseGridNode child; InternalValidateData rejects that case.
        private bool IsMultirowGridData
        {
            get
            {
                MultipleSelectionNode multipleSelectionNode = GetParentOfType<MultipleSelectionNode>(this);
                if (multipleSelectionNode != null)
                {
                    BaseGridNode gridNodeLinkedToMadd = multipleSelectionNode.GetChildByType<BaseGridNode>();
                    if (gridNodeLinkedToMadd != null)
                    {
                        return gridNodeLinkedToMadd.GridAttributes.Contains(this);
                    }
                }
                return false;
            }
        }

        // True only for nodes listed in the grid's GridAttributes when the grid needs a grid key.
        internal bool NeedShowGridKey
        {
            get
            {
                BaseGridNode gridNode = this.GetParent<BaseGridNode>();
                if (gridNode == null)
                    return false;
                bool isInsideGrid = gridNode.GridAttributes.Contains(this);
                return gridNode != null && isInsideGrid && gridNode.NeedGenerateGridKey;

            }
        }

        public string GridKeyVariableName => this.GetVariableNameFromId(VariablesInternalId.GridKey);
        public string AggregationVariableName => this.GetVariableNameFromId(VariablesInternalId.AggregationVariable);

        public string AggregationCollectionVariableName => this.GetVariableNameFromId(VariablesInternalId.AggregationsCollectionVariable);

        // The attribute's name as the model reports it, used to relate aggregation code to the
        // column.
        public string AggregationRelatedAttribute => this.Attribute.GetName(this.Model);

        public Artech.Genexus.Common.Objects.Attribute AggregateBy => AggregateByProperty?.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute;

        public string GridRowSelectionVariableName => this.GetVariableNameFromId(VariablesInternalId.RowSelectionVariable);

        public string SelectionSummaryVariableName => this.GetVariableNameFromId(VariablesInternalId.SelectionSummaryVariable);

        // Each call builds a new dictionary, so callers may change it without affecting later
        // calls.
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            return GetPropertiesForGridAttribute();
        }

        // Requires membership in the grid's GridAttributes, the grid's new row selection mode, and
        // a data type that EDBTypeHelper does not mark as unsupported for selection.
        public bool GenerateRowSelectionVariable
        {
            get
            {
                BaseGridNode gridNode = this.GetParent<BaseGridNode>();
                return gridNode != null && gridNode.GridAttributes.Contains(this) && gridNode.ShouldGenerateNewRowSelection() &&
                        !EDBTypeHelper.IsSelectionUnsupportedDataType(this.Attribute, this.FormDesignerPart.Model);

            }
        }

        // Requires a GridNode ancestor (not any BaseGridNode) with runtime column selection
        // allowed and grid settings generated, plus this column's own AllowRuntimeColumnSelection.
        private bool NeedsIsVisibleVariable()
        {
            GridNode gridNode = this.GetParent<GridNode>();
            return gridNode != null &&
                gridNode.GetAllowRuntimeColumnSelectionValue() &&
                this.AllowRuntimeColumnSelection &&
                gridNode.ShouldGenerateGridSettings();
        }

        #endregion

        #region IHandlerForTheMadd
        public bool IsSelectedKey()
        {
            return this.SelectedKey;
        }
        #endregion

        #region Column Filters
        public string GetColumnFiltersSectionControlName() => this.GetControlNameFromId(ControlsId.ColumnsFilterSection);


        // The LoadPills method takes no parameters, and user-edited parameters are not kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        #endregion

        // Emits one ColumnHeaderClass assignment joining classes with a space literal; classes A
        // and B give "Att.ColumnHeaderClass = StyleClass:A + !" " + StyleClass:B". Under the User
        // generator the order flag does not consider the server-sorting setting, while the other
        // branch does.
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string attName = this.Attribute.GetName(this.FormDesignerPart.Model);

            List<string> classesToAssign;
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.User)
            {
                classesToAssign = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ColumnFiltersExistForColumn(this),
                    this.ShouldGenerateOrderOnColumnTitle(), this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }
            else
            {
                classesToAssign = WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer);
            }
            string subtrack = string.Join(" + !\" \" + ", classesToAssign.ToArray().Select(s => "StyleClass:" + s));
            sb.AppendLine($"{attName}.ColumnHeaderClass = {subtrack}");
        }
        // Without conditional classes, one ColumnClass assignment is written with rowClass
        // appended. With them, a Do Case block gives each Case the base classes plus its own class
        // but no rowClass, and only Otherwise gets rowClass. Base Col, condition "&X > 0" with Red
        // and rowClass Odd give: Case &X > 0 assigning StyleClass:Col + !" " + StyleClass:Red,
        // then Otherwise assigning StyleClass:Col + !" " + StyleClass:Odd.
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {

            string attName = this.Attribute.GetName(this.FormDesignerPart.Model);

            List<string> classesToAssign;
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.User)
            {
                classesToAssign = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ColumnFiltersExistForColumn(this),
                    this.ShouldGenerateOrderOnColumnTitle(), this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }
            else
            {
                classesToAssign = WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer);
            }

            if (ConditionalCellClasses == null || ConditionalCellClasses.ConditionalClasses.IsEmpty())
            {
                if (!string.IsNullOrEmpty(rowClass))
                {
                    classesToAssign.Add(rowClass);
                }
                string subtrack = string.Join(" + !\" \" + ", classesToAssign.ToArray().Select(s => "StyleClass:" + s));
                sb.AppendLine($"{attName}.ColumnClass = {subtrack}");


            }   
            else
            {
                // The base class expression is built before rowClass is added, so the Case
                // branches never carry the row class.
                string subtrack = string.Join(" + !\" \" + ", classesToAssign.ToArray().Select(s => "StyleClass:" + s));

                sb.AppendLine("Do Case");
                foreach (ConditionalThemeClass conditionClass in ConditionalCellClasses.ConditionalClasses)
                {
                    sb.AppendLine($"Case {conditionClass.Condition}");
                    sb.AppendLine($"{attName}.ColumnClass = {subtrack} + !\" \" + StyleClass:{conditionClass.ClassName}");
                }
                sb.AppendLine("Otherwise");
                if (!string.IsNullOrEmpty(rowClass))
                {
                    classesToAssign.Add(rowClass);
                }

                subtrack = string.Join(" + !\" \" + ", classesToAssign.ToArray().Select(s => "StyleClass:" + s));
                sb.AppendLine($"{attName}.ColumnClass = {subtrack}");
                sb.AppendLine("EndCase");
            }
        }
        // The Server generator hides the attribute directly; other generators hide the table
        // container when WebFormHelper.ShouldHideItem is false and the attribute itself when it is
        // true.
        private void HideAttribute(StringBuilder sb)
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Server)
            {
                sb.AppendLine(this.Attribute.GetName(this.FormDesignerPart.Model) + ".Visible = False");
            }
            else
            {
                if (!WebFormHelper.ShouldHideItem(this))
                {
                    sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
                }
                else
                {
                    sb.AppendLine(Attribute.GetName(this.FormDesignerPart.Model) + ".Visible = False");
                }
            }
        }

        // Order is visibility, contextual help, then control-specific initialization; pill
        // initialization is appended only outside grids.
        public void AppendInitializationCode(StringBuilder sb)
        {
            AppendVisibilityInitializationCode(sb);
            AppendContextualHelpInitializationCode(sb);
            AppendControlInfoInitialization(sb);
            if (!this.IsInsideParentType<BaseGridNode>())
                DataItemWithPillsHelper.AppendPillOusideGridInitialization(this, sb);
        }

        // Only the listed control types emit code; combo types are skipped explicitly and any
        // other type falls through without output.
        public void AppendControlInfoInitialization(StringBuilder sb)
        {
            ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
            if (controlInfoNode != null)
            {
                switch (controlInfoNode.ControlType)
                {
                    case LanviRaControlType_Enum.SELDAZODynamicComboWeb:
                    case LanviRaControlType_Enum.SELDAZOComboBoxWeb:
                        break;
                    case LanviRaControlType_Enum.ImageRegionSelectorLanviRa:
                        // The data provider reference may be unset, in which case null is passed;
                        // the parameters' Data is passed the same way.
                        IKBObject imageRegionsDefinitionDataProvider = controlInfoNode.ImageRegionsDefinitionDataprovider?.GetKBObject(this.Model);
                        LanviRaExtendedControlsHelper.AppendImageRegionSelectorInitialization(sb, Attribute.GetName(this.Model), imageRegionsDefinitionDataProvider as DataProvider, controlInfoNode.ImageRegionsDefinitionDataproviderParameters?.Data);
                        break;
                    case LanviRaControlType_Enum.SELDAZOColorOptionPickerWeb:
                        var colorOptionPickerDataProvider = controlInfoNode.ColorOptionPickerDataprovider?.GetKBObject(this.Model);
                        LanviRaExtendedControlsHelper.AppendColorOptionPickerInitialization(sb, Attribute.GetName(this.Model), colorOptionPickerDataProvider as DataProvider, controlInfoNode.ColorOptionPickerDataproviderParameters?.Data);
                        break;
                    case LanviRaControlType_Enum.SELDAZOSliderWeb:
                        LanviRaExtendedControlsHelper.AppendNumericSliderInitialization(sb,
                            Attribute.GetName(this.Model),
                            controlInfoNode.NumericControlTypeMinValue,
                            controlInfoNode.NumericControlTypeMaxValue,
                            controlInfoNode.NumericControlTypeStep,
                            controlInfoNode.NumericSliderNumberVisible,
                            controlInfoNode.NumericSliderNumberReadonly);
                        break;
                    case LanviRaControlType_Enum.SELDAZOSplitDateInput:
                        LanviRaExtendedControlsHelper.AppendSplitDatepickerInitialization(sb, Attribute.GetName(this.Model), controlInfoNode);
                        break;
                }
            }
        }

        // Grid columns and free-style grid items are excluded: grid columns carry ColVisible, and
        // free-style items are hidden through AppendFreeStyleRefreshCode.
        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            if (!(Parent is GridColumnsNode) && !this.IsInsideParentType<FreeStyleGridNode>() && !this.Visible)
            {
                HideAttribute(sb);
            }
        }

        private void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            string contextualHelp = GetContextualHelpValue();

            // Only visible nodes under the User generator get contextual help code.
            if (!string.IsNullOrEmpty(contextualHelp) && Visible && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.User)
            {
                if (Parent is GridColumnsNode)
                {
                    // Grid columns rewrite their title as HTML holding the resolved description
                    // and a help element whose title is the encoded help expression. The value is
                    // spliced in unquoted, so it must be a valid expression in the generated code.
                    sb.AppendLine($"{this.Attribute.GetName(this.Model)}.TitleFormat = 3");
                    sb.AppendLine($"{this.Attribute.GetName(this.Model)}.Title = '<div class=\"LanviRaSection_FloatLeft\">{this.GetDescriptionValue()}</div>" +
                        $"<div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp({contextualHelp}) + '\"/>'");
                }
                else
                {
                    // Outside grids the help expression becomes the tooltip of the context help
                    // image control.
                    sb.AppendLine($"{this.GetControlNameFromId(ControlsId.ContextHelpImage)}.TooltipText = {contextualHelp}");
                }
            }
        }

        // Called for free-style grid rows, which AppendVisibilityInitializationCode skips; an
        // invisible node emits the same hide line as HideAttribute.
        public void AppendFreeStyleRefreshCode(StringBuilder sb)
        {
            if (!Visible)
            {
                HideAttribute(sb);
            }
        }

        public Artech.Genexus.Common.eDBType DataType
        {
            get
            {
                // Dereferences the cast result, so the attribute must resolve to an Attribute.
                return (Attribute.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute).Type;
            }
        }

        public Artech.Genexus.Common.ITypedObject TypeInfo
        {
            get
            {
                return GetAttribute();
            }
        }

        public string EffectiveVarAttName
        {
            // Same text as ValueExpression, the resolved attribute's name.
            get { return this.ValueExpression; }
        }

        public bool Required => false;


        // Compares class text with the default class text; an equal class, even if set explicitly,
        // does not force a separate description. DescriptionTheme must not be null here.
        public bool ForceGenerateSeparateDescription => this.DescriptionTheme.ToString() != this.GetDescriptionThemeDefaultValue().ToString();


        public bool IsVariableControl => true;


        public string GetContextualHelpValue() => this.ContextualHelpValue;


        public string GetContextualHelpImageControlName() => this.GetControlNameFromId(ControlsId.ContextHelpImage);

        public bool ShouldBeIncludedInForm() => true;

        // A null DescriptionTheme yields an empty string instead of throwing.
        public string GetDescriptionTheme()
        {
            if (DescriptionTheme == null)
                return string.Empty;
            return DescriptionTheme.ToString();
        }

        public string GetTableContainerControlName() => this.GetControlNameFromId(ControlsId.TableContainer);

        public string GetLabelControlName() => this.GetControlNameFromId(ControlsId.Label);

        public string GetLeftTextControlName() => this.GetControlNameFromId(ControlsId.LeftText);

        public string GetRightTextControlName() => this.GetControlNameFromId(ControlsId.RightText);

        public string GetLeftTextTheme()
        {
            return FieldGenerationHelper.GetLeftTextClasses(this.LeftTextTheme);
        }

        public string GetRightTextTheme()
        {
            return FieldGenerationHelper.GetRightTextClasses(this.RightTextTheme);
        }

        // Intentionally ignores the width; attribute nodes do not store a label width.
        public void SetLabelWidth(string width)
        {
        }

        // Splits the designer setting on commas and trims each entry, so "Red, Green ,Blue" yields
        // Red, Green and Blue.
        public string[] GetAvailableClasses()
        {
            return FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>().AvailableConditionalClasses.Split(new char[] { ',' }).Select(s => s.Trim()).ToArray();
        }

        // Attribute nodes never take part in reports: no use, zero width, no default width, not
        // multiline.
        public bool IsUseInReport => false;


        public int GetReportWidth() => 0;


        public bool IsDefaultReportWidth => false;


        public bool IsMultilineReportColumn => false;


        public bool IsVisible => this.Visible;


        public void AppendAssignmentValueCode(StringBuilder sb) { }

        public bool GetHasRunTimeColumnSelection() => this.AllowRuntimeColumnSelection;


        public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb) { }

        // These names come from the resolved attribute and require Attribute to resolve.
        public string ValueExpression => GetAttribute().Name;

        public string FieldName => GetAttribute().Name;

        /// <summary>
        /// Gets the name of the control.
        /// </summary>
        public string DataItemControlName => GetAttribute().Name;

        /// <summary>
        /// Gets a value indicating whether this the kind of node that represents a variable on the associated UI.
        /// </summary>
        public bool IsVariable => false;

        public ITypedObject GetTypeInfo() => this.GetAttribute();

        #endregion

        #region Variables

        public string IsVisibleColumnVariableName => GetVariableNameFromId(VariablesInternalId.IsVisibleVariable);

        public string GridSettingsAttributeContainerControlName => GetControlNameFromId(ControlsId.GridSettingsContainer);

        #endregion


        public bool HasDefinedControlType => this.GetChildByType<ControlInfoNode>() != null;

        // Throws when no ControlInfoNode child exists, so callers check HasDefinedControlType
        // first.
        public LanviRaControlType_Enum DefinedControlType => this.GetChildByType<ControlInfoNode>().ControlType;

        // Returns one help page id for grid columns and another for every other placement.
        public override int GetHelpPageId()
        {
            if (this.Parent is GridColumnsNode)
            {
                return 20007;
            }
            else
            {
                return 19988;
            }
        }

        public bool IsBasedOnAttribute()
        {
            return true;
        }

        public EntityKey AttributeBasedOn()
        {
            // Null when no attribute is set.
            return this.Attribute?.EntityKey;
        }

        public string GetName()
        {
            return this.Attribute.GetName(this.Model);
        }

        // Fixed column type "att" for every attribute node.
        public string GetColumnType()
        {
            return "att";
        }

        // Explicit implementation that forwards to the node's own InternalName.
        string IGridItem.InternalName
        {
            get
            {
                return this.InternalName;
            }
        }
    }

}
