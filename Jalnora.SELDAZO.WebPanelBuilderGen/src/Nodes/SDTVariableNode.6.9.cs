/*
 * Binds one item of the parent node's structured data type to a web panel element and generates
 * its controls, hidden variables and dynamic combo code. The class attributes declare the
 * controls, variables and methods it can produce, using name patterns with an {InternalName}
 * placeholder. Validation in CheckProperties resolves the Sdt item against the parent
 * SDTVariableNode's SDT. On reparenting, the node subscribes to SDT changes. Form generation and
 * GenerateFormVariables are both gated by Visible and NeedsIsVisibleVariable, and the variables
 * they yield carry the names declared in the VariableDef attributes.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Collections.Generic;
using Artech.Common.Framework.Properties;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Utilities;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.PanelUtilities.Controls;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using System.Diagnostics.CodeAnalysis;
using System.Xml;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("ColumnsFilterSection", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("Variable", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "SDTVar_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("TableContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "RunTimeSelector_TextBlock_{InternalName}", true)]

    [VariableDef("Iterator", VariableVisibilityType_Enum.HiddenNotColumn, "{InternalName}_Iterator", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.HiddenNotColumn, "S_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.HiddenNotColumn, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.HiddenNotColumn, "GridKey_{InternalName}", true)]
    [VariableDef("MatchCount", VariableVisibilityType_Enum.HiddenNotColumn, "{InternalName}_MatchCount", true)]
    [VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.HiddenNotColumn, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.HiddenNotColumn, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.HiddenNotColumn, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.HiddenNotColumn, "{InternalName}_SourceDPItem", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.HiddenNotColumn, "SelectionSummary_{InternalName}", true)]


    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Property, MethodVisibilityType_Enum.Visible, "'{InternalName}_SetValues'", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Content, MethodVisibilityType_Enum.Visible, "&{InternalName}.CreateItem", true)]

    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), CaptionProperties = "SDT:Field",
                ImageProperties = "ElementRelativePosition:Visible:Required",
                InternalNameVisible = false, InternalNameDescription = "Name")]

    [IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
    [IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
    [IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
    [IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
    [IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]


    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator,
        IAbstractWebFormGenerator,
        INodeIsVisibleProperty,
        INodeGetDefaultValue,
        IVariablesGenerator,
        IGridSDTVariableNode,
        IGridItem,
        IGetAvailableConditionalColumnClasses,
        ICustomizableColumn,
        IMethodsGenerator,
        IVariablesDefinitionGenerator,
        IStandardGridDataColumn,
        IStandardGridColumn
    {

        #region Design

        // Registers the relative position, IsVisible and dynamic SDT property groups. The Visible
        // property depends on the "IsVisible" property registered here; without it, Visible always
        // reads true and ignores writes.
        protected override void PropertiesRegistration()
        {
            PropertiesCollectionsRegistry.RegisterElementRelativePosition(this);
            PropertiesCollectionsRegistry.RegisterIsVisibleProperty(this);
            PropertiesCollectionsRegistry.RegisterDynamicSDTProperties(this);
        }

        // Resolves sdtItem inside the parent's SDT, skipping populate errors. With
        // populateAttributes it succeeds only when the item is a typed attribute. Without it,
        // attribute and user-control population are switched off and any item with a non-null Part
        // passes.
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "Artech.Genexus.Common.Parts.SDT.SDTItemEntity")]
        private bool PopulateSDTItem(string sdtItem, bool populateAttributes)
        {
            // The SDT comes from the parent node when it is an SDTVariableNode; otherwise the item
            // cannot be resolved and the check fails.
            SDTVariableNode sdtParent = ParentNode as SDTVariableNode;
            if (sdtParent == null)
                return false;
            SDTEntity sdt = sdtParent.SDT;
            return populateAttributes ?
                new SDTItemEntity(sdt, sdtItem, ePopulateProblems.SkipErrors).IsTypedAttribute :
                new SDTItemEntity(sdt, sdtItem, ePopulateProblems.SkipErrors, new SDTItemEntity.ValidateOptions { PopulateAttributes = false, PopulateUserControls = false }).Part != null;
        }

        // Appends the CheckProperties result to the node's accumulated validation state and
        // returns that accumulated state rather than the fresh result.
        public override ValidationState CheckPreview()
        {
            AppendValidationResult(CheckProperties());
            return ValidationState;
        }

        // Runs the same checks as CheckPreview but discards the returned state.
        public override void TestConsistency()
        {
            CheckProperties();
        }

        public override ValidationState CheckProperties()
        {
            ValidationState result = ValidationState.Valid;
            // Attribute lookup uses inherit false, so only an AttributeBasedSDTLevelAttribute
            // placed directly on the concrete type counts. A type marked that way gets the looser
            // Part-exists check instead of the typed-attribute check.
            bool populateAttributes = Attribute.GetCustomAttributes(GetType(), typeof(CommonGenerationHelpers.AttributeBasedSDTLevelAttribute), false).Length == 0;

            // An empty Sdt, which is the initial value, reports a required error and skips item
            // resolution entirely.
            if (string.IsNullOrEmpty(Sdt))
            {
                AddRequiredError("SDT", result);
            }
            else
            {
                if (!PopulateSDTItem(Sdt, populateAttributes))
                {
                    AddError(NodePropertiesStrings.SDT_ItemConsistencyError, result);
                }
            }

            return result;
        }

        // Subscribes to the SDT container found for the new position with LinkTransfer, then calls
        // the structure handler once with no mapping info and no SDT before the base handler runs.
        protected override void OnParentChanged(EventArgs args)
        {
            string fieldsContainer = SDTSubcriber.GetRegisterContainer(this);
            RegisterInSdtSubscriber(fieldsContainer, eSubscribeAction.LinkTransfer, OnSDTStructureChanged, OnSDTChanged);
            OnSDTStructureChanged(null, null);
            base.OnParentChanged(args);
        }

        // Rebuilds an SDTEntity from the new mapped value, skipping populate errors. The entity is
        // null when that value is not an SDT.
        protected void OnSDTChanged(NodeReferenceMappingInfo info)
        {
            SDT variable = info.NewValue as SDT;
            SDTEntity sdtEntity = variable != null ? new SDTEntity(variable.Value, ePopulateProblems.SkipErrors) : null;
            OnSDTStructureChanged(info, sdtEntity);
        }


        // Receives null info and a null sdt when called from OnParentChanged, and a possibly null
        // entity from OnSDTChanged.
        protected void OnSDTStructureChanged(NodeReferenceMappingInfo info, SDTEntity sdt = null)
        {

        }
        #endregion

        #region Properties

        // Holds the item name that PopulateSDTItem resolves within the parent's SDT. It starts
        // empty, so a fresh node fails validation with a required error.
        [XmlAttribute]
        [SDTReference]
        public string Sdt { get; set; } = string.Empty;

        // XmlSerializer omits this attribute when it equals the declared default of "".
        // HasDefaultValue passes it to GetDefaultValue together with the item's evaluated type.
        [XmlAttribute]
        [DefaultValue("")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string DefaultValue { get; set; }

        #endregion

        #region Generation

        #region Code

        // Checks both arguments for null and writes no event code.
        public override void GenerateOnEvent(ICodeWriter writer, NodeGeneratorResult genResult)
        {
            if (writer == null)
                throw new ArgumentNullException(nameof(writer));
            if (genResult == null)
                throw new ArgumentNullException(nameof(genResult));
        }

        #endregion

        #region Form

        // Guards against null arguments before delegating to the core writer.
        private void GenerateContent(TagWriter writer, NodeGeneratorResult genResult)
        {
            if (writer == null)
                throw new ArgumentNullException(nameof(writer));
            if (genResult == null)
                throw new ArgumentNullException(nameof(genResult));
            GenerateContentCore(writer, genResult);
        }

        // Casts the renderer to TagWriter; a renderer of another type throws InvalidCastException
        // here.
        void IWebFormGenerator.GenerateContent(WebRenderer writer, NodeGeneratorResult genResult)
        {
            GenerateContent((TagWriter)writer, genResult);
        }

        // Writes nothing unless the node is visible and needs the IsVisible variable. Inside the
        // table container, read-only nodes add component parameters to genResult.AssignAttributes
        // instead of writing a control. Sliders under a ControlInfoNode take min, max, step and
        // number settings from that node. All other cases write a plain web control.
        private void GenerateContentCore(TagWriter writer, NodeGeneratorResult genResult)
        {
            PopOverDisplayLabelSDTContainerNode popOverDisplayLabelSDTContainerNode = null;
            if (this.Visible && this.NeedsIsVisibleVariable())
            {
                using (TableContainerTag container = GenerateTableContainer(writer, genResult, "InvisibleSDTItem"))
                {
                    // The as cast leaves this null when the enclosing popover is not a
                    // PopOverDisplayLabelSDTContainerNode, which skips the closure below.
                    popOverDisplayLabelSDTContainerNode = this.GetParent<PopOverNode>() as PopOverDisplayLabelSDTContainerNode;
                    ControlInfoNode controlInfo = this.GetParent<ControlInfoNode>();
                    if (this.Readonly)
                        AddControlParameterRange(genResult.AssignAttributes, GenerateComponents());
                    else if (this.NumericControlType == eNumericControlType.Slider && controlInfo != null)
                        GenerateWebControl(writer, this.Name, this.SDT.Name, SDTFieldType.Numeric, this.GetFormProperties(typeof(NumericPropertiesDefinition)), controlInfo.NumericControlTypeMinValue, controlInfo.NumericControlTypeMaxValue, controlInfo.NumericControlTypeStep, controlInfo.NumericSliderNumberVisible, controlInfo.NumericSliderNumberReadonly);
                    else
                        GenerateWebControl(writer, this.Name, this.SDT.Name, this.GetFormProperties());
               
                    // The closure is written before the using block disposes the container, so it
                    // lands inside the container markup.
                    if (popOverDisplayLabelSDTContainerNode != null)
                        popOverDisplayLabelSDTContainerNode.GenerateContentClosure(writer, genResult);
                }
            }
        }

        #endregion

        // A lazy iterator, so the flags and grid lookup are evaluated only when the caller
        // enumerates it. Each variable is a copy of varPart. The IsVisible variable is retyped as
        // Boolean, while the others are typed from the SDT item. For example, a visible node in a
        // grid summary, with default settings and no selected key, yields IsVisibleSDTVariable,
        // RowSelectionVariable and SelectionSummaryVariable.
        private IEnumerable<FormVariable> GenerateFormVariables(Variable varPart)
        {
            if (this.Visible && this.NeedsIsVisibleVariable())
            {
                Variable isVisiblevar = new Variable(varPart);
                isVisiblevar.Type = eDBType.Boolean;
                yield return new FormVariable(isVisiblevar, "IsVisibleSDTVariable");
            }
            if (this.SelectedKey && this.NeedShowGridKey)
            {
                Variable gridKeySDT = new Variable(varPart);
                this.DefineVariableBasedOnSDTITem(gridKeySDT);
                yield return new FormVariable(gridKeySDT, "GridKeySDT");
            }
            if (this.GenerateRowSelectionVariable)
            {
                Variable rselectionVar = new Variable(varPart);
                this.DefineVariableBasedOnSDTITem(rselectionVar);
                yield return new FormVariable(rselectionVar, "RowSelectionVariable");
            }
            // The summary variable is yielded only when a BaseGridNode ancestor exists and lists
            // this node in its summary.
            BaseGridNode grid = this.GetParent<BaseGridNode>();
            if (grid != null && grid.ContainsGridItemInSummary(this))
            {
                Variable summaryVariable = new Variable(varPart);
                this.DefineVariableBasedOnSDTITem(summaryVariable);
                yield return new FormVariable(summaryVariable, "SelectionSummaryVariable");
            }
        }
        #endregion

        #region IVariablesGenerator Members

        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(Variable varPart)
        {
            return GenerateFormVariables(varPart);
        }

        #endregion

        #region IGridItem & IGridSDTVariableNode Members

        // True when either the search filter or the form filter flag is set.
        public bool IncludeOnSearch
        {
            get { return ((IGridItem)this).GenerateSearchFilter || ((IGridItem)this).GenerateFormFilter; }
        }

        // Returns true by default, so RowSelectionVariable is always generated unless a subclass
        // overrides this.
        protected virtual bool GetGenerateRowSelectionVariable()
        {
            return true;
        }

        bool IGridItem.GenerateRowSelectionVariable
        {
            get { return GetGenerateRowSelectionVariable(); }
        }
        #endregion

        #region IGetAvailableConditionalColumnsClasses Members

        // Returns the settings' list itself, so callers see the same instance the designer
        // settings hold.
        IList<string> IGetAvailableConditionalColumnClasses.GetAvailableConditionalClasses()
        {
            WebPanelDesignerSettings settings = GetGUIDesignerSettings();
            return settings.AvailableConditionalClasses;
        }

        #endregion

        #region INodeIsVisibleProperty

        // Makes the node visible unless HiddenByDefault says otherwise.
        void INodeIsVisibleProperty.SetIsVisibleDefaultValue()
        {
            Visible = !HiddenByDefault();
        }

        // Only ePropertyVisibility.Hidden maps to false; every other stored value reads as
        // visible. Setting true stores Visible and setting false stores Hidden.
        public bool Visible
        {
            get
            {
                PropertyData property = this.GetProperty("IsVisible");
                if (property != null)
                    return !((ePropertyVisibility)property.GetValue(this) == ePropertyVisibility.Hidden);
                else
                    return true;
            }
            set
            {
                PropertyData property = this.GetProperty("IsVisible");
                if (property != null)
                    property.SetValue(this, value ? ePropertyVisibility.Visible : ePropertyVisibility.Hidden);
            }

        }
        #endregion

        #region IElementRelativePosition

        // Replaces the initial NEW_VERTICAL_GROUP with the value computed by
        // ElementRelative(true).
        void IElementRelativePosition.SetDefaultValues()
        {
            ElementRelativePosition = ElementRelative(true);
        }

        public eElementRelativePosition ElementRelativePosition { get; set; } = eElementRelativePosition.NEW_VERTICAL_GROUP;

        #endregion

        // Overriding this to false suppresses both the form content and the IsVisibleSDTVariable
        // for the node.
        protected virtual bool NeedsIsVisibleVariable() => true;

        // Resolves the SDT item, evaluates its type, and reports a default only when
        // GetDefaultValue returns non-null for that type and DefaultValue.
        bool INodeGetDefaultValue.HasDefaultValue
        {
            get
            {
                SDTItemEntity sdtItem = GetSDTItem();
                return GetDefaultValue(sdtItem, SDTVariableTypeHelper.EvaluateType(sdtItem.Type), DefaultValue) != null;
            }
        }

        #region IMethodsGenerator Members

        // Shares its name with the LanviRaDynamicComboSetValues MethodDef on the class. It emits
        // the dynamic combo initialization for a normal combo keyed by the internal name, unless
        // the current KB version is Ev2UpgSp2, in which case it writes nothing.
        private void LanviRaDynamicComboSetValues(ICodeWriter writer, NodeGeneratorResult genResult)
        {
            if (Jalnora.Genexus.Common.Services.KBService.GetCurrentKBVersion() != KBVersionEnum.Ev2UpgSp2)
                ExtendedControlsHelper.AppendDynamicComboInitialization(writer, Names.GetInternalName(this), ((SDTItemEntity)GetSDTItem()).Type, Shared.DynCombo.DynamicComboType.NORMAL, DataSelectionControl.BasePropertyNames.CategoryValue, eControlType.WebControl, eAttributeTypes.None, Names.GetInternalName(this), genResult.ObjectDefinition.HasRegion);
        }

        // Uses the same KB version gate as the set-values method and appends the item-creation
        // code for a web control.
        private void LanviRaDynamicComboCreateItem(ICodeWriter writer, NodeGeneratorResult genResult)
        {
            if (Jalnora.Genexus.Common.Services.KBService.GetCurrentKBVersion() != KBVersionEnum.Ev2UpgSp2)
                ExtendedControlsHelper.AppendCreateDynamicComboItem(writer, Names.GetInternalName(this), eControlType.WebControl);
        }

        #endregion

        #region ICustomizableColumn Members

        // Always reports that a text box is not the only required control for this column.
        bool ICustomizableColumn.IsTextBoxOnlyRequired()
        {
            return false;
        }

        #endregion

    }



}
