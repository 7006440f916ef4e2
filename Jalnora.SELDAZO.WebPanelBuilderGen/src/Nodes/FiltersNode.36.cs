/*
 * Models the filter area of a grid in a web panel designer as a node whose properties hold filter
 * settings, with visibility and defaults resolved by property name through IsVisibleProperty and
 * GetDefaultValue. It renders the area two ways: GetWebForm builds classic table markup and
 * GetAbstractWebForm builds a responsive layout. Both place the node's attributes through
 * WebFormHelper and then an optional search button, either to the right or in a new row. Other
 * members walk the descendant Variable nodes to emit Start-event code and to work out the filter
 * layout, which decides whether a clean-filters action is generated. Most decisions read the
 * parent BaseGridNode, the root WebFormNode's generator and a cached layout object.
 */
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
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Messages = LanviRa.Resources.Messages;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The three ControlDef ids match the ids that GetAbstractWebForm and
    /// GenerateSearchButtonAbstractForm pass to GetControlNameFromId. Renaming one side without the
    /// other breaks that lookup.
    /// </summary>
    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "MainFilterResponsiveTable_{InternalName}", true)]
    [ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "FilterContainerTable_{InternalName}", true)]
    [ControlDef("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "SearchButtonControl_{InternalName}", true)]
    public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGetRowsCells
    {
        #region Properties
        /// <summary>
        /// Only Left or Top are offered. The default comes from the designer settings'
        /// FilterDescriptionLayout in GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition(Values = "{Left;Top}")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string DescriptionsLayout
        {
            get { return GetPropertyValue<string>("DescriptionsLayout"); }
            set { SetPropertyValue("DescriptionsLayout", value); }
        }

        /// <summary>
        /// Must reference a Procedure or nothing. GetDefaultValue picks the default from the
        /// general settings' filter summary render mode.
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

        /// <summary>
        /// This flag alone does not produce the action. ShouldGenerateCleanFilterAction also checks
        /// the generator and the layout object.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool IncludeCleanFiltersAction
        {
            get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
            set { SetPropertyValue("IncludeCleanFiltersAction", value); }
        }

        [NodePropertyDefinition]
        [Category("Generic Filter")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool IncludeGenericFilter
        {
            get { return GetPropertyValue<bool>("IncludeGenericFilter"); }
            set { SetPropertyValue("IncludeGenericFilter", value); }
        }

        /// <summary>
        /// The default list is built by GetConditionAttributesDefaultValue from the parent grid's
        /// visible text-typed columns.
        /// </summary>
        [NodePropertyDefinition(NotNull = false)]
        [Category("Generic Filter")]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public AttributeReferenceList GenericFilterConditionAttributes
        {
            get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
            set { SetPropertyValue("GenericFilterConditionAttributes", value); }
        }

        /// <summary>
        /// Its default resolver names GenericFilterConditionAttributes because GetDefaultValue
        /// builds the default condition from that list. Changing the attributes therefore changes
        /// the default condition.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Generic Filter")]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
        public ConditionType GenericFilterCondition
        {
            get { return GetPropertyValue<ConditionType>("GenericFilterCondition"); }
            set { SetPropertyValue("GenericFilterCondition", value); }
        }

        [NodePropertyDefinition]
        [Category("Generic Filter")]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public string GenericFilterInviteMessage
        {
            get { return GetPropertyValue<string>("GenericFilterInviteMessage"); }
            set { SetPropertyValue("GenericFilterInviteMessage", value); }
        }

        /// <summary>
        /// The default of true comes from the DefaultValue attribute, not from a resolver.
        /// GetDefaultValue has no case for this name and would throw if asked for it.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Generic Filter")]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        public bool GenericFilterSaveState
        {
            get { return GetPropertyValue<bool>("GenericFilterSaveState"); }
            set { SetPropertyValue("GenericFilterSaveState", value); }
        }

        /// <summary>
        /// Shown only for the Default web form generator, as IsVisibleProperty decides.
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

        #region IIsVisibleProperty Members

        /// <summary>
        /// Maps each property name to the check that decides whether the property is shown. Any
        /// name not listed throws a WebPanelDesignerException carrying the name and the node path.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "IncludeCleanFiltersAction":
                    return LayoutSupportsCleanFiltersAction();
                case "IncludeGenericFilter":
                    return LayoutSupportsGenericFilters();
                case "GenericFilterSaveState":
                case "GenericFilterInviteMessage":
                case "GenericFilterCondition":
                case "GenericFilterConditionAttributes":
                    // All four generic-filter details share one rule: the flag must be on and the
                    // layout must support generic filters.
                    return ShouldIncludeGenericFilter();
                case "ResponsiveSizes":
                    return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default);
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        #endregion

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Most cases return true directly, so a null value, as SummaryGenerator can yield, still
        /// counts as resolved. Only ResponsiveSizes breaks out to the final check, which reports
        /// false when the helper returns null.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "DescriptionsLayout":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().FilterDescriptionLayout;
                    return true;
                case "SummaryGenerator":
                    value = null;
                    // When the summary is not rendered as text, the default is the tag-collection
                    // procedure looked up by name in the model, or null if no such procedure
                    // exists. When it is rendered as text, the designer settings'
                    // DefaultSummaryGenerator is used.
                    if (SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(Model).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != FilterSummaryRender_Enum.Text)
                    {
                        Procedure tagsProcedure = Procedure.Get(Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
                        if (tagsProcedure != null)
                            value = new KBObjectReference(tagsProcedure);
                    }
                    else
                        value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DefaultSummaryGenerator;
                    return true;
                case "SummaryEmptyStateMessage":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SummaryEmptyStateMessage;
                    return true;
                case "IncludeCleanFiltersAction":
                    // This reads the static general settings Instance, not the per-model settings
                    // fetched for SummaryGenerator above.
                    value = Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Instance.GetPropertyValue<bool>("IncludeCleanFiltersAction");
                    return true;
                case "IncludeGenericFilter":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().IncludeGenericFilter;
                    return true;
                case "GenericFilterCondition":
                    // The condition is built from the variable the parent maps to the generic
                    // search field id, together with the current GenericFilterConditionAttributes.
                    value = ConditionsHelper.GetDefaultConditionForStringSearch(Model, Parent.GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
                    return true;
                case "GenericFilterInviteMessage":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenericFilterInviteMessage;
                    return true;
                case "GenericFilterConditionAttributes":
                    value = GetConditionAttributesDefaultValue();
                    return true;
                case "ResponsiveSizes":
                    // Unlike the other cases this uses break, so the result depends on whether the
                    // helper returned a value.
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
            return value != null;
        }

        /// <summary>
        /// When the parent is a grid, collects its visible attributes first and then its visible
        /// attribute-loaded variables. Each is skipped if it is a formula, is not of type VARCHAR,
        /// CHARACTER, LONGVARCHAR or GUID, or is already listed. Example: visible columns
        /// CustomerName (VARCHAR) and CustomerId (numeric) yield a list holding only CustomerName.
        /// Any other parent yields an empty list.
        /// </summary>
        private AttributeReferenceList GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList attList = new AttributeReferenceList();
            if (Parent is BaseGridNode)
            {
                var parentGrid = this.Parent as BaseGridNode;
                var atts = parentGrid.GridAttributes.Where<IGridAttributeNode>(att => att.Visible);
                foreach (var gridAtt in atts)
                {
                    var refAtt = gridAtt.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    // Formula attributes are left out of the search list.
                    if (refAtt.GetPropertyValue<bool>("idATTISFORMULA"))
                        continue;
                    // Only these four text-like types are kept, so numeric and date columns never
                    // become generic search targets.
                    if (refAtt.Type != eDBType.VARCHAR && refAtt.Type != eDBType.CHARACTER && refAtt.Type != eDBType.LONGVARCHAR && refAtt.Type != eDBType.GUID)
                        continue;
                    // All returns true when no listed reference shares this key, and it also
                    // returns true on an empty list, so the first candidate is always added. A
                    // false result means a duplicate, which is skipped.
                    if (!attList.ReferencedAttributes.All(reference => reference.EntityKey != gridAtt.Attribute.EntityKey))
                        continue;
                    attList.ReferencedAttributes.Add(gridAtt.Attribute);
                }
                // Only variables that load from an attribute are considered, because each is
                // resolved to its BasedOn attribute below.
                var vars = parentGrid.GridVariables.Where<IGridVariableNode>(v => v.ShouldLoadFromAttribute() && v.Visible);
                foreach (var varOrAtt in vars)
                {
                    var refVarOrAtt = varOrAtt.BasedOn.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    if (refVarOrAtt.GetPropertyValue<bool>("idATTISFORMULA"))
                        continue;
                    if (refVarOrAtt.Type != eDBType.VARCHAR && refVarOrAtt.Type != eDBType.CHARACTER && refVarOrAtt.Type != eDBType.LONGVARCHAR && refVarOrAtt.Type != eDBType.GUID)
                        continue;
                    // The duplicate check also covers attributes added in the first loop,
                    // comparing against the variable's BasedOn key.
                    if (!attList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != varOrAtt.BasedOn.ObjKey))
                        continue;
                    // A new reference is created to the resolved attribute rather than reusing the
                    // variable's BasedOn reference.
                    attList.ReferencedAttributes.Add(new KBObjectReference(refVarOrAtt));
                }
            }
            return attList;
        }

        #endregion

        #region IGetRowsCells Members

        public string[][] GetRowsCells()
        {
            // Row and cell layout is computed entirely by WebFormHelper from this node.
            return WebFormHelper.GetRowsCells(this);
        }

        #endregion

        #region IWebFormGenerator Members

        /// <summary>
        /// Builds nested sections: a header section with the filter title text block, then a
        /// section holding a one-row FilterContainerTable. The attributes go in the first cell.
        /// Traced output for a Right button: &lt;TR&gt;&lt;TD&gt;attrs&lt;/TD&gt;&lt;TD
        /// class=SearchButtonCell&gt;button&lt;/TD&gt;&lt;/TR&gt;. Otherwise:
        /// &lt;TR&gt;&lt;TD&gt;attrs&lt;/TD&gt;&lt;/TR&gt;&lt;TR&gt;&lt;TD
        /// class=SearchButtonCell&gt;button&lt;/TD&gt;&lt;/TR&gt;.
        /// </summary>
        private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
        {
            // This outer section is closed by the last EndSection, so every Begin call must stay
            // paired with an End call in reverse order.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "FilterContainerTable"));
            sb.Append("<TR><TD>");
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");
            if (ShouldGenerateSearchButton())
            {
                // eventName is empty when the grid does not generate a grid search, so the button
                // is emitted without an event.
                string toolTip = GenerateSearchButtonWebForm(eventName, settings);
                if (settings.SearchButtonLayout == "Right")
                {
                    sb.Append("</TD><TD class=\"SearchButtonCell\">");
                    sb.Append(toolTip);
                }
                else
                {
                    sb.Append("</TD></TR>");
                    sb.Append("<TR><TD class=\"SearchButtonCell\">");
                    sb.Append(toolTip);
                }
            }
            // Closes whichever cell and row is open at this point, the attributes cell or the
            // button cell, so both layouts end balanced.
            sb.Append("</TD></TR>");
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
        }

        /// <summary>
        /// Emits an image button when SearchButtonImage is set, with an alt attribute only for a
        /// non-empty tooltip. Otherwise it emits a plain button captioned with the Search setting.
        /// Both parameters are cast back to their real types, so a non-string eventName would
        /// throw.
        /// </summary>
        private static string GenerateSearchButtonWebForm(object eventName, object settings)
        {
            string toolTip;
            var settingsContainer = settings as WebPanelDesignerSettings;
            if (settingsContainer.SearchButtonImage != null)
            {
                var attributes = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(settingsContainer.SearchButtonTooltip))
                {
                    attributes.Add("alt", settingsContainer.SearchButtonTooltip);
                }
                toolTip = Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Empty, settingsContainer.SearchButtonClass.ToString(), settingsContainer.SearchButtonImage.ToString(), (string)eventName, settingsContainer.SearchButtonTooltip, attributes);
            }
            else
                toolTip = Jalnora.Genexus.Common.Helpers.WebForm.Button(string.Empty, settingsContainer.SearchButtonClass.ToString(), settingsContainer.Search, (string)eventName);
            return toolTip;
        }

        /// <summary>
        /// The GridSearch event name is attached only when the parent grid generates a grid search.
        /// In both cases the same table builder is used.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            var gridNode = Parent as BaseGridNode;
            if (gridNode.ShouldGenerateGridSearch())
            {
                string eventName = gridNode.GetEventNameFromId("GridSearch");
                GenerateFiltersWebForm(eventName, ref sb, webFormPart);
            }
            else
            {
                GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Wraps each child's hidden markup in a single section. The foreach casts each child to
        /// VariableNode, so a child of any other type would throw InvalidCastException.
        /// </summary>
        internal string GetHiddenWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            foreach (VariableNode Var in Children)
            {
                sb.Append(Var.GetHiddenWebForm());
            }
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            return sb.ToString();
        }

        /// <summary>
        /// Builds the responsive counterpart of the filter area. The container table's name is
        /// added to the root node's NonDeletableTables before attributes are generated into it, and
        /// this node's ResponsiveSizes shapes those attributes. The search button follows the same
        /// Right or new-row rule as the classic form.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            WebFormNode webFormNode = (FormDesignerPart.RootElement as WebFormNode);
            StringBuilder sb = new StringBuilder();
            // The outer table is sized by the settings' SearchButtonResponsiveSizes and named from
            // the MainFilterResponsiveTable control id.
            sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            string filterContainerTable = GetControlNameFromId("FilterContainerTable");
            webFormNode.NonDeletableTables.Add(filterContainerTable);
            WebFormHelper.GenerateResponsiveAttributesInFormSection(filterContainerTable, ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(WebLayoutHelper.EndTableCell());
            if (ShouldGenerateSearchButton())
            {
                string toolTip = GenerateSearchButtonAbstractForm(settings);
                if (settings.SearchButtonLayout == "Right")
                {
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(toolTip);
                    sb.Append(WebLayoutHelper.EndTableCell());
                }
                else
                {
                    sb.Append(WebLayoutHelper.EndTableRow());
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(toolTip);
                    sb.Append(WebLayoutHelper.EndTableCell());
                }
            }
            // Closes the last open row, either the original row or the one opened for the button.
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            return sb.ToString();
        }

        /// <summary>
        /// The event is always the parent grid's GridSearch event, even when GetWebForm would use
        /// none. The image variant carries the event in an eventGX attribute and always sets title,
        /// adding alt only for a non-empty tooltip. The button variant passes the event directly.
        /// Both variants are named from the SearchButtonControl id.
        /// </summary>
        private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
        {
            string toolTip;
            string eventName = (Parent as BaseGridNode).GetEventNameFromId("GridSearch");
            if (settings.SearchButtonImage != null)
            {
                Dictionary<string, object> attributes = new Dictionary<string, object>();
                attributes.Add("eventGX", eventName);
                attributes.Add("title", settings.SearchButtonTooltip);
                if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
                {
                    attributes.Add("alt", settings.SearchButtonTooltip);
                }
                string identificator = GetControlNameFromId("SearchButtonControl");
                toolTip = WebLayoutHelper.Image(identificator, settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), attributes);
            }
            else
            {
                string identificator = GetControlNameFromId("SearchButtonControl");
                toolTip = WebLayoutHelper.Button(identificator, settings.SearchButtonClass.ToString(), settings.Search, eventName);
            }

            return toolTip;
        }

        internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
        {
            // Appends the filter initialization code of every descendant Variable element, in
            // selection order.
            foreach (VariableNode var in SelectElements(".//Variable"))
                var.AppendFilterInitializationCode(sbStart);
        }

        public bool ContainsFilter(VariableNode var)
        {
            // Membership is tested over descendant Variable elements, not only direct children.
            return SelectElements(".//Variable").Contains(var);
        }

        internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
        {
            // The grid check runs once. For each variable, the previous-value assignment is then
            // appended after its multiple-filters code.
            bool isGrid = GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();
            foreach (VariableNode var in SelectElements(".//Variable"))
            {
                var.AppendMultipleFiltersStartCode(sbStart);
                if (isGrid)
                    var.AppendPreviousValueFilterAssignment(sbStart);
            }
        }

        internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
        {
            // Each active-filter condition is wrapped in parentheses and joined with or. Example:
            // two matching filters with conditions A and B give "(A) or (B)". No matching filters
            // give an empty string.
            return string.Join(" or ", GetColumnFiltersForColumn(item).Select(@var => @"(" + @var.GetIsActiveFilterCondition() + @")"));
        }

        internal bool ContainsColumnFilters()
        {
            // A variable shown in a column counts even when it is not Visible.
            return GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
        }

        /// <summary>
        /// Checks run in a fixed order: the ResponsiveCSS generator returns false, the property
        /// being off returns false, and global layout support returns true. Otherwise the layout
        /// object's flag for the current filter layout decides. Example: a Combined layout without
        /// global support returns SupportsCleanFiltersActionCombined.
        /// </summary>
        internal bool ShouldGenerateCleanFilterAction()
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveCSSGenerator)
                return false;
            if (IncludeCleanFiltersAction == false)
            {
                return false;
            }
            // The layout object comes from the cache, keyed by the parent grid's responsive layout
            // reference.
            LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.Model);
            if (layoutObject.SupportsCleanFiltersActionGlobal == true)
            {
                return true;
            }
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
            // Reached only for a FilterLayoutEnum value not listed in the switch.
            return false;
        }

        public bool ShouldGenerateSearchButton()
        {
            // The button is dropped only when HideSearchButton is set and the root form also
            // refreshes automatically. If either condition is false, the button is generated.
            return (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().HideSearchButton || !(FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh());
        }

        /// <summary>
        /// Only the Default generator can support generic filters. A missing layout reference
        /// passes a null key to the cache, and a missing layout object counts as no support.
        /// </summary>
        private bool LayoutSupportsGenericFilters()
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default)
            {
                var layoutReference = GetParent<BaseGridNode>().ResponsiveLayoutObject;
                var layoutObject = LayoutObjectCache.GetLayoutObject(layoutReference != null ? layoutReference.EntityKey : null, this.Model);
                var layoutObjectResult = layoutObject != null ? layoutObject.SupportsGenericFilters : false;
                return layoutObjectResult;
            }
            return false;
        }

        public bool LayoutSupportsCleanFiltersAction()
        {
            // Like LayoutSupportsGenericFilters, a missing layout reference or layout object
            // counts as no support. Support means the layout lists at least one clean-action
            // control.
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Default)
                return false;
            var layoutReference = GetParent<BaseGridNode>().ResponsiveLayoutObject;
            var layoutObject = LayoutObjectCache.GetLayoutObject(layoutReference != null ? layoutReference.EntityKey : null, this.Model);
            return layoutObject != null && layoutObject.CleanActionControlList.Any();
        }

        internal bool ShouldIncludeGenericFilter()
        {
            // Used both for property visibility and by GetFiltersLayout, so the flag has no effect
            // unless the layout supports generic filters.
            return IncludeGenericFilter && LayoutSupportsGenericFilters();
        }

        /// <summary>
        /// Layouts are checked in priority order: generic plus visible detailed filters give
        /// Combined, generic alone gives OnlyGeneric, and visible detailed filters alone give
        /// OnlyDetailed. Only column filters give OnlyOffSection, and nothing gives None. Example:
        /// generic on with no visible detailed filter returns OnlyGeneric, even if column filters
        /// exist.
        /// </summary>
        public FilterLayoutEnum GetFiltersLayout()
        {
            if (ShouldIncludeGenericFilter())
            {
                if (HasVisibleDetailedFilters())
                {
                    return FilterLayoutEnum.Combined;
                }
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
            // A variable counts if it is Visible or shown in a column.
            return SelectElements(".//Variable").Any((BaseDesignerNode v) => (v as VariableNode).Visible || (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
        }

        internal bool HasVisibleDetailedFilters()
        {
            // Stricter than HasVisibleFilterVariables: the variable must be Visible and also
            // displayed in the detailed area.
            return SelectElements(".//Variable").Any((BaseDesignerNode v) => (v as VariableNode).Visible && (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Detailed);
        }

        internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
        {
            // Returns the child variables that IsFilterForColumn matches to the given grid item.
            // The result feeds GetContainsActiveFilterConditionForColumn.
            return GetChildrenByType<VariableNode>().Where<VariableNode>(v => v.IsFilterForColumn(item));
        }

        public override int GetHelpPageId()
        {
            // A fixed help page id for this node type.
            return 20000;
        }

        #endregion
    }
}
