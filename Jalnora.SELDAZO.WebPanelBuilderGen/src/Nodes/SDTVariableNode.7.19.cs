/*
 * Generates source text for a structured-data variable node in a web panel designer: a
 * values-loading subroutine, an item-creation event and column class assignments for a grid cell.
 * The class attributes pair keys with name templates built on the {InternalName} placeholder. Each
 * generator method is tagged with the same name as one MethodDef on the class. The two generator
 * methods return null when the node's control type does not call for their code. The two column
 * methods instead append assignments to a caller-supplied StringBuilder and work out their width
 * classes the same way.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef pairs a key with a name template. The VariableDef
    // keys are the same strings the generator methods later pass to GetPropertyValueString.
    [ControlDef("RightText", ControlType_Enum.TextOnly, ControlVisibilityType_Enum.NONE, "{InternalName}_var_RightText", className: true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.TextOnly, ControlVisibilityType_Enum.NONE, "{InternalName}_var_ContextHelpImage", className: true)]
    [ControlDef("Variable", ControlType_Enum.TextOnly, ControlVisibilityType_Enum.NONE, "SDTVar_{InternalName}", className: true)]
    [ControlDef("LeftText", ControlType_Enum.TextOnly, ControlVisibilityType_Enum.NONE, "{InternalName}_var_LeftText", className: true)]
    [ControlDef("Label", ControlType_Enum.TextOnly, ControlVisibilityType_Enum.NONE, "TextBlock_var_{InternalName}", className: true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.NONE, "{InternalName}_DynamicComboCategoryValue", className: true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.NONE, "{InternalName}_SourceDPItem", className: true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.NONE, "IsVisibleSDTVar_{InternalName}", className: true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.NONE, "GridKey_{InternalName}", className: true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.NONE, "SelectionSummary_{InternalName}", className: true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NONE, "S_{InternalName}", className: true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.NONE, "&{InternalName}.CreateItem", onlyIsVisiblePropertyLogic: true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.NONE, "{InternalName}_DynamicComboValue", className: true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NONE, "'{InternalName}_SetValues'", onlyIsVisiblePropertyLogic: true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.TextOnly, ControlVisibilityType_Enum.NONE, "TextBlock_var_Required_{InternalName}", className: true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.TextOnly, ControlVisibilityType_Enum.NONE, "{InternalName}_GridSettingsContainer", className: true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name",
        CaptionProperties = "SDT:Field")]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.NONE, "{InternalName}_DynamicComboValues", className: true)]
    [ControlDef("TableContainer", ControlType_Enum.TextOnly, ControlVisibilityType_Enum.NONE, "Table_Container_{InternalName}", className: true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextOnly, ControlVisibilityType_Enum.NONE, "RunTimeSelector_TextBlock_{InternalName}", className: true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.TextOnly, ControlVisibilityType_Enum.NONE, "{InternalName}_ColumnsFilterSection", className: true)]
    public class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator,
        IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
    {
        // The tag name matches the MethodDef declared above as a Subroutine with the template
        // "'{InternalName}_SetValues'".
        [BaseDesignerNodeMethodImplementer("LanviRaDynamicComboSetValues")]
        public string GenerateLanviRaDynamicComboSetValuesSubroutine()
        {
            // Only dynamic combobox and toggle control types produce a subroutine; any other type
            // falls through to return null.
            if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType())
            {
                // Every data source setting below is read from the child ControlInfoNode.
                ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
                ControlDataSourceFrom_Enum selectedSource = controlInfo.DataSourceFrom;

                // For each unset reference, ?. leaves the result null, and `as` also yields null
                // when the resolved object is not an Attribute. Unused slots therefore reach the
                // helper as null.
                Attribute dependentAttribute1 = controlInfo.DependentAttribute1?.GetAttribute(Model) as Attribute;
                Attribute dependentAttribute2 = controlInfo.DependentAttribute2?.GetAttribute(Model) as Attribute;
                Attribute dependentAttribute3 = controlInfo.DependentAttribute3?.GetAttribute(Model) as Attribute;
                Attribute dependentAttribute4 = controlInfo.DependentAttribute4?.GetAttribute(Model) as Attribute;
                Attribute dependentAttribute5 = controlInfo.DependentAttribute5?.GetAttribute(Model) as Attribute;
                Attribute dependentAttribute6 = controlInfo.DependentAttribute6?.GetAttribute(Model) as Attribute;
                // The semicolon list is split, trimmed and stripped of blanks, so "A; B ;;C"
                // yields A, B, C. A null Dependencies setting yields an empty sequence. The query
                // is lazy and is enumerated only inside the helper.
                IEnumerable<string> dependencies = controlInfo.Dependencies?.ToString()?.Split(';').Select(d => d.Trim()).Where(v => !string.IsNullOrEmpty(v))
                    ?? Enumerable.Empty<string>();
                bool hasDependencies = controlInfo.HasDependencies;
                // These four property keys match VariableDef and ControlDef keys declared on the
                // class.
                string dynamicComboValues = GetPropertyValueString("SELDAZODynamicComboValues");
                string dynamicComboCategoryValue = GetPropertyValueString("SELDAZODynamicComboCategoryValue");
                string dynamicComboValue = GetPropertyValueString("SELDAZODynamicComboValue");
                string variable = GetPropertyValueString("Variable");
                DataProvider dataProviderObject = controlInfo.DataProvider?.GetKBObject(Model) as DataProvider;
                string dataProviderItem = controlInfo.DataProviderItem?.ToString();
                string sourceDPItem = GetPropertyValueString("SELDAZODynamicComboSourceDPItem");
                string dynamicComboSourceDataKey = controlInfo.DynamicComboSourceDataKey;
                string dynamicComboSourceDataValue = controlInfo.DynamicComboSourceDataValue;
                string dynamicComboSourceDataCategory = controlInfo.DynamicComboSourceDataCategory;
                string attributeDescriptionFilter = controlInfo.DPNameFilter;
                string dataProviderParameters = controlInfo.DataProviderParameters;
                // The direct cast throws InvalidCastException if Model is not a KBModel, even for
                // the Attribute source, which does not use it.
                KBModel currentModel = (KBModel)Model;

                StringBuilder sb = new StringBuilder();
                // The three sources route to separate helpers that all write into sb. An enum
                // value with no case leaves sb empty, and the method returns an empty string
                // rather than null.
                switch (selectedSource)
                {
                    case ControlDataSourceFrom_Enum.Attribute:
                        LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDatasourceAttributes(sb, dependentAttribute1, dependentAttribute2, dependentAttribute3,
                            dependentAttribute4, dependentAttribute5, dependentAttribute6, dependencies, hasDependencies, dynamicComboValues, dynamicComboCategoryValue, dynamicComboValue,
                            variable);
                        break;
                    case ControlDataSourceFrom_Enum.DataProvider:
                        LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDataproviders(sb, dynamicComboValues, dynamicComboValue, variable, dataProviderObject,
                            dataProviderItem, sourceDPItem, dynamicComboSourceDataKey, dynamicComboSourceDataValue, dynamicComboSourceDataCategory, attributeDescriptionFilter,
                            dataProviderParameters, currentModel);
                        break;
                    case ControlDataSourceFrom_Enum.Domain:
                        Domain domainElement;
                        // For the Domain source, the variable's type must rest on an enumerated
                        // domain. Otherwise generation stops with a designer exception instead of
                        // emitting partial code.
                        if (TypeInfo.IsBasedOnEnumeratedDomain(out domainElement))
                        {
                            // The raw "DomainElement" property text is passed alongside the Domain
                            // object resolved by the check above.
                            string domain = GetPropertyValueString("DomainElement");
                            LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDomains(sb, dynamicComboValues, dynamicComboValue, variable, domain, domainElement,
                                currentModel);
                        }
                        else
                            throw new WebPanelDesignerException("Datasource From = Domain is only available when variable is based on an enumerated domain");
                        break;
                }
                return sb.ToString();
            }
            return null;
        }

        // Writes one header class assignment for this column, built from the same width classes
        // that AppendConditionalCellClassCode uses for cells.
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string controlVariableName = GetPropertyValueString("Variable");
            List<string> widthClasses;

            // The node needs a WebFormNode ancestor above Parent. If there is none, `as` yields
            // null and the property access throws. Only the LanviRaWebUserControl generator uses
            // responsive classes from the grid's column layout and the per-size ShowIn flags.
            if ((Parent.GetParent<WebFormNode>() as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.LanviRaWebUserControl)
                widthClasses = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetColumnLayout(this), false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            else
                widthClasses = WebLayoutHelper.GetHTMLColumnClasses(false);

            // Each class is quoted and joined with a space literal. For example, classes col-a and
            // col-b give "col-a" + !" " + "col-b". An empty list leaves the right-hand side of the
            // assignment empty.
            string widthClassesConcatenated = string.Join(" + !\" \" + ", widthClasses.Select(c => $"\"{c}\""));

            sb.AppendLine($"{controlVariableName}.ColumnHeaderClass = {widthClassesConcatenated}");
        }

        // Writes the cell class assignment for this column, either as a single line or as a Do
        // Case block when conditional classes are set.
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string controlVariableName = GetPropertyValueString("Variable");

            List<string> widthClasses;

            if ((Parent.GetParent<WebFormNode>() as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.LanviRaWebUserControl)
                widthClasses = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetColumnLayout(this), false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            else
                widthClasses = WebLayoutHelper.GetHTMLColumnClasses(false);

            // With no conditional classes, a single assignment is emitted. It uses the width
            // classes plus rowClass when one is given.
            if (ConditionalCellClasses == null || ConditionalCellClasses.ConditionalClasses.IsEmpty())
            {
                // This Add changes the list returned by the helper. That is acceptable here
                // because the list is not used again after this branch.
                if (!string.IsNullOrEmpty(rowClass))
                    widthClasses.Add(rowClass);
                string defaultColumnClassCode = $"{controlVariableName}.ColumnClass = {string.Join(" + !\" \" + ", widthClasses.Select(c => $"\"{c}\""))}";
                sb.AppendLine(defaultColumnClassCode);
            }
            else
            {
                // The joined width classes are taken before rowClass is added, so the Case
                // branches never carry the row class.
                string widthClassesConcatenated = string.Join(" + !\" \" + ", widthClasses.Select(c => $"\"{c}\""));
                sb.AppendLine("Do Case");

                // Emits one Case per conditional class, in list order.
                foreach (ConditionalThemeClass themeClass in ConditionalCellClasses.ConditionalClasses)
                {
                    sb.AppendLine($"Case {themeClass.Expression}");
                    // With width class col, expression &Total > 100 and class Alert, this writes
                    // &X.ColumnClass = "col" + !" " + StyleClass:Alert, where &X is the variable
                    // name.
                    sb.AppendLine($"{controlVariableName}.ColumnClass = {widthClassesConcatenated} + !\" \" + StyleClass:{themeClass.ClassName}");
                }

                // The Otherwise branch falls back to width classes plus rowClass, matching the
                // output of the no-conditions branch.
                sb.AppendLine("Otherwise");
                if (!string.IsNullOrEmpty(rowClass))
                    widthClasses.Add(rowClass);
                string defaultColumnClassCode = $"{controlVariableName}.ColumnClass = {string.Join(" + !\" \" + ", widthClasses.Select(c => $"\"{c}\""))}";
                sb.AppendLine(defaultColumnClassCode);
                sb.AppendLine("EndCase");
            }
        }

        // The tag name matches the Event MethodDef declared with the template
        // "&{InternalName}.CreateItem".
        [BaseDesignerNodeMethodImplementer("LanviRaDynamicComboCreateItem")]
        public string GenerateLanviRaDynamicComboCreateItemEvent()
        {
            // Unlike the SetValues subroutine, this event applies only to the dynamic combobox
            // type, not to toggles.
            if (HasDynamicComboboxLanviRaControlType())
            {
                ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
                // Code is produced only when a ControlInfoNode exists and item creation is
                // enabled. In every other case the method returns null.
                if (controlInfo != null && controlInfo.EnableAddItem)
                {
                    // The enclosing web form supplies the modal window settings used by the
                    // generated event.
                    WebFormNode webform = Parent.GetParent<WebFormNode>() as WebFormNode;
                    StringBuilder sb = new StringBuilder();
                    // SDTName resolves to null when unset. The last argument tells the helper
                    // whether the web component open mode is something other than view.
                    LanviRaExtendedControlsHelper.BuildCreateNewItemEvent(sb, webform.GetPropertyValue("ModalWindowOrigin"), this.KBObject, webform.GetPropertyValue("ModalWindow"),
                        webform.GetPropertyValue("ModalWebComponent"), controlInfo.SDTName?.GetKBObject(Model), SDTurrentStatusHelper.IsNotView(controlInfo.WebComponentOpenMode));
                    return sb.ToString();
                }
            }
            return null;
        }
    }
}
