/*
 * Builds generated source text for a structured-type variable node in a web panel designer: a
 * SetValues subroutine and a CreateItem event for its combo or toggle control, plus the code for a
 * confirmed modal and the column header and cell class assignments used when the node is a grid
 * column. The class attributes declare keyed controls, variables and methods whose names are
 * templated on the node's InternalName. The methods read several of those keys back through
 * GetPropertyValue, read control settings from the node's ControlInfoNode child and form settings
 * from the WebFormNode two levels up, and write their output into a StringBuilder. Each method
 * works on its own, with no shared fields between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Generator Attribute descriptors

    // Each descriptor pairs a key, the first argument, with a name template containing
    // {InternalName}. The methods below read keys such as "Variable", "SELDAZODynamicComboValues"
    // and "LanviRaDynamicComboSetValues" through GetPropertyValue, so renaming a key here requires
    // matching changes in those calls.
    [ControlDef("Variable", ControlType_Enum.HtmlTextBlock, ControlVisibilityType_Enum.IsVisibleInClient, "SDTVar_{InternalName}")]
    [ControlDef("ContextHelpImage", ControlType_Enum.HtmlTextBlock, ControlVisibilityType_Enum.IsVisibleInClient, "{InternalName}_var_ContextHelpImage")]
    [ControlDef("GridSettingsContainer", ControlType_Enum.HtmlTextBlock, ControlVisibilityType_Enum.IsVisibleInClient, "{InternalName}_GridSettingsContainer")]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.IsVisibleInClient, "S_{InternalName}")]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.HtmlTextBlock, ControlVisibilityType_Enum.IsVisibleInClient, "RunTimeSelector_TextBlock_{InternalName}")]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.HtmlTextBlock, ControlVisibilityType_Enum.IsVisibleInClient, "{InternalName}_ColumnsFilterSection")]
    [ControlDef("TableContainer", ControlType_Enum.HtmlTextBlock, ControlVisibilityType_Enum.IsVisibleInClient, "Table_Container_{InternalName}")]
    [ControlDef("RequiredTextBlock", ControlType_Enum.HtmlTextBlock, ControlVisibilityType_Enum.IsVisibleInClient, "TextBlock_var_Required_{InternalName}")]
    [ControlDef("Label", ControlType_Enum.HtmlTextBlock, ControlVisibilityType_Enum.IsVisibleInClient, "TextBlock_var_{InternalName}")]
    [ControlDef("LeftText", ControlType_Enum.HtmlTextBlock, ControlVisibilityType_Enum.IsVisibleInClient, "{InternalName}_var_LeftText")]
    [ControlDef("RightText", ControlType_Enum.HtmlTextBlock, ControlVisibilityType_Enum.IsVisibleInClient, "{InternalName}_var_RightText")]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.IsVisibleInServer, "&{InternalName}.CreateItem")]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.IsVisibleInServer, "'{InternalName}_SetValues'")]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.IsVisibleInClient, "{InternalName}_DynamicComboCategoryValue")]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.IsVisibleInClient, "{InternalName}_SourceDPItem")]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.IsVisibleInClient, "{InternalName}_DynamicComboValue")]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.IsVisibleInClient, "{InternalName}_DynamicComboValues")]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.IsVisibleInClient, "SelectionSummary_{InternalName}")]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.IsVisibleInClient, "GridKey_{InternalName}")]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.IsVisibleInClient, "IsVisibleSDTVar_{InternalName}")]
    
    #endregion

    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
        InternalNameDescription = "Name", InternalNameVisible = false, CaptionProperties = "SDT:Field")]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses,
                                                               INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, ICustomizableColumn, IMethodsGenerator,
                                                               IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
    {
        #region Methods

        // Returns null unless the control type is a dynamic combobox or a toggle. Otherwise it
        // returns the text built for the configured data source, which is an empty string when the
        // data source matches none of the three handled cases.
        [BaseDesignerNodeMethodImplementer("LanviRaDynamicComboSetValues")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GenerateLanviRaDynamicComboSetValuesSubroutine()
        {
            // The ControlInfoNode child holds the control's configuration: its type, data source,
            // referenced attributes and data provider settings.
            ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
            if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType())
            {
                ControlDataSourceFrom_Enum controlDataSource = controlInfoNode.ControlDataSource;
                // Each reference is resolved against the model and cast with "as", so an unset
                // reference, or one that resolves to something other than an Attribute, becomes
                // null and is passed on as null.
                Attribute itemCategoryAttribute = controlInfoNode.ItemCategoryAttribute?.Resolve(Model) as Attribute;
                Attribute attributeFor2ndDynamicComboValue = controlInfoNode.SecondDynamicComboValueAttribute?.Resolve(Model) as Attribute;
                Attribute attributeFor3rdDynamicComboValue = controlInfoNode.ThirdDynamicComboValueAttribute?.Resolve(Model) as Attribute;
                Attribute dynamicComboCategoryValueAttribute = controlInfoNode.CategoryAttribute?.Resolve(Model) as Attribute;
                Attribute itemTextAttribute = controlInfoNode.TextAttribute?.Resolve(Model) as Attribute;
                Attribute itemValueAttribute = controlInfoNode.ValueAttribute?.Resolve(Model) as Attribute;
                // Splits the static items on semicolons, trims each item and drops blank ones: "
                // A; B ;;C" gives A, B, C. If StaticValueItems or its text is null, the whole
                // chain short-circuits and the "??" supplies an empty sequence, so the helper
                // never receives null.
                IEnumerable<string> staticValueItems = controlInfoNode.StaticValueItems?.ToString()?.Split(';')
                                                                      .Select(v => v.Trim())
                                                                      .Where(v => !String.IsNullOrWhiteSpace(v))
                                                       ?? System.Linq.Enumerable.Empty<string>();
                bool cascade = controlInfoNode.Cascade;
                // These are the generated variable names declared by the VariableDef descriptors
                // above, read back from this node's properties rather than rebuilt from
                // InternalName.
                string sourceDPItemVariable = (string)GetPropertyValue("SELDAZODynamicComboSourceDPItem");
                string valuesVariable = (string)GetPropertyValue("SELDAZODynamicComboValues");
                string categoryValueVariable = (string)GetPropertyValue("SELDAZODynamicComboCategoryValue");
                string valueVariable = (string)GetPropertyValue("SELDAZODynamicComboValue");
                string variableName = (string)GetPropertyValue("Variable");
                DataProvider dataProvider = controlInfoNode.DataProvider?.Resolve(Model) as DataProvider;
                string dataProviderParameters = controlInfoNode.DataProviderParameters?.ToString();
                string dataProviderValueField = controlInfoNode.DataProviderValueField;
                string dataProviderTextField = controlInfoNode.DataProviderTextField;
                string dataProviderCategoryField = controlInfoNode.DataProviderCategoryField;
                string dataProviderDependentField = controlInfoNode.DataProviderDependentField;
                string dataProviderThirdDependentField = controlInfoNode.DataProviderThirdDependentField;
                // A direct cast, so a Model that is not a KBModel throws InvalidCastException
                // here, before any branch runs.
                KBModel model = (KBModel)Model;
                StringBuilder sb = new StringBuilder();
                // Exactly one branch writes into sb. A data source value outside these three cases
                // leaves sb empty.
                switch (controlDataSource)
                {
                    case ControlDataSourceFrom_Enum.Dynamicly:
                        // Attribute-based source: the helper receives every resolved attribute,
                        // the static items and the cascade settings, any of which may be null or
                        // empty, and appends the subroutine body directly to sb.
                        LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDatasourceAttributes(sb,
                                                                                                          controlInfoNode.ControlType,
                                                                                                          itemCategoryAttribute,
                                                                                                          attributeFor2ndDynamicComboValue,
                                                                                                          attributeFor3rdDynamicComboValue,
                                                                                                          dynamicComboCategoryValueAttribute,
                                                                                                          itemTextAttribute,
                                                                                                          itemValueAttribute,
                                                                                                          staticValueItems,
                                                                                                          cascade,
                                                                                                          valuesVariable,
                                                                                                          categoryValueVariable,
                                                                                                          valueVariable,
                                                                                                          variableName,
                                                                                                          controlInfoNode.IsDependentCascading,
                                                                                                          controlInfoNode.OneToNCardinality,
                                                                                                          controlInfoNode.ItemsFilterOnCascade);
                        break;

                    case ControlDataSourceFrom_Enum.DataProvider:
                        // Data provider source: the provider reference may resolve to null, and
                        // the field names are passed as plain strings exactly as configured on the
                        // ControlInfoNode.
                        sb.AppendSetValuesForDataProviderDataSource(valuesVariable,
                                                                    valueVariable,
                                                                    variableName,
                                                                    dataProvider,
                                                                    dataProviderParameters,
                                                                    sourceDPItemVariable,
                                                                    dataProviderValueField,
                                                                    dataProviderTextField,
                                                                    dataProviderCategoryField,
                                                                    dataProviderDependentField,
                                                                    dataProviderThirdDependentField,
                                                                    model);
                        break;

                    case ControlDataSourceFrom_Enum.Domain:
                        Domain domain;
                        // A domain source is only valid when the variable's type is based on an
                        // enumerated domain; the out parameter then supplies that domain to the
                        // code generator.
                        if (EDBTypeHelper.IsBasedOnEnumeratedDomain(TypeInfo, out domain))
                        {
                            // The name of the variable used to walk the domain elements is read
                            // from this node's properties only in this branch.
                            string domainElementVariable = (string)GetPropertyValue("DomainElement");
                            sb.AppendSetValuesForDomainDataSource(valuesVariable, valueVariable, variableName, domainElementVariable, domain, model);
                        }
                        else
                        {
                            // Throwing stops generation with a designer-level error instead of
                            // emitting a subroutine that has no values to set.
                            throw new WebPanelDesignerException("Datasource From = Domain is only available when variable is based on an enumerated domain");
                        }
                        break;
                }
                return sb.ToString();
            }
            return null;
        }

        // Produces the CreateItem event only for a dynamic combobox that has a ControlInfoNode
        // with EnableAddItem set. Toggles and other control types get null.
        [BaseDesignerNodeMethodImplementer("LanviRaDynamicComboCreateItem")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GenerateLanviRaDynamicComboCreateItemEvent()
        {
            ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
            if (HasDynamicComboboxLanviRaControlType() && controlInfoNode != null)
            {
                // The owning form is two levels up the tree. The "as" cast yields null when that
                // node is not a WebFormNode.
                var webForm = TopLevelParent?.TopLevelParent as WebFormNode;

                // When item creation is disabled, no event is emitted, even though the control is
                // a dynamic combobox.
                if (!controlInfoNode.EnableAddItem)
                {
                    return null;
                }

                StringBuilder sb = new StringBuilder();
                // The form's modal origin, window and web component settings decide how the
                // item-creation program is opened; the program reference and its parameter text
                // come from the control's configuration.
                sb.AppendCodeForItemCreate(webForm.GetProperty("ModalWindowOrigin"),
                                           this.KBObject,
                                           webForm.GetPropertyValue("ModalWindow"),
                                           webForm.GetPropertyValue("ModalWebComponent"),
                                           controlInfoNode.ApplicationProgramAttribute?.Resolve(Model),
                                           controlInfoNode.ApplicationProgramParameters.ToString());
                return sb.ToString();
            }
            return null;
        }

        // Appends the code that runs after a modal is confirmed, combining the form's modal event
        // program and return values with this control's type, its application program and the
        // declared SetValues subroutine name. Unlike the generators above, it performs no
        // control-type check itself, so callers decide when it applies.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AppendModalConfirmedCode(StringBuilder sb)
        {
            ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
            WebFormNode webForm = TopLevelParent?.TopLevelParent as WebFormNode;
            sb.AppendCodeForModalConfirmed(controlInfoNode.ControlType,
                                           webForm.GetProperty("ModalEventProgramName"),
                                           webForm.GetProperty("ModalEventReturnValues"),
                                           webForm.GetProperty("ModalWindowOrigin"),
                                           controlInfoNode.ApplicationProgramAttribute?.Resolve(Model),
                                           GetPropertyValue("LanviRaDynamicComboSetValues"),
                                           webForm.GetPropertyValue("ModalWindow"),
                                           webForm.GetPropertyValue("ModalWebComponent"),
                                           GetPropertyValue("Variable"),
                                           this.KBObject);
        }

        // Appends one assignment of the column header class for this column. In a responsive form,
        // the classes come from the grid's responsive sizes for this column and the four ShowIn
        // visibility flags; in any other form type, the default HTML column classes are used.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string variable = (string)GetPropertyValue("Variable");

            List<string> responsiveClasses;
            responsiveClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(false);
            // The pattern match fails when there is no form two levels up or it is not a
            // WebFormNode, so the default classes are kept.
            if (TopLevelParent?.TopLevelParent is WebFormNode wf && wf.FormType == WebFormGenerators_Enum.Responsive)
            {
                GridNode grid = GetParent<GridNode>();
                responsiveClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(grid.GetColumnResponsiveSizes(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            } 
            // The class expressions are joined with a space literal in the generated syntax. For
            // example, with variable &Items and classes X and Y, the emitted line is
            // &Items.ColumnHeaderClass = X + !" " + Y. The Select only formats each class as a
            // string.
            sb.AppendLine($"{variable}.ColumnHeaderClass = " + String.Join(" + !\" \" + ", responsiveClasses.Select(klass => $"{klass}").ToArray()));
        }

        // Emits the cell class assignment for this column. It uses a Do Case block when
        // conditional classes are configured and a single assignment otherwise; in both paths
        // rowClass, if given, is appended only to the unconditional class list.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string variable = (string)GetPropertyValue("Variable");

            List<string> responsiveClasses;
            // The class list is chosen the same way as in AppendColumnHeaderInitialization:
            // default HTML classes unless the form is responsive.
            responsiveClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(false);
            if (TopLevelParent?.TopLevelParent is WebFormNode wf && wf.FormType == WebFormGenerators_Enum.Responsive)
            {
                GridNode grid = GetParent<GridNode>();
                responsiveClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(grid.GetColumnResponsiveSizes(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }

            // A null ConditionalCellClasses and an empty ConditionalClasses collection both fall
            // through to the plain assignment in the else branch.
            if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
            {
                sb.AppendLine("Do Case");

                // Conditional classes (set by code)
                foreach (ConditionalThemeClass conditionalClass in ConditionalCellClasses.ConditionalClasses)
                {
                    sb.AppendLine("Case " + conditionalClass.Condition);
                    // Each case keeps the column's layout classes and adds its own style. For
                    // example, condition &Amount < 0 with style Red on &Items and class X emits
                    // Case &Amount < 0, then &Items.ColumnClass = X + !" " + StyleClass:Red.
                    sb.AppendLine($"{variable}.ColumnClass = " + String.Join(" + !\" \" + ", responsiveClasses.Select(klass => $"{klass}").ToArray()) + " + !\" \" + StyleClass:" + conditionalClass.Style);
                }

                // rowClass is added only after the loop, so it appears in the Otherwise assignment
                // but never in the conditional cases. This also means the Add mutates the list
                // returned by the helper, not a copy.
                sb.AppendLine("Otherwise");
                if (!String.IsNullOrEmpty(rowClass))
                {
                    responsiveClasses.Add(rowClass);
                }
                sb.AppendLine($"{variable}.ColumnClass = " + String.Join(" + !\" \" + ", responsiveClasses.Select(klass => $"{klass}").ToArray()));
                sb.AppendLine("EndCase");
            } else
            {
                // Without conditional classes there is just one assignment, with rowClass appended
                // when it is non-empty.
                if (!String.IsNullOrEmpty(rowClass))
                {
                    responsiveClasses.Add(rowClass);
                }
                sb.AppendLine($"{variable}.ColumnClass = " + String.Join(" + !\" \" + ", responsiveClasses.Select(klass => $"{klass}").ToArray()));
            }
        }

        #endregion

    }
}
