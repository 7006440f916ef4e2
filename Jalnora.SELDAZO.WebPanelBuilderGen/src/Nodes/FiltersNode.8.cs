/*
 * Supplies the Filters node's generic-filter search variables in two shapes: as local form
 * variables through the dynamic-variables interface, and as variable definitions that also cover
 * descendant Variable nodes marked for enumerated string search. In both, the generic-filter part
 * runs only when ShouldIncludeGenericFilter allows it and takes its variables from
 * ConditionsHelper using the model and GenericFilterConditionAttributes. Both methods are
 * iterators, so nothing is computed until a caller enumerates them, and each enumeration calls the
 * helper again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.CustomPropertyGiveDescription;
using Jalnora.SELDAZO.ObjectDesigner.Generator.ControlsGenerator;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Utils;
using LanviRa.Utils.CodeGenerator;
using LanviRa.Utils;
using Jalnora.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attribute list declares the controls, methods and variables this node owns; their name
	// templates carry {InternalName} or {ParentInternalName} placeholders rather than fixed names.
	[
		NodeDefinition("Filters", false, "Filters", InternalNameVisible = false),
		ControlDef("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Custom, "SearchButtonControl_{InternalName}", true),
		ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Custom, "FilterContainerTable_{InternalName}", true),
		ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Custom, "MainFilterResponsiveTable_{InternalName}", true),
		ControlDef("FilterTagsUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Parameter, "FilterTagsUserControl_{ParentInternalName}", true),
		MethodDef("GridSearch", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private, "'Search({ParentInternalName})'", true),
		MethodDef("SubGridSearch", MethodType_Enum.Customizable, MethodVisibilityType_Enum.Public, "'U_Search({ParentInternalName})'", true),
		MethodDef("UpdateFilterSummary", MethodType_Enum.Customizable, MethodVisibilityType_Enum.Private, "'UpdateFilterSummary({ParentInternalName})'", true),
		MethodDef("FilterSummaryDeletedTag", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private, "FilterTagsUserControl_{ParentInternalName}.TagDeleted", true),
		MethodDef("CleanFilters", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private, "'CleanFilters({ParentInternalName})'", true),
		VariableDef("LanviRaGenericSearchField", VariableVisibilityType_Enum.FormInit, "GenericFilter_{ParentInternalName}", true),
		VariableDef("LanviRaGenericSearchField_PreviousValue", VariableVisibilityType_Enum.FormInit, "GenericFilter_PreviousValue_{ParentInternalName}", true),
		VariableDef("FilterTagsCollection", VariableVisibilityType_Enum.FormInit, "FilterTagsCollection_{ParentInternalName}", true),
		VariableDef("DeletedTag", VariableVisibilityType_Enum.FormInit, "DeletedTag_{ParentInternalName}", true)
	]
	public partial class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty,
		IGetRowsCells, IVariablesDefinitionGenerator, IVariablesGenerator, IDynamicVariablesGenerator, IFiltersComponent, IMethodsGenerator
	{
		// As an explicit interface implementation, this is reachable only through an
		// IDynamicVariablesGenerator reference; it yields nothing when the generic filter is
		// excluded.
		IEnumerable<FormVariable> IDynamicVariablesGenerator.GetDynamicFormVariables()
		{
			if (ShouldIncludeGenericFilter())
			{
				var conditionAttributes = GenericFilterConditionAttributes;
				// The whole set of search variables is produced once for the generic filter.
				var attributes = ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, GetVariableNameFromId(this.LanviRaGenericSearchField), conditionAttributes);
				foreach (var attribute in attributes)
				{
					// Only name, type and length are copied from each search variable into the
					// FormVariable, which is always given Local visibility.
					yield return new FormVariable()
					{
						Name = attribute.Name,
						Type = attribute.Type,
						Length = attribute.Length,
						Visibility = FormVariableType.Local
					};
				}
			}
		}

		// Yields the generic filter's search variables first, then those derived from marked
		// Variable nodes, as one sequence in that order.
		private IEnumerable<VariableDefinition> GetGenericFilterVariableDefinitions()
		{
			// Only this first block depends on ShouldIncludeGenericFilter; the Variable-node block
			// below runs either way, so the result can be non-empty even when the generic filter
			// is off.
			if (ShouldIncludeGenericFilter())
			{
				var searchVariables = ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
				foreach (var searchVariable in searchVariables)
				{
					yield return searchVariable;
				}
			}

			// The ".//Variable" path selects Variable nodes at any depth below this node, and only
			// those carrying the enumerated-string-search property contribute; SelectMany flattens
			// each node's definitions into one stream.
			var definitions = SelectElements<VariableNode>(".//Variable")
				.Where(variable => variable.HasProperty(KBObjectPropertiesDefaults.EnumeratedStringSearchVariableObjPropName))
				.SelectMany(GetEnumeratedSearchVariableDefinitions);
			foreach (var definition in definitions)
			{
				yield return definition;
			}
		}
	}
}
