/*
 * Builds the designer output for a filters section of a web panel. It produces the abstract
 * web-form markup for the filter area and an optional search button. It also produces source text
 * for the filter-summary subroutine and the clean-filters, deleted-tag and grid-search events.
 * Each generator is bound to a method definition by BaseDesignerNodeMethodImplementerAttribute and
 * returns null when its feature is turned off. The variable, method and control names come from
 * GetMemberValue, using the keys declared in the class attributes. The event generators share one
 * order: an advanced-filter hook before, the value resets, an advanced-filter hook after, and then
 * FilterContext.AppendToEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.PatternTools.Enums;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Parts;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

using Jalnora.SELDAZO.Common.Helpers;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Model;
using Artech.Udm.Framework.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The table controls FilterContainerTable, MainFilterResponsiveTable and SearchButtonControl
	// are named from this node's own InternalName. The variables, methods and the tags user
	// control are named from the parent's internal name.
	[NodeDefinition("Filters", false, "Filters", InternalNameVisible = false)]
	[VariableDefAttribute("LanviRaGenericSearchField", VariableVisibilityType_Enum.InternalProtected, "GenericFilter_{ParentInternalName}", true)]
	[VariableDefAttribute("LanviRaGenericSearchField_PreviousValue", VariableVisibilityType_Enum.InternalProtected, "GenericFilter_PreviousValue_{ParentInternalName}", true)]
	[VariableDefAttribute("DeletedTag", VariableVisibilityType_Enum.InternalProtected, "DeletedTag_{ParentInternalName}", true)]
	[VariableDefAttribute("FilterTagsCollection", VariableVisibilityType_Enum.InternalProtected, "FilterTagsCollection_{ParentInternalName}", true)]

	[MethodDefAttribute("FilterSummaryDeletedTag", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalProtected, "FilterTagsUserControl_{ParentInternalName}.TagDeleted", true)]
	[MethodDefAttribute("CleanFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalProtected, "'CleanFilters({ParentInternalName})'", true)]
	[MethodDefAttribute("GridSearch", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalProtected, "'Search({ParentInternalName})'", true)]
	[MethodDefAttribute("SubGridSearch", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.InternalPrivate, "'U_Search({ParentInternalName})'", true)]
	[MethodDefAttribute("UpdateFilterSummary", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.InternalProtected, "'UpdateFilterSummary({ParentInternalName})'", true)]

	[ControlDefAttribute("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalProtected, "FilterContainerTable_{InternalName}", true)]
	[ControlDefAttribute("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalProtected, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDefAttribute("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalProtected, "SearchButtonControl_{InternalName}", true)]
	[ControlDefAttribute("FilterTagsUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "FilterTagsUserControl_{ParentInternalName}", true)]
	public partial class FiltersNode : BaseDesignerNode, IWebFormGenerator, IDescriptionsLayout, INodeGetDefaultValue, IFiltersComponent, INodeIsVisibleProperty, IAbstractWebFormGenerator, IGetRowsCells, IVariablesDefinitionGenerator, IVariablesGenerator, IDynamicVariablesGenerator, IMethodsGenerator
	{
		// Builds nested markup. An outer table named by MainFilterResponsiveTable uses the table
		// class from the settings. Inside it, a top group holds a complex-element div for the
		// responsive filter section named by FilterContainerTable. The search button, if
		// generated, goes in another div.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			WebPanelDesignerSettings settings;
			string btnSearch;

			settings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.Root).GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();

			WebFormNode root = this.Root as WebFormNode;

			sb = new StringBuilder();
			sb.Append(WebLayoutHelper.TableWebControl(settings.TableClass, (string)this.GetMemberValue("MainFilterResponsiveTable"), "FilterContainerTable"));
			sb.Append(WebLayoutHelper.TopGroupBeginDIV());
			sb.Append(WebLayoutHelper.GridComplexElementBeginDiv());

			string name = (string)this.GetMemberValue("FilterContainerTable");
			// Adds the filter container name to the WebFormNode root's NonDeletableTables, so this
			// code expects Root to be a WebFormNode.
			root.NonDeletableTables.Add(name);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(name, ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(WebLayoutHelper.EndElementDiv());

			if (this.ShouldGenerateSearchButton())
			{
				btnSearch = this.GenerateSearchButtonAbstractForm(settings);

				// "Right" puts the button in a second complex element of the same group. Any other
				// value closes the current grid and opens a new top group just for the button.
				if (settings.ButtonPosition == "Right")
				{
					sb.Append(WebLayoutHelper.GridComplexElementBeginDiv());
					sb.Append(btnSearch);
					sb.Append(WebLayoutHelper.EndElementDiv());
				}
				else
				{
					sb.Append(WebLayoutHelper.GridEndWebControl());
					sb.Append(WebLayoutHelper.TopGroupBeginDIV());
					sb.Append(WebLayoutHelper.GridComplexElementBeginDiv());
					sb.Append(btnSearch);
					sb.Append(WebLayoutHelper.EndElementDiv());
				}
			}

			sb.Append(WebLayoutHelper.GridEndWebControl());
			sb.Append(WebLayoutHelper.TableEndWebControl());

			return sb.ToString();
		}

		// Without a ButtonImage, the button is a div sized by Heigth and Width that raises the
		// GridSearch event. With an image, the event name goes in the eventGX parameter and
		// ButtonText becomes the title.
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string result, eventName;
			Dictionary<string, object> parameters;

			eventName = (string)this.GetMemberValue("GridSearch");			
			if (settings.ButtonImage == null)
				result = WebLayoutHelper.Div((string)this.GetMemberValue("SearchButtonControl"), settings.Heigth.ToString(), settings.Width, eventName);
			else
			{
				parameters = new Dictionary<string, object>()
							{
								{"eventGX", eventName },
								{"title",settings.ButtonText}
							};
				// Add alt param if present
				if (!string.IsNullOrEmpty(settings.ButtonText))
					parameters.Add("alt", settings.ButtonText);

				result = WebLayoutHelper.Image((string)this.GetMemberValue("SearchButtonControl"), settings.Heigth.ToString(), settings.ButtonImage.ToString(), parameters);
			}

			return result;
		}

		// When FilterContext.IsMain is true, the layout picks the name suffix. For example,
		// CombinedFilter with a parent named Orders gives
		// "LayoutDefined_FilterSummary_Combined_Orders". In other contexts no layout part is
		// added, giving "LayoutDefined_FilterSummary_Orders". Any layout value outside the four
		// cases throws WebPanelDesignerException with this node's name.
		public string GetFilterSummaryContentControlName()
		{
			if (this.FilterContext.IsMain)
			{
				FilterLayoutEnum filterLayoutVal = GetFiltersLayout();
				switch (filterLayoutVal)
				{
					case FilterLayoutEnum.CombinedFilter: return "LayoutDefined_FilterSummary_Combined_" + this.Parent.Name;
					case FilterLayoutEnum.OnlyDetailFilter: return "LayoutDefined_FilterSummary_OnlyDetailed_" + this.Parent.Name;
					case FilterLayoutEnum.OnlyGenericFilter: return "LayoutDefined_FilterSummary_OnlyGeneric_" + this.Parent.Name;
					case FilterLayoutEnum.OffSection: return "LayoutDefined_FilterSummary_OnlyOffSection_" + this.Parent.Name;
					default:
						throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(Constants.InvalidLayoutTypeInFilter + this.Name);
				}
			}
			else
				return "LayoutDefined_FilterSummary_" + this.Parent.Name;
		}

		// This uses the same ShouldGenerateFilterSummary check as
		// GenerateUpdateFilterSummarySubroutine, so a "Do" call is only emitted when that
		// subroutine exists.
		internal void AppendUpdateFilterSummaryInvokation(StringBuilder sb)
		{
			if (this.ShouldGenerateFilterSummary())
				sb.AppendLine("Do " + this.GetMemberValue("UpdateFilterSummary"));
		}

		public IEnumerable<string> GetBasicLayoutSlotsToBeProcessed()
		{
			// Yields the slot only when at least one child has IsVisible set to true; otherwise
			// the sequence is empty.
			if (this.Children.Where(ch => ch.GetPropertyValue<bool>(Common.PropertyDefinitions.NodePropertyDefinition.IsVisible.Name)).Any())
				yield return "MainFilterResponsiveTable";
		}

		// Returns null for every method definition.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Returns false for every method definition.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Emits the summary subroutine in several steps. First it recreates the tags collection,
		// when tags are used, and the values SDT. Next, each variable kept by
		// ShouldIncludeGenericFilter writes its values into that SDT. Finally it passes &PgmName,
		// this node's name and the SDT to Udp on the object returned by SummaryGenerator.
		[BaseDesignerNodeMethodImplementerAttribute("UpdateFilterSummary")]
		public string GenerateUpdateFilterSummarySubroutine()
		{ 
			StringBuilder sb;
			string summaryContent;

			if (this.ShouldGenerateFilterSummary())
			{
				sb = new StringBuilder();

				if (this.ShouldGenerateFilterSummaryTags())
					sb.AppendLine("&" + this.GetMemberValue("FilterTagsCollection") + " = new()");
				// The SDT variable name is the root's UniqueID followed by "K2BFilterValuesSDT".
				// It is recreated on every run so values from an earlier run are not carried over.
				sb.AppendLine("&" + (this.Root as FormDesignerPart).UniqueID + "K2BFilterValuesSDT" + " = new()");

				var vars = this.SelectElements<VariableNode>(".//Variable").Where(v => ShouldIncludeGenericFilter(v));

				foreach (var v in vars)
					v.UpdateFilterSummaryArrayUsingSDT(sb);

				summaryContent = (string)this.SummaryGenerator.UdpAssignments(((FormDesignerPart)this.Root).KBObject);

				if (!(string.IsNullOrEmpty(this.SummaryEmptyStateMessage)))
				{
					if (this.ShouldGenerateFilterSummaryTags())
						sb.AppendLine(this.GetMemberValue("FilterTagsUserControl") + ".EmptyStateMessage = \"" + this.SummaryEmptyStateMessage + "\"");
					sb.AppendLine("If &" + (this.Root as FormDesignerPart).UniqueID + "K2BFilterValuesSDT" + ".Count > 0");
				}

				// With tags, the Udp result fills the tags collection. Without tags, it becomes
				// the Caption of the summary content control.
				if (this.ShouldGenerateFilterSummaryTags())
					sb.AppendLine("&" + this.GetMemberValue("FilterTagsCollection") + " = " + summaryContent + ".Udp(&PgmName, !\"" + this.Name + "\", &" + (this.Root as FormDesignerPart).UniqueID + "K2BFilterValuesSDT)");
				else
					sb.AppendLine(this.GetFilterSummaryContentControlName() + ".Caption = " + summaryContent + ".Udp(&PgmName, !\"" + this.Name + "\", &" + (this.Root as FormDesignerPart).UniqueID + "K2BFilterValuesSDT)");

				if (!(string.IsNullOrEmpty(this.SummaryEmptyStateMessage)))
				{
					if (this.ShouldGenerateFilterSummaryTags())
						sb.AppendLine("EndIf");
					else
					{
						sb.AppendLine("Else");
						sb.AppendLine(this.GetFilterSummaryContentControlName() + ".Caption = \"" + this.SummaryEmptyStateMessage + "\"");
						sb.AppendLine("EndIf");
					}
				}
				return sb.ToString();
			}
			else
				return null;
		}

		// Writes the steps in this order: the advanced-filter before hook, then clearing the
		// generic search field, then resetting every variable according to the
		// CleanFiltersActionBehavior property, then the after hook. FilterContext.AppendToEvent
		// adds its part last.
		[BaseDesignerNodeMethodImplementerAttribute("CleanFilters")]
		public string GenerateCleanFiltersEvent()
		{
            if (this.ShouldGenerateCleanFilterAction())
            {
                StringBuilder sb;
                CleanFiltersActionBehavior_Enum behavior;

                sb = new StringBuilder();
                behavior = this.GetPropertyValue<CleanFiltersActionBehavior_Enum>("CleanFiltersActionBehavior");

                var vars = this.SelectElements<VariableNode>(".//Variable");

                AdvancedFilters advFilterNode = this.GetChildByType<AdvancedFilters>();
                if (advFilterNode != null)
                    advFilterNode.AppendBeforeFilterValueChangeInitializationCode(sb);

                if (this.ShouldIncludeGenericFilter())
                    sb.AppendLine("&" + this.GetMemberValue("LanviRaGenericSearchField") + ".SetEmpty()");

                foreach (var v in vars)
                    v.AppendCleanInitialization(sb, behavior);

                advFilterNode = this.GetChildByType<AdvancedFilters>();
                if (advFilterNode != null)
                    advFilterNode.AppendAfterFilterValueChangeInitializationCode(sb);

                FilterContext.AppendToEvent(sb);
                return sb.ToString();
            }
            else
                return null;
		}

		// Writes a Do Case on the deleted-tag variable with one Case per variable. For a variable
		// named CustomerName, the case is Case &DeletedTag_<parent> = !"CustomerName", and that
		// variable is reset to its default. Only variables that pass ShouldIncludeGenericFilter
		// and whose IncludeInFilterSummary is not No get a case. If no variable qualifies, the Do
		// Case block is empty.
		[BaseDesignerNodeMethodImplementerAttribute("FilterSummaryDeletedTag")]
		public string GenerateFilterSummaryDeletedTagEvent()
		{
            if (this.ShouldGenerateFilterSummaryTags())
            {
                StringBuilder sb = new StringBuilder();

                var vars = this.SelectElements<VariableNode>(".//Variable").Where(v => ShouldIncludeGenericFilter(v) && v.GetPropertyValue<Filter.Filter_IncludeInFilterSummary_Enum>(Common.PropertyDefinitions.FilterAttribute.IncludeInFilterSummary.Name) != Filter.Filter_IncludeInFilterSummary_Enum.No);

                AdvancedFilters advFilterNode = this.GetChildByType<AdvancedFilters>();
                if (advFilterNode != null)
                    advFilterNode.AppendBeforeFilterValueChangeInitializationCode(sb);
                
                sb.AppendLine("Do Case");
                foreach (var v in vars)
                {
                    sb.AppendLine("Case &" + this.GetMemberValue("DeletedTag") + " = !\"" + v.Name + "\"");

                    v.AppendCleanInitialization(sb, CleanFiltersActionBehavior_Enum.ResetToDefault);
                }
                sb.AppendLine("EndCase");

                advFilterNode = this.GetChildByType<AdvancedFilters>();
                if (advFilterNode != null)
                    advFilterNode.AppendAfterFilterValueChangeInitializationCode(sb);

                FilterContext.AppendToEvent(sb);

                return sb.ToString();
            }
            return null;
		}

		// Requires both common filters and a search button. GenerateGridSearchSubrutine depends on
		// this check.
		public bool ShouldGenerateGridSearch()
		{
			return (this.FiltersType() == FiltersType_Enum.HasCommonFilters && ShouldGenerateSearchButton());
		}

		// The event body only calls the SubGridSearch subroutine by its resolved name, then adds
		// the FilterContext code.
		[BaseDesignerNodeMethodImplementerAttribute("GridSearch")]
		public string GenerateGridSearchSubrutine()
		{
			if (this.ShouldGenerateGridSearch())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Do " + this.GetMemberValue("SubGridSearch"));
				this.FilterContext.AppendToEvent(sb);
				return sb.ToString();
			}
			else
				return null;
		}
	}
}
