/*
 * Represents the Filters section of a grid in the web panel designer and turns it into form markup
 * and Start event code. Designer properties such as the descriptions layout, summary generator,
 * generic filter options and responsive sizes get their visibility from IsVisibleProperty and
 * their defaults from GetDefaultValue, mostly from WebPanelDesignerSettings. GetWebForm renders a
 * table-based layout, while GetAbstractWebForm renders a responsive one; both put the search
 * button in the same row or in a new row depending on SearchButtonLayout. Most checks go through
 * the parent BaseGridNode and its responsive layout object from LayoutObjectCache, so the node is
 * expected to sit under a grid. The Append* methods emit initialization code from the
 * AdvancedFilters child and from every descendant Variable node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework;
using Artech.Common.Helpers.TypeDescriptor;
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
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// These three ControlDef entries declare group controls whose names follow a template
    /// containing {InternalName}; GetAbstractWebForm and GenerateSearchButtonAbstractForm resolve
    /// MainFilterResponsiveTable, FilterContainerTable and SearchButtonControl through
    /// GetControlNameFromId.
    /// </summary>
    [ControlDef("MainFilterResponsiveTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Condition, "MainFilterResponsiveTable_{InternalName}", true)]
    [ControlDef("SearchButtonControl", ControlType_Enum.Group, ControlVisibilityType_Enum.Condition, "SearchButtonControl_{InternalName}", true)]
    [ControlDef("FilterContainerTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Condition, "FilterContainerTable_{InternalName}", true)]
    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// Only Left or Top are offered, and the default comes from the designer settings'
        /// FilterDescriptionLayout through the DescriptionsLayout case in GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition(Values = "{Left;Top}")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string DescriptionsLayout
        {
            get { return GetPropertyValue<string>("DescriptionsLayout"); }
            set { SetPropertyValue("DescriptionsLayout", value); }
        }

        /// <summary>
        /// Accepts only Procedure references and allows none; the default is picked in
        /// GetDefaultValue according to the model's FilterSummaryRender setting.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("")]
        [KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
        public KBObjectReference SummaryGenerator
        {
            get { return GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
            set { SetPropertyValue("SummaryGenerator", value); }
        }

        /// <summary>
        /// Defaults to the designer settings' SummaryEmptyStateMessage through GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string SummaryEmptyStateMessage
        {
            get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); }
            set { SetPropertyValue("SummaryEmptyStateMessage", value); }
        }

        /// <summary>
        /// Shown only when LayoutSupportsCleanFiltersAction holds, and
        /// ShouldGenerateCleanFilterAction also requires this to be true before it checks the
        /// layout.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool IncludeCleanFiltersAction
        {
            get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
            set { SetPropertyValue("IncludeCleanFiltersAction", value); }
        }

        #region Generic Filters Options

        /// <summary>
        /// Shown only for CSS-only forms whose layout object supports generic filters; the default
        /// is the designer settings' IncludeGenericFilter value.
        /// </summary>
        [Category("Generic Filter")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("")]
        public bool IncludeGenericFilter
        {
            get { return GetPropertyValue<bool>("IncludeGenericFilter"); }
            set { SetPropertyValue("IncludeGenericFilter", value); }
        }

        /// <summary>
        /// The default list is built by GetConditionAttributesDefaultValue from the grid's visible
        /// text-like attributes, and the list is shown only while ShouldIncludeGenericFilter holds.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [NodePropertyDefinition(NotNull = false)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
        [Category("Generic Filter")]
        public AttributeReferenceList GenericFilterConditionAttributes
        {
            get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
            set { SetPropertyValue("GenericFilterConditionAttributes", value); }
        }

        /// <summary>
        /// The default condition is computed from GenericFilterConditionAttributes and the generic
        /// search variable, so its default depends on the attribute list chosen above.
        /// </summary>
        [Category("Generic Filter")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
        public ConditionType GenericFilterCondition
        {
            get { return GetPropertyValue<ConditionType>("GenericFilterCondition"); }
            set { SetPropertyValue("GenericFilterCondition", value); }
        }

        [BaseDesignerNodeDefaultValueResolver(null)]
        [Category("Generic Filter")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        public string GenericFilterInviteMessage
        {
            get { return GetPropertyValue<string>("GenericFilterInviteMessage"); }
            set { SetPropertyValue("GenericFilterInviteMessage", value); }
        }

        /// <summary>
        /// The default here comes from DefaultValue(true); GetDefaultValue has no case for this
        /// property.
        /// </summary>
        [Category("Generic Filter")]
        [NodePropertyDefinition()]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        public bool GenericFilterSaveState
        {
            get { return GetPropertyValue<bool>("GenericFilterSaveState"); }
            set { SetPropertyValue("GenericFilterSaveState", value); }
        }
        #endregion

        /// <summary>
        /// Shown only for CSS-only forms, and GetDefaultValue reports no default when the helper
        /// returns null.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        #region IWebFormGenerator

        /// <summary>
        /// Each property that has a visible resolver maps to one check here, and the four generic
        /// filter sub-properties share ShouldIncludeGenericFilter, so they appear only when
        /// IncludeGenericFilter is on and the layout supports it. Any other name throws
        /// WebPanelDesignerException, quoting the property name and this node's Path.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "IncludeGenericFilter":
                    return LayoutSupportsGenericFilters();
                case "IncludeCleanFiltersAction":
                    return LayoutSupportsCleanFiltersAction();
                case "GenericFilterConditionAttributes":
                case "GenericFilterCondition":
                case "GenericFilterInviteMessage":
                case "GenericFilterSaveState":
                    return ShouldIncludeGenericFilter();
                case "ResponsiveSizes":
                    //Only available in CSS only forms.
                    return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.CSSOnly);
                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Returns true with the computed value for each handled property, except ResponsiveSizes,
        /// which returns false when no default exists. An unhandled name throws instead of
        /// returning false, so each property that uses a default resolver needs a case here.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "SummaryGenerator":
                    {
                        value = null;
                        // Unless the model's FilterSummaryRender is ShowAbove, the default is the
                        // procedure named SELDAZOGetTagCollectionForFilterValues, or null if the
                        // model has no such procedure. With ShowAbove, the designer settings'
                        // DefaultSummaryGenerator is used. Either way the method returns true,
                        // even when value is null.
                        if (SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(this.Model).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != FilterSummaryRender_Enum.ShowAbove)
                        {
                            Procedure proc = Procedure.Get(this.Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
                            if (proc != null)
                                value = new KBObjectReference(proc);
                        }
                        else
                        {
                            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                            value = settings.DefaultSummaryGenerator;
                        }
                        return true;
                    }
                case "IncludeGenericFilter":
                    {
                        WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.IncludeGenericFilter;
                        return true;
                    }
                case "IncludeCleanFiltersAction":
                    // This reads SELDAZOGeneralSettings.Instance rather than the model-specific
                    // settings from GetSELDAZOGeneralSettings(this.Model) used for
                    // SummaryGenerator.
                    value = SELDAZOGeneralSettings.Instance.GetPropertyValue<bool>("IncludeCleanFiltersAction");
                    return true;
                case "GenericFilterConditionAttributes":
                    value = GetConditionAttributesDefaultValue();
                    return true;
                case "SummaryEmptyStateMessage":
                {
                    WebPanelDesignerSettings settings = null;
                    settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.SummaryEmptyStateMessage;
                        return true;
                    }
                case "GenericFilterCondition":
                    {
                        // The generic search variable is found on the parent by the id
                        // LanviRaGenericSearchField, and the condition is built against the
                        // current GenericFilterConditionAttributes, so it follows whatever
                        // attribute list is set at that moment.
                        string defaultFilter = this.Parent.GetVariableNameFromId("LanviRaGenericSearchField");
                        value = ConditionsHelper.GetDefaultConditionForStringSearch(this.Model, defaultFilter, this.GenericFilterConditionAttributes);
                        return true;
                    }
                case "GenericFilterInviteMessage":
                    {
                        WebPanelDesignerSettings settings = null;
                        settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.GenericFilterInviteMessage;
                        return true;
                    }
                case "ResponsiveSizes":
                    // A null from the helper makes this return false, which signals that no
                    // default value was produced.
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    return value != null;
                case "DescriptionsLayout":
                {
                    WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.FilterDescriptionLayout;
                        return true;
                    }
                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Returns an empty list unless the parent is a BaseGridNode. Visible grid attributes are
        /// taken first, then visible grid variables that load from an attribute. Formula attributes
        /// are skipped, only LONGVARCHAR, MEMO, BOOLEAN and VARCHAR types are kept, and an
        /// attribute already in the list is not added twice. Example: visible VARCHAR Name, NUMERIC
        /// Price and a variable based on Name give a list holding Name once.
        /// </summary>
        private AttributeReferenceList GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList conditionAttributes = new AttributeReferenceList();
            if (this.Parent is BaseGridNode)
            {
                BaseGridNode grid = this.Parent as BaseGridNode;
                foreach (IGridAttributeNode gridAtt in grid.GridAttributes.Where(att => att.Visible))
                {
                    Jalnora.Genexus.Common.Objects.Attribute att = gridAtt.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    if (att.GetPropertyValue<bool>("idATTISFORMULA")) continue;

                    if (att.Type == eDBType.LONGVARCHAR || att.Type == eDBType.MEMO || att.Type == eDBType.BOOLEAN || att.Type == eDBType.VARCHAR)
                    {
                        //Don't add the attribute if it is already in the list.
                        if (conditionAttributes.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                        {
                        conditionAttributes.ReferencedAttributes.Add(gridAtt.Attribute);
                        }
                    }
                }

                // For variables, the duplicate check compares BasedOn.ObjKey with the keys already
                // collected, and a new reference is built from the resolved attribute instead of
                // reusing a grid reference.
                foreach (IGridVariableNode var in grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
                {
                    Jalnora.Genexus.Common.Objects.Attribute att = var.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    if (att.GetPropertyValue<bool>("idATTISFORMULA")) continue;

                    if (att.Type == eDBType.LONGVARCHAR || att.Type == eDBType.MEMO || att.Type == eDBType.BOOLEAN || att.Type == eDBType.VARCHAR)
                    {
                        //Don't add the attribute if it is already in the list.
                        if (conditionAttributes.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
                        {
                            conditionAttributes.ReferencedAttributes.Add(new KBObjectReference(att));
                        }
                    }
                }
            }

            return conditionAttributes;
        }

        /// <summary>
        /// Delegates to WebFormHelper, which computes the row and cell layout for this node.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Emits an outer section, a header section with a text block showing settings.Filters,
        /// then an inner section holding the FilterContainerTable whose first cell gets the filter
        /// variables. The opening and closing calls pair up: the header section closes right away,
        /// and the table, inner section and outer section close at the end. eventName is passed to
        /// the search button and may be empty.
        /// </summary>
        private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
        {
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock("", "TextBlock_FilterTitleEDWPD", settings.Filters));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable("", "FilterContainerTable"));
            sb.Append("<TR><TD>");
            //Include filter variables
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

            if (this.ShouldGenerateSearchButton())
            {
                string searchButton = GenerateSearchButtonWebForm(eventName, settings);

                // Any layout other than Right closes the filters row and opens a new row for the
                // button; Right adds a neighbouring cell in the same row. In both cases the
                // closing tags after this block end the row left open.
                if (settings.SearchButtonLayout != "Right")
                {
                    sb.Append("</TD></TR>");
                    sb.Append("<TR><TD class=\"SearchButtonCell\">");
                    sb.Append(searchButton);
                }
                else
                {
                    sb.Append("</TD><TD class=\"SearchButtonCell\">");
                    sb.Append(searchButton);
                }
            }
            sb.Append("</TD></TR>");
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
        }

        /// <summary>
        /// With a SearchButtonImage set, the button is an image bound to eventName, and alt is
        /// added only when the tooltip is non-empty; otherwise it is a plain button labelled with
        /// settings.Search.
        /// </summary>
        private static string GenerateSearchButtonWebForm(string eventName, WebPanelDesignerSettings settings)
        {
            string image;
            if (settings.SearchButtonImage != null)
            {
                Dictionary<string, object> attributes = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
                {
                    attributes.Add("alt", settings.SearchButtonTooltip);
                }
                image = Jalnora.Genexus.Common.Helpers.WebForm.Image("", settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), eventName, settings.SearchButtonTooltip, attributes);
            }
            else
            {
                image = Jalnora.Genexus.Common.Helpers.WebForm.Button("", settings.SearchButtonClass.ToString(), settings.Search, eventName);
            }

            return image;
        }

        /// <summary>
        /// The parent is cast to BaseGridNode. The GridSearch event name is passed on only when the
        /// grid generates a grid search; otherwise the filters are rendered with an empty event
        /// name.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            BaseGridNode grid = this.Parent as BaseGridNode;
            if (grid.ShouldGenerateGridSearch())
            {
                string gridActionName = grid.GetEventNameFromId("GridSearch");
                GenerateFiltersWebForm(gridActionName, ref sb, webFormPart);
            }
            else
            {
                GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Concatenates the hidden markup of each direct child inside a single section, casting
        /// each child to VariableNode.
        /// </summary>
        internal string GetHiddenWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            foreach (BaseDesignerNode child in this.Children)
            {
                VariableNode variableNode = (VariableNode)child;
                sb.Append(variableNode.GetHiddenWebForm());
            }

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

            return sb.ToString();
        }

        /// <summary>
        /// Builds a responsive table named from MainFilterResponsiveTable, sized by the settings'
        /// SearchButtonResponsiveSizes. Its first cell holds the responsive attributes table named
        /// from FilterContainerTable, sized by this node's ResponsiveSizes. The search button goes
        /// in a neighbouring cell for the Right layout, or otherwise in a new row, and the final
        /// EndTableRow closes whichever row is open.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            WebFormNode webFormNode = (this.FormDesignerPart.RootElement as WebFormNode);
            StringBuilder sb = new StringBuilder();
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, this.GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            string filterContainerTable = this.GetControlNameFromId("FilterContainerTable");
            // The filter container table is added to the root form's NonDeletableTables before the
            // attributes are generated into it.
            webFormNode.NonDeletableTables.Add(filterContainerTable);
            WebFormHelper.GenerateResponsiveAttributesInFormSection(filterContainerTable, this.ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

            if (ShouldGenerateSearchButton())
            {
                string searchButton = GenerateSearchButtonAbstractForm(settings);
                if (settings.SearchButtonLayout == "Right")
                {
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                    sb.Append(searchButton);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                }
                else
                {
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                    sb.Append(searchButton);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                }
            }
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());

            return sb.ToString();
        }

        /// <summary>
        /// The action is always the parent grid's GridSearch event, unlike GetWebForm, which passes
        /// an empty event name when the grid does not generate a grid search. The image variant
        /// carries eventGX and title tags, and alt only when the tooltip is non-empty; without an
        /// image a button labelled settings.Search is produced.
        /// </summary>
        private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
        {
            var actionName = default(string);
            var imageUrl = default(string);
            var tagsToAdd = default(Dictionary<string, object>); 

            actionName = (this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");

            if (settings.SearchButtonImage != null)
            {
                tagsToAdd = new Dictionary<string, object>();
                tagsToAdd.Add("eventGX", actionName);
                tagsToAdd.Add("title", settings.SearchButtonTooltip);
                if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
                {
                    tagsToAdd.Add("alt", settings.SearchButtonTooltip);
                }

                imageUrl = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), tagsToAdd);
            }
            else
            {
                imageUrl = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, actionName);
            }

            return imageUrl;
        }

        /// <summary>
        /// Writes the AdvancedFilters child's before-change code first, if there is such a child,
        /// then the filter initialization code of every Variable node matched by .//Variable, in
        /// that order.
        /// </summary>
        internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
        {
            AdvancedFilters advFilters = this.GetChildByType<AdvancedFilters>();
            if (advFilters != null)
                advFilters.AppendBeforeFilterValueChangeInitializationCode(sbStart);

            foreach (VariableNode var in this.SelectElements(".//Variable"))
            {
                var.AppendFilterInitializationCode(sbStart);
            }
        }

        /// <summary>
        /// Writes the AdvancedFilters after-change code first, then for each Variable node its
        /// multiple-filters start code, followed by a previous-value assignment when the parent
        /// grid generates previous-value filters. That flag is read once before the loop.
        /// </summary>
        internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
        {
            AdvancedFilters advFilters = this.GetChildByType<AdvancedFilters>();
            if (advFilters != null)
            {
                advFilters.AppendAfterFilterValueChangeInitializationCode(sbStart);
            }

            bool multipleFilters = this.GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();
            foreach (VariableNode var in this.SelectElements(".//Variable"))
            {
                var.AppendMultipleFiltersStartCode(sbStart);
                if (multipleFilters)
                    var.AppendPreviousValueFilterAssignment(sbStart);
            }
        }

        internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
        {
            // Wraps each matching filter's active condition in parentheses and joins them with or;
            // two filters with conditions A and B give (A) or (B), and no matching filters give an
            // empty string.
            return string.Join(" or ", this.GetColumnFiltersForColumn(item).Select(var => "(" + var.GetIsActiveFilterCondition() + ")"));
        }

        /// <summary>
        /// True when any VariableNode child has an effective DisplayIn value of Column;
        /// GetFiltersLayout uses this to choose OnlyColumn.
        /// </summary>
        internal bool ContainsColumnFilters()
        {
            return this.GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
        }

        /// <summary>
        /// The checks run in a fixed order: a Default generator form or a false
        /// IncludeCleanFiltersAction returns false, and global support in the grid's layout object
        /// returns true. Otherwise the answer is the layout flag that matches GetFiltersLayout, for
        /// example SupportsCleanFiltersActionCombined for Combined, with OnlyColumn mapped to
        /// SupportsCleanFiltersActionOnlyOffSection.
        /// </summary>
        internal bool ShouldGenerateCleanFilterAction()
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default)
                return false;

            if (!this.IncludeCleanFiltersAction) return false;

            LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.Model);
            if (layoutObject.SupportsCleanFiltersActionGlobal) return true;

            FilterLayoutEnum layout = GetFiltersLayout();
            switch (layout)
            {
                case FilterLayoutEnum.None: return false;
                case FilterLayoutEnum.Combined: return layoutObject.SupportsCleanFiltersActionCombined;
                case FilterLayoutEnum.OnlyDetailed: return layoutObject.SupportsCleanFiltersActionOnlyDetailed;
                case FilterLayoutEnum.OnlyGeneric: return layoutObject.SupportsCleanFiltersActionOnlyGeneric;
                case FilterLayoutEnum.OnlyColumn: return layoutObject.SupportsCleanFiltersActionOnlyOffSection;
            }

            return false;
        }

        /// <summary>
        /// The button is omitted only when the settings hide it and the root form also has
        /// automatic refresh; if either condition is false, the button is generated.
        /// </summary>
        public bool ShouldGenerateSearchButton()
        {
            return !(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().HideSearchButton && (this.FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh());
        }

        /// <summary>
        /// Only CSS-only forms qualify. The parent grid's responsive layout key, or a default
        /// EntityKey when it has none, is looked up in LayoutObjectCache, and a missing layout
        /// object counts as no support.
        /// </summary>
        private bool LayoutSupportsGenericFilters()
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.CSSOnly) return false;

            BaseGridNode gridNode = this.GetParent<BaseGridNode>();
            KBObjectReference layoutReference = gridNode.ResponsiveLayoutObject;
            EntityKey resObject = default(EntityKey);
            if (layoutReference != null)
            {
                resObject = layoutReference.EntityKey;
            }

            LayoutObject layoutObj = LayoutObjectCache.GetLayoutObject(resObject, this.Model);
            if (layoutObj == null) return false;
            
            return layoutObj.SupportsGenericFilters;
        }

        /// <summary>
        /// Requires a CSS-only form and a cached layout object whose CleanActionControlList has at
        /// least one entry; the key lookup falls back to a default EntityKey like
        /// LayoutSupportsGenericFilters.
        /// </summary>
        public bool LayoutSupportsCleanFiltersAction()
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.CSSOnly) return false;

            KBObjectReference layoutReference = this.GetParent<BaseGridNode>().ResponsiveLayoutObject;
            LayoutObject layoutObj = LayoutObjectCache.GetLayoutObject(layoutReference != null ? layoutReference.EntityKey : default(EntityKey), this.Model);
            return layoutObj != null && layoutObj.CleanActionControlList.Any();
        }

        /// <summary>
        /// Both the user's IncludeGenericFilter choice and the layout's support are needed, so
        /// switching to a layout without generic filters turns the generic filter off even when the
        /// property is still true.
        /// </summary>
        internal bool ShouldIncludeGenericFilter()
        {
            return this.IncludeGenericFilter && LayoutSupportsGenericFilters();
        }

        /// <summary>
        /// The branches are tested in order: visible detailed filters without a generic filter give
        /// OnlyDetailed, column filters without a generic filter give OnlyColumn, a generic filter
        /// without detailed filters gives OnlyGeneric, and a generic filter with detailed filters
        /// gives Combined. Column filters affect the result only when there is no generic filter.
        /// Example: generic on plus one visible FilterPanelOrColumn variable gives Combined.
        /// </summary>
        public FilterLayoutEnum GetFiltersLayout()
        {
            if (this.HasVisibleDetailedFilters() && !ShouldIncludeGenericFilter())
            {
                return FilterLayoutEnum.OnlyDetailed;
            }
            else if (this.ContainsColumnFilters() && !ShouldIncludeGenericFilter())
            {
                return FilterLayoutEnum.OnlyColumn;
            }
            else if (!this.HasVisibleDetailedFilters() && ShouldIncludeGenericFilter())
            {
                return FilterLayoutEnum.OnlyGeneric;
            }
            else if (ShouldIncludeGenericFilter())
            {
                return FilterLayoutEnum.Combined;
            }
            else
            {
                return FilterLayoutEnum.None;
            }
        }

        internal bool HasVisibleFilterVariables()
        {
            // A Variable counts when it is visible or when its effective display location is
            // Column, even if it is not visible.
            return this.SelectElements(".//Variable").Any(v => { return (v as VariableNode).Visible || (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column; });
        }

        internal bool HasVisibleDetailedFilters()
        {
            // Stricter than HasVisibleFilterVariables: the Variable must be visible and its
            // effective display location must be FilterPanelOrColumn.
            return this.SelectElements(".//Variable").Any(v => { return (v as VariableNode).Visible && (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.FilterPanelOrColumn; });
        }

        /// <summary>
        /// Yields the VariableNode children whose IsFilterForColumn accepts the given grid item,
        /// which is the set GetContainsActiveFilterConditionForColumn joins.
        /// </summary>
        internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
        {
            return this.GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
        }

        /// <summary>
        /// Supplies the help page id used for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20000;
        }
        #endregion
    }
}
