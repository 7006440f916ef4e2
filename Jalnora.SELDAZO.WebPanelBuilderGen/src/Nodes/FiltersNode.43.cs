/*
 * Models the filters section of a grid in the web panel designer and turns it into form markup and
 * start-event code. Each property is stored through GetPropertyValue and SetPropertyValue.
 * Defaults come from WebPanelDesignerSettings, the general settings or the parent grid's columns,
 * and visibility depends on the root WebFormNode's generator and the parent grid's responsive
 * layout object. GetWebForm builds classic HTML-style markup and GetAbstractWebForm builds the
 * responsive layout. Both put the optional search button either in a second cell of the same row
 * or in a new row, depending on SearchButtonLayout. GetFiltersLayout sorts the child variables
 * into a layout kind, and ShouldGenerateCleanFilterAction tests that kind against the layout
 * object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Declares three layout controls by id; each generated name is the id plus "_{InternalName}",
    /// and GetControlNameFromId resolves these ids when the responsive form is built.
    /// </summary>
    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.RemoveAfterSave, "MainFilterResponsiveTable_{InternalName}", true)]
    [ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.RemoveAfterSave, "FilterContainerTable_{InternalName}", true)]
    [ControlDef("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.RemoveAfterSave, "SearchButtonControl_{InternalName}", true)]
    public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        #region Public methods

        /// <summary>
        /// Accepts only Left or Top; the default is settings.FilterDescriptionLayout, resolved in
        /// GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition(Values = "{Left;Top}")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string DescriptionsLayout
        {
            get { return GetPropertyValue<string>("DescriptionsLayout"); }
            set { SetPropertyValue("DescriptionsLayout", value); }
        }

        /// <summary>
        /// Must reference a Procedure or be none; the default depends on the FilterSummaryRender
        /// general setting (see GetDefaultValue).
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
        [BaseDesignerNodeDefaultValueResolver("")]
        public KBObjectReference SummaryGenerator
        {
            get { return GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
            set { SetPropertyValue("SummaryGenerator", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string SummaryEmptyStateMessage
        {
            get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); }
            set { SetPropertyValue("SummaryEmptyStateMessage", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool IncludeCleanFiltersAction
        {
            get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
            set { SetPropertyValue("IncludeCleanFiltersAction", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [System.ComponentModel.Category("Generic Filter")]
        public bool IncludeGenericFilter
        {
            get { return GetPropertyValue<bool>("IncludeGenericFilter"); }
            set { SetPropertyValue("IncludeGenericFilter", value); }
        }

        /// <summary>
        /// Accepts attribute references or none; when no value is stored, the default is built from
        /// the parent grid's visible columns by GetConditionAttributesDefaultValue.
        /// </summary>
        [NodePropertyDefinition( NotNull = false)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [System.ComponentModel.Category("Generic Filter")]
        public AttributeReferenceList GenericFilterConditionAttributes
        {
            get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
            set { SetPropertyValue("GenericFilterConditionAttributes", value); }
        }

        /// <summary>
        /// The default resolver is keyed to GenericFilterConditionAttributes, because the default
        /// condition is computed from that list together with the generic search field variable.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [System.ComponentModel.Category("Generic Filter")]
        public ConditionType GenericFilterCondition
        {
            get { return GetPropertyValue<ConditionType>("GenericFilterCondition"); }
            set { SetPropertyValue("GenericFilterCondition", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver((string)null)]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [System.ComponentModel.Category("Generic Filter")]
        public string GenericFilterInviteMessage
        {
            get { return GetPropertyValue<string>("GenericFilterInviteMessage"); }
            set { SetPropertyValue("GenericFilterInviteMessage", value); }
        }

        /// <summary>
        /// Takes its default from DefaultValue(true) rather than from GetDefaultValue, which has no
        /// case for this property.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [System.ComponentModel.Category("Generic Filter")]
        public bool GenericFilterSaveState
        {
            get { return GetPropertyValue<bool>("GenericFilterSaveState"); }
            set { SetPropertyValue("GenericFilterSaveState", value); }
        }

        /// <summary>
        /// Shown only when the root form uses the SELDAZODesignLayout generator; the default comes
        /// from WebFormHelper and may be absent.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Indicates if current property is visible or not. Use this function to calculate property visibility based on other properties.
        /// </summary>
        /// <param name="propertyName">Property name to validate visibility.</param>
        /// <returns>true if the property is visible, otherwise: false.</returns>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            // Every property that declares a visible resolver must have a case here; any other
            // name falls through to the exception below.
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SELDAZODesignLayout;
                case "IncludeGenericFilter":
                    return LayoutSupportsGenericFilters();
                case "GenericFilterConditionAttributes":
                case "GenericFilterCondition":
                case "GenericFilterInviteMessage":
                case "GenericFilterSaveState":
                    // The four generic-filter settings share one rule: they are shown only when
                    // IncludeGenericFilter is on and the layout supports generic filters.
                    return ShouldIncludeGenericFilter();
                case "IncludeCleanFiltersAction":
                    return LayoutSupportsCleanFiltersAction();
            }
            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        #endregion

        #region Implementation of INodeGetDefaultValue

        /// <summary>
        /// Indicates that the specified property has an explicit default value or not.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        /// <param name="properties">Node properties.</param>
        /// <param name="value">Property value.</param>
        /// <returns>
        /// true if the property has an explicit default value, otherwise: false.
        /// </returns>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            // Starts as null so that every exit, including the throw, leaves the out parameter
            // assigned.
            value = null;
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            switch (propertyName)
            {
                case "DescriptionsLayout":
                    value = settings.FilterDescriptionLayout;
                    return true;
                case "IncludeCleanFiltersAction":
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
                    // The condition is derived from the parent's LanviRaGenericSearchField
                    // variable and the current GenericFilterConditionAttributes list, so changing
                    // that list changes this default.
                    value = Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetDefaultConditionForStringSearch(Model, Parent.GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
                    return true;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    // Returning false when the helper gives null means no explicit default is
                    // reported for ResponsiveSizes.
                    return value != null;
                case "SummaryGenerator":
                    // For any render mode other than Text, the default is the
                    // SELDAZOGetTagCollectionForFilterValues procedure if the model has it; if
                    // not, value stays null but the method still reports an explicit default.
                    if (SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(Model).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != FilterSummaryRender_Enum.Text)
                    {
                        Procedure generator = Procedure.Get(Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
                        if (generator != null)
                            value = new KBObjectReference(generator);
                    }
                    else
                        value = settings.DefaultSummaryGenerator;
                    return true;
                case "GenericFilterConditionAttributes":
                    value = GetConditionAttributesDefaultValue();
                    return true;
            }
            // Names not listed above are programming errors, reported with the property name and
            // the node Path.
            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }

        /// <summary>
        /// Builds the default attribute list for the generic filter from the parent grid: first its
        /// visible attribute columns, then its visible variables that load from an attribute. Both
        /// passes drop formula attributes and any type other than NUMERIC, DATE, DATETIME or
        /// VARCHAR. Duplicates are skipped by comparing entity keys, so an attribute shown both as
        /// a column and through a variable appears once. If the parent is not a BaseGridNode, the
        /// list is empty.
        /// </summary>
        private AttributeReferenceList GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList referencedAttributesValue = new AttributeReferenceList();
            if (Parent is BaseGridNode)
            {
                BaseGridNode grid = ((BaseGridNode)Parent);
                using (var gridAtt = grid.GridAttributes.Where(att => att.Visible).GetEnumerator())
                {
                    while (gridAtt.MoveNext())
                    {
                        Jalnora.Genexus.Common.Objects.Attribute att = gridAtt.Current.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        // Formula attributes are skipped before the type test.
                        if (att.GetPropertyValue<bool>("idATTISFORMULA"))
                            continue;
                        if (att.Type != Genexus.Common.eDBType.NUMERIC &&
                            att.Type != Genexus.Common.eDBType.DATE &&
                            att.Type != Genexus.Common.eDBType.DATETIME &&
                            att.Type != Genexus.Common.eDBType.VARCHAR)
                            continue;
                        // For example, if the grid shows attribute X twice, only the first
                        // occurrence is added.
                        if (referencedAttributesValue.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Current.Attribute.EntityKey))
                            referencedAttributesValue.ReferencedAttributes.Add(gridAtt.Current.Attribute);
                    }
                }
                // Covers variables that are visible and load from an attribute; each is mapped to
                // the attribute it is based on.
                using (var variables = grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible)
                    .GetEnumerator())
                {
                    while (variables.MoveNext())
                    {
                        Jalnora.Genexus.Common.Objects.Attribute att = variables.Current.BasedOn.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        if (att.GetPropertyValue<bool>("idATTISFORMULA"))
                            continue;
                        if (att.Type != Genexus.Common.eDBType.NUMERIC &&
                            att.Type != Genexus.Common.eDBType.DATE &&
                            att.Type != Genexus.Common.eDBType.DATETIME &&
                            att.Type != Genexus.Common.eDBType.VARCHAR)
                            continue;
                        // Compares the variable's BasedOn key with keys already in the list, then
                        // adds a new reference built from the resolved attribute rather than
                        // reusing the variable's reference.
                        if (referencedAttributesValue.ReferencedAttributes.All(refAtt => refAtt.EntityKey != variables.Current.BasedOn.ObjKey))
                            referencedAttributesValue.ReferencedAttributes.Add(new KBObjectReference(att));
                    }
                }
            }
            return referencedAttributesValue;
        }

        #endregion

        #region IGetRowsCells implementation

        /// <summary>
        /// Defers to WebFormHelper for the row and cell layout of this node.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        #endregion

        /// <summary>
        /// Generates the search form combining different sub section forms
        /// </summary>		
        /// <param name="webFormPart">WebFormPart</param>
        /// <param name="sb">StringBuilder</param>
        private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
        {
            // Produces nested sections: an outer one, a header holding the title text block, and a
            // body holding the FilterContainerTable with the filter attributes in its first cell.
            var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
            sb.Append(WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            sb.Append(WebForm.BeginTable("", "FilterContainerTable"));
            // Opens a row and cell that stay open until the common "</TD></TR>" below, whichever
            // search-button branch runs.
            sb.Append("<TR><TD>");
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");
            if (ShouldGenerateSearchButton())
            {
                string button = GenerateSearchButtonWebForm(eventName, settings);
                // With "Right" the button gets its own cell in the same row:
                // <TR><TD>attributes</TD><TD class="SearchButtonCell">button</TD></TR>. With any
                // other value, the row is closed and the button goes in a new row below.
                if (settings.SearchButtonLayout == "Right")
                {
                    sb.Append("</TD><TD class=\"SearchButtonCell\">");
                    sb.Append(button);
                }
                else
                {
                    sb.Append("</TD></TR>");
                    sb.Append("<TR><TD class=\"SearchButtonCell\">");
                    sb.Append(button);
                }
            }
            // Closes whichever cell and row is open at this point: the attributes cell when no
            // button is generated, otherwise the button cell.
            sb.Append("</TD></TR>");
            sb.Append(WebForm.EndTable());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            // The two EndSection calls match the body section opened at 274 and the outer section
            // opened at 270.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
        }

        /// <summary>
        /// Both arguments are typed as object and cast here; settings must be a
        /// WebPanelDesignerSettings and eventName a string, or the casts throw.
        /// </summary>
        private static string GenerateSearchButtonWebForm(object eventName, object settings)
        {
            string button;
            // A configured SearchButtonImage gives an image control; otherwise a plain button
            // labelled with settings.Search is produced.
            if (((WebPanelDesignerSettings)settings).SearchButtonImage != null)
            {
                var attribs = new Dictionary<string, object>();
                // The alt attribute is added only for a non-empty tooltip, while the tooltip
                // itself is always passed as its own argument.
                if (!string.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
                    attribs.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
                button = WebForm.Image(
                    "",
                    ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(),
                    ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(),
                    (string)eventName,
                    ((WebPanelDesignerSettings)settings).SearchButtonTooltip,
                    attribs);
            }
            else
            {
                button = WebForm.Button(
                    "",
                    ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(),
                    ((WebPanelDesignerSettings)settings).Search,
                    (string)eventName);
            }

            return button;
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            var sb = new StringBuilder();
            BaseGridNode grid = Parent as BaseGridNode;
            // When the grid does not generate a grid search, an empty event name is passed, so the
            // classic search button is emitted with no event bound.
            if (grid.ShouldGenerateGridSearch())
                GenerateFiltersWebForm(grid.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
            else
                GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
            return sb.ToString();
        }

        /// <summary>
        /// Emits each child variable's hidden markup inside one section; children that are not
        /// VariableNode are skipped.
        /// </summary>
        internal string GetHiddenWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            // Uses GetChildrenByType, unlike the ".//Variable" selection used by the
            // initialization code.
            foreach (VariableNode variable in GetChildrenByType<VariableNode>())
            {
                sb.Append(variable.GetHiddenWebForm());
            }
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            return sb.ToString();
        }

        #region IAbstractWebFormGenerator Members

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            WebFormNode webForm = FormDesignerPart.RootElement as WebFormNode;
            StringBuilder sb = new StringBuilder();

            // The outer responsive table uses the search button's responsive sizes, so the split
            // between the filter cell and the button cell follows that setting.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            string filterContainerTable = GetControlNameFromId("FilterContainerTable");
            // The container table name is registered in the root form's NonDeletableTables before
            // the filter attributes are placed in it.
            webForm.NonDeletableTables.Add(filterContainerTable);
            WebFormHelper.GenerateResponsiveAttributesInFormSection(filterContainerTable, ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            // Mirrors the classic layout: "Right" adds a second cell in the same row, and any
            // other layout closes the row and opens a new one for the button.
            if (ShouldGenerateSearchButton())
            {
                string searchButtonAbstractForm = GenerateSearchButtonAbstractForm(settings);
                if (settings.SearchButtonLayout == "Right")
                {
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                    sb.Append(searchButtonAbstractForm);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                }
                else
                {
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                    sb.Append(searchButtonAbstractForm);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                }
            }

            // Closes the row that is still open: the only row, or the button row when the button
            // was placed below.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
            return sb.ToString();
        }

        /// <summary>
        /// Builds the responsive search button bound to the grid's GridSearch event. Unlike
        /// GetWebForm, it does not check ShouldGenerateGridSearch first. The control name comes
        /// from the SearchButtonControl id.
        /// </summary>
        private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
        {
            string button;
            string eventName = (Parent as BaseGridNode).GetEventNameFromId("GridSearch");
            if (settings.SearchButtonImage != null)
            {
                var attribs = new Dictionary<string, object>();
                // The image form carries the event as an eventGX attribute and always sets title,
                // adding alt only when the tooltip is not empty.
                attribs.Add("eventGX", eventName);
                attribs.Add("title", settings.SearchButtonTooltip);
                if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
                    attribs.Add("alt", settings.SearchButtonTooltip);

                button = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(
                    GetControlNameFromId("SearchButtonControl"),
                    settings.SearchButtonClass.ToString(),
                    settings.SearchButtonImage.ToString(),
                    attribs);
            }
            else
                button = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(
                    GetControlNameFromId("SearchButtonControl"),
                    settings.SearchButtonClass.ToString(),
                    settings.Search,
                    eventName);

            return button;
        }

        #endregion

        #region Initialization code

        internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
        {
            // An AdvancedFilters child, when present, writes the before-change initialization
            // itself and the per-variable code is skipped. Without it, each Variable node appends
            // its own filter initialization.
            AdvancedFilters filters = GetChildByType<AdvancedFilters>();
            if (filters != null)
            {
                filters.AppendBeforeFilterValueChangeInitializationCode(sbStart);
            }
            else
            {
                foreach (VariableNode variable in SelectElements(".//Variable"))
                {
                    variable.AppendFilterInitializationCode(sbStart);
                }
            }
        }

        internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
        {
            // The AdvancedFilters code goes first; the per-variable code below runs whether or not
            // that child exists.
            var filters = GetChildByType<AdvancedFilters>();
            if (filters != null)
                filters.AppendAfterFilterValueChangeInitializationCode(sbStart);

            // Computed once before the loop, because it depends only on the parent grid.
            bool containsPreviousColumns = GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();

            foreach (VariableNode variable in SelectElements(".//Variable"))
            {
                variable.AppendMultipleFiltersStartCode(sbStart);

                if (containsPreviousColumns)
                {
                    // Runs after the multiple-filter start code for the same variable, so each
                    // variable's two fragments stay together in sbStart.
                    variable.AppendPreviousValueFilterAssignment(sbStart);
                }
            }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Joins the parenthesized active-filter conditions of every variable that filters the
        /// given column. Two filters with conditions A and B give "(A) or (B)", one gives "(A)",
        /// and none gives an empty string.
        /// </summary>
        internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
        {
            return string.Join(" or ", GetColumnFiltersForColumn(item).Select(v =>
                "(" + v.GetIsActiveFilterCondition() + ")"));
        }

        internal bool ContainsColumnFilters()
        {
            // Counts any variable whose effective display-in value is Column, with no visibility
            // test, unlike HasVisibleDetailedFilters.
            return GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
        }

        /// <summary>
        /// Each check below can end the decision. The Classic generator or a disabled property
        /// gives false, and a layout with global support gives true. Otherwise the answer depends
        /// on the layout kind from GetFiltersLayout; for example, OnlyGeneric uses
        /// SupportsCleanFiltersActionOnlyGeneric.
        /// </summary>
        internal bool ShouldGenerateCleanFilterAction()
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic)
                return false;

            if (!IncludeCleanFiltersAction)
                return false;

            LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, Model);
            if (layoutObject.SupportsCleanFiltersActionGlobal)
                return true;

            switch (GetFiltersLayout())
            {
                case FilterLayoutEnum.None:
                    return false;

                case FilterLayoutEnum.Combined:
                    return layoutObject.SupportsCleanFiltersActionCombined;

                case FilterLayoutEnum.OnlyDetailed:
                    return layoutObject.SupportsCleanFiltersActionOnlyDetailed;

                case FilterLayoutEnum.OnlyGeneric:
                    return layoutObject.SupportsCleanFiltersActionOnlyGeneric;

                case FilterLayoutEnum.OnlyOffSection:
                    return layoutObject.SupportsCleanFiltersActionOnlyOffSection;
            }

            // Reached for any FilterLayoutEnum value not listed in the switch.
            return false;
        }

        public bool ShouldGenerateSearchButton()
        {
            // The button is left out only when HideSearchButton is set and the form refreshes
            // automatically; either condition alone keeps it.
            return !FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().HideSearchButton ||
                !(FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh();
        }

        private bool LayoutSupportsGenericFilters()
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.SELDAZODesignLayout)
                return false;

            // A grid without a responsive layout object, or a key that gives no cached layout,
            // makes generic filters unsupported.
            var layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, Model);

            return layoutObject != null && layoutObject.SupportsGenericFilters;
        }

        public bool LayoutSupportsCleanFiltersAction()
        {
            // Requires the SELDAZODesignLayout generator and at least one entry in the layout
            // object's CleanActionControlList.
            return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SELDAZODesignLayout &&
                LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, Model).CleanActionControlList.Any();
        }

        internal bool ShouldIncludeGenericFilter()
        {
            return IncludeGenericFilter && LayoutSupportsGenericFilters();
        }

        /// <summary>
        /// Generic filters combined with visible detailed filters give Combined, and generic alone
        /// gives OnlyGeneric. Without generic filters, visible detailed filters give OnlyDetailed,
        /// and column-only filters give OnlyOffSection. For example, no generic filter, no visible
        /// Detailed variable and one Column variable give OnlyOffSection.
        /// </summary>
        public FilterLayoutEnum GetFiltersLayout()
        {
            if (ShouldIncludeGenericFilter())
            {
                if (HasVisibleDetailedFilters())
                {
                    return FilterLayoutEnum.Combined;
                }
                else
                {
                    return FilterLayoutEnum.OnlyGeneric;
                }
            }
            else if (HasVisibleDetailedFilters())
            {
                return FilterLayoutEnum.OnlyDetailed;
            }
            else if (ContainsColumnFilters())
            {
                return FilterLayoutEnum.OnlyOffSection;
            }

            return FilterLayoutEnum.None;
        }

        internal bool HasVisibleFilterVariables()
        {
            // A variable counts if it is visible or shown in a column, so hidden column filters
            // are included.
            return SelectElements(".//Variable").Any(v => (v as VariableNode).Visible ||
                (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
        }

        internal bool HasVisibleDetailedFilters()
        {
            // Both conditions are required: the variable must be visible and its effective
            // display-in value must be Detailed.
            return SelectElements(".//Variable").Any(v => (v as VariableNode).Visible &&
                (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Detailed);
        }

        internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
        {
            return GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
        }

        #endregion

        #region ICompletionInformationNode Members

        public override int GetHelpPageId()
        {
            return 20000;
        }

        #endregion
    }
}
