/*
 * Builds the variables that the filters node adds to each variables part of a generated web panel.
 * The class attributes declare its controls, events, subroutines and variables, with names filled
 * from the InternalName or ParentInternalName placeholders. Both methods yield FormVariable
 * entries whose second argument matches a VariableDef logical name. Both are lazy iterators, so
 * the layout and summary checks run only when a caller starts enumerating.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	
	[NodeDefinition("Filters", false, "Filters", InternalNameVisible = false)]
	[MethodDef("CleanFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'CleanFilters({ParentInternalName})'", true)]
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Private, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDef("FilterContainerTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Private, "FilterContainerTable_{InternalName}", true)]
	[ControlDefAttribute("SearchButtonControl", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Private, "SearchButtonControl_{InternalName}", true)]
	[MethodDef("GridSearch", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Search({ParentInternalName})'", true)]
	[MethodDef("SubGridSearch", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NotGenerated, "'U_Search({ParentInternalName})'", true)]
	[MethodDef("UpdateFilterSummary", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'UpdateFilterSummary({ParentInternalName})'", true)]
	[MethodDef("FilterSummaryDeletedTag", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "FilterTagsUserControl_{ParentInternalName}.TagDeleted", true)]
	[ControlDefAttribute("FilterTagsUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NoVisibility, "FilterTagsUserControl_{ParentInternalName}", true)]
	[VariableDef("DeletedTag", VariableVisibilityType_Enum.Private, "DeletedTag_{ParentInternalName}", true)]
	[VariableDef("FilterTagsCollection", VariableVisibilityType_Enum.Private, "FilterTagsCollection_{ParentInternalName}", true)]
	[VariableDef("LanviRaGenericSearchField", VariableVisibilityType_Enum.Private, "GenericFilter_{ParentInternalName}", true)]
	[VariableDef("LanviRaGenericSearchField_PreviousValue", VariableVisibilityType_Enum.Private, "GenericFilter_PreviousValue_{ParentInternalName}", true)]
	public partial class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells, IVariablesDefinitionGenerator, IVariablesGenerator, IDynamicVariablesGenerator, IMethodsGenerator, IFiltersComponent
	{
		#region IVariablesDefinitionGenerator Members

		// Yields the tag collection and deleted-tag variables, then whatever
		// GenerateGenericFilterVariable yields for the same part.
		public IEnumerable<FormVariable> GeneratedVariableDefinitionsPerPart(VariablesPart varPart)
		{
			// Both checks must pass. If either fails, only the generic-filter variables are
			// produced.
			if (ShouldGenerateFilterSummary() && ShouldGenerateFilterSummaryTags())
			{
				// SetDefaultDescription returns the variable, so creating, describing and typing
				// fit in one chain.
				Variable v = LanviRa.Utils.Variables.SetDefaultDescription(new Variable(varPart));
				DataType.ParseInto(Model, "K2BValueDescriptionCollection", v);
				yield return new FormVariable(v, "FilterTagsCollection");

				// Reassigning v to a fresh Variable keeps the varchar type and length below off
				// the collection variable already yielded.
				v = LanviRa.Utils.Variables.SetDefaultDescription(new Variable(varPart));
				v.Type = eDBType.VARCHAR; // ensure that the variable is set to varchar.
				// The deleted tag is fixed at 30 characters.
				v.Length = 30;
				yield return new FormVariable(v, "DeletedTag");
			}
			// Runs on every enumeration, whatever the summary checks decide.
			foreach (FormVariable variable in GenerateGenericFilterVariable(varPart))
			{
				yield return variable;
			}
		}

		#endregion

		#region IDynamicVariablesGenerator Members

		public IEnumerable<FormVariable> GeneratedDynamicVariablesPerPart(VariablesPart varPart)
		{
			FilterLayoutEnum filtersLayout = GetFiltersLayout();
			// Only the two layouts that include a generic filter produce variables here. Any other
			// layout yields nothing.
			if (filtersLayout == FilterLayoutEnum.GenericAndSpecific || filtersLayout == FilterLayoutEnum.Generic)
			{
				yield return new FormVariable(GetGenericFilterVariableFromLayout(varPart), "LanviRaGenericSearchField");
				// The previous-value companion is added only when FilterContext asks for it, and
				// only under a generic layout.
				if (FilterContext.ShouldGeneratePreviousValueFilters())
				{
					yield return new FormVariable(GetGenericFilterVariableFromLayout(varPart), "LanviRaGenericSearchField_PreviousValue");
				}
			}
		}

		#endregion
	}
}
