/*
 * Defines the Filters node of the web panel designer. It exposes filter settings as designer
 * properties, resolves their defaults and visibility from panel settings, general settings and the
 * grid's responsive layout object, and emits the filter section markup. GetWebForm produces a
 * classic web form, GetAbstractWebForm produces a responsive layout, and both place the search
 * button either beside the filter attributes or in a row below them. During Start event
 * generation, the two Append...InitializationCode methods must run on either side of the
 * load-state code. Most logic assumes the node's parent is a BaseGridNode and that the form's root
 * element is a WebFormNode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Sm = Jalnora.SELDAZO.ObjectDesigner.Serialization;
using SModel = Artech.Common.Properties;
using K2BResources = LanviRa.Resources;
using System.IO;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using K2BFacade = Jalnora.SELDAZO.ObjectDesigner.Facade;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Types;
using Artech.Udm.Framework;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Types;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Genexus.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Objects.Grids;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Entities;
using INE = Artech.Architecture.Common.Engines;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Parts;
using Artech.Common.Collections;
using LanviRa;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;
using CommonWebFormHelper = Jalnora.SELDAZO.Common.Helpers.WebFormHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "MainFilterResponsiveTable_{InternalName}", true)]
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [ControlDef("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "SearchButtonControl_{InternalName}", true)]
    [ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "FilterContainerTable_{InternalName}", true)]
    public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// Layout of filter descriptions, restricted to Left or Top; its default is the panel
        /// setting FilterDescriptionLayout, resolved in GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition(Values = "{Left;Top}")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string DescriptionsLayout
        {
            get { return GetPropertyValue<string>("DescriptionsLayout"); }
            set { SetPropertyValue("DescriptionsLayout", value); }
        }

        /// <summary>
        /// Procedure that builds the filter summary. Its default is chosen in GetDefaultValue from
        /// the general FilterSummaryRender setting.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
        public KBObjectReference SummaryGenerator
        {
            get { return GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
            set { SetPropertyValue("SummaryGenerator", value); }
        }

        /// <summary>
        /// Message shown when the filter summary has nothing to show; its default comes from the
        /// panel's SummaryEmptyStateMessage setting.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string SummaryEmptyStateMessage
        {
            get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); }
            set { SetPropertyValue("SummaryEmptyStateMessage", value); }
        }

        /// <summary>
        /// Visible only when the responsive layout declares at least one clean action control (see
        /// LayoutSupportsCleanFiltersAction); its default comes from the general settings instance.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("")]
        public bool IncludeCleanFiltersAction
        {
            get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
            set { SetPropertyValue("IncludeCleanFiltersAction", value); }
        }

        /// <summary>
        /// Turns on the generic free-text filter, but it only takes effect through
        /// ShouldIncludeGenericFilter, which also requires layout support.
        /// </summary>
        [Category("Generic Filter")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool IncludeGenericFilter
        {
            get { return GetPropertyValue<bool>("IncludeGenericFilter"); }
            set { SetPropertyValue("IncludeGenericFilter", value); }
        }

        /// <summary>
        /// Attributes searched by the generic filter; its default is built by
        /// GetConditionAttributesDefaultValue from the visible string-like grid columns.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition(NotNull = false)]
        [Category("Generic Filter")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
        public AttributeReferenceList GenericFilterConditionAttributes
        {
            get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
            set { SetPropertyValue("GenericFilterConditionAttributes", value); }
        }

        /// <summary>
        /// The default condition is computed from the current GenericFilterConditionAttributes, so
        /// changing those attributes affects the resolved default.
        /// </summary>
        [Category("Generic Filter")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType GenericFilterCondition
        {
            get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("GenericFilterCondition"); }
            set { SetPropertyValue("GenericFilterCondition", value); }

        }
        /// <summary>
        /// Invite (placeholder) text for the generic filter box, defaulting to the panel setting of
        /// the same name.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver(null)]
        [Category("Generic Filter")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        public string GenericFilterInviteMessage
        {
            get { return GetPropertyValue<string>("GenericFilterInviteMessage"); }
            set { SetPropertyValue("GenericFilterInviteMessage", value); }

        }

        /// <summary>
        /// Unlike the other generic filter properties, its default is the fixed DefaultValue of
        /// true rather than a resolver, but its visibility still goes through IsVisibleProperty.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [Category("Generic Filter")]
        [NodePropertyDefinition()]
        [DefaultValue(true)]
        public bool GenericFilterSaveState
        {
            get { return GetPropertyValue<bool>("GenericFilterSaveState"); }
            set { SetPropertyValue("GenericFilterSaveState", value); }
        }

        /// <summary>
        /// Responsive column sizes for the filter attributes; shown only for the responsive
        /// generator, with a default resolved through WebFormHelper.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Answers visibility for every property carrying a visible resolver attribute. Any
        /// unlisted name throws WebPanelDesignerException, so a new property with that attribute
        /// needs its own case here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {

                // Hard casts the root element, so this assumes FormDesignerPart is a
                // FormDesignerPart whose root is a WebFormNode.
                case "ResponsiveSizes": return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveGenerator;
                case "IncludeGenericFilter": return this.LayoutSupportsGenericFilters();
                case "GenericFilterSaveState":
                case "GenericFilterCondition":
                case "GenericFilterConditionAttributes":
                // All four generic filter detail properties share one rule: they are shown only
                // when the generic filter is both enabled and supported by the layout.
                case "GenericFilterInviteMessage": return ShouldIncludeGenericFilter();
                case "IncludeCleanFiltersAction": return LayoutSupportsCleanFiltersAction();
                default: throw new WebPanelDesignerException(string.Format(K2BResources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Supplies default values for properties marked with a default value resolver. It returns
        /// true when value is meaningful, and it throws for names that have no case, so every
        /// resolver-marked property must be listed.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            // Panel-level designer settings, read once and used by most cases below.
            WebPanelDesignerSettings filterSettings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            switch (propertyName)
            {
                case "DescriptionsLayout":
                    value = filterSettings.FilterDescriptionLayout;
                    return true;
                case "SummaryGenerator":
                    // When the general FilterSummaryRender setting is anything other than
                    // SaveSelectableFLP, the default is the procedure named
                    // K2BGetTagCollectionForFilterValues. If that procedure does not exist, value
                    // stays null, yet the method still returns true.
                    if (((PropertiesObject)K2BGeneralSettings.GetK2BGeneralSettings(this.Model)).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != FilterSummaryRender_Enum.SaveSelectableFLP)
                    {
                        Procedure procedure = Jalnora.Genexus.Common.Objects.Procedure.Get(this.Model, new QualifiedName("K2BGetTagCollectionForFilterValues"));
                        if (procedure != null)
                            value = new KBObjectReference(procedure);
                    }
                    else
                    {
                        value = filterSettings.DefaultSummaryGenerator;
                    }
                    return true;
                case "SummaryEmptyStateMessage":
                    value = filterSettings.SummaryEmptyStateMessage;
                    return true;
                case "IncludeGenericFilter":
                    value = filterSettings.IncludeGenericFilter;
                    return true;
                case "IncludeCleanFiltersAction":
                    // Read from K2BGeneralSettings.Instance, whereas the SummaryGenerator case
                    // obtains general settings for this.Model.
                    value = ((PropertiesObject)K2BGeneralSettings.Instance).GetPropertyValue<bool>("IncludeCleanFiltersAction");
                    return true;
                case "GenericFilterCondition":
                    // Builds a string search condition that pairs the generic search variable of
                    // the parent grid with the currently configured condition attributes.
                    value = ConditionsHelper.GetDefaultConditionForStringSearch(this.Model, this.Parent.GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
                    return (true);
                case "GenericFilterConditionAttributes":
                    value = GetConditionAttributesDefaultValue();
                    return true;
                case "GenericFilterInviteMessage":
                    value = filterSettings.GenericFilterInviteMessage;
                    return true;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    // Reports a default only when the helper produced one; a null result leaves
                    // the property without a resolved default.
                    return value != null;
                default: { throw new WebPanelDesignerException(string.Format(K2BResources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path)); }
            }
        }

        /// <summary>
        /// Collects the attributes that the generic filter searches by default. These are visible
        /// grid attributes and visible grid variables loaded from attributes, whose type is
        /// VARCHAR, NVARCHAR, CHARACTER or GX_EFILE and which are not formulas. Duplicates are
        /// skipped, and the result is empty when the parent is not a BaseGridNode.
        /// </summary>
        private AttributeReferenceList GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList attrRefList = new AttributeReferenceList();
            BaseGridNode gridNode = this.Parent as BaseGridNode;
            if (gridNode == null)
                return attrRefList;
            // Only columns marked Visible are considered, so hidden grid attributes never become
            // default search targets.
            foreach (IGridAttributeNode gridAtt in from att in gridNode.GridAttributes where att.Visible select att)
            {
                Jalnora.Genexus.Common.Objects.Attribute att = gridAtt.Attribute.GetKBObject(((FormDesignerPart)FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.Attribute;

                // Formula attributes are excluded from the default search attributes.
                if (att.GetPropertyValue<bool>("idATTISFORMULA"))
                    continue;

                if (att.Type == Jalnora.Genexus.Common.eDBType.VARCHAR ||
                    att.Type == Jalnora.Genexus.Common.eDBType.NVARCHAR ||
                    att.Type == Jalnora.Genexus.Common.eDBType.CHARACTER ||
                    att.Type == Jalnora.Genexus.Common.eDBType.GX_EFILE)
                {
                    // Keeps the list unique by entity key. For example, a visible Name attribute
                    // that appears twice in the grid is added only once.
                    if (attrRefList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                        attrRefList.ReferencedAttributes.Add(gridAtt.Attribute);
                }
            }
            // Second pass over grid variables, limited to those that load from an attribute and
            // are visible, with the same formula and type checks as the first pass.
            foreach (IGridVariableNode gridAtt in from v in gridNode.GridVariables where v.ShouldLoadFromAttribute() && v.Visible select v)
            {
                Jalnora.Genexus.Common.Objects.Attribute att = gridAtt.BasedOn.GetTypedObject(((FormDesignerPart)FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.Attribute;

                if (att.GetPropertyValue<bool>("idATTISFORMULA"))
                    continue;

                if (att.Type == Jalnora.Genexus.Common.eDBType.VARCHAR ||
                    att.Type == Jalnora.Genexus.Common.eDBType.NVARCHAR ||
                    att.Type == Jalnora.Genexus.Common.eDBType.CHARACTER ||
                    att.Type == Jalnora.Genexus.Common.eDBType.GX_EFILE)
                {
                    // For variables, the referenced attribute is resolved through BasedOn and
                    // compared by ObjKey before a new reference to the attribute is added.
                    if (attrRefList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.BasedOn.ObjKey))
                        attrRefList.ReferencedAttributes.Add(new KBObjectReference(att));
                }
            }
            return attrRefList;
        }
        #region IGetRowsCells

        /// <summary>
        /// Delegates the row and cell layout of this node to WebFormHelper.GetRowsCells.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        #endregion

        #region WebForm
        /// <summary>
        /// Main function to generate filters section
        /// </summary>
        private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
        {
            // Output nests as an outer section, then a header section holding the title text
            // block, then a body section holding the FilterContainerTable. The section begun and
            // ended here must stay balanced.
            sb.Append(CommonWebFormHelper.BeginSection());
            WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            sb.Append(CommonWebFormHelper.BeginSection("Section_FiltersHeader"));
            sb.Append(WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
            sb.Append(CommonWebFormHelper.EndSection());
            sb.Append(CommonWebFormHelper.BeginSection());
            // The table opens with a single row and cell that receive the filter attributes. The
            // search button is then placed according to SearchButtonLayout.
            sb.Append(WebForm.BeginTable("", "FilterContainerTable"));
            sb.Append("<TR><TD>");
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");
            if (ShouldGenerateSearchButton())
            {
                string genericSBHtml = GenerateSearchButtonWebForm(eventName, settings);
                // With "Right", the attribute cell is closed and a second cell is opened in the
                // same row. Any other value closes the row and puts the button in a new row, so
                // the button ends up below the filters.
                if (settings.SearchButtonLayout == "Right")
                {
                    sb.Append("</TD><TD class=\"SearchButtonCell\">");
                    sb.Append(genericSBHtml);
                }
                else
                {
                    sb.Append("</TD></TR>");
                    sb.Append("<TR><TD class=\"SearchButtonCell\">");
                    sb.Append(genericSBHtml);
                }
            }
            // Closes whichever cell and row is open at this point: the attribute cell, or the
            // search button cell in either layout.
            sb.Append("</TD></TR>");
            sb.Append(WebForm.EndTable());
            sb.Append(CommonWebFormHelper.EndSection());
            sb.Append(CommonWebFormHelper.EndSection());
        }

        /// <summary>
        /// Generate a HTML form element for search button
        /// </summary>
        private static string GenerateSearchButtonWebForm(object eventName, object settings)
        {
            // Without a configured image, a plain button is rendered using the panel's Search
            // caption and the given event.
            if (((WebPanelDesignerSettings)settings).SearchButtonImage == null)
                return WebForm.Button("", ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).Search, (string)eventName);

            Dictionary<string, object> attributes = new Dictionary<string, object>();
            // The alt attribute is added only for a non-empty tooltip. The tooltip itself is still
            // passed to the image helper either way.
            if (!string.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
                attributes.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);

            return WebForm.Image("", ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(), (string)eventName, ((WebPanelDesignerSettings)settings).SearchButtonTooltip, attributes);
        }

        /// <summary>
        /// Requires the parent to be a BaseGridNode. The search button is wired to the grid's
        /// GridSearch event only when the grid generates a grid search; otherwise the event name
        /// passed down is empty.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            string genericFilterControl;
            BaseGridNode gridNode = this.Parent as BaseGridNode;
            if (gridNode.ShouldGenerateGridSearch())
            {
                genericFilterControl = gridNode.GetEventNameFromId("GridSearch");
            }
            else
            {
                genericFilterControl = string.Empty;
            }
            GenerateFiltersWebForm(genericFilterControl, ref sb, webFormPart);

            return sb.ToString();
        }

        /// <summary>
        /// Invoked for every node contains attributes on a web form
        /// </summary>
        internal string GetHiddenWebForm(WebFormPart webFormPart)
        {
            // Wraps the hidden markup of the filter variables in one section, for forms that need
            // those variables present without showing them.
            StringBuilder sb = new StringBuilder();
            //Hidden Attributes
            sb.Append(CommonWebFormHelper.BeginSection());
            {
                // Only direct children that are VariableNode are included; children of other
                // types are skipped.
                foreach (VariableNode v in this.Children.OfType<VariableNode>())
                {
                    sb.Append(v.GetHiddenWebForm());
                }
            }
            sb.Append(CommonWebFormHelper.EndSection());
            return sb.ToString();
        }
        #endregion

        #region WebLayout

        /// <summary>
        /// Responsive counterpart of GetWebForm. The whole filter block is a responsive table sized
        /// by SearchButtonResponsiveSizes, and the attributes are generated inside the
        /// FilterContainerTable cell using this node's ResponsiveSizes.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            WebFormNode pnl = ((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode;
            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            string filterContainerTable = GetControlNameFromId("FilterContainerTable");
            // Registers the filter container table as non-deletable on the root panel each time
            // the layout is generated.
            pnl.NonDeletableTables.Add(filterContainerTable);
            WebFormHelper.GenerateResponsiveAttributesInFormSection(filterContainerTable, ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(WebLayoutHelper.EndTableCell());
            if (ShouldGenerateSearchButton())
            {
                string genericSBHtml = GenerateSearchButtonAbstractForm(settings);
                // Uses the same placement rule as the classic form: "Right" adds a cell to the
                // current row, and any other value ends the row and starts a new one for the
                // button.
                if (settings.SearchButtonLayout == "Right")
                {
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(genericSBHtml);
                    sb.Append(WebLayoutHelper.EndTableCell());
                }
                else
                {
                    sb.Append(WebLayoutHelper.EndTableRow());
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(genericSBHtml);
                    sb.Append(WebLayoutHelper.EndTableCell());
                }
            }
            // Closes the row that is still open, which is either the original row or the new
            // button row.
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());

            return sb.ToString();

        }

        /// <summary>
        /// Uses the grid's GridSearch event name directly, without checking
        /// ShouldGenerateGridSearch as GetWebForm does. It also requires the parent to be a
        /// BaseGridNode.
        /// </summary>
        private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
        {
            string eventJSName = (this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");
            if (settings.SearchButtonImage == null)
                return WebLayoutHelper.Button(GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, eventJSName);

            // For an image button, the event travels in the eventGX attribute, and title is always
            // set. Alt is added only when the tooltip is non-empty.
            Dictionary<string, object> attributes = new Dictionary<string, object>();
            attributes.Add("eventGX", eventJSName);
            attributes.Add("title", settings.SearchButtonTooltip);
            if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
                attributes.Add("alt", settings.SearchButtonTooltip);

            return WebLayoutHelper.Image(GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), attributes);
        }
        #endregion
        #region Start Event Code Generation
        /// <summary>
        /// Filter initialization code is divided into two parts that are generated at diferent moments on the start event
        /// Part that initializes filters settings must be executed before load state
        /// </summary>
        /// <param name="sbStart"></param>
        internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
        {
            // Advanced filter settings are written before the per-variable initialization, and
            // only when such a child exists.
            AdvancedFilters advancedFilters = base.GetChildByType<AdvancedFilters>();
            if (advancedFilters != null)
                advancedFilters.AppendBeforeFilterValueChangeInitializationCode(sbStart);
            // Each Variable element found under this node appends its own filter initialization
            // code.
            foreach (VariableNode v in SelectElements(@".//Variable"))
                v.AppendFilterInitializationCode(sbStart);
        }

        /// <summary>
        /// Filter initialization code is divided into two parts that are generated at diferent moments on the start event
        /// Part that changes filters values must be executed after load state
        /// </summary>
        /// <param name="sbStart"></param>
        internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
        {
            // Advanced filters write their value-change code first, then each variable adds its
            // own code.
            AdvancedFilters advancedFilters = base.GetChildByType<AdvancedFilters>();
            if (advancedFilters != null)
                advancedFilters.AppendAfterFilterValueChangeInitializationCode(sbStart);

            // Computed once from the parent grid and reused for every variable in the loop below.
            bool generatePreviousValueFilters = base.GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();

            foreach (VariableNode v in SelectElements(@".//Variable"))
            {
                // For each variable, the multiple-filter start code is written before any
                // previous-value assignment, which is added only when the grid generates
                // previous-value filters.
                v.AppendMultipleFiltersStartCode(sbStart);
                if (generatePreviousValueFilters)
                    v.AppendPreviousValueFilterAssignment(sbStart);
            }
        }
        #endregion

        /// <summary>
        /// Builds an OR of the active-filter conditions of all filters tied to the given column.
        /// For example, two filters with conditions A and B yield "(A) or (B)", and a column with
        /// no filters yields an empty string.
        /// </summary>
        internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
        {
            return string.Join(" or ", from v in GetColumnFiltersForColumn(item) select "(" + v.GetIsActiveFilterCondition() + ")");
        }

        /// <summary>
        /// True when any VariableNode child is displayed in ColumnsAndHistoric. GetFiltersLayout
        /// uses this to detect the OnlyOffSection layout.
        /// </summary>
        internal bool ContainsColumnFilters() { return base.GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.ColumnsAndHistoric); }
   
        /// <summary>
        /// Decides whether a clean filters action is generated. The Angular generator and a
        /// disabled IncludeCleanFiltersAction both give false. After that, a layout with global
        /// support gives true, and otherwise the answer depends on the layout flag for the current
        /// filters layout.
        /// </summary>
        internal bool ShouldGenerateCleanFilterAction()
        {
            if ((((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AngularGenerator)
                return false;

            if (IncludeCleanFiltersAction == false)
                return false;

            // Loads the responsive layout object of the parent grid through LayoutObjectCache,
            // keyed by the layout reference's entity key.
            LayoutObject layout = (LayoutObject)LayoutObjectCache.GetLayoutObject(base.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.Model);

            if (layout.SupportsCleanFiltersActionGlobal)
                return true;

            switch (GetFiltersLayout())
            {
                case FilterLayoutEnum.None: return false;
                case FilterLayoutEnum.Combined: return layout.SupportsCleanFiltersActionCombined;
                case FilterLayoutEnum.OnlyDetailed: return layout.SupportsCleanFiltersActionOnlyDetailed;
                case FilterLayoutEnum.OnlyGeneric: return layout.SupportsCleanFiltersActionOnlyGeneric;
                case FilterLayoutEnum.OnlyOffSection: return layout.SupportsCleanFiltersActionOnlyOffSection;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Shows the button unless both conditions hold: HideSearchButton is set and the panel
        /// refreshes automatically. For example, hide set with no automatic refresh still shows the
        /// button.
        /// </summary>
        public bool ShouldGenerateSearchButton()
        {
            return !((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().HideSearchButton || !(((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).HasAutomaticRefresh();
        }

        #region ResponsiveLayoutHelpers

        /// <summary>
        /// Generic filters are supported only under the responsive generator and only when the
        /// grid's responsive layout object resolves and declares SupportsGenericFilters.
        /// </summary>
        private bool LayoutSupportsGenericFilters()
        {
            if ((((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveGenerator)
                return false;

            KBObjectReference responsiveLayoutObject = base.GetParent<BaseGridNode>().ResponsiveLayoutObject;
            // A missing layout reference is passed to the cache as a null key; a null result is
            // treated as no support.
            KBObject Layout = LayoutObjectCache.GetLayoutObject(responsiveLayoutObject != null ? responsiveLayoutObject.EntityKey : null, this.Model);
            if (Layout == null)
                return false;

            return ((Jalnora.SELDAZO.Common.LayoutObject)Layout).SupportsGenericFilters;
        }

        /// <summary>
        /// True only for the responsive generator with a resolved layout that lists at least one
        /// clean action control.
        /// </summary>
        public bool LayoutSupportsCleanFiltersAction()
        {
            if ((((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveGenerator)
                return false;
            KBObjectReference responsiveLayoutObject = base.GetParent<BaseGridNode>().ResponsiveLayoutObject;
            KBObject layout = LayoutObjectCache.GetLayoutObject(responsiveLayoutObject != null ? responsiveLayoutObject.EntityKey : null, this.Model);
            return layout != null && ((Jalnora.SELDAZO.Common.LayoutObject)layout).CleanActionControlList.Any();
        }

        /// <summary>
        /// Combines the user's choice with layout support, so enabling IncludeGenericFilter alone
        /// is not enough.
        /// </summary>
        internal bool ShouldIncludeGenericFilter()
        {
            return IncludeGenericFilter && LayoutSupportsGenericFilters();
        }

        /// <summary>
        /// Classifies the filters by checking in priority order: generic plus visible detailed
        /// filters gives Combined, then generic alone gives OnlyGeneric, then detailed alone gives
        /// OnlyDetailed, then column filters give OnlyOffSection, else None. For example, no
        /// generic filter, no visible FiltersSection variable and one ColumnsAndHistoric variable
        /// gives OnlyOffSection.
        /// </summary>
        public FilterLayoutEnum GetFiltersLayout()
        {
            if (this.ShouldIncludeGenericFilter() && this.HasVisibleDetailedFilters())
            {
                return FilterLayoutEnum.Combined;
            }
            else if (this.ShouldIncludeGenericFilter())
            {
                return FilterLayoutEnum.OnlyGeneric;
            }
            else if (this.HasVisibleDetailedFilters())
            {
                return FilterLayoutEnum.OnlyDetailed;
            }
            else if (this.ContainsColumnFilters())
            {
                return FilterLayoutEnum.OnlyOffSection;
            }
            return FilterLayoutEnum.None;
        }

        internal bool HasVisibleFilterVariables()
        {
            // Counts a variable as a visible filter if it is Visible or is displayed in
            // ColumnsAndHistoric, even when not Visible.
            return this.SelectElements(@".//Variable").Any(v => ((v as VariableNode).Visible || (v as VariableNode).GetEffectiveDisplayInValue() == (FilterDisplayIn_Enum.ColumnsAndHistoric)));
        }

        internal bool HasVisibleDetailedFilters()
        {
            // Stricter than HasVisibleFilterVariables: the variable must be both Visible and
            // displayed in the FiltersSection.
            return this.SelectElements(@".//Variable").Any(v => (v as VariableNode).Visible && (v as VariableNode).GetEffectiveDisplayInValue() == (FilterDisplayIn_Enum.FiltersSection));
        }

        internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
        {
            // Returns the VariableNode children that IsFilterForColumn matches for the item;
            // GetContainsActiveFilterConditionForColumn joins their conditions.
            return this.GetChildrenByType<VariableNode>().Where(v => (v as VariableNode).IsFilterForColumn(item));
        }

        public override int GetHelpPageId()
        {
            return 20000;
        }
        #endregion
    }
}
