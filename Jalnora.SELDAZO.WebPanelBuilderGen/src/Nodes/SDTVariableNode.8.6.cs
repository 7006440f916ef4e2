/*
 * Generates source text for one SDT variable control on a web form: the set-values subroutine of a
 * dynamic combo or toggle, the event that creates a new combo item, and the statements that set
 * the header and cell style classes of a grid column. Each generator reads its settings from the
 * node's ControlInfoNode child or from the web form at the top of the tree. It asks the node for
 * variable and control names by the keys declared in the class attributes, and appends lines to a
 * StringBuilder. The two BaseDesignerNodeMethodImplementer methods carry the same keys as the two
 * MethodDefAttribute entries, and they return null when the control does not need them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Patterns;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.GenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Model.Nodes;
using Jalnora.SELDAZO.Common.Model.Nodes.RicherControlsProps;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Util;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generators.InteropInterfaces;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CommonExtractionHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The class attributes declare the keys this file resolves through GetVariableName and
    // GetControlName. Each key has a name template containing {InternalName}, so two SDT variable
    // nodes in one form get distinct generated names.
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Protected, "{InternalName}_SourceDPItem", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Protected, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Protected, "{InternalName}_DynamicComboValues", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition(
       nodeType: "SDTVariable",
       canBeAdded: false,
       icon: "LanviRa.Resources.Icons, SDT",
       resourceType: typeof(LanviRa.Resources.Icons),
       InternalNameVisible = false,
       InternalNameDescription = "Name",
       CaptionProperties = "SDT:Field"
       )
   ]
    [CodeParseHelper.MethodDefAttribute("LanviRaDynamicComboSetValues", MethodType_Enum.Grid, MethodVisibilityType_Enum.Public, "'{InternalName}_SetValues'", true)]
    [CodeParseHelper.MethodDefAttribute("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}.CreateItem", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Protected, "{InternalName}_DynamicComboValue", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Called, ControlVisibilityType_Enum.Public, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Called, ControlVisibilityType_Enum.Public, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Called, ControlVisibilityType_Enum.Public, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Called, ControlVisibilityType_Enum.Public, "{InternalName}_var_RightText", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Called, ControlVisibilityType_Enum.Public, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Called, ControlVisibilityType_Enum.Public, "Table_Container_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Called, ControlVisibilityType_Enum.Public, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Called, ControlVisibilityType_Enum.Public, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Called, ControlVisibilityType_Enum.Public, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("Variable", ControlType_Enum.Called, ControlVisibilityType_Enum.Public, "SDTVar_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Protected, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Protected, "S_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Protected, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Protected, "IsVisibleSDTVar_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
    {
        // Returns null unless the control is a dynamic combobox or a toggle. Otherwise it builds
        // the subroutine body with one of three helpers, picked by DataSourceFrom. If
        // DataSourceFrom matches none of Attributes, DataProvider or Domain, it returns an empty
        // string rather than null.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("LanviRaDynamicComboSetValues")]
        public string GenerateLanviRaDynamicComboSetValuesSubroutine()
        {
            // Both control-type checks must fail before the method bails out, so a toggle alone is
            // enough to generate the subroutine.
            if (!HasDynamicComboboxLanviRaControlType() && !HasToggleLanviRaControlType())
            {
                return null;
            }

            Jalnora.SELDAZO.ObjectDesigner.UDM.ControlInfoNode controlInfo = this.GetChildByType<Jalnora.SELDAZO.ObjectDesigner.UDM.ControlInfoNode>();
            ControlDataSourceFrom_Enum dataSourceFrom = controlInfo.DataSourceFrom;
            // Each dependent attribute is resolved against the model only when its slot is set.
            // The "as" cast turns any object that is not an Attribute into null, so unset or
            // mismatched slots reach the helper as null.
            Jalnora.Genexus.Common.Objects.Attribute dependendOnAttribute1 = (controlInfo.DependentOnAttribute1 != null ? controlInfo.DependentOnAttribute1.GetAttribute(this.Model) : null) as
                                                                            Jalnora.Genexus.Common.Objects.Attribute;
            Jalnora.Genexus.Common.Objects.Attribute dependendOnAttribute2 = (controlInfo.DependentOnAttribute2 != null ? controlInfo.DependentOnAttribute2.GetAttribute(this.Model) : null) as
                                                                            Jalnora.Genexus.Common.Objects.Attribute;
            Jalnora.Genexus.Common.Objects.Attribute dependendOnAttribute3 = (controlInfo.DependentOnAttribute3 != null ? controlInfo.DependentOnAttribute3.GetAttribute(this.Model) : null) as
                                                                            Jalnora.Genexus.Common.Objects.Attribute;
            Jalnora.Genexus.Common.Objects.Attribute dependendOnAttribute4 = (controlInfo.DependentOnAttribute4 != null ? controlInfo.DependentOnAttribute4.GetAttribute(this.Model) : null) as
                                                                            Jalnora.Genexus.Common.Objects.Attribute;
            Jalnora.Genexus.Common.Objects.Attribute dependendOnAttribute5 = (controlInfo.DependentOnAttribute5 != null ? controlInfo.DependentOnAttribute5.GetAttribute(this.Model) : null) as
                                                                            Jalnora.Genexus.Common.Objects.Attribute;
            Jalnora.Genexus.Common.Objects.Attribute dependendOnAttribute6 = (controlInfo.DependentOnAttribute6 != null ? controlInfo.DependentOnAttribute6.GetAttribute(this.Model) : null) as
                                                                            Jalnora.Genexus.Common.Objects.Attribute;

            // Colors are stored as one semicolon-separated string. For example, "Red; Blue;;Green
            // " yields Red, Blue and Green, because each piece is trimmed and empty pieces are
            // dropped.
            IEnumerable<string> colors = null;
            string colorsProperty = controlInfo.Colors;
            if (!String.IsNullOrEmpty(colorsProperty))
            {
                // The LINQ query is deferred, so the split and trim run only when the helper
                // enumerates colors.
                colors = colorsProperty.Split(';').Select(v => v.Trim()).Where(v => !String.IsNullOrEmpty(v));
            }
            else
            {
                // An empty sequence is used instead of null, so the helper can enumerate colors
                // without a null check.
                colors = System.Linq.Enumerable.Empty<string>();
            }

            bool useGrayEffect = controlInfo.GrayEffect;

            // These names are looked up by the VariableDef and ControlDef keys declared on the
            // class, so a key here must match an attribute key exactly.
            string valueDataSource = (string)this.GetVariableName("SELDAZODynamicComboValues");
            string categoryValueVariable = (string)this.GetVariableName("SELDAZODynamicComboCategoryValue");
            string controlValueVariable = (string)this.GetVariableName("SELDAZODynamicComboValue");
            string variableValueProperty = (string)this.GetControlName("Variable");
            // The data provider follows the same pattern as the attributes: it stays null when
            // unset, or when the referenced object is not a DataProvider.
            DataProvider dynamicCombobox = (controlInfo.DataProvider != null ? controlInfo.DataProvider.GetObject(this.Model) : null) as DataProvider;
            string dataProviderParameters = controlInfo.DataProviderParameters;
            string valueItemValuesFromAttr = (string)this.GetVariableName("SELDAZODynamicComboSourceDPItem");
            string valueClientSideValidation = controlInfo.GetClientSideValidationRuleValue();
            string emptyItemValue = controlInfo.EmptyItemValue;
            string emptyItemText = controlInfo.EmptyItemText;
            string datasourceViewAction = controlInfo.DataSourceViewAction;
            string datasourceViewActionParameters = controlInfo.DataSourceViewActionParameters;

            // The model is cast once here and passed to the DataProvider and Domain helpers; the
            // Attributes helper does not take it.
            KBModel model = this.Model as KBModel;

            StringBuilder sb = new StringBuilder();

            // The Attributes source uses the source attribute, up to six dependent attributes, the
            // colors, the gray effect and the category settings. It uses none of the data-provider
            // or empty-item settings read above.
            if (dataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
            {
                LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDatasourceAttributes(sb, controlInfo.SourceAttribute,
                                                                                                  dependendOnAttribute1,
                                                                                                  dependendOnAttribute2,
                                                                                                  dependendOnAttribute3,
                                                                                                  dependendOnAttribute4,
                                                                                                  dependendOnAttribute5,
                                                                                                  dependendOnAttribute6,
                                                                                                  colors, useGrayEffect,
                                                                                                  valueDataSource,
                                                                                                  categoryValueVariable,
                                                                                                  controlValueVariable,
                                                                                                  variableValueProperty,
                                                                                                  controlInfo.HasCategories, controlInfo.ShowCategorization, controlInfo.CategoryAttribute);
            }
            else if (dataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
            {
                // The DataProvider source uses the provider, its parameters, the item variable,
                // the client-side validation rule, the empty item value and text, and the view
                // action. It does not use colors or dependent attributes.
                LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDatasource(sb, valueDataSource,
                                                                                        controlValueVariable,
                                                                                        variableValueProperty,
                                                                                        dynamicCombobox,
                                                                                        dataProviderParameters,
                                                                                        valueItemValuesFromAttr,
                                                                                        valueClientSideValidation,
                                                                                        emptyItemValue,
                                                                                        emptyItemText,
                                                                                        datasourceViewAction,
                                                                                        datasourceViewActionParameters,
                                                                                        model);
            }
            else if (dataSourceFrom == ControlDataSourceFrom_Enum.Domain)
            {
                // The Domain source requires the variable's type to be based on an enumerated
                // domain. The out parameter supplies that domain to the helper, and any other type
                // aborts generation with a WebPanelDesignerException.
                Domain enumeratedDomain;
                if (!EDBTypeHelper.IsBasedOnEnumeratedDomain(this.TypeInfo, out enumeratedDomain))
                {
                    throw new WebPanelDesignerException("Datasource From = Domain is only available when variable is based on an enumerated domain");
                }
                // A "DomainElement" variable name is resolved here and passed with the enumerated
                // domain to the domain helper.
                string domainElementVariable = (string)this.GetVariableName("DomainElement");
                LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDomain(sb, valueDataSource, controlValueVariable, variableValueProperty, domainElementVariable, enumeratedDomain, model);
            }

            // The result is an empty string when no branch appended text, and null only when the
            // control-type guard failed.
            return sb.ToString();
        }

        // Writes one statement that assigns the column's ColumnHeaderClass. This method assumes
        // the top parent is a WebFormNode and that the node sits under a GridNode when the layout
        // is Responsive.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            String variable = (String)this.GetControlName("Variable");

            IEnumerable<String> classes;
            // In a responsive layout the classes come from the grid's responsive settings for this
            // column plus its four per-size visibility flags. Any other layout uses the plain HTML
            // column classes.
            if ((this.GetTopParent() as WebFormNode).GetWebLayout() == WebFormGenerators_Enum.Responsive)
            {
                classes = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().GetColumnResponsiveSettings(this), false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }
            else
            {
                classes = WebLayoutHelper.GetHTMLColumnClasses(false);
            }

            // Each class is quoted, and the classes are joined with a space literal in between.
            // For example, classes A and B give Variable.ColumnHeaderClass = "A" + !" " + "B",
            // where Variable stands for the control name.
            String headerExpression = variable + ".ColumnHeaderClass = " + String.Join(" + !\" \" + ", classes.Select(v => "\"" + v + "\"").ToArray());
            sb.AppendLine(headerExpression);
        }

        // Writes the statements that set ColumnClass for a grid cell. It emits a Do Case block
        // when conditional classes are configured, and a single assignment otherwise. rowClass is
        // appended only to the default assignment.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            String variable = (String)this.GetControlName("Variable");

            List<String> cellClasses;
            // The base classes are chosen the same way as in AppendColumnHeaderInitialization, so
            // header and cells share the same responsive classes.
            if ((this.GetTopParent() as WebFormNode).GetWebLayout() == WebFormGenerators_Enum.Responsive)
            {
                cellClasses = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().GetColumnResponsiveSettings(this), false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }
            else
            {
                cellClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
            }

            // The Do Case block is generated only when ConditionalCellClasses exists and holds at
            // least one conditional class.
            if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
            {
                // This base expression is built before rowClass is added to the list, so no Case
                // branch carries the row class.
                String cellClassesExpression = String.Join(" + !\" \" + ", cellClasses.Select(v => "\"" + v + "\"").ToArray());

                sb.AppendLine("Do Case");

                foreach (var conditionalClass in ConditionalCellClasses.ConditionalClasses)
                {
                    // Each condition is copied as written into a Case line. The matching
                    // assignment appends that entry's style as StyleClass:StyleName to the base
                    // classes. For example, base A with style Warn gives "A" + !" " +
                    // StyleClass:Warn.
                    sb.AppendLine("Case " + conditionalClass.Condition);
                    sb.AppendLine(variable + ".ColumnClass = " + cellClassesExpression + " + !\" \" + StyleClass:" + conditionalClass.StyleName);
                }

                // The Otherwise branch covers rows that meet no condition. Only here is rowClass
                // added to the base classes, when rowClass is non-empty.
                sb.AppendLine("Otherwise");
                if (!String.IsNullOrEmpty(rowClass))
                {
                    cellClasses.Add(rowClass);
                }
                // The list is rebuilt after the Add, so this expression includes rowClass. The
                // Case expressions above do not.
                String cellClassesExpression3 = String.Join(" + !\" \" + ", cellClasses.Select(v => "\"" + v + "\"").ToArray());
                sb.AppendLine(variable + ".ColumnClass = " + cellClassesExpression3);
                sb.AppendLine("EndCase");
            }
            else
            {
                // Without conditional classes the result is one assignment of the base classes
                // plus any non-empty rowClass.
                if (!String.IsNullOrEmpty(rowClass))
                {
                    cellClasses.Add(rowClass);
                }
                String cellClassesExpression2 = String.Join(" + !\" \" + ", cellClasses.Select(v => "\"" + v + "\"").ToArray());
                sb.AppendLine(variable + ".ColumnClass = " + cellClassesExpression2);
            }
        }

        // Returns the create-item event only when the ControlInfoNode exists, EnableAddItem is set
        // and the control is a dynamic combobox; a toggle does not qualify here. In every other
        // case it returns null.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("LanviRaDynamicComboCreateItem")]
        public string GenerateLanviRaDynamicComboCreateItemEvent()
        {
            Jalnora.SELDAZO.ObjectDesigner.UDM.ControlInfoNode controlInfo = this.GetChildByType<Jalnora.SELDAZO.ObjectDesigner.UDM.ControlInfoNode>();

            if (controlInfo != null && controlInfo.EnableAddItem && HasDynamicComboboxLanviRaControlType())
            {
                // The modal window origin variable and the modal window and web component controls
                // belong to the web form, not this node. The generated event therefore opens the
                // form's shared modal.
                WebFormNode webForm = this.GetTopParent() as WebFormNode;

                StringBuilder sb = new StringBuilder();
                // The create-item business component is resolved against the model only when set,
                // and is otherwise passed as null. The OpenCreateItemInExtraTab flag is forwarded
                // unchanged.
                LanviRaExtendedControlsHelper.GenerateLanviRaDynamicComboCreateItem(sb, webForm.GetVariableName("ModalWindowOrigin"),
                                                                                      this.InternalName, webForm.GetControlName("ModalWindow"),
                                                                                      webForm.GetControlName("ModalWebComponent"),
                                                                                      controlInfo.CreateItemBC != null ? controlInfo.CreateItemBC.GetObject(this.Model) : null, controlInfo.OpenCreateItemInExtraTab);
                return sb.ToString();
            }
            return null;
        }
    }
}
