/*
 * Models the filters area of a grid in a web panel designer: property values live in the node's
 * property bag, GetDefaultValue supplies defaults from designer settings, and IsVisibleProperty
 * decides which properties show, both keyed by property-name strings. From its child VariableNode
 * filters and its parent BaseGridNode it emits form markup as an HTML table (GetWebForm), as a
 * responsive abstract form (GetAbstractWebForm) or as hidden markup. It also appends start and
 * refresh event code to caller-supplied StringBuilders and yields the variable definitions the
 * generic search and string-search filters need. ShouldIncludeGenericFilter gates much of this by
 * combining the user flag with the layout object of the parent grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Each control name is built from the node's internal name. The ids declared here are the ones
    /// passed to GetControlNameFromId in the abstract form generation below.
    /// </summary>
    [ControlDefAttribute("SearchButtonControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "SearchButtonControl_{InternalName}", true)]
    [ControlDefAttribute("FilterContainerTable", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "FilterContainerTable_{InternalName}", true)]
    [ControlDefAttribute("MainFilterResponsiveTable", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "MainFilterResponsiveTable_{InternalName}", true)]
    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, Common.IFiltersComponent, IGetRowsCells, IVariablesGenerator, IVariablesDefinitionGenerator, IDynamicVariablesGenerator
    {

        #region Properties
        /// <summary>
        /// Restricted by the Values list to Left or Top. The default comes from the
        /// FilterDescriptionLayout designer setting through GetDefaultValue.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition(Values = "{Left;Top}")]
        public string DescriptionsLayout
        {
            get { return GetPropertyValue<string>("DescriptionsLayout"); }
            set { SetPropertyValue("DescriptionsLayout", value); }
        }

        /// <summary>
        /// Optional reference to a Procedure, where none is allowed. The IFiltersComponent accessor
        /// below resolves it to a Procedure, or to null.
        /// </summary>
        [NodePropertyDefinition(), BaseDesignerNodeDefaultValueResolver("")]
        [Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
        public KBObjectReference SummaryGenerator
        {
            get { return GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
            set { SetPropertyValue("SummaryGenerator", value); }
        }

        /// <summary>
        /// The default is the SummaryEmptyStateMessage designer setting.
        /// </summary>
        [NodePropertyDefinition(), BaseDesignerNodeDefaultValueResolver("")]
        public string SummaryEmptyStateMessage
        {
            get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); }
            set { SetPropertyValue("SummaryEmptyStateMessage", value); }
        }

        /// <summary>
        /// Shown only when LayoutSupportsCleanFiltersAction holds. The flag alone does not produce
        /// the action: ShouldGenerateCleanFilterAction also checks the generator and the layout
        /// object.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public bool IncludeCleanFiltersAction
        {
            get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
            set { SetPropertyValue("IncludeCleanFiltersAction", value); }
        }

        #region Generic Filter

        /// <summary>
        /// This is only the user's request. The generic filter takes effect only when
        /// ShouldIncludeGenericFilter also finds layout support. The property is visible only when
        /// the layout supports generic filters.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("")]
        [Category("Generic Filter")]
        public bool IncludeGenericFilter
        {
            get { return GetPropertyValue<bool>("IncludeGenericFilter"); }
            set { SetPropertyValue("IncludeGenericFilter", value); }
        }

        /// <summary>
        /// The default is built by GetConditionAttributesDefaultValue from the eligible visible
        /// attributes and variables of the parent grid.
        /// </summary>
        [NodePropertyDefinition(NotNull = false)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [Category("Generic Filter")]
        [Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone=true, AllowMissingObject=false)]
        public AttributeReferenceList GenericFilterConditionAttributes
        {
            get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
            set { SetPropertyValue("GenericFilterConditionAttributes", value); }
        }

        /// <summary>
        /// The getter reads through ConditionType.GetConditionTypePropertyValue on the Attributes
        /// bag rather than GetPropertyValue. The default is derived from the generic search
        /// variable name and the current GenericFilterConditionAttributes list.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [Category("Generic Filter")]
        [BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
        public ConditionType GenericFilterCondition
        {
            get { return ConditionType.GetConditionTypePropertyValue(Attributes, "GenericFilterCondition"); }
            set { SetPropertyValue("GenericFilterCondition", value); }
        }

        /// <summary>
        /// The default is the GenericFilterInviteMessage designer setting.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [BaseDesignerNodeDefaultValueResolver(null)]
        [Category("Generic Filter")]
        public string GenericFilterInviteMessage
        {
            get { return GetPropertyValue<string>("GenericFilterInviteMessage"); }
            set { SetPropertyValue("GenericFilterInviteMessage", value); }
        }

        /// <summary>
        /// The default comes from the DefaultValue attribute. This property has no case in
        /// GetDefaultValue, and it is shown only when the generic filter is included.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [Category("Generic Filter")]
        [DefaultValue(true)]
        public bool GenericFilterSaveState
        {
            get { return GetPropertyValue<bool>("GenericFilterSaveState"); }
            set { SetPropertyValue("GenericFilterSaveState", value); }
        }

        #endregion


        /// <summary>
        /// Shown only when the root form uses the Default web form generator. GetAbstractWebForm
        /// passes these sizes on when laying out the filter fields.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        #endregion INodePropertiesProvider Members

        #region Node Properties Providers

        /// <summary>
        /// Dispatches on the property name. Any name without a case throws
        /// WebPanelDesignerException, so every property given a visible resolver needs a case here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "IncludeGenericFilter":
                    return LayoutSupportsGenericFilters();

                case "ResponsiveSizes":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default;

                case "GenericFilterInviteMessage":
                case "GenericFilterConditionAttributes":
                case "GenericFilterCondition":
                case "GenericFilterSaveState":
                    // All four generic filter detail properties follow the effective inclusion
                    // test, not just the IncludeGenericFilter flag.
                    return ShouldIncludeGenericFilter();

                case "IncludeCleanFiltersAction":
                    return LayoutSupportsCleanFiltersAction();

                default:
                    throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Returns true when value holds the default to use. The designer settings are read once
        /// before the switch, and an unlisted property name throws.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    // Returns false when the helper yields null, so the caller gets no default for
                    // ResponsiveSizes.
                    return value != null;

                case "DescriptionsLayout":
                    value = settings.FilterDescriptionLayout;
                    return true;

                case "SummaryGenerator":
                    {
                        // When the general FilterSummaryRender setting is not Default, a procedure
                        // is looked up by a fixed name in the model. If that lookup fails, value
                        // stays null but true is still returned, so the default becomes no
                        // reference.
                        if (SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(Model).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != FilterSummaryRender_Enum.Default)
                        {
                            KBObject summaryGenerator = Jalnora.Genexus.Common.Objects.Procedure.Get(Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
                            if (summaryGenerator != null)
                                value = new KBObjectReference(summaryGenerator);
                        }
                        else
                            value = settings.DefaultSummaryGenerator;
                        return true;
                    }

                case "SummaryEmptyStateMessage":
                    value = settings.SummaryEmptyStateMessage;
                    return true;

                case "IncludeGenericFilter":
                    value = settings.IncludeGenericFilter;
                    return true;

                case "GenericFilterConditionAttributes":
                    {
                        value = GetConditionAttributesDefaultValue();
                        return true;
                    }

                case "GenericFilterCondition":
                    // Requires the parent to be a BaseGridNode, because the direct cast throws
                    // otherwise. The result depends on the current
                    // GenericFilterConditionAttributes value.
                    value = ConditionsHelper.GetDefaultConditionForStringSearch(this.Model, ((BaseGridNode)this.Parent).GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes);
                    return true;

                case "GenericFilterInviteMessage":
                    value = settings.GenericFilterInviteMessage;
                    return true;

                case "IncludeCleanFiltersAction":
                    // Reads from the shared SELDAZOGeneralSettings.Instance, not from the
                    // model-specific general settings used for SummaryGenerator.
                    value = SELDAZOGeneralSettings.Instance.GetPropertyValue<bool>("IncludeCleanFiltersAction");
                    return true;

                default:
                    throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Hidden grid columns are never eligible. A reference that does not resolve to an
        /// Attribute also gives false.
        /// </summary>
        public static bool AddAttributeToGenericFilter(IGridAttributeNode gridAttributeNode, KBModel model)
        {
            if (gridAttributeNode.Visible)
            {
                Jalnora.Genexus.Common.Objects.Attribute att = gridAttributeNode.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;

                if (att != null)
                {
                    return FiltersNode.AddAttributeToGenericFilter(att);
                }
            }

            return false;
        }

        /// <summary>
        /// An attribute is eligible only when it is not a formula and its type is numeric,
        /// character, date or datetime. For example, a numeric stored attribute gives true, while
        /// the same type marked as a formula gives false.
        /// </summary>
        public static bool AddAttributeToGenericFilter(Jalnora.Genexus.Common.Objects.Attribute att)
        {
            if (!att.GetPropertyValue<bool>("idATTISFORMULA") && (att.Type == eDBType.NUMERIC || att.Type == eDBType.CHARACTER || att.Type == eDBType.DATE || att.Type == eDBType.DATETIME))
                return true;

            return false;
        }
        #endregion

        #region IFilteredSearchableControl

        /// <summary>
        /// Returns an empty list when the parent is not a BaseGridNode. Otherwise it first takes
        /// the grid's eligible visible attributes in grid order, then the base attributes of
        /// visible variables loaded from attributes.
        /// </summary>
        private AttributeReferenceList GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList list = new AttributeReferenceList();

            BaseGridNode grid;

            if ((grid = this.Parent as BaseGridNode) != null)
            {

                foreach (IGridAttributeNode gridAtt in grid.GridAttributes.Where(att => FiltersNode.AddAttributeToGenericFilter(att, grid.FormDesignerPart.Model)))
                {
                    // Deduplicates by EntityKey. For example, columns A, B and A again, all
                    // eligible, give the list [A, B].
                    if (list.ReferencedAttributes.All(w => w.EntityKey != gridAtt.Attribute.EntityKey))
                    {
                        list.ReferencedAttributes.Add((KBObjectReference)gridAtt.Attribute);
                    }
                }

                IEnumerable<IGridVariableNode> vars = grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible);

                foreach (IGridVariableNode @var in vars)
                {

                    // Visible variables loaded from an attribute add their base attribute too,
                    // again skipping keys already present; if the reference does not resolve, att
                    // is null and the variable is skipped.
                    Jalnora.Genexus.Common.Objects.Attribute att = @var.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

                    if (att != null && FiltersNode.AddAttributeToGenericFilter(att) && list.ReferencedAttributes.All(w => w.EntityKey != @var.BasedOn.ObjKey))
                        list.ReferencedAttributes.Add(new KBObjectReference(att));
                }

            }

            return list;
        }

        #endregion

        /// <summary>
        /// Delegates entirely to WebFormHelper, passing this node.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        #region IWebFormGenerator Members

        /// <summary>
        /// Builds nested markup: an outer section, a header section holding the title text block,
        /// then a section wrapping the FilterContainerTable table, whose first cell holds the
        /// filter fields. The closing calls at the end must mirror this opening order.
        /// </summary>
        private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
        {
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable("", "FilterContainerTable"));
            sb.Append("<TR><TD>");

            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

            if (this.ShouldGenerateSearchButton())
            {
                string generateSearchButton = GenerateSearchButtonWebForm(eventName, settings);

                // The comparison is exact. "Right" gives <TR><TD>fields</TD><TD
                // class="SearchButtonCell">button; any other value closes the row and opens a new
                // <TR><TD class="SearchButtonCell"> row for the button.
                if (settings.SearchButtonLayout == "Right")
                {
                    sb.Append("</TD><TD class=\"SearchButtonCell\">");
                }
                else
                {
                    sb.Append("</TD></TR>");
                    sb.Append("<TR><TD class=\"SearchButtonCell\">");
                }

                sb.Append(generateSearchButton);
            }

            // Closes whichever cell is still open: the fields cell when there is no button, or the
            // button cell.
            sb.Append("</TD></TR>");
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
        }


        /// <summary>
        /// Both parameters are typed object. settings is cast with as, and eventName is cast to
        /// string. With an image set it emits an image, adding alt only for a non-empty tooltip;
        /// without one it emits a button captioned by the Search setting.
        /// </summary>
        private static string GenerateSearchButtonWebForm(object eventName, object settings)
        {
            string retValue;
            WebPanelDesignerSettings actualSettings = (settings as WebPanelDesignerSettings);

            Dictionary<string, object> parameters = new Dictionary<string, object>();

            if (actualSettings.SearchButtonImage != null)
            {
                if (!string.IsNullOrEmpty(actualSettings.SearchButtonTooltip))
                    parameters.Add("alt", actualSettings.SearchButtonTooltip);

                retValue = Jalnora.Genexus.Common.Helpers.WebForm.Image("", actualSettings.SearchButtonClass.ToString(), actualSettings.SearchButtonImage.ToString(), (string)eventName, actualSettings.SearchButtonTooltip, parameters);

            }
            else
                retValue = Jalnora.Genexus.Common.Helpers.WebForm.Button("", actualSettings.SearchButtonClass.ToString(), actualSettings.Search, (string)eventName);

            return (retValue);
        }

        /// <summary>
        /// When the parent grid does not generate a grid search, an empty event name is passed, so
        /// the search button fires no grid event. Otherwise the grid's GridSearch event is used.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb;
            BaseGridNode parentGrid;

            sb = new StringBuilder();

            parentGrid = this.Parent as BaseGridNode;

            if (!parentGrid.ShouldGenerateGridSearch())
            {
                //show events. NO grid refresh events are needed
                GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
            }
            else
                GenerateFiltersWebForm((string)parentGrid.GetEventNameFromId("GridSearch"), ref sb, webFormPart);

            return sb.ToString();
        }

        /// <summary>
        /// Wraps the hidden markup of each direct VariableNode child in a single section.
        /// </summary>
        internal string GetHiddenWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

            // Only direct children of type VariableNode are emitted; children of other types are
            // skipped.
            foreach (VariableNode item in this.GetChildrenByType<VariableNode>())
            {
                sb.Append(item.GetHiddenWebForm());
            }

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            return sb.ToString();
        }

        #endregion

        #region IAbstractWebFormGenerator Members

        /// <summary>
        /// Builds a responsive table named from the MainFilterResponsiveTable control id and sized
        /// by the search button responsive sizes. Its first cell holds the filter fields, placed in
        /// FilterContainerTable, and that cell is closed before the optional button cell is added.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            WebFormNode parentWebForm = this.FormDesignerPart.RootElement as WebFormNode;

            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, (string)this.GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            string filterContainerTable = (string)this.GetControlNameFromId("FilterContainerTable");
            // The container table's control name is added to the NonDeletableTables collection of
            // the root form before the fields are generated into it.
            parentWebForm.NonDeletableTables.Add(filterContainerTable);

            WebFormHelper.GenerateResponsiveAttributesInFormSection(filterContainerTable, ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(WebLayoutHelper.EndTableCell());

            if (this.ShouldGenerateSearchButton())
            {
                string generateSearchButton = GenerateSearchButtonAbstractForm(settings);

                // "Right" puts the button cell in the same row. Any other value ends the fields
                // row and starts a new row for the button.
                if (settings.SearchButtonLayout == "Right")
                {
                    sb.Append(WebLayoutHelper.BeginTableCell());
                }
                else
                {
                    sb.Append(WebLayoutHelper.EndTableRow());
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                }

                sb.Append(generateSearchButton);
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());

            return sb.ToString();
        }

        /// <summary>
        /// Always binds the parent grid's GridSearch event, whereas GetWebForm may pass an empty
        /// event. The image variant always adds the eventGX and title parameters, and adds alt only
        /// when the tooltip is non-empty.
        /// </summary>
        private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
        {
            string actualReturnValue;

            string gridSearchEvent = (string)(this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");

            if (settings.SearchButtonImage != null)
            {
                Dictionary<string, object> actualParameters = new Dictionary<string, object>();

                actualParameters.Add("eventGX", gridSearchEvent);
                actualParameters.Add("title", settings.SearchButtonTooltip);

                if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
                    actualParameters.Add("alt", settings.SearchButtonTooltip);

                actualReturnValue = WebLayoutHelper.Image((string)this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), actualParameters);
            }
            else
                actualReturnValue = WebLayoutHelper.Button((string)this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, gridSearchEvent);

            return (actualReturnValue);
        }

        #endregion

        #region Filters specifics

        /// <summary>
        /// Each filter selected by the .//Variable path appends its own initialization code, in
        /// selection order. This differs from the GetChildrenByType lookups elsewhere in this
        /// class.
        /// </summary>
        internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
        {
            foreach (VariableNode item in this.SelectElements(".//Variable"))
            {
                item.AppendFilterInitializationCode(sbStart);
            }
        }

        /// <summary>
        /// Membership is tested against the same .//Variable selection used for event code
        /// generation.
        /// </summary>
        public bool ContainsFilter(VariableNode var)
        {
            return this.SelectElements(".//Variable").Contains(var);
        }

        /// <summary>
        /// The generic filter's previous-value assignment is appended first. Then each filter
        /// appends its multiple-filters start code, followed by its own previous-value assignment
        /// when the grid asks for previous-value filters; that grid check is evaluated once, before
        /// the loop.
        /// </summary>
        internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
        {
            BaseGridNode parentGrid = this.GetParent<BaseGridNode>();

            bool shouldGeneratePreviousValueFilters = (parentGrid as BaseGridNode).ShouldGeneratePreviousValueFilters();

            if (this.ShouldIncludeGenericFilter())
            {
                (parentGrid as BaseGridNode).AppendPreviousValueGenericFilterAssignment(sbStart);
            }

            foreach (VariableNode item in this.SelectElements<VariableNode>(".//Variable"))
            {
                item.AppendMultipleFiltersStartCode(sbStart);

                if (shouldGeneratePreviousValueFilters)
                    item.AppendPreviousValueFilterAssignment(sbStart);

            }
        }


        /// <summary>
        /// The refresh event needs only the string search domain update code.
        /// </summary>
        internal void AppendGridRefreshEventInitializationCode(StringBuilder sb)
        {
            AppendStringSearchDomainUpdateCode(sb);
        }

        /// <summary>
        /// Appends code for the generic search variable first, when the generic filter is included.
        /// Then it appends code for each StringSearch filter, using that filter's own Variable name
        /// and condition attributes.
        /// </summary>
        internal void AppendStringSearchDomainUpdateCode(StringBuilder sb)
        {
            if (this.ShouldIncludeGenericFilter())
            {
                ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, this.Model, this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
            }

            foreach (VariableNode v in (this.SelectElements<VariableNode>(".//Variable")).Where(v => v.Type == FilterType.StringSearch).ToList())
            {
                ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, this.Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes);
            }
        }

        #endregion

        #region Abstract form generator

        /// <summary>
        /// Joins each column filter's active condition in parentheses. For example, conditions c1
        /// and c2 give "(c1) or (c2)", and a column with no filters gives an empty string.
        /// </summary>
        internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
        {
            return string.Join(" or ", (from VariableNode @var in GetColumnFiltersForColumn(item) select "(" + @var.GetIsActiveFilterCondition() + ")").ToArray());
        }

        #endregion

        #region IFiltersComponent Members

        /// <summary>
        /// Returns null when no reference is set or when the reference does not resolve to a
        /// Procedure.
        /// </summary>
        Procedure Common.IFiltersComponent.SummaryGenerator
        {
            get { return (this.SummaryGenerator == null) ? null : this.SummaryGenerator.GetKBObject(Model) as Procedure; }
        }

        string Common.IFiltersComponent.GenericFilterVariableName
        {
            get { return ((BaseGridNode)(this.Parent)).GetVariableNameFromId("LanviRaGenericSearchField") as string; }
        }

        bool Common.IFiltersComponent.IncludeGenericFilter
        {
            get { return this.ShouldIncludeGenericFilter(); }
        }

        System.Collections.Generic.IEnumerable<Common.IFilterAttribute> Common.IFiltersComponent.FilterAttributes
        {
            // Excludes filters nested inside AdvancedFilters, which AdvancedFilterAttributes
            // reports separately.
            get { return this.GetNodesByType<VariableNode>().Where(f => !f.IsInsideParentType<AdvancedFilters>()); }
        }

        System.Collections.Generic.IEnumerable<Common.IFilterAttribute> Common.IFiltersComponent.AdvancedFilterAttributes
        {
            get
            {
                AdvancedFilters filters;

                if ((filters = this.GetChildByType<AdvancedFilters>()) != null)
                    return filters.GetNodesByType<VariableNode>();
                return Enumerable.Empty<VariableNode>();
            }
        }

        /// <summary>
        /// Returns 0 when there is no direct AdvancedFilters child.
        /// </summary>
        int Common.IFiltersComponent.OptionalAdvancedFilterAttributesCount
        {
            get
            {
                AdvancedFilters filters;

                if ((filters = this.GetChildByType<AdvancedFilters>()) != null)
                    return filters.GetOptionalFilterCount();
                return 0;
            }
        }

        AttributeReferenceList Common.IFiltersComponent.GenericFilterConditionAttributes
        {
            get { return GenericFilterConditionAttributes; }
        }

        /// <summary>
        /// An item that is not an IGridItem is passed on as null.
        /// </summary>
        System.Collections.Generic.IEnumerable<Common.IFilterAttribute> Common.IFiltersComponent.GetColumnFiltersForColumn(Common.IStandardGridDataColumn iGridItem)
        {
            return GetColumnFiltersForColumn(iGridItem as IGridItem);
        }

        string Common.IFiltersComponent.GetContainsActiveFilterConditionForColumn(Common.IStandardGridDataColumn iGridItem)
        {
            return GetContainsActiveFilterConditionForColumn(iGridItem as IGridItem);
        }

        /// <summary>
        /// Decision order: with the generic filter included, one visible filter-area filter gives
        /// Combined, and none gives OnlyGenericSearch. Without the generic filter, visible detailed
        /// filters give OnlyDetailed, then column filters give WithColumnFiltersAndNone, else None.
        /// ShouldGenerateCleanFilterAction branches on this result.
        /// </summary>
        public FilterLayoutEnum GetFiltersLayout()
        {
            if (ShouldIncludeGenericFilter())
            {
                if (HasVisibleDetailedFilters())
                    return FilterLayoutEnum.Combined;

                return FilterLayoutEnum.OnlyGenericSearch;

            }

            if (HasVisibleDetailedFilters())
                return FilterLayoutEnum.OnlyDetailed;

            if (ContainsColumnFilters())
                return FilterLayoutEnum.WithColumnFiltersAndNone;

            return FilterLayoutEnum.None;
        }

        /// <summary>
        /// A filter counts when it is visible, or when it is shown in column contents even if not
        /// visible.
        /// </summary>
        internal bool HasVisibleFilterVariables()
        {
            return (from VariableNode v in this.SelectElements(".//Variable")
                    where (v.Visible || v.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.IN_COLUMN_CONTENTS)
                    select v).Any();

        }

        /// <summary>
        /// Requires both visibility and display in the filters area. Column filters never count
        /// here.
        /// </summary>
        internal bool HasVisibleDetailedFilters()
        {
            return (from VariableNode v in this.SelectElements(".//Variable")
                    where (v.Visible && v.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.IN_FILTERS_AREA)
                    select v).Any();

        }

        /// <summary>
        /// Only direct VariableNode children are considered, not the .//Variable selection.
        /// </summary>
        internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
        {
            return this.GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
        }

        #region IVariablesGenerator Members

        /// <summary>
        /// Always yields no form variables; the parameterless GetVariables overload supplies the
        /// definitions instead.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            return Enumerable.Empty<FormVariable>();
        }

        #endregion


        #region IVariablesDefinitionGenerator Members

        /// <summary>
        /// A lazy iterator yielding the generic search variables first, then those of each
        /// StringSearch filter. It must enumerate the same sets as GetDynamicVariables.
        /// </summary>
        public IEnumerable<VariableDefinition> GetVariables()
        {
            if (ShouldIncludeGenericFilter())
            {
                foreach (VariableDefinition var in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(base.Model,
                                                                                                             this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField") as string,
                                                                                                             this.GenericFilterConditionAttributes))
                {
                    yield return var;
                }
            }

            foreach (VariableDefinition var in (this.SelectElements<VariableNode>(".//Variable")).Where(v => v.Type == FilterType.StringSearch).SelectMany(v => ConditionsHelper.GetEnumeratedDomainStringSearchVariables(base.Model, v.GetVariableNameFromId("Variable") as string, v.ConditionAttributes)))
            {
                yield return var;
            }
        }
        #endregion

        #region IDynamicVariablesGenerator Members

        /// <summary>
        /// Walks the same two sources as GetVariables() but eagerly collects the names without the
        /// ampersand (NameNoAmp). A change to either source must be made in both methods.
        /// </summary>
        public System.Collections.Generic.ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            List<VariableDefAttribute> list = new List<VariableDefAttribute>();

            if (ShouldIncludeGenericFilter())
            {
                foreach (VariableDefinition var in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(base.Model,
                                                                                                             this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField") as string,
                                                                                                             this.GenericFilterConditionAttributes))
                {
                    list.Add(new VariableDefAttribute(var.NameNoAmp));

                }
            }


            foreach (VariableDefinition var in (this.SelectElements<VariableNode>(".//Variable")).Where(v => v.Type == FilterType.StringSearch).SelectMany(v => ConditionsHelper.GetEnumeratedDomainStringSearchVariables(base.Model, v.GetVariableNameFromId("Variable") as string, v.ConditionAttributes)))
            {
                list.Add(new VariableDefAttribute(var.NameNoAmp));

            }

            return (list);

        }

        #endregion

        #endregion

        #region Helpers

        /// <summary>
        /// Checks direct children only and ignores visibility, so a hidden column filter still
        /// counts.
        /// </summary>
        internal bool ContainsColumnFilters()
        {
            return GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.IN_COLUMN_CONTENTS);
        }

        /// <summary>
        /// True only for the Default generator when the grid's responsive layout object lists at
        /// least one clean action control.
        /// </summary>
        public bool LayoutSupportsCleanFiltersAction()
        {
            return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default
                && ((LayoutObject)LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, Model)).CleanActionControlList.Any();
        }


        #endregion

        #region Internals


        /// <summary>
        /// The button is omitted only when the settings hide it and the root form also has
        /// automatic refresh. For example, HideSearchButton true without automatic refresh still
        /// generates the button.
        /// </summary>
        public bool ShouldGenerateSearchButton()
        {
            return !this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().HideSearchButton ||
                !(this.FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh();
        }

        /// <summary>
        /// The Abstract generator and a cleared IncludeCleanFiltersAction both give false. Global
        /// layout support then gives true. Otherwise the answer is the layout flag matching
        /// GetFiltersLayout, and None or an unmatched layout gives false.
        /// </summary>
        internal bool ShouldGenerateCleanFilterAction()
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
                return false;

            if (!IncludeCleanFiltersAction)
                return false;

            LayoutObject layout = (LayoutObject)LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, Model);

            if (layout.SupportsCleanFiltersActionGlobal) return true;

            switch (this.GetFiltersLayout())
            {
                case FilterLayoutEnum.None:
                    return false;

                case FilterLayoutEnum.Combined:
                    return layout.SupportsCleanFiltersActionCombined;

                case FilterLayoutEnum.OnlyDetailed:
                    return layout.SupportsCleanFiltersActionOnlyDetailed;

                case FilterLayoutEnum.OnlyGenericSearch:
                    return layout.SupportsCleanFiltersActionOnlyGeneric;

                case FilterLayoutEnum.WithColumnFiltersAndNone:
                    return layout.SupportsCleanFiltersActionOnlyOffSection;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Requires the Default generator. A missing layout reference or an unresolved layout
        /// object gives false rather than throwing.
        /// </summary>
        private bool LayoutSupportsGenericFilters()
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Default)
                return false;

            KBObjectReference layoutReference = this.GetParent<BaseGridNode>().ResponsiveLayoutObject;
            LayoutObject layout = (LayoutObject)LayoutObjectCache.GetLayoutObject(layoutReference?.EntityKey, Model);

            if (layout == null)
                return false;

            return layout.SupportsGenericFilters;
        }

        /// <summary>
        /// Effective inclusion used throughout: both the user flag and layout support must hold.
        /// </summary>
        internal bool ShouldIncludeGenericFilter()
        {
            return (this.IncludeGenericFilter && this.LayoutSupportsGenericFilters());
        }
        #endregion

        #region BaseNode members

        public override int GetHelpPageId()
        {
            return 20000;
        }
        #endregion



    }
}
