/*
 * Builds the filter part of a grid's generated web panel, driven by the filter variables the node
 * holds and whether a generic search field is included. The Append methods write code into
 * caller-supplied StringBuilders: loading each filter from grid state, initializing filters, and
 * saving string searches against domains on refresh. The GetVariables and GetDynamicVariables
 * methods produce the matching variable declarations, so their enumeration has to stay aligned
 * with the code that uses those variables. The layout queries (GetFiltersLayout,
 * ShouldGenerateCleanFilterAction, ShouldGenerateFilterSummary) combine the visible filter kinds
 * with the parent's IFilterContext layout. The parent therefore has to implement IFilterContext,
 * or those queries throw.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Jalnora.Common.Util;
using Jalnora.Common.Structure.DomainModel;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Interfaces;
using Jalnora.Genexus.Common.Helpers;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.ModelHelpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;

using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.PartGenerators;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.AppDesignerMaster;
using Jalnora.SELDAZO.ObjectDesigner.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ids declared here are resolved by GetVariableNameFromId elsewhere in the class, for
	// example "LanviRaGenericSearchField" for the generic search variable, so renaming an id means
	// updating those lookups too.
	[NodeDefinition("Filters", InternalNameVisible=false)]
	[VariableDef("LanviRaGenericSearchField", VariableVisibilityType_Enum.Generating, "GenericFilter_{ParentInternalName}")]
	[VariableDef("LanviRaGenericSearchField_PreviousValue", VariableVisibilityType_Enum.Generating, "GenericFilter_PreviousValue_{ParentInternalName}")]
	[MethodDef("GridSearch", MethodType_Enum.Event, MethodVisibilityType_Enum.Generating, "'Search({ParentInternalName})'")]
	[MethodDef("SubGridSearch", MethodType_Enum.Operation, MethodVisibilityType_Enum.Protected, "'U_Search({ParentInternalName})'")]
	[MethodDef("CleanFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Generating, "'CleanFilters({ParentInternalName})'")]
	[MethodDef("UpdateFilterSummary", MethodType_Enum.Operation, MethodVisibilityType_Enum.Generating, "'UpdateFilterSummary({ParentInternalName})'")]
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Generating, "MainFilterResponsiveTable_{InternalName}")]
	[ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Generating, "FilterContainerTable_{InternalName}", true)]
	[ControlDef("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Generating, "SearchButtonControl_{InternalName}")]
	[VariableDef("DeletedTag", VariableVisibilityType_Enum.Generating, "DeletedTag_{ParentInternalName}")]
	[MethodDef("FilterSummaryDeletedTag", MethodType_Enum.Event, MethodVisibilityType_Enum.Generating, "FilterTagsUserControl_{ParentInternalName}.TagDeleted")]
	[VariableDef("FilterTagsCollection", VariableVisibilityType_Enum.Generating, "FilterTagsCollection_{ParentInternalName}")]
	[ControlDef("FilterTagsUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.DoesNotGenerateInGridObject, "FilterTagsUserControl_{ParentInternalName}")]
	public partial class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, IDynamicVariablesGenerator, IFiltersComponent, IMethodsGenerator
	{
		[BaseDesignerNodeMethodImplementer("SubGridSearch")]
		public string GenerateSubGridSearchMethod()
		{
			// Returns an empty string when ShouldGenerateGridSearch holds and null otherwise, so
			// callers get two distinct results.
			if (ShouldGenerateGridSearch())
				return string.Empty;

			return null;
		}

		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			// Emits grid-state loading code for every Variable element, including any nested below
			// direct children.
			foreach (VariableNode variable in this.SelectElements<VariableNode>(".//Variable"))
			{
				AppendVariableLoadFromGridStateCode(variable, sbStart);
			}
		}

		public bool ContainsFilter(VariableNode var)
		{
			// Membership is decided by Contains over the selected variables, so a node outside
			// this filter set gives false.
			return this.SelectElements<VariableNode>(".//Variable").Contains(var);
		}

		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			// A parent that is not a BaseGridNode gets no initialization code at all.
			var detailGridNode = Parent as BaseGridNode;
			if (detailGridNode == null)
				return;
			bool isDetailGrid = detailGridNode.IsDetailGrid;
			// The generic filter's domain search code is written before any per-variable code, and
			// only for detail grids.
			if (ShouldIncludeGenericFilter() && isDetailGrid)
				AppendGenericFilterSearchInDomainCode(detailGridNode, sbStart);
			foreach (VariableNode var in this.SelectElements<VariableNode>(".//Variable"))
			{
				AppendFilterInitializationCode(var, sbStart);
				// Every variable gets initialization code, but domain search code is added only
				// when the grid is a detail grid.
				if (!isDetailGrid)
					continue;
				AppendSearchInDomainCode(var, sbStart);
			}
		}

		internal void AppendGridRefreshEventInitializationCode(StringBuilder sb)
		{
			AppendStringSearchDomainUpdateCode(sb);
		}

		internal void AppendStringSearchDomainUpdateCode(StringBuilder sb)
		{
			// Each string search that GetVariables declares is saved here, so the two lists line
			// up: first the generic field with its condition attributes, then every String-type
			// filter.
			if (ShouldIncludeGenericFilter())
			{
				AppendSaveSearchInDomainCode(sb, this.Model, this.GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes);
			}

			foreach (var var in this.SelectElements<VariableNode>(".//Variable").Where(v => v.FilterType == FilterType.String))
			{
				AppendSaveSearchInDomainCode(sb, this.Model, var.GetVariableNameFromId("Variable"), var.ConditionAttributes);
			}
		}

		internal bool IncludesSemanticDateRangeFilter()
		{
			// True when at least one date range filter uses the Semantic range type.
			return this.SelectElements<VariableNode>(".//Variable")
				.Any(f => (f.FilterType == FilterType.DateRange) && (f.DateRangeType == DateRangeType_Enum.Semantic));
		}

		internal bool ShouldGenerateFilterSummaryTags()
		{
			// All three conditions must hold: a summary is generated, the model's
			// FilterSummaryRender property is Tags, and FilterSummaryHelper reports tag support
			// for this summary generator.
			return ShouldGenerateFilterSummary()
			&& Model.GetPropertiesObject().GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") == FilterSummaryRender_Enum.Tags
			&& FilterSummaryHelper.SupportsTags(SummaryGenerator, Model);
		}

		public IFilterContext FilterContext
		{
			// Any member that reaches the layout through here throws when the parent does not
			// implement IFilterContext.
			get { return Parent as IFilterContext ?? throw new Exception("Filters parent must implement IFilterContext interface"); }
		}

		internal FiltersType_Enum FiltersType()
		{
			// Visibility counts optional filters and any column-displayed filter, whether optional
			// or not; with none, filters are treated as hidden.
			if (!HasVisibleFilterVariables())
				return FiltersType_Enum.HiddenFilters;
			else
				return FiltersType_Enum.HasCommonFilters;
		}

		internal bool ShouldGenerateFilterSummary()
		{
			// Evaluation short-circuits, so FilterContext is read only when common filters exist
			// and a summary generator is set.
			return FiltersType() == FiltersType_Enum.HasCommonFilters
			&& SummaryGenerator != null
			&& FilterContext.Layout.ShouldRenderSummaryWithFilters(GetFiltersLayout());
		}

		internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
		{
			// Joins each matching column filter's condition with " or ", e.g. filters A and B give
			// "A or B"; with no matching filter the result is an empty string.
			return string.Join(" or ",
				GetColumnFiltersForColumn(item).Select(a => a.GetContainsActiveFilterCondition())
			);
		}

		internal bool ContainsColumnFilters()
		{
			return this.GetChildrenByType<VariableNode>().Any(a => a.FilterDisplayIn == FilterDisplayIn_Enum.Column);
		}

		internal bool ShouldGenerateCleanFilterAction()
		{
			// A custom web form generator disables the clean action before any other setting,
			// including AlwaysIncludeClean.
			if ((DesignerPart.FormLayout as WebFormNode).GetWebFormGenerator() == WebFormGenerators_Enum.Custom)
				return false;

			if (!IncludeCleanFiltersAction)
				return false;

			var filterLayout = FilterContext.Layout;
			if (filterLayout.AlwaysIncludeClean)
				return true;

			// Each layout maps to its own flag on the filter layout; any layout value not listed
			// yields false.
			switch (GetFiltersLayout())
			{
				case FilterLayoutEnum.Hidden:
					return false;
				case FilterLayoutEnum.OnlyGenericFilter:
					return filterLayout.HasCleanWithOnlyGenericFilter;
				case FilterLayoutEnum.HasCommonFilters:
					return filterLayout.HasCleanWithCommonFilters;
				case FilterLayoutEnum.GenericFilterHintLabel:
					return filterLayout.HasCleanWithGenericFilterHintLabel;
				case FilterLayoutEnum.OnlyColumnFilters:
					return filterLayout.HasCleanWithOnlyColumnFilters;
			}

			return false;
		}
		public bool ShouldGenerateSearchButton()
		{
			// Hidden only when the designer setting is on and the form is filterless; every other
			// combination shows the button.
			return (DesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().HideSearchButtonInFilterlessWebPanels && (DesignerPart.FormLayout as WebFormNode).IsFilterless()) ? false : true;
		}


		public bool LayoutSupportsCleanFiltersAction()
		{
			// Requires the default web form generator and at least one clean action control in the
			// layout.
			return (DesignerPart.FormLayout as WebFormNode).GetWebFormGenerator() == WebFormGenerators_Enum.Default && FilterContext.Layout.CleanActionControlList.Any();
		}

		internal bool ShouldIncludeGenericFilter()
		{
			return IncludeGenericFilter;
		}

		public FilterLayoutEnum GetFiltersLayout()
		{
			// With the generic filter on, visible detailed filters give GenericFilterHintLabel,
			// otherwise OnlyGenericFilter. With it off, detailed filters win over column filters;
			// e.g. only a column filter gives OnlyColumnFilters, and nothing gives Hidden.
			if (ShouldIncludeGenericFilter())
			{
				if (this.HasVisibleDetailedFilters())
					return FilterLayoutEnum.GenericFilterHintLabel;
				else
					return FilterLayoutEnum.OnlyGenericFilter;

			}
			else
			{
				if (this.HasVisibleDetailedFilters())
					return FilterLayoutEnum.HasCommonFilters;
				if (ContainsColumnFilters())
					return FilterLayoutEnum.OnlyColumnFilters;

				return FilterLayoutEnum.Hidden;
			}
		}

		

		internal bool HasVisibleFilterVariables()
		{
			return this.SelectElements<VariableNode>(".//Variable")
								.Any(v => v.IsOptional || v.FilterDisplayIn == FilterDisplayIn_Enum.Column);
		}

		public bool HasVisibleDetailedFilters()
		{
			return this.SelectElements<VariableNode>(".//Variable")
													.Any(v => v.IsOptional && v.FilterDisplayIn == FilterDisplayIn_Enum.Filter);
		}

		internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
		{
			// The grid item's ID is escaped with ParseHelper.IdEscape before comparison, so
			// AppliesToColumnId is matched in escaped form.
			return this.GetChildrenByType<VariableNode>().Where(a => a.IsOptional
									&& (a.FilterDisplayIn == FilterDisplayIn_Enum.Filter || a.FilterDisplayIn == FilterDisplayIn_Enum.Column)
									&& a.AppliesToColumnId == ParseHelper.IdEscape(item.ID));
		}

		Procedure IFiltersComponent.SummaryGenerator => (SummaryGenerator)?.GetTarget(Model) as Procedure;

		public string GenericFilterVariableName => GetVariableNameFromId("LanviRaGenericSearchField");

		bool IFiltersComponent.IncludeGenericFilter => ShouldIncludeGenericFilter();

		AttributeReferenceList IFiltersComponent.GenericFilterConditionAttributes => GenericFilterConditionAttributes;

		string IFiltersComponent.GenericFilterCondition => GenericFilterCondition?.Value;

		// Plain filter attributes exclude every variable placed inside an AdvancedFilters node,
		// which AdvancedFilterAttributes reports instead.
		IEnumerable<IFilterAttribute> IFiltersComponent.FilterAttributes => GetNodesByType<VariableNode>()
				.Where(f => !f.IsInsideParentType<AdvancedFilters>());

		// Without an AdvancedFilters child, the list is empty and the optional count below is
		// zero.
		IEnumerable<IFilterAttribute> IFiltersComponent.AdvancedFilterAttributes => GetChildByType<AdvancedFilters>()?.GetNodesByType<VariableNode>() ?? Enumerable.Empty<VariableNode>();

		int IFiltersComponent.OptionalAdvancedFilterAttributesCount => GetChildByType<AdvancedFilters>()?.GetOptionalFilterCount() ?? 0;

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Only the generic search variable is produced as a form variable, so the sequence has
			// at most one item.
			foreach (FormVariable variable in GenerateGenericFilterVariable(varPart))
				yield return variable;
		}

		public IEnumerable<FormVariable> GenerateGenericFilterVariable(VariablesPart varPart)
		{

			if (ShouldIncludeGenericFilter())
			{
				// The layout's variable is copied into this part and then given the node-specific
				// name resolved from "LanviRaGenericSearchField".
				yield return GenerateVariableFromLayout(varPart, GetGenericFilterVariableFromLayout(varPart), GetVariableNameFromId("LanviRaGenericSearchField"));
			}
		}

		private Variable GetGenericFilterVariableFromLayout(VariablesPart varPart)
		{
			// Copies the layout object's "LanviRaGenericSearchField" variable into the target
			// variables part, then detaches the copy.
			return VariableHelper.Detach(VariableHelper.CopyVariable(FilterContext.Layout.KBObject.Parts.Get<VariablesPart>().GetVariable("LanviRaGenericSearchField"), varPart));
		}

		public IEnumerable<VariableDefinition> GetVariables()
		{
            // If a filter is a searching in domain filter then introduce the filter variable and the conditions variable 

            if (ShouldIncludeGenericFilter())
			    foreach (VariableDefinition va in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes))
				    yield return va;

            // String-type filters each add their own domain search variables, named from the
            // filter's "Variable" id.
            foreach (VariableNode var in this.SelectElements<VariableNode>(".//Variable").Where(v => v.FilterType == FilterType.String))
			foreach (VariableDefinition va in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, var.GetVariableNameFromId("Variable"), var.ConditionAttributes))
				yield return va;

		}

		public IEnumerable<VariableDefAttribute> GetDynamicVariables()
		{
			// Repeats the enumeration of GetVariables(), keeping only names, so both must change
			// together.
			List<VariableDefAttribute> listVariables = new List<VariableDefAttribute>();

			if (ShouldIncludeGenericFilter())
			{
				foreach (VariableDefinition va in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes))
				{
					listVariables.Add(new VariableDefAttribute(va.NameNoAmp));
				}
			}

			foreach (VariableNode var in this.SelectElements<VariableNode>(".//Variable").Where(v => v.FilterType == FilterType.String))
			{
				foreach (VariableDefinition va in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, var.GetVariableNameFromId("Variable"), var.ConditionAttributes))
				{
					listVariables.Add(new VariableDefAttribute(va.NameNoAmp));
				}
			}
			return listVariables;
		}

		public override int GetHelpPageId()
		{
			return 20000; 
		}

		IEnumerable<IFilterAttribute> IFiltersComponent.GetColumnFiltersForColumn(IStandardGridDataColumn iGridItem)
		{
			// Both interface forwards cast the column to IGridItem with as, then reuse the
			// internal column-filter matching.
			return GetColumnFiltersForColumn(iGridItem as IGridItem);
		}

		string IFiltersComponent.GetContainsActiveFilterConditionForColumn(IStandardGridDataColumn iGridItem)
		{
			return GetContainsActiveFilterConditionForColumn(iGridItem as IGridItem);
		}
	}
}
