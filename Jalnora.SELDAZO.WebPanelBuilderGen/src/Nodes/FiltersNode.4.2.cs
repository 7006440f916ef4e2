/*
 * Builds the filter section of a generated web panel. It picks a filter layout and decides whether
 * to generate a filter summary, a clean-filters action or a search button, all from the Variable
 * nodes below this node and from the parent container MainFilterContainerTable. It appends Start
 * and grid Refresh event code into caller-supplied StringBuilders, with default values assigned
 * before state is loaded and domain initialization added after. It also declares the generated
 * object's variables: filter tags, deleted tag, the generic search field with its previous value,
 * and per-domain string-search variables. FilterContext requires the parent to implement
 * IFilterContext, so every member that goes through it shares that precondition.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Properties;
    using Artech.Genexus.Common.Objects;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.FilterExpression;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.Types;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using LanviRa.Utils;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Filters Node
    /// </summary>
    [NodeDefinition("Filters",
       false,
       "Filters",
       InternalNameVisible = false)]
    [VariableDef("FilterTagsCollection", VariableVisibilityType_Enum.Local, "FilterTagsCollection_{ParentInternalName}", true)]
    [VariableDef("DeletedTag", VariableVisibilityType_Enum.Local, "DeletedTag_{ParentInternalName}", true)]
    [VariableDef("LanviRaGenericSearchField", VariableVisibilityType_Enum.Local, "GenericFilter_{ParentInternalName}", true)]
    [VariableDef("LanviRaGenericSearchField_PreviousValue", VariableVisibilityType_Enum.Local, "GenericFilter_PreviousValue_{ParentInternalName}", true)]
    [ControlDef("FilterTagsUserControl",
        ControlType_Enum.UserControl,
        ControlVisibilityType_Enum.Public,
        tableIdNameTemplate: "FilterTagsUserControl_{ParentInternalName}",
        allowRename: true)]
    [ControlDef("FilterContainerTable",
        ControlType_Enum.Table,
        ControlVisibilityType_Enum.Internal,
        tableIdNameTemplate: "FilterContainerTable_{InternalName}",
        allowRename: true)]
    [ControlDef("SearchButtonControl",
        ControlType_Enum.Table,
        ControlVisibilityType_Enum.Internal,
        tableIdNameTemplate: "SearchButtonControl_{InternalName}",
        allowRename: true)]
    [ControlDef("MainFilterResponsiveTable",
        ControlType_Enum.Table,
        ControlVisibilityType_Enum.Internal,
        tableIdNameTemplate: "MainFilterResponsiveTable_{InternalName}",
        allowRename: true)]
    [MethodDef("GridSearch", MethodType_Enum.Event,
        MethodVisibilityType_Enum.Internal,
        methodNameTemplate: "'Search({ParentInternalName})'",
        allowRename: true)]
    [MethodDef("SubGridSearch", MethodType_Enum.Subroutine,
        MethodVisibilityType_Enum.InternalProtected,
        methodNameTemplate: "'U_Search({ParentInternalName})'",
        allowRename: true)]
    [MethodDef("UpdateFilterSummary", MethodType_Enum.Subroutine,
        MethodVisibilityType_Enum.Internal,
        methodNameTemplate: "'UpdateFilterSummary({ParentInternalName})'",
        allowRename: true)]
    [MethodDef("FilterSummaryDeletedTag", MethodType_Enum.Event,
        MethodVisibilityType_Enum.Internal,
        methodNameTemplate: "FilterTagsUserControl_{ParentInternalName}.TagDeleted",
        allowRename: true)]
    [MethodDef("CleanFilters", MethodType_Enum.Event,
            MethodVisibilityType_Enum.Internal,
            methodNameTemplate: "'CleanFilters({ParentInternalName})'",
            allowRename: true)]
    public partial class FiltersNode : BaseDesignerNode, IFiltersComponent, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells, IVariablesDefinitionGenerator, IVariablesGenerator, IDynamicVariablesGenerator, IMethodsGenerator
    {
        #region IWebFormGenerator
        // Carries the same key as the SubGridSearch MethodDef on the class. It returns an empty
        // string, rather than null, when grid search is to be generated, and null otherwise.
        [BaseDesignerNodeMethodImplementer("SubGridSearch")]
        public string GenerateSubGridSearchMethod()
        {
            if (ShouldGenerateGridSearch())
            {
                return string.Empty;
            }

            return null;
        }

        // The ".//Variable" selection reaches Variable nodes at any depth, including nested
        // groups, so every filter gets its default assignment in the Start code before state is
        // loaded.
        internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
        {
            foreach (var var in SelectElements<VariableNode>(".//Variable"))
            {
                AppendLocalVariableDefaultValueAssignment(var, sbStart);
            }
        }

        // Checks membership against all descendant Variable nodes, not only direct children, using
        // the sequence's Contains.
        public bool ContainsFilter(VariableNode var)
        {
            return SelectElements<VariableNode>(".//Variable").Contains(var);
        }

        // Appends nothing unless the main container is a BaseGridNode.
        internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
        {
            if (this.MainFilterContainerTable is BaseGridNode grid)
            {
                var attributesListWithRegularFilter = grid.GetGridAttributeListWithRegularFilter();
                // The domain branch runs when there is no generic filter, or when the grid has
                // regular-filter attributes. Example: with the generic filter on and 0 such
                // attributes, control goes to AppendInitializationCode; with the generic filter on
                // and 2 attributes, it takes the domain branch.
                if (!this.ShouldIncludeGenericFilter() || attributesListWithRegularFilter.Count > 0)
                {
                    AddStringSearchDomainInitializationCode(sbStart, attributesListWithRegularFilter);
                    // Each variable gets only its domain-filter initialization here: its default
                    // value was assigned before the state was loaded, and assigning it again would
                    // overwrite the restored value.
                    foreach (var var in SelectElements<VariableNode>(".//Variable"))
                    {
                        AppendDomainFilterAttributeInitializationCode(var, sbStart);
                    }
                }
                else
                {
                    AppendInitializationCode(grid, sbStart);
                }
            }
        }

        // The Refresh event code consists only of the string-search domain updates.
        internal void AppendGridRefreshEventInitializationCode(StringBuilder sb)
        {
            this.AppendStringSearchDomainUpdateCode(sb);
        }

        // Appends the generic filter's update first, then one update per MultipleDomain filter, in
        // selection order. Each update uses that filter's own variable name and condition
        // attribute list.
        internal void AppendStringSearchDomainUpdateCode(StringBuilder sb)
        {
            if (this.IncludeGenericFilter)
            {
                AppendStringSearchDomainUpdateCode(sb, Model, this.GenericFilterVariableName, GenericFilterConditionAttributes);
            }

            foreach (var filter in SelectElements<VariableNode>(".//Variable").Where(v => v.FilterType == FilterType.MultipleDomain))
            {
                AppendStringSearchDomainUpdateCode(sb, Model, filter.GetVariableNameFromId(VariableIds.Variable), filter.ConditionAttributes);
            }
        }

        // True when any descendant filter is a DateRange whose range type is semantic. A DateRange
        // filter of any other range type does not count.
        internal bool IncludesSemanticDateRangeFilter()
        {
            const Jalnora.SELDAZO.Common.DateRangeType_Enum isSemanticDateRange = Jalnora.SELDAZO.Common.DateRangeType_Enum.semantic;
            return SelectElements<VariableNode>(".//Variable").Any(f => f.FilterType == FilterType.DateRange && f.DateRangeType == isSemanticDateRange);
        }

        // Needs all three: a summary applies, the container's FilterSummaryRender property is
        // filterTagsUserControl, and the filter container node found from the main container has a
        // SummaryGenerator. The container must be a PropertiesObject, or the cast throws
        // InvalidCastException.
        internal bool ShouldGenerateFilterSummaryTags()
        {
            return this.ShouldGenerateFilterSummary()
                && ((PropertiesObject)this.MainFilterContainerTable).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender")
                    == FilterSummaryRender_Enum.filterTagsUserControl
                && this.MainFilterContainerTable.FindFilterContainerNode().SummaryGenerator != null;
        }

        // Throws a plain Exception instead of returning null, so callers never need a null check.
        public IFilterContext FilterContext
        {
            get { return this.MainFilterContainerTable as IFilterContext ?? throw new Exception("Filters parent must implement IFilterContext interface"); }
        }

        // HiddenFilters when no descendant variable is visible in the form or shown in a grid
        // column; HasCommonFilters otherwise.
        internal FiltersType_Enum FiltersType()
        {
            if (!this.HasVisibleFilterVariables())
            {
                return FiltersType_Enum.HiddenFilters;
            }

            return FiltersType_Enum.HasCommonFilters;
        }

        // Uses the layout reported by FilterContext, not this node's own GetFiltersLayout.
        internal bool ShouldGenerateFilterSummary()
        {
            return this.FiltersType() == FiltersType_Enum.HasCommonFilters
                    && this.SummaryGenerator != null
                    && this.FilterContext.GetFiltersLayout() != FilterLayoutEnum.DetailedNotShow;
        }

        // Builds one active-filter condition per column filter and joins them with " or ".
        // Example: filters A and B give "condA or condB". With no matching filter, string.Join
        // returns an empty string.
        internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
        {
            return string.Join(" or ", this.GetColumnFiltersForColumn(item).Select(f => this.GetContainsActiveFilterConditionForFilter(f.GetVariableNameFromId(VariableIds.Variable), f.FilterType)));
        }

        // Uses GetChildrenByType, not the ".//Variable" selection used by the other checks.
        internal bool ContainsColumnFilters()
        {
            return this.GetChildrenByType<VariableNode>().Any(f => f.FilterDisplayIn == FilterDisplayIn_Enum.GridColumn);
        }
        // The RemoteClient generator always yields false, and so does IncludeCleanFiltersAction
        // being off. Otherwise the answer depends on this node's own layout.
        internal bool ShouldGenerateCleanFilterAction()
        {
            if (((WebFormNode)this.GetTarget()).WebFormGenerator == WebFormGenerators_Enum.RemoteClient)
            {
                return false;
            }
            else if (this.IncludeCleanFiltersAction)
            {
                // The cast runs before the switch, so the context must be a LayoutObject whichever
                // case is taken.
                var filterContext = (LayoutObject)this.FilterContext;
                switch (this.GetFiltersLayout())
                {
                    case FilterLayoutEnum.DetailedNotShow:
                    case FilterLayoutEnum.None:
                        return false;
                    case FilterLayoutEnum.Detailed:
                        return DetailedCleanActionControlList.Count > 0;
                    case FilterLayoutEnum.DetailedCollapsible:
                        // Example: generic filter plus visible detailed filters give
                        // DetailedCollapsible, which yields true only when the context does not
                        // use the search interactive event alone.
                        return this.ShouldIncludeGenericFilter() && !filterContext.UseSearchInteractiveEventOnly;
                    case FilterLayoutEnum.Custom:
                        return CustomCleanActionControlList.Count > 0;
                    case FilterLayoutEnum.Simple:
                        return true;
                    default:
                        return false;
                }
            }
            else
            {
                return false;
            }
        }

        // False only when the GenerateSearchInteractiveEvent setting is on and the generator is
        // ReactWeb; every other combination yields true.
        public bool ShouldGenerateSearchButton()
        {
            return !((FormDesignerPart)this.GetEditor()).GetSettingsProperties<WebPanelDesignerSettings>().GenerateSearchInteractiveEvent 
                || ((WebFormNode)this.GetTarget()).WebFormGenerator != WebFormGenerators_Enum.ReactWeb;
        }

        // Requires the WindowsForms generator and at least one control in the context's
        // CleanActionControlList.
        public bool LayoutSupportsCleanFiltersAction()
        {
            return ((WebFormNode)this.GetTarget()).WebFormGenerator == WebFormGenerators_Enum.WindowsForms
                && ((LayoutObject)this.FilterContext).CleanActionControlList.Any();
        }
        #endregion

        internal bool ShouldIncludeGenericFilter()
        {
            return this.IncludeGenericFilter;
        }

        // The generic filter takes priority. With visible detailed filters it gives
        // DetailedCollapsible, without them Simple. Without the generic filter, visible detailed
        // filters give Detailed, then column filters give Custom, else None. Example: no generic
        // filter, no detailed filters, one grid-column filter gives Custom.
        public FilterLayoutEnum GetFiltersLayout()
        {
            if (ShouldIncludeGenericFilter() && this.HasVisibleDetailedFilters())
            {
                return FilterLayoutEnum.DetailedCollapsible;
            }
            else if (ShouldIncludeGenericFilter())
            {
                return FilterLayoutEnum.Simple;
            }
            else if (this.HasVisibleDetailedFilters())
            {
                return FilterLayoutEnum.Detailed;
            }
            else if (this.ContainsColumnFilters())
            {
                return FilterLayoutEnum.Custom;
            }
            else
            {
                return FilterLayoutEnum.None;
            }
        }

        // A grid-column filter counts as visible even when its target attribute is not visible in
        // the form.
        internal bool HasVisibleFilterVariables()
        {
            return this.SelectElements<VariableNode>(".//Variable").Any(v => v.IsTargetAttributeVisibleInForm || (v.FilterDisplayIn == FilterDisplayIn_Enum.GridColumn));
        }

        // Stricter than HasVisibleFilterVariables: the variable must be visible in the form and
        // displayed in DetailedForm, so grid-column filters do not count.
        public bool HasVisibleDetailedFilters()
        {
            return this.SelectElements<VariableNode>(".//Variable").Any(v => v.IsTargetAttributeVisibleInForm && (v.FilterDisplayIn == FilterDisplayIn_Enum.DetailedForm));
        }

        #region IFiltersComponent implementation
        // Null when no SummaryGenerator is set, or when its reference is not a Procedure.
        Procedure IFiltersComponent.SummaryGenerator => this.SummaryGenerator?.GetReference(Model) as Procedure;

        public string GenericFilterVariableName { get => (string)this.GetVariableNameFromId(VariableIds.LanviRaGenericSearchField); }

        bool IFiltersComponent.IncludeGenericFilter => this.ShouldIncludeGenericFilter();

        AttributeReferenceList IFiltersComponent.GenericFilterConditionAttributes => this.GenericFilterConditionAttributes;

        string IFiltersComponent.GenericFilterCondition => this.GenericFilterCondition?.ConditionExpression;

        // All VariableNodes except those nested under an AdvancedFilters node. Those appear only
        // in AdvancedFilterAttributes, so the two sets never overlap.
        IEnumerable<IFilterAttribute> IFiltersComponent.FilterAttributes => this.GetNodesByType<VariableNode>().Where(f => !f.IsInsideParentType<AdvancedFilters>());

        // Empty when there is no AdvancedFilters child; the count below is then 0.
        IEnumerable<IFilterAttribute> IFiltersComponent.AdvancedFilterAttributes => GetChildByType<AdvancedFilters>()?.GetNodesByType<VariableNode>() ?? Enumerable.Empty<VariableNode>();

        int IFiltersComponent.OptionalAdvancedFilterAttributesCount => GetChildByType<AdvancedFilters>()?.GetOptionalFilterCount() ?? 0;

        #endregion
        #region Variables

        // Both variables belong to MainFilterContainerTable: a string collection holding the
        // filter tags and a character variable for the deleted tag.
        public IEnumerable<FormVariable> GetVariables(Genexus.Common.Parts.VariablesPart varPart)
        {
            yield return new FormVariable(this.GetVariableNameFromId(VariableIds.FilterTagsCollection), this.MainFilterContainerTable, new Data_Type(Data_Type_Id.Collection, typeof(string)), varPart);
            yield return new FormVariable(this.GetVariableNameFromId(VariableIds.DeletedTag), this.MainFilterContainerTable, new Data_Type(Data_Type_Id.Character, typeof(string)), varPart);
        }

        // Iterator method: nothing is built until enumeration.
        public IEnumerable<FormVariable> GenerateGenericFilterVariable(Genexus.Common.Parts.VariablesPart varPart)
        {
            Genexus.Common.Variable genericSearchBoxVariable = this.GetGenericFilterVariableFromLayout(varPart);
            // When the filter container object already declares a variable with the generic search
            // field name, nothing is yielded, so it is not declared twice.
            if (genericSearchBoxVariable != null)
            {
                yield break;
            }
            FormVariable formVariable = new FormVariable(this.GetVariableNameFromId(VariableIds.LanviRaGenericSearchField), this.MainFilterContainerTable, FormVariable.CreateTypeFromGenericSearch(this.MainFilterContainerTable), varPart);
            yield return formVariable;

            // The previous-value variable gets the same type, derived from the container, as the
            // search field it shadows.
            FormVariable formVariable2 = new FormVariable(this.GetVariableNameFromId(VariableIds.LanviRaGenericSearchField_PreviousValue), this.MainFilterContainerTable, FormVariable.CreateTypeFromGenericSearch(this.MainFilterContainerTable), varPart);
            yield return formVariable2;
        }
        private Genexus.Common.Variable GetGenericFilterVariableFromLayout(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
        {
            return MainFilterContainerTable.FindFilterContainerNode().FilterContainerObject
                .Variables.GetVariableByName(GetVariableNameFromId(VariableIds.LanviRaGenericSearchField), varPart);
        }

        public IEnumerable<VariableDefinition> GetVariables()
        {
            FormVariable formVariable = FormVariable.CreateGenericSearchVariable(this);
            yield return new VariableDefinition(formVariable.Name, formVariable.GeneOrClassTypeName, GetVariableDescription());
        }

        // Uses the same filters and condition attribute lists as
        // AppendStringSearchDomainUpdateCode: the generic filter when included, then each
        // MultipleDomain filter. Names are added to a plain list, so duplicates returned by
        // ConditionsHelper are kept.
        public IEnumerable<VariableDefAttribute> GetDynamicVariables()
        {
            List<VariableDefAttribute> vars = new List<VariableDefAttribute>();

            if (this.ShouldIncludeGenericFilter())
            {
                foreach (var addVars in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, GetVariableNameFromId(VariableIds.LanviRaGenericSearchField), GenericFilterConditionAttributes))
                {
                    vars.Add(new VariableDefAttribute(addVars.NameNoAmp));
                }
            }

            foreach (var filter in this.SelectElements<VariableNode>(".//Variable").Where(v => v.FilterType == FilterType.MultipleDomain))
            {
                foreach (var addVars in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, filter.GetVariableNameFromId(VariableIds.Variable), filter.ConditionAttributes))
                {
                    vars.Add(new VariableDefAttribute(addVars.NameNoAmp));
                }
            }

            return vars;
        }
        #endregion

        #region Components
        public override int GetHelpPageId()
        {
            return 20000;
        }

        // The column must also implement IGridItem. Otherwise the as-cast passes null, and the
        // lazy filter fails when it reads InternalName.
        IEnumerable<IFilterAttribute> IFiltersComponent.GetColumnFiltersForColumn(IStandardGridDataColumn iGridItem)
        {
            return this.GetColumnFiltersForColumn(iGridItem as IGridItem);
        }

        // Lazily selects direct children shown as grid columns whose ColumnName equals the item's
        // InternalName.
        internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
        {
            return this.GetChildrenByType<VariableNode>().Where(a => a.FilterDisplayIn == FilterDisplayIn_Enum.GridColumn && a.ColumnName == item.InternalName);
        }

        // Forwards to the internal overload; the same IGridItem precondition applies.
        string IFiltersComponent.GetContainsActiveFilterConditionForColumn(IStandardGridDataColumn iGridItem)
        {
            return this.GetContainsActiveFilterConditionForColumn(iGridItem as IGridItem);
        }
        #endregion
    }
}
