/*
 * Describes the Filters designer node, which works with its parent grid node and the filter
 * variables under it: its design-time properties, when each is visible, what each defaults to, and
 * the markup it emits. IsVisibleProperty and GetDefaultValue resolve properties by name, reading
 * the designer settings, the general settings and the parent grid's responsive layout object.
 * GetWebForm builds a classic table form. GetAbstractWebForm builds a responsive table and adds
 * its attribute section to the root form's NonDeletableTables. The other members feed start-event
 * code and layout decisions: which filter layout applies, whether the search button and
 * clean-filters action are generated, and which filters belong to a grid column.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Each ControlDef entry declares a control with a name template containing {InternalName}.
    /// GetAbstractWebForm and GenerateSearchButtonAbstractForm look these controls up by id through
    /// GetControlNameFromId, so the ids here must match the strings used there.
    /// </summary>
    [ControlDef("MainFilterResponsiveTable", ControlType_Enum.SectionLayout, ControlVisibilityType_Enum.Visible,
        "MainFilterResponsiveTable_{InternalName}", true)]
    [ControlDef("FilterContainerTable", ControlType_Enum.SectionLayout, ControlVisibilityType_Enum.Visible,
        "FilterContainerTable_{InternalName}", true)]
    [ControlDef("SearchButtonControl", ControlType_Enum.SectionLayout, ControlVisibilityType_Enum.Visible,
        "SearchButtonControl_{InternalName}", true)]
    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue,
                                INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// Each property stores its value in the node's property bag under its own name. The names
        /// in IsVisibleProperty and GetDefaultValue are matched as plain strings, so renaming a
        /// property means updating those switch cases too.
        /// </summary>
        [NodePropertyDefinition(Values = "{Left;Top}"), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string DescriptionsLayout { get { return GetPropertyValue<string>("DescriptionsLayout"); } set { SetPropertyValue("DescriptionsLayout", value); } }

        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(""),
        KBObjectReferenceSettings(typeof(Procedure), AllowMissingObject = false, AllowNone = true)]
        public KBObjectReference SummaryGenerator { get { return GetPropertyValue<KBObjectReference>("SummaryGenerator"); } set { SetPropertyValue("SummaryGenerator", value); } }

        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("")]
        public string SummaryEmptyStateMessage { get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); } set { SetPropertyValue("SummaryEmptyStateMessage", value); } }

        [BaseDesignerNodeVisibleResolver(""), NodePropertyDefinition,
        BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool IncludeCleanFiltersAction { get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); } set { SetPropertyValue("IncludeCleanFiltersAction", value); } }

        [Category("Generic Filter"), NodePropertyDefinition,
        BaseDesignerNodeVisibleResolver(""), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool IncludeGenericFilter { get { return GetPropertyValue<bool>("IncludeGenericFilter"); } set { SetPropertyValue("IncludeGenericFilter", value); } }

        [Category("Generic Filter"), NodePropertyDefinition(NotNull = false),
        BaseDesignerNodeVisibleResolver("IncludeGenericFilter"), BaseDesignerNodeDefaultValueResolver("OnParentChange"),
        KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowMissingObject = false, AllowNone = true)]
        public AttributeReferenceList GenericFilterConditionAttributes { get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); } set { SetPropertyValue("GenericFilterConditionAttributes", value); } }

        /// <summary>
        /// The default is computed from the current GenericFilterConditionAttributes list, which
        /// GetDefaultValue passes to ConditionsHelper along with the parent's generic search
        /// variable.
        /// </summary>
        [Category("Generic Filter"), NodePropertyDefinition,
        BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes"),
        BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        public ConditionType GenericFilterCondition { get { return GetPropertyValue<ConditionType>("GenericFilterCondition"); } set { SetPropertyValue("GenericFilterCondition", value); } }

        [Category("Generic Filter"), NodePropertyDefinition,
        BaseDesignerNodeVisibleResolver("IncludeGenericFilter"), BaseDesignerNodeDefaultValueResolver(null)]
        public string GenericFilterInviteMessage { get { return GetPropertyValue<string>("GenericFilterInviteMessage"); } set { SetPropertyValue("GenericFilterInviteMessage", value); } }

        /// <summary>
        /// Unlike its siblings, this property takes its default from a DefaultValue attribute
        /// rather than a default resolver, so GetDefaultValue has no case for it.
        /// </summary>
        [Category("Generic Filter"), NodePropertyDefinition, DefaultValue(true),
        BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        public bool GenericFilterSaveState { get { return GetPropertyValue<bool>("GenericFilterSaveState"); } set { SetPropertyValue("GenericFilterSaveState", value); } }

        [NodePropertyDefinition, 
        BaseDesignerNodeVisibleResolver("OnParentChange"),
        BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes { get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); } set { SetPropertyValue("ResponsiveSizes", value); } }

        /// <summary>
        /// Answers visibility for the properties that name a visible resolver. Generic filter
        /// details show only when ShouldIncludeGenericFilter holds, which requires both the
        /// IncludeGenericFilter flag and a layout that supports generic filters.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "IncludeGenericFilter":
                    return LayoutSupportsGenericFilters();
                case "GenericFilterConditionAttributes":
                case "GenericFilterCondition":
                case "GenericFilterInviteMessage":
                case "GenericFilterSaveState":
                    return ShouldIncludeGenericFilter();
                case "IncludeCleanFiltersAction":
                    return LayoutSupportsCleanFiltersAction();
                case "ResponsiveSizes":
                    // ResponsiveSizes is shown only when the root form uses the
                    // MainFilterResponsiveTable generator, which is the same generator
                    // GetAbstractWebForm output is built for.
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator ==
                           WebFormGenerators_Enum.MainFilterResponsiveTable;

                default:
                    // Any name without a case here throws. A new property that declares a visible
                    // resolver therefore needs a matching case, or the designer raises
                    // WebPanelDesignerException naming the property and this node's path.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Every case except ResponsiveSizes returns true directly, even when the value it sets is
        /// null. Only ResponsiveSizes breaks out to the final check, so only its result depends on
        /// whether the helper produced a value.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "GenericFilterConditionAttributes":
                    value = GetConditionAttributesDefaultValue();
                    return true;
                case "GenericFilterCondition":
                    // The condition is built from the variable the parent registers under the id
                    // LanviRaGenericSearchField and the attribute list chosen for the generic
                    // filter. Changing that list therefore changes this default.
                    value = ConditionsHelper.GetDefaultConditionForStringSearch(Model,
                        (string)((BaseDesignerNode)Parent).GetVariableNameFromId("LanviRaGenericSearchField"),
                        GenericFilterConditionAttributes);
                    return true;
                case "GenericFilterInviteMessage":
                    value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).GenericFilterInviteMessage;
                    return true;
                case "IncludeGenericFilter":
                    value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).IncludeGenericFilter;
                    return true;
                case "DescriptionsLayout":
                    value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).FilterDescriptionLayout;
                    return true;
                case "SummaryGenerator":
                    value = null;
                    // When the summary render setting is anything other than Text, the default is
                    // the SELDAZOGetTagCollectionForFilterValues procedure. If that procedure is
                    // not in the model, the default stays null, but the method still returns true.
                    if (((PropertiesObject)SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(Model)).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != FilterSummaryRender_Enum.Text)
                    {
                        Procedure tagCollectionGenerator =
                            (Procedure)
                                Procedure.Get(Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
                        if (tagCollectionGenerator != null)
                            value = new KBObjectReference(tagCollectionGenerator);
                    }
                    else
                    {
                        value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).DefaultSummaryGenerator;
                    }
                    return true;
                case "SummaryEmptyStateMessage":
                    value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).SummaryEmptyStateMessage;
                    return true;
                case "IncludeCleanFiltersAction":
                    // Unlike the other cases, this default is read from the
                    // SELDAZOGeneralSettings.Instance object, not from the model-specific general
                    // settings or the designer settings.
                    value = ((PropertiesObject)SELDAZOGeneralSettings.Instance).GetPropertyValue<bool>("IncludeCleanFiltersAction");
                    return true;
                case "ResponsiveSizes":
                    // A null result here makes the method return false, which the caller can read
                    // as no default available.
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this); break;

                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented,
                                                                      propertyName, this.Path));
            }
            return value != null;
        }

        /// <summary>
        /// Builds the default attribute list for the generic filter from the parent grid's visible
        /// columns. If the parent is not a BaseGridNode, the list comes back empty.
        /// </summary>
        private AttributeReferenceList GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList attList = new AttributeReferenceList();

            if (Parent is BaseGridNode)
            {
                BaseGridNode gridNode = Parent as BaseGridNode;
                foreach (IGridAttributeNode gridAtt in gridNode.GridAttributes.Where(att => att.Visible))
                {
                    Jalnora.Genexus.Common.Objects.Attribute att = gridAtt.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    // Formula attributes are skipped, so they never enter the generic filter's
                    // default list.
                    if (((PropertiesObject)att).GetPropertyValue<bool>("idATTISFORMULA"))
                        continue;
                    // Only numeric and character-like types (CHARACTER, VARCHAR, LONGVARCHAR)
                    // pass. For example, a visible date column reaches the default case and is
                    // skipped.
                    switch (att.Type)
                    {
                        case eDBType.NUMERIC:
                        case eDBType.CHARACTER:
                        case eDBType.VARCHAR:
                        case eDBType.LONGVARCHAR:
                            break;
                        default:
                            continue;
                    }
                    // Duplicates are dropped by EntityKey, so an attribute shown twice in the grid
                    // appears once in the list.
                    if (attList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                        attList.ReferencedAttributes.Add(gridAtt.Attribute);
                }
                // The second pass covers visible grid variables that load from an attribute. It
                // applies the same formula and type filters to the attribute each variable is
                // based on.
                foreach (IGridVariableNode v in gridNode.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
                {
                    Jalnora.Genexus.Common.Objects.Attribute att = v.BasedOn.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    if (((PropertiesObject)att).GetPropertyValue<bool>("idATTISFORMULA"))
                        continue;
                    switch (att.Type)
                    {
                        case eDBType.NUMERIC:
                        case eDBType.CHARACTER:
                        case eDBType.VARCHAR:
                        case eDBType.LONGVARCHAR:
                            break;
                        default:
                            continue;
                    }
                    // The duplicate check compares existing entries with the variable's
                    // BasedOn.ObjKey. Any new entry is a fresh reference to the resolved
                    // attribute.
                    if (attList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != v.BasedOn.ObjKey))
                        attList.ReferencedAttributes.Add(new KBObjectReference(att));
                }
            }
            return attList;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Emits the classic form as nested sections: an outer section, a header section holding
        /// the filter title text block, then a section with FilterContainerTable. The first cell of
        /// that table holds the filter attributes from WebFormHelper.
        /// </summary>
        private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
        {
            WebPanelDesignerSettings settings = (WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable("", "FilterContainerTable"));
            sb.Append("<TR><TD>");
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");
            // With the button aligned Right the result is <TR><TD>attrs</TD><TD
            // class="SearchButtonCell">button</TD></TR>. With any other alignment the attributes
            // row is closed and the button gets its own row. The shared closing tags below end
            // whichever cell and row are open.
            if (ShouldGenerateSearchButton())
            {
                string searchButtonStr = GenerateSearchButtonWebForm(eventName, settings);
                bool isAlignedRight = settings.SearchButtonLayout == "Right";
                if (isAlignedRight)
                {
                    sb.Append("</TD><TD class=\"SearchButtonCell\">");
                }
                else
                {
                    sb.Append("</TD></TR>");
                    sb.Append("<TR><TD class=\"SearchButtonCell\">");
                }
                sb.Append(searchButtonStr);
            }
            sb.Append("</TD></TR>");
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
        }

        /// <summary>
        /// Returns a text button when no SearchButtonImage is set, and an image otherwise. In both
        /// cases the click is bound to eventName, which may be empty.
        /// </summary>
        private static string GenerateSearchButtonWebForm(object eventName, object settings)
        {
            string searchButtonStr;
            if (((WebPanelDesignerSettings)settings).SearchButtonImage == null)
            {
                searchButtonStr = (string)Jalnora.Genexus.Common.Helpers.WebForm.Button("", ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(),
                                   ((WebPanelDesignerSettings)settings).Search, (string)eventName);
            }
            else
            {
                Dictionary<string, object> parameters;
                parameters = new Dictionary<string, object>();
                // The alt parameter is added only when a tooltip is set. The tooltip is still
                // passed to Image as its own argument either way.
                if (!string.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
                    parameters.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
                searchButtonStr = Jalnora.Genexus.Common.Helpers.WebForm.Image("", ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(),
                    (string)eventName, ((WebPanelDesignerSettings)settings).SearchButtonTooltip, parameters);
            }

            return searchButtonStr;
        }

        /// <summary>
        /// The search button is wired to the grid's GridSearch event only when the grid reports
        /// that it generates a grid search. Otherwise an empty event name is passed and the button
        /// is emitted without an event.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            BaseGridNode gridNode = Parent as BaseGridNode;
            if (gridNode.ShouldGenerateGridSearch())
                GenerateFiltersWebForm((string)gridNode.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
            else
                GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
            return sb.ToString();
        }

        /// <summary>
        /// Wraps the hidden form of each direct VariableNode child in a single section. Variables
        /// nested deeper are reached only through the SelectElements-based methods, not here.
        /// </summary>
        internal string GetHiddenWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            foreach (VariableNode v in GetChildrenByType<VariableNode>())
            {
                sb.Append(v.GetHiddenWebForm());
            }
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            return sb.ToString();
        }

        /// <summary>
        /// Builds the responsive form. The outer table takes the settings'
        /// SearchButtonResponsiveSizes and the control name registered as
        /// MainFilterResponsiveTable. The attribute section inside it takes this node's
        /// ResponsiveSizes.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            WebPanelDesignerSettings settings = (WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            WebFormNode mainLayout = FormDesignerPart.RootElement as WebFormNode;
            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, (string)this.GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());            
            string attributesSectionName = (string)this.GetControlNameFromId("FilterContainerTable");
            // The attribute section's generated name is added to the root form's
            // NonDeletableTables before the attributes are written into it.
            mainLayout.NonDeletableTables.Add(attributesSectionName);
            WebFormHelper.GenerateResponsiveAttributesInFormSection(attributesSectionName, this.ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(WebLayoutHelper.EndTableCell());
            // This uses the same alignment rule as the classic form. For any layout other than
            // Right, the current row is ended and a new one begun, so the button cell sits below
            // the attributes. The final EndTableRow closes whichever row is open.
            if (ShouldGenerateSearchButton())
            {
                string searchButtonStr = GenerateSearchButtonAbstractForm(settings);
                bool isAlignedRight = settings.SearchButtonLayout == "Right";
                if (!isAlignedRight)
                {
                    sb.Append(WebLayoutHelper.EndTableRow());
                    sb.Append(WebLayoutHelper.BeginTableRow());
                }
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(searchButtonStr);
                sb.Append(WebLayoutHelper.EndTableCell());
            }
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            return sb.ToString();
        }

        /// <summary>
        /// Always binds the button to the parent grid's GridSearch event, whereas GetWebForm first
        /// checks ShouldGenerateGridSearch. The image variant carries the event in an eventGX
        /// parameter.
        /// </summary>
        private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
        {
            string eventName = (string)(this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");
            if (settings.SearchButtonImage == null)
                return (string)Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button((string)this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(),
                    settings.Search, eventName);

            Dictionary<string, object> parameters;
            parameters = new Dictionary<string, object>();
            parameters.Add("eventGX", eventName);
            // The title is always added, even when the tooltip is empty. The alt entry is added
            // only when the tooltip has text.
            parameters.Add("title", settings.SearchButtonTooltip);
            if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
                parameters.Add("alt", settings.SearchButtonTooltip);
            string searchButtonStr = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image((string)this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(),
                parameters);

            return searchButtonStr;
        }

        /// <summary>
        /// Lets each filter variable found by the .//Variable path append its initialization code.
        /// It runs before state is loaded in the Start event, as the method name shows.
        /// </summary>
        internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
        {
            foreach (VariableNode v in base.SelectElements(".//Variable"))
            {
                v.AppendFilterInitializationCode(sbStart);
            }
        }

        public bool ContainsFilter(VariableNode var)
        {
            return base.SelectElements(".//Variable").Contains(var);
        }

        /// <summary>
        /// The previous-value flag is read from the parent grid once and reused for every variable.
        /// Per variable, the multiple-filters start code is appended first and then, if the flag is
        /// set, the previous-value assignment.
        /// </summary>
        internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
        {
            bool shouldGeneratePreviousValueFilters = GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();
            foreach (VariableNode v in base.SelectElements(".//Variable"))
            {
                v.AppendMultipleFiltersStartCode(sbStart);
                if (shouldGeneratePreviousValueFilters)
                {
                    v.AppendPreviousValueFilterAssignment(sbStart);
                }
            }
        }

        /// <summary>
        /// Joins the active-filter test of each filter for this column, each in parentheses. For
        /// two filters A and B the result is "(A) or (B)"; with no filters it is an empty string.
        /// </summary>
        internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
        {
            return string.Join(" or ", GetColumnFiltersForColumn(item).Select(v => "(" + v.GetIsActiveFilterCondition() + ")"));
        }

        internal bool ContainsColumnFilters()
        {
            // True when any direct VariableNode child is displayed in a grid column rather than in
            // the filter section. GetFiltersLayout uses this to choose OffSection.
            return GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.FilterDisplayIn_Column);
        }

        /// <summary>
        /// The clean-filters action is ruled out for the Classic generator and when
        /// IncludeCleanFiltersAction is off. Otherwise a layout with global support allows it
        /// outright; failing that, the layout's flag for the current filter layout decides.
        /// </summary>
        internal bool ShouldGenerateCleanFilterAction()
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic)
            {
                return false;
            }

            if (!this.IncludeCleanFiltersAction)
                return false;

            // The layout object is looked up in LayoutObjectCache through the EntityKey of the
            // parent grid's ResponsiveLayoutObject.
            LayoutObject layout = (LayoutObject)LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, Model);
            if (layout.SupportsCleanFiltersActionGlobal)
                return true;

            // For example, with generic and visible section filters the layout is
            // CombinedGenericDetailed, so SupportsCleanFiltersActionCombined decides. With no
            // filters at all it is None, and the answer is false.
            switch (GetFiltersLayout())
            {
                case FilterLayoutEnum.None: return false;
                case FilterLayoutEnum.CombinedGenericDetailed: return layout.SupportsCleanFiltersActionCombined;
                case FilterLayoutEnum.OnlyDetailed: return layout.SupportsCleanFiltersActionOnlyDetailed;
                case FilterLayoutEnum.OnlyGeneric: return layout.SupportsCleanFiltersActionOnlyGeneric;
                case FilterLayoutEnum.OffSection: return layout.SupportsCleanFiltersActionOnlyOffSection;
            }

            return false;
        }

        public bool ShouldGenerateSearchButton()
        {
            // False only when HideSearchButton is set and the root form also has automatic
            // refresh. If the grid refreshes manually, the button is kept even when it is hidden
            // in the settings.
            return
                !((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).HideSearchButton ||
                !((WebFormNode)this.FormDesignerPart.RootElement).HasAutomaticRefresh();
                //It should be generated only if the user wants, or if they have manual refresh in the grid
        }

        /// <summary>
        /// Generic filters need the MainFilterResponsiveTable generator and a parent grid that
        /// references a layout object supporting them. With a null layout reference the result is
        /// false.
        /// </summary>
        private bool LayoutSupportsGenericFilters()
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator !=
                WebFormGenerators_Enum.MainFilterResponsiveTable)
            {
                return false;
            }

            var layoutObjectReference = GetParent<BaseGridNode>().ResponsiveLayoutObject;
            var layoutObject = layoutObjectReference != null
                ? (LayoutObject)LayoutObjectCache.GetLayoutObject(layoutObjectReference.EntityKey, Model)
                : null;
            return layoutObject != null && layoutObject.SupportsGenericFilters;
        }

        /// <summary>
        /// True only under the MainFilterResponsiveTable generator when the parent grid's layout
        /// object lists at least one clean-action control. An empty CleanActionControlList hides
        /// the IncludeCleanFiltersAction property.
        /// </summary>
        public bool LayoutSupportsCleanFiltersAction()
        {
            return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator ==
                WebFormGenerators_Enum.MainFilterResponsiveTable
                   &&
                   ((LayoutObject)LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, Model)).
                       CleanActionControlList.Any();
        }

        internal bool ShouldIncludeGenericFilter()
        {
            return IncludeGenericFilter && LayoutSupportsGenericFilters();
        }        

        /// <summary>
        /// Decides the layout from three facts: generic filter included, visible section filters
        /// present, and column filters present. Generic with section filters gives
        /// CombinedGenericDetailed; generic alone gives OnlyGeneric; section filters alone give
        /// OnlyDetailed; only column filters give OffSection; nothing gives None.
        /// </summary>
        public FilterLayoutEnum GetFiltersLayout()
        {
            if (ShouldIncludeGenericFilter())
            {
                if (HasVisibleDetailedFilters())
                {
                    return FilterLayoutEnum.CombinedGenericDetailed;
                }
                return FilterLayoutEnum.OnlyGeneric;
            }
            else
            {
                if (HasVisibleDetailedFilters())
                {
                    return FilterLayoutEnum.OnlyDetailed;
                }
                else
                {
                    if (ContainsColumnFilters())
                        return FilterLayoutEnum.OffSection;
                    else
                        return FilterLayoutEnum.None;
                }
            }            
        }

        /// <summary>
        /// Counts a variable when it is visible or displayed in a column. A hidden variable shown
        /// as a column filter still makes this true.
        /// </summary>
        internal bool HasVisibleFilterVariables()
        {
            return base.SelectElements(".//Variable").Any(v => (v as VariableNode).Visible ||
                (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.FilterDisplayIn_Column);
        }

        /// <summary>
        /// Counts only variables that are visible and displayed in the filter section. Column
        /// filters never count here, so they cannot turn the layout into OnlyDetailed.
        /// </summary>
        internal bool HasVisibleDetailedFilters()
        {
            return base.SelectElements(".//Variable").Any(v => (v as VariableNode).Visible &&
                (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.FilterDisplayIn_Section);
        }

        /// <summary>
        /// Only direct VariableNode children are checked, each deciding through IsFilterForColumn
        /// whether it filters the given grid item.
        /// </summary>
        internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
        {
            return GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
        }
        
        public override int GetHelpPageId()
        {
            return 20000;
        }

    }
}
