/*
 * Describes the filter section of a grid in a web-panel designer and writes the web-form markup
 * for it. Each property is stored in the node's property bag; GetDefaultValue fills defaults from
 * the designer settings, the general settings or the parent grid's columns, and IsVisibleProperty
 * hides properties that the root web form's generator or the grid's layout object cannot use.
 * GetWebForm emits a server-side HTML table and GetAbstractWebForm emits a responsive table. Both
 * lay out the filter attributes first and then place the search control either to their right or
 * in a new row. The remaining helpers add Start-event code for each descendant Variable and
 * classify the filter layout, and that classification decides whether a clean-filters action is
 * generated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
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
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The three ControlDef ids are the ones that GetAbstractWebForm and
    /// GenerateSearchButtonAbstractForm pass to GetControlNameFromId. Each id has a name pattern
    /// built from the node's InternalName.
    /// </summary>
    [ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table,
        ControlVisibilityType_Enum.Excluded, "MainFilterResponsiveTable_{InternalName}", true)]
    [ControlDef("FilterContainerTable", ControlType_Enum.Table,
        ControlVisibilityType_Enum.Excluded, "FilterContainerTable_{InternalName}", true)]
    [ControlDef("SearchButtonControl", ControlType_Enum.Table,
        ControlVisibilityType_Enum.Excluded, "SearchButtonControl_{InternalName}", true)]
    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// Only Left or Top are offered. The default is FilterDescriptionLayout from the web-panel
        /// designer settings, supplied by GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition(Values = "{Left;Top}")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string DescriptionsLayout
        {
            get { return GetPropertyValue<string>("DescriptionsLayout"); }
            set { this.SetPropertyValue("DescriptionsLayout", value); }
        }

        /// <summary>
        /// Reference to a Procedure, which may be left as none. GetDefaultValue chooses the default
        /// from the FilterSummaryRender general setting.
        /// </summary>
        [NodePropertyDefinition, KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
        [BaseDesignerNodeDefaultValueResolver("")]
        public KBObjectReference SummaryGenerator
        {
            get { return GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
            set { this.SetPropertyValue("SummaryGenerator", value); }
        }

        /// <summary>
        /// The default is SummaryEmptyStateMessage from the designer settings.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string SummaryEmptyStateMessage
        {
            get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); }
            set { this.SetPropertyValue("SummaryEmptyStateMessage", value); }
        }

        /// <summary>
        /// The default comes from the global general settings. The property is shown only when
        /// LayoutSupportsCleanFiltersAction is true, and ShouldGenerateCleanFilterAction requires
        /// it to be true.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("")]
        public bool IncludeCleanFiltersAction
        {
            get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
            set { this.SetPropertyValue("IncludeCleanFiltersAction", value); }
        }

        /// <summary>
        /// The stored flag alone does not turn the generic filter on. ShouldIncludeGenericFilter
        /// also requires a server-side generator and a layout object that supports generic filters.
        /// </summary>
        [Category("Generic Filter")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver(""), NodePropertyDefinition]
        public bool IncludeGenericFilter
        {
            get { return GetPropertyValue<bool>("IncludeGenericFilter"); }
            set { this.SetPropertyValue("IncludeGenericFilter", value); }
        }

        /// <summary>
        /// The default is every distinct visible, non-formula, string-like attribute of the parent
        /// grid (see GetConditionAttributesDefaultValue). It is shown only while
        /// ShouldIncludeGenericFilter is true.
        /// </summary>
        [Category("Generic Filter")]
        [KBObjectReferenceSettings(typeof(Attribute), AllowNone = true, AllowMissingObject = false)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter"), NodePropertyDefinition(NotNull = false)]
        public AttributeReferenceList GenericFilterConditionAttributes
        {
            get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
            set { this.SetPropertyValue("GenericFilterConditionAttributes", value); }
        }

        /// <summary>
        /// The default resolver names GenericFilterConditionAttributes. GetDefaultValue builds the
        /// default condition from that list's current value, so changing the attribute list changes
        /// the default condition.
        /// </summary>
        [Category("Generic Filter")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        public ConditionType GenericFilterCondition
        {
            get { return GetPropertyValue<ConditionType>("GenericFilterCondition"); }
            set { this.SetPropertyValue("GenericFilterCondition", value); }
        }

        /// <summary>
        /// The default is GenericFilterInviteMessage from the designer settings.
        /// </summary>
        [Category("Generic Filter")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        public string GenericFilterInviteMessage
        {
            get { return GetPropertyValue<string>("GenericFilterInviteMessage"); }
            set { this.SetPropertyValue("GenericFilterInviteMessage", value); }
        }

        /// <summary>
        /// This is the only property here with a plain DefaultValue(true) and no default resolver,
        /// so GetDefaultValue has no case for it. It is shown only while ShouldIncludeGenericFilter
        /// is true.
        /// </summary>
        [Category("Generic Filter"), DefaultValue(true)]
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        public bool GenericFilterSaveState
        {
            get { return GetPropertyValue<bool>("GenericFilterSaveState"); }
            set { this.SetPropertyValue("GenericFilterSaveState", value); }
        }

        /// <summary>
        /// Used by GetAbstractWebForm to size the filter attribute cells. GetDefaultValue reports
        /// no default when the helper returns null.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition,
        BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Answers, for each property that declares a visibility resolver, whether the designer
        /// shows it. Any name without a case throws, so a new property that gets a
        /// BaseDesignerNodeVisibleResolver needs a case here too.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "GenericFilterCondition":
                case "GenericFilterConditionAttributes":
                case "GenericFilterInviteMessage":
                case "GenericFilterSaveState":
                    // All four generic-filter detail properties are shown exactly when the generic
                    // filter is both switched on and supported by the layout.
                    return ShouldIncludeGenericFilter();
                case "IncludeGenericFilter":
                    return LayoutSupportsGenericFilters();
                case "IncludeCleanFiltersAction":
                    return LayoutSupportsCleanFiltersAction();
                case "ResponsiveSizes":
                    // The root element is cast to WebFormNode without a check, so this case needs
                    // the root to be a WebFormNode.
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ServerSide;
                default:
                    {
                        // The message is formatted with the property name and this node's Path, so
                        // the failing property and node can be identified.
                        throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName,
                            Path));
                    }
            }
        }

        /// <summary>
        /// Returns true when it supplies a default in value. value is cleared first so the out
        /// parameter is always assigned before any case runs or throws. Names without a case throw,
        /// just as in IsVisibleProperty.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            switch (propertyName)
            {
                case "DescriptionsLayout":
                    value = settings.FilterDescriptionLayout;
                    return true;
                case "IncludeCleanFiltersAction":
                    // Unlike the other defaults, this one comes from the general settings
                    // singleton, not from the web-panel designer settings.
                    value = SELDAZOGeneralSettings.Instance.GetPropertyValue<bool>("IncludeCleanFiltersAction");
                    return true;
                case "GenericFilterInviteMessage":
                    value = settings.GenericFilterInviteMessage;
                    return true;
                case "SummaryEmptyStateMessage":
                    value = settings.SummaryEmptyStateMessage;
                    return true;
                case "IncludeGenericFilter":
                    value = settings.IncludeGenericFilter;
                    return true;
                case "GenericFilterCondition":
                    // The default condition is built from the model, the parent's variable name
                    // for the generic search field id, and the current
                    // GenericFilterConditionAttributes. The GenericFilterConditionAttributes
                    // getter can itself trigger that property's default.
                    value = Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetDefaultConditionForStringSearch(Model, Parent.GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
                    return true;
                case "ResponsiveSizes":
                    // Returning false when the helper gives null tells the caller that there is no
                    // default, rather than offering null as one.
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    return value != null;
                case "SummaryGenerator":
                    {
                        value = null;
                        // When the FilterSummaryRender general setting is none, the designer
                        // setting's DefaultSummaryGenerator is used. Otherwise the default is the
                        // procedure found by its qualified name.
                        if (SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(Model).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") == FilterSummaryRender_Enum.none)
                        {
                            value = settings.DefaultSummaryGenerator;
                            return true;
                        }
                        Procedure summaryProcedure = Procedure.Get(Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
                        // If that procedure is not in the model, value stays null and true is
                        // still returned, so "no summary generator" becomes the default.
                        if (summaryProcedure != null)
                            value = new KBObjectReference(summaryProcedure);
                        return true;
                    }
                case "GenericFilterConditionAttributes":
                    value = GetConditionAttributesDefaultValue();
                    return true;
                default:
                    {
                        throw new WebPanelDesignerException(string.Format(
                            LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
                    }
            }
        }

        /// <summary>
        /// Builds the default attribute list for the generic filter from the parent grid. It adds
        /// visible grid attributes first, then visible grid variables that load from an attribute.
        /// Formulas are dropped, and only CHARACTER, VARCHAR, LONGVARCHAR and GUID types are kept.
        /// Example: visible Name (VARCHAR) and Price (NUMERIC) columns plus a variable based on
        /// Name give a list with Name once. A parent that is not a BaseGridNode gives an empty
        /// list.
        /// </summary>
        private AttributeReferenceList GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList result = new AttributeReferenceList();
            if (Parent is BaseGridNode)
                {
                    BaseGridNode gridNode = Parent as BaseGridNode;
                    foreach (IGridAttributeNode att in gridNode.GridAttributes.Where(att => att.Visible))
                        {
                            // Resolving the reference against the model gives access to the
                            // attribute's type and its formula flag.
                            Attribute gridAtt = att.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
                            if (gridAtt.GetPropertyValue<bool>("idATTISFORMULA"))
                                continue;

                            if (gridAtt.Type != eDBType.CHARACTER && gridAtt.Type != eDBType.VARCHAR
                                && gridAtt.Type != eDBType.LONGVARCHAR && gridAtt.Type != eDBType.GUID)
                                continue;

                            // Each key is added once. The check is a linear scan of the list built
                            // so far, so duplicate columns of the same attribute collapse to one
                            // entry.
                            if (result.ReferencedAttributes.All(refAtt => refAtt.EntityKey != att.Attribute.EntityKey))
                                result.ReferencedAttributes.Add(att.Attribute);
                        }
                    // Only variables that both load from an attribute and are visible are
                    // considered. Their attribute comes from BasedOn, not from a direct attribute
                    // reference.
                    foreach (IGridVariableNode v in gridNode.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
                        {
                            Attribute gridAtt = v.BasedOn.GetTypedObject(FormDesignerPart.Model) as Attribute;
                            if (gridAtt.GetPropertyValue<bool>("idATTISFORMULA"))
                                continue;

                            if (gridAtt.Type != eDBType.CHARACTER && gridAtt.Type != eDBType.VARCHAR
                                && gridAtt.Type != eDBType.LONGVARCHAR && gridAtt.Type != eDBType.GUID)
                                continue;

                            // The duplicate check compares stored keys with the variable's BasedOn
                            // ObjKey. The new reference is built from the resolved attribute
                            // rather than from BasedOn.
                            if (result.ReferencedAttributes.All(refAtt => refAtt.EntityKey != v.BasedOn.ObjKey))
                                result.ReferencedAttributes.Add(new KBObjectReference(gridAtt));
                        }
                }

            return result;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Writes the server-side form as nested sections. An outer section holds a header section
        /// with the Filters title text block, and an inner section holds FilterContainerTable. The
        /// table's first cell gets the filter attributes. If a search button is generated,
        /// SearchButtonLayout "Right" adds a second cell in the same row, and any other value
        /// closes the row and opens a new one. Every path leaves exactly one cell open for the
        /// closing "&lt;/TD&gt;&lt;/TR&gt;".
        /// </summary>
        private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
        {
            string sGenericFilterVariables;

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            WebPanelDesignerSettings settings = (WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
            sb.Append(
                Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD",
                    settings.Filters));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "FilterContainerTable"));
            sb.Append("<TR><TD>");
            // Renders this node's attributes into the open cell and passes the table class name to
            // the helper.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

            if (ShouldGenerateSearchButton())
                {
                    sGenericFilterVariables = GenerateSearchButtonWebForm(eventName, settings);
                    if (settings.SearchButtonLayout == "Right")
                        {
                            sb.Append("</TD><TD class=\"SearchButtonCell\">");
                            sb.Append(sGenericFilterVariables);
                        }
                    else
                        {
                            sb.Append("</TD></TR>");
                            sb.Append("<TR><TD class=\"SearchButtonCell\">");
                            sb.Append(sGenericFilterVariables);
                        }
                }
            sb.Append("</TD></TR>");

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
        }

        /// <summary>
        /// Gives an image bound to eventName when SearchButtonImage is set, adding an alt entry
        /// only for a non-empty tooltip. Otherwise it gives a button captioned with the Search
        /// setting. Both parameters are object and are cast, so callers must pass a string and a
        /// WebPanelDesignerSettings.
        /// </summary>
        private static string GenerateSearchButtonWebForm(object eventName, object settings)
        {
            string result;
            Dictionary<string, object> htmlAttributes;
            WebPanelDesignerSettings designerSettings = (WebPanelDesignerSettings)settings;

            if (designerSettings.SearchButtonImage != null)
                {
                    htmlAttributes = new Dictionary<string, object>();

                    if (!string.IsNullOrEmpty(designerSettings.SearchButtonTooltip))
                        htmlAttributes.Add("alt", designerSettings.SearchButtonTooltip);

                    result = Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Empty, designerSettings.SearchButtonClass.ToString(),
                        designerSettings.SearchButtonImage.ToString()
                        , (string)eventName, designerSettings.SearchButtonTooltip, htmlAttributes);
                }
            else
                {
                    result = Jalnora.Genexus.Common.Helpers.WebForm.Button(string.Empty, designerSettings.SearchButtonClass.ToString(),
                        designerSettings.Search, (string)eventName);
                }

            return result;
        }

        /// <summary>
        /// Parent is treated as a BaseGridNode and dereferenced without a check. When the grid does
        /// not generate its grid search, the search control gets an empty event name; otherwise it
        /// gets the grid's GridSearch event.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            BaseGridNode grid = Parent as BaseGridNode;

            if (!grid.ShouldGenerateGridSearch())
                {
                    GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
                }
            else
                {
                    GenerateFiltersWebForm(grid.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
                }

            return sb.ToString();
        }

        /// <summary>
        /// Wraps every direct child's hidden form in one section. The foreach casts each child to
        /// VariableNode, so every child must be a VariableNode.
        /// </summary>
        internal string GetHiddenWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            foreach (VariableNode var in Children)
                {
                    sb.Append(var.GetHiddenWebForm());
                }
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            return sb.ToString();
        }

        /// <summary>
        /// Builds the responsive equivalent of GetWebForm. The outer table is sized by the
        /// designer's SearchButtonResponsiveSizes, and the attribute cells are sized by this node's
        /// ResponsiveSizes. The search-control placement follows the same Right-or-new-row rule as
        /// the server-side form.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            WebPanelDesignerSettings settings = (WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            WebFormNode wfNode = FormDesignerPart.RootElement as WebFormNode;
            StringBuilder sbBody = new StringBuilder();

            sbBody.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
            sbBody.Append(WebLayoutHelper.BeginTableRow());
            sbBody.Append(WebLayoutHelper.BeginTableCell());

            string filterContainerTableName = GetControlNameFromId("FilterContainerTable");
            // Each call registers the container table's control name in the root form's
            // NonDeletableTables.
            wfNode.NonDeletableTables.Add(filterContainerTableName);

            WebFormHelper.GenerateResponsiveAttributesInFormSection(filterContainerTableName, ResponsiveSizes, this, ref sbBody,
                    webFormPart);

            sbBody.Append(WebLayoutHelper.EndTableCell());

            // With Layout "Right" the search control becomes a second cell of the first row.
            // Otherwise the first row is closed and a new row holds it. In both cases the final
            // EndTableRow closes whichever row is open.
            if (ShouldGenerateSearchButton())
                {
                    string tdSearch = GenerateSearchButtonAbstractForm(settings);

                    if (settings.SearchButtonLayout == "Right")
                        {
                            sbBody.Append(WebLayoutHelper.BeginTableCell());
                            sbBody.Append(tdSearch);
                            sbBody.Append(WebLayoutHelper.EndTableCell());
                        }
                    else
                        {
                            sbBody.Append(WebLayoutHelper.EndTableRow());
                            sbBody.Append(WebLayoutHelper.BeginTableRow());
                            sbBody.Append(WebLayoutHelper.BeginTableCell());
                            sbBody.Append(tdSearch);
                            sbBody.Append(WebLayoutHelper.EndTableCell());
                        }
                }
            sbBody.Append(WebLayoutHelper.EndTableRow());
            sbBody.Append(WebLayoutHelper.EndTable());

            return sbBody.ToString();
        }

        /// <summary>
        /// Unlike GetWebForm, this always binds the parent grid's GridSearch event. The image
        /// variant carries the event in an "eventGX" html attribute, and the button variant takes
        /// it as an argument. "title" is added even when the tooltip is empty, but "alt" is added
        /// only when the tooltip is non-empty.
        /// </summary>
        private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
        {
            string result;
            Dictionary<string, object> htmlAttributes;
            string eventName = (Parent as BaseGridNode).GetEventNameFromId("GridSearch");

            if (settings.SearchButtonImage != null)
                {
                    htmlAttributes = new Dictionary<string, object>();
                    htmlAttributes.Add("eventGX", eventName);
                    htmlAttributes.Add("title", settings.SearchButtonTooltip);

                    if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
                        {
                            htmlAttributes.Add("alt", settings.SearchButtonTooltip);
                        }

                    result = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(
                        GetControlNameFromId("SearchButtonControl"),
                        settings.SearchButtonClass.ToString(),
                        settings.SearchButtonImage.ToString(), htmlAttributes);
                }
            else
                {
                    result = WebLayoutHelper.Button(GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(),
                        settings.Search, eventName);
                }
            return result;
        }

        /// <summary>
        /// Walks every descendant Variable element (".//Variable"), not only direct children, and
        /// lets each one append its own filter initialization code to sbStart, in the order they
        /// are found.
        /// </summary>
        internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
        {
            foreach (VariableNode var in this.SelectElements(".//Variable"))
                var.AppendFilterInitializationCode(sbStart);
        }

        /// <summary>
        /// Uses the same descendant search, so a variable nested below a child still counts as one
        /// of this node's filters.
        /// </summary>
        public bool ContainsFilter(VariableNode var)
        {
            return SelectElements(".//Variable").Contains(var);
        }

        /// <summary>
        /// For each descendant Variable, appends its multiple-filter start code, then its
        /// previous-value assignment only when the parent grid generates previous-value filters.
        /// That flag is read once before the loop.
        /// </summary>
        internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
        {
            bool shouldGeneratePreviousValueFilters = base.GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();
            foreach (VariableNode var in this.SelectElements(".//Variable"))
                {
                    var.AppendMultipleFiltersStartCode(sbStart);
                    if (!shouldGeneratePreviousValueFilters)
                        continue;

                    var.AppendPreviousValueFilterAssignment(sbStart);
                }
        }
        /// <summary>
        /// Example: two column filters with conditions A and B give "(A) or (B)". A column with no
        /// filters gives an empty string. The parentheses keep each condition's own operators
        /// grouped.
        /// </summary>
        internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
        {
            return string.Join(" or ", this.GetColumnFiltersForColumn(item).Select(var => "(" + var.GetIsActiveFilterCondition() + ")"));
        }

        /// <summary>
        /// Checks direct VariableNode children only, by their effective display location.
        /// </summary>
        internal bool ContainsColumnFilters()
        {
            return this.GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.ColumnHeader);
        }

        /// <summary>
        /// The checks run in order. An abstract generator gives false, and so does a switched-off
        /// IncludeCleanFiltersAction. A layout object with global clean-action support gives true.
        /// Otherwise the layout object's flag for the current filter layout decides. Example: a
        /// generic filter plus a visible FiltersSection variable gives Combined, so
        /// SupportsCleanFiltersActionCombined is returned.
        /// </summary>
        internal bool ShouldGenerateCleanFilterAction()
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
                {
                    return false;
                }
            if (this.IncludeCleanFiltersAction == false)
                {
                    return false;
                }
            LayoutObject layoutObject = (LayoutObject)LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.Model);
            if (layoutObject.SupportsCleanFiltersActionGlobal)
            {
                return true;
            }
            FilterLayoutEnum filterLayout = GetFiltersLayout();
            switch (filterLayout)
            {
                case FilterLayoutEnum.NoFilters:
                    return false;
                case FilterLayoutEnum.Combined:
                    return layoutObject.SupportsCleanFiltersActionCombined;
                case FilterLayoutEnum.OnlyDetailed:
                    return layoutObject.SupportsCleanFiltersActionOnlyDetailed;
                case FilterLayoutEnum.OnlyGeneric:
                    return layoutObject.SupportsCleanFiltersActionOnlyGeneric;
                case FilterLayoutEnum.OffSection:
                    return layoutObject.SupportsCleanFiltersActionOnlyOffSection;
            }

            return false;
        }

        /// <summary>
        /// The button is omitted only when HideSearchButton is set and the form also refreshes
        /// automatically. Example: HideSearchButton true without automatic refresh still gives
        /// true.
        /// </summary>
        public bool ShouldGenerateSearchButton()
        {
            return !FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().HideSearchButton
                || !(FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh();
        }

        /// <summary>
        /// Only the server-side generator can have generic filters. A missing
        /// ResponsiveLayoutObject passes a null key to the cache, and a null layout object counts
        /// as unsupported.
        /// </summary>
        private bool LayoutSupportsGenericFilters()
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ServerSide)
                {
                    return false;
                }

            var model = this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey;
            object layoutObject = LayoutObjectCache.GetLayoutObject(model, this.Model);
            if (layoutObject == null)
                return false;

            return ((LayoutObject)layoutObject).SupportsGenericFilters;
        }

        /// <summary>
        /// True when the layout object lists any clean-action control. This only controls whether
        /// the property is shown. ShouldGenerateCleanFilterAction applies the per-layout flags
        /// separately.
        /// </summary>
        public bool LayoutSupportsCleanFiltersAction()
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ServerSide)
            {
                return false;
            }

            object layoutObject = LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, this.Model);
            if (layoutObject == null)
                return false;

            var result = ((LayoutObject)layoutObject).CleanActionControlList.Any();
            return result;
        }

        internal bool ShouldIncludeGenericFilter()
        {
            return IncludeGenericFilter && LayoutSupportsGenericFilters();
        }

        /// <summary>
        /// The order sets precedence: Combined, then OnlyGeneric, OnlyDetailed, OffSection, and
        /// NoFilters. Column filters count only when there is neither a generic filter nor a
        /// visible detailed filter. HasVisibleDetailedFilters searches descendants, while
        /// ContainsColumnFilters looks at direct children.
        /// </summary>
        public FilterLayoutEnum GetFiltersLayout()
        {
            if (this.ShouldIncludeGenericFilter() && this.HasVisibleDetailedFilters())
            {
                return FilterLayoutEnum.Combined;
            }
            if (this.ShouldIncludeGenericFilter())
            {
                return FilterLayoutEnum.OnlyGeneric;
            }
            if (this.HasVisibleDetailedFilters())
            {
                return FilterLayoutEnum.OnlyDetailed;
            }
            if (this.ContainsColumnFilters())
            {
                return FilterLayoutEnum.OffSection;
            }
            return FilterLayoutEnum.NoFilters;
        }

        internal bool HasVisibleFilterVariables()
        {
            // A variable counts when it is visible, or when it is shown in a column header even
            // though it is not visible.
            return this.SelectElements(".//Variable").Any(v => ((VariableNode)v).Visible || ((VariableNode)v).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.ColumnHeader);
        }

        internal bool HasVisibleDetailedFilters()
        {
            // Only variables that are both visible and shown in the filters section count as
            // detailed filters.
            return this.SelectElements(".//Variable").Any(v => ((VariableNode)v).Visible && ((VariableNode)v).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.FiltersSection);
        }

        internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
        {
            // Returns a lazy sequence of direct VariableNode children. It is re-evaluated each
            // time it is enumerated.
            return this.GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
        }

        public override int GetHelpPageId()
        {
            return 20000;
        }
    }
}
