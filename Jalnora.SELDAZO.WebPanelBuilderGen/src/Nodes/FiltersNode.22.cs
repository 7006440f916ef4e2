/*
 * Models a grid's filter section in the web panel designer. It stores filter settings as node
 * properties and answers, by property name, whether each one is visible and what its default is.
 * It renders the section as classic form markup or as a responsive abstract form, and contributes
 * Start-event code, Refresh-event code and variable declarations. Most decisions read shared
 * context from the parent BaseGridNode, the designer part's WebPanelDesignerSettings and its root
 * WebFormNode; layout capabilities come from LayoutObjectCache, keyed by the grid's
 * ResponsiveLayoutObject. ShouldIncludeGenericFilter, which needs both the IncludeGenericFilter
 * property and layout support, gates every piece of generic-search output, while per-filter work
 * is delegated to the VariableNode elements selected beneath this node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Runtime.InteropServices;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.ApplicationGenerationOptions;
using Jalnora.SELDAZO.Common.Exceptions;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The three ControlDef ids declared here are the ones this class later passes to
    /// GetControlNameFromId while building the abstract form. Each id is paired with a name
    /// template containing {InternalName}, which keeps the generated control names tied to this
    /// node's internal name.
    /// </summary>
    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false),
    ControlDef("SearchButtonControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.IfEmitted, "SearchButtonControl_{InternalName}", true),
    ControlDef("FilterContainerTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.IfEmitted, "FilterContainerTable_{InternalName}", true),
    ControlDef("MainFilterResponsiveTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.IfEmitted, "MainFilterResponsiveTable_{InternalName}", true)]
    public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells, IVariablesGenerator, IVariablesDefinitionGenerator, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.IFiltersComponent
    {
        #region Properties
        #region DescriptionsLayout
        /// <summary>
        /// Values limits the layout to Left or Top. When no value has been set, GetDefaultValue
        /// supplies it from the designer settings' FilterDescriptionLayout.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange"),
        NodePropertyDefinition(Values = "{Left;Top}")]
        public string DescriptionsLayout
        {
            get
            {
                return this.GetPropertyValue<string>("DescriptionsLayout");
            }
            set
            {
                this.SetPropertyValue("DescriptionsLayout", value);
            }
        }
        #endregion

        #region SummaryGenerator
        /// <summary>
        /// Holds a reference to a Procedure, and AllowNone permits an empty reference. The default
        /// depends on the general FilterSummaryRender setting, as traced in GetDefaultValue, and
        /// IFiltersComponent.SummaryGenerator resolves this reference to the actual Procedure.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(""),
        Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Procedure), AllowNone = true, AllowMissingObject = false)]
        public KBObjectReference SummaryGenerator
        {
            get
            {
                return this.GetPropertyValue<KBObjectReference>("SummaryGenerator");
            }
            set
            {
                this.SetPropertyValue("SummaryGenerator", value);
            }
        }
        #endregion

        #region SummaryEmptyStateMessage
        /// <summary>
        /// Its default is copied from the designer settings' SummaryEmptyStateMessage in
        /// GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("")]
        public string SummaryEmptyStateMessage
        {
            get
            {
                return this.GetPropertyValue<string>("SummaryEmptyStateMessage");
            }
            set
            {
                this.SetPropertyValue("SummaryEmptyStateMessage", value);
            }
        }
        #endregion

        #region IncludeCleanFiltersAction
        /// <summary>
        /// Its visibility in the designer is decided by LayoutSupportsCleanFiltersAction, and its
        /// default comes from the global SELDAZO settings. Setting it true is necessary but not
        /// sufficient: ShouldGenerateCleanFilterAction also checks the generator type and the
        /// layout's flags.
        /// </summary>
        [BaseDesignerNodeVisibleResolver(""),
        NodePropertyDefinition,
            BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool IncludeCleanFiltersAction
        {
            get
            {
                return this.GetPropertyValue<bool>("IncludeCleanFiltersAction");
            }
            set
            {
                this.SetPropertyValue("IncludeCleanFiltersAction", value);
            }
        }
        #endregion

        #region IncludeGenericFilter
        /// <summary>
        /// This is only the user's request. Every generation path reads ShouldIncludeGenericFilter
        /// instead, which also requires the grid's layout object to report SupportsGenericFilters,
        /// so a true value here can still produce no generic filter.
        /// </summary>
        [
        Category("Generic Filter"),
        NodePropertyDefinition,
        BaseDesignerNodeDefaultValueResolver("OnParentChange"),
        BaseDesignerNodeVisibleResolver("")]
        public bool IncludeGenericFilter
        {
            get
            {
                return this.GetPropertyValue<bool>("IncludeGenericFilter");
            }
            set
            {
                this.SetPropertyValue("IncludeGenericFilter", value);
            }
        }
        #endregion

        #region GenericFilterConditionAttributes
        /// <summary>
        /// NotNull is false, so the list may be absent. The default is computed by
        /// GetConditionAttributesDefaultValue from the parent grid's string-searchable columns and
        /// attribute-based variables, and the same list feeds the default GenericFilterCondition
        /// and the generated search collection code.
        /// </summary>
        [
        NodePropertyDefinition(NotNull = false),
        Category("Generic Filter"),
        BaseDesignerNodeDefaultValueResolver("OnParentChange"),
        BaseDesignerNodeVisibleResolver("IncludeGenericFilter"),
        Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
        public AttributeReferenceList GenericFilterConditionAttributes
        {
            get
            {
                return this.GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes");
            }
            set
            {
                this.SetPropertyValue("GenericFilterConditionAttributes", value);
            }
        }
        #endregion

        #region GenericFilterCondition
        /// <summary>
        /// Shown only while the generic filter is effectively included. Its default is built from
        /// the grid's generic search variable name together with the current
        /// GenericFilterConditionAttributes, so changing that attribute list changes the default
        /// condition.
        /// </summary>
        [
        Category("Generic Filter"),
        NodePropertyDefinition,
        BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes"),
        BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        public ConditionType GenericFilterCondition
        {
            get
            {
                // Unlike the other properties, which go through GetPropertyValue, the getter reads
                // the stored value through ConditionType.GetConditionTypePropertyValue over the
                // node's Attributes. The setter still stores it under the same
                // "GenericFilterCondition" key.
                return Jalnora.SELDAZO.Common.Types.ConditionType.GetConditionTypePropertyValue(this.Attributes, "GenericFilterCondition");
            }
            set
            {
                this.SetPropertyValue("GenericFilterCondition", value);
            }
        }
        #endregion

        #region GenericFilterInviteMessage
        /// <summary>
        /// The default is copied from the designer settings' GenericFilterInviteMessage. It is
        /// shown only while ShouldIncludeGenericFilter holds.
        /// </summary>
        [Category("Generic Filter"),
        NodePropertyDefinition,
        BaseDesignerNodeDefaultValueResolver(null),
        BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        public string GenericFilterInviteMessage
        {
            get
            {
                return this.GetPropertyValue<string>("GenericFilterInviteMessage");
            }
            set
            {
                this.SetPropertyValue("GenericFilterInviteMessage", value);
            }
        }
        #endregion

        #region GenericFilterSaveState
        /// <summary>
        /// This is the only property in the class with no case in GetDefaultValue; it carries
        /// DefaultValue(true) instead. Like the other generic-filter options, its visibility
        /// follows ShouldIncludeGenericFilter.
        /// </summary>
        [
        Category("Generic Filter"),
        NodePropertyDefinition,
        BaseDesignerNodeVisibleResolver("IncludeGenericFilter"),
        DefaultValue(true)]
        public bool GenericFilterSaveState
        {
            get
            {
                return this.GetPropertyValue<bool>("GenericFilterSaveState");
            }
            set
            {
                this.SetPropertyValue("GenericFilterSaveState", value);
            }
        }
        #endregion

        #region ResponsiveSizes
        /// <summary>
        /// Shown only under the Custom web form generator, per IsVisibleProperty.
        /// GetAbstractWebForm passes it to the helper that lays out the filter attributes inside
        /// the responsive container.
        /// </summary>
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange"), BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode"),
        NodePropertyDefinitionAttribute]
        public ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }
            set
            {
                this.SetPropertyValue("ResponsiveSizes", value);
            }
        }
        #endregion

        #endregion

        #region INodeIsVisibleProperty
        /// <summary>
        /// Maps each property name that has a visibility rule to a condition evaluated live against
        /// the current generator, layout and flags. Names without a case, such as
        /// DescriptionsLayout or SummaryGenerator, reach the exception below, so any property that
        /// gains a visibility resolver needs a case here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    // The cast assumes the designer's root element is a WebFormNode; the same
                    // check on the generator type recurs in several methods below.
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Custom;
                case "GenericFilterSaveState":
                case "GenericFilterInviteMessage":
                case "GenericFilterCondition":
                    // The generic-filter sub-options follow the effective inclusion, so they
                    // disappear both when the user turns the filter off and when the layout cannot
                    // host it.
                    return this.ShouldIncludeGenericFilter();
                case "IncludeGenericFilter":
                    // IncludeGenericFilter itself is offered only when the layout supports generic
                    // filters at all.
                    return LayoutSupportsGenericFilters();
                case "GenericFilterConditionAttributes":
                    return this.ShouldIncludeGenericFilter();
                case "IncludeCleanFiltersAction":
                    return LayoutSupportsCleanFiltersAction();
            }
            // The message is formatted with the unhandled property name and this node's path to
            // show where the lookup failed.
            throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }
        #endregion      
        #region INodeGetDefaultProperty
        /// <summary>
        /// Returns true with value set when a default exists. The settings are fetched once up
        /// front even though only some cases use them, and an unknown name throws rather than
        /// returning false. ResponsiveSizes is the only case that can report no default.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            value = null;
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            switch (propertyName)
            {
                case "SummaryGenerator":
                    value = null;
                    // With any FilterSummaryRender other than Text, the default is a reference to
                    // the procedure named SELDAZOGetTagCollectionForFilterValues in this model. If
                    // that procedure is missing, value stays null but the method still returns
                    // true, so the default is an empty reference. With Text, the designer
                    // settings' DefaultSummaryGenerator is used.
                    if (Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(this.Model).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != FilterSummaryRender_Enum.Text)
                    {
                        Procedure tagsProcedure = Procedure.Get(this.Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
                        if (tagsProcedure != null)
                            value = new KBObjectReference(tagsProcedure);
                    }
                    else
                        value = settings.DefaultSummaryGenerator;
                    return true;
                case "IncludeCleanFiltersAction":
                    // This default reads SELDAZOGeneralSettings.Instance, whereas the
                    // SummaryGenerator case obtains its settings through
                    // GetSELDAZOGeneralSettings(this.Model).
                    value = Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Instance.GetPropertyValue<bool>("IncludeCleanFiltersAction");
                    return true;
                case "ResponsiveSizes":
                    // A null from the helper makes the method return false, signalling that no
                    // default could be produced.
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);               
                    return value != null;
                case "DescriptionsLayout":
                    value = settings.FilterDescriptionLayout;
                    return true;

                case "GenericFilterInviteMessage":
                    value = settings.GenericFilterInviteMessage;
                    return true;
                case "GenericFilterConditionAttributes":
                    value = GetConditionAttributesDefaultValue();
                    return true;
                case "SummaryEmptyStateMessage":
                    value = settings.SummaryEmptyStateMessage;
                    return true;
                case "IncludeGenericFilter":
                    value = settings.IncludeGenericFilter;
                    return true;
                case "GenericFilterCondition":
                    // The generic search variable name is resolved from the parent node's
                    // "LanviRaGenericSearchField" id. Reading GenericFilterConditionAttributes
                    // here means that property's own default may be resolved first.
                    value = Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetDefaultConditionForStringSearch(this.Model, this.Parent.GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes);
                    return true;

                default:
                    throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }
        #endregion

        #region AddAttributeToGenericFilter([...])
        /// <summary>
        /// Qualifies a grid column for the generic filter. Hidden columns, and columns whose
        /// reference does not resolve to an Attribute in the given model, are rejected before the
        /// type checks in the overload below.
        /// </summary>
        public static bool AddAttributeToGenericFilter(IGridAttributeNode gridAttributeNode, KBModel model)
        {
            if (!gridAttributeNode.Visible)
                return false;
            Jalnora.Genexus.Common.Objects.Attribute att = gridAttributeNode.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
            if (att == null)
                return false;
            return FiltersNode.AddAttributeToGenericFilter(att);
        }
        #endregion
        #region AddAttributeToGenericFilter([...])
        public static bool AddAttributeToGenericFilter(Jalnora.Genexus.Common.Objects.Attribute att)
        {
            // An attribute whose idATTISFORMULA property is true is rejected first. After that,
            // only CHARACTER, VARCHAR, LONGVARCHAR and NUMERIC types qualify, so a DATE attribute,
            // for example, returns false.
            if (att.GetPropertyValue<bool>("idATTISFORMULA") == true)
                return false;
            return att.Type == eDBType.CHARACTER || att.Type == eDBType.VARCHAR || att.Type == eDBType.LONGVARCHAR || att.Type == eDBType.NUMERIC;
        }
        #endregion

        #region GetConditionAttributesDefaultValue
        /// <summary>
        /// Builds the default condition-attribute list. The result is empty when the parent is not
        /// a BaseGridNode; otherwise it holds qualifying visible grid attributes first, in grid
        /// order, followed by attributes behind visible variables that load from an attribute.
        /// </summary>
        private AttributeReferenceList GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList value = new Jalnora.SELDAZO.Common.Types.AttributeReferenceList();
            BaseGridNode grid = this.Parent as BaseGridNode;
            if (grid == null)
                return value;
            // The All check keeps the list free of duplicates: a column whose entity key is
            // already present is skipped, so each attribute appears once even if the grid shows it
            // twice.
            foreach (IGridAttributeNode gridAtt in grid.GridAttributes.Where(delegate(IGridAttributeNode att) { return FiltersNode.AddAttributeToGenericFilter(att, grid.FormDesignerPart.Model); }))
                if (value.ReferencedAttributes.All(delegate(Jalnora.Architecture.Common.Objects.KBObjectReference refAtt) { return refAtt.EntityKey != gridAtt.Attribute.EntityKey; }))
                    value.ReferencedAttributes.Add(gridAtt.Attribute);
            foreach (IGridVariableNode var in grid.GridVariables.Where(delegate(IGridVariableNode v) { return v.ShouldLoadFromAttribute() && v.Visible == true; }))
            {
                // A variable's BasedOn that doesn't resolve to an Attribute yields null and is
                // skipped. A resolved attribute must also pass the formula and type checks, and it
                // is added only if no existing entry matches its object key.
                Jalnora.Genexus.Common.Objects.Attribute attr = var.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                if (attr != null && FiltersNode.AddAttributeToGenericFilter(attr))
                    if (value.ReferencedAttributes.All(delegate(Jalnora.Architecture.Common.Objects.KBObjectReference refAtt) { return refAtt.EntityKey != var.BasedOn.ObjKey; }))
                        value.ReferencedAttributes.Add(new Jalnora.Architecture.Common.Objects.KBObjectReference(attr));
            }
            return value;
        }
        #endregion

        #region GetRowsCells
        public string[][] GetRowsCells()
        {
            // Delegates entirely to WebFormHelper, passing this node.
            return WebFormHelper.GetRowsCells(this);
        }
        #endregion

        #region GetWebForm
        /// <summary>
        /// Classic markup path. When the grid generates grid search, the search button is bound to
        /// the grid's GridSearch event name; otherwise it is given an empty event name. The parent
        /// is assumed to be a BaseGridNode.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            BaseGridNode baseGridNode = this.Parent as BaseGridNode;
            if (baseGridNode.ShouldGenerateGridSearch())
            {
                GenerateFiltersWebForm((string)baseGridNode.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
            }
            else
            {
                GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
            }
            return sb.ToString();
        }
        #endregion  
        #region GetHiddenWebForm
        internal string GetHiddenWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // Wraps the hidden markup of all children in a single section. The foreach casts each
            // child to VariableNode, so every direct child must be one.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

            foreach (VariableNode var in this.Children)
                sb.Append(var.GetHiddenWebForm());

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            return sb.ToString();
        }
        #endregion

        #region GetAbstractWebForm
        /// <summary>
        /// Responsive layout path. It opens a responsive table sized by the settings'
        /// SearchButtonResponsiveSizes, puts the filter attributes in the first cell of a container
        /// table, and then places the search button according to SearchButtonLayout.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
            StringBuilder sb = new StringBuilder();
            string searchForm;
            string KBControlId;
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, (string)this.GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            KBControlId = (string)this.GetControlNameFromId("FilterContainerTable");
            // The container table's control name is recorded in the root WebFormNode's
            // NonDeletableTables before the helper fills that table with the filter attributes.
            webFormNode.NonDeletableTables.Add(KBControlId);
            WebFormHelper.GenerateResponsiveAttributesInFormSection(KBControlId, this.ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            // With layout "Right" the result is one row holding the filters cell and the button
            // cell. With any other value, compared case-sensitively, the row is closed and the
            // button goes into a new row beneath; the shared EndTableRow after this block closes
            // whichever row is open.
            if (this.ShouldGenerateSearchButton())
            {
                searchForm = GenerateSearchButtonAbstractForm(settings);
                if (settings.SearchButtonLayout == "Right")
                {
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                    sb.Append(searchForm);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                }
                else
                {
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                    sb.Append(searchForm);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                }
            }
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
            return sb.ToString();
        }
        #endregion
        #region GenerateFiltersWebForm
        /// <summary>
        /// Emits an outer section, a header section holding a title text block captioned with
        /// settings.Filters, and an inner section containing the FilterContainerTable. The raw TR
        /// and TD strings have to balance across both button layouts, as traced below.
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

            //Search filters            
            sb.Append("<TR><TD>");
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

            // Trace of the row markup. With "Right": <TR><TD>filters</TD><TD
            // class="SearchButtonCell">button</TD></TR>. With any other layout:
            // <TR><TD>filters</TD></TR><TR><TD class="SearchButtonCell">button</TD></TR>. Without
            // a button: <TR><TD>filters</TD></TR>. In every case the closing tags come from the
            // shared append after this block.
            if (this.ShouldGenerateSearchButton())
            {
                string wfSearchButton = (string)GenerateSearchButtonWebForm(eventName, settings);
                if (settings.SearchButtonLayout == "Right")
                {
                    sb.Append("</TD><TD class=\"SearchButtonCell\">");
                    sb.Append(wfSearchButton);
                }
                else
                {
                    sb.Append("</TD></TR>");
                    sb.Append("<TR><TD class=\"SearchButtonCell\">");
                    sb.Append(wfSearchButton);
                }
            }
            sb.Append("</TD></TR>");

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
        }

        /// <summary>
        /// Both parameters are typed object and cast inside, so the caller must pass
        /// WebPanelDesignerSettings and a string event name, or the casts throw. A non-null
        /// SearchButtonImage produces an image control; otherwise a button captioned with
        /// settings.Search is produced.
        /// </summary>
        private static string GenerateSearchButtonWebForm(object eventName, object settings)
        {
            string WebFormSearchButton;
            if (((WebPanelDesignerSettings)settings).SearchButtonImage != null)
            {
                Dictionary<string, object> searchButtonAttributes = new Dictionary<string, object>();

                // The alt attribute is added only for a non-empty tooltip, while the tooltip
                // itself is still passed to the image helper as a separate argument.
                if (!string.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
                    searchButtonAttributes.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);

                WebFormSearchButton = (string)Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Empty, ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(), (string)eventName, ((WebPanelDesignerSettings)settings).SearchButtonTooltip, searchButtonAttributes);
            }
            else
            {
                WebFormSearchButton = (string)Jalnora.Genexus.Common.Helpers.WebForm.Button(string.Empty, ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).Search, (string)eventName);
            }
            return WebFormSearchButton;
        }
        #endregion

        #region GenerateSearchButtonAbstractForm
        /// <summary>
        /// The abstract-form button is always bound to the grid's GridSearch event, unlike the
        /// classic path, which uses an empty event name when grid search is not generated. The
        /// control name comes from the SearchButtonControl id.
        /// </summary>
        private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
        {
            string KBEventId;
            string searchButton;
            Dictionary<string, object> attributes;
            KBEventId = (string)(this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");
            if (settings.SearchButtonImage != null)
            {
                // eventGX and title are always added, title even when the tooltip is empty; alt is
                // added only for a non-empty tooltip.
                attributes = new Dictionary<string, object>();
                attributes.Add("eventGX", KBEventId);
                attributes.Add("title", settings.SearchButtonTooltip);
                if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
                    attributes.Add("alt", settings.SearchButtonTooltip);
                searchButton = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image((string)this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), attributes);
            }
            else
            {
                searchButton = (string)Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button((string)this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, KBEventId);
            }
            return searchButton;
        }
        #endregion

        #region AppendStartEventBeforeLoadStateFilterInitializationCode
        /// <summary>
        /// Append the startup code for each filter.        
        /// </summary>
        internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
        {
            // Each matched filter appends its own code directly into sbStart, in the order
            // SelectElements returns them; this node adds nothing of its own.
            foreach (VariableNode filter in this.SelectElements(".//Variable"))
            {
                filter.AppendFilterInitializationCode(sbStart);
            }
        }
        #endregion

        #region ContainsFilter
        public bool ContainsFilter(VariableNode var)
        {
            // Membership uses the same .//Variable selection as the code generators, compared with
            // VariableNode's default equality.
            return this.SelectElements(".//Variable").Contains(var);
        }
        #endregion
        #region AppendStartEventAfterLoadStateInitializationCode
        /// <summary>
        /// The generic filter's previous-value assignment is written once, first, and only when the
        /// filter is effectively included and the grid's ShouldGeneratePreviousValueFilters is
        /// true. Every filter then always appends its multiple-filters start code; its own
        /// previous-value assignment follows only under the same grid flag. For example, with the
        /// grid flag false, only the multiple-filters code is emitted for each filter.
        /// </summary>
        internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
        {
            BaseGridNode g = this.GetParent<BaseGridNode>();
            bool shouldBeGenericFilterUsedForThisGrid = g.ShouldGeneratePreviousValueFilters();
            if (this.ShouldIncludeGenericFilter() && shouldBeGenericFilterUsedForThisGrid)
                g.AppendPreviousValueGenericFilterAssignment(sbStart);
            foreach (VariableNode filter in this.SelectElements<VariableNode>(".//Variable"))
            {
                filter.AppendMultipleFiltersStartCode(sbStart);
                if (shouldBeGenericFilterUsedForThisGrid)
                    filter.AppendPreviousValueFilterAssignment(sbStart);
            }
        }
        #endregion

        #region AppendGridRefreshEventInitializationCode
        internal void AppendGridRefreshEventInitializationCode(StringBuilder sb)
        {
            // Refresh initialization currently consists only of the string-search collection
            // update below.
            this.AppendStringSearchDomainUpdateCode(sb);
        }
        #endregion

        #region AppendStringSearchDomainUpdateCode
        /// <summary>
        /// Emits collection-initialization code for the generic search variable, when that filter
        /// is included, and then for each filter of type UsingEqualOrEnumeratedDomain, using that
        /// filter's own variable and condition attributes. The parameterless GetVariables and
        /// GetDynamicVariables declare variables for exactly the same pairs, so the three methods
        /// must change together.
        /// </summary>
        internal void AppendStringSearchDomainUpdateCode(StringBuilder sb)
        {
            if (this.ShouldIncludeGenericFilter())
                Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, this.Model, (string)this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes);
            foreach (VariableNode var in this.SelectElements<VariableNode>(".//Variable").Where(delegate(VariableNode v)
            {
                return v.Type == FilterType.UsingEqualOrEnumeratedDomain;
            }))
            {
                Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, this.Model, (string)var.GetVariableNameFromId("Variable"), var.ConditionAttributes);
            }
        }
        #endregion

        #region GetContainsActiveFilterConditionForColumn
        internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
        {
            // Each column filter's active condition is parenthesised and joined with " or ". For
            // example, filters with conditions A and B give "(A) or (B)", and a column with no
            // filters gives an empty string.
            return string.Join(" or ", this.GetColumnFiltersForColumn(item).Select(var => "(" + var.GetIsActiveFilterCondition() + ")").ToArray());
        }
        #endregion

        #region ContainsColumnFilters()
        internal bool ContainsColumnFilters()
        {
            // True when any VariableNode returned by GetChildrenByType is effectively displayed in
            // a column; GetFiltersLayout uses this to detect the OffSection case.
            return this.GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
        }
        #endregion

        #region ShouldGenerateCleanFilterAction
        /// <summary>
        /// Checked in order: the Classic generator never gets the action; the property must be
        /// true; a layout with global support always allows it. Otherwise the flag matching
        /// GetFiltersLayout decides; for example, a Generic layout yields
        /// SupportsCleanFiltersActionOnlyGeneric. The layout object is cast without a null check,
        /// so the grid's ResponsiveLayoutObject must resolve.
        /// </summary>
        internal bool ShouldGenerateCleanFilterAction()
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic)
                return false;
            if (!this.IncludeCleanFiltersAction)
                return false;
            LayoutObject layout =
                (LayoutObject)LayoutObjectCache.GetLayoutObject(
                    this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.Model);
            if (layout.SupportsCleanFiltersActionGlobal)
                return true;
            switch (GetFiltersLayout())
            {
                case FilterLayoutEnum.None:
                    return false;
                case FilterLayoutEnum.Generic:
                    return layout.SupportsCleanFiltersActionOnlyGeneric;
                case FilterLayoutEnum.Detailed:
                    return layout.SupportsCleanFiltersActionOnlyDetailed;
                case FilterLayoutEnum.Combined:
                    return layout.SupportsCleanFiltersActionCombined;
                case FilterLayoutEnum.OffSection:
                    return layout.SupportsCleanFiltersActionOnlyOffSection;
                default:
                    return false;
            }
        }
        #endregion
        #region ShouldGenerateSearchButton
        public bool ShouldGenerateSearchButton()
        {
            // The button is omitted only when HideSearchButton is true and the root form also has
            // automatic refresh. If HideSearchButton is true but refresh is manual, the button is
            // still generated so a search can be triggered.
            return !this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().HideSearchButton ||
                     !(this.FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh();
        }
        #endregion

        #region LayoutSupportsGenericFilters()
        private bool LayoutSupportsGenericFilters()
        {
            // Generic filters require the Custom generator. A missing layout reference is passed
            // on as a null key via ?., and a null cache result counts as unsupported rather than
            // throwing.
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Custom)
                return false;
            KBObjectReference layoutReference = this.GetParent<BaseGridNode>().ResponsiveLayoutObject;
            object _object = LayoutObjectCache.GetLayoutObject(layoutReference?.EntityKey, this.Model);
            if (_object == null)
                return false;
            return ((Jalnora.SELDAZO.Common.LayoutObject)_object).SupportsGenericFilters;
        }
        #endregion

        #region LayoutSupportsCleanFiltersAction()
        public bool LayoutSupportsCleanFiltersAction()
        {
            BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
            // Drives the visibility of IncludeCleanFiltersAction: the generator must be Custom and
            // the layout must list at least one clean-action control. Because && short-circuits,
            // the layout cache is not consulted under other generators.
            return 
                ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Custom) &&
                ((LayoutObject)LayoutObjectCache.GetLayoutObject(parentGrid.ResponsiveLayoutObject.EntityKey, Model)).CleanActionControlList.Any();
        }
        #endregion    

        #region ShouldIncludeGenericFilter
        internal bool ShouldIncludeGenericFilter()
        {
            // Central gate used by visibility, default values, Start and Refresh code, variable
            // declarations and IFiltersComponent.IncludeGenericFilter.
            return this.IncludeGenericFilter && this.LayoutSupportsGenericFilters();
        }
        #endregion
        #region GetFiltersLayout
        public FilterLayoutEnum GetFiltersLayout()
        {
            // Classification: generic plus visible detailed filters gives Combined; generic alone
            // gives Generic; detailed alone gives Detailed; neither but a column filter exists
            // gives OffSection; anything else gives None. For example, a layout without generic
            // support and only column filters yields OffSection.
            if (ShouldIncludeGenericFilter())
            {
                if (HasVisibleDetailedFilters())
                    return FilterLayoutEnum.Combined;
                else
                    return FilterLayoutEnum.Generic;
            }
            else if (HasVisibleDetailedFilters())
                return FilterLayoutEnum.Detailed;
            else // No visible filter
                if (this.ContainsColumnFilters())
                    return FilterLayoutEnum.OffSection;
                else
                return FilterLayoutEnum.None;
        }
        #endregion

        #region HasVisibleFilterVariables
        internal bool HasVisibleFilterVariables()
        {
            // A filter counts when it is visible, or when it is effectively displayed in a column
            // even if hidden. Each match is used as a VariableNode, so the selection must return
            // only VariableNode elements.
            return this.SelectElements(".//Variable").Any(v => (v as VariableNode).Visible || (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
        }
        #endregion
        #region HasVisibleDetailedFilters
        internal bool HasVisibleDetailedFilters()
        {
            // Stricter than HasVisibleFilterVariables: the filter must be visible and effectively
            // displayed in the Filters area, so column filters never count.
            return this.SelectElements(".//Variable").Any(v => (v as VariableNode).Visible && (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Filters);
        }
        #endregion
        #region GetColumnFiltersForColumn
        internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
        {
            // Candidates come from GetChildrenByType, and each VariableNode decides through
            // IsFilterForColumn whether it applies to the given column.
            return this.GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
        }
        #endregion

        #region IFiltersComponent Members

        Procedure IFiltersComponent.SummaryGenerator
        {
            get
            {
                // Yields null both when no reference is set and when the reference does not
                // resolve to a Procedure in this model.
                var summaryGeneratorRef = this.SummaryGenerator;
                return summaryGeneratorRef == null ? null : summaryGeneratorRef.GetKBObject(this.Model) as Procedure;
            }
        }

        string IFiltersComponent.GenericFilterVariableName
        {
            get
            {
                // The generic search variable's name is resolved from the parent grid's
                // "LanviRaGenericSearchField" id, the same id used for the default condition and
                // the generated search code.
                return (string)(this.Parent as BaseGridNode).GetVariableNameFromId("LanviRaGenericSearchField");
            }
        }

        bool IFiltersComponent.IncludeGenericFilter
        {
            // Exposes the effective inclusion, not the raw property, so consumers see false
            // whenever the layout lacks generic-filter support.
            get { return this.ShouldIncludeGenericFilter(); }
        }

        IEnumerable<IFilterAttribute> IFiltersComponent.FilterAttributes
        {
            // Ordinary filters are all VariableNodes except those under an AdvancedFilters parent;
            // the next member returns the ones under this node's AdvancedFilters child.
            get { return GetNodesByType<VariableNode>().Where(f => !f.IsInsideParentType<AdvancedFilters>()); }
        }

        IEnumerable<Jalnora.SELDAZO.Common.IFilterAttribute> IFiltersComponent.AdvancedFilterAttributes
        {
            // An absent AdvancedFilters child gives an empty sequence instead of null.
            get { return GetChildByType<AdvancedFilters>()?.GetNodesByType<VariableNode>() ?? Enumerable.Empty<VariableNode>(); }
        }

        int IFiltersComponent.OptionalAdvancedFilterAttributesCount
        {
            // Zero when there is no AdvancedFilters child.
            get { return GetChildByType<AdvancedFilters>()?.GetOptionalFilterCount() ?? 0; }
        }

        AttributeReferenceList IFiltersComponent.GenericFilterConditionAttributes
        {
            get { return this.GenericFilterConditionAttributes; }
        }

        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Adds no form variables; variable declarations for this node come from the
            // parameterless GetVariables and from GetDynamicVariables.
            return Enumerable.Empty<FormVariable>();
        }
        #endregion

        #region IVariablesDefinitionGenerator
        /// <summary>
        /// As an iterator, this is evaluated lazily and re-reads the node state on each
        /// enumeration. The generic search variables come first, then those of each
        /// enumerated-domain filter, matching the code that AppendStringSearchDomainUpdateCode
        /// emits.
        /// </summary>
        public IEnumerable<VariableDefinition> GetVariables()
        {
            if (ShouldIncludeGenericFilter())
            {
                foreach (VariableDefinition var in Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes))
                    yield return var;
            }
            foreach (VariableDefinition var in this.SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.UsingEqualOrEnumeratedDomain).SelectMany(v => Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
                yield return var;
        }
        #endregion 
        #region IDynamicVariablesGenerator
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {            
            // Builds the same sequence as the parameterless GetVariables, but eagerly, and wraps
            // each name taken from NameNoAmp in a VariableDefAttribute.
            List<VariableDefAttribute> vars = new List<VariableDefAttribute>();
            if (this.ShouldIncludeGenericFilter())
            {
                foreach (VariableDefinition var in Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes))
                    vars.Add(new VariableDefAttribute(var.NameNoAmp));
            }
            foreach (VariableDefinition var in this.SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.UsingEqualOrEnumeratedDomain).SelectMany(v => Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
                vars.Add(new VariableDefAttribute(var.NameNoAmp));
            return vars;
        }
        #endregion 

        #region GetHelpPageId
        public override int GetHelpPageId()
        {
            return 20000;
        }
        #endregion

        #region Jalnora.SELDAZO.Common.IFiltersComponent via FiltersNode wrapper methods

        IEnumerable<IFilterAttribute> IFiltersComponent.GetColumnFiltersForColumn(IStandardGridDataColumn iGridItem)
        {
            // The as cast passes null on to the internal method when the column is not an
            // IGridItem.
            return GetColumnFiltersForColumn(iGridItem as IGridItem);
        }

        string IFiltersComponent.GetContainsActiveFilterConditionForColumn(IStandardGridDataColumn iGridItem)
        {
            // Same conversion as the wrapper above, this time delegating to the active-condition
            // builder.
            return GetContainsActiveFilterConditionForColumn(iGridItem as IGridItem);
        }

        #endregion

    }
}
