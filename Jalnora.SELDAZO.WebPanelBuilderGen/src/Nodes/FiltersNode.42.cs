/*
 * Defines the designer node for a grid's filter area. It exposes the filter properties shown in
 * the designer, supplies their defaults and visibility rules, and emits the filter markup.
 * GetWebForm builds the classic HTML table form and GetAbstractWebForm builds the
 * responsive-layout form. Both place the filter variables through WebFormHelper and add a search
 * button whose position follows the SearchButtonLayout setting. Many decisions read the root
 * WebFormNode's generator kind and the layout object of the parent grid's ResponsiveLayoutObject,
 * so several paths look up or cast a parent BaseGridNode. Start-event helpers let the grid insert
 * filter initialization code before and after state loading.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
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
using Artech.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The three ControlDef ids declared here are the ones GetAbstractWebForm and
    /// GenerateSearchButtonAbstractForm pass to GetControlNameFromId. Each name template ends in
    /// {InternalName}, so every filter node gets its own control names.
    /// </summary>
    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [ControlDef("MainFilterResponsiveTable", ControlType_Enum.ResponsiveGrid, ControlVisibilityType_Enum.Visible, "MainFilterResponsiveTable_{InternalName}", true)]
    [ControlDef("FilterContainerTable", ControlType_Enum.ResponsiveGrid, ControlVisibilityType_Enum.Visible, "FilterContainerTable_{InternalName}", true)]
    [ControlDef("SearchButtonControl", ControlType_Enum.ResponsiveGrid, ControlVisibilityType_Enum.Visible, "SearchButtonControl_{InternalName}", true)]
    public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        #region Properties

        /// <summary>
        /// The allowed values are Left and Top. The default comes from the designer settings'
        /// FilterDescriptionLayout in GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition(Values = "{Left;Top}")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string DescriptionsLayout
        {
            get { return (GetPropertyValue<string>("DescriptionsLayout")); }
            set { SetPropertyValue("DescriptionsLayout", value); }
        }

        /// <summary>
        /// Restricted to Procedure references; AllowNone lets the property stay empty.
        /// GetDefaultValue chooses between the designer setting and a named procedure, depending on
        /// the general FilterSummaryRender setting.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
        public KBObjectReference SummaryGenerator
        {
            get { return (GetPropertyValue<KBObjectReference>("SummaryGenerator")); }
            set { SetPropertyValue("SummaryGenerator", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string SummaryEmptyStateMessage
        {
            get { return (GetPropertyValue<string>("SummaryEmptyStateMessage")); }
            set { SetPropertyValue("SummaryEmptyStateMessage", value); }
        }

        /// <summary>
        /// Visibility is decided in IsVisibleProperty through LayoutSupportsCleanFiltersAction.
        /// Even when true, ShouldGenerateCleanFilterAction still checks the generator and the
        /// layout before an action is produced.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool IncludeCleanFiltersAction
        {
            get { return (GetPropertyValue<bool>("IncludeCleanFiltersAction")); }
            set { SetPropertyValue("IncludeCleanFiltersAction", value); }
        }

        [Category("Generic Filter")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool IncludeGenericFilter
        {
            get { return (GetPropertyValue<bool>("IncludeGenericFilter")); }
            set { SetPropertyValue("IncludeGenericFilter", value); }
        }

        /// <summary>
        /// Holds only the attributes the generic text search should match. The default list is
        /// built by GetConditionAttributesDefaultValue from the parent grid's visible string-typed
        /// columns.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition(NotNull = false)]
        [Category("Generic Filter")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
        public AttributeReferenceList GenericFilterConditionAttributes
        {
            get { return (GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes")); }
            set { SetPropertyValue("GenericFilterConditionAttributes", value); }
        }

        /// <summary>
        /// Its default resolver names GenericFilterConditionAttributes, which matches
        /// GetDefaultValue building this condition from that list and the generic search variable.
        /// </summary>
        [Category("Generic Filter")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        public ConditionType GenericFilterCondition
        {
            get { return (GetPropertyValue<ConditionType>("GenericFilterCondition")); }
            set { SetPropertyValue("GenericFilterCondition", value); }
        }

        [Category("Generic Filter")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        public string GenericFilterInviteMessage
        {
            get { return (GetPropertyValue<string>("GenericFilterInviteMessage")); }
            set { SetPropertyValue("GenericFilterInviteMessage", value); }
        }

        /// <summary>
        /// Unlike its siblings, this property takes its default from a plain DefaultValue attribute
        /// of true rather than from GetDefaultValue.
        /// </summary>
        [Category("Generic Filter")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [DefaultValue(true)]
        public bool GenericFilterSaveState
        {
            get { return (GetPropertyValue<bool>("GenericFilterSaveState")); }
            set { SetPropertyValue("GenericFilterSaveState", value); }
        }

        /// <summary>
        /// Only shown when the root form uses the AbstractLayout generator (see IsVisibleProperty).
        /// GetAbstractWebForm passes it on when laying out the filter attributes.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Answers visibility for every property that carries a BaseDesignerNodeVisibleResolver.
        /// The four generic-filter properties hide together whenever the generic filter is off or
        /// unsupported by the layout. Any other name throws a WebPanelDesignerException naming the
        /// property and node path, so a new property with a visible resolver must be added to this
        /// switch.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "GenericFilterConditionAttributes":
                case "GenericFilterSaveState":
                case "GenericFilterCondition":
                case "GenericFilterInviteMessage":
                    return ShouldIncludeGenericFilter();
                case "IncludeCleanFiltersAction":
                    return LayoutSupportsCleanFiltersAction();
                case "ResponsiveSizes":
                    // ResponsiveSizes only matters for the responsive layout, so it is visible
                    // only when the root form's generator is AbstractLayout.
                    return ((WebFormNode)((FormDesignerPart)this.FormDesignerPart).RootElement).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout;
                case "IncludeGenericFilter":
                    return LayoutSupportsGenericFilters();
                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Supplies defaults for properties that carry a BaseDesignerNodeDefaultValueResolver,
        /// mostly from the WebPanelDesignerSettings of the form designer part. It returns true
        /// after setting value in every case but ResponsiveSizes, even when value ends up null.
        /// Unknown names throw, like IsVisibleProperty.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

            switch (propertyName)
            {
                case "DescriptionsLayout":
                    value = settings.FilterDescriptionLayout;
                    return true;
                case "IncludeGenericFilter":
                    value = settings.IncludeGenericFilter;
                    return true;
                case "SummaryGenerator":
                    // When the general settings render the filter summary as text, the designer
                    // settings supply the generator. For any other render mode, the procedure is
                    // looked up by name in the model.
                    if (((Jalnora.Common.Properties.PropertiesObject)SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(this.Model)).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") == FilterSummaryRender_Enum.Text)
                    {
                        value = settings.DefaultSummaryGenerator;
                        return true;
                    }
                    Procedure kbo = Procedure.Get(this.Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
                    // If that procedure is not in the model, the default is null but the method
                    // still reports a resolved value.
                    if (kbo != null)
                    {
                        value = new KBObjectReference(kbo);
                    }
                    else
                    {
                        value = null;
                    }
                    return true;
                case "SummaryEmptyStateMessage":
                    value = settings.SummaryEmptyStateMessage;
                    return true;
                case "IncludeCleanFiltersAction":
                    value = SELDAZOGeneralSettings.Instance.GetPropertyValue<bool>("IncludeCleanFiltersAction");
                    return true;
                case "GenericFilterConditionAttributes":
                    value = GetConditionAttributesDefaultValue();
                    return true;
                case "GenericFilterCondition":
                    // The condition is derived from the variable named by the
                    // LanviRaGenericSearchField id on the parent and from the currently selected
                    // condition attributes. Changing the attribute list therefore changes this
                    // default.
                    value = ConditionsHelper.GetDefaultConditionForStringSearch(this.Model, this.Parent.GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
                    return true;
                case "GenericFilterInviteMessage":
                    value = settings.GenericFilterInviteMessage;
                    return true;
                case "ResponsiveSizes":
                    // Only this case can report no default: when the helper returns null, the
                    // method returns false.
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    return value != null;
                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Builds the default generic-filter attribute list from the parent grid. Visible grid
        /// attributes come first, then visible grid variables loaded from an attribute. Formulas
        /// and anything other than LONGVARCHAR, CHARACTER, GUID or VARCHAR are skipped, and an
        /// attribute already in the list is not added twice. For example, visible columns
        /// CustomerName (VARCHAR) and CustomerId (numeric) yield only CustomerName. When the parent
        /// is not a BaseGridNode, the list comes back empty.
        /// </summary>
        private AttributeReferenceList GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList reference = new AttributeReferenceList();

            BaseGridNode parentGridNode = this.Parent as BaseGridNode;

            if (parentGridNode != null)
            {
                // Add grid attributes
                foreach (IGridAttributeNode refAtt in parentGridNode.GridAttributes.Where(att => att.Visible))
                {
                    Jalnora.Genexus.Common.Objects.Attribute gridAtt = refAtt.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

                    // Only non-formula attributes stored as text or GUID can take part in a string
                    // search, so every other column is passed over.
                    if (gridAtt.GetPropertyValue<bool>("idATTISFORMULA")
                        || (gridAtt.Type != eDBType.LONGVARCHAR
                        && gridAtt.Type != eDBType.CHARACTER
                        && gridAtt.Type != eDBType.GUID
                        && gridAtt.Type != eDBType.VARCHAR))
                    {
                        continue;
                    }

                    // Compares entity keys to avoid adding the same attribute twice.
                    if (reference.ReferencedAttributes.All(r => r.EntityKey != refAtt.Attribute.EntityKey))
                    {
                        reference.ReferencedAttributes.Add(refAtt.Attribute);
                    }
                }

                // Add grid variables
                IEnumerable<IGridVariableNode> gridVariables = parentGridNode.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible);

                foreach (IGridVariableNode gridVariable in gridVariables)
                {
                    Jalnora.Genexus.Common.Objects.Attribute kbAtt = gridVariable.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

                    if (kbAtt.GetPropertyValue<bool>("idATTISFORMULA")
                            || (kbAtt.Type != eDBType.LONGVARCHAR
                            && kbAtt.Type != eDBType.CHARACTER
                            && kbAtt.Type != eDBType.GUID
                            && kbAtt.Type != eDBType.VARCHAR))
                    {
                        continue;
                    }

                    // Skips the variable when the list already references its based-on attribute
                    // key. This covers a variable based on an attribute that also appears as a
                    // grid column.
                    if (!reference.ReferencedAttributes.All(r => r.EntityKey != gridVariable.BasedOn.ObjKey))
                    {
                        continue;
                    }

                    reference.ReferencedAttributes.Add(new KBObjectReference(kbAtt));
                }
            }
            return reference;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        #endregion

        #region Code Generation

        /// <summary>
        /// Writes the classic HTML filter block into sb: an outer section, a header section with
        /// the Filters title text, then an inner section holding FilterContainerTable. With the
        /// button on the Right, the result is one row with an attributes cell and a
        /// SearchButtonCell. Otherwise the attributes row is closed and the button goes in a second
        /// row. Without a button there is a single row.
        /// </summary>
        private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
        {
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

            #region Title

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
            sb.Append(WebForm.TextBlock("", "TextBlock_FilterTitleEDWPD", settings.Filters));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

            #endregion

            #region Filters

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            sb.Append(WebForm.BeginTable("", "FilterContainerTable"));
            // This row and cell stay open for the attributes and are closed by the shared closing
            // tags after the search-button region.
            sb.Append("<TR><TD>");

            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

            #endregion

            #region Search Button

            if (this.ShouldGenerateSearchButton())
            {
                string searchButton = GenerateSearchButtonWebForm(eventName, settings);
                // For Right, the button becomes a second cell in the same row. Any other value
                // closes the row and starts a new one, so in both cases one row is left open for
                // the closing tags below.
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

            #endregion

            // Closes whichever row is still open: the attributes row, or the separate button row.
            sb.Append("</TD></TR>");
            sb.Append(WebForm.EndTable());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            // Two EndSection calls pair with the inner filters section and the outer BeginSection
            // at the start of the method. The header section was already closed after the title.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
        }

        /// <summary>
        /// Both parameters are typed object and cast back to string and WebPanelDesignerSettings.
        /// With no SearchButtonImage configured, a text button with the Search caption is produced.
        /// Otherwise an image is produced, the tooltip is passed along, and an alt entry is added
        /// only when the tooltip is not empty.
        /// </summary>
        private static string GenerateSearchButtonWebForm(object eventName, object settings)
        {
            string searchButton;

            if (((WebPanelDesignerSettings)settings).SearchButtonImage == null)
            {
                searchButton = Jalnora.Genexus.Common.Helpers.WebForm.Button("",
                    ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(),
                    ((WebPanelDesignerSettings)settings).Search,
                    (string)eventName);
            }
            else
            {
                var properties = new System.Collections.Generic.Dictionary<string, object>();
                if (!string.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
                {
                    properties.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
                }
                searchButton = Jalnora.Genexus.Common.Helpers.WebForm.Image("",
                    ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(),
                    ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(),
                    (string)eventName,
                    ((WebPanelDesignerSettings)settings).SearchButtonTooltip,
                    properties);
            }

            return searchButton;
        }
       
        /// <summary>
        /// Hooks the button to the parent grid's GridSearch event only when the parent is a
        /// BaseGridNode that generates grid search. In all other cases an empty event name is
        /// passed, so the button is emitted without an event.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            if (Parent is BaseGridNode && ((BaseGridNode)Parent).ShouldGenerateGridSearch())
            {
                GenerateFiltersWebForm(((BaseGridNode)Parent).GetEventNameFromId("GridSearch"), ref sb, webFormPart);
            }
            else
            {
                GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Wraps the hidden form of each direct child in a single section. The foreach casts every
        /// child to VariableNode, so any child of another type throws InvalidCastException here.
        /// </summary>
        internal string GetHiddenWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            var sb = new StringBuilder();

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

            foreach (VariableNode var in this.Children)
            {
                sb.Append(var.GetHiddenWebForm());
            }

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

            return sb.ToString();
        }

        /// <summary>
        /// Builds the responsive-layout filter block. It opens the MainFilterResponsiveTable with
        /// the search button's responsive sizes, then opens one row and cell for the attributes,
        /// which are placed into FilterContainerTable using this node's ResponsiveSizes. The search
        /// button follows the same Right versus new-row rule as the HTML form. The final
        /// EndTableRow closes whichever row is open.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            WebFormNode webFormNode = ((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode;
            StringBuilder sb = new StringBuilder();
            string itemsTagTable;

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            itemsTagTable = GetControlNameFromId("FilterContainerTable");
            // The FilterContainerTable control name is added to the root form's NonDeletableTables
            // as a side effect of generating the form.
            webFormNode.NonDeletableTables.Add(itemsTagTable);

            WebFormHelper.GenerateResponsiveAttributesInFormSection(itemsTagTable, ResponsiveSizes, this, ref sb, webFormPart);

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

            if (ShouldGenerateSearchButton())
            {
                String searchButtonHtml = GenerateSearchButtonAbstractForm(settings);

                if (settings.SearchButtonLayout == "Right")
                {
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                    sb.Append(searchButtonHtml);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                }
                else
                {
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                    sb.Append(searchButtonHtml);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                }
            }

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
            return sb.ToString();
        }

        /// <summary>
        /// Always takes the event name from the parent's GridSearch event, casting Parent to
        /// BaseGridNode. For an image button, the event travels in the eventGX property and title
        /// is always set to the tooltip, even when it is empty. alt is added only when the tooltip
        /// has text.
        /// </summary>
        private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
        {
            string searchButtonHtml;
            String evntname;
            Dictionary<string, object> properties;

            evntname = ((BaseGridNode)this.Parent).GetEventNameFromId("GridSearch");

            if (settings.SearchButtonImage == null)
            {
                searchButtonHtml = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(
                    GetControlNameFromId("SearchButtonControl"),
                    settings.SearchButtonClass.ToString(),
                    settings.Search,
                    evntname);
            }
            else
            {
                properties = new Dictionary<string, object>();
                properties.Add("eventGX", evntname);
                properties.Add("title", settings.SearchButtonTooltip);
                if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
                {
                    properties.Add("alt", settings.SearchButtonTooltip);
                }

                searchButtonHtml = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(
                    GetControlNameFromId("SearchButtonControl"),
                    settings.SearchButtonClass.ToString(),
                    settings.SearchButtonImage.ToString(),
                    properties);
            }
            return searchButtonHtml;
        }

        /// <summary>
        /// Each filter variable adds its own initialization code to the start-event text, in the
        /// order returned by SelectElements for the .//Variable path. As the name says, this output
        /// goes before state loading in the start event.
        /// </summary>
        internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
        {
            foreach (VariableNode var in this.SelectElements(".//Variable"))
            {
                var.AppendFilterInitializationCode(sbStart);
            }
        }

        /// <summary>
        /// Membership is checked against the same .//Variable selection used by the start-event
        /// helpers.
        /// </summary>
        public bool ContainsFilter(VariableNode var)
        {
            return this.SelectElements(".//Variable").Contains(var);
        }

        /// <summary>
        /// Runs for the code after state loading. Every variable appends its multiple-filters start
        /// code, and its previous-value assignment is added only when the parent grid asks for
        /// previous-value filters. That flag is read once, before the loop.
        /// </summary>
        internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
        {
            bool shouldGenerateFiltersInitialization = this.GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();

            foreach (VariableNode var in this.SelectElements(".//Variable"))
            {
                var.AppendMultipleFiltersStartCode(sbStart);
                if (shouldGenerateFiltersInitialization)
                {
                    var.AppendPreviousValueFilterAssignment(sbStart);
                }
            }
        }

        #endregion

        #region IFilterLayout Members

        /// <summary>
        /// Joins the active-filter condition of every variable that filters the given column. Each
        /// condition is wrapped in parentheses and they are joined with or, so conditions A and B
        /// give "(A) or (B)". When no variable filters the column, the result is an empty string.
        /// </summary>
        internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
        {
            return string.Join(" or ", GetColumnFiltersForColumn(item).Select(@var => "(" + @var.GetIsActiveFilterCondition() + ")"));
        }

        #endregion

        #region Methods

        /// <summary>
        /// True when at least one child variable is effectively displayed in a column.
        /// GetFiltersLayout uses this to choose OffSection.
        /// </summary>
        internal bool ContainsColumnFilters()
        {
            return GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == Common.FilterDisplayIn_Enum.Column);
        }

        /// <summary>
        /// Checks run in order: the HTML generator never gets the action, and neither does a node
        /// with IncludeCleanFiltersAction off or a parent layout that cannot be resolved. A layout
        /// that supports the action globally always gets it. Otherwise the answer depends on the
        /// layout flag matching the current filter layout, and None falls to false.
        /// </summary>
        internal bool ShouldGenerateCleanFilterAction()
        {
            if (((WebFormNode)((FormDesignerPart)this.FormDesignerPart).RootElement).WebFormGenerator == WebFormGenerators_Enum.HtmlWebForm)
            {
                return false;
            }

            LayoutObject layout;

            if (IncludeCleanFiltersAction == false)
                return false;

            layout = (LayoutObject)LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey,
                this.Model);

            if (layout == null)
                return false;

            if (layout.SupportsCleanFiltersActionGlobal)
                return true;

            switch (GetFiltersLayout())
            {
                case FilterLayoutEnum.Both:
                    return layout.SupportsCleanFiltersActionCombined;
                case FilterLayoutEnum.OnlyQuickFilters:
                    return layout.SupportsCleanFiltersActionOnlyGeneric;
                case FilterLayoutEnum.OnlyDetailed:
                    return layout.SupportsCleanFiltersActionOnlyDetailed;
                case FilterLayoutEnum.OffSection:
                    return layout.SupportsCleanFiltersActionOnlyOffSection;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The button is generated unless HideSearchButton is set and the form also has automatic
        /// refresh. For example, with HideSearchButton true and no automatic refresh, the button is
        /// still generated, because nothing else would trigger the search.
        /// </summary>
        public bool ShouldGenerateSearchButton()
        {
            return !((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().HideSearchButton || !((WebFormNode)((FormDesignerPart)this.FormDesignerPart).RootElement).HasAutomaticRefresh();
        }

        /// <summary>
        /// The generic filter exists only in the AbstractLayout generator, and only when the parent
        /// grid's responsive layout object is found and declares SupportsGenericFilters.
        /// </summary>
        private bool LayoutSupportsGenericFilters()
        {
            if (((WebFormNode)((FormDesignerPart)this.FormDesignerPart).RootElement).WebFormGenerator != WebFormGenerators_Enum.AbstractLayout)
            {
                return false;
            }

            // ResponsiveLayoutObject may be null. The null-conditional then passes a null key to
            // the cache, and a null layout gives false.
            EntityKey entityKey = this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey;

            LayoutObject layout = (LayoutObject)LayoutObjectCache.GetLayoutObject(entityKey, this.Model);

            if (layout == null)
            {
                return false;
            }

            return layout.SupportsGenericFilters;
        }

        /// <summary>
        /// True only for AbstractLayout when the parent grid's layout object is found and lists at
        /// least one clean-action control. A missing layout falls through the null-conditional and
        /// ?? to false.
        /// </summary>
        public bool LayoutSupportsCleanFiltersAction()
        {
            return ((WebFormNode)((FormDesignerPart)this.FormDesignerPart).RootElement).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout
                && (((LayoutObject)LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey,
                this.Model))?.CleanActionControlList.Any() ?? false);
        }

        /// <summary>
        /// Combines the user's IncludeGenericFilter choice with layout support, so a stored true
        /// value has no effect under a layout without generic filters.
        /// </summary>
        internal bool ShouldIncludeGenericFilter()
        {
            return IncludeGenericFilter && LayoutSupportsGenericFilters();
        }

        /// <summary>
        /// The checks are ordered: the generic filter together with visible detailed filters gives
        /// Both, the generic filter alone gives OnlyQuickFilters, and detailed filters alone give
        /// OnlyDetailed. With none of those, column-only filters give OffSection, and otherwise
        /// None. For example, the generic filter off, no visible Both-displayed variables and one
        /// column filter gives OffSection.
        /// </summary>
        public FilterLayoutEnum GetFiltersLayout()
        {
            if (ShouldIncludeGenericFilter() && HasVisibleDetailedFilters())
            {
                return FilterLayoutEnum.Both;
            }
            else if (ShouldIncludeGenericFilter())
            {
                return FilterLayoutEnum.OnlyQuickFilters;
            }
            else if (HasVisibleDetailedFilters())
            {
                return FilterLayoutEnum.OnlyDetailed;
            }
            else if (ContainsColumnFilters())
            {
                return FilterLayoutEnum.OffSection;
            }
            else
            {
                return FilterLayoutEnum.None;
            }
        }

        /// <summary>
        /// Counts a variable when it is visible or effectively shown in a column, so a hidden
        /// column filter still counts here.
        /// </summary>
        internal bool HasVisibleFilterVariables()
        {
            return this.SelectElements(".//Variable").Any(v => ((VariableNode)v).Visible || ((VariableNode)v).GetEffectiveDisplayInValue() == Common.FilterDisplayIn_Enum.Column);
        }

        internal bool HasVisibleDetailedFilters()
        {
            // Stricter than HasVisibleFilterVariables: a variable counts only when it is both
            // visible and effectively displayed in Both places.
            return this.SelectElements(".//Variable").Any(v => ((VariableNode)v).Visible && ((VariableNode)v).GetEffectiveDisplayInValue() == Common.FilterDisplayIn_Enum.Both);
        }

        internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
        {
            return GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
        }

        #endregion

        #region Override Methods

        public override int GetHelpPageId()
        {
            return 20000;
        }

        #endregion
    }
}
