/*
 * Generates a filters section for a designer node: abstract web form markup, plus source text for
 * the subroutines and events the attributes declare (summary update, clean filters, deleted-tag
 * handling, grid search). Each generator appends lines to a StringBuilder and returns null when
 * its Should… check is false, so callers omit that method entirely. The generators share the
 * node's Settings, its FilterContext, an optional AdvancedFilters child and the Variable
 * descendants found by SelectElements. Subroutine calls are written through
 * GetMethodHandlerNameWithReference, so generated code invokes handlers by their resolved names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Runtime.CompilerServices;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Reorg;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // In the attribute name patterns, variables and methods embed {ParentInternalName}, while the
    // three layout tables embed {InternalName}. Variables and handlers are therefore keyed to the
    // parent node, and the layout controls to this node itself.
    [NodeDefinition("Filters", false, "Filters", InternalNameVisible=false)]
    [VariableDef(
        "LanviRaGenericSearchField", 
        VariableVisibilityType_Enum.Hidden,
        @"GenericFilter_{ParentInternalName}")]
    [VariableDef("LanviRaGenericSearchField_PreviousValue", VariableVisibilityType_Enum.Hidden, @"GenericFilter_PreviousValue_{ParentInternalName}")]
    [VariableDef("DeletedTag",VariableVisibilityType_Enum.Hidden, @"DeletedTag_{ParentInternalName}")]
    [VariableDef("FilterTagsCollection",VariableVisibilityType_Enum.Hidden, @"FilterTagsCollection_{ParentInternalName}")]

    [MethodDef("UpdateFilterSummary", MethodType_Enum.CalledByMethod, MethodVisibilityType_Enum.Private, "'UpdateFilterSummary({ParentInternalName})'")]
    [MethodDef("CleanFilters", MethodType_Enum.CalledByEvent, MethodVisibilityType_Enum.Private, "'CleanFilters({ParentInternalName})'")]
    [MethodDef("FilterSummaryDeletedTag", MethodType_Enum.CalledByEvent, MethodVisibilityType_Enum.Private, @"FilterTagsUserControl_{ParentInternalName}.TagDeleted")]
    [MethodDef("GridSearch", MethodType_Enum.CalledByEvent, MethodVisibilityType_Enum.Private, "'Search({ParentInternalName})'")]
    [MethodDef("SubGridSearch", MethodType_Enum.CalledByMethod, MethodVisibilityType_Enum.Public, "'U_Search({ParentInternalName})'")]

    [ControlDef("FilterTagsUserControl", ControlType_Enum.External, ControlVisibilityType_Enum.Visible, @"FilterTagsUserControl_{ParentInternalName}")]
    [ControlDef("FilterContainerTable", ControlType_Enum.Grid, ControlVisibilityType_Enum.Hidden, @"FilterContainerTable_{InternalName}")]
    [ControlDef("MainFilterResponsiveTable", ControlType_Enum.Grid, ControlVisibilityType_Enum.Hidden, @"MainFilterResponsiveTable_{InternalName}")]
    [ControlDef("SearchButtonControl", ControlType_Enum.Grid, ControlVisibilityType_Enum.Hidden, @"SearchButtonControl_{InternalName}")]

    public partial class FiltersNode :  BaseDesignerNode,
                                        IDescriptionsLayout,
                                        IWebFormGenerator,
                                        IAbstractWebFormGenerator,
                                        INodeGetDefaultValue,
                                        INodeIsVisibleProperty,
                                        IGetRowsCells,
                                        IVariablesDefinitionGenerator,
                                        IVariablesGenerator,
                                        IDynamicVariablesGenerator,
                                        IFiltersComponent,
                                        IMethodsGenerator
    {
        #region IWebFormGenerator

        // Wraps the filters in a div holding one flex layout, and puts the filter container table
        // in its first flex element. A search button, when wanted, goes either into that same
        // layout or into a second flex layout opened after it.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            
            WebPanelDesignerSettings settings = ((FormDesignerPart)base.Part).GetSettingsProperties<WebPanelDesignerSettings>();

            WebFormNode filterWC = null;
            // The part's object must be a WebFormNode, because the container table name is added
            // to its NonDeletableTables collection below.
            filterWC = base.Part.GetObject() as WebFormNode;

            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.DivSection(settings.IdParameterPlaceholder, base.GetInternalNameVariableValue("MainFilterResponsiveTable"), "FilterContainerTable"));
            sb.Append(FlexLayoutElement_Start());

            sb.Append(Make_FlexElement_Start());
            var control = GetInternalNameVariableValue("FilterContainerTable").ToString();
            filterWC.NonDeletableTables.Add(control);

            // The builder is passed by ref, so the helper appends the container table's responsive
            // attributes straight into this markup, between the flex element start and end.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(control, ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(Make_FlexElement_End());

            if (ShouldGenerateSearchButton())
            {
                string searchButton = GenerateSearchButtonAbstractForm(settings);

                // The comparison is case-sensitive. Any value other than exactly "Right",
                // including "right", takes the else branch and gets its own layout.
                if (settings.ReorgSearchButton.Equals("Right"))
                {
                    sb.Append(Make_FlexElement_Start());
                    sb.Append(searchButton);
                    sb.Append(Make_FlexElement_End());
                }
                else
                {
                    // Closes the first flex layout and opens a new one, so the button lands in a
                    // separate layout. The single FlexLayoutElement_End after this block closes
                    // whichever layout is still open, which keeps starts and ends balanced in both
                    // branches.
                    sb.Append(FlexLayoutElement_End());
                    sb.Append(FlexLayoutElement_Start());
                    sb.Append(Make_FlexElement_Start());
                    sb.Append(searchButton);
                    sb.Append(Make_FlexElement_End());
                }
            }

            sb.Append(FlexLayoutElement_End());
            sb.Append(WebLayoutHelper.DivSectionEnd());
            return sb.ToString();
        }

        // Builds either a captioned button or a clickable image for the search control. Both are
        // wired to the GridSearch handler and both use TabIndexForButtons.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
        {
            string searchButton = string.Empty;

            Dictionary<string, Object> attrs = null;
            string eventName = GetMethodHandlerNameWithReference("GridSearch");
            // No external image means a plain button with SearchButtonCaption; otherwise the image
            // carries the event name in its attribute dictionary.
            if (settings.SearchButtonExternalImage == null)
            {
                searchButton = WebLayoutHelper.Button(GetInternalNameVariableValue("SearchButtonControl").ToString(), settings.TabIndexForButtons.ToString(), settings.SearchButtonCaption, eventName);
            }
            else
            {
                // The title attribute is always set, even when the alternate text is empty. The
                // alt attribute is only added when that text is non-empty.
                attrs = new Dictionary<string, Object>(){
                    {"eventGX", eventName},
                    {"title", settings.SearchButtonAlternateText}
                            };
                if (!string.IsNullOrEmpty(settings.SearchButtonAlternateText))
                {
                    attrs.Add("alt", settings.SearchButtonAlternateText);
                }
                searchButton = WebLayoutHelper.Image(GetInternalNameVariableValue("SearchButtonControl").ToString(), settings.TabIndexForButtons.ToString(), settings.SearchButtonExternalImage.ToString(), attrs);
            }

            return searchButton;
        }

        #endregion

        #region IDescriptionsLayout Members

        // Names the control that shows the filter summary, derived from the filter layout and the
        // root's name. For example, a Combined layout under a root named Orders yields
        // "LayoutDefined_FilterSummary_Combined_Orders". An undefined layout gives the generic
        // prefix, and any unlisted layout value throws.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetFilterSummaryContentControlName()
        {
            if (!FilterContext.Layout.IsDefined())
            {
                return "LayoutDefined_FilterSummary_" + Root.Name;
            }

            FilterLayoutEnum filterLayout = this.GetFiltersLayout();
            switch (filterLayout)
            {
                case FilterLayoutEnum.OnlyGeneric:
                    return "LayoutDefined_FilterSummary_OnlyGeneric_" + Root.Name;
                case FilterLayoutEnum.OnlyDetailed:
                    return "LayoutDefined_FilterSummary_OnlyDetailed_" + Root.Name;
                case FilterLayoutEnum.Combined:
                    return "LayoutDefined_FilterSummary_Combined_" + Root.Name;
                case FilterLayoutEnum.OnlyOffSection:
                    return "LayoutDefined_FilterSummary_OnlyOffSection_" + Root.Name;
                default:
                    throw new WebPanelDesignerException(HelperFunctions.GetResourceString("Invalid_filter_type_in_node_{0}", InternalName));
            }
        }
        #endregion

        #region IMethodsGenerator

        #region UpdateFilterSummary

        // Writes the "Do" call for the summary subroutine only under the same condition that makes
        // GenerateUpdateFilterSummarySubroutine return code. This way a call is never emitted
        // without the subroutine.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendUpdateFilterSummaryInvokation(StringBuilder sb)
        {
            if (ShouldGenerateFilterSummary())
            {
                sb.AppendLine("Do " + base.GetMethodHandlerNameWithReference("UpdateFilterSummary"));
            }
        }


        // Because this is an iterator, neither the assertion nor the name lookup runs until the
        // sequence is enumerated. An invalid layout therefore throws at enumeration time, not at
        // the call.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<string> GetBasicLayoutSlotsToBeProcessed()
        {
            Debug.Assert(this.Level >= -2);

            yield return GetFilterSummaryContentControlName();

        }

        // Neither this method nor KeepUserParameters below looks at its argument. Every declared
        // method gets no parameter list (null) and does not keep user parameters.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // Rebuilds the filter values SDT from every filter-value variable, then sends it to the
        // summary generator's Udp method. Without tags, the result goes into the summary control's
        // Caption; with tags, into the tags collection variable. When an empty-state message is
        // set, the Udp assignment is wrapped in "If …Count > 0 … EndIf". Without tags, an Else
        // branch assigns the message as the caption; with tags, the message is instead set once on
        // the tags user control before the If.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("UpdateFilterSummary")]
        public string GenerateUpdateFilterSummarySubroutine()
        {
            StringBuilder sb;
            
            if (ShouldGenerateFilterSummary())
            {
                string summaryMethodRef;

                sb = new StringBuilder();
                if (ShouldGenerateFilterSummaryTags())
                {
                    // Tags mode resets the collection first, so tags from the previous summary do
                    // not survive.
                    sb.AppendLine("&" + GetVariableName("FilterTagsCollection") + " = new()");
                }

                // The SDT variable is found by its type name on the part's object and reset, so
                // each run starts from an empty set of filter values.
                sb.AppendLine("&" + base.Part.GetObject().GetVariableByType("SELDAZOFilterValuesSDT") + " = new()");

                // ".//Variable" selects Variable nodes at any depth below this node. Only those
                // that pass IsFilterValueVariable are added to the SDT.
                foreach (VariableNode v in SelectElements<VariableNode>(".//Variable").Where(item => FiltersNode.IsFilterValueVariable(item)))
                {
                    FiltersNode.AppendAddToFilterValuesSDT(v, sb);
                }

                summaryMethodRef = this.SummaryGenerator.GetMethodReference(base.Part.KBObject);

                if (!string.IsNullOrEmpty(SummaryEmptyStateMessage))
                {
                    if (ShouldGenerateFilterSummaryTags())
                    {
                        sb.AppendLine(GetInternalNameVariableValue("FilterTagsUserControl") + ".EmptyStateMessage = \"" + SummaryEmptyStateMessage + "\"");
                    }
                    sb.AppendLine("If &" + base.Part.GetObject().GetVariableByType("SELDAZOFilterValuesSDT") + ".Count > 0");
                }

                if (ShouldGenerateFilterSummaryTags())
                {
                    sb.AppendLine("&" + GetVariableName("FilterTagsCollection") + " = " + summaryMethodRef + ".Udp(&PgmName, !\"" + this.InternalName + "\", &" + base.Part.GetObject().GetVariableByType("SELDAZOFilterValuesSDT") + ")");
                }
                else
                {
                    sb.AppendLine(this.GetFilterSummaryContentControlName() + ".Caption = " + summaryMethodRef + ".Udp(&PgmName, !\"" + this.InternalName + "\", &" + base.Part.GetObject().GetVariableByType("SELDAZOFilterValuesSDT") + ")");
                }

                // This check mirrors the earlier one so that the emitted If always gets its EndIf.
                // Else is added only in caption mode.
                if (!string.IsNullOrEmpty(SummaryEmptyStateMessage))
                {
                    if (!ShouldGenerateFilterSummaryTags())
                    {
                        sb.AppendLine("Else" );
                        sb.AppendLine(GetFilterSummaryContentControlName() + ".Caption = \"" + SummaryEmptyStateMessage + "\"");
                    }
                    sb.AppendLine("EndIf");
                }

                
                return sb.ToString();
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region CleanFilters

        // Emits the clean-filters event in a fixed order: advanced-filter pre-initialization,
        // clearing the generic search field, clearing each Variable descendant, advanced-filter
        // post-initialization, and finally filter context initialization. The advanced-filter
        // hooks bracket the value changes, so their order matters.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("CleanFilters")]
        public string GenerateCleanFiltersEvent()
        {
            StringBuilder sb;
            if (ShouldGenerateCleanFilterAction())
            {
                sb = new StringBuilder();

                CleanFiltersActionBehavior_Enum cleanFilterActionBehavior;
                // One behaviour value from the settings applies to every variable cleared below.
                cleanFilterActionBehavior = Settings.GetPropertyValue<CleanFiltersActionBehavior_Enum>("CleanFiltersActionBehavior");

                AdvancedFilters advFilters = base.GetChildByType<AdvancedFilters>();
                if (advFilters != null)
                {
                    // Generate Advanced Filter pre-initialization
                    advFilters.AppendBeforeFilterValueChangeInitializationCode(sb);
                }

                if (ShouldIncludeGenericFilter())
                {
                    sb.AppendLine("&" + GetVariableName("LanviRaGenericSearchField") + ".SetEmpty()");
                }

                // Generate per element initialization
                foreach (VariableNode v in SelectElements<VariableNode>(".//Variable"))
                {
                    FiltersNode.AppendClearToVar(v, sb, cleanFilterActionBehavior);
                }

                if (advFilters != null)
                {
                    // Generate Advanced Filter post-initialization
                    advFilters.AppendAfterFilterValueChangeInitializationCode(sb);
                }

                // Generate filter context initialization
                this.FilterContext.AppendInitializationCode(sb);

                return sb.ToString();
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region FilterSummaryDeletedTag    

        // Emits the handler for a deleted summary tag as a Do Case on the DeletedTag variable.
        // There is one Case per filter-value variable whose IncludeInFilterSummary setting is not
        // Disabled. A variable named Price gives `Case &<DeletedTag var> = !"Price"` followed by
        // its clearing code. The handler ends with filter context de-initialization, where
        // CleanFilters ends with initialization.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("FilterSummaryDeletedTag")]
        public string GenerateFilterSummaryDeletedTagEvent()
        {
            StringBuilder sb;
            if (ShouldGenerateFilterSummaryTags())
            {
                sb = new StringBuilder();

                AdvancedFilters advFilters = base.GetChildByType<AdvancedFilters>();
                if (advFilters != null)
                {
                    // Generate Advanced Filter pre-initialization
                    advFilters.AppendBeforeFilterValueChangeInitializationCode(sb);
                }

                sb.AppendLine("Do Case");

                // Generate per element initialization type stuff
                foreach (VariableNode v in SelectElements<VariableNode>(".//Variable")
                    .Where(item => FiltersNode.IsFilterValueVariable(item) 
                            && FiltersNode.GetIncludeInFilterSummarySettingValue(item) != FilterAttribute.IncludeInFilterSummary.Disabled))
                {
                    sb.AppendLine("Case &" + (string)GetVariableName("DeletedTag") + " = !\"" + v.Name + "\"");
                    // The configured clean behaviour is ignored here. A deleted tag always clears
                    // only its own variable (OnlyCleanVars).
                    FiltersNode.AppendClearToVar(v, sb, CleanFiltersActionBehavior_Enum.OnlyCleanVars);
                }

                sb.AppendLine("EndCase");

                if (advFilters != null)
                {
                    // Generate Advanced Filter post-initialization
                    advFilters.AppendAfterFilterValueChangeInitializationCode(sb);
                }

                // Generate filter context deinitialization                
                this.FilterContext.AppendDeInitializationCode(sb);

                return sb.ToString();
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region SubGridSearch

        // Grid search exists only when the node has common filters and a search button is
        // generated; both must hold.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldGenerateGridSearch()
        {
            return this.FiltersType() == FiltersType_Enum.HasCommonFilters && this.ShouldGenerateSearchButton();
        }

        // Calls the SubGridSearch handler and, when the root is a BaseGridNode, appends that
        // grid's filter action. For any other root, the output is just the "Do" line.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("GridSearch")]
        public string GenerateGridSearchSubrutine()
        {
            StringBuilder sb;

            if (ShouldGenerateGridSearch()){
                sb = new StringBuilder();
                sb.AppendLine("Do " + GetMethodHandlerNameWithReference("SubGridSearch"));

                BaseGridNode grid = this.Root as BaseGridNode;
                if (grid != null)
                {
                    grid.AppendFilterActionToGridSearch(sb);
                }

                return sb.ToString();
            }
            return null;
        }

        #endregion

        #endregion

    }
}
