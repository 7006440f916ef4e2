/*
 * Represents the filters area of a grid in a web panel designer. It resolves property defaults and
 * visibility from the designer settings and the root WebFormNode's generator and layout. It builds
 * a default generic-filter condition from the grid's visible columns, and emits markup in two
 * forms: a classic table form through GetWebForm and a responsive form through GetAbstractWebForm,
 * each optionally followed by a search button. It also writes Start event initialization code by
 * delegating to an AdvancedFilters child and to Variable nodes. Several members read the parent as
 * a BaseGridNode and the FormDesignerPart root as a WebFormNode, and dereference both results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The three control ids declared here are the ones looked up later with GetControlNameFromId
    /// ("FilterContainerTable", "SearchButtonControl", "MainFilterResponsiveTable"); each name
    /// pattern embeds the node's {InternalName}.
    /// </summary>
    [ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "FilterContainerTable_{InternalName}", true)]
    [ControlDef("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "SearchButtonControl_{InternalName}", true)]
    [ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "MainFilterResponsiveTable_{InternalName}", true)]
    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        #region Properties

        /// <summary>
        /// Limited to the values Left and Top; when unset, the default comes from
        /// settings.FilterDescriptionLayout through GetDefaultValue.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition(Values = "{Left;Top}")]
        public string DescriptionsLayout
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Optional reference to a Procedure (None allowed, missing object not allowed); its
        /// default is settings.DefaultSummaryGenerator.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
        public KBObjectReference SummaryGenerator
        {
            get { return GetPropertyValue<KBObjectReference>(); }
            set { SetPropertyValue(value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string SummaryEmptyStateMessage
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }

        #region Generic Filter Properties

        /// <summary>
        /// Its visibility is decided in IsVisibleProperty, so the checkbox is shown only when the
        /// layout supports generic filters; the default comes from settings.IncludeGenericFilter.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Generic Filter")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool IncludeGenericFilter
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Attributes the generic filter searches in; the default is computed by
        /// GetConditionAttributesDefaultValue from the parent grid's visible columns and variables.
        /// </summary>
        [KBObjectReferenceSettings(typeof(Artech.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition(NotNull = false)]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [Category("Generic Filter")]
        public AttributeReferenceList GenericFilterConditionAttributes
        {
            get { return GetPropertyValue<AttributeReferenceList>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// The default resolver names GenericFilterConditionAttributes because
        /// GetGenericFilterConditionDefaultValue builds the condition text from that list.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [Category("Generic Filter")]
        [NodePropertyDefinition]
        public ConditionType GenericFilterCondition
        {
            get { return GetPropertyValue<ConditionType>(); }
            set { SetPropertyValue(value); }
        }

        [NodePropertyDefinition]
        [Category("Generic Filter")]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public string GenericFilterInviteMessage
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Uses a plain DefaultValue(true) rather than a resolver, so GetDefaultValue has no branch
        /// for it.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Generic Filter")]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [DefaultValue(true)]
        public bool GenericFilterSaveState
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        #endregion

        /// <summary>
        /// Visible only when the root form uses the Bootstrap4 generator (see IsVisibleProperty);
        /// the default comes from WebFormHelper and may be absent.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>(); }
            set { SetPropertyValue(value); }
        }

        #endregion Properties

        #region Nodes Behavior

        /// <summary>
        /// Visibility resolver for the properties that carry a BaseDesignerNodeVisibleResolver
        /// attribute; any other name reaching it throws WebPanelDesignerException.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "IncludeGenericFilter")
                return LayoutSupportsGenericFilters();
            else if (propertyName == "GenericFilterConditionAttributes" || propertyName == "GenericFilterSaveState"
                || propertyName == "GenericFilterInviteMessage" || propertyName == "GenericFilterCondition")
            {
                // The four generic filter settings are hidden whenever the layout lacks generic
                // filter support, regardless of IncludeGenericFilter; otherwise they follow that
                // checkbox.
                return LayoutSupportsGenericFilters() ? IncludeGenericFilter : false;
            }
            // Reached only for names not handled above; for any name other than ResponsiveSizes
            // the else branch throws.
            if (propertyName == "ResponsiveSizes")
            {
                WebFormNode webForm = (this.FormDesignerPart.RootElement as WebFormNode);
                return (webForm.WebFormGenerator == WebFormGenerators_Enum.Bootstrap4);
            }
            else
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Returns true when it supplies a default in value, and false only for ResponsiveSizes
        /// when the helper yields null; unknown names throw. Most values are read straight from
        /// WebPanelDesignerSettings, fetched once at the top.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            if (propertyName == "SummaryGenerator")
            {
                value = settings.DefaultSummaryGenerator;
                return true;
            }
            else if (propertyName == "SummaryEmptyStateMessage")
            {
                value = settings.SummaryEmptyStateMessage;
                return true;
            }
            else if (propertyName == "ResponsiveSizes")
            {
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                return value != null;
            }
            else if (propertyName == "IncludeGenericFilter")
            {
                value = settings.IncludeGenericFilter;
                return true;
            }
            else if (propertyName == "GenericFilterConditionAttributes")
            {
                value = GetConditionAttributesDefaultValue();
                return true;
            }
            else if (propertyName == "GenericFilterCondition")
            {
                value = GetGenericFilterConditionDefaultValue();
                return true;
            }
            else if (propertyName == "GenericFilterInviteMessage")
            {
                value = settings.GenericFilterInviteMessage;
                return true;
            }
            else if (propertyName == "DescriptionsLayout")
            {
                value = settings.FilterDescriptionLayout;
                return true;
            }
            else
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Default for GenericFilterConditionAttributes: collects the grid's visible, non-formula
        /// attributes whose type is character, varchar, longvarchar or numeric, then visible
        /// variables loaded from an attribute whose type is one of the three text types. Each
        /// EntityKey is added once, in grid order. A parent that is not a BaseGridNode yields an
        /// empty list, never null.
        /// </summary>
        private AttributeReferenceList GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList list = null;

            BaseGridNode grid = this.Parent as BaseGridNode;

            if (grid != null)
            {
                list = new AttributeReferenceList();

                foreach (IGridAttributeNode gridAtt in grid.GridAttributes.Where(att => att.Visible))
                {
                    Artech.Genexus.Common.Objects.Attribute att = gridAtt.Attribute.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute;

                    // Formula attributes are skipped because their value is computed.
                    if (att.GetPropertyValue<bool>("idATTISFORMULA"))
                        continue;
                    // Numeric attributes are kept here, but the variable loop below keeps only the
                    // three text types.
                    if (att.Type != eDBType.CHARACTER
                        && att.Type != eDBType.VARCHAR
                        && att.Type != eDBType.LONGVARCHAR
                        && att.Type != eDBType.NUMERIC)
                        continue;

                    // Prevents duplicates when the same attribute appears in more than one grid
                    // column.
                    if (list.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                    {
                        list.ReferencedAttributes.Add(gridAtt.Attribute);
                    }
                }
                // Variables qualify only when ShouldLoadFromAttribute() is true, and the attribute
                // they are based on supplies the name and type.
                foreach (IGridVariableNode var in grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
                {
                    Artech.Genexus.Common.Objects.Attribute varAtt = var.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute;

                    if (varAtt.GetPropertyValue<bool>("idATTISFORMULA"))
                        continue;
                    if (varAtt.Type != eDBType.CHARACTER
                        && varAtt.Type != eDBType.VARCHAR
                        && varAtt.Type != eDBType.LONGVARCHAR)
                        continue;

                    // Compares against the based-on attribute's key, so a variable is skipped when
                    // its attribute was already added from a grid column.
                    if (list.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
                    {
                        list.ReferencedAttributes.Add(new Artech.Architecture.Common.Objects.KBObjectReference(varAtt));
                    }
                }
            }
            else
            {
                list = new AttributeReferenceList();
            }
            return list;
        }

        /// <summary>
        /// Builds the default generic filter condition text, or null when no attributes are
        /// selected. With a text attribute CustomerName, a numeric attribute CustomerId and a grid
        /// variable named Search, the result is: CustomerName like "%" + &amp;Search + "%" or
        /// CustomerId.ToString() like "%" + &amp;Search + "%" when not &amp;Search.IsEmpty().
        /// </summary>
        private string GetGenericFilterConditionDefaultValue()
        {
            if (this.GenericFilterConditionAttributes.ReferencedAttributes.Count > 0)
            {
                Artech.Architecture.Common.Objects.KBModel model = this.FormDesignerPart.Model;
                string genericFilterVariable = GetGenericFilterVariableName();

                List<string> conditions = new List<string>();
                foreach (var entry in this.GenericFilterConditionAttributes.ReferencedAttributes)
                {
                    Artech.Genexus.Common.Objects.Attribute attribute = (Artech.
                        Genexus.Common.Objects.Attribute)entry.GetKBObject(model);
                    // For an enumerated domain, one clause per enum value compares the attribute
                    // with that value and checks the lowercased description against the lowercased
                    // variable. A domain Status with value Active described "Active" gives (Status
                    // = Status.Active and strsearch("active", &Search.ToLower()) <> 0).
                    if (attribute.DomainBasedOn != null && attribute.DomainBasedOn.IsEnumerated)
                    {
                        foreach (EnumValue e in attribute.DomainBasedOn.GetPropertyValue<EnumValues>("IDEnumDefinedValues").Values)
                        {
                            conditions.Add(string.Concat("(",
                                                            attribute.Name, 
                                                            " = ", 
                                                            attribute.DomainBasedOn.Name, 
                                                            ".", 
                                                            e.Name, 
                                                            " and " + "strsearch(", 
                                                            "\"",
                                                            (e.Description.ToLowerInvariant()),
                                                            "\", ",
                                                            "&",
                                                            genericFilterVariable,
                                                            ".ToLower()) <> 0)"));
                        }
                    }
                    else
                    {
                        // String types are matched directly with like; other types are converted
                        // with ToString() first so the like pattern applies to them too.
                        if (Helpers.IsStringDataType(attribute.Type))
                            conditions.Add(
                                attribute.Name + "" 
                                + " like " 
                                + "\"%\"" + " + " 
                                + "&" + genericFilterVariable
                                + " + " 
                                + "\"%\"");
                        else
                            conditions.Add(
                                attribute.Name + ".ToString()" 
                                + " like " 
                                + "\"%\"" + " + " 
                                + "&" + genericFilterVariable 
                                + " + " + "\"%\"");

                    }
                }
                // Clauses are joined with or, and the when not &var.IsEmpty() guard applies the
                // whole condition only when the user has typed something.
                return (string.Join(" or ", conditions.ToArray())
                    + string.Concat(" when not ", "&" + genericFilterVariable, ".IsEmpty()"));
            }
            return null;
        }

        #endregion Nodes Behavior

        #region IGetWebForm implementation

        /// <summary>
        /// Row and cell layout is computed by WebFormHelper for this node.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Writes the classic form: an outer section holding a header section with the filters
        /// title, then a section with FilterContainerTable. The attributes go in the first cell of
        /// its single row. The search button goes in a second cell of that row when
        /// SearchButtonLayout is "Right", otherwise in a new row. The closing tags after the if
        /// close whichever row is open, so both branches leave balanced markup.
        /// </summary>
        private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
        {
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            sb.Append(Artech.K2B.Common.Helpers.WebFormHelper.BeginSection());
            sb.Append(Artech.K2B.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
            sb.Append(WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
            sb.Append(Artech.K2B.Common.Helpers.WebFormHelper.EndSection());
            sb.Append(Artech.K2B.Common.Helpers.WebFormHelper.BeginSection());
            sb.Append(WebForm.BeginTable("", "FilterContainerTable"));
            sb.Append("<TR><TD>");

            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

            if (ShouldGenerateSearchButton())
            {
                // eventName is empty when the grid does not generate a grid search, so the button
                // is emitted without an event.
                string generateSearchButtonWebFormCode = GenerateSearchButtonWebForm(eventName, settings);
                if (settings.SearchButtonLayout == "Right")
                {
                    sb.Append("</TD><TD class=\"SearchButtonCell\">");
                    sb.Append(generateSearchButtonWebFormCode);
                }
                else
                {
                    sb.Append("</TD></TR>");
                    sb.Append("<TR><TD class=\"SearchButtonCell\">");
                    sb.Append(generateSearchButtonWebFormCode);
                }
            }
            sb.Append("</TD></TR>");
            sb.Append(WebForm.EndTable());
            sb.Append(Artech.K2B.Common.Helpers.WebFormHelper.EndSection());
            sb.Append(Artech.K2B.Common.Helpers.WebFormHelper.EndSection());
        }

        /// <summary>
        /// Produces an image button when SearchButtonImage is set, adding an alt attribute only for
        /// a non-empty tooltip; otherwise a text button captioned with settings.Search.
        /// </summary>
        private static string GenerateSearchButtonWebForm(string eventName, WebPanelDesignerSettings settings)
        {
            string generateSearchButtonWebFormCode;
            if (settings.SearchButtonImage != null)
            {
                Dictionary<string, object> properties = new Dictionary<string, object>();

                if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
                    properties.Add("alt", settings.SearchButtonTooltip);

                generateSearchButtonWebFormCode = WebForm.Image(
                    string.Empty, settings.SearchButtonClass.ToString(),
                    settings.SearchButtonImage.ToString(), eventName, settings.SearchButtonTooltip, properties);
            }
            else
            {
                generateSearchButtonWebFormCode = WebForm.Button(
                    string.Empty,
                    settings.SearchButtonClass.ToString(),
                    settings.Search,
                    eventName);
            }

            return generateSearchButtonWebFormCode;
        }

        /// <summary>
        /// Reads the parent as a BaseGridNode and wires the search button to the GridSearch event
        /// only when the grid generates a grid search.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            BaseGridNode grid = this.Parent as BaseGridNode;
            if (grid.ShouldGenerateGridSearch())
            {
                string searchEventName = grid.GetEventNameFromId("GridSearch");
                GenerateFiltersWebForm(searchEventName, ref sb, webFormPart);
            }
            else
            {
                GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Generate hiddens.
        /// </summary>
        internal string GetHiddenWebForm(WebFormPart webFormPart)
        {
            // Emits a hidden form for every direct child inside one section. Only children that are
            // VariableNode are included.
            StringBuilder sb = new StringBuilder();

            sb.Append(Artech.K2B.Common.Helpers.WebFormHelper.BeginSection());

            foreach (VariableNode child in this.Children.OfType<VariableNode>())
            {
                sb.Append(child.GetHiddenWebForm());
            }

            sb.Append(Artech.K2B.Common.Helpers.WebFormHelper.EndSection());
            return sb.ToString();
        }

        #endregion

        #region IGetAbstractWebForm

        /// <summary>
        /// Responsive version of the filters form: a responsive table sized by
        /// settings.SearchButtonResponsiveSizes, with one row whose first cell holds the attributes
        /// and an optional search button cell.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {

            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;

            StringBuilder sb = new StringBuilder();

            sb.Append(WebLayoutHelper.BeginResponsiveTable(
                settings.SearchButtonResponsiveSizes,
                this.GetControlNameFromId("MainFilterResponsiveTable"),
                "FilterContainerTable"));

            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            string skipTable = this.GetControlNameFromId("FilterContainerTable");
            // The FilterContainerTable name is added to the root form's NonDeletableTables before
            // the attributes are generated into that table.
            webForm.NonDeletableTables.Add(skipTable);

            WebFormHelper.GenerateResponsiveAttributesInFormSection(skipTable, this.ResponsiveSizes, this, ref sb, webFormPart);

            sb.Append(WebLayoutHelper.EndTableCell());

            //Generate search button
            if (ShouldGenerateSearchButton())
            {
                string searchButtonHTML = GenerateSearchButtonAbstractForm(settings);

                // Same placement rule as the classic form: "Right" adds a cell to the current row;
                // any other value closes the row and puts the button alone in a new row.
                if (settings.SearchButtonLayout == "Right")
                {
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(searchButtonHTML);
                    sb.Append(WebLayoutHelper.EndTableCell());
                }
                else
                {
                    sb.Append(WebLayoutHelper.EndTableRow());
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(searchButtonHTML);
                    sb.Append(WebLayoutHelper.EndTableCell());
                }
            }

            // Closes either the row begun at the top or the row opened for the button, keeping
            // rows balanced in both layouts.
            sb.Append(WebLayoutHelper.EndTableRow());

            sb.Append(WebLayoutHelper.EndTable());

            return sb.ToString();
        }

        private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
        {
            string html;
            // Unlike the classic form, the GridSearch event name is always looked up here, without
            // checking ShouldGenerateGridSearch. The image variant carries it in the eventGX
            // property and always sets title, with alt added only for a non-empty tooltip.
            string eventName = (Parent as BaseGridNode).GetEventNameFromId("GridSearch");
            //Image button
            if (settings.SearchButtonImage != null)
            {
                Dictionary<string, object> properties = new Dictionary<string, object>();

                properties.Add("eventGX", eventName);
                properties.Add("title", settings.SearchButtonTooltip);

                if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
                    properties.Add("alt", settings.SearchButtonTooltip);

                html = WebLayoutHelper.Image(
                        GetControlNameFromId("SearchButtonControl"),
                        settings.SearchButtonClass.ToString(),
                        settings.SearchButtonImage.ToString(),
                        properties);
            }
            //Normal button
            else
            {
                html = WebLayoutHelper.Button(
                        GetControlNameFromId("SearchButtonControl"),
                        settings.SearchButtonClass.ToString(),
                        settings.Search,
                        eventName);
            }

            return html;
        }

        #endregion IGetAbstractWebForm

        /// <summary>
        /// Start event code that runs before the saved grid state is loaded: the AdvancedFilters
        /// child writes its code first, then each node matched by .//Variable appends its filter
        /// initialization, in match order.
        /// </summary>
        internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
        {
            //add grid filters if we have the advanced filter node
            AdvancedFilters advFilters = this.GetChildByType<AdvancedFilters>();

            if (advFilters != null)
            {
                advFilters.AppendBeforeLoadGridStateInitializationCode(sbStart);
            }

            foreach (VariableNode variable in this.SelectElements(".//Variable"))
            {
                variable.AppendFilterInitializationCode(sbStart);
            }
        }

        /// <summary>
        /// Start event code that runs after the saved grid state is loaded. The previous-value flag
        /// is read once from the grid ancestor, and each matched variable then appends its
        /// multiple-filters start code, followed by its previous-value assignment when that flag is
        /// set.
        /// </summary>
        internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
        {
            //add grid filters if we have the advanced filter node
            AdvancedFilters advFilters = this.GetChildByType<AdvancedFilters>();

            if (advFilters != null)
            {
                advFilters.AppendAfterLoadGridStateInitializationCode(sbStart);
            }

            bool shouldGeneratePreviousValueFilters = (this.GetParent<BaseGridNode>()).ShouldGeneratePreviousValueFilters();

            //Add VariableNode filters
            foreach (VariableNode variable in this.SelectElements(".//Variable"))
            {
                variable.AppendMultipleFiltersStartCode(sbStart);

                if (shouldGeneratePreviousValueFilters)
                {
                    variable.AppendPreviousValueFilterAssignment(sbStart);
                }
            }
        }

        /// <summary>
        /// This checks the settings and other conditions to see if we should generate the search button
        /// </summary>
        public bool ShouldGenerateSearchButton()
        {
            // The button is omitted only when HideSearchButton is set and the root form also has
            // automatic refresh. HideSearchButton false always shows it; true without automatic
            // refresh still shows it.
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            return !settings.HideSearchButton 
                || !(this.FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh();
        }

        /// <summary>
        /// Returns null when there is no BaseGridNode ancestor; otherwise the grid resolves the
        /// name of its GenericFilter variable.
        /// </summary>
        private string GetGenericFilterVariableName()
        {
            BaseGridNode grid = this.GetParent<BaseGridNode>();
            if (grid == null)
                return null;
            return grid.GetVariableNameFromId("GenericFilter");
        }

        /// <summary>
        /// Generic filters require both the Bootstrap4 generator and a layout object whose
        /// SupportsGenericFilters flag is set.
        /// </summary>
        private bool LayoutSupportsGenericFilters()
        {
            return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Bootstrap4
                && ((this.FormDesignerPart.RootElement as WebFormNode).GetLayoutObject()).SupportsGenericFilters;
        }

        /// <summary>
        /// The stored IncludeGenericFilter value alone is not enough; the layout must also support
        /// generic filters.
        /// </summary>
        internal bool ShouldIncludeGenericFilter()
        {
            return IncludeGenericFilter && LayoutSupportsGenericFilters();
        }

        /// <summary>
        /// Generic filter plus at least one visible Variable gives Combined, generic alone gives
        /// OnlyGeneric, visible variables alone give OnlyDetailed, and neither gives NoFilters.
        /// </summary>
        public FilterLayoutEnum GetFiltersLayout()
        {
            if (ShouldIncludeGenericFilter() && HasVisibleDetailedFilters())
                return FilterLayoutEnum.Combined;
            else if (ShouldIncludeGenericFilter())
                return FilterLayoutEnum.OnlyGeneric;
            else if (HasVisibleDetailedFilters())
                return FilterLayoutEnum.OnlyDetailed;
            else
                return FilterLayoutEnum.NoFilters;
        }

        internal bool HasVisibleDetailedFilters()
        {
            // Every node matched by .//Variable is cast to VariableNode, and one visible match is
            // enough.
            return this.SelectElements(".//Variable").Any(v => (v as VariableNode).Visible);
        }

        /// <summary>
        /// This method returns the help page ID to associate to the current Designer. This pageId is sent to F1
        /// when user requests Help in this designer.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20000;
        }
    }
}
