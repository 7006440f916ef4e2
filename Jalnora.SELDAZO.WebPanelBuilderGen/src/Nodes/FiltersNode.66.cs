/*
 * Describes the filter area that sits under a grid in a web panel designer, and generates that
 * area's output. Its properties are stored in the node's property bag. IsVisibleProperty and
 * GetDefaultValue decide, per property name, whether a property is shown and what value it starts
 * with, mostly from the designer settings of FormDesignerPart. The node builds two kinds of markup
 * from its descendant Variable elements. GetWebForm builds table-based web form markup, and
 * GetAbstractWebForm builds responsive-table markup. Other methods append start-event code for the
 * advanced filters child and the variables, and work out whether a generic filter, detailed
 * filters or a search button apply.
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
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids declared here (FilterContainerTable, MainFilterResponsiveTable, SearchButtonControl)
    /// are the same ids passed to GetControlNameFromId in GetAbstractWebForm and
    /// GenerateSearchButtonAbstractForm.
    /// </summary>
    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
    [ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "FilterContainerTable_{InternalName}", true)]
    [ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "MainFilterResponsiveTable_{InternalName}", true)]
    [ControlDef("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "SearchButtonControl_{InternalName}", true)]
    public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// Takes only Left or Top. Its default comes from the FilterDescriptionLayout designer
        /// setting, through GetDefaultValue.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange"), NodePropertyDefinition(Values="{Left;Top}")]
        public string DescriptionsLayout
        {
            get { return GetPropertyValue<string>("DescriptionsLayout"); }
            set { SetPropertyValue("DescriptionsLayout", value); }
        }
        /// <summary>
        /// Limited to Procedure objects and may be left as none. Its default comes from the
        /// DefaultSummaryGenerator designer setting.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver(""), NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
        public KBObjectReference SummaryGenerator
        {
            get { return GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
            set { SetPropertyValue("SummaryGenerator", value); }
        }
        [BaseDesignerNodeDefaultValueResolver(""), NodePropertyDefinition]
        public string SummaryEmptyStateMessage
        {
            get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); }
            set { SetPropertyValue("SummaryEmptyStateMessage", value); }
        }
        /// <summary>
        /// Shown only when LayoutSupportsGenericFilters holds. Even when it is true,
        /// ShouldIncludeGenericFilter still requires layout support, so a stored true value has no
        /// effect under an unsupported layout.
        /// </summary>
        [Category("Generic Filter"), BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeVisibleResolver(""),NodePropertyDefinition]
        public bool IncludeGenericFilter
        {
            get { return GetPropertyValue<bool>("IncludeGenericFilter"); }
            set { SetPropertyValue("IncludeGenericFilter", value); }
        }
        /// <summary>
        /// The default is computed from the parent grid's visible columns and variables by
        /// GetConditionAttributesDefaultValue. The generic condition default below is built from
        /// this list.
        /// </summary>
        [Category("Generic Filter"), BaseDesignerNodeVisibleResolver("IncludeGenericFilter"),BaseDesignerNodeDefaultValueResolver("OnParentChange"), NodePropertyDefinition(NotNull=false)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
        public AttributeReferenceList GenericFilterConditionAttributes
        {
            get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
            set { SetPropertyValue("GenericFilterConditionAttributes", value); }
        }
        /// <summary>
        /// The default resolver is keyed on GenericFilterConditionAttributes, and the default text
        /// is rebuilt from that list by GetGenericFilterConditionDefaultValue.
        /// </summary>
        [Category("Generic Filter"), BaseDesignerNodeVisibleResolver("IncludeGenericFilter"), BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes"), NodePropertyDefinition]
        public ConditionType GenericFilterCondition
        {
            get { return GetPropertyValue<ConditionType>("GenericFilterCondition"); }
            set { SetPropertyValue("GenericFilterCondition", value); }
        }
        [Category("Generic Filter"), BaseDesignerNodeVisibleResolver("IncludeGenericFilter"), BaseDesignerNodeDefaultValueResolver(null), NodePropertyDefinition]
        public string GenericFilterInviteMessage
        {
            get { return GetPropertyValue<string>("GenericFilterInviteMessage"); }
            set { SetPropertyValue("GenericFilterInviteMessage", value); }
        }
        /// <summary>
        /// Uses a fixed DefaultValue of true rather than a resolver, so GetDefaultValue has no case
        /// for it. It is visible under the same rule as the other generic filter properties.
        /// </summary>
        [DefaultValue(true), Category("Generic Filter"), BaseDesignerNodeVisibleResolver("IncludeGenericFilter"), NodePropertyDefinition]
        public bool GenericFilterSaveState
        {
            get { return GetPropertyValue<bool>("GenericFilterSaveState"); }
            set { SetPropertyValue("GenericFilterSaveState", value); }
        }
        /// <summary>
        /// Visible only when the root form uses the HTML5 generator. The default may be absent, in
        /// which case GetDefaultValue reports false.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolver("OnParentChange"), NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }
        /* PROPERTIES RESOLVERS DEFINITION */
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property marked with a visible resolver has to be handled here, because any
            // other name throws. Example: IncludeGenericFilter set to true under a layout without
            // generic filter support still hides GenericFilterCondition, because both checks must
            // pass.
            switch (propertyName)
            {
                case "GenericFilterInviteMessage":
                case "GenericFilterCondition":
                    return LayoutSupportsGenericFilters() && IncludeGenericFilter;
                case "GenericFilterConditionAttributes":
                    return LayoutSupportsGenericFilters() && IncludeGenericFilter;
                case "IncludeGenericFilter":
                    return LayoutSupportsGenericFilters();
                case "GenericFilterSaveState":
                    return LayoutSupportsGenericFilters() && IncludeGenericFilter;
                case "ResponsiveSizes":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML5;
                default:
                    // Unknown property names raise WebPanelDesignerException with the property
                    // name and this node's Path, formatted through the
                    // PELRETECNoVisibleResolverImplemented message.
                    throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Returns true when the out value was supplied. Most cases copy a field from
            // WebPanelDesignerSettings, and the two generic-filter cases compute their values from
            // the grid.
            switch (propertyName)
            {
                case "IncludeGenericFilter":
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().IncludeGenericFilter;
                    return true;
                case "DescriptionsLayout":
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().FilterDescriptionLayout;
                    return true;
                case "GenericFilterInviteMessage":
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenericFilterInviteMessage;
                    return true;
                case "GenericFilterConditionAttributes":
                    value = this.GetConditionAttributesDefaultValue();
                    return true;
                case "GenericFilterCondition":
                    value = this.GetGenericFilterConditionDefaultValue();
                    return true;

                case "SummaryEmptyStateMessage":
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SummaryEmptyStateMessage;
                    return true;
                case "SummaryGenerator":
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DefaultSummaryGenerator;
                    return true;

                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    // A null helper result is reported as false, meaning no default, rather than
                    // as a null default.
                    return value != null;

                default:
                    // Property names without a case here throw, using the
                    // PELRETECNoDefaultResolverImplemented message.
                    throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }
        #region Internal methods
        /// <summary>
        /// Returns an empty list when the parent is not a BaseGridNode. Columns are processed first
        /// and variables second, so list order follows grid column order and then variable order.
        /// </summary>
        private AttributeReferenceList GetConditionAttributesDefaultValue()
        {
            var conditionReference = new AttributeReferenceList();
            BaseGridNode parentGrid = this.Parent as BaseGridNode;
            if (parentGrid != null)
            {
                // Add the visible grid attributes
                foreach (IGridAttributeNode gridAtt in parentGrid.GridAttributes
                                                                 .Where(att => att.Visible))
                {
                    var refAtt = gridAtt.Attribute as KBObjectReference;
                    Jalnora.Genexus.Common.Objects.Attribute att = refAtt.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    // Formula attributes are skipped, as are types outside the four listed eDBType
                    // values. The variable loop below accepts only three of these values and
                    // leaves out 4.
                    if (att.GetPropertyValue<bool>("idATTISFORMULA") == false &&
                        (att.Type == (eDBType)5 || att.Type == (eDBType)8 || att.Type == (eDBType)13 || att.Type == (eDBType)4))
                    {
                        // Compares by EntityKey, so an attribute shown in two visible columns is
                        // added once.
                        if (conditionReference.ReferencedAttributes.All(refAtt_ => refAtt_.EntityKey != refAtt.EntityKey))
                        {
                            conditionReference.ReferencedAttributes.Add(refAtt);
                        }
                    }
                }
                // Add only the shown response variables that are linked to an attribute
                foreach (IGridVariableNode var in parentGrid.GridVariables
                                                            .Where(v => v.ShouldLoadFromAttribute() && v.Visible))
                {
                    // Only visible variables that load from an attribute get here. Their BasedOn
                    // reference is resolved to the attribute.
                    Jalnora.Genexus.Common.Objects.Attribute att = var.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    if (att.GetPropertyValue<bool>("idATTISFORMULA") == false &&
                        (att.Type == (eDBType)5 || att.Type == (eDBType)8 || att.Type == (eDBType)13))
                    {
                        // Checks the BasedOn ObjKey against keys already collected, so an
                        // attribute already added through a column is not added again through a
                        // variable.
                        if (conditionReference.ReferencedAttributes.All(refAtt_ => refAtt_.EntityKey != var.BasedOn.ObjKey))
                        {
                            conditionReference.ReferencedAttributes.Add(new KBObjectReference(att));
                        }
                    }
                }
            }
            return conditionReference;
        }
        /// <summary>
        /// Builds one search clause per condition attribute and joins them with " or ". A "when not
        /// &amp;Var.IsEmpty()" guard is appended, so an empty search box filters nothing. Example,
        /// with variable name GF: a string attribute CustName and a numeric CustId give "CustName
        /// like "%" + &amp;GF + "%" or CustId.ToString() like "%" + &amp;GF + "%" when not
        /// &amp;GF.IsEmpty()".
        /// </summary>
        private string GetGenericFilterConditionDefaultValue()
        {
            if (GenericFilterConditionAttributes.ReferencedAttributes.Count > 0)
            {
                string variableName = GetGenericFilterVariableName();
                List<string> filters = new List<string>();
                foreach (var refAtt in GenericFilterConditionAttributes.ReferencedAttributes)
                {
                    Jalnora.Genexus.Common.Objects.Attribute att = refAtt.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    // Enumerated domains are matched on their value descriptions rather than on
                    // the stored value. Each enum value yields its own clause.
                    if (att.DomainBasedOn != null && att.DomainBasedOn.IsEnumerated)
                    {
                        // Select items with the given description
                        foreach (EnumValue value in att.DomainBasedOn.GetPropertyValue<EnumValues>("IDEnumDefinedValues").Values)
                        {
                            // Example: attribute Status on domain StatusDom with value Act
                            // described "Active" gives "(Status = StatusDom.Act and
                            // strsearch("active", &GF.ToLower()) <> 0)". The description is
                            // lower-cased here when the condition is built, and the user input is
                            // lower-cased at runtime, so the match ignores case.
                            filters.Add("(" + att.Name + " = " + att.DomainBasedOn.Name + "." + value.Name +
                                " and strsearch(\"" + value.Description.ToLowerInvariant() + "\", &" + variableName + ".ToLower()) <> 0)");
                        }
                    }
                    else
                    {
                        // String attributes are compared directly with like. Other types get
                        // .ToString() first, so numbers and dates can also match partial text.
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                        {
                            // Search without conversion
                            filters.Add(att.Name + " like \"%\" + &" + variableName + " + \"%\"");
                        }
                        else
                        {
                            // Must convert to string before searching
                            filters.Add(att.Name + ".ToString() like \"%\" + &" + variableName + " + \"%\"");
                        }
                    }
                }
                // Add filter avoiding empty filter criteria
                return string.Join(" or ", filters.ToArray()) + " when not &" + variableName + ".IsEmpty()";
            }
            // Null, with no condition text, is what an empty attribute list produces.
            return null;
        }
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
        #endregion
        #region Generate WebForms
        /// <summary>
        /// Nesting order: an outer section, then a closed header section holding the title text
        /// block, then a section wrapping FilterContainerTable. The table's first cell holds the
        /// filter attributes. The two EndSection calls at the end close the table section and the
        /// outer section, in that order.
        /// </summary>
        private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
        {
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            string search = "";

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
            sb.Append(WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            sb.Append(WebForm.BeginTable("", "FilterContainerTable"));
            sb.Append("<TR><TD>");
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

            if (ShouldGenerateSearchButton())
            {
                search = GenerateSearchButtonWebForm(eventName, settings);
                // Only the exact, case-sensitive string "Right" puts the button in a second cell
                // of the same row. Any other value, null included, starts a new row below the
                // attributes.
                if (string.Equals(settings.SearchButtonLayout, "Right"))
                {
                    sb.Append("</TD><TD class=\"SearchButtonCell\">");
                    sb.Append(search);
                }
                else
                {
                    sb.Append("</TD></TR>");
                    sb.Append("<TR><TD class=\"SearchButtonCell\">");
                    sb.Append(search);
                }
            }
            // Closes whichever cell is open at this point: the attributes cell when there is no
            // button, or the button cell in either layout.
            sb.Append("</TD></TR>");
            sb.Append(WebForm.EndTable());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
        }
        /// <summary>
        /// Without an image, this emits a text button labelled with the Search setting. With an
        /// image, it emits an image whose alt attribute is added only for a non-empty tooltip; the
        /// tooltip is also passed directly.
        /// </summary>
        private static string GenerateSearchButtonWebForm(object eventName, object settings)
        {
            string search = "";
            WebPanelDesignerSettings designerSettings = (WebPanelDesignerSettings)settings;

            if (designerSettings.SearchButtonImage == null)
            {
                search = WebForm.Button("", designerSettings.SearchButtonClass.ToString(),
                                        designerSettings.Search, (string)eventName);
            }
            else
            {
                Dictionary<string, object> attributes = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(designerSettings.SearchButtonTooltip))
                {
                    attributes.Add("alt", designerSettings.SearchButtonTooltip);
                }
                search = WebForm.Image("", designerSettings.SearchButtonClass.ToString(), designerSettings.SearchButtonImage.ToString(), (string)eventName, designerSettings.SearchButtonTooltip, attributes);
            }
            return search;
        }
        #endregion

        /// <summary>
        /// The GridSearch event is wired only when the parent grid asks for grid search. Otherwise
        /// the same markup is produced with an empty event name, and the button may still appear if
        /// ShouldGenerateSearchButton allows it.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            BaseGridNode parentGrid = this.Parent as BaseGridNode;
            if (parentGrid != null && parentGrid.ShouldGenerateGridSearch())
            {
                string eventName = parentGrid.GetEventNameFromId("GridSearch");

                GenerateFiltersWebForm(eventName, ref sb, webFormPart);
            }
            else
            {
                GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
            }
            return sb.ToString();
        }
        #region Hidden filters
        /// <summary>
        /// The ".//Variable" path matches Variable elements at any depth, not only direct children.
        /// The result is a single section holding each variable's hidden markup.
        /// </summary>
        internal string GetHiddenWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            // Like the start-event code, this walks all descendant Variable elements.
            foreach (VariableNode variable in this.SelectElements(".//Variable"))
            {
                sb.Append(variable.GetHiddenWebForm());
            }
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            return sb.ToString();
        }
        #endregion
        /// <summary>
        /// Responsive counterpart of GetWebForm with the same cell and row layout rules. The outer
        /// table is sized by the SearchButtonResponsiveSizes setting, while the attributes inside
        /// use this node's ResponsiveSizes.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            WebFormNode webform = (this.FormDesignerPart.RootElement as WebFormNode);
            StringBuilder sb = new StringBuilder();
            string search = "";

            string controlName = GetControlNameFromId("MainFilterResponsiveTable");
            sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, controlName, "FilterContainerTable"));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            string containerTableName = GetControlNameFromId("FilterContainerTable");
            // Each call adds the container table name to the root form's NonDeletableTables. This
            // happens before the attributes are generated into that table.
            webform.NonDeletableTables.Add(containerTableName);
            WebFormHelper.GenerateResponsiveAttributesInFormSection(containerTableName, this.ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(WebLayoutHelper.EndTableCell());

            // Same placement rule as the web form version. The EndTableRow after this block closes
            // either the original row or the new button row.
            if (ShouldGenerateSearchButton())
            {
                search = GenerateSearchButtonAbstractForm(settings);
                if (string.Equals(settings.SearchButtonLayout, "Right"))
                {
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(search);
                    sb.Append(WebLayoutHelper.EndTableCell());
                }
                else
                {
                    sb.Append(WebLayoutHelper.EndTableRow());
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(search);
                    sb.Append(WebLayoutHelper.EndTableCell());
                }
            }
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            return sb.ToString();
        }
        /// <summary>
        /// Unlike GetWebForm, this reads the GridSearch event name from the parent grid without
        /// checking ShouldGenerateGridSearch. The image variant carries the event in an eventGX
        /// attribute and always sets title, adding alt only for a non-empty tooltip.
        /// </summary>
        private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
        {
            string search = "";
            string eventName = (this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");

            if (settings.SearchButtonImage == null)
            {
                search = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(),
                                        settings.Search, eventName);
            }
            else
            {
                Dictionary<string, object> attributes = new Dictionary<string, object>();
                attributes.Add("eventGX", eventName);
                attributes.Add("title", settings.SearchButtonTooltip);
                if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
                {
                    attributes.Add("alt", settings.SearchButtonTooltip);
                }
                search = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), attributes);
            }
            return search;
        }

        /// <summary>
        /// Appends the AdvancedFilters child's code first, when that child exists. Then it appends
        /// each descendant Variable's filter initialization in document order, so advanced-filter
        /// code always comes before variable code.
        /// </summary>
        internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
        {
            AdvancedFilters advancedFilters = this.GetChildByType<AdvancedFilters>();
            if (advancedFilters != null)
            {
                advancedFilters.AppendBeforeLoadGridStateInitializationCode(sbStart);
            }

            foreach (VariableNode variable in this.SelectElements(".//Variable"))
            {
                variable.AppendFilterInitializationCode(sbStart);
            }
        }
        /// <summary>
        /// The previous-value flag is read from the nearest BaseGridNode once, before the loop.
        /// Each variable appends its multiple-filters start code, followed by its previous-value
        /// assignment when the flag is set.
        /// </summary>
        internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
        {
            AdvancedFilters advancedFilters = this.GetChildByType<AdvancedFilters>();
            bool generatePreviousValueFilters;
            if (advancedFilters != null)
            {
                advancedFilters.AppendAfterLoadGridStateInitializationCode(sbStart);
            }
            generatePreviousValueFilters = this.GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();
            foreach (VariableNode variable in this.SelectElements(".//Variable"))
            {
                variable.AppendMultipleFiltersStartCode(sbStart);
                if (generatePreviousValueFilters)
                {
                    variable.AppendPreviousValueFilterAssignment(sbStart);
                }
            }
        }
        /// <summary>
        /// The button is dropped only when HideSearchButton is set and the form also has automatic
        /// refresh. For example, HideSearchButton set to true on a form without automatic refresh
        /// still produces a button.
        /// </summary>
        public bool ShouldGenerateSearchButton()
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            return !settings.HideSearchButton || !((FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh());
        }

        #region Helper methods
        /// <summary>
        /// Returns null when no BaseGridNode ancestor exists. Otherwise it returns the grid's
        /// GenericFilter variable name, which GetGenericFilterConditionDefaultValue uses.
        /// </summary>
        private string GetGenericFilterVariableName()
        {
            BaseGridNode parentGrid = GetParent<BaseGridNode>();
            if (parentGrid == null)
                return null;
            return parentGrid.GetVariableNameFromId("GenericFilter");
        }
        /// <summary>
        /// Both conditions must hold: the root form uses the HTML5 generator, and its layout object
        /// reports SupportsGenericFilters.
        /// </summary>
        private bool LayoutSupportsGenericFilters()
        {
            return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML5 &&
                (this.FormDesignerPart.RootElement as WebFormNode).GetLayoutObject().SupportsGenericFilters;
        }
        internal bool ShouldIncludeGenericFilter()
        {
            return IncludeGenericFilter && LayoutSupportsGenericFilters();
        }
        /// <summary>
        /// Decision table: generic filter and visible detailed filters give Combined; generic
        /// filter alone gives OnlyGeneric; detailed filters alone give OnlyDetailed; neither gives
        /// NoFilters.
        /// </summary>
        public FilterLayoutEnum GetFiltersLayout()
        {
            if (ShouldIncludeGenericFilter())
            {
                if (HasVisibleDetailedFilters())
                    return FilterLayoutEnum.Combined;
                else
                    return FilterLayoutEnum.OnlyGeneric;
            }
            else if (HasVisibleDetailedFilters())
                return FilterLayoutEnum.OnlyDetailed;
            return FilterLayoutEnum.NoFilters;
        }
        internal bool HasVisibleDetailedFilters()
        {
            // Detailed filters are the visible VariableNode elements at any depth. Matched
            // elements that are not VariableNode instances are ignored.
            return SelectElements(".//Variable").Any(v => v is VariableNode && (v as VariableNode).Visible);
        }

        #endregion

        #region Help
        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20000;
        }
        #endregion
    }
}
