/*
 * Implements the designer node for a grid's filters section in a web panel designer. It stores its
 * settings in the node's property bag and resolves their visibility and defaults from the form
 * settings, the general settings and the parent grid's layout object. It builds classic and
 * responsive form markup with an optional search button. It also writes filter code into the Start
 * and grid refresh events and declares the string search variables that the generic and detailed
 * filters need. Most members cast Parent to BaseGridNode and RootElement to WebFormNode, so the
 * node expects to sit under a grid in a web form tree. Filter variables are gathered either as
 * direct children (GetChildrenByType) or as Variable elements at any depth
 * (SelectElements(".//Variable")), and those two sets can differ.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common;
using System.Text;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Resources;
using Icons = LanviRa.Resources.Icons;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The three ControlDef entries declare the control ids SearchButtonControl,
    /// FilterContainerTable and MainFilterResponsiveTable. GetAbstractWebForm and
    /// GenerateSearchButtonAbstractForm later pass these ids to GetControlNameFromId to get
    /// concrete control names.
    /// </summary>
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
    [ControlDef("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.ComponentsVisibilityProperty, "SearchButtonControl_{InternalName}", true)]
    [ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.ComponentsVisibilityProperty, "FilterContainerTable_{InternalName}", true)]
    [ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.ComponentsVisibilityProperty, "MainFilterResponsiveTable_{InternalName}", true)]
    public class FiltersNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetRowsCells, INodeIsVisibleProperty, IVariablesGenerator, IVariablesDefinitionGenerator, IDynamicVariablesGenerator, IFiltersComponent
    {
        /// <summary>
        /// Only Left and Top are offered. When no value is set, GetDefaultValue supplies
        /// settings.FilterDescriptionLayout.
        /// </summary>
        [NodePropertyDefinition(Values = "{Left;Top}")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string DescriptionsLayout
        {
            get { return GetPropertyValue<string>("DescriptionsLayout"); }
            set { SetPropertyValue("DescriptionsLayout", value); }
        }

        /// <summary>
        /// Accepts any Procedure or none. GetDefaultValue picks the default according to the
        /// FilterSummaryRender general setting.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Procedure), AllowNone = true)]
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
        /// Shown only when LayoutSupportsCleanFiltersAction holds. Setting it to true is necessary
        /// but not enough for ShouldGenerateCleanFilterAction to return true.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("")]
        public bool IncludeCleanFiltersAction
        {
            get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
            set { SetPropertyValue("IncludeCleanFiltersAction", value); }
        }

        /// <summary>
        /// The user's switch for the generic search box. Code that generates output reads
        /// ShouldIncludeGenericFilter, which also requires layout support, instead of this raw
        /// value.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Generic Filter")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("")]
        public bool IncludeGenericFilter
        {
            get { return GetPropertyValue<bool>("IncludeGenericFilter"); }
            set { SetPropertyValue("IncludeGenericFilter", value); }
        }

        /// <summary>
        /// The attributes the generic search text is matched against. Its default is built by
        /// GetConditionAttributesDefaultValue from the visible, searchable grid attributes and
        /// variables.
        /// </summary>
        [NodePropertyDefinition(NotNull = false)]
        [Category("Generic Filter")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        public AttributeReferenceList GenericFilterConditionAttributes
        {
            get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
            set { SetPropertyValue("GenericFilterConditionAttributes", value); }
        }

        [NodePropertyDefinition]
        [Category("Generic Filter")]
        [BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        public ConditionType GenericFilterCondition
        {
            // The getter reads through ConditionType.GetConditionTypePropertyValue on Attributes
            // instead of GetPropertyValue. Its default resolver points at
            // GenericFilterConditionAttributes, because GetDefaultValue derives the default
            // condition from that list.
            get { return ConditionType.GetConditionTypePropertyValue(Attributes, "GenericFilterCondition"); }
            set { SetPropertyValue("GenericFilterCondition", value); }
        }

        [NodePropertyDefinition]
        [Category("Generic Filter")]
        [BaseDesignerNodeDefaultValueResolver(null)]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        public string GenericFilterInviteMessage
        {
            get { return GetPropertyValue<string>("GenericFilterInviteMessage"); }
            set { SetPropertyValue("GenericFilterInviteMessage", value); }
        }

        /// <summary>
        /// The only generic filter property whose default comes from a DefaultValue attribute.
        /// GetDefaultValue has no case for it.
        /// </summary>
        [DefaultValue(true)]
        [NodePropertyDefinition]
        [Category("Generic Filter")]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        public bool GenericFilterSaveState
        {
            get { return GetPropertyValue<bool>("GenericFilterSaveState"); }
            set { SetPropertyValue("GenericFilterSaveState", value); }
        }

        /// <summary>
        /// Shown only when the root form uses the Default generator. The default comes from
        /// WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Property visibility callback. Each property declared with a
        /// BaseDesignerNodeVisibleResolver needs a case here, because any name not listed falls
        /// through to the exception below.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                // The checkbox itself depends only on the layout, while the four dependent
                // properties below also need the checkbox to be ticked.
                case "IncludeGenericFilter":
                    return LayoutSupportsGenericFilters();
                case "GenericFilterConditionAttributes":
                case "GenericFilterCondition":
                case "GenericFilterInviteMessage":
                case "GenericFilterSaveState":
                    return ShouldIncludeGenericFilter();
                case "IncludeCleanFiltersAction":
                    return this.LayoutSupportsCleanFiltersAction();
                case "ResponsiveSizes":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default;
            }

            throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Default value callback. It sets value and returns true for each handled property. For
        /// ResponsiveSizes it returns false when the helper yields null. Any name not listed
        /// throws, so a new property with a BaseDesignerNodeDefaultValueResolver needs a case here.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            switch (propertyName)
            {
                case "SummaryGenerator":
                {
                    // With the Default summary render, the summary generator comes from the web
                    // panel settings. With any other render, the procedure named
                    // K2BGetTagCollectionForFilterValues is looked up in the model instead.
                    if (K2BGeneralSettings.GetK2BGeneralSettings(this.Model).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") == FilterSummaryRender_Enum.Default)
                    {
                        value = settings.DefaultSummaryGenerator;
                        return true;
                    }

                    Procedure p = Procedure.Get(this.Model, new QualifiedName("K2BGetTagCollectionForFilterValues"));
                    // A missing procedure still counts as resolved: the method returns true with a
                    // null value, so the property stays at none.
                    value = (p != null) ? new KBObjectReference(p) : null;
                    return true;
                }
                case "SummaryEmptyStateMessage":
                    value = settings.SummaryEmptyStateMessage;
                    return true;
                case "GenericFilterInviteMessage":
                    value = settings.GenericFilterInviteMessage;
                    return true;
                case "IncludeCleanFiltersAction":
                    // Reads the shared K2BGeneralSettings.Instance, whereas the SummaryGenerator
                    // case reads the settings for this.Model.
                    value = K2BGeneralSettings.Instance.GetPropertyValue<bool>("IncludeCleanFiltersAction");
                    return true;
                case "GenericFilterConditionAttributes":
                {
                    value = GetConditionAttributesDefaultValue();
                    return true;
                }
                case "IncludeGenericFilter":
                    value = settings.IncludeGenericFilter;
                    return true;
                case "GenericFilterCondition":
                {
                    // The generic search variable name is resolved by the parent grid. The default
                    // condition is then built from the current GenericFilterConditionAttributes,
                    // so changing that list changes the computed default condition.
                    string searchField = ((BaseGridNode)this.Parent).GetVariableNameFromId("LanviRaGenericSearchField");
                    value = ConditionsHelper.GetDefaultConditionForStringSearch(this.Model, searchField, GenericFilterConditionAttributes);
                    return true;
                }
                case "DescriptionsLayout":
                    value = settings.FilterDescriptionLayout;
                    return true;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    return value != null;
            }

            throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Returns true if the attribute can be added to the generic filter
        /// </summary>
        public static bool AddAttributeToGenericFilter(IGridAttributeNode gridAttributeNode, KBModel model)
        {
            KBObjectReference refAtt = gridAttributeNode.Attribute;
            Jalnora.Genexus.Common.Objects.Attribute att = refAtt.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;

            if (att == null) return false;
            if (!gridAttributeNode.Visible) return false;
            return AddAttributeToGenericFilter(att);
        }

        public static bool AddAttributeToGenericFilter(Jalnora.Genexus.Common.Objects.Attribute att)
        {
            // Formula attributes are always excluded; of the rest, only character, boolean, long
            // varchar and varchar types are searchable.
            if (att.GetPropertyValue<bool>("idATTISFORMULA")) return false;
            if (att.Type == Jalnora.Genexus.Common.eDBType.CHARACTER) return true;
            if (att.Type == Jalnora.Genexus.Common.eDBType.BOOLEAN) return true;
            if (att.Type == Jalnora.Genexus.Common.eDBType.LONGVARCHAR) return true;

            return att.Type == Jalnora.Genexus.Common.eDBType.VARCHAR;
        }

        /// <summary>
        /// Builds the default condition attribute list. Grid attributes come first, then attributes
        /// that visible variables are based on, with duplicates dropped. For example, a grid
        /// showing CustomerName twice plus a visible variable based on CustomerName yields a single
        /// entry. When the parent is not a BaseGridNode, the result is an empty list.
        /// </summary>
        private AttributeReferenceList GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList atts = new AttributeReferenceList();
            FormDesignerPart designer = (FormDesignerPart)this.FormDesignerPart;

            //Add visible attributes
            if (this.Parent is BaseGridNode)
            {
                BaseGridNode grid = this.Parent as BaseGridNode;
                foreach (IGridAttributeNode att in grid.GridAttributes.Where(att => AddAttributeToGenericFilter(att, designer.Model)))
                {
                    KBObjectReference refAtt = att.Attribute;

                    // A linear scan over the list built so far keeps the first reference for each
                    // EntityKey and skips later ones.
                    if (atts.ReferencedAttributes.All(refA => refA.EntityKey != refAtt.EntityKey))
                    {
                        atts.ReferencedAttributes.Add(att.Attribute);
                    }
                }

                //Add based on attributes of variables - only visible variables
                foreach (IGridVariableNode var in grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
                {
                    // The as-cast can yield null; such variables are skipped.
                    Jalnora.Genexus.Common.Objects.Attribute att = var.BasedOn.GetTypedObject(designer.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    if (att == null || !AddAttributeToGenericFilter(att)) continue;

                    // The attribute from the variable is added only if its key is not already in
                    // the list. This keeps the grid column's reference when both exist.
                    if (atts.ReferencedAttributes.All(refA => refA.EntityKey != var.BasedOn.ObjKey))
                    {
                        atts.ReferencedAttributes.Add(new KBObjectReference(att));
                    }
                }
            }

            return atts;
        }

        #region IWebFormGenerator Members
        /// <summary>
        /// Delegates the row and cell layout of this section to WebFormHelper.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Builds the classic form. An outer section holds a header section with the title text
        /// block and a section with the FilterContainerTable. That table's first cell receives the
        /// filter attributes. The search button then either opens a second cell in the same row or
        /// a new row. The closing "&lt;/TD&gt;&lt;/TR&gt;" further down closes whichever row is
        /// still open.
        /// </summary>
        private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
        {
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "FilterContainerTable"));
            sb.Append("<TR><TD>");
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

            if (ShouldGenerateSearchButton())
            {
                string searchButton = GenerateSearchButtonWebForm(eventName, settings);
                // Any layout value other than "Right", including null, puts the button on its own
                // row under the filters.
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

            sb.Append("</TD></TR>");
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
        }

        /// <summary>
        /// Both parameters are typed object and cast on use. settings must be a
        /// WebPanelDesignerSettings and eventName a string, or the casts throw
        /// InvalidCastException. An image button is used when SearchButtonImage is set, with an alt
        /// text only for a non-empty tooltip. Otherwise a text button captioned settings.Search is
        /// used.
        /// </summary>
        private static string GenerateSearchButtonWebForm(object eventName, object settings)
        {
            string searchButton;
            Dictionary<String, Object> properties = new Dictionary<string, object>();
            if (((WebPanelDesignerSettings) settings).SearchButtonImage != null)
            {
                if (!string.IsNullOrEmpty(((WebPanelDesignerSettings) settings).SearchButtonTooltip))
                {
                    properties.Add("alt", ((WebPanelDesignerSettings) settings).SearchButtonTooltip);
                }

                searchButton = Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Empty, ((WebPanelDesignerSettings) settings).SearchButtonClass.ToString(),
                    ((WebPanelDesignerSettings) settings).SearchButtonImage.ToString(), (string) eventName, ((WebPanelDesignerSettings) settings).SearchButtonTooltip, properties);
            }
            else
            {
                searchButton = Jalnora.Genexus.Common.Helpers.WebForm.Button(string.Empty, ((WebPanelDesignerSettings) settings).SearchButtonClass.ToString(),
                    ((WebPanelDesignerSettings) settings).Search, (string) eventName);
            }

            return searchButton;
        }

        #region IWebFormGenerator Members

        /// <summary>
        /// The search button is bound to the grid's GridSearch event only when the grid generates a
        /// grid search. Otherwise the classic form gets an empty event name.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            BaseGridNode grid = this.Parent as BaseGridNode;

            if (!grid.ShouldGenerateGridSearch())
            {
                this.GenerateFiltersWebForm(String.Empty, ref sb, webFormPart);
            }
            else
            {
                this.GenerateFiltersWebForm((string)grid.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Wraps the hidden markup of each filter variable in one section. When there are no
        /// variables, an empty section is still emitted.
        /// </summary>
        internal string GetHiddenWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            // Only direct children that are VariableNode instances are emitted here.
            foreach (VariableNode var in this.Children.OfType<VariableNode>())
            {
                sb.Append(var.GetHiddenWebForm());
            }

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

            return sb.ToString();
        }

        #endregion

        #endregion

        #region IAbstractWebFormGenerator Members

        /// <summary>
        /// Builds the responsive form. The outer MainFilterResponsiveTable is sized by
        /// settings.SearchButtonResponsiveSizes. An inner FilterContainerTable holds the
        /// attributes, sized by this node's ResponsiveSizes. The search button goes in a cell to
        /// the right or in a new row, just as in the classic form.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            WebFormNode root = this.FormDesignerPart.RootElement as WebFormNode;

            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, this.GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            String ctlName = this.GetControlNameFromId("FilterContainerTable");
            // Registers the inner table's control name in the root's NonDeletableTables.
            // Generating the markup therefore also changes the root node's state.
            root.NonDeletableTables.Add(ctlName);

            WebFormHelper.GenerateResponsiveAttributesInFormSection(ctlName, this.ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(WebLayoutHelper.EndTableCell());

            if (ShouldGenerateSearchButton())
            {
                // Unlike the classic form, the responsive button always uses the grid's GridSearch
                // event, whatever ShouldGenerateGridSearch returns.
                string searchButton = GenerateSearchButtonAbstractForm(settings);
                if (settings.SearchButtonLayout == "Right")
                {
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(searchButton);
                    sb.Append(WebLayoutHelper.EndTableCell());
                }
                else
                {
                    sb.Append(WebLayoutHelper.EndTableRow());
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(searchButton);
                    sb.Append(WebLayoutHelper.EndTableCell());
                }
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());

            return sb.ToString();
        }

        /// <summary>
        /// For an image button, eventGX and title are always set, and title is set even when the
        /// tooltip is empty. alt is added only for a non-empty tooltip. Without an image, a Button
        /// named after the SearchButtonControl id is emitted.
        /// </summary>
        private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
        {
            string eventName = (string) (this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");
            String searchButton;

            if (settings.SearchButtonImage != null)
            {
                Dictionary<string, object> properties = new Dictionary<string, object>();
                properties.Add("eventGX", eventName);
                properties.Add("title", settings.SearchButtonTooltip);
                if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
                {
                    properties.Add("alt", settings.SearchButtonTooltip);
                }

                searchButton = WebLayoutHelper.Image(this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), properties);
            }
            else
            {
                searchButton = WebLayoutHelper.Button(this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, eventName);
            }

            return searchButton;
        }

        #endregion

        /// <summary>
        /// Visits Variable elements at any depth, including nested ones. The foreach casts each
        /// element to VariableNode, so any element of another type throws InvalidCastException.
        /// </summary>
        internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
        {
            foreach (VariableNode var in this.SelectElements(".//Variable"))
            {
                var.AppendFilterInitializationCode(sbStart);
            }
        }

        /// <summary>
        /// Membership is tested over Variable elements at any depth, not only direct children.
        /// </summary>
        public bool ContainsFilter(VariableNode var)
        {
            return SelectElements(".//Variable").Contains(var);
        }

        /// <summary>
        /// Writes the Start event code that runs after the state is loaded. The generic filter's
        /// previous-value assignment is written whenever the generic filter is included. Each
        /// variable's previous-value assignment is written only when the grid's
        /// ShouldGeneratePreviousValueFilters is true, and always after that variable's multiple
        /// filters start code.
        /// </summary>
        internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
        {
            BaseGridNode grid = this.GetParent<BaseGridNode>();
            bool isGenericFilterInitialized = grid.ShouldGeneratePreviousValueFilters();

            if (ShouldIncludeGenericFilter())
            {
                grid.AppendPreviousValueGenericFilterAssignment(sbStart);
            }

            foreach (VariableNode var in SelectElements<VariableNode>(".//Variable"))
            {
                var.AppendMultipleFiltersStartCode(sbStart);

                if (isGenericFilterInitialized)
                {
                    var.AppendPreviousValueFilterAssignment(sbStart);
                }
            }
        }

        internal void AppendGridRefreshEventInitializationCode(StringBuilder sb)
        {
            this.AppendStringSearchDomainUpdateCode(sb);
        }

        /// <summary>
        /// Writes the string search collection setup for the generic filter, if included, and then
        /// for each Detailed variable. The inputs are the same ones GetVariables and
        /// GetDynamicVariables use, so every collection initialized here has a matching variable
        /// definition.
        /// </summary>
        internal void AppendStringSearchDomainUpdateCode(StringBuilder sb)
        {
            if (ShouldIncludeGenericFilter())
            {
                string searchField = this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField");
                ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, this.Model, searchField, GenericFilterConditionAttributes);
            }

            foreach (VariableNode var in this.SelectElements<VariableNode>(".//Variable")
                .Where(v => v.Type == Jalnora.SELDAZO.Common.FilterType.Detailed))
            {
                ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, this.Model, var.GetVariableNameFromId("Variable"), var.ConditionAttributes);
            }
        }
        #region HiddenVariables

        /// <summary>
        /// Joins one parenthesized condition per column filter with " or ". Two filters give "(a)
        /// or (b)". With no filters, String.Join returns an empty string.
        /// </summary>
        internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
        {
            List<string> lstConditions = new List<string>();

            foreach (VariableNode var in this.GetColumnFiltersForColumn(item))
            {
                lstConditions.Add("(" + var.GetIsActiveFilterCondition() + ")");
            }

            return String.Join(" or ", lstConditions.ToArray());
        }

        /// <summary>
        /// Looks only at direct VariableNode children. Variables nested deeper are not counted as
        /// column filters.
        /// </summary>
        internal bool ContainsColumnFilters()
        {
            return this.GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
        }

        /// <summary>
        /// Checks run in order. A FrameworkWebPanel generator or a cleared
        /// IncludeCleanFiltersAction gives false. A layout with SupportsCleanFiltersActionGlobal
        /// gives true. Otherwise the layout's flag for the current filter layout decides. For
        /// example, OnlyGeneric returns SupportsCleanFiltersActionOnlyGeneric.
        /// </summary>
        internal bool ShouldGenerateCleanFilterAction()
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.FrameworkWebPanel)
            {
                return false;
            }

            if (!this.IncludeCleanFiltersAction)
            {
                return false;
            }

            LayoutObject layout = (LayoutObject)LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.Model);

            if (layout.SupportsCleanFiltersActionGlobal)
            {
                return true;
            }

            FilterLayoutEnum filters = GetFiltersLayout();

            switch (filters)
            {
                case FilterLayoutEnum.NoFilters:
                    return false;
                case FilterLayoutEnum.OnlyGeneric:
                    return layout.SupportsCleanFiltersActionOnlyGeneric;
                case FilterLayoutEnum.OnlyDetailed:
                    return layout.SupportsCleanFiltersActionOnlyDetailed;
                case FilterLayoutEnum.Both:
                    return layout.SupportsCleanFiltersActionCombined;
                case FilterLayoutEnum.OnlyOffSection:
                    return layout.SupportsCleanFiltersActionOnlyOffSection;
            }
            return false;
        }

        /// <summary>
        /// The button is hidden only when HideSearchButton is set and the form also refreshes
        /// automatically. If either condition is false, the button is generated.
        /// </summary>
        public bool ShouldGenerateSearchButton()
        {
            return !((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).HideSearchButton
                || !((WebFormNode)this.FormDesignerPart.RootElement).HasAutomaticRefresh();
        }

        /// <summary>
        /// Requires the Default generator and a layout object for the grid's responsive layout that
        /// lists at least one clean action control.
        /// </summary>
        public bool LayoutSupportsCleanFiltersAction()
        {
            return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Default
                && LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.Model).CleanActionControlList.Any();
        }

        /// <summary>
        /// Both the user's choice and the layout's support are required. Each call resolves the
        /// layout object again.
        /// </summary>
        internal bool ShouldIncludeGenericFilter()
        {
            return (IncludeGenericFilter && LayoutSupportsGenericFilters());
        }

        /// <summary>
        /// Any generator other than Default, or a layout object that cannot be resolved (including
        /// a null ResponsiveLayoutObject), gives false.
        /// </summary>
        private bool LayoutSupportsGenericFilters()
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Default)
                return false;

            LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, this.Model);
            if (layoutObject != null)
            {
                return layoutObject.SupportsGenericFilters;
            }
            return false;
        }

        /// <summary>
        /// True if any filter variable is visible or displayed in a grid column.
        /// </summary>
        internal bool HasVisibleFilterVariables()
        {
            // Searches Variable elements at any depth. A column filter counts even when it is not
            // Visible.
            return this.SelectElements(".//Variable").Any(v => (v as VariableNode).Visible || ((v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column));
        }

        internal bool HasVisibleDetailedFilters()
        {
            // Unlike HasVisibleFilterVariables, a variable must be both Visible and shown in the
            // FiltersSection.
            return this.SelectElements(".//Variable").Any(v => (v as VariableNode).Visible && ((v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.FiltersSection));
        }

        /// <summary>
        /// Gets which kinds of filters are displayed.
        /// </summary>
        public FilterLayoutEnum GetFiltersLayout()
        {
            // The first match wins: Both, then OnlyGeneric, then OnlyDetailed, then
            // OnlyOffSection, then NoFilters. Column filters matter only when there is neither a
            // generic filter nor a visible detailed filter. For example, a generic filter with
            // only column filters gives OnlyGeneric.
            return (ShouldIncludeGenericFilter() &&
                    HasVisibleDetailedFilters()) ? FilterLayoutEnum.Both :
                   (ShouldIncludeGenericFilter()) ? FilterLayoutEnum.OnlyGeneric :
                   (HasVisibleDetailedFilters()) ? FilterLayoutEnum.OnlyDetailed :
                   ContainsColumnFilters() ? FilterLayoutEnum.OnlyOffSection : FilterLayoutEnum.NoFilters;
        }

        public override int GetHelpPageId()
        {
            return 20000;
        }

        #endregion

        #region Implementation of IFiltersComponent

        /// <summary>
        /// Null when no procedure is selected or when the reference does not resolve to a Procedure
        /// in the model.
        /// </summary>
        Procedure IFiltersComponent.SummaryGenerator
        {
            get { return SummaryGenerator != null ? SummaryGenerator.GetKBObject(this.Model) as Procedure : null; }
        }

        string IFiltersComponent.GenericFilterVariableName
        {
            get { return (Parent as BaseGridNode).GetVariableNameFromId("LanviRaGenericSearchField"); }
        }

        bool IFiltersComponent.IncludeGenericFilter
        {
            get { return this.ShouldIncludeGenericFilter(); }
        }

        /// <summary>
        /// Covers the VariableNode nodes that GetNodesByType returns, except those inside an
        /// AdvancedFilters node. Those are reported by AdvancedFilterAttributes instead.
        /// </summary>
        IEnumerable<IFilterAttribute> IFiltersComponent.FilterAttributes
        {
            get { return GetNodesByType<VariableNode>().Where(f => !f.IsInsideParentType<AdvancedFilters>()); }
        }

        IEnumerable<IFilterAttribute> IFiltersComponent.AdvancedFilterAttributes
        {
            // Reads only the first AdvancedFilters child. Without one, the sequence is empty and
            // the optional count below is 0.
            get { return GetChildByType<AdvancedFilters>()?.GetNodesByType<VariableNode>() ?? Enumerable.Empty<VariableNode>(); }
        }

        int IFiltersComponent.OptionalAdvancedFilterAttributesCount
        {
            get { return GetChildByType<AdvancedFilters>()?.GetOptionalFilterCount() ?? 0; }
        }

        AttributeReferenceList IFiltersComponent.GenericFilterConditionAttributes
        {
            get { return this.GenericFilterConditionAttributes; }
        }

        #endregion

        #region IVariablesGenerator
        /// <summary>
        /// Contributes no form variables through this interface. The string search variables are
        /// reported by the parameterless GetVariables and by GetDynamicVariables.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            return Enumerable.Empty<FormVariable>();
        }
        #endregion

        #region IVariablesDefinitionGenerator
        /// <summary>
        /// A lazy iterator, so the layout and the settings are read when the sequence is
        /// enumerated, not when it is called. The generic filter's variables come first, then those
        /// of each Detailed variable.
        /// </summary>
        public IEnumerable<LanviRa.Utils.VariableDefinition> GetVariables()
        {
            if (ShouldIncludeGenericFilter())
            {
                string searchField = this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField");
                foreach (var def in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, searchField, GenericFilterConditionAttributes))
                {
                    yield return def;
                }
            }

            foreach (var def in this.SelectElements<VariableNode>(".//Variable")
                .Where(v => v.Type == Jalnora.SELDAZO.Common.FilterType.Detailed)
                .SelectMany(v => ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
            {
                yield return def;
            }
        }
        #endregion

        #region IDynamicVariables
        /// <summary>
        /// Builds eagerly the same set of definitions as GetVariables, keeping only each name
        /// without its ampersand (NameNoAmp).
        /// </summary>
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            List<VariableDefAttribute> toReturn = new List<VariableDefAttribute>();
            if (ShouldIncludeGenericFilter())
            {
                string searchField = this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField");
                foreach (var def in Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, searchField, GenericFilterConditionAttributes))
                {
                    toReturn.Add(new VariableDefAttribute(def.NameNoAmp));
                }
            }

            foreach (LanviRa.Utils.VariableDefinition def in this.SelectElements<VariableNode>(".//Variable")
                .Where(v => v.Type == Jalnora.SELDAZO.Common.FilterType.Detailed)
                .SelectMany(v => Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
            {
                toReturn.Add(new VariableDefAttribute(def.NameNoAmp));
            }

            return toReturn;
        }
        #endregion

        #region IFilterSource

        IEnumerable<IFilterAttribute> IFiltersComponent.GetColumnFiltersForColumn(IStandardGridDataColumn iGridItem)
        {
            // The as-cast yields null for a column that is not an IGridItem, and that null is
            // passed on unchanged.
            IGridItem item = iGridItem as IGridItem;
            return GetColumnFiltersForColumn(item);
        }

        string IFiltersComponent.GetContainsActiveFilterConditionForColumn(IStandardGridDataColumn iGridItem)
        {
            IGridItem item = iGridItem as IGridItem;
            return GetContainsActiveFilterConditionForColumn(item);
        }
        #endregion
        /// <summary>
        /// Only direct VariableNode children are tested, each through IsFilterForColumn for the
        /// given column.
        /// </summary>
        internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
        {
            return this.GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
        }
    }
}
