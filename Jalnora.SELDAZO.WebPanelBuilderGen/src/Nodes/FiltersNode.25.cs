/*
 * Models the filters section that sits under a grid in a web panel designer. It keeps the
 * section's settings in the node property bag, resolves their defaults and visibility, and emits
 * the section's markup, start and refresh event code, and search variable definitions. Nearly
 * every generic filter decision passes through ShouldIncludeGenericFilter. That check needs the
 * IncludeGenericFilter flag and a StandardGenexusProperties form whose cached layout object
 * supports generic filters. The parent is read as a BaseGridNode for event names, variable names
 * and the layout key, while descendant Variable nodes supply the individual filters. Classic
 * markup comes from GetWebForm and responsive markup from GetAbstractWebForm, and both place the
 * search button according to the SearchButtonLayout setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using LanviRa.Utils;
using System.ComponentModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Reactive;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.StandardGrid;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region FiltersNode
    [ControlDef("SearchButtonControl", ControlType_Enum.HtmlTable, ControlVisibilityType_Enum.ExplicitRender, "SearchButtonControl_{InternalName}", true)]
    [ControlDef("FilterContainerTable", ControlType_Enum.HtmlTable, ControlVisibilityType_Enum.ExplicitRender, "FilterContainerTable_{InternalName}", true)]
    [ControlDef("MainFilterResponsiveTable", ControlType_Enum.HtmlTable, ControlVisibilityType_Enum.ExplicitRender, "MainFilterResponsiveTable_{InternalName}", true)]
    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(global::LanviRa.Resources.Icons), InternalNameVisible = false)]
    public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells, IVariablesGenerator, IVariablesDefinitionGenerator, IDynamicVariablesGenerator, IFiltersComponent
    {
        #region Public Properties

        #region Misc

        /// <summary>
        /// Values limits the choices to Left and Top. The default comes from the designer settings'
        /// FilterDescriptionLayout in GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition(Values = "{Left;Top}")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string DescriptionsLayout
        {
            get { return GetPropertyValue<string>("DescriptionsLayout"); }
            set { SetPropertyValue("DescriptionsLayout", value); }
        }

        #region Filter Summaries

        /// <summary>
        /// Only Procedure objects can be referenced, and None is allowed. The default is worked out
        /// in GetDefaultValue and depends on the general FilterSummaryRender setting, and
        /// IFiltersComponent.SummaryGenerator resolves this reference to a Procedure.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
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

        #endregion         

        #region Filter Actions

        /// <summary>
        /// Shown only when LayoutSupportsCleanFiltersAction holds. The stored flag is just one of
        /// the conditions ShouldGenerateCleanFilterAction checks before the action is generated.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("")]
        public bool IncludeCleanFiltersAction
        {
            get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
            set { SetPropertyValue("IncludeCleanFiltersAction", value); }
        }

        #endregion

        #region Generic Filter

        /// <summary>
        /// Setting this alone does not turn the generic filter on, because
        /// ShouldIncludeGenericFilter also needs the layout to support generic filters. The
        /// property itself is shown only when that support exists.
        /// </summary>
        [Category("Generic Filter")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("")]
        public bool IncludeGenericFilter
        {
            get { return GetPropertyValue<bool>("IncludeGenericFilter"); }
            set { SetPropertyValue("IncludeGenericFilter", value); }
        }

        /// <summary>
        /// NotNull is false, so the list may be unset. Its default is built by
        /// GetConditionAttributesDefaultValue from the visible, string-like columns of the parent
        /// grid.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition(NotNull = false)]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [Category("Generic Filter")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
        public AttributeReferenceList GenericFilterConditionAttributes
        {
            get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
            set { SetPropertyValue("GenericFilterConditionAttributes", value); }
        }

        /// <summary>
        /// The default resolver names GenericFilterConditionAttributes. GetDefaultValue builds the
        /// default condition from that attribute list and the grid's generic search variable name.
        /// </summary>
        [Category("Generic Filter")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        public ConditionType GenericFilterCondition
        {
            // The getter reads through ConditionType.GetConditionTypePropertyValue with the node's
            // Attributes instead of GetPropertyValue, while the setter writes the plain property.
            get { return ConditionType.GetConditionTypePropertyValue(Attributes, "GenericFilterCondition"); }
            set { SetPropertyValue("GenericFilterCondition", value); }
        }

        [Category("Generic Filter")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver((string)null)]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        public string GenericFilterInviteMessage
        {
            get { return GetPropertyValue<string>("GenericFilterInviteMessage"); }
            set { SetPropertyValue("GenericFilterInviteMessage", value); }
        }

        /// <summary>
        /// Its default comes from the DefaultValue attribute, not from GetDefaultValue, whose
        /// switch has no case for it.
        /// </summary>
        [Category("Generic Filter")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        public bool GenericFilterSaveState
        {
            get { return GetPropertyValue<bool>("GenericFilterSaveState"); }
            set { SetPropertyValue("GenericFilterSaveState", value); }
        }

        #endregion

        #region Layout

        /// <summary>
        /// The default comes from WebFormHelper's attributes-section sizes. Per IsVisibleProperty,
        /// the property is shown only with the StandardGenexusProperties generator.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        #endregion

        #endregion

        #region Visibility

        /// <summary>
        /// Answers the visibility resolvers named on the properties above. The four generic filter
        /// sub-properties follow ShouldIncludeGenericFilter, so they are hidden whenever the flag
        /// is off or the layout lacks generic filter support. A property name with no case throws a
        /// WebPanelDesignerException naming the property and the node path.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.StandardGenexusProperties;
                case "IncludeCleanFiltersAction":
                    return LayoutSupportsCleanFiltersAction();
                case "IncludeGenericFilter":
                    return LayoutSupportsGenericFilters();
                case "GenericFilterCondition":
                case "GenericFilterConditionAttributes":
                case "GenericFilterInviteMessage":
                case "GenericFilterSaveState":
                    return ShouldIncludeGenericFilter();
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }
        #endregion

        #region Defaults

        /// <summary>
        /// Returns true with value set for every handled property, except ResponsiveSizes, where
        /// the result is true only when WebFormHelper produced a non-null value. Unhandled names
        /// throw instead of returning false. Most defaults come from the form designer part's
        /// settings, but IncludeCleanFiltersAction reads the global general settings instance.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            switch (propertyName)
            {
                case "DescriptionsLayout":
                    value = settings.FilterDescriptionLayout;
                    break;
                case "SummaryGenerator":
                    value = null;
                    // With any summary render other than Text, the default is the procedure named
                    // SELDAZOGetTagCollectionForFilterValues. If the model has no such procedure,
                    // the value stays null.
                    if (SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(Model).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != FilterSummaryRender_Enum.Text)
                    {
                        Procedure proc = (Procedure)Procedure.Get(Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
                        if (proc != null)
                            value = new KBObjectReference(proc);
                    }
                    else
                        value = settings.DefaultSummaryGenerator;
                    break;
                case "SummaryEmptyStateMessage":
                    value = settings.SummaryEmptyStateMessage;
                    break;
                case "IncludeCleanFiltersAction":
                    value = SELDAZOGeneralSettings.Instance.GetPropertyValue<bool>("IncludeCleanFiltersAction");
                    break;
                case "IncludeGenericFilter":
                    value = settings.IncludeGenericFilter;
                    break;
                case "GenericFilterCondition":
                    // The condition is built from the current attribute list, so changing
                    // GenericFilterConditionAttributes also changes the default condition.
                    value = ConditionsHelper.GetDefaultConditionForStringSearch(
                        this.Model, Parent.GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
                    break;
                case "GenericFilterConditionAttributes":
                    value = GetConditionAttributesDefaultValue();
                    break;
                case "GenericFilterInviteMessage":
                    value = settings.GenericFilterInviteMessage;
                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    return value != null;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
            return true;
        }
        /// <summary>
        /// A grid column qualifies only when three things hold: its attribute reference resolves to
        /// an Attribute in the model, the column is visible, and the attribute passes the type test
        /// below. An unresolved reference yields false.
        /// </summary>
        public static bool AddAttributeToGenericFilter(IGridAttributeNode gridAttributeNode, KBModel model)
        {
            Attribute att = gridAttributeNode.Attribute.GetKBObject(model) as Attribute;
            if (att != null && gridAttributeNode.Visible && AddAttributeToGenericFilter(att))
                return true;
            return false;
        }
        /// <summary>
        /// Attributes whose idATTISFORMULA property is true are rejected first. Otherwise only
        /// VARCHAR, LONGVARCHAR, GUID and CHARACTER types qualify, so a numeric or date attribute,
        /// for example, returns false.
        /// </summary>
        public static bool AddAttributeToGenericFilter(Attribute att)
        {
            if (att.GetPropertyValue<bool>("idATTISFORMULA"))
                return false;
            return (att.Type == eDBType.VARCHAR) || (att.Type == eDBType.LONGVARCHAR) || (att.Type == eDBType.GUID) || (att.Type == eDBType.CHARACTER);
        }
        /// <summary>
        /// Builds the default generic search list in two passes over the parent grid. The first
        /// pass takes its visible qualifying attribute columns, and the second takes its visible
        /// variables that load from an attribute, each resolved to its BasedOn attribute. Entries
        /// stay unique by entity key, so an attribute reached both as a column and through a
        /// variable is listed once. If the parent is not a BaseGridNode, the list is empty.
        /// </summary>
        private AttributeReferenceList GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList attList = new AttributeReferenceList();
            BaseGridNode grid = Parent as BaseGridNode;
            if (grid != null)
            {
                foreach (IGridAttributeNode gridAtt in grid.GridAttributes.Where(att => { return AddAttributeToGenericFilter(att, grid.FormDesignerPart.Model); }))
                {
                    // Example: columns A (VARCHAR), A again and B (numeric) give just [A]. The
                    // second A fails this check, and B was filtered out by the Where above.
                    if (attList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                        attList.ReferencedAttributes.Add(gridAtt.Attribute);
                }
                foreach (IGridVariableNode var in grid.GridVariables.Where(v => { return v.ShouldLoadFromAttribute() && v.Visible; }))
                {
                    Attribute att;
                    att = var.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Attribute;
                    // The duplicate check compares BasedOn.ObjKey with the keys added by either
                    // pass, so a variable based on an attribute already taken from a column is
                    // skipped.
                    if (AddAttributeToGenericFilter(att) && attList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
                        attList.ReferencedAttributes.Add(new KBObjectReference(att));
                }
            }
            
            return attList;
        }
        #endregion

        #region Control Extensions

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        #endregion
        #region Web Forms

        /// <summary>
        /// Writes the classic form: an outer section holding a header section with the Filters
        /// title text block, followed by a body section with FilterContainerTable. The table starts
        /// with one row whose first cell carries the filter attributes. When the search button is
        /// generated, it goes in a second cell of that row for the Right layout, or in a new row
        /// otherwise. The closing row and table tags at the end close whichever row is open, and
        /// the two EndSection calls close the body and then the outer section.
        /// </summary>
        private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
            sb.Append(WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            sb.Append(WebForm.BeginTable("", "FilterContainerTable"));

            sb.Append("<TR><TD>");
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

            if (ShouldGenerateSearchButton())
            {
                string responsiveForSearchButton = (string)GenerateSearchButtonWebForm(eventName, settings);

                // Any layout value other than Right, including null, puts the button on its own
                // row.
                if (settings.SearchButtonLayout == "Right")
                {
                    sb.Append("</TD><TD class=\"SearchButtonCell\">");
                    sb.Append(responsiveForSearchButton);
                }
                else
                {
                    sb.Append("</TD></TR>");
                    sb.Append("<TR><TD class=\"SearchButtonCell\">");
                    sb.Append(responsiveForSearchButton);
                }
            }

            sb.Append("</TD></TR>");
            sb.Append(WebForm.EndTable());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
        }

        /// <summary>
        /// Uses an image control when SearchButtonImage is set, and otherwise a text button
        /// captioned with settings.Search; both carry the given event name. The alt entry is added
        /// only for a non-empty tooltip, while the tooltip itself is still passed as its own
        /// argument. Both parameters are typed object and cast back, so callers must pass a string
        /// and a WebPanelDesignerSettings.
        /// </summary>
        private static string GenerateSearchButtonWebForm(object eventName, object settings)
        {
            string search;

            if (((WebPanelDesignerSettings)settings).SearchButtonImage != null)
            {
                var dict = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty((string)((WebPanelDesignerSettings)settings).SearchButtonTooltip))
                {
                    dict.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
                }
                search = (string)WebForm.Image(
                    "",
                    ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(),
                    ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(),
                    (string)eventName,
                    (string)((WebPanelDesignerSettings)settings).SearchButtonTooltip,
                    dict);

            }
            else
            {
                search = (string)WebForm.Button(
                    "",
                    ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(),
                    ((WebPanelDesignerSettings)settings).Search,
                    (string)eventName
                );
            }
            return search;
        }

        /// <summary>
        /// The search button is wired to the grid's GridSearch event only when the grid generates
        /// grid search. Otherwise the same markup is produced with an empty event name.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            BaseGridNode grid = Parent as BaseGridNode;
            if (grid.ShouldGenerateGridSearch())
            {
                GenerateFiltersWebForm(grid.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
            }
            else
                GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
            return sb.ToString();
        }

        /// <summary>
        /// Wraps the hidden markup of each child in one section. The foreach casts every child to
        /// VariableNode, so it expects all children to be of that type.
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
        #endregion

        #region Abstract Forms

        /// <summary>
        /// Builds the responsive form as one responsive table sized by SearchButtonResponsiveSizes.
        /// Its first cell holds the filter attributes, laid out with this node's ResponsiveSizes.
        /// The FilterContainerTable name is registered in the form's NonDeletableTables before the
        /// attributes are generated into it.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            var webForm = FormDesignerPart.RootElement as WebFormNode;
            StringBuilder sb = new StringBuilder();

            sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, this.GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            string filterContainerTableId = this.GetControlNameFromId("FilterContainerTable");
            webForm.NonDeletableTables.Add(filterContainerTableId);

            WebFormHelper.GenerateResponsiveAttributesInFormSection(filterContainerTableId, this.ResponsiveSizes, this, ref sb, webFormPart);

            sb.Append(WebLayoutHelper.EndTableCell());
            if (ShouldGenerateSearchButton())
            {
                string searchButtonTable = GenerateSearchButtonAbstractForm(settings);
                // For Right, the button cell follows the attributes cell in the same row. Any
                // other layout ends that row and opens a new one, and the final EndTableRow closes
                // whichever row is open.
                if (settings.SearchButtonLayout != "Right")
                {
                    sb.Append(WebLayoutHelper.EndTableRow());
                    sb.Append(WebLayoutHelper.BeginTableRow());
                }
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(searchButtonTable);
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            return sb.ToString();
        }

        /// <summary>
        /// Always uses the parent grid's GridSearch event, whereas the classic path can pass an
        /// empty event. The image variant carries the event in an eventGX attribute and always sets
        /// title, adding alt only for a non-empty tooltip. The text variant passes the event
        /// directly, and both variants get the SearchButtonControl name.
        /// </summary>
        private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
        {
            string eventName = (this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");

            if (settings.SearchButtonImage != null)
            {
                Dictionary<string, object> attributes = new Dictionary<string, object>();
                attributes.Add("eventGX", eventName);
                attributes.Add("title", settings.SearchButtonTooltip);
                if (!String.IsNullOrEmpty(settings.SearchButtonTooltip))
                {
                    attributes.Add("alt", settings.SearchButtonTooltip);
                }
                string search = WebLayoutHelper.Image(this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(),
                                                settings.SearchButtonImage.ToString(),
                                                attributes);
                return search;
            }
            else
            {
                string search = WebLayoutHelper.Button(this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(),
                                                settings.Search, eventName);
                return search;
            }
        }
        #endregion

        #region Style Generation

        /// <summary>
        /// Selects every descendant Variable element, so nested filters, such as those grouped
        /// under advanced filters, get initialization code too.
        /// </summary>
        internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
        {
            foreach (VariableNode variable in SelectElements(".//Variable"))
            {
                variable.AppendFilterInitializationCode(sbStart);
            }
        }
        /// <summary>
        /// Membership is checked against all descendant Variable elements, not just direct
        /// children.
        /// </summary>
        public bool ContainsFilter(VariableNode var)
        {
            return SelectElements(".//Variable").Contains(var);
        }
        /// <summary>
        /// Whether previous-value code is emitted is decided once, from the parent grid. The
        /// generic filter assignment is written before the per-variable code. For each variable,
        /// the multiple-filter start code comes before its previous-value assignment.
        /// </summary>
        internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
        {
            BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
            bool generatePreviousValues = parentGrid.ShouldGeneratePreviousValueFilters();

            if (this.ShouldIncludeGenericFilter() && generatePreviousValues)
            {
                parentGrid.AppendPreviousValueGenericFilterAssignment(sbStart);
            }

            foreach (VariableNode variable in SelectElements<VariableNode>(".//Variable"))
            {
                variable.AppendMultipleFiltersStartCode(sbStart);
                if (generatePreviousValues)
                    variable.AppendPreviousValueFilterAssignment(sbStart);
            }
        }
        /// <summary>
        /// The grid refresh event needs only the string search domain collections refreshed.
        /// </summary>
        internal void AppendGridRefreshEventInitializationCode(StringBuilder sb)
        {
            AppendStringSearchDomainUpdateCode(sb);
        }

        /// <summary>
        /// When the generic filter is included, emits domain collection initialization for the
        /// generic search variable first. It then does the same for each String-type filter
        /// variable, using that variable's own condition attributes. Variables of other filter
        /// types get nothing.
        /// </summary>
        internal void AppendStringSearchDomainUpdateCode(StringBuilder sb)
        {
            if (ShouldIncludeGenericFilter())
            {
                var parent = GetParent<BaseGridNode>();
                ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(
                    sb, Model, parent.GetVariableNameFromId("LanviRaGenericSearchField"),
                    GenericFilterConditionAttributes);
            }

            IEnumerable<VariableNode> variables = SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.String);
            foreach (VariableNode variable in variables)
            {
                ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(
                    sb, Model, variable.GetVariableNameFromId("Variable"),
                    variable.ConditionAttributes
                    );
            }
        }

        internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
        {
            return GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Joins each matching filter's active condition, in parentheses, with or: two filters with
        /// conditions C1 and C2 give "(C1) or (C2)". With no matching filters, string.Join returns
        /// an empty string.
        /// </summary>
        internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
        {
            return string.Join(" or ", GetColumnFiltersForColumn(item).Select(var => "(" + var.GetIsActiveFilterCondition() + ")"));
        }

        /// <summary>
        /// Return true if there is any column filter for a grid column.
        /// </summary>
        internal bool ContainsColumnFilters()
        {
            return GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.DescriptionsColumn);
        }

        /// <summary>
        /// Checks run in order, and any of three rules the action out: the Classic generator, a
        /// cleared IncludeCleanFiltersAction, or a missing layout object. A layout that supports
        /// the action globally allows it whatever the filters layout. Otherwise the answer is the
        /// layout's flag for the current filters layout, and None always means false.
        /// </summary>
        internal bool ShouldGenerateCleanFilterAction()
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic)
                return false;
            if (!IncludeCleanFiltersAction)
                return false;

            LayoutObject layout = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, Model);
            if (layout == null)
                return false;
            if (layout.SupportsCleanFiltersActionGlobal)
                return true;

            switch (GetFiltersLayout())
            {
                case FilterLayoutEnum.None:
                    return false;
                case FilterLayoutEnum.OnlyGeneric:
                    return layout.SupportsCleanFiltersActionOnlyGeneric;
                case FilterLayoutEnum.OnlyDetailed:
                    return layout.SupportsCleanFiltersActionOnlyDetailed;
                case FilterLayoutEnum.Combined:
                    return layout.SupportsCleanFiltersActionCombined;
                case FilterLayoutEnum.OnlyOffSection:
                    return layout.SupportsCleanFiltersActionOnlyOffSection;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Return true if the search button should be generated. It won't be generated only if the
        /// form supports automatic refresh and HideSearchButton = true
        /// </summary>
        public bool ShouldGenerateSearchButton()
        {
            WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;

            // Example: HideSearchButton true on a form with automatic refresh gives false, but
            // HideSearchButton true without automatic refresh still gives true.
            return !this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().HideSearchButton || !webForm.HasAutomaticRefresh();
        }

        /// <summary>
        /// Generic filters need the StandardGenexusProperties generator and a layout object that
        /// reports SupportsGenericFilters. The layout object is found in the cache by the parent
        /// grid's ResponsiveLayoutObject key, and a missing layout gives false.
        /// </summary>
        private bool LayoutSupportsGenericFilters()
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.StandardGenexusProperties)
                return false;
            LayoutObject layout = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, Model);
            return layout != null && layout.SupportsGenericFilters;
        }

        /// <summary>
        /// Support here means the layout object lists at least one clean action control. A missing
        /// layout object falls through the null-conditional chain to false.
        /// </summary>
        public bool LayoutSupportsCleanFiltersAction()
        {
            return
                (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.StandardGenexusProperties
                && (LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, Model)?.CleanActionControlList.Any() ?? false);
        }

        internal bool ShouldIncludeGenericFilter()
        {
            return IncludeGenericFilter && LayoutSupportsGenericFilters();
        }

        /// <summary>
        /// Get the filter collection layout
        /// </summary>
        public FilterLayoutEnum GetFiltersLayout()
        {
            // Checks run from the richest layout to the poorest: generic plus visible detailed
            // filters is Combined, generic alone is OnlyGeneric, detailed alone is OnlyDetailed,
            // and descriptions-column filters alone are OnlyOffSection. Example: with the generic
            // filter off, no visible FiltersSection variables and one variable shown in
            // DescriptionsColumn, the result is OnlyOffSection.
            if (ShouldIncludeGenericFilter() && HasVisibleDetailedFilters())
            {
                return FilterLayoutEnum.Combined;
            }
            if (ShouldIncludeGenericFilter())
            {
                return FilterLayoutEnum.OnlyGeneric;
            }
            if (HasVisibleDetailedFilters())
            {
                return FilterLayoutEnum.OnlyDetailed;
            }
            if (ContainsColumnFilters())
            {
                return FilterLayoutEnum.OnlyOffSection;
            }
            return FilterLayoutEnum.None;
        }

        internal bool HasVisibleFilterVariables()
        {
            // A variable counts when it is visible, or when it is shown in the descriptions column
            // even if not visible.
            return SelectElements(".//Variable").Any(v => (v as VariableNode).Visible || (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.DescriptionsColumn);
        }

        internal bool HasVisibleDetailedFilters()
        {
            // Both conditions must hold, so a visible variable shown in the descriptions column is
            // not a detailed filter.
            return SelectElements(".//Variable").Any(v => (v as VariableNode).Visible && (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.FiltersSection);
        }
        #endregion
        #endregion
        #region IFiltersComponent Implementation

        Procedure IFiltersComponent.SummaryGenerator
        {
            // Resolves the stored reference against the model. An unset reference, or one that
            // does not resolve to a Procedure, gives null.
            get { return this.SummaryGenerator?.GetKBObject(this.Model) as Procedure; }
        }

        string IFiltersComponent.GenericFilterVariableName
        {
            // Uses the same LanviRaGenericSearchField id as the default condition and the search
            // variables, so all of them name one variable.
            get { return (Parent as BaseGridNode).GetVariableNameFromId("LanviRaGenericSearchField"); }
        }

        bool IFiltersComponent.IncludeGenericFilter
        {
            get { return ShouldIncludeGenericFilter(); }
        }

        IEnumerable<IFilterAttribute> IFiltersComponent.FilterAttributes
        {
            // Filters inside an AdvancedFilters node are excluded here and reported separately
            // through AdvancedFilterAttributes.
            get { return GetNodesByType<VariableNode>().Where(f => !f.IsInsideParentType<AdvancedFilters>()); }
        }

        IEnumerable<IFilterAttribute> IFiltersComponent.AdvancedFilterAttributes
        {
            // Without an AdvancedFilters child, this is an empty sequence and the optional count
            // below is zero.
            get { return GetChildByType<AdvancedFilters>()?.GetNodesByType<VariableNode>() ?? Enumerable.Empty<VariableNode>(); }
        }

        int IFiltersComponent.OptionalAdvancedFilterAttributesCount
        {
            get { return GetChildByType<AdvancedFilters>()?.GetOptionalFilterCount() ?? 0; }
        }

        AttributeReferenceList IFiltersComponent.GenericFilterConditionAttributes => this.GenericFilterConditionAttributes;

        IEnumerable<IFilterAttribute> IFiltersComponent.GetColumnFiltersForColumn(IStandardGridDataColumn iGridItem)
        {
            return GetColumnFiltersForColumn(iGridItem as IGridItem);
        }

        string IFiltersComponent.GetContainsActiveFilterConditionForColumn(IStandardGridDataColumn iGridItem)
        {
            return GetContainsActiveFilterConditionForColumn(iGridItem as IGridItem);
        }

        #endregion
        #region Variables and Variable Definition Generator

        /// <summary>
        /// Contributes no form variables. The search variables come from the parameterless
        /// overload.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            return Enumerable.Empty<FormVariable>();
        }

        /// <summary>
        /// A lazy iterator, so nothing is evaluated until the result is enumerated. Generic search
        /// variables come first, followed by those of each String-type filter variable.
        /// GetDynamicVariables walks the same sources in the same order, so the two methods must
        /// change together.
        /// </summary>
        public IEnumerable<VariableDefinition> GetVariables()
        {
            if (ShouldIncludeGenericFilter())
            {
                foreach (VariableDefinition domainStringSearchName in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(
                    Model, GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes))
                {
                    yield return domainStringSearchName;
                }
            }

            var filterVars = SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.String);
            foreach (VariableDefinition multiFilterDomainStringSearchName in filterVars.SelectMany(v => ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
            {
                yield return multiFilterDomainStringSearchName;
            }
        }

        #endregion
        #region Dynamic Variables Generator

        /// <summary>
        /// Eager counterpart of GetVariables that reduces each definition to its NameNoAmp name and
        /// returns them in the same order.
        /// </summary>
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            List<VariableDefAttribute> dynamicVariables = new List<VariableDefAttribute>();
            if (ShouldIncludeGenericFilter())
            {
                foreach (VariableDefinition domainStringSearchName in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes))
                {
                    dynamicVariables.Add(new VariableDefAttribute(domainStringSearchName.NameNoAmp));
                }
            }

            var filterVars = SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.String);
            foreach (VariableDefinition multiFilterDomainStringSearchName in filterVars.SelectMany(v => ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
            {
                dynamicVariables.Add(new VariableDefAttribute(multiFilterDomainStringSearchName.NameNoAmp));
            }
            return dynamicVariables;
        }
        #endregion

        #region Overrides
        public override int GetHelpPageId()
        {
            return 20000;
        }
        #endregion
    }
    #endregion
}
