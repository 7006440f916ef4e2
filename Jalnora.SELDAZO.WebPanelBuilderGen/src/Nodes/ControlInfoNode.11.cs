/*
 * Holds the control settings for one attribute, variable or SDT variable in a web form designer,
 * and checks them before the form is used. Every property keeps no field of its own. Each getter
 * and setter goes through a singleton property definition over the node's Attributes bag, so the
 * node and the designer share one store. InternalValidateData runs checks chosen by ControlType
 * and DataSourceFrom, and sends optional provider-field lookups to ValidateThatSDTFieldExists.
 * FieldIsEditable and GetTypedObject both branch on the type of the parent node, which may be an
 * AttributeNode, a VariableNode or an SDTVariableNode.
 */
using System;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Objects.Metadata;
using Artech.Genexus.Common.Properties.ATT;
using Artech.Common.Diagnostics;
using BusinessRules = Artech.Genexus.Common.BusinessRules;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Artech.Genexus.Common.Objects.UserControlPropertyDefinitions;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common.Location;
using Artech.Genexus.Common.CustomTypes;
using Resources = LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The node definition builds both the caption and the icon from the ControlType property, so
    /// changing the control type changes how the node looks in the designer tree.
    /// </summary>
    [NodeDefinition("ControlInfo", false,
        "LanviRa.Resources.Icons, ControlInfo", typeof(Resources.Icons),
        InternalNameVisible = false, CaptionProperties = "ControlType", ImageProperties = "ControlType")]
    public class ControlInfoNode : BaseDesignerNode, IGetTypedObject, IControlInfoProperties
    {
        /// <summary>
        /// This uses the ControlTypeProperty class from the Common definitions only to get a
        /// description. The ControlType value itself is read through the WebPanelBuilderGen class
        /// of the same name on the next line, so the two classes must agree on the enum.
        /// </summary>
        public override string InternalCaption => Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.GetControlTypeDescription(this.ControlType);
        /// <summary>
        /// This is the pattern for every property below: the getter and setter pass straight to the
        /// definition's Instance over this.Attributes, and any default or conversion lives in that
        /// definition. ControlType chooses which blocks of InternalValidateData run and whether
        /// HasAddItemEnabled honours EnableAddItem.
        /// </summary>
        public LanviRaControlType_Enum ControlType { get => WebPanelBuilderGen.PropertyDefinitions.ControlTypeProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.ControlTypeProperty.Instance.SetValue(this.Attributes, value); }

        public int MaxSelectionSize { get => WebPanelBuilderGen.PropertyDefinitions.ControlInfoCollectionMaxSelectionSizeProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.ControlInfoCollectionMaxSelectionSizeProperty.Instance.SetValue(this.Attributes, value); }
        public Suggest_Enum Suggest { get => WebPanelBuilderGen.PropertyDefinitions.SuggestProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.SuggestProperty.Instance.SetValue(this.Attributes, value); }

        /// <summary>
        /// Some properties carry a NodePropertyDefinition attribute naming their definition type
        /// and others do not. The unqualified typeof is resolved through the using directives,
        /// while the accessors name the WebPanelBuilderGen class explicitly.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(NotifyContextChangeProperty))]
        public bool NotifyContextChange { get => WebPanelBuilderGen.PropertyDefinitions.NotifyContextChangeProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.NotifyContextChangeProperty.Instance.SetValue(this.Attributes, value); }
        public InputType_Enum InputType { get => WebPanelBuilderGen.PropertyDefinitions.InputTypeProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.InputTypeProperty.Instance.SetValue(this.Attributes, value); }
        /// <summary>
        /// In validation, only the DataProvider value turns on the provider checks, and only
        /// together with one of the control types listed there. Any other value skips them.
        /// </summary>
        public ControlDataSourceFrom_Enum DataSourceFrom { get => WebPanelBuilderGen.PropertyDefinitions.DatasourceFromProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.DatasourceFromProperty.Instance.SetValue(this.Attributes, value); }

        /// <summary>
        /// When the provider checks apply, null here is an error. Otherwise the reference is
        /// resolved against FormDesignerPart.Model to find the provider and its output SDT.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(DatasourceDataProviderProperty))]
        public KBObjectReference DataProvider { get => WebPanelBuilderGen.PropertyDefinitions.DatasourceDataProviderProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.DatasourceDataProviderProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(DatasourceDataproviderParametersProperty))]
        public ObjectParametersType Parameters { get => WebPanelBuilderGen.PropertyDefinitions.DatasourceDataproviderParametersProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.DatasourceDataproviderParametersProperty.Instance.SetValue(this.Attributes, value); }
        /// <summary>
        /// These BasedOnReference item settings are not read by the validation in this class. The
        /// provider checks use the string DataProviderItem* fields instead.
        /// </summary>
        public Jalnora.SELDAZO.Common.Types.BasedOnReference ItemValues { get => WebPanelBuilderGen.PropertyDefinitions.ItemValuesProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.ItemValuesProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(ItemDescriptionsProperty))]
        public Jalnora.SELDAZO.Common.Types.BasedOnReference ItemDescriptions { get => WebPanelBuilderGen.PropertyDefinitions.ItemDescriptionsProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.ItemDescriptionsProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(ItemImagesProperty))]
        public Jalnora.SELDAZO.Common.Types.BasedOnReference ItemImages { get => WebPanelBuilderGen.PropertyDefinitions.ItemImagesProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.ItemImagesProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(ItemDetailsProperty))]
        public Jalnora.SELDAZO.Common.Types.BasedOnReference ItemDetails { get => WebPanelBuilderGen.PropertyDefinitions.ItemDetailsProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.ItemDetailsProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(ItemTrailingTextProperty))]
        public Jalnora.SELDAZO.Common.Types.BasedOnReference ItemTrailingText { get => WebPanelBuilderGen.PropertyDefinitions.ItemTrailingTextProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.ItemTrailingTextProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(ItemCategoryProperty))]
        public Jalnora.SELDAZO.Common.Types.BasedOnReference ItemCategory { get => WebPanelBuilderGen.PropertyDefinitions.ItemCategoryProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.ItemCategoryProperty.Instance.SetValue(this.Attributes, value); }

        /// <summary>
        /// This names a field at the root level of the provider's output SDT, matched without
        /// regard to case. It is required whenever the provider checks apply and the
        /// extended-values case does not.
        /// </summary>
        public string DataProviderItemValues { get => WebPanelBuilderGen.PropertyDefinitions.DataProviderItemValuesProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.DataProviderItemValuesProperty.Instance.SetValue(this.Attributes, value); }
        /// <summary>
        /// This is required like the item value, and the field it names must also have a character,
        /// varchar or long varchar type.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(DataProviderItemDescriptionsProperty))]
        public string DataProviderItemDescriptions { get => WebPanelBuilderGen.PropertyDefinitions.DataProviderItemDescriptionsProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.DataProviderItemDescriptionsProperty.Instance.SetValue(this.Attributes, value); }
        /// <summary>
        /// This one and the Details and TrailingText fields below are optional. An empty value
        /// passes, and a non-empty value must name a root field of the provider's SDT.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(DataproviderItemImagesProperty))]
        public string DataProviderItemImages { get => WebPanelBuilderGen.PropertyDefinitions.DataproviderItemImagesProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.DataproviderItemImagesProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(DataproviderItemDetailsProperty))]
        public string DataProviderItemDetails { get => WebPanelBuilderGen.PropertyDefinitions.DataproviderItemDetailsProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.DataproviderItemDetailsProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(DataproviderItemTrailingTextProperty))]
        public string DataProviderItemTrailingText { get => WebPanelBuilderGen.PropertyDefinitions.DataproviderItemTrailingTextProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.DataproviderItemTrailingTextProperty.Instance.SetValue(this.Attributes, value); }

        public bool SortDescriptions { get => WebPanelBuilderGen.PropertyDefinitions.SortDescriptionsProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.SortDescriptionsProperty.Instance.SetValue(this.Attributes, value); }
        public FilterOperator_Enum FilterOperator { get => WebPanelBuilderGen.PropertyDefinitions.FilterOperatorProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.FilterOperatorProperty.Instance.SetValue(this.Attributes, value); }
        public bool CaseSensitive { get => WebPanelBuilderGen.PropertyDefinitions.CaseSensitiveProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.CaseSensitiveProperty.Instance.SetValue(this.Attributes, value); }
        public int SuggestMaxItems { get => WebPanelBuilderGen.PropertyDefinitions.SuggestMaxItemsProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.SuggestMaxItemsProperty.Instance.SetValue(this.Attributes, value); }
        public bool EmptyItem { get => WebPanelBuilderGen.PropertyDefinitions.EmptyItemProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.EmptyItemProperty.Instance.SetValue(this.Attributes, value); }
        public string EmptyItemText { get => WebPanelBuilderGen.PropertyDefinitions.EmptyItemTextProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.EmptyItemTextProperty.Instance.SetValue(this.Attributes, value); }
        /// <summary>
        /// This property and the ones down to RadioDirection use the definitions in the Common
        /// ControlInfo namespace rather than the WebPanelBuilderGen ones used by most others.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(ControlTitleProperty))]
        public string ControlTitle { get => Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTitleProperty.Instance.GetValue(this.Attributes); set => Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTitleProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(SwitchCheckedValueProperty))]
        public string SwitchCheckedValue { get => Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SwitchCheckedValueProperty.Instance.GetValue(this.Attributes); set => Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SwitchCheckedValueProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(SwitchUncheckedValueProperty))]
        public string SwitchUncheckedValue { get => Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SwitchUncheckedValueProperty.Instance.GetValue(this.Attributes); set => Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SwitchUncheckedValueProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(CheckedValueProperty))]
        public string CheckedValue { get => Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.CheckedValueProperty.Instance.GetValue(this.Attributes); set => Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.CheckedValueProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(UncheckValueProperty))]
        public string UncheckValue { get => Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.UncheckValueProperty.Instance.GetValue(this.Attributes); set => Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.UncheckValueProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(RadioDirectionProperty))]
        public RadioDirection_Enum RadioDirection { get => Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.RadioDirectionProperty.Instance.GetValue(this.Attributes); set => Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.RadioDirectionProperty.Instance.SetValue(this.Attributes, value); }
        public ConditionType Conditions { get => WebPanelBuilderGen.PropertyDefinitions.ConditionsProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.ConditionsProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(InstantiatedAttributesProperty))]
        public ParseAttributesList InstantiatedAttributes { get => WebPanelBuilderGen.PropertyDefinitions.InstantiatedAttributesProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.InstantiatedAttributesProperty.Instance.SetValue(this.Attributes, value); }
        public CT_GXTXVAL_type Values { get => WebPanelBuilderGen.PropertyDefinitions.ControlInfoValuesProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.ControlInfoValuesProperty.Instance.SetValue(this.Attributes, value); }
        /// <summary>
        /// Min, Max and Step are kept as strings and never parsed here. For a Stepper, validation
        /// only requires each to be non-empty.
        /// </summary>
        public string NumericControlTypeMinValue { get => WebPanelBuilderGen.PropertyDefinitions.NumericControlTypeMinProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.NumericControlTypeMinProperty.Instance.SetValue(this.Attributes, value); }
        public string NumericControlTypeMaxValue { get => WebPanelBuilderGen.PropertyDefinitions.NumericControlTypeMaxProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.NumericControlTypeMaxProperty.Instance.SetValue(this.Attributes, value); }
        public string NumericControlTypeStep { get => WebPanelBuilderGen.PropertyDefinitions.NumericControlTypeStepProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.NumericControlTypeStepProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(NumericSliderNumberVisibleProperty))]
        public bool NumericSliderNumberVisible { get => WebPanelBuilderGen.PropertyDefinitions.NumericSliderNumberVisibleProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.NumericSliderNumberVisibleProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(NumericSliderNumberReadonlyProperty))]
        public bool NumericSliderNumberReadonly { get => WebPanelBuilderGen.PropertyDefinitions.NumericSliderNumberReadonlyProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.NumericSliderNumberReadonlyProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(NoResultsFoundTextProperty))]
        public string NoResultsFoundText { get => WebPanelBuilderGen.PropertyDefinitions.NoResultsFoundTextProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.NoResultsFoundTextProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(IncludeSearchProperty))]
        public bool IncludeSearch { get => WebPanelBuilderGen.PropertyDefinitions.IncludeSearchProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.IncludeSearchProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(SearchFieldInviteMessageProperty))]
        public string SearchFieldInviteMessage { get => WebPanelBuilderGen.PropertyDefinitions.SearchFieldInviteMessageProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.SearchFieldInviteMessageProperty.Instance.SetValue(this.Attributes, value); }
        /// <summary>
        /// For Combo, LanviRa_Combo and Suggest, setting this without a NewItemComponent fails
        /// validation. HasAddItemEnabled ignores it for every other control type.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(EnableAddItemProperty))]
        public bool EnableAddItem { get => WebPanelBuilderGen.PropertyDefinitions.EnableAddItemProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.EnableAddItemProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(AddItemCaptionProperty))]
        public string AddItemCaption { get => WebPanelBuilderGen.PropertyDefinitions.AddItemCaptionProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.AddItemCaptionProperty.Instance.SetValue(this.Attributes, value); }
        /// <summary>
        /// Only a null reference is tested in validation. Whether the referenced object exists is
        /// not checked here.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(NewItemComponentProperty))]
        public KBObjectReference NewItemComponent { get => WebPanelBuilderGen.PropertyDefinitions.NewItemComponentProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.NewItemComponentProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(NewItemComponentParametersProperty))]
        public ObjectParametersType NewItemParameters { get => WebPanelBuilderGen.PropertyDefinitions.NewItemComponentParametersProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.NewItemComponentParametersProperty.Instance.SetValue(this.Attributes, value); }
        public bool ShowSelectionAsTags { get => WebPanelBuilderGen.PropertyDefinitions.ShowSelectionAsTagsProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.ShowSelectionAsTagsProperty.Instance.SetValue(this.Attributes, value); }
        public int HeaderMaxVisibleItems { get => WebPanelBuilderGen.PropertyDefinitions.HeaderMaxVisibleItemsProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.HeaderMaxVisibleItemsProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(ToggleStyleProperty))]
        public ToggleStyle ToggleStyle { get => WebPanelBuilderGen.PropertyDefinitions.ToggleStyleProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.ToggleStyleProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(SwitchOnProperty))]
        public string SwitchOn { get => WebPanelBuilderGen.PropertyDefinitions.SwitchOnProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.SwitchOnProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(SwitchOffProperty))]
        public string SwitchOff { get => WebPanelBuilderGen.PropertyDefinitions.SwitchOffProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.SwitchOffProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(MaskProperty))]
        public string Mask { get => WebPanelBuilderGen.PropertyDefinitions.MaskProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.MaskProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(IsNumericMaskProperty))]
        public bool IsNumericMask { get => WebPanelBuilderGen.PropertyDefinitions.IsNumericMaskProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.IsNumericMaskProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(CasingProperty))]
        public CasingValue Casing { get => WebPanelBuilderGen.PropertyDefinitions.CasingProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.CasingProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(OutputValueProperty))]
        public OutputValue OutputValue { get => WebPanelBuilderGen.PropertyDefinitions.OutputValueProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.OutputValueProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(DecimalSeparatorInputProperty))]
        public DecimalSeparatorInput DecimalSeparatorInput { get => WebPanelBuilderGen.PropertyDefinitions.DecimalSeparatorInputProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.DecimalSeparatorInputProperty.Instance.SetValue(this.Attributes, value); }
        /// <summary>
        /// The attribute names the WebPanelBuilderGen definition, but validation of an
        /// ImageRegionSelector calls IsValidPropertyValue on the Common definition of the same
        /// name.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(WebPanelBuilderGen.PropertyDefinitions.ImageRegionsDefinitionDataproviderProperty))]
        public KBObjectReference ImageRegionsDefinitionDataprovider { get => WebPanelBuilderGen.PropertyDefinitions.ImageRegionsDefinitionDataproviderProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.ImageRegionsDefinitionDataproviderProperty.Instance.SetValue(this.Attributes, value); }
        [NodePropertyDefinition(Definition = typeof(ImageRegionsDefinitionDataproviderParametersProperty))]
        public ObjectParametersType ImageRegionsDefinitionDataproviderParameters { get => WebPanelBuilderGen.PropertyDefinitions.ImageRegionsDefinitionDataproviderParametersProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.ImageRegionsDefinitionDataproviderParametersProperty.Instance.SetValue(this.Attributes, value); }
        public bool EnableClearSelectionAction { get => WebPanelBuilderGen.PropertyDefinitions.EnableClearSelectionActionProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.EnableClearSelectionActionProperty.Instance.SetValue(this.Attributes, value); }
        public string ClearSelectionActionCaption { get => WebPanelBuilderGen.PropertyDefinitions.ClearSelectionActionCaptionProperty.Instance.GetValue(this.Attributes); set => WebPanelBuilderGen.PropertyDefinitions.ClearSelectionActionCaptionProperty.Instance.SetValue(this.Attributes, value); }

        /// <summary>
        /// Decided only by the parent node type. An attribute is never editable, and a variable or
        /// SDT variable is editable unless its Readonly flag is set. Any other parent gives false.
        /// For example, a VariableNode parent with Readonly false gives true, and an AttributeNode
        /// parent gives false whatever else is set.
        /// </summary>
        public bool FieldIsEditable
        {
            get
            {
                if (this.Parent is AttributeNode)
                {
                    return false;
                }

                // The is test comes before the cast, so the cast cannot fail here. The same holds
                // for the SDT variable branch below.
                if (this.Parent is VariableNode)
                {
                    return !((VariableNode)this.Parent).Readonly;
                }

                if (this.Parent is SDTVariableNode)
                {
                    return !((SDTVariableNode)this.Parent).Readonly;
                }

                // This covers a parent that is none of the three supported node types. Such a
                // parent is treated as not editable rather than raising an error, unlike
                // GetTypedObject.
                return false;
            }
        }

        #region BusinessRules
        /// <summary>
        /// Every failed check adds an error at this node's designer position and clears isValid,
        /// but most checks keep going so that one pass reports them all. The exceptions are the
        /// Stepper Step, Min and Max checks, which return false at once. The result is true only
        /// when no check failed.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool isValid = true;

            #region Accepting that the variable is a collection
            // The collection rule is checked only for a VariableNode parent. A collection SDT
            // variable or an attribute parent is not tested here.
            if (this.Parent is VariableNode)
            {
                VariableNode vNode = this.Parent as VariableNode;

                bool variableIsCollection = false;

                if (vNode != null)
                {
                    variableIsCollection = vNode.IsCollection;
                }

                // ControlTypeProperty.SupportsCollectionVariables decides which control types can
                // show a collection. The message gets the parent's internal name and the control
                // type.
                if (variableIsCollection && !Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.SupportsCollectionVariables(this.ControlType))
                {
                    // Showing the error message
                    output.Add(new OutputError(string.Format(Messages.VariableControlTypeNotValidForCollection, ((BaseDesignerNode)this.Parent).InternalName, this.ControlType), MessageLevel.Error, new FormDesignerPosition(this)));
                    isValid = false;
                }
            }
            #endregion

            if (this.ControlType == LanviRaControlType_Enum.Stepper)
            {
                // Several control types require the root web form to use the GXUnifiedLayout
                // generator. This is an error, but the later Stepper checks still run.
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GXUnifiedLayout)
                {
                    output.Add(new OutputError(Resources.Messages.StepperOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                    isValid = false;
                }

                // Readonly is refused for variable and SDT variable parents. An attribute parent
                // is not tested by this condition.
                if ((this.Parent is VariableNode && ((VariableNode)this.Parent).Readonly) ||
                    (this.Parent is SDTVariableNode && ((SDTVariableNode)this.Parent).Readonly))
                {
                    output.Add(new OutputError(Resources.Messages.StepperCannotBeUsedInReadonlyAttributesOrVariables, MessageLevel.Error, new FormDesignerPosition(this)));
                    isValid = false;
                }

                // The user control must exist
                UserControl stepperUserControl = UserControl.Get(this.Model, new QualifiedName("K2BT_Stepper"));
                // A missing user control in the model is reported, and validation carries on to
                // the property checks below.
                if (stepperUserControl == null)
                {
                    output.Add(new OutputError(Resources.Messages.StepperUserControlNotFoundInKB, MessageLevel.Error, new FormDesignerPosition(this)));
                    isValid = false;
                }

                // Step, Min and Max are checked in that order, and the first empty one ends
                // validation with a single error. For example, Step "1", Min "" and Max "" report
                // only the Min error. The Combo, data provider and image region checks then never
                // run in that pass.
                if (string.IsNullOrEmpty(this.NumericControlTypeStep))
                {
                    output.Add(new OutputError(Resources.Messages.StepPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }

                if (string.IsNullOrEmpty(this.NumericControlTypeMinValue))
                {
                    output.Add(new OutputError(Resources.Messages.MinValuePropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }

                if (string.IsNullOrEmpty(this.NumericControlTypeMaxValue))
                {
                    output.Add(new OutputError(Resources.Messages.MaxValuePropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
            }

            // Combo and LanviRa_Combo share three independent checks: layout generator, placement
            // and add-item component. Each one that fails adds its own error.
            if (this.ControlType == LanviRaControlType_Enum.Combo || this.ControlType == LanviRaControlType_Enum.LanviRa_Combo)
            {
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GXUnifiedLayout)
                {
                    output.Add(new OutputError(Resources.Messages.DynamicComboLanviRaOnlySupportedInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                    isValid = false;
                }

                // A dropdown placed anywhere under grid columns or a free-style section is
                // refused, whatever the depth of nesting.
                if (base.IsInsideParentType<GridColumnsNode>() || base.IsInsideParentType<FreeStyleSectionNode>())
                {
                    output.Add(new OutputError(Resources.Messages.DynamicComboLanviRaNotSupportedInsideGrids, MessageLevel.Error, new FormDesignerPosition(this)));
                    isValid = false;
                }

                // Only a null component fails here, and only when EnableAddItem is set.
                if (this.EnableAddItem && this.NewItemComponent == null)
                {
                    output.Add(new OutputError(Resources.Messages.NewItemComponentCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    isValid = false;
                }
            }

            // Suggest repeats the Combo checks with its own layout and grid messages, but shares
            // the NewItemComponent message.
            if (this.ControlType == LanviRaControlType_Enum.Suggest)
            {
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GXUnifiedLayout)
                {
                    output.Add(new OutputError(Resources.Messages.SuggestLanviRaOnlySupportedInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                    isValid = false;
                }

                if (base.IsInsideParentType<GridColumnsNode>() || base.IsInsideParentType<FreeStyleSectionNode>())
                {
                    output.Add(new OutputError(Resources.Messages.SuggestLanviRaNotSupportedInsideGrids, MessageLevel.Error, new FormDesignerPosition(this)));
                    isValid = false;
                }

                if (this.EnableAddItem && this.NewItemComponent == null)
                {
                    output.Add(new OutputError(Resources.Messages.NewItemComponentCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    isValid = false;
                }
            }

            // The only rule for a Switch here is the layout generator. The switch value properties
            // are not checked.
            if (this.ControlType == LanviRaControlType_Enum.Switch)
            {
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GXUnifiedLayout)
                {
                    output.Add(new OutputError(Resources.Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                    isValid = false;
                }
            }

            // The provider checks apply only when the source is DataProvider and the control is
            // DynamicComboBox, Radio, Combo or LanviRa_Combo, or is Edit with InputType
            // Descriptions. Other control types keep a DataProvider value without any check.
            if (this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider &&
                (this.ControlType == LanviRaControlType_Enum.DynamicComboBox || this.ControlType == LanviRaControlType_Enum.Radio ||
                 this.ControlType == LanviRaControlType_Enum.Combo || this.ControlType == LanviRaControlType_Enum.LanviRa_Combo ||
                 (this.ControlType == LanviRaControlType_Enum.Edit && this.InputType == InputType_Enum.Descriptions)))
            {
                // A missing provider reference stops the provider checks after one error. The SDT
                // and field checks below run only in the else branch.
                if (this.DataProvider == null)
                {
                    output.Add(new OutputError(Resources.Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    isValid = false;
                }
                else
                {
                    // The casts with as give null for an object of another type. With the
                    // null-conditional chain below, a missing provider, a missing OutputSDT
                    // property or a non-SDT result all end in the same "output SDT not found"
                    // error, where dp?.Name may be null.
                    DataProvider dp = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
                    SDT dataProviderSDT = dp?.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(dp.Model) as SDT;

                    if (dataProviderSDT == null)
                    {
                        output.Add(new OutputError(string.Format(Resources.Messages.DataProviderOutputSDTNotFound, dp?.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                        isValid = false;
                    }
                    else
                    {
                        // Either the provider's OutputCollection flag or a collection root in the
                        // SDT satisfies this. For example, OutputCollection false with a
                        // collection root passes, and only both false raises the error.
                        if (!dp.GetPropertyValue<bool>("OutputCollection") && !dataProviderSDT.SDTStructure.Root.IsCollection)
                        {
                            output.Add(new OutputError(Resources.Messages.TheSDTReturnedByDataproviderMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this)));
                            isValid = false;
                        }

                        // A Combo or LanviRa_Combo whose provider returns the SDT named
                        // "K2BT_ExtendedControlValues" skips all the item field checks below. For
                        // every other control type, or any other SDT, ItemValues and
                        // ItemDescriptions are required.
                        bool usesExtendedControlValues = (this.ControlType == LanviRaControlType_Enum.LanviRa_Combo || this.ControlType == LanviRaControlType_Enum.Combo)
                            && dataProviderSDT.Name == "K2BT_ExtendedControlValues";

                        if (!usesExtendedControlValues)
                        {
                            #region Checking DataProviderItemValues
                            // The item value is required. A non-empty name must match an SDTItem
                            // among the root's direct Items, ignoring case, and an entry that is
                            // not an SDTItem counts as not found.
                            string dpItemValue = this.DataProviderItemValues;

                            if (string.IsNullOrEmpty(dpItemValue))
                            {
                                output.Add(new OutputError(Resources.Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
                                isValid = false;
                            }
                            else if (!(dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is Jalnora.Genexus.Common.Parts.SDT.SDTItem))
                            {
                                output.Add(new OutputError(string.Format(Resources.Messages.FieldNotFoundInDataProvider, dpItemValue, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                                isValid = false;
                            }
                            #endregion

                            #region Checking DataProviderItemDescriptions
                            string dpItemDescription = this.DataProviderItemDescriptions;

                            if (string.IsNullOrEmpty(dpItemDescription))
                            {
                                output.Add(new OutputError(Resources.Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
                                isValid = false;
                            }
                            else
                            {
                                // The description lookup uses the same case-insensitive root-level
                                // match. The match must then be a string type. For example, a
                                // numeric field gives the "must be string" error rather than "not
                                // found".
                                var productionElement = dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as Jalnora.Genexus.Common.Parts.SDT.SDTItem;

                                if ((productionElement == null))
                                {
                                    output.Add(new OutputError(string.Format(Resources.Messages.FieldNotFoundInDataProvider, dpItemDescription, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                                    isValid = false;
                                }
                                else if (productionElement.Type != Jalnora.Genexus.Common.eDBType.CHARACTER &&
                                         productionElement.Type != Jalnora.Genexus.Common.eDBType.VARCHAR &&
                                         productionElement.Type != Jalnora.Genexus.Common.eDBType.LONGVARCHAR)
                                {
                                    output.Add(new OutputError(string.Format(Resources.Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new FormDesignerPosition(this)));
                                    isValid = false;
                                }
                            }
                            #endregion

                            #region Checking DataProviderItemImages, DataProviderItemDetails, DataProviderItemTrailingText
                            // The call comes before && isValid so that it always runs and reports
                            // its error even after an earlier failure. With the operands the other
                            // way round, a false isValid would short-circuit and skip the check.
                            isValid = ValidateThatSDTFieldExists(output, dp, dataProviderSDT, this.DataProviderItemImages) && isValid;

                            isValid = ValidateThatSDTFieldExists(output, dp, dataProviderSDT, this.DataProviderItemDetails) && isValid;

                            isValid = ValidateThatSDTFieldExists(output, dp, dataProviderSDT, this.DataProviderItemTrailingText) && isValid;
                            #endregion
                        }
                    }
                }
            }

            // An ImageRegionSelector needs the unified layout generator and a valid regions
            // provider, and both are checked independently.
            if (this.ControlType == LanviRaControlType_Enum.ImageRegionSelector)
            {
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GXUnifiedLayout)
                {
                    output.Add(new OutputError(Resources.Messages.ImageRegionSelectorCanInlyBeUsedInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                    isValid = false;
                }

                // &= on bool does not short-circuit, so IsValidPropertyValue runs and adds its own
                // messages even when isValid is already false.
                isValid &= Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ImageRegionsDefinitionDataproviderProperty.IsValidPropertyValue(this.Model, this.ImageRegionsDefinitionDataprovider, output, new FormDesignerPosition(this));
            }

            return isValid;
        }

        /// <summary>
        /// Checks an optional field name against the provider's SDT. A null or empty name passes
        /// with no message. Otherwise the name must match an SDTItem among the root's direct Items,
        /// ignoring case. Any other result adds a "not found" error naming the field and the
        /// provider, and returns false.
        /// </summary>
        private bool ValidateThatSDTFieldExists(OutputMessages output, DataProvider dp, SDT dataProviderSDT, string fieldName)
        {
            if (string.IsNullOrEmpty(fieldName))
            {
                return true;
            }

            var productionElement = dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(fieldName, StringComparison.InvariantCultureIgnoreCase));

            if (!(productionElement is Jalnora.Genexus.Common.Parts.SDT.SDTItem))
            {
                output.Add(new OutputError(string.Format(Resources.Messages.FieldNotFoundInDataProvider, fieldName, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        #endregion

        #region IGetTypedObject Members

        /// <summary>
        /// Returns the type information of the parent that this control displays. A variable or SDT
        /// variable gives its TypeInfo. An AttributeNode whose Attribute is null gives null, so
        /// callers must allow for null. Any other parent throws WebPanelDesignerException.
        /// </summary>
        public Jalnora.Genexus.Common.ITypedObject GetTypedObject()
        {
            if (this.Parent is VariableNode)
            {
                return (Jalnora.Genexus.Common.ITypedObject)((VariableNode)this.Parent).TypeInfo;
            }
            else if (this.Parent is AttributeNode)
            {
                if (((AttributeNode)this.Parent).Attribute == null)
                {
                    return null;
                }

                return (Jalnora.Genexus.Common.ITypedObject)((AttributeNode)this.Parent).TypeInfo;
            }
            else if (this.Parent is SDTVariableNode)
            {
                return (Jalnora.Genexus.Common.ITypedObject)((SDTVariableNode)this.Parent).TypeInfo;
            }

            throw new WebPanelDesignerException(Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo);
        }

        #endregion

        /// <summary>
        /// EnableAddItem counts only for Combo, Suggest and LanviRa_Combo. For any other control
        /// type this returns false even when the flag is set.
        /// </summary>
        public bool HasAddItemEnabled()
        {
            // These are the same three control types for which InternalValidateData requires a
            // NewItemComponent when EnableAddItem is set, so the two stay consistent.
            if (this.ControlType == LanviRaControlType_Enum.Combo || this.ControlType == LanviRaControlType_Enum.Suggest ||
                this.ControlType == LanviRaControlType_Enum.LanviRa_Combo)
            {
                return this.EnableAddItem;
            }

            return false;
        }

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20028;
        }

        /// <summary>
        /// This is an explicit interface member, so Model is reached this way only through an
        /// IControlInfoProperties reference. It returns the node's own Model.
        /// </summary>
        Jalnora.Architecture.Common.Objects.KBModel IControlInfoProperties.Model => this.Model;
    }


}
