/*
 * Generates source fragments for an SDT variable node in a web panel designer. It builds a
 * subroutine that fills a dynamic combo or toggle control's values from attributes, a data
 * provider or an enumerated domain, and an event that opens a modal form to add a combo item. It
 * also builds grid column header and cell class assignments, and the code that runs after a modal
 * is confirmed. Each method reads settings from the node's ControlInfoNode child, its custom
 * properties and the root web form node. It then writes generated text into a StringBuilder or
 * returns it as a string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CommandsDispatcher;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Rules;
using Jalnora.SELDAZO.ObjectDesigner.Rules.ObjectNavigation;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Tables;
using Jalnora.SELDAZO.ObjectDesigner.Common.FarFormat;
using Artech.Common.Helpers;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes declare the controls, variables and methods this node contributes. Every name
    // template contains {InternalName}, so nodes with different internal names declare different
    // names. The two MethodDef entries are the ones whose bodies come from the methods marked with
    // BaseDesignerNodeMethodImplementer below.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons),
        InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.Script, "SDTVar_{InternalName}")]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Script, "IsVisibleSDTVar_{InternalName}")]
    [ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Script, "Table_Container_{InternalName}")]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Script, "{InternalName}_GridSettingsContainer")]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Script, "GridKey_{InternalName}")]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Script, "S_{InternalName}")]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Script, "SelectionSummary_{InternalName}")]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Script, "TextBlock_var_Required_{InternalName}")]
    [ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.Script, "TextBlock_var_{InternalName}")]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Script, "RunTimeSelector_TextBlock_{InternalName}")]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.Script, "{InternalName}_ColumnsFilterSection")]
    [ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.Script, "{InternalName}_var_ContextHelpImage")]
    [ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.Script, "{InternalName}_var_LeftText")]
    [ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.Script, "{InternalName}_var_RightText")]

    [VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Script, "{InternalName}_DynamicComboValue")]
    [VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Script, "{InternalName}_DynamicComboValues")]
    [VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Script, "{InternalName}_SourceDPItem")]
    [VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Script, "{InternalName}_DynamicComboCategoryValue")]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Script, "'{InternalName}_SetValues'")]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.Script, "&{InternalName}.CreateItem")]
    public partial class SDTVariableNode : BaseDesignerNode,
        IElementRelativePosition,
        IWebFormGenerator,
        INodeIsVisibleProperty,
        INodeGetDefaultValue,
        IVariablesGenerator,
        IGridSDTVariableNode,
        IGridItem,
        IGetAvailableConditionalColumnClasses,
        ICustomizableColumn,
        IMethodsGenerator,
        IVariablesDefinitionGenerator,
        IStandardGridDataColumn
    {
        // Returns null when the control is neither a dynamic combobox nor a toggle. Otherwise it
        // collects every setting a helper might need and lets dataSourceFrom choose one helper. An
        // unrecognised source leaves the builder untouched, so the result is an empty string
        // rather than null.
        [BaseDesignerNodeMethodImplementer("LanviRaDynamicComboSetValues")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenerateLanviRaDynamicComboSetValuesSubroutine()
        {
            if (!HasDynamicComboboxLanviRaControlType() && !HasToggleLanviRaControlType())
                return null;
            // The child is dereferenced at once with no null check, so reaching this point
            // requires a ControlInfoNode under this node.
            ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
            ControlDataSourceFrom_Enum dataSourceFrom = controlInfoNode.DataSourceFrom;
            Jalnora.Genexus.Common.Objects.Attribute dataValueAtt = GetAssignedDataValueAttribute();
            Jalnora.Genexus.Common.Objects.Attribute itemTitleAtt = GetAssignedItemTitleAttribute();
            Jalnora.Genexus.Common.Objects.Attribute sortingValueAtt = GetAssignedSortingValueAttribute();
            Jalnora.Genexus.Common.Objects.Attribute statusAtt = GetAssignedStatusAttribute();
            Jalnora.Genexus.Common.Objects.Attribute filterAtt = GetAssignedFilterAttribute();
            Jalnora.Genexus.Common.Objects.Attribute groupAtt = GetAssignedGroupingAttribute();
            IEnumerable<string> staticValues;
            string allStatic = controlInfoNode.GetPropertyValueString("StaticValues", string.Empty);
            // Each ';'-separated entry keeps only its text after the last newline, and empty
            // results are dropped. For "A\nApple;B\nBanana;" this yields "Apple" and "Banana". The
            // query is lazy and is only evaluated when a helper enumerates it.
            if (!String.IsNullOrEmpty(allStatic))
                staticValues = allStatic.Split(';').Select(v => v.Split('\n').Last()).Where(v => !String.IsNullOrEmpty(v));
            else
                staticValues = System.Linq.Enumerable.Empty<string>();
            bool hasNoneOption = controlInfoNode.HasNoneOption;
            // These three custom property keys are the same names declared by the VariableDef
            // attributes on the class.
            string staticValuesProperty = (string)GetCustomPropertyValue("K2BDynamicComboValues");
            string categoryValue = (string)GetCustomPropertyValue("K2BDynamicComboCategoryValue");
            string actualVariable = (string)GetCustomPropertyValue("K2BDynamicComboValue");
            Jalnora.Genexus.Common.Objects.DataProvider dataProvider = GetAssignedDataProvider();
            string dataProviderItem = controlInfoNode.DataProviderItem?.ToString();
            string dpItemProperty = (string)GetCustomPropertyValue("K2BDynamicComboSourceDPItem");
            Jalnora.Genexus.Common.Objects.Domain varEnumDomain;
            // The model is passed as the last argument to the data provider and domain helpers;
            // the attributes-based helper does not take it.
            KBModel dpSuffix = Model;
            StringBuilder sb = new StringBuilder();

            // Only the Attributes branch receives the assigned attributes, static values, none
            // option and sorting settings; the data provider branch uses the field settings on
            // controlInfoNode instead.
            switch (dataSourceFrom)
            {
                case ControlDataSourceFrom_Enum.Attributes:
                    LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDatasourceAttributes(sb, controlInfoNode.ControlType, dataValueAtt, itemTitleAtt, sortingValueAtt, statusAtt, filterAtt, groupAtt, staticValues, hasNoneOption, staticValuesProperty, categoryValue, actualVariable, Variable, controlInfoNode.SortingType, controlInfoNode.SortingExpression, controlInfoNode.StaticSortingList);
                    break;
                case ControlDataSourceFrom_Enum.DataProvider:
                    LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDataProvider(sb, staticValuesProperty, actualVariable, Variable, dataProvider, dataProviderItem, dpItemProperty, controlInfoNode.ItemTitleField, controlInfoNode.DataValueField, controlInfoNode.StatusField, controlInfoNode.SortingValueField, controlInfoNode.FilterField, dpSuffix);
                    break;
                case ControlDataSourceFrom_Enum.Domain:
                    // The check also returns, through varEnumDomain, the enumerated domain the
                    // variable's type is based on. That domain is then handed to the helper
                    // together with the DomainElement custom property.
                    if (Jalnora.SELDAZO.Common.Helpers.EDBTypeHelper.IsBasedOnEnumeratedDomain(TypeInfo, out varEnumDomain))
                    {
                        string domainElement = (string)GetCustomPropertyValue("DomainElement");
                        LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDomain(sb, staticValuesProperty, actualVariable, Variable, domainElement, varEnumDomain, dpSuffix);
                    }
                    else
                    {
                        // A non-enumerated type has no fixed list of values to emit, so the Domain
                        // source stops generation with a designer exception instead of producing a
                        // subroutine.
                        throw new WebPanelDesignerException("Datasource From = Domain is only available when variable is based on an enumerated domain");
                    }
                    break;
                default:
                    break;
            }
            return sb.ToString();
        }

        // Produces an event only for a dynamic combobox with EnableAddItem set; toggles and all
        // other cases return null. The event is a button-click handler built from the root web
        // form's modal window settings, and the form it targets is AddItemModalForm.
        [BaseDesignerNodeMethodImplementer("LanviRaDynamicComboCreateItem")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenerateLanviRaDynamicComboCreateItemEvent()
        {
            ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
            if (HasDynamicComboboxLanviRaControlType())
            {
                if (controlInfoNode != null && controlInfoNode.EnableAddItem)
                {
                    // The result of the cast is used without a null check, so the root must supply
                    // a WebFormNode here.
                    WebFormNode webFormNode = GetRootNode().GetWebFormNode() as WebFormNode;
                    StringBuilder sb = new StringBuilder();
                    DisplayPagesHelper.GenerateButtonClickForWebPanelEvent(sb, (string)webFormNode.GetPropertyValue("ModalWindowOrigin"), KBObject, (string)webFormNode.GetPropertyValue("ModalWindow"), (string)webFormNode.GetPropertyValue("ModalWebComponent"), controlInfoNode.ColumnProperties?.GetApplicationReference(Model), controlInfoNode.AddItemModalForm.Name);
                    return sb.ToString();
                }
            }
            return null;
        }

        // Appends one assignment of the column header class for this SDT variable. Non-Classic web
        // form generators use the HTML column classes. The Classic generator uses responsive
        // classes, which depend on whether the parent grid fixes this column and on the four
        // per-screen-size visibility flags.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string sdtVar = Variable;
            List<string> columnClasses;

            if ((GetRootNode().GetWebFormNode() as WebFormNode).Generator != WebFormGenerators_Enum.Classic)
            {
                columnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
            }
            else
            {
                // GetParent<GridNode>() assumes this node sits inside a grid.
                columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(base.GetParent<GridNode>().IsFixedColumn(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }

            // Each class becomes a quoted literal, joined with a quoted space. For classes "a" and
            // "b" the emitted line is Var.ColumnHeaderClass = !"a" + !" " + !"b". An empty list
            // leaves nothing after the equals sign.
            string finalClasses = String.Join(" + !\" \" + ", columnClasses.Select(c => "!\"" + c + "\"").ToArray());

            sb.AppendLine(sdtVar + ".ColumnHeaderClass = " + finalClasses);
        }
        
        // Emits the cell class assignment for this column. The column classes are chosen as for
        // the header, and rowClass may be appended to them. Conditional cell classes, when
        // present, wrap the assignment in a Do Case block.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            List<string> columnClasses;
            string sdtVar = Variable;
            string finalClasses;

            if ((GetRootNode().GetWebFormNode() as WebFormNode).Generator != WebFormGenerators_Enum.Classic)
            {
                columnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
            }
            else
            {
                columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(base.GetParent<GridNode>().IsFixedColumn(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }

            // With no conditional classes, a single assignment is emitted that carries the column
            // classes plus rowClass when rowClass is not empty.
            if (ConditionalCellClasses == null || ConditionalCellClasses.ConditionalClasses.IsEmpty())
            {
                if (!String.IsNullOrEmpty(rowClass))
                {
                    columnClasses.Add(rowClass);
                }
                finalClasses = String.Join(" + !\" \" + ", columnClasses.Select(c => "!\"" + c + "\"").ToArray());
                sb.AppendLine(sdtVar + ".ColumnClass = " + finalClasses);
                return;
            }
            // This string is built before rowClass is added, so every Case branch uses the column
            // classes plus its own style class and never the row class.
            finalClasses = String.Join(" + !\" \" + ", columnClasses.Select(c => "!\"" + c + "\"").ToArray());
            sb.AppendLine("Do Case");
            foreach (var conditionalClass in ConditionalCellClasses.ConditionalClasses)
            {
                // Conditions are emitted in list order as Case branches. For column class "c" and
                // a condition X>0 with class Red, the branch assigns !"c" + !" " + StyleClass:Red.
                sb.AppendLine("Case " + conditionalClass.Expression);
                sb.AppendLine(sdtVar + ".ColumnClass = " + finalClasses + " + !\" \" + StyleClass:" + conditionalClass.ClassName);
            }
            sb.AppendLine("Otherwise");
            // The row class is added only after the Case lines are written, so it reaches the
            // Otherwise branch alone. With "c" and row class "r", Otherwise assigns !"c" + !" " +
            // !"r".
            if (!String.IsNullOrEmpty(rowClass))
            {
                columnClasses.Add(rowClass);
            }
            finalClasses = String.Join(" + !\" \" + ", columnClasses.Select(c => "!\"" + c + "\"").ToArray());
            sb.AppendLine(sdtVar + ".ColumnClass = " + finalClasses);
            sb.AppendLine("EndCase");
            return;
        }

        // Delegates to the helper with the control type, the web form's modal event and window
        // properties, and the application reference. It also passes the event name of the
        // LanviRaDynamicComboSetValues method, tying modal confirmation to the subroutine
        // generated above. The variable comes from the "Variable" property value rather than the
        // Variable member.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendModalConfirmedCode(StringBuilder sb)
        {
            WebFormNode parentForm = GetRootNode().GetWebFormNode() as WebFormNode;
            ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
            DisplayPagesHelper.DynamicComboModalConfirmedForWebPanel(sb, controlInfoNode.ControlType, (string)parentForm.GetPropertyValue("ModalEventProgramName"), (string)parentForm.GetPropertyValue("ModalEventReturnValues"), (string)parentForm.GetPropertyValue("ModalWindowOrigin"), controlInfoNode.ColumnProperties?.GetApplicationReference(Model), GetEventName("LanviRaDynamicComboSetValues"), (string)parentForm.GetPropertyValue("ModalWindow"), (string)parentForm.GetPropertyValue("ModalWebComponent"), (string)this.GetPropertyValue("Variable"), KBObject);
        }

    }
}
