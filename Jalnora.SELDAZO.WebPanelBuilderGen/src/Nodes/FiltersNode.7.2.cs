/*
 * Builds the list of search variables for a filters node, which is one part of a partial class
 * declared with many generator interfaces. The class attributes declare named methods, variables
 * and controls whose name patterns contain {ParentInternalName} or {InternalName} placeholders.
 * GetSearchVariables returns an optional generic-filter group first, then the definitions produced
 * by each descendant Variable element that is valid for search.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Extensions;
using LanviRa.Utils;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // One of these declarations, LanviRaGenericSearchField, is looked up by the same id inside
    // GetSearchVariables, so renaming the id in one place breaks the other.
    [NodeDefinition("Filters", false, "Filters", InternalNameVisible = false)]
    [MethodDef("CleanFilters", MethodType_Enum.SubGrid, MethodVisibilityType_Enum.Private, "'CleanFilters({ParentInternalName})'", true)]
    [MethodDef("GridSearch", MethodType_Enum.SubGrid, MethodVisibilityType_Enum.Private, "'Search({ParentInternalName})'", true)]
    [MethodDef("SubGridSearch", MethodType_Enum.Sub, MethodVisibilityType_Enum.Protected, "'U_Search({ParentInternalName})'", true)]
    [MethodDef("UpdateFilterSummary", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'UpdateFilterSummary({ParentInternalName})'", true)]
    [MethodDef("FilterSummaryDeletedTag", MethodType_Enum.SubGrid, MethodVisibilityType_Enum.Private, "FilterTagsUserControl_{ParentInternalName}.TagDeleted", true)]
    [VariableDef("FilterTagsCollection", VariableVisibilityType_Enum.Private, "FilterTagsCollection_{ParentInternalName}", true)]
    [VariableDef("DeletedTag", VariableVisibilityType_Enum.Private, "DeletedTag_{ParentInternalName}", true)]
    [VariableDef("LanviRaGenericSearchField", VariableVisibilityType_Enum.Private, "GenericFilter_{ParentInternalName}", true)]
    [VariableDef("LanviRaGenericSearchField_PreviousValue", VariableVisibilityType_Enum.Private, "GenericFilter_PreviousValue_{ParentInternalName}", true)]
    [ControlDef("FilterTagsUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.None, "FilterTagsUserControl_{ParentInternalName}", true)]
    [ControlDef("MainFilterResponsiveTable", ControlType_Enum.HtmlTable, ControlVisibilityType_Enum.Private, "MainFilterResponsiveTable_{InternalName}", true)]
    [ControlDef("FilterContainerTable", ControlType_Enum.HtmlTable, ControlVisibilityType_Enum.Private, "FilterContainerTable_{InternalName}", true)]
    [ControlDef("SearchButtonControl", ControlType_Enum.HtmlTable, ControlVisibilityType_Enum.Private, "SearchButtonControl_{InternalName}", true)]
    public partial class FiltersNode : BaseDesignerNode, IDescriptionsLayout, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells, IVariablesDefinitionGenerator, IVariablesGenerator, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.IFiltersComponent, IMethodsGenerator
    {
        // Works as a lazy iterator, so nothing is queried until a caller enumerates it. Each new
        // enumeration runs the condition check and the element query again, and the generic
        // variables always come before the node variables.
        public IEnumerable<VariableDefinition> GetSearchVariables()
        {
            if (ShouldIncludeGenericFilter())
            {
                // The variable name comes from the LanviRaGenericSearchField declaration.
                // GenericFilterConditionAttributes decides which attributes the generic search
                // covers, and every definition the helper returns is passed through unchanged.
                IEnumerable<VariableDefinition> genericVariables = ConditionsHelper.GetEnumeratedDomainStringSearchVariables((KBModel)Model, GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
                foreach (VariableDefinition variable in genericVariables)
                {
                    yield return variable;
                }
            }

            // The ".//Variable" path matches Variable elements at any depth below this node, not
            // only direct children. Nodes whose IsValidForSearch is false are skipped.
            IEnumerable<VariableNode> validVariables =
                from ValidVariable in SelectElements<VariableNode>(".//Variable")
                where ValidVariable.IsValidForSearch
                select ValidVariable;

            // SelectMany flattens the results while keeping document order. Any single node may
            // add zero, one or several definitions.
            foreach (VariableDefinition variable in validVariables.SelectMany(GetSearchVariableDefinitions))
            {
                yield return variable;
            }
        }
    }
}
