/*
 * Designer node for a grid's filter area. Its properties take defaults and visibility from the
 * by-name resolvers GetDefaultValue and IsVisibleProperty. It emits the filter markup either as
 * classic table HTML (GetWebForm) or as a responsive abstract layout (GetAbstractWebForm), placing
 * the search button beside or below the filter fields. It adds start-event code by delegating to
 * an AdvancedFilters child and to every Variable descendant. GetFiltersLayout classifies which
 * filter kinds are present, and that choice drives whether a clean-filters action is generated.
 * Most members assume the parent is a BaseGridNode and the part's root element is a WebFormNode.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Exc = Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common;
using System.Collections;
using System.Text;
using Artech.Genexus.Common.Parts;
using Artech.Common.Properties;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Interop;
using Artech.Genexus.Common.Helpers;
using CommonWebFormHelper = Jalnora.SELDAZO.Common.Helpers.WebFormHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The three ControlDef ids are the ones later resolved through GetControlNameFromId when
    /// building the abstract form and its search button.
    /// </summary>
    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [ControlDef("MainFilterResponsiveTable", ControlType_Enum.Control, ControlVisibilityType_Enum.UserDefined, "MainFilterResponsiveTable_{InternalName}", true)]
    [ControlDef("SearchButtonControl", ControlType_Enum.Control, ControlVisibilityType_Enum.UserDefined, "SearchButtonControl_{InternalName}", true)]
    [ControlDef("FilterContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.UserDefined, "FilterContainerTable_{InternalName}", true)]
    public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// Limited to Left or Top; its default is the settings' FilterDescriptionLayout, supplied
        /// by GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition(Values = "{Left;Top}")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string DescriptionsLayout { get { return this.GetPropertyValue<string>(nameof(DescriptionsLayout)); } set { SetPropertyValue(nameof(DescriptionsLayout), value); } }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
        [BaseDesignerNodeDefaultValueResolver(nameof(DefaultReferenceValue.EmptyRef))]
        public KBObjectReference SummaryGenerator { get { return GetPropertyValue<KBObjectReference>(nameof(SummaryGenerator)); } set { SetPropertyValue(nameof(SummaryGenerator), value); } }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(nameof(DefaultStringValue.EmptyString))]
        public string SummaryEmptyStateMessage { get { return GetPropertyValue<string>(nameof(SummaryEmptyStateMessage)); } set { SetPropertyValue(nameof(SummaryEmptyStateMessage), value); } }

        /// <summary>
        /// Visibility is decided in IsVisibleProperty by LayoutSupportsCleanFiltersAction, and the
        /// default comes from the general settings instance.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ShouldCleanFiltersAction")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool IncludeCleanFiltersAction { get { return GetPropertyValue<bool>(nameof(IncludeCleanFiltersAction)); } set { SetPropertyValue(nameof(IncludeCleanFiltersAction), value); } }

        // Generic filter properties

        [NodePropertyDefinition]
        [Category("Generic Filter")]
        [BaseDesignerNodeVisibleResolver(nameof(LayoutSupportsGenericFilters))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool IncludeGenericFilter { get { return GetPropertyValue<bool>(nameof(IncludeGenericFilter)); } set { SetPropertyValue(nameof(IncludeGenericFilter), value); } }

        [NodePropertyDefinition(NotNull = false)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
        [Category("Generic Filter")]
        [BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public AttributeReferenceList GenericFilterConditionAttributes { get { return this.GetPropertyValue<AttributeReferenceList>(nameof(GenericFilterConditionAttributes)); } set { SetPropertyValue(nameof(GenericFilterConditionAttributes), value); } }

        /// <summary>
        /// Its default is computed from GenericFilterConditionAttributes and the parent's generic
        /// search variable, so it follows whatever attribute list is current.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Generic Filter")]
        [BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
        [BaseDesignerNodeDefaultValueResolver(nameof(GenericFilterConditionAttributes))]
        public ConditionType GenericFilterCondition { get { return this.GetPropertyValue<ConditionType>(nameof(GenericFilterCondition)); } set { SetPropertyValue(nameof(GenericFilterCondition), value); } }

        [NodePropertyDefinition]
        [Category("Generic Filter")]
        [BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public string GenericFilterInviteMessage { get { return this.GetPropertyValue<string>(nameof(GenericFilterInviteMessage)); } set { SetPropertyValue(nameof(GenericFilterInviteMessage), value); } }

        /// <summary>
        /// Uses a plain DefaultValue of true, so GetDefaultValue has no case for it.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Generic Filter")]
        [BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
        [DefaultValue(true)]
        public bool GenericFilterSaveState { get { return this.GetPropertyValue<bool>(nameof(GenericFilterSaveState)); } set { SetPropertyValue(nameof(GenericFilterSaveState), value); } }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes { get { return GetPropertyValue<ResponsiveSizes>(nameof(ResponsiveSizes)); } set { SetPropertyValue(nameof(ResponsiveSizes), value); } }

        /// <summary>
        /// Dispatches on the property name, not on the resolver string in the attributes. Any name
        /// without a case throws with the property name and node path, so a new visible-resolved
        /// property needs a case here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                // Non generic properties
                case nameof(ResponsiveSizes):
                    // ResponsiveSizes is shown only when the root form uses the ArtechLayout
                    // generator.
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ArtechLayout;
                case nameof(IncludeGenericFilter):
                    return LayoutSupportsGenericFilters();
                case nameof(GenericFilterInviteMessage):
                case nameof(GenericFilterConditionAttributes):
                case nameof(GenericFilterCondition):
                    // These properties require both the IncludeGenericFilter flag and layout
                    // support, so they stay hidden when the layout cannot show a generic filter
                    // even if the flag is set.
                    return ShouldIncludeGenericFilter();
                case nameof(GenericFilterSaveState):
                    return ShouldIncludeGenericFilter();
                case nameof(IncludeCleanFiltersAction):
                    return LayoutSupportsCleanFiltersAction();
            }
            throw new Exc.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Each case assigns value and returns true, even when value ends up null. ResponsiveSizes
        /// instead breaks out and returns true only for a non-null result. Unknown names throw.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            switch (propertyName)
            {
                case nameof(DescriptionsLayout):
                    value = settings.FilterDescriptionLayout;
                    return true;
                case nameof(SummaryGenerator):
                    value = null;
                    // When the model's FilterSummaryRender is anything but the enum's default, the
                    // default points at the procedure named K2BGetTagCollectionForFilterValues. If
                    // that procedure is not in the model, value stays null but true is still
                    // returned.
                    if (K2BGeneralSettings.GetK2BGeneralSettings(this.Model).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != default(FilterSummaryRender_Enum))
                    {
                        Procedure proc = Procedure.Get(this.Model, new QualifiedName("K2BGetTagCollectionForFilterValues"));
                        if (proc != null)
                        {
                            value = new KBObjectReference(proc);
                        }
                    }
                    else
                    {
                        value = settings.DefaultSummaryGenerator;
                    }
                    return true;
                case nameof(SummaryEmptyStateMessage):
                    value = settings.SummaryEmptyStateMessage;
                    return true;
                case nameof(IncludeCleanFiltersAction):
                    // Read from K2BGeneralSettings.Instance rather than from the model-specific
                    // settings used for the summary generator.
                    value = K2BGeneralSettings.Instance.GetPropertyValue<bool>(nameof(IncludeCleanFiltersAction));
                    return true;
                // Generic filter defaults
                case nameof(settings.IncludeGenericFilter):
                    value = settings.IncludeGenericFilter;
                    return true;
                case nameof(GenericFilterConditionAttributes):
                    value = GetConditionAttributesDefaultValue();
                    return true;
                case nameof(GenericFilterCondition):
                    // Built from the parent's variable for the LanviRaGenericSearchField id and
                    // the current GenericFilterConditionAttributes value.
                    value = ConditionsHelper.GetDefaultConditionForStringSearch(Model, this.Parent.GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
                    return true;
                case nameof(GenericFilterInviteMessage):
                    value = settings.GenericFilterInviteMessage;
                    return true;
                case nameof(ResponsiveSizes):
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    throw new Exc.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            return (value != null);
        }

        /// <summary>
        /// Collects searchable attributes from the parent grid's visible items: first attribute
        /// columns, then variables that load from an attribute. Formulas are skipped, as are
        /// duplicates by entity key. For example, a visible VARCHAR column and a visible variable
        /// based on the same attribute give one entry. A parent that is not a BaseGridNode yields
        /// an empty list.
        /// </summary>
        private AttributeReferenceList GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList conditionAttributes = new AttributeReferenceList();

            if (this.Parent is BaseGridNode)
            {
                BaseGridNode grid = this.Parent as BaseGridNode;

                foreach (IGridAttributeNode gridAtt in grid.GridAttributes.Where(att => att.Visible))
                {
                    Jalnora.Genexus.Common.Objects.Attribute attribute = gridAtt.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    if (attribute.GetPropertyValue<bool>("idATTISFORMULA"))
                        continue;

                    // Only CHARACTER, VARCHAR, LONGVARCHAR and GUID attributes qualify, matching
                    // the string-search condition built from this list; numeric or date columns
                    // are left out.
                    if ((attribute.Type == eDBType.CHARACTER || attribute.Type == eDBType.VARCHAR || attribute.Type == eDBType.LONGVARCHAR || attribute.Type == eDBType.GUID)
                        && conditionAttributes.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                    {
                        conditionAttributes.ReferencedAttributes.Add(gridAtt.Attribute);
                    }
                }

                foreach (IGridVariableNode variable in grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
                {
                    Jalnora.Genexus.Common.Objects.Attribute attribute = variable.BasedOn.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    if (attribute.GetPropertyValue<bool>("idATTISFORMULA"))
                        continue;

                    if ((attribute.Type == eDBType.CHARACTER || attribute.Type == eDBType.VARCHAR || attribute.Type == eDBType.LONGVARCHAR || attribute.Type == eDBType.GUID)
                        && conditionAttributes.ReferencedAttributes.All(refAtt => refAtt.EntityKey != variable.BasedOn.ObjKey))
                    {
                        conditionAttributes.ReferencedAttributes.Add(new KBObjectReference(attribute));
                    }
                }
            }

            return conditionAttributes;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Emits an outer section, a header section holding the title text block, then a section
        /// with FilterContainerTable. The table's first cell holds the filter fields. The search
        /// button goes either in a second cell of the same row or in a cell of a new row. Every
        /// path leaves exactly one cell and row open, which the closing steps below rely on.
        /// </summary>
        private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
        {
            sb.Append(CommonWebFormHelper.BeginSection());
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            sb.Append(CommonWebFormHelper.BeginSection("Section_FiltersHeader"));
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
            sb.Append(CommonWebFormHelper.EndSection());
            sb.Append(CommonWebFormHelper.BeginSection());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "FilterContainerTable"));
            sb.Append("<TR><TD>");
            // The field markup is written straight into the open first cell, using the
            // Table_NoSkipFilters class.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

            if (ShouldGenerateSearchButton())
            {
                string searchButton = GenerateSearchButtonWebForm(eventName, settings);

                // Only the exact value "Right" keeps the button on the same row; any other layout
                // value puts it in a new row.
                if (settings.SearchButtonLayout == "Right")
                {
                    sb.Append("</TD><TD class=\"SearchButtonCell\">");
                    sb.Append(searchButton);
                }
                else
                {
                    sb.Append("</TD></TR>");
                    sb.Append("<TR><TD class=\"SearchButtonCell\">");
                    sb.Append(searchButton);
                }
            }

            // Closes whichever cell is still open: the fields cell, the right-hand button cell or
            // the button cell on its own row.
            sb.Append("</TD></TR>");
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
            sb.Append(CommonWebFormHelper.EndSection());
            sb.Append(CommonWebFormHelper.EndSection());
        }

        /// <summary>
        /// Both parameters are typed object and cast on each use, so a settings argument that is
        /// not a WebPanelDesignerSettings fails with an InvalidCastException. A configured image
        /// produces an image control, with alt added only for a non-empty tooltip; otherwise a text
        /// button uses the Search caption.
        /// </summary>
        private static string GenerateSearchButtonWebForm(object eventName, object settings)
        {
            string searchButton;
            Dictionary<string, object> properties;
            if (((WebPanelDesignerSettings)settings).SearchButtonImage != null)
            {
                properties = new Dictionary<string, object>();
                if (string.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip) == false)
                {
                    properties.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
                }
                searchButton = Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Empty, ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(), (string)eventName, ((WebPanelDesignerSettings)settings).SearchButtonTooltip, properties);
            }
            else
            {
                searchButton = Jalnora.Genexus.Common.Helpers.WebForm.Button(string.Empty, ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).Search, (string)eventName);
            }

            return searchButton;
        }

        /// <summary>
        /// Uses the grid's GridSearch event only when the grid asks for grid search; otherwise the
        /// button gets an empty event name. The layout is the same either way.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            BaseGridNode grid = this.Parent as BaseGridNode;
            if (!grid.ShouldGenerateGridSearch())
            {
                GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
                return sb.ToString();
            }

            GenerateFiltersWebForm((string)grid.GetEventNameFromId("GridSearch"), ref sb, webFormPart);

            return sb.ToString();
        }

        /// <summary>
        /// Emits a section containing each direct VariableNode child's hidden markup, in child
        /// order.
        /// </summary>
        internal string GetHiddenWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(CommonWebFormHelper.BeginSection());
            // Only direct children that are VariableNodes are emitted.
            foreach (VariableNode variable in GetChildrenByType<VariableNode>())
            {
                sb.Append(variable.GetHiddenWebForm());
            }
            sb.Append(CommonWebFormHelper.EndSection());

            return sb.ToString();
        }

        /// <summary>
        /// Builds the responsive form. MainFilterResponsiveTable is sized by the settings'
        /// SearchButtonResponsiveSizes, and FilterContainerTable goes in its first cell, laid out
        /// with this node's ResponsiveSizes. The search button is placed like the classic form: a
        /// new cell for "Right", otherwise a new row.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;

            StringBuilder sb = new StringBuilder();

            sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, (string)GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            string controlName = (string)GetControlNameFromId("FilterContainerTable");
            // The control name is added to the root's NonDeletableTables before the fields are
            // generated into it, and this happens on every call.
            webFormNode.NonDeletableTables.Add(controlName);

            WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, this.ResponsiveSizes, this, ref sb, webFormPart);

            sb.Append(WebLayoutHelper.EndTableCell());
            // The fields cell is already closed here, so both branches open and close their own
            // button cell. Only the row and table are left to close.
            if (ShouldGenerateSearchButton())
            {
                string searchButton = GenerateSearchButtonAbstractForm(settings);
                if (settings.SearchButtonLayout == "Right")
                {
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(searchButton);
                    sb.Append(WebLayoutHelper.EndTableCell());
                }
                else
                {
                    sb.Append(WebLayoutHelper.EndTableRow());
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(searchButton);
                    sb.Append(WebLayoutHelper.EndTableCell());
                }
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());

            return sb.ToString();
        }

        /// <summary>
        /// Unlike the classic form, this always wires the button to the parent grid's GridSearch
        /// event, whether or not grid search is enabled. The image variant carries that event as
        /// eventGX and always sets title; alt is added only for a non-empty tooltip.
        /// </summary>
        private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
        {
            string searchButton;
            Dictionary<string, object> properties;
            string eventGX = (string)(this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");

            if (settings.SearchButtonImage != null)
            {
                properties = new Dictionary<string, object>();
                properties.Add("eventGX", eventGX);
                properties.Add("title", settings.SearchButtonTooltip);
                if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
                {
                    properties.Add("alt", settings.SearchButtonTooltip);
                }
                searchButton = WebLayoutHelper.Image((string)GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), properties);
            }
            else
            {
                searchButton = WebLayoutHelper.Button((string)GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, eventGX);
            }

            return searchButton;
        }

        /// <summary>
        /// The AdvancedFilters child's code is written before any variable's initialization. The
        /// .//Variable selection reaches nested variables too, unlike the direct-children lookups
        /// used elsewhere in this class.
        /// </summary>
        internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
        {
            AdvancedFilters afChild = GetChildByType<AdvancedFilters>();
            if (afChild != null)
            {
                afChild.AppendBeforeFilterValueChangeInitializationCode(sbStart);
            }

            foreach (VariableNode child in SelectElements(".//Variable"))
            {
                child.AppendFilterInitializationCode(sbStart);
            }
        }

        /// <summary>
        /// After the AdvancedFilters code, each Variable descendant adds its multiple-filter start
        /// code. The previous-value assignment is added only when the parent grid asks for it, and
        /// that flag is read once before the loop.
        /// </summary>
        internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
        {
            AdvancedFilters afChild = GetChildByType<AdvancedFilters>();
            if (afChild != null)
            {
                afChild.AppendAfterFilterValueChangeInitializationCode(sbStart);
            }

            bool generatePreviousValueFilters = this.GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();
            foreach (VariableNode child in SelectElements(".//Variable"))
            {
                child.AppendMultipleFiltersStartCode(sbStart);

                if (!generatePreviousValueFilters)
                    continue;

                child.AppendPreviousValueFilterAssignment(sbStart);
            }
        }

        /// <summary>
        /// Wraps each column filter's active condition in parentheses and joins them with "or". Two
        /// filters A and B give "(A) or (B)"; no matching filters give an empty string.
        /// </summary>
        internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
        {
            return string.Join(" or ", GetColumnFiltersForColumn(item).Select((VariableNode var) => $"({var.GetIsActiveFilterCondition()})"));
        }

        /// <summary>
        /// Only direct VariableNode children are checked, and only their effective display location
        /// counts, not Visible.
        /// </summary>
        internal bool ContainsColumnFilters()
        {
            return GetChildrenByType<VariableNode>().Any((VariableNode a) => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.InColumnHeader);
        }

        /// <summary>
        /// Checks are ordered: DynamicLayout forms never get the action, then the property must be
        /// on. A layout that supports it globally returns true. Otherwise the layout's flag for the
        /// current filter layout kind decides, and None gives false.
        /// </summary>
        internal bool ShouldGenerateCleanFilterAction()
        {
            LayoutObject layout;

            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.DynamicLayout)
            {
                return false;
            }

            if (!IncludeCleanFiltersAction)
            {
                return false;
            }

            layout = LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, Model);
            if (layout.SupportsCleanFiltersActionGlobal)
            {
                return true;
            }

            FilterLayoutEnum filtersLayout = GetFiltersLayout();

            switch (filtersLayout)
            {
                case FilterLayoutEnum.None:
                    return false;
                case FilterLayoutEnum.Combined:
                    return layout.SupportsCleanFiltersActionCombined;
                case FilterLayoutEnum.Detailed:
                    return layout.SupportsCleanFiltersActionOnlyDetailed;
                case FilterLayoutEnum.Generic:
                    return layout.SupportsCleanFiltersActionOnlyGeneric;
                case FilterLayoutEnum.OffSection:
                    return layout.SupportsCleanFiltersActionOnlyOffSection;
            }

            return false;
        }

        /// <summary>
        /// Returns false only when the settings hide the search button and the root form also has
        /// automatic refresh; if either condition is missing, the button is generated.
        /// </summary>
        public bool ShouldGenerateSearchButton()
        {
            return !FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().HideSearchButton ||
                   !(FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh();
        }

        /// <summary>
        /// Only ArtechLayout forms qualify. A missing responsive layout object passes a null key to
        /// the cache, and a null layout result gives false.
        /// </summary>
        private bool LayoutSupportsGenericFilters()
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ArtechLayout)
                return false;
            LayoutObject layout = LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, Model);
            if (layout == null)
                return false;
            return layout.SupportsGenericFilters;
        }

        /// <summary>
        /// True only for ArtechLayout forms whose layout lists at least one clean-action control.
        /// </summary>
        public bool LayoutSupportsCleanFiltersAction()
        {
            return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ArtechLayout
                && LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, Model).CleanActionControlList.Any();
        }

        internal bool ShouldIncludeGenericFilter()
        {
            return IncludeGenericFilter && LayoutSupportsGenericFilters();
        }

        /// <summary>
        /// Precedence is Combined, Generic, Detailed, OffSection, then None. For example, a generic
        /// filter plus one visible details-section variable gives Combined; no generic filter and
        /// only column-header filters gives OffSection.
        /// </summary>
        public FilterLayoutEnum GetFiltersLayout()
        {
            if (ShouldIncludeGenericFilter() && HasVisibleDetailedFilters())
            {
                return FilterLayoutEnum.Combined;
            }

            if (ShouldIncludeGenericFilter())
            {
                return FilterLayoutEnum.Generic;
            }

            if (HasVisibleDetailedFilters())
            {
                return FilterLayoutEnum.Detailed;
            }

            if (ContainsColumnFilters())
            {
                return FilterLayoutEnum.OffSection;
            }

            return FilterLayoutEnum.None;
        }

        /// <summary>
        /// A column-header filter counts even when its Visible flag is false, since either
        /// condition is enough.
        /// </summary>
        internal bool HasVisibleFilterVariables()
        {
            return SelectElements(".//Variable").Any<BaseDesignerNode>(v => (v as VariableNode).Visible || (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.InColumnHeader);
        }

        /// <summary>
        /// Needs both Visible and the details-section display location, so hidden variables and
        /// column-header filters do not count.
        /// </summary>
        internal bool HasVisibleDetailedFilters()
        {
            return SelectElements(".//Variable").Any<BaseDesignerNode>(v => (v as VariableNode).Visible && (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.InDetailsSection);
        }

        /// <summary>
        /// Searches direct VariableNode children only, letting each child decide through
        /// IsFilterForColumn whether it filters the given column.
        /// </summary>
        internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
        {
            return GetChildrenByType<VariableNode>().Where((VariableNode v) => v.IsFilterForColumn(item));
        }

        public override int GetHelpPageId()
        {
            return 20000;
        }
    }
}
