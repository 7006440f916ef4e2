/*
 * Defines the designer node for the filter area of a grid, including the generic (free-text)
 * search filter, the clean-filters action and the search button. Property getters and setters
 * store values through the node's property bag. IsVisibleProperty and GetDefaultValue decide, per
 * property name, whether a property is shown and what its default is. Both depend on the root
 * WebFormNode's generator and on the responsive layout object of the parent BaseGridNode. The form
 * generators write either table-based HTML or responsive-table markup, with the filter variables
 * placed by WebFormHelper. The variable and event-code helpers walk the descendant Variable nodes
 * to produce search variables and Start or Refresh event code.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Linq;
	using System.Text;

	using Jalnora.Common.Collections;
	using Jalnora.Common.Properties;
	using Jalnora.Udm.Framework;
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Entities;
	using Jalnora.SELDAZO.Common.IcfCommon;
	using Jalnora.SELDAZO.Common.Types;
	using Jalnora.SELDAZO.Common.UI;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.WebPanelBuilderGen.FilterEditor.Dialogs;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using LanviRa.Resources;
	using Jalnora.Genexus.Common.Parts;
	using Jalnora.Genexus.Common.Objects;
	using Jalnora.Genexus.Common;
	using Jalnora.Genexus.Common.Entities;
	using Jalnora.Genexus.Common.CustomTypes;
	using LanviRa.Utils;

    /// <summary>
    /// The control ids declared here ("SearchButtonControl", "FilterContainerTable",
    /// "MainFilterResponsiveTable") are the ones passed to GetControlNameFromId in
    /// GetAbstractWebForm and GenerateSearchButtonAbstractForm, and each name template carries the
    /// node's internal name.
    /// </summary>
    [ControlDef("SearchButtonControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.ResponsiveTableControl,
        Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.OnlyGenerateIfVisible, "SearchButtonControl_{InternalName}", true)]
    [ControlDef("FilterContainerTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.ResponsiveTableControl,
        Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.OnlyGenerateIfVisible, "FilterContainerTable_{InternalName}", true)]
    [ControlDef("MainFilterResponsiveTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.ResponsiveTableControl,
        Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.OnlyGenerateIfVisible, "MainFilterResponsiveTable_{InternalName}", true)]
    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator,
        INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells, IVariablesGenerator, IVariablesDefinitionGenerator, IDynamicVariablesGenerator, IFiltersComponent
	{
		#region Properties
        /// <summary>
        /// Allowed values are Left and Top. When the default is resolved, GetDefaultValue takes it
        /// from the designer settings' FilterDescriptionLayout.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition(Values="{Left;Top}")]
        public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set {SetPropertyValue("DescriptionsLayout", value);}
        }

        /// <summary>
        /// Procedure that builds the filter summary. Its default comes from GetDefaultValue, which
        /// picks between a named procedure and the settings value, depending on the general
        /// FilterSummaryRender setting.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
        public KBObjectReference SummaryGenerator
        {
            get { return GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
            set { SetPropertyValue("SummaryGenerator", value); }
        }

        /// <summary>
        /// GetDefaultValue defaults this from the designer settings' SummaryEmptyStateMessage.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string SummaryEmptyStateMessage
        {
            get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); }
            set { SetPropertyValue("SummaryEmptyStateMessage", value); }
        }
        
        /// <summary>
        /// IsVisibleProperty shows this only when LayoutSupportsCleanFiltersAction is true. The
        /// default value is read from the general settings instance, not from the designer
        /// settings.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        public bool IncludeCleanFiltersAction
        {
            get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
            set { SetPropertyValue("IncludeCleanFiltersAction", value); }
        }

        /// <summary>
        /// Stored flag only. Code generation should go through ShouldIncludeGenericFilter, which
        /// also requires the layout to support generic filters.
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
        /// Attributes the generic search text is matched against. The default is built by
        /// GetConditionAttributesDefaultValue from the parent grid's string-typed attributes and
        /// variables.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition(NotNull=false)]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [Category("Generic Filter")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
        public AttributeReferenceList GenericFilterConditionAttributes
        {
            get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
            set { SetPropertyValue("GenericFilterConditionAttributes", value); }
        }

        /// <summary>
        /// Unlike the other properties, the getter reads through
        /// ConditionType.GetConditionTypePropertyValue over the node's attributes. Its default is
        /// resolved from the generic search variable name and GenericFilterConditionAttributes.
        /// </summary>
        [Category("Generic Filter")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        public ConditionType GenericFilterCondition
        {
            get { return (ConditionType)ConditionType.GetConditionTypePropertyValue(this.Attributes, "GenericFilterCondition"); }
            set { SetPropertyValue("GenericFilterCondition", value); }
        }

        /// <summary>
        /// The default comes from the designer settings' GenericFilterInviteMessage.
        /// </summary>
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
        /// This property uses a plain DefaultValue of true, and GetDefaultValue has no case for it.
        /// </summary>
        [Category("Generic Filter")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [DefaultValue(true)]
        public bool GenericFilterSaveState
        {
            get { return GetPropertyValue<bool>("GenericFilterSaveState"); }
            set { SetPropertyValue("GenericFilterSaveState", value); }
        }

        /// <summary>
        /// IsVisibleProperty shows this only under the WebLayout generator. The default comes from
        /// WebFormHelper for an attributes section.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }
		#endregion Properties

		#region Node:Build:Optional Behaviour

		/// <summary>
		/// Answers the visibility resolvers for this node's properties. A property name without a
		/// case here throws WebPanelDesignerException, so any new property using a visibility
		/// resolver needs a case added.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
            switch (propertyName)
            {
                // The four generic-filter detail properties are visible only while the generic
                // filter is both switched on and supported by the layout.
                case "GenericFilterConditionAttributes":
                case "GenericFilterCondition":
                case "GenericFilterInviteMessage":
                case "GenericFilterSaveState":
                    return ShouldIncludeGenericFilter();

                case "IncludeGenericFilter":
                    return LayoutSupportsGenericFilters();
                case "IncludeCleanFiltersAction":
                    return LayoutSupportsCleanFiltersAction();
                case "ResponsiveSizes":
                    // The root element is cast to WebFormNode without a check, so this assumes the
                    // form's root is always a WebFormNode.
                    return ((WebFormNode)base.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.WebLayout;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
		}

        /// <summary>
        /// Supplies defaults for properties that use a default-value resolver, mostly copied from
        /// WebPanelDesignerSettings. Every case except ResponsiveSizes returns true even when the
        /// value is null. An unknown property name throws.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            switch (propertyName)
            {
                case "SummaryGenerator":
                    // If FilterSummaryRender is anything other than its enum default, the default
                    // is the procedure named "SELDAZOGetTagCollectionForFilterValues", when it
                    // exists in the model. If it does not exist, value stays null but true is
                    // still returned. With the enum default, the settings' DefaultSummaryGenerator
                    // is used.
                    if (((PropertiesObject)SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(Model)).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != default(FilterSummaryRender_Enum))
                    {
                        Procedure default_value = Procedure.Get(Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
                        if (default_value != null)
                            value = new KBObjectReference((KBObject)default_value);
                    }
                    else
                        value = settings.DefaultSummaryGenerator;
                    return true;
                case "SummaryEmptyStateMessage":
                    value = settings.SummaryEmptyStateMessage;
                    return true;
                case "GenericFilterConditionAttributes":
                    value = GetConditionAttributesDefaultValue();
                    return true;
                case "GenericFilterCondition":
                    // The default condition is built from the grid's generic search variable name
                    // and the current condition attributes. That is why this property's default
                    // resolver names GenericFilterConditionAttributes.
                    value = ConditionsHelper.GetDefaultConditionForStringSearch(Model, Parent.GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
                    return true;
                case "GenericFilterInviteMessage":
                    value = settings.GenericFilterInviteMessage;
                    return true;
                case "IncludeGenericFilter":
                    value = settings.IncludeGenericFilter;
                    return true;
                case "IncludeCleanFiltersAction":
                    // This reads from the shared general settings instance, unlike the
                    // SummaryGenerator case, which looks up the general settings for this model.
                    value = ((PropertiesObject)SELDAZOGeneralSettings.Instance).GetPropertyValue<bool>("IncludeCleanFiltersAction");
                    return true;
                case "DescriptionsLayout":
                    value = settings.FilterDescriptionLayout;
                    return true;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    // Breaks instead of returning, so for ResponsiveSizes the result reports
                    // whether a value was actually produced.
                    break;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
            return value != null;
        }
        
		#endregion

        #region Helper methods

        /// <summary>
        /// Hidden grid columns are never offered. A visible column qualifies only if its reference
        /// resolves to an Attribute in the model that passes the type check in the other overload.
        /// </summary>
        public static bool AddAttributeToGenericFilter(IGridAttributeNode gridAttributeNode, KBModel model)
        {
            if (gridAttributeNode.Visible)
            {
                Genexus.Common.Objects.Attribute att = gridAttributeNode.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
                if ((att != null) && AddAttributeToGenericFilter(att))
                    return true;
            }
            return false;
        }

        public static bool AddAttributeToGenericFilter(Jalnora.Genexus.Common.Objects.Attribute att)
        {
            // Formula attributes are excluded. Only CHARACTER, VARCHAR, LONGVARCHAR and GUID
            // attributes qualify, so numeric or date attributes return false.
            if (!att.GetPropertyValue<bool>("idATTISFORMULA"))
                if (att.Type == Genexus.Common.eDBType.CHARACTER ||
                    att.Type == Genexus.Common.eDBType.VARCHAR ||
                    att.Type == Genexus.Common.eDBType.LONGVARCHAR ||
                    att.Type == Genexus.Common.eDBType.GUID)
                    return true;
            return false;
        }

        /// <summary>
        /// Builds the default attribute list for the generic filter. It returns an empty list when
        /// the parent is not a BaseGridNode.
        /// </summary>
        private AttributeReferenceList GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList defaultValue = new AttributeReferenceList();
            BaseGridNode myGrid = Parent as BaseGridNode;
            if (myGrid == null)
                return defaultValue;
            // First pass takes visible grid attribute columns that pass
            // AddAttributeToGenericFilter, in grid order.
            foreach (IGridAttributeNode gridAttributeNode in (from att in myGrid.GridAttributes
                                                              where AddAttributeToGenericFilter(att, myGrid.FormDesignerPart.Model)
                                                              select att))
            {
                // Skips attributes already added (compared by EntityKey), so a column that appears
                // twice adds only one reference.
                if (defaultValue.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAttributeNode.Attribute.EntityKey))
                {
                    defaultValue.ReferencedAttributes.Add(gridAttributeNode.Attribute);
                }
            }

            // Second pass takes visible grid variables loaded from an attribute. Each is resolved
            // through its BasedOn reference and added if it passes the same type check.
            foreach (IGridVariableNode gridVariable in from v in myGrid.GridVariables
                                                       where v.ShouldLoadFromAttribute() && v.Visible
                                                       select v)
            {
                Jalnora.Genexus.Common.Objects.Attribute att = gridVariable.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

                if ((att != null) && AddAttributeToGenericFilter(att))
                {
                    // Duplicate check here compares the variable's BasedOn ObjKey with the stored
                    // EntityKeys. For example, a variable based on an attribute already added as a
                    // column is not added again.
                    if (defaultValue.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridVariable.BasedOn.ObjKey))
                    {
                        defaultValue.ReferencedAttributes.Add(new KBObjectReference((KBObject)att));
                    }
                }
            }
            return defaultValue;
        }

		#endregion

        
        #region IWebFormGenerator Members

        /// <summary>
        /// Delegates row and cell layout to WebFormHelper using this node.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
        
        /// <summary>
        /// Generate form to use inside a non-responsive table.
        /// </summary>
        /// <param name="eventName"></param>
        private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
        {
            // Output is three nested sections: an outer one, a header section holding the
            // "Filters" title text block, and a body section holding FilterContainerTable. The two
            // EndSection calls at the end close the body and the outer section.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", 
                settings.Filters));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "FilterContainerTable"));
            sb.Append("<TR><TD>");
            // The filter variables are written into the first cell of the first row, and that cell
            // is still open afterwards.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

            if (ShouldGenerateSearchButton())
            {
                string searchButton = GenerateSearchButtonWebForm(eventName, settings);
                // With layout "Right", the button goes in a second cell of the same row. Any other
                // layout closes the row and puts the button in a new row. In both branches the
                // final "</TD></TR>" closes whichever cell and row are open.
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
        /// WebPanelDesignerSettings and eventName a string.
        /// </summary>
        private static string GenerateSearchButtonWebForm(object eventName, object settings)
        {
            string controlCode;            
            // With no image configured, a plain button with the Search caption is generated.
            // Otherwise an image control is generated, bound to the same event.
            if (((WebPanelDesignerSettings)settings).SearchButtonImage == null)
            {
                controlCode = Jalnora.Genexus.Common.Helpers.WebForm.Button(string.Empty, ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(),
                    ((WebPanelDesignerSettings)settings).Search, (string)eventName);
            }
            else
            {
                Dictionary<string, object> htmlAttributes = new Dictionary<string, object>();
                // The alt attribute is added only for a non-empty tooltip. The tooltip is still
                // passed to Image separately.
                if (!String.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
                {
                    htmlAttributes.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
                }
                controlCode = Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Empty, ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(),
                    ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(), (string)eventName, ((WebPanelDesignerSettings)settings).SearchButtonTooltip, htmlAttributes);
            }
            
            return controlCode;
        }

        /// <summary>
        /// Generate form to use inside a non-responsive table.
        /// For Web4Net.
        /// </summary>
        /// <returns></returns>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb;
            // Parent is cast with "as" and used directly, so this assumes the node sits under a
            // BaseGridNode.
            BaseGridNode grid = Parent as BaseGridNode;

            // When the grid generates no search, the filters are still written, but the search
            // button carries an empty event name.
            if (grid.ShouldGenerateGridSearch())
            {
                sb = new StringBuilder();
                this.GenerateFiltersWebForm((string)grid.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
            }
            else
            {
                sb = new StringBuilder();
                this.GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
            }
            return sb.ToString();
        }      

        /// <summary>
        /// Generate hidden web form with filter variables needed.
        /// </summary>
        /// <returns></returns>
        internal string GetHiddenWebForm(WebFormPart webFormPart)
        {
            // Writes a section containing each child variable's hidden form.
            StringBuilder sb = new StringBuilder();
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

            // Every direct child is cast to VariableNode by the foreach, so any other child type
            // here would fail the cast.
            foreach (VariableNode var in this.Children)
                sb.Append(var.GetHiddenWebForm());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

            return sb.ToString();
        }

        /// <summary>
        /// Generate form to use inside a responsive table.
        /// </summary>
        /// <returns></returns>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // Responsive counterpart of GenerateFiltersWebForm. It uses one outer responsive table
            // (MainFilterResponsiveTable) whose first cell holds the FilterContainerTable of
            // filter variables, with the search button placed by the same Right-or-below rule.
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            WebFormNode root = this.FormDesignerPart.RootElement as WebFormNode;
            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, (string)GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            string filterContainerTable = (string)GetControlNameFromId("FilterContainerTable");
            // Adds the generated container table name to the root's NonDeletableTables list.
            root.NonDeletableTables.Add(filterContainerTable);
            WebFormHelper.GenerateResponsiveAttributesInFormSection(filterContainerTable, ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(WebLayoutHelper.EndTableCell());

            if (ShouldGenerateSearchButton())
            {
                string searchButton = GenerateSearchButtonAbstractForm(settings);

                // "Right" adds a second cell to the current row. Otherwise the row is ended and a
                // new row with a single cell is started, and the final EndTableRow closes that
                // row.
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

        private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
        {
            string controlCode;
            // The event name is always taken from the grid's "GridSearch" event here, regardless
            // of ShouldGenerateGridSearch.
            string eventName = (string)(this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");
            if (settings.SearchButtonImage == null)
            {
                controlCode = WebLayoutHelper.Button((string)GetControlNameFromId("SearchButtonControl"),
                    settings.SearchButtonClass.ToString(),
                    settings.Search, eventName);
            }
            else
            {
                // The image variant passes the event through an "eventGX" attribute and always
                // sets title. alt is added only when the tooltip is non-empty.
                var htmlAttributes = new Dictionary<string, object> { { "eventGX", eventName }, { "title", settings.SearchButtonTooltip } };
                if (!String.IsNullOrEmpty(settings.SearchButtonTooltip))
                {
                    htmlAttributes.Add("alt", settings.SearchButtonTooltip);
                }
                controlCode = WebLayoutHelper.Image((string)GetControlNameFromId("SearchButtonControl"),
                    settings.SearchButtonClass.ToString(),
                    settings.SearchButtonImage.ToString(), htmlAttributes);
            }
            return controlCode;
        }

        #endregion

        /// <summary>
        /// Lets every descendant Variable node append its own filter initialization to the Start
        /// event code, for the part before the saved state is loaded.
        /// </summary>
        internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
        {
            foreach (VariableNode var in this.SelectElements(".//Variable"))
            {
                var.AppendFilterInitializationCode(sbStart);
            }
        }

        /// <summary>
        /// Checks descendants at any depth, not just direct children.
        /// </summary>
        public bool ContainsFilter(VariableNode var)
        {
            return this.SelectElements(".//Variable").Contains(var);
        }

        /// <summary>
        /// Runs after state loading. For each descendant variable it appends its multiple-filter
        /// start code and, only when the grid keeps previous filter values, the assignment of that
        /// previous value.
        /// </summary>
        internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
        {
            // Evaluated once before the loop, because every variable uses the same grid-level
            // answer.
            bool bHasOldValues = this.GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();
            foreach (VariableNode v in this.SelectElements(".//Variable"))
            {
                v.AppendMultipleFiltersStartCode(sbStart);
                if (bHasOldValues)
                {
                    v.AppendPreviousValueFilterAssignment(sbStart);
                }
            }
        }

        /// <summary>
        /// Refresh-time initialization currently consists only of the string-search domain update.
        /// </summary>
        internal void AppendGridRefreshEventInitializationCode(StringBuilder sb)
        {
            this.AppendStringSearchDomainUpdateCode(sb);
        }

        /// <summary>
        /// Writes initialization code for the enumerated-domain search collections. This covers one
        /// collection for the generic filter (if it is included and supported) and one for each
        /// descendant variable whose Type is FilterType.Class, using that variable's own condition
        /// attributes.
        /// </summary>
        internal void AppendStringSearchDomainUpdateCode(System.Text.StringBuilder sb)
        {
            if (this.ShouldIncludeGenericFilter())
            {
                    ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, this.Model, this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField")
                        , this.GenericFilterConditionAttributes);           
            }

            foreach (var v in this.SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.Class))
            {
                ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, this.Model, v.GetVariableNameFromId("Variable"),
                    v.ConditionAttributes);
            }
        }

        /// <summary>
        /// Joins the active-filter condition of every filter attached to the column with " or ",
        /// each wrapped in parentheses. For example, two filters give "(c1) or (c2)". A column with
        /// no filters gives an empty string.
        /// </summary>
        internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
        {
            return String.Join(" or ", GetColumnFiltersForColumn(item).Select(var => String.Concat("(", var.GetIsActiveFilterCondition(), ")")));
        }

        /// <summary>
        /// Only direct child variables are checked, for an effective display location of GridCell.
        /// </summary>
        internal bool ContainsColumnFilters()
        {
            return this.GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.GridCell);
        }

        /// <summary>
        /// Decides whether the clean-filters action is generated. The Web4J generator, or the
        /// property being off, always gives false. Otherwise the decision goes to the parent grid's
        /// layout object.
        /// </summary>
        internal bool ShouldGenerateCleanFilterAction()
        {
            if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Web4J || !IncludeCleanFiltersAction)
                return false;

            // The layout is looked up from the parent grid's ResponsiveLayoutObject key.
            LayoutObject layout = LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, Model);

            // A layout that supports the action globally wins regardless of the filter layout.
            // Otherwise the flag that matches GetFiltersLayout is used.
            if (layout.SupportsCleanFiltersActionGlobal)
                return true;

            switch (GetFiltersLayout())
            {
                // With the Clean layout there are no filters to clear, so the action is never
                // generated.
                case FilterLayoutEnum.Clean:
                    return false;
                case FilterLayoutEnum.DetailedOffBar:
                    return layout.SupportsCleanFiltersActionOnlyOffSection;
                case FilterLayoutEnum.DetailedOnly:
                    return layout.SupportsCleanFiltersActionOnlyDetailed;
                case FilterLayoutEnum.GenericOnly:
                    return layout.SupportsCleanFiltersActionOnlyGeneric;
                case FilterLayoutEnum.Combined:
                    return layout.SupportsCleanFiltersActionCombined;
                default:
                    return false;
            }            
        }

        /// <summary>
        /// The button is omitted only when the settings hide it and the form also refreshes
        /// automatically. For example, HideSearchButton true with no automatic refresh still
        /// returns true.
        /// </summary>
        public bool ShouldGenerateSearchButton()
        {
            return !FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().HideSearchButton || !((WebFormNode)FormDesignerPart.RootElement).HasAutomaticRefresh();
        }

		/// <summary>
		/// Generic filters need the WebLayout generator and a layout object that exists and reports
		/// SupportsGenericFilters.
		/// </summary>
		private bool LayoutSupportsGenericFilters()
		{
			if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.WebLayout)
				return false;

			BaseGridNode grid = this.GetParent<BaseGridNode>();

			// A grid without a responsive layout object passes a null key, and a null layout
			// result is treated as no support.
			LayoutObject layout = LayoutObjectCache.GetLayoutObject(grid.ResponsiveLayoutObject?.EntityKey, Model);
			
			if (layout == null)
				return false;

			return layout.SupportsGenericFilters;
		}

        /// <summary>
        /// Supported only under WebLayout when the grid's layout defines at least one clean-action
        /// control. A missing layout object yields false through the null-coalescing fallback.
        /// </summary>
        public bool LayoutSupportsCleanFiltersAction()
        {
            return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.WebLayout &&
                (LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, Model)?.CleanActionControlList.Any() ?? false);
        }

        /// <summary>
        /// Single check used by generation code: the user flag and the layout support must both
        /// hold.
        /// </summary>
        internal bool ShouldIncludeGenericFilter()
        {
            return IncludeGenericFilter && LayoutSupportsGenericFilters();
        }

        /// <summary>
        /// Returns the filter layout used for the filters of the parent grid.
        /// </summary>
        /// <returns></returns>
        public FilterLayoutEnum GetFiltersLayout()
        {
            // Example: generic filter included with a visible filter-bar variable gives Combined,
            // and without one gives GenericOnly. With no generic filter, a visible filter-bar
            // variable gives DetailedOnly, only column (grid cell) filters give DetailedOffBar,
            // and otherwise the result is Clean.
            if (ShouldIncludeGenericFilter())
            {
                if (HasVisibleDetailedFilters())
                    return FilterLayoutEnum.Combined;
                else
                    return FilterLayoutEnum.GenericOnly;
            }
            else
            {
                if (HasVisibleDetailedFilters())
                    return FilterLayoutEnum.DetailedOnly;
                else
                    if (ContainsColumnFilters())
                        return FilterLayoutEnum.DetailedOffBar;
                    else
                        return FilterLayoutEnum.Clean;
            }
        }

        /// <summary>
        /// A variable counts if it is visible, or if it is displayed in a grid cell even when not
        /// visible.
        /// </summary>
        internal bool HasVisibleFilterVariables()
        {
            return this.SelectElements(".//Variable").Any(v => ((v as VariableNode).Visible) || ((v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.GridCell));
        }

        /// <summary>
        /// Unlike HasVisibleFilterVariables, both conditions must hold: the variable is visible and
        /// displayed in the filter bar.
        /// </summary>
        internal bool HasVisibleDetailedFilters()
        {
            return this.SelectElements(".//Variable").Any(v => ((v as VariableNode).Visible) && ((v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.FilterBar));
        }

        /// <summary>
        /// Only direct child variables are tested against the column.
        /// </summary>
        internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
        {
            return GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
        }

        #region IFiltersComponent Members

        /// <summary>
        /// Resolves the stored reference to a Procedure in the model. It gives null when no
        /// reference is set or the referenced object is not a Procedure.
        /// </summary>
        Jalnora.Genexus.Common.Objects.Procedure IFiltersComponent.SummaryGenerator
        {
            get { return SummaryGenerator == null ? null : SummaryGenerator.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Procedure; }
        }

        /// <summary>
        /// The generic search variable belongs to the parent grid, looked up by the
        /// "LanviRaGenericSearchField" id used throughout this node.
        /// </summary>
        string IFiltersComponent.GenericFilterVariableName
        {
            get { return (this.Parent as BaseGridNode).GetVariableNameFromId("LanviRaGenericSearchField"); }
        }

        bool IFiltersComponent.IncludeGenericFilter
        {
            // Exposes the effective value, layout support included, rather than the raw property.
            get { return ShouldIncludeGenericFilter(); }
        }

        IEnumerable<IFilterAttribute> IFiltersComponent.FilterAttributes
        {
            // Returns all variable nodes except those inside an AdvancedFilters container. Those
            // are reported separately by AdvancedFilterAttributes.
            get { return from f in GetNodesByType<VariableNode>()
                         where !f.IsInsideParentType<AdvancedFilters>()
                         select f; }
        }

        IEnumerable<IFilterAttribute> IFiltersComponent.AdvancedFilterAttributes
        {
            // An empty sequence is returned when there is no AdvancedFilters child.
            get { return GetChildByType<AdvancedFilters>()?.GetNodesByType<VariableNode>() ?? Enumerable.Empty<VariableNode>(); }
        }

		int IFiltersComponent.OptionalAdvancedFilterAttributesCount
		{
			get
			{
				// Zero when there is no AdvancedFilters child.
				return GetChildByType<AdvancedFilters>()?.GetOptionalFilterCount() ?? 0;
			}
		}

        AttributeReferenceList IFiltersComponent.GenericFilterConditionAttributes
        {
            get { return GenericFilterConditionAttributes; }
        }
        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// This node contributes no form variables of its own through this interface.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            return Enumerable.Empty<FormVariable>();
        }

        #endregion

        /// <summary>
        /// Lazily yields search variable definitions: first those for the generic filter, when it
        /// is effectively included, then those for each Class-type descendant variable. This is the
        /// same set that AppendStringSearchDomainUpdateCode initializes.
        /// </summary>
        public IEnumerable<VariableDefinition> GetVariables()
        {
            if (ShouldIncludeGenericFilter())
            {
                foreach (VariableDefinition variableDefinition in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model,
                    this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes))
                {
                    yield return variableDefinition;
                }
            }

            foreach (VariableDefinition variableDefinition in SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.Class)
                                                                .SelectMany(v => ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, 
                                                                v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
            {
                 yield return variableDefinition;
            }
        }

        #region IDynamicVariablesGenerator Members

        /// <summary>
        /// Builds the same variables as GetVariables, eagerly, as VariableDefAttribute entries
        /// named by NameNoAmp. The two methods must stay in step so that every generated search
        /// variable is declared.
        /// </summary>
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            List<VariableDefAttribute> ret = new List<VariableDefAttribute>();

            if (ShouldIncludeGenericFilter())
            {
                foreach (VariableDefinition variableDefinition in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model,
                    this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes))
                {
                    ret.Add(new VariableDefAttribute(variableDefinition.NameNoAmp));
                }
            }

            foreach (VariableDefinition variableDefinition in SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.Class)
                                                .SelectMany(v => ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, 
                                                v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
            {
                ret.Add(new VariableDefAttribute(variableDefinition.NameNoAmp));
            }

            return ret;
        }

		#endregion

		/// <summary>
		/// Help page id for this node type in the designer.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20000;
		}

        /// <summary>
        /// The column is cast with "as", so a column that is not also an IGridItem reaches
        /// IsFilterForColumn as null.
        /// </summary>
        IEnumerable<IFilterAttribute> IFiltersComponent.GetColumnFiltersForColumn(IStandardGridDataColumn iGridItem)
        {
            return GetColumnFiltersForColumn(iGridItem as IGridItem);
        }

        /// <summary>
        /// Same cast as above, then the " or " condition is built from the column's filters.
        /// </summary>
        string IFiltersComponent.GetContainsActiveFilterConditionForColumn(IStandardGridDataColumn iGridItem)
        {
            return GetContainsActiveFilterConditionForColumn(iGridItem as IGridItem);
        }
    }
}
