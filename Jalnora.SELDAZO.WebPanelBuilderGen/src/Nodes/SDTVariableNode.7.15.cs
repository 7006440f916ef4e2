/*
 * Describes a designer node for an SDT variable shown in a grid and turns its settings into
 * generated web form code. The class attributes declare controls, variables and methods by string
 * ID, and the members below use those same IDs: GetFormDefinitionVariables yields variables under
 * the VariableDef IDs, and GetGeneratedMethods and OnGenerate use the MethodDef IDs.
 * GetGeneratedMethods emits two source strings only when NeedShowGridKey is true. That property
 * reads the DataProvider child node. OnGenerate writes extended-control initialization into the
 * current block according to the concrete ControlInfoNode type, then always writes the modal
 * confirm and cancel handling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Udm.Framework.References;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of each ControlDef, VariableDef and MethodDef below is the key the code
    // uses later. Examples are "IsVisibleSDTVariable" in the FormVariable constructors and
    // "LanviRaDynamicComboSetValues" in GetControlNameFromId and GeneratedMethod. Renaming an ID
    // here means changing those string literals as well.
    [NodeDefinition("SDTVariable"
   , false
   , "LanviRa.Resources.Icons, SDT"
   , typeof(Icons)
   , InternalNameVisible = false
   , InternalNameDescription = "Name"
   , CaptionProperties = "SDT:Field")]

    #region Control Definition
    [ControlDef("Label", ControlType_Enum.Literal, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Literal, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Literal, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Literal, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Literal, ControlVisibilityType_Enum.Visible, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Literal, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Literal, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.Visible, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Literal, ControlVisibilityType_Enum.Visible, "SDTVar_{InternalName}", true)]
    #endregion

    #region Variable Definition
    [VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Out, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Out, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Out, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Out, "{InternalName}_SourceDPItem", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Out, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Out, "GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Out, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Out, "SelectionSummary_{InternalName}", true)]
    #endregion

    #region Method Definition
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "&{InternalName}.CreateItem", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'{InternalName}_SetValues'", true)]
    #endregion

    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
        , INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn
        , IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
    {
        /// <summary>
        /// Backing cache for the WebPanelDesignerSettings property. It is protected, so a subclass
        /// can preset it and skip the lookup.
        /// </summary>
        protected WebPanelDesignerSettings _WebPanelDesignerSettings;

        public WebPanelDesignerSettings WebPanelDesignerSettings
        {
            get
            {
                // The settings are resolved once and cached. When Parent is not a GridNode, the
                // `as` cast passes null to the lookup. If the lookup returns null, nothing is
                // cached and every later access repeats the lookup.
                if (_WebPanelDesignerSettings == null)
                    _WebPanelDesignerSettings = WebPanelDesignerSettings.GetWebPanelDesignerSettings(Parent as GridNode);

                return _WebPanelDesignerSettings;
            }
        }

        #region IVariablesDefinitionGenerator Members
        /// <summary>
        /// Lazy iterator, so each condition is checked only when the caller enumerates. It yields
        /// zero to four variables in a fixed order: IsVisible, GridKey, RowSelection,
        /// SelectionSummary. Each is a fresh Variable built from varParts and tagged with the
        /// matching VariableDef ID.
        /// </summary>
        public IEnumerable<FormVariable> GetFormDefinitionVariables()
        {
            #region FormVariable/IsVisible
            // The visibility flag variable exists only for a visible node that also reports it
            // needs one. Its type is fixed to boolean rather than taken from the SDT item.
            if (Visible && NeedsIsVisibleVariable())
            {
                Variable varIsVisible = new Variable(varParts);
                varIsVisible.DataType = eDBType.BOOLEAN;
                yield return new FormVariable(varIsVisible, "IsVisibleSDTVariable");
            }
            #endregion

            #region FormVariable/GridKey
            // Both SelectedKey and NeedShowGridKey must be true. So a node without a DataProvider
            // child, or with Sorted false, never gets a grid key variable, even when SelectedKey
            // is set.
            if (SelectedKey && NeedShowGridKey)
            {
                Variable varGridKey = new Variable(varParts);
                // The grid key takes its type from the SDT item, like the row selection and
                // selection summary variables below.
                DefineVariableBasedOnSDTITem(varGridKey);

                yield return new FormVariable(varGridKey, "GridKeySDT");
            }
            #endregion

            #region FormVariable/RowSelection
            // The row selection variable depends only on GenerateRowSelectionVariable, independent
            // of the visibility and key checks above.
            if (GenerateRowSelectionVariable)
            {
                Variable varSelection = new Variable(varParts);
                DefineVariableBasedOnSDTITem(varSelection);
                yield return new FormVariable(varSelection, "RowSelectionVariable");
            }
            #endregion

            #region FormVariable/SelectionSummary
            // GetParent looks for a BaseGridNode ancestor. When there is none, no selection
            // summary variable is produced. When there is one, the grid decides per column through
            // NeedsSelectionSummary(this).
            BaseGridNode gridNode = GetParent<BaseGridNode>();
            if (gridNode != null && gridNode.NeedsSelectionSummary(this))
            {
                Variable varSelectionSummary = new Variable(varParts);
                DefineVariableBasedOnSDTITem(varSelectionSummary);
                yield return new FormVariable(varSelectionSummary, "SelectionSummaryVariable");
            }
            #endregion
        }
        #endregion

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Only the IsVisible default is fixed here, as the literal text "True" rather than a bool.
        /// Every other default type falls through to the architecture default.
        /// </summary>
        public string GetDefaultValue(NodeDefaultValueType type)
        {
            if (type == NodeDefaultValueType.IsVisible)
                return "True";

            return GetArchitectureDefaultValue(type);
        }

        #endregion

        #region IElementRelativePosition Members

        /// <summary>
        /// Returns false unconditionally, as does Trailing below, whatever the node's settings.
        /// </summary>
        public bool Leading()
        {
            return false;
        }

        public bool Trailing()
        {
            return false;
        }

        #endregion

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Answers by exact type membership in the seven-entry array. Contains compares Type
        /// objects for equality, so typeof(LinkNode) returns true, but a class derived from
        /// WebGridNode returns false.
        /// </summary>
        public bool GetVisibleNodes(Type nodeType)
        {
            var nodes = new[]  {typeof(ControlInfoNode),
                                    typeof(ControlLabelNode),
                                    typeof(LinkNode),
                                    typeof(PopOverNode),
                                    typeof(TabControlNode),
                                    typeof(WebGridNode),
                                    typeof(BootstrapGridNode)};

            return nodes.Contains(nodeType);
        }

        #endregion

        #region IGetAvailableConditionalColumnClasses Members

        /// <summary>
        /// ControlInfoNode is always offered as a conditional column class. PopOverNode is added
        /// only for a read-only column, so an editable column yields a single type.
        /// </summary>
        public IEnumerable<Type> GetAvailableColumnClassesNodes()
        {
            yield return typeof(ControlInfoNode);

            if (Readonly)
                yield return typeof(PopOverNode);
        }

        #endregion

        #region IMethodsGenerator Members

        /// <summary>
        /// Builds the source of the CreateItem event for the dynamic combo. It takes the new-item
        /// component and its parameters from the ControlInfoNode child named "CreateItem". The
        /// explicit cast to IGridSDTVariableNode_Base selects that interface's GridSDTVariable
        /// implementation.
        /// </summary>
        protected virtual string GetLanviRaDynamicComboCreateItemMethod()
        {
            StringBuilder createMethodSource = new StringBuilder();
            ControlInfoNode createItem = GetChildByType<ControlInfoNode>("CreateItem");

            LanviRaExtendedControlsHelper.AppendCreateItemCode(createMethodSource, createItem.NewItemComponent, createItem.NewItemParameters, InternalName,
                                                                ((IGridSDTVariableNode_Base)this).GridSDTVariable, GetModelContext().Target);
            return createMethodSource.ToString();
        }

        /// <summary>
        /// Builds the '{InternalName}_SetValues' subroutine text. Every setting is read from the
        /// DataProvider child. The DataSource text picks one of two generators: one driven by a
        /// data provider, one driven by a domain.
        /// </summary>
        protected virtual string GetLanviRaDynamicComboSetValuesMethod()
        {
            StringBuilder setValuesSource = new StringBuilder();
            string setValuesMethodName = GetControlNameFromId("LanviRaDynamicComboSetValues");
            // Initial dependencies come from the StdDynamicComboNode child, or the last node of
            // that type, as resolved by GetItemOrLastByType.
            string initialDependencies = GetItemOrLastByType<StdDynamicComboNode>().InitialDependencies;
            AttributeBaseNode dataProvider = this.GetChildByGuidOrName<AttributeBaseNode>(eAttRefs.DataProvider);
            string dataSource = dataProvider == null ? "" : ((ParseableString)dataProvider.GetProperty(eAttRefs.DataSource)).Data;
            string domainName = dataProvider == null ? "" : ((ParseableString)dataProvider.GetProperty(eAttRefs.DataSourceDomain)).Data;
            DataProvider defaultItemDataProvider = DataProvider.Get(GetModelContext().Target, ((ParseableString)dataProvider.GetProperty(eAttRefs.DefaultItemDataProvider)).Data);
            string defaultItemDataProviderParameters = ((ParseableString)dataProvider.GetProperty(eAttRefs.DefaultItemDataProviderParameters)).Data;
            string defaultItemDomainName = ((ParseableString)dataProvider.GetProperty(eAttRefs.DefaultItemDataProviderDomain)).Data;
            string categoryDomainName = ((ParseableString)dataProvider.GetProperty(eAttRefs.CategoryDomain)).Data;
            // A category domain stored as the two-quote literal '' is normalized to an empty
            // string before any later use.
            if (categoryDomainName == "''")
                categoryDomainName = "";

            // A DataSource beginning with either SDT prefix selects the data provider path. Here
            // domainName, read from DataSourceDomain, is looked up as a DataProvider. The
            // default-item provider is passed by qualified name, or as "" when its lookup returned
            // null.
            if (dataSource.StartsWith(DefaultValues.DATASOURCE_PREFIX_LONG_SDT) || dataSource.StartsWith(DefaultValues.DATASOURCE_PREFIX_SHORT_SDT))
            {
                LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDatasourceDataProvider(setValuesSource, setValuesMethodName, initialDependencies,
                                                                                                    InternalName, DataProvider.Get(GetModelContext().Target, domainName),
                                                                                                    defaultItemDataProvider == null ? "" : defaultItemDataProvider.QualifiedName,
                                                                                                    defaultItemDataProviderParameters,
                                                                                                    eAttDefBaseRefs.ImageRegionsDefinition.Name,
                                                                                                    eAttDefBaseRefs.ImageRegionsDefinitionParameters.Name,
                                                                                                    DefaultValues.VariableDefVarName.K2BDynamicComboValues,
                                                                                                    DefaultValues.VariableDefVarName.K2BDynamicComboCategoryValue,
                                                                                                    GetModelContext().Target);
            }
            else
            {
                // On the domain path, the whole DataSource text is used as a Domain name. The
                // DataSourceDomain value is still passed separately as domainName.
                string dataDomainName = (string)((ParseableString)dataProvider.GetProperty(eAttRefs.DataSource)).Data;

                LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDatasourceDomain(setValuesSource, setValuesMethodName, initialDependencies, InternalName, domainName, Domain.Get(GetModelContext().Target, dataDomainName), GetModelContext().Target);
            }

            return setValuesSource.ToString();
        }

        /// <summary>
        /// When NeedShowGridKey is false, the iterator ends at once and neither method body is
        /// built. Otherwise it yields CreateItem first and SetValues second, and each body is
        /// computed only when enumeration reaches it.
        /// </summary>
        public IEnumerable<GeneratedMethod> GetGeneratedMethods()
        {
            if (NeedShowGridKey == false)
                yield break;

            // The IDs passed here must match the MethodDef attributes on the class so that each
            // body attaches to its declared event or subroutine.
            yield return new GeneratedMethod("LanviRaDynamicComboCreateItem", this, GetLanviRaDynamicComboCreateItemMethod());
            yield return new GeneratedMethod("LanviRaDynamicComboSetValues", this, GetLanviRaDynamicComboSetValuesMethod());
        }
        #endregion

        #region IStandardGridColumn Members

        /// <summary>
        /// True only when a ConvertedAttributeNode child matches DataProvider by GUID or name and
        /// its Sorted property is true. This one value gates both the grid key variable and the
        /// generated methods.
        /// </summary>
        public bool NeedShowGridKey
        {
            get
            {
                ConvertedAttributeNode dataProvider = this.GetChildByGuidOrName<ConvertedAttributeNode>(eAttRefs.DataProvider);
                if (dataProvider == null)
                    return false;

                // The unboxing cast expects the Sorted property to hold a bool.
                return (bool)dataProvider.GetProperty(eAttRefs.Sorted);
            }
        }

        #endregion

        #region IWebFormGenerator Members

        /// <summary>
        /// Writes runtime setup for the SDT variable into context.CurrentBlock. The branch is
        /// chosen by the exact runtime type of the ControlInfoNode, so subclasses of
        /// StdDynamicComboNode or AutoCompleteNode match neither branch. The two branches differ
        /// only in the control type enum and in using the Combo or the AutoComplete control ID.
        /// </summary>
        public virtual void OnGenerate(IWebFormGeneratorContext context)
        {
            // There may be no GridNode ancestor. In that case every call below receives false for
            // the buffered-grid flag.
            GridNode gridNode = this.GetParent<GridNode>();
            ControlInfoNode controlInfo = GetItemOrLastByType<ControlInfoNode>();
            if (controlInfo != null)
            {
                // A dynamic combo gets the extended-control initialization followed by the image
                // region selector. That selector reads the image regions provider and its
                // parameters from the ControlInfoNode's children.
                if (controlInfo.GetType() == typeof(StdDynamicComboNode))
                {
                    LanviRaExtendedControlsHelper.AppendLanviRaExtendedControlInitialization(context.CurrentBlock, LanviRaControlType_Enum.DYNAMIC_COMBO, GetControlNameFromId(EDataProviderGenerationControlName.Combo),
                                                                                                 GetControlNameFromId("LanviRaDynamicComboSetValues"),
                                                                                                 GetEventNameFromId(EControlEventNameActual.EventClick),
                                                                                                 GetControlNameFromId(EControlInfoGenerationControlName.CreateItem),
                                                                                                 context.GetProperty(GridGeneratorProperties.CurrentChildContext, null) as string,
                                                                                                 gridNode == null ? false : gridNode.BufferedGrid);

                    LanviRaExtendedControlsHelper.AppendImageRegionSelectorInitialization(context.CurrentBlock, GetControlNameFromId(EDataProviderGenerationControlName.Combo), controlInfo.GetChildByGuidOrName<AttributeBaseNode>(eAttDefBaseRefs.ImageRegionsDefinition).Data as DataProvider, controlInfo.GetChildByGuidOrName<AttributeBaseNode>(eAttDefBaseRefs.ImageRegionsDefinitionParameters).Value as string);
                }
                else if (controlInfo.GetType() == typeof(AutoCompleteNode))
                {
                    // An autocomplete gets the same two initialization calls as the combo, but
                    // with the AUTOCOMPLETE type and the AutoComplete control name.
                    LanviRaExtendedControlsHelper.AppendLanviRaExtendedControlInitialization(context.CurrentBlock, LanviRaControlType_Enum.AUTOCOMPLETE, GetControlNameFromId(EDataProviderGenerationControlName.AutoComplete),
                                                                                                 GetControlNameFromId("LanviRaDynamicComboSetValues"),
                                                                                                 GetEventNameFromId(EControlEventNameActual.EventClick),
                                                                                                 GetControlNameFromId(EControlInfoGenerationControlName.CreateItem),
                                                                                                 context.GetProperty(GridGeneratorProperties.CurrentChildContext, null) as string,
                                                                                                 gridNode == null ? false : gridNode.BufferedGrid);

                    LanviRaExtendedControlsHelper.AppendImageRegionSelectorInitialization(context.CurrentBlock, GetControlNameFromId(EDataProviderGenerationControlName.AutoComplete), controlInfo.GetChildByGuidOrName<AttributeBaseNode>(eAttDefBaseRefs.ImageRegionsDefinition).Data as DataProvider, controlInfo.GetChildByGuidOrName<AttributeBaseNode>(eAttDefBaseRefs.ImageRegionsDefinitionParameters).Value as string);
                }
            } 

            // This and the cancel call below run whether or not a ControlInfoNode was found or
            // matched. They always pass the DYNAMIC_COMBO type and "NEW". Both receive the current
            // child context and row from the generator context, and both refer to the SetValues
            // subroutine's event name.
            LanviRaExtendedControlsHelper.AppendModalConfirmedCode(context.CurrentBlock, LanviRaControlType_Enum.DYNAMIC_COMBO, GetControlNameFromId(EControlInfoGenerationControlName.CreateItem), "NEW", InternalName,
                                                                  GetModelContext().Target, GetEventNameFromId(EControlEventNameActual.EventNewObjectOk),
                                                                  GetEventNameFromId("LanviRaDynamicComboSetValues"),
                                                                  context.GetProperty(GridGeneratorProperties.CurrentChildContext, null) as string,
                                                                  context.GetProperty(GridGeneratorProperties.CurrentChildRow, null) as string,
                                                                  gridNode == null ? false : gridNode.BufferedGrid);
            
            // The cancel handler is appended after the confirm handler and uses the
            // NewObjectCancel event name instead of NewObjectOk.
            LanviRaExtendedControlsHelper.AppendModalCancelledCode(context.CurrentBlock, GetControlNameFromId(EControlInfoGenerationControlName.CreateItem),
                                                                    GetEventNameFromId(EControlEventNameActual.EventNewObjectCancel),
                                                                    GetEventNameFromId("LanviRaDynamicComboSetValues"),
                                                                    context.GetProperty(GridGeneratorProperties.CurrentChildContext, null) as string,
                                                                    context.GetProperty(GridGeneratorProperties.CurrentChildRow, null) as string,
                                                                    gridNode == null ? false : gridNode.BufferedGrid);
        }


        /// <summary>
        /// Contributes no client-side code; all of this node's output is written in OnGenerate.
        /// </summary>
        public void OnGenerateClient(IWebFormGeneratorContext context)
        { }

        /// <summary>
        /// Contributes no server-side code either.
        /// </summary>
        public void OnGenerateServer(IWebFormGeneratorContext context)
        { }
        #endregion
    }
}
