/*
 * Generates the filter section of a grid in a web panel designer, including the form markup around
 * the filter controls, the grid search method, the clean-filters methods and the variable
 * initialization and finalization code. GenerateWebForm hands responsive parts to
 * InternalGenerateWebForm. That method picks a layout with GetFiltersLayout, turns it into a
 * FilterSectionViewMode, wraps the controls emitted by FilterContext in a responsive table with an
 * optional search button, and then registers the search and refresh methods. GenerateMethod builds
 * the search method body, shaped by automatic refresh, the server side and master-layout settings.
 * Much of the work is delegated to FilterContext. The node keeps three pieces of state: the
 * FiltersLayout override, a pending NewLayoutThemeClass, and a cached control lookup that
 * InternalGenerateWebForm and GenerateMethod both read.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Text;
	using System.Collections.Generic;
	using System.Collections;
	using System.Diagnostics;
	using System.Linq;
	using System.Reflection;
	using System.Xml.XPath;

	using Artech.Architecture.Common.Objects;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common.PropertyDefinitions;
	using Jalnora.SELDAZO.Common.Services;
	using Jalnora.SELDAZO.ObjectDesigner.Properties;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
	using Jalnora.SELDAZO.Common.Types;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using LanviRa.Utils;
	using LanviRa.Resources;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Artech.Genexus.Common.Clon;
	using Artech.Genexus.Common.Objects;

	// Each attribute declares a generated variable, control or method with a name template, where
	// {ParentInternalName} and {InternalName} are filled in per instance. InternalGenerateWebForm
	// reads the GridSearch template by reflection, so editing that template changes the method
	// name called on the grid.
	[VariableDefAttribute("DeletedTag", VariableVisibilityType_Enum.Hidden, "DeletedTag_{ParentInternalName}", true)]
	[NodeDefinition("Filters", false, "Filters", InternalNameVisible = false)]
	[VariableDefAttribute("FilterTagsCollection", VariableVisibilityType_Enum.Hidden, "FilterTagsCollection_{ParentInternalName}", true)]
	[MethodDefAttribute("CleanFilters", MethodType_Enum.Include, MethodVisibilityType_Enum.Hidden, "'CleanFilters({ParentInternalName})'", true)]
	[VariableDefAttribute("LanviRaGenericSearchField", VariableVisibilityType_Enum.Hidden, "GenericFilter_{ParentInternalName}", true)]
	[ControlDefAttribute("FilterTagsUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "FilterTagsUserControl_{ParentInternalName}", true)]
	[MethodDefAttribute("FilterSummaryDeletedTag", MethodType_Enum.Include, MethodVisibilityType_Enum.Hidden, "FilterTagsUserControl_{ParentInternalName}.TagDeleted", true)]
	[ControlDefAttribute("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDefAttribute("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "SearchButtonControl_{InternalName}", true)]
	[ControlDefAttribute("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "FilterContainerTable_{InternalName}", true)]
	[MethodDefAttribute("GridSearch", MethodType_Enum.Include, MethodVisibilityType_Enum.Hidden, "'Search({ParentInternalName})'", true)]
	[VariableDefAttribute("LanviRaGenericSearchField_PreviousValue", VariableVisibilityType_Enum.Hidden, "GenericFilter_PreviousValue_{ParentInternalName}", true)]
	[MethodDefAttribute("SubGridSearch", MethodType_Enum.MicrosoftAJAX, MethodVisibilityType_Enum.Public, "'U_Search({ParentInternalName})'", true)]
	[MethodDefAttribute("UpdateFilterSummary", MethodType_Enum.MicrosoftAJAX, MethodVisibilityType_Enum.Hidden, "'UpdateFilterSummary({ParentInternalName})'", true)]

	public partial class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells, IVariablesDefinitionGenerator, IVariablesGenerator, IDynamicVariablesGenerator, IFiltersComponent, IMethodsGenerator
	{
		// Lazily yields the code references this filter needs. It yields "Filters" when visible
		// detailed filters exist, plus one layout name only when the layout object supports
		// generic filters, so the sequence can be empty. For example, visible detailed filters
		// with the CombinedFilters layout yield "Filters" and then "CombinedFilters".
		public IEnumerable<string> GetFilterCodeReferences()
		{
			if (HasVisibleDetailedFilters())
				yield return "Filters";

			LayoutObject layoutObject = FilterContext.GetLayoutObject();
			if (layoutObject.SupportsGenericFilters)
			{
				FilterLayoutEnum filterslayout = GetFiltersLayout();
				switch (filterslayout)
				{
					case FilterLayoutEnum.OnlyGenericFilter:
						yield return "OnlyGenericFilter";
						break;
					case FilterLayoutEnum.OnlyDetailedFilter:
						yield return "OnlyDetailedFilter";
						break;
					case FilterLayoutEnum.CombinedFilters:
						yield return "CombinedFilters";
						break;
					case FilterLayoutEnum.OnlyOffSectionFilter:
						yield return "OnlyOffSectionFilter";
						break;
				}

			}
		}

		// Explicit layout override. While it is null, GetFiltersLayout derives the layout from the
		// layout object.
		public FilterLayoutEnum? FiltersLayout { get; set; }

		// Resolution order is the override first, then CombinedFilters when generic filters are
		// supported, otherwise OnlyDetailedFilter.
		public FilterLayoutEnum GetFiltersLayout()
		{
			if (FiltersLayout != null)
				return FiltersLayout.Value;

			LayoutObject layoutObject = FilterContext.GetLayoutObject();
			if (layoutObject.SupportsGenericFilters)
				return FilterLayoutEnum.CombinedFilters;

			return FilterLayoutEnum.OnlyDetailedFilter;
		}

		#region struct FilterViewModes
		// Immutable flags that steer InternalGenerateWebForm. The constructor checks, in debug
		// builds only, that an independent section never carries a search button.
		struct FilterSectionViewMode
		{
			public readonly bool Empty;
			public readonly bool IsCollapsable;
			public readonly bool IsIndependent;
			public readonly bool IncludeSearchButton;
			public readonly bool ExpandedOnFirstLoad;
			public readonly bool MultipleFilters;
			public readonly bool DefaultVisible;

			// Constructor

			public FilterSectionViewMode(bool empty, bool isCollapsable, bool isIndependent, bool includeSearchButton,
				bool expandedOnFirstLoad, bool multipleFilters, bool defaultVisible)
			{
				Empty = empty;
				IsCollapsable = isCollapsable;
				IsIndependent = isIndependent;
				IncludeSearchButton = includeSearchButton;
				ExpandedOnFirstLoad = expandedOnFirstLoad;
				MultipleFilters = multipleFilters;
				DefaultVisible = defaultVisible;
				if (IsIndependent)
					Debug.Assert(!IncludeSearchButton);
			}
		}
		#endregion

		// Starts from the advanced-filter properties and then overrides per layout. isCollapsable
		// needs non-null properties with Collapsible set. defaultVisible and expandedOnFirstLoad
		// need CollapsedOnFirstLoad to be exactly false, so null properties give false because the
		// lifted comparison of null with false is false. For example, CombinedFilters with no
		// visible detailed grid filters yields empty=true, no search button and
		// multipleFilters=true.
		FilterSectionViewMode GetFilterSectionViewMode(AdvancedFilters advancedFilters, FilterLayoutEnum filterslayout)
		{
			bool empty, isIndependent, includeSearchButton, expandedOnFirstLoad;
			bool isCollapsable = advancedFilters != null && advancedFilters.Collapsible;
			bool multipleFilters = false;
			bool defaultVisible = isCollapsable ? false : advancedFilters?.CollapsedOnFirstLoad == false;
			empty = false;
			isIndependent = false;
			includeSearchButton = false;
			expandedOnFirstLoad = advancedFilters?.CollapsedOnFirstLoad == false;

			switch (filterslayout)
			{
				case FilterLayoutEnum.OnlyGenericFilter:
					isIndependent = true;
					defaultVisible = true;
					expandedOnFirstLoad = true;
					isCollapsable = false;
					break;
				case FilterLayoutEnum.OnlyDetailedFilter:
					// ObjectSettings must be a WebPanelDesignerSettings here; the direct cast
					// throws for any other settings type.
					includeSearchButton = (!(((WebPanelDesignerSettings) ObjectSettings).HideSearchButton));
					break;
				case FilterLayoutEnum.CombinedFilters:
					if (HasVisibleDetailedGridFilters())
						includeSearchButton = (!(((WebPanelDesignerSettings) ObjectSettings).HideSearchButton));
					else
						empty = true;
					multipleFilters = true;
					break;
				// Same as the generic-only case, except the section stays non-independent, so it
				// is still wrapped in the main filter table.
				case FilterLayoutEnum.OnlyOffSectionFilter:
					isIndependent = false;
					defaultVisible = true;
					expandedOnFirstLoad = true;
					isCollapsable = false;
					break;
			}

			return new FilterSectionViewMode(empty, isCollapsable, isIndependent, includeSearchButton, expandedOnFirstLoad, multipleFilters, defaultVisible);
		}

		// Order matters: an early exit for hidden filters, then the table opening, the filter
		// controls, then the search button and table closing, then property adjustments, and
		// finally method registration. Both the missing-grid-filters return and the
		// implicit-layout return skip the automatic-refresh method generation at the end.
		private void InternalGenerateWebForm(ResponsivePartGeneratorArgs partGeneratorArgs, StringBuilder builder, IVariablesGenerator variablesGenerator, IMethodGenerator methodsGenerator, bool serverSide)
		{
			bool hasAutomaticRefresh = ParentNode?.HasAutomaticRefresh() == true;

			WebPanelDesignerSettings settings = ObjectSettings as WebPanelDesignerSettings;
			if (settings != null && settings.HideFilters)
			{
				// Even with filters hidden, the search method is still created when the parent
				// refreshes automatically, so the grid keeps a search entry point. No markup is
				// written.
				if (hasAutomaticRefresh)
				{
					if (!methodsGenerator.Exists(SubGridSearchCallMethodName))
						methodsGenerator.GenerateMethod(this, false);
				}

				return;
			}

			AdvancedFilters af;
			AdvancedFilters advancedFilters = GetFilterProperties() as AdvancedFilters;

			int? key = GetFilterDefinitionKeyFromGrid(GetGrid(ParentNode), out af, advancedFilters);
			// The explicit FiltersLayout override is used when set; otherwise the layout object
			// decides, as in GetFiltersLayout.
			FilterLayoutEnum filterslayout = GetFiltersLayout();

			// The pending theme class is moved onto the grid's custom properties once and then
			// cleared. If the grid has no BaseGridProperties, it stays pending for a later
			// generation.
			if (!String.IsNullOrEmpty(NewLayoutThemeClass))
			{
				if (GetGrid(ParentNode)?.CustomInformation is BaseGridProperties properties)
				{
					properties.CustomClass = NewLayoutThemeClass;
					NewLayoutThemeClass = null;
				}
			}

			FilterSectionViewMode filterSectionViewMode = GetFilterSectionViewMode(advancedFilters, filterslayout);

			// Table Filter
			if (!filterSectionViewMode.IsIndependent)
			{
				// When generic filters are supported in the table, the table is wrapped in a front
				// tag panel that is closed after EndTable below.
				if (FilterContext.GetLayoutObject().SupportsGenericFiltersInTable)
					builder.AppendLine(WebPanelReferenceLayoutDefinitions.TagPanelFront("GenericFiltersTableFront", null, true));
				// The CSS class is built from parts. With a template and in-table generic filters
				// it becomes "Filter <template> GenericFilterSupportedInTable"; with neither it is
				// just "Filter".
				builder.AppendLine(WebLayoutHelper.BeginResponsiveTable(((WebPanelDesignerSettings) ObjectSettings).SearchButtonResponsiveSizes,
					filterSectionViewMode.IsIndependent ? "IndependentResponsiveTable" : MainFilterResponsiveTable.Name,
					$"Filter{(advancedFilters?.Template != null ? $" {GetCleanBaseGridTemplateName()}" : String.Empty)}{(FilterContext.GetLayoutObject().SupportsGenericFiltersInTable ? " GenericFilterSupportedInTable" : String.Empty)}"));
				builder.AppendLine(WebLayoutHelper.BeginTableRow());
			}

			// The actual filter controls are written between the row opening and the closing code
			// below. The view mode decides their visibility, expansion and collapsibility.
			FilterContext.AppendFilterControlCode(new FilterContext.CommonFilterControlArgs(
				partGeneratorArgs,
				builder,
				variablesGenerator,
				methodsGenerator,
				includeDynamicFilterContentTable: true,
				createStandardFilter: true,
				forceGenericFilterVisibility: filterSectionViewMode.DefaultVisible,
				forceGenericFilterExpanded: filterSectionViewMode.ExpandedOnFirstLoad,
				isCollapsable: filterSectionViewMode.IsCollapsable,
				key: key));


			if (!filterSectionViewMode.IsIndependent)
			{
				if (filterSectionViewMode.IncludeSearchButton)
				{
					// When the section is not expanded on first load, the button cell gets the
					// display-none class so it starts hidden along with the filters.
					builder.AppendLine(WebLayoutHelper.BeginTableCell(filterSectionViewMode.ExpandedOnFirstLoad
						? "AppendButtonContainer"
						: $"AppendButtonContainer {Constants.CssDynamicTemplateDisplayNoneClass}"));
					builder.AppendLine(WebLayoutHelper.Button(SearchButtonControl.Name,
						SearchControlGenerator.ButtonKeyword,
						"Search",
						SearchControlGenerator.AttributeNameForGetParameter,
						SearchControlGenerator.AttributeForGetParameter,
						SearchControlGenerator.BindingNameKeyword,
						"Search",
						";"));
					builder.AppendLine(WebLayoutHelper.EndTableCell());
				}

				builder.AppendLine(WebLayoutHelper.EndTableRow());
				builder.Append(WebLayoutHelper.EndTable());
				if (FilterContext.GetLayoutObject().SupportsGenericFiltersInTable)
					builder.AppendLine(WebPanelReferenceLayoutDefinitions.TagPanelEnd("GenericFiltersTableFront", null, true));
			}
			else if (!filterSectionViewMode.IncludeSearchButton)
			{
				// Independent sections record their collapse configuration on the grid's custom
				// properties. The key is whichever FilterContexts entry has the generic-filter or
				// main-filter context as its value.
				if (GetGrid(ParentNode)?.CustomInformation is BaseGridProperties customInformation)
				{
					string filterContext = filterslayout == FilterLayoutEnum.OnlyGenericFilter ? CommonKeyword.GenericFilter : CommonKeyword.MainFilter;
					if (advancedFilters != null)
						customInformation.Filters.Add(FilterHelper.FilterContexts.FirstOrDefault(entry => entry.Value == filterContext).Key, new BaseGridProperties.FilterConfiguration(isCollapsable:advancedFilters.Collapsible, collapsedOnFirstLoad: advancedFilters.CollapsedOnFirstLoad));
				}

				builder.AppendLine(WebLayoutHelper.EndTableRow());
				builder.Append(WebLayoutHelper.EndTable());
			}

			// For a table section without a search button, a property set is emitted that forces
			// "<NodeName>.<SearchButtonControl>.Visible" to false in the generated code.
			if (!filterSectionViewMode.IncludeSearchButton && !filterSectionViewMode.IsIndependent)
			{
				var model = Model;
				var fullName = NodeName + "." + SearchButtonControl.Name + ".Visible";
				KBObjectPart part = KBObjectPart.ParsePartFromName(model, fullName);
				NPropertyDefinition<bool> definition = NPropertyDefinition<bool>.GetSpecializedDefinition<NPropertyDefinition<bool>>((Web.Model.WEBModel) model, part.PropertyName);
				methodsGenerator.GeneratePropertySet(this, 1, definition, definition.PropertyValueFromString(Constants.falseValue));
			}

			// Without a template, the generic control properties named in
			// FilterGenericControlProperties are reset to empty strings.
			if (this.GetFilterProperties() is AdvancedFilters filterProperties)
			{
				if (filterProperties.Template == null)
				{
					foreach (NodeProperty property in FilterHelper.GetFilterGenericControlProperties(this))
					{
						if (FilterHelper.FilterGenericControlProperties.Contains(property.PropertyName))
							property.Value = string.Empty;
					}
				}
			}

			if (RequiresGrid)
			{
				// When the parent is not a grid with advanced filters, generation stops here and
				// the later implicit-refresh and automatic-refresh steps are skipped.
				BaseGridNode baseGridNode = ParentNode as BaseGridNode;
				AdvancedFilters grid1Filters = baseGridNode?.GetFilterProperties() as AdvancedFilters;
				if (grid1Filters == null)
					return;
				// First throws if the GridSearch MethodDef attribute is removed from this class.
				MethodDefAttribute method = GetType().GetCustomAttributes<MethodDefAttribute>().First(m => m.InternalId == "GridSearch");
				NodeDefinitionAttribute nodeDefinition = GetType().GetCustomAttribute<NodeDefinitionAttribute>();
				// The method name comes from the template of this class's GridSearch MethodDef, with
				// the parent token replaced by the grid's internal name.
				string methodName = method.DefaultName.Replace(Constants.ParentInternalNameToken, baseGridNode.InternalName);
				string fullQualifiedMethodName = $"{nodeDefinition.DefaultName}.{methodName}";
				methodsGenerator.CallMethod(baseGridNode, fullQualifiedMethodName, "Search", UDMHelper.GetResultParameter("Boolean"));
			}

			// Implicit layouts refresh on each filter value change, so the refresh code is
			// appended and the sub-grid search method is not generated.
			if (FilterContext.GetLayoutObject().IsFilterLayoutImplicit(settings))
			{
				FilterContext.AppendForceRefreshAfterFilterValueChange(builder);
				return;
			}

			if (hasAutomaticRefresh)
			{
				if (!methodsGenerator.Exists(SubGridSearchCallMethodName))
				{
					methodsGenerator.GenerateMethod(this, false);
				}
			}
		}

		// Cached lookup of the AJAX search action control. The default value has no Id, which
		// means "not found yet". Once found it is never reset here, so later GenerateMethod calls
		// on this node also see it.
		WebForm.WebFormControlWithEvent _generateMethodSearchFiltersResult = default;

		// Looks up the search action control only while it is still unresolved. When it exists,
		// inserts the force-refresh code and the combo-loading call after it and returns true;
		// otherwise returns false and inserts nothing.
		private bool GenerateMethodSearchFiltersResult(WFGeneratorHelper generatorHelper, int id)
		{
			if (generatorHelper != null && !_generateMethodSearchFiltersResult.Id.HasValue)
			{
				_generateMethodSearchFiltersResult = generatorHelper.GetControlByName(AjaxSearchActionName);
			}
			if (_generateMethodSearchFiltersResult.Id.HasValue)
			{
				StringBuilder codebuilder = new StringBuilder();

				FilterContext.AppendForceRefreshAfterFilterValueChange(codebuilder);

				generatorHelper.InsertCodeAfter(this, _generateMethodSearchFiltersResult.Id.Value, 0, false, codebuilder.ToString(), true);
				// The statement calls AgregarCombos on the node's filter context field, whose name
				// is FilterContextFieldPrefix followed by this node's InternalName.
				generatorHelper.InsertCodeAfter(this, _generateMethodSearchFiltersResult.Id.Value, 0, false, $"{Constants.FilterContextFieldPrefix}{InternalName}.AgregarCombos();", true);

				return true;
			}

			return false;
		}

		public List<BaseDesignerNode> GetRowsCells()
		{
			// Returns two cells: the clean-container table and a panel bound to the tag user
			// control, whose internal name is the control name plus "Content".
			return YieldReturn(FilterCleanContainerTable, new PanelNode(FilterCleanContainerTable) { BindingName = FilterTagsUserControl.Name, InternalName = FilterTagsUserControl.Name + "Content" }).ToList();
		}

		// Falls back to NodeName when there is no filter context or it has no name.
		public string GetContainerName() => FilterContext?.Name ?? NodeName;
		public string TagFilterForUpdateFilterSummary => $"{CommonKeyword.FiltersConst}-1";

		#region IVariablesDefinitionGenerator implementation
		// Does nothing when clean-filters generation is disabled. Otherwise it replaces blk.Value
		// with a #Region block holding the clean code of every VariableNode among this node's own
		// variable definitions. It uses the GenerateCodeAndSetToDefaultValue behaviour.
		private void CleanFiltersDesigner(Jalnora.SELDAZO.Common.CodeParseHelper.Block blk)
		{
			if (((LanviRaSettings) ObjectSettings).IsCleanFiltersMethodGenerationEnabled)
			{
				StringBuilder cleanMethodBuilder = new StringBuilder();
				cleanMethodBuilder.AppendLine("");
				cleanMethodBuilder.AppendLine("#Region " + CleanFilters.cStMD_DesignerCodeBlockRegionName);

				this.VariableDefinitions.ForEach(v =>
				{
					if (v is VariableNode)
						(v as VariableNode).AppendCleanFilterCode(cleanMethodBuilder, CleanFiltersActionBehavior_Enum.GenerateCodeAndSetToDefaultValue);
				});

				cleanMethodBuilder.AppendLine("#EndRegion");
				blk.Value = cleanMethodBuilder.ToString();
			}
		}
		#endregion

		#region IVariablesGenerator implementation

		// Definitions that are not VariableNode are skipped. The caller's behaviour is passed
		// through unchanged to each variable.
		public void GenerateFilterCleanCode(StringBuilder builder, uint offset, CleanFiltersActionBehavior_Enum cleanFiltersActionBehavior)
		{
			this.VariableDefinitions.ForEach(v =>
			{
				if (v is VariableNode)
					(v as VariableNode).AppendCleanFilterCode(builder, cleanFiltersActionBehavior);
			});
		}

		// The designer region is emitted only when the filter context has at least one
		// VariableNode and clean-filters generation is enabled. FilterContext's own definitions
		// are always appended afterwards.
		public void GenerateDefinition(IVariablesDefinitionGeneratorArgs definitionGenerator, StringBuilder builder)
		{
			if (definitionGenerator == null)
				throw new ParameterNullException("definitionGenerator");

			if (FilterContext.VariableDefinitions.Any(v => v is VariableNode) && ((LanviRaSettings) (ObjectSettings)).IsCleanFiltersMethodGenerationEnabled)
			{
				builder.AppendLine(
					new CodeParser(this).GenerateFalseCodeBlockRegion(CleanFilters.cStMD_DesignerCodeBlockRegionName));
				var text = new StringBuilder();
				CleanFiltersDesigner(new Block(text, ""));
				builder.AppendLine(text.ToString());

				builder.AppendLine(
					new CodeParser(this).GenerateFalseCodeBlockEndRegion(CleanFilters.cStMD_DesignerCodeBlockRegionName));
			}
			FilterContext.GenerateDefinition(definitionGenerator, builder, null);
		}

		public void EnterRegion(IVariablesGeneratorArgsBase varGenerator, System.Text.StringBuilder builder)
		{
			if (varGenerator == null)
				throw new ParameterNullException("varGenerator");

			// Both initialization and finalization are pushed on entry, so the code emitted for
			// this region belongs to both phases.
			varGenerator.PushInitialization();
			varGenerator.PushFinalization();
		}

		public void ExitRegion(IVariablesGeneratorArgsBase varGenerator, System.Text.StringBuilder builder)
		{
			if (varGenerator == null)
				throw new ParameterNullException("varGenerator");

			// Extra code is written only for the root filter, when the layout supports in-table
			// generic filters and the filter context uses the Grid layout. Initialization code is
			// written only in the initialization phase. FilterContext's code always comes last.
			if (IsRootFilter && FilterContext.GetLayoutObject().SupportsGenericFiltersInTable && FilterContext.FilterLayout == UsageExtended.FilterLayout_Enum.Grid)
			{
				switch (varGenerator.Type)
				{
					case VariableAssignmentType_Enum.Initialization:
						AppendFilterInitializationCode(builder);
						break;
				}
				GenerateGenericFilterControlCode(varGenerator, builder);
			}

			FilterContext.GenerateCode(varGenerator, builder);
		}

		// Both phases begin with the multiple-filters start code and the previous-value
		// assignment. Initialization then loads SDT-item filter values and initializes the tag
		// collection. Finalization stores previous values for attributes whose
		// PreviousValueAssignment is not None. Any other phase emits nothing.
		private void GenerateGenericFilterControlCode(IVariablesGeneratorArgsBase varGenerator, StringBuilder builder)
		{
			var model = Model;

			switch (varGenerator.Type)
			{
				case VariableAssignmentType_Enum.Initialization:
					FilterContext.AppendMultipleFiltersStartCode(builder);
					FilterContext.AppendPreviousValueFilterAssignment(builder);
					foreach (VariableNode attribute in FilterContext.ConditionAttributes.Where(a => a.GetBaseType(model) != null && a.GetBaseType(model).Name == "GXSDTItem"))
						FilterHelper.AppendFilterValueSDTLoadCode(attribute, builder);
					((FilterContext as ITagSummaryGenerator)?.GetTagsCollectionVariable() as VariableNode)?.AppendFilterInitializationCode(builder);
					break;
				case VariableAssignmentType_Enum.Finalization:
					FilterContext.AppendMultipleFiltersStartCode(builder);
					FilterContext.AppendPreviousValueFilterAssignment(builder);
					foreach (VariableNode attribute in FilterContext.ConditionAttributes.Where(v => v.PreviousValueAssignment != PreviousValueAssignmentType_Enum.None))
						attribute.AppendPreviousValueFilterAssignment(builder);
					break;
			}
		}
		#endregion

		// Adds one internal method per clean-filter action member. For example, node "Filters1",
		// member "Name" and an action that prints as "Clean" produce "Filters1NameCleanInternal".
		// Nothing is added while the setting is disabled.
		[MethodDef(CleanFilters.cStMD_MethodDefaultName, MethodType_Enum.Include, MethodVisibilityType_Enum.Hidden, null, GenerateDeclaration = true)]
		public void GenerateMethodCleanFilters(IMethodGeneratorArgs methodParams)
		{
			if (((LanviRaSettings) ObjectSettings).IsCleanFiltersMethodGenerationEnabled)
			{
				foreach (CleanFiltersActionMember cleanFiltersActionMember in FilterHelper.GetCleanFilterActionsWithDetailed(this))
				{
					StringBuilder builder = new StringBuilder();
					FilterContext.AppendCleanFiltersCode(builder, cleanFiltersActionMember.Member, cleanFiltersActionMember.CleanFiltersAction);
					string name = methodParams.NodeInternalName + cleanFiltersActionMember.Member.InternalName +
					              cleanFiltersActionMember.CleanFiltersAction + "Internal";
					methodParams.Add(builder, name, null);
				}
			}
		}

		// Always throws; callers must use the overload that takes serverSide.
		public void GenerateMethod(IMethodGeneratorArgs methodParams)
		{
			throw new NotSupportedException($"This method is not supported, use GenerateMethod(IMethodGeneratorArgs methodParams, bool serverSide) instead");
		}

		// Produces one of three shapes. With automatic refresh on a server master layout it is an
		// override named LoadQueryableGridData that ends with the ajaxRefresh marker. With
		// automatic refresh otherwise it is a Boolean-returning method with braces. Without
		// automatic refresh it has a plain signature. FilterContext's methods are generated after
		// it in every case.
		public void GenerateMethod(IMethodGeneratorArgs methodParams, bool serverSide)
		{
			string methodName = FilterHelper.GetGridSearchMethodName(this);
			// Initial capacity is only a size hint. With no variables it is 110 - 18 = 92, which
			// is still valid.
			StringBuilder builder = new StringBuilder(110 + 18 * (VariableDefinitions.Count - 1));
			bool hasAutomaticRefresh = ParentNode?.HasAutomaticRefresh() == true;
			// Master override mode needs a master layout and WebPanelDesignerSettings with
			// GenerateSearchCodeForMasterLayout enabled.
			bool asServerOverrideMethod = ((Jalnora.Genexus.Common.Layout.WebLayout) WebpanelModel.Layout).IsLayoutMaster && ObjectSettings is WebPanelDesignerSettings settings && settings.GenerateSearchCodeForMasterLayout == EnabledOptions_Enum.Enabled;

			if (hasAutomaticRefresh)
			{
				if (serverSide && asServerOverrideMethod)
				{
					methodName = "LoadQueryableGridData";
					methodParams.GenerateMethodSignatureForPart(builder, null, methodName, null);
				}
				else
				{
					methodParams.GenerateMethodSignature(builder, UDMHelper.GetResultParameter("Boolean"));
					methodParams.AddSignatureLine("{", builder);
					GenerateMethodSearchFiltersResult(methodParams.WFGeneratorHelper, methodParams.WFGeneratorHelper.StartLine);
				}
			}
			else
			{
				methodParams.GenerateMethodSignature(builder, null);
			}

			StringBuilder builderDescendants = new StringBuilder();

			methodParams.AddLine((builderDescendants).ToString(), builder);

			// Filter calculation code is skipped whenever the search action control has been
			// found, in this call or an earlier one on this node.
			if(!_generateMethodSearchFiltersResult.Id.HasValue)
				AppendFilterCalculationCode(new WebFormFilterMethodGeneratorArgs(ParentNode, builder, methodParams, null));

			if (hasAutomaticRefresh)
			{
				if (serverSide && asServerOverrideMethod)
					builder.Append("===ajaxRefresh===);").AppendLine();
				builder.AppendLine("}");
			}

			// On the server, outside override mode, the body is wrapped in a compilation
			// conditional that selects the server filters value. It is emitted under the base type
			// name of LoadQueryableGridData joined with the method name.
			if (serverSide && !asServerOverrideMethod)
			{
				WFGeneratorHelper.PutCodeInsideConditional(builder, $"{GxCompilationRules.FILTERS_CONDITIONAL_NAME} {GxCompilationRules.COMPILATION_CONDITIONAL_EQUAL} {GxCompilationRules.CONDITIONAL_SERVER_VALUE}", unevaluated: false);
				methodParams.GenerateMethodWithName($"{methodParams.GetBaseTypeName("LoadQueryableGridData")}.{methodName}", builder);
			}
			else
			{
				methodParams.Add(methodName, builder);
			}

			FilterContext.GenerateMethod(methodParams);
		}

		#region IWebFormGenerator implementation

		// Responsive part arguments go through this node's own layout logic; any other arguments
		// are handled entirely by FilterContext.
		public void GenerateWebForm(IGenerateWebFormArgs generateWebFormArgs, StringBuilder builder)
		{
			if (generateWebFormArgs == null)
				throw new System.ArgumentNullException("generateWebFormArgs");

			ResponsivePartGeneratorArgs partGeneratorArgs = generateWebFormArgs as ResponsivePartGeneratorArgs;
			if (partGeneratorArgs != null)
			{
				GenerateWebForm(partGeneratorArgs, builder);
				return;
			}

			FilterContext.GenerateWebForm(generateWebFormArgs, builder);
		}

		// The arguments must implement both the variables and the methods generator interfaces.
		// Part types other than Server and Client generate nothing.
		public void GenerateWebForm(ResponsivePartGeneratorArgs partGeneratorArgs, StringBuilder builder)
		{
			if (partGeneratorArgs == null)
				throw new System.ArgumentNullException("partGeneratorArgs");

			IVariablesGenerator variablesGenerator = partGeneratorArgs as IVariablesGenerator;
			if (variablesGenerator == null)
				throw new VariableGeneratorNotDefinedException(this);

			IMethodGenerator methodsGenerator = partGeneratorArgs as IMethodGenerator;
			if (methodsGenerator == null)
				throw new NullReferenceException("methodsGenerator");
			Debug.Assert(FilterContext.GetNode() == this, "Method thinks both may be used interchangeably");

			if (partGeneratorArgs.Type == GenericPartToGenerate.Server)
				InternalGenerateWebForm(partGeneratorArgs, builder, variablesGenerator, methodsGenerator, true);
			else if (partGeneratorArgs.Type == GenericPartToGenerate.Client)
				InternalGenerateWebForm(partGeneratorArgs, builder, variablesGenerator, methodsGenerator, false);

		}
		#endregion

		// Starts from the base set and adds each descendant's dynamic variables, deduplicated by
		// the key "Id_InternalName_Name_InnerName", for example "7_Filters1_Customer_Inner". The
		// seen-list is rebuilt per descendant, so duplicates are removed only within one node;
		// repeats across nodes or against the base set are kept.
		public override VariableCollection DynamicVariableDefinitions
		{
			get
			{
				VariableCollection variables = base.DynamicVariableDefinitions;

				foreach (BaseDesignerNode node in DescendantNodes)
				{
					var alreadyCalculatedVariables = new List<string>();
					foreach (VariableNode variable in node.DynamicVariableDefinitions)
					{
						string key = variable.Id + "_" + node.InternalName + "_" + variable.Name + "_" + variable.InnerName;
						if (!alreadyCalculatedVariables.Contains(key))
						{
							alreadyCalculatedVariables.Add(key);
							variables.Add(variable);
						}
					}
				}

				return variables;
			}
		}

		// True only when the filter context is an expression filter container and the base also
		// allows ignoring constraints.
		public override bool IgnoreDependencyConstraints =>
			FilterContext is ExpressionFilterContainerNode && base.IgnoreDependencyConstraints;

		// The type pattern always matches because GetFiltersLayout returns a non-nullable value.
		// The result therefore depends on having no visible detailed filters and on the layout
		// object supporting a default value for that layout.
		public bool IsFilterContainerEmpty() => !HasVisibleDetailedFilters() && GetFiltersLayout() is FilterLayoutEnum layout && LayoutObject.SupportsSearchFilterDefaultValue(layout, FilterContext.GetLayoutObject());

		// Default filters are generated and the generation event registered only for a root filter
		// with no condition attributes whose layout part is new. The base defaults are applied
		// afterwards in every case.
		protected override void BasicSetDefaultValue()
		{
			if (IsRootFilter && FilterContext.ConditionAttributes.Count == 0)
			{
				ObjectPart layout = ObjectSettings.Root.GetPartByName(Jalnora.Genexus.Common.MainObjectParts.Layout);
				if (layout?.IsNew ?? false)
				{
					FilterContext.GenerateDefaultFilters(FilterContext.FilterLayout, FilterContext.HorizontalContainerWidthPercentage);
					((WebPanelDesignerSettings) ObjectSettings).RegisterFiltersGenerationEvent(FilterContext.FilterLayout);
				}
			}

			base.BasicSetDefaultValue();
		}

		// Hidden whenever filters are hidden in the settings. Otherwise it is shown under grid
		// nodes, under a grid header node while the search button is hidden, or under a layout
		// node. For a layout node it needs either the grid filter layout or visible detailed grid
		// filters outside the LanviRa_Responsive level.
		public override bool IsVisible(object obj)
		{
			WebPanelDesignerSettings settings = ObjectSettings as WebPanelDesignerSettings;
			if (settings != null && settings.HideFilters)
				return false;
			GridLayout? m_level = GetEnumPropertyValue<GridLayout?>(Grid.GridLevelPropertyName);
			var replaceHideGridLevelHeader = obj?.GetType().GetCustomAttribute<NodeDefinitionAttribute>() is NodeDefinitionAttribute nodeDefinition && nodeDefinition.Name == BaseGridLayoutDefinitions.HeaderNodeName;
			return base.IsVisible(obj)  && (((obj is BaseGridNode) || (obj is BaseGridLayoutNode) || (replaceHideGridLevelHeader && settings.HideSearchButton)) || ((obj is LayoutNode) && ((FilterContext.FilterLayout == UsageExtended.FilterLayout_Enum.Grid) || (HasVisibleDetailedGridFilters() && (m_level != GridLayout.LanviRa_Responsive)))));
		}

		private bool HasVisibleDetailedGridFilters()
		{
			return GetFilters().Any(v => IsDetailedGridFilter(v));
		}

		// A filter counts if it is a Detail filter, lacks the configured DisplayIn option, or is
		// displayed in the header. If FilterHelper.DisplayIn has no value, HasDisplayInOption is
		// always false, so every filter counts.
		private bool IsDetailedGridFilter(VariableNode f)
		{
			return IsDetailedFilter(f) || !HasDisplayInOption(f) || DisplayedInHeader(f);
		}

		private static bool HasDisplayInOption(VariableNode v)
		{
			return FilterHelper.DisplayIn.HasValue && v.GetEnumPropertyValue<FilterDisplayIn_Enum>(VariableNode.FilterDisplayInPropertyName) == FilterHelper.DisplayIn.Value;
		}

		private static bool DisplayedInHeader(VariableNode v)
		{
			return v.GetEnumPropertyValue<FilterDisplayIn_Enum>(VariableNode.FilterDisplayInPropertyName) == FilterDisplayIn_Enum.Header;
		}

		private static bool IsDetailedFilter(VariableNode v)
		{
			return FilterHelper.GetVariableFilterType(v) == FilterType.Detail;
		}

		#region IVariablesGenerator implementation

		// Merges filter variables into the generator's variable map: SDT variables, plus variables
		// named after static-SDT attributes when the generator is a MasterGeneratorArgs. An
		// existing entry absorbs the empty-value info; a new entry is cloned into the web panel's
		// variable collection.
		public void AppendFilterInitialization(IVariablesGeneratorArgsBase varGenerator, StringBuilder codeBuilder)
		{
			if (varGenerator == null)
				throw new ParameterNullException("varGenerator");

			VariablesDcl varDcl = GetNonTempDBVariables();

			varDcl.FillReferencedAttributes(null, varGenerator.KBModel, CombinedFilters);
			foreach (Jalnora.Genexus.Common.Variable var in varDcl.GetVariables)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = Model.Environment.TryGetReferencedAttribute(var.Name, null);
				if ((varGenerator is MasterGeneratorArgs && att != null && att.IsStaticSDT()) || var is SDTVariable)
				{
					if (varGenerator.Variables.ContainsKey(var.Name))
						varGenerator.Variables[var.Name].JoinEmptyValuesGeneratorInfo(var.EmptyValuesGeneratorInfo);
					else
						varGenerator.Variables[var.Name] = (Jalnora.Genexus.Common.Variable) var.Clone(this.WebpanelModel.Variables);
				}
			}

		}

		// Only validates the argument; no finalization code is emitted.
		public void AppendFilterFinalization(IVariablesGeneratorArgsBase varGenerator, StringBuilder codeBuilder)
		{
			if (varGenerator == null)
				throw new ParameterNullException("varGenerator");
		}

		// Only the root filter writes initialization code, one line per filter that is a temporal
		// object or has a non-empty default value.
		void AppendFilterInitializationCode(StringBuilder builder)
		{
			if (IsRootFilter)
			{
				foreach (VariableNode fltr in GetAllFilters().Where(HasInitializationCode))
				{
					builder.AppendLine(fltr.GetInitializationCode());
				}
			}
		}

		private static bool HasInitializationCode(VariableNode v)
		{
			return v.IsTemporalObject() || !string.IsNullOrEmpty(v.GetDefaultValue());
		}

		#endregion
	}
}
