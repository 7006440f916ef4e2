/*
 * Defines the designer node for the filter area of a grid, keeping its settings as named values in
 * a property bag through GetPropertyValue and SetPropertyValue. GetDefaultValue and
 * IsVisibleProperty supply property defaults and visibility, using the designer settings, the
 * general settings and the layout object of the parent grid's responsive layout. The node writes
 * two kinds of form markup: a table-based form (GetWebForm) and a responsive form
 * (GetAbstractWebForm). Both put the filter fields first and may add a search button beside them
 * or below them. It also adds start-event code by calling into its child advanced-filter and
 * variable nodes, and it works out which filter layout applies from the generic-filter flag and
 * the visible filter variables.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using Exception = System.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using System.Collections.Generic;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System.Linq;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The control ids declared in the ControlDef attributes are the same ids that
	/// GetAbstractWebForm and GenerateSearchButtonAbstractForm pass to GetControlNameFromId.
	/// </summary>
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Conditional, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDef("FilterContainerTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Conditional, "FilterContainerTable_{InternalName}", true)]
	[ControlDef("SearchButtonControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Conditional, "SearchButtonControl_{InternalName}", true)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		/// <summary>
		/// Allowed values are Left or Top. GetDefaultValue fills the default from
		/// FilterDescriptionLayout in the designer settings.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")] //load from settings 
        [NodePropertyDefinition(Values = "{Left;Top}")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		/// <summary>
		/// Accepts only a Procedure reference or none. GetDefaultValue picks its default according
		/// to the general FilterSummaryRender setting.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")] //load from settings
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
		public KBObjectReference SummaryGenerator
		{
			get { return GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
			set { SetPropertyValue("SummaryGenerator", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("")] //load from settings
		[NodePropertyDefinition]
		public string SummaryEmptyStateMessage
		{
			get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); }
			set { SetPropertyValue("SummaryEmptyStateMessage", value); }
		}

		/// <summary>
		/// Shown only when LayoutSupportsCleanFiltersAction is true. Even when it is set,
		/// ShouldGenerateCleanFilterAction still checks the generator and the layout before an
		/// action is produced.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]  //load from settings
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		public bool IncludeCleanFiltersAction
		{
			get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
			set { SetPropertyValue("IncludeCleanFiltersAction", value); }
		}

		#region Generic filter properties
		/// <summary>
		/// The flag alone does not turn on the generic filter. ShouldIncludeGenericFilter also
		/// requires LayoutSupportsGenericFilters, and the same test gates the visibility of the
		/// four generic filter properties below.
		/// </summary>
		[Category("Generic Filter")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")] //load from settings
		[BaseDesignerNodeVisibleResolver("")]  // If FilterLayout has Generic Filter support
		[NodePropertyDefinition]
		public bool IncludeGenericFilter
		{
			get { return GetPropertyValue<bool>("IncludeGenericFilter"); }
			set { SetPropertyValue("IncludeGenericFilter", value); }
		}

		/// <summary>
		/// The default is built by GetConditionAttributesDefaultValue from the parent grid's
		/// visible string-typed attributes and variables.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull=false)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
		[Category("Generic Filter")]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
			set { SetPropertyValue("GenericFilterConditionAttributes", value); }
		}

		/// <summary>
		/// The default is derived from the generic search field variable and the current
		/// GenericFilterConditionAttributes, so it depends on the attribute list.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		public ConditionType GenericFilterCondition
		{
			get { return GetPropertyValue<ConditionType>("GenericFilterCondition"); }
			set { SetPropertyValue("GenericFilterCondition", value); }
		}

		[BaseDesignerNodeDefaultValueResolver(null)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		public string GenericFilterInviteMessage
		{
			get { return GetPropertyValue<string>("GenericFilterInviteMessage"); }
			set { SetPropertyValue("GenericFilterInviteMessage", value); }
		}

		/// <summary>
		/// No case in GetDefaultValue handles this property. Its default comes only from the
		/// DefaultValue attribute, which is true.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool GenericFilterSaveState
		{
			get { return GetPropertyValue<bool>("GenericFilterSaveState"); }
			set { SetPropertyValue("GenericFilterSaveState", value); }
		}
		#endregion

        /// <summary>
        /// Visible only when the root form uses the WebPanel generator. GetAbstractWebForm passes
        /// the value to the responsive attribute generation.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
        {
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Each property that carries a visibility resolver needs a case here. Any other name
        /// throws WebPanelDesignerException, which carries the property name and this node's path.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
				case "IncludeCleanFiltersAction":
					return LayoutSupportsCleanFiltersAction();
                case "IncludeGenericFilter":
                    return LayoutSupportsGenericFilters();
				case "GenericFilterConditionAttributes":
				case "GenericFilterCondition":
				case "GenericFilterInviteMessage":
				case "GenericFilterSaveState":
					return ShouldIncludeGenericFilter();
                case "ResponsiveSizes":
                    // The hard cast requires the root element to be a WebFormNode and throws
                    // otherwise.
                    return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.WebPanel;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Returns true when value holds the default. For ResponsiveSizes it returns false when the
        /// helper gives null, so no default is applied. Any unknown property name throws.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
			value = null;
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            switch (propertyName)
            {
                case "DescriptionsLayout":
					value = settings.FilterDescriptionLayout;
                    return true;
                case "SummaryGenerator":
					value = null;
					// When the summary renders as Text, the default is the generator from the
					// designer settings. Otherwise the default is a procedure looked up by fixed
					// name; if the model lacks that procedure, value stays null but the method
					// still returns true, which leaves the default as none.
					if (SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(Model).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") == FilterSummaryRender_Enum.Text)
					{
						value = settings.DefaultSummaryGenerator;
						return true;
					}
					Procedure defaultGenerator = (Procedure)Procedure.Get(Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
					if (defaultGenerator != null)
						value = new KBObjectReference(defaultGenerator);
					return true;
				case "SummaryEmptyStateMessage":
					value = settings.SummaryEmptyStateMessage;
					return true;
				case "IncludeCleanFiltersAction":
					// This value comes from the general settings Instance, not from the designer
					// settings that the other cases read.
					value = SELDAZOGeneralSettings.Instance.GetPropertyValue<bool>("IncludeCleanFiltersAction");
					return true;
                case "IncludeGenericFilter":
					value = settings.IncludeGenericFilter;
					return true;
				case "GenericFilterInviteMessage":
					value = settings.GenericFilterInviteMessage;
					return true;
				case "GenericFilterConditionAttributes":
					value = GetConditionAttributesDefaultValue();
					return true;
				case "GenericFilterCondition":
					// Reads the current GenericFilterConditionAttributes, so the default condition
					// follows whatever attributes are set at that moment.
					value = Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetDefaultConditionForStringSearch(Model, this.Parent.GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes);
					return true;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return value != null;
				default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Returns an empty list when the parent is not a BaseGridNode. Otherwise it collects
        /// visible grid attributes first, then visible grid variables that load from an attribute.
        /// Entries are skipped when they cannot be resolved, are formulas, or are not CHARACTER,
        /// VARCHAR, LONGVARCHAR or GUID. For example, a visible VARCHAR attribute and a visible
        /// variable based on that same attribute give one entry, and a numeric attribute gives
        /// none.
        /// </summary>
        private AttributeReferenceList GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList conditionAttributes = new AttributeReferenceList();

            BaseGridNode gridNode = this.Parent as BaseGridNode;
            if (this.Parent is BaseGridNode)
            {
                foreach (IGridAttributeNode gridAtt in (from att in gridNode.GridAttributes where att.Visible select att))
                {
                    Jalnora.Genexus.Common.Objects.Attribute att = gridAtt.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    if (att == null || att.GetPropertyValue<bool>("idATTISFORMULA") || (att.Type != eDBType.CHARACTER && att.Type != eDBType.VARCHAR && att.Type != eDBType.LONGVARCHAR && att.Type != eDBType.GUID))
                        continue;

                    // Deduplicates by entity key, so an attribute that already appears in the list
                    // is not added again.
                    if (conditionAttributes.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                        conditionAttributes.ReferencedAttributes.Add(gridAtt.Attribute);
                }
                foreach (var v in from v in gridNode.GridVariables where v.ShouldLoadFromAttribute() && v.Visible select v)
                {
                    Jalnora.Genexus.Common.Objects.Attribute att = v.BasedOn.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    if (att == null || att.GetPropertyValue<bool>("idATTISFORMULA") || (att.Type != eDBType.CHARACTER && att.Type != eDBType.VARCHAR && att.Type != eDBType.LONGVARCHAR && att.Type != eDBType.GUID))
                        continue;

                    // A variable is compared by the key of the object it is based on. When it is
                    // new, a fresh reference to the resolved attribute is added.
                    if (conditionAttributes.ReferencedAttributes.All(refAtt => refAtt.EntityKey != v.BasedOn.ObjKey))
                        conditionAttributes.ReferencedAttributes.Add(new KBObjectReference(att));
                }
            }

            return conditionAttributes;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

		/// <summary>
		/// The search button fires the parent grid's GridSearch event only when that grid generates
		/// grid search. Otherwise an empty event name is passed and the button has no event.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			BaseGridNode gridNode = this.Parent as BaseGridNode;
			if (gridNode.ShouldGenerateGridSearch())
			{
				string eventId = gridNode.GetEventNameFromId("GridSearch");
				GenerateFiltersWebForm(eventId, ref sb, webFormPart);
			}
			else
			{
				GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
			}
			return sb.ToString();
		}

        //Returns variables that are declared in filters, declared hidden to put them in a grid webform but out of the webcomponent
        internal string GetHiddenWebForm(WebFormPart webFormPart)
        {
            StringBuilder hiddenStruct = new StringBuilder();
            hiddenStruct.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            foreach (VariableNode v in this.GetChildrenByType<VariableNode>())
            {
                hiddenStruct.Append(v.GetHiddenWebForm()); 
            }
            hiddenStruct.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            return hiddenStruct.ToString();
        }

		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(WebForm.BeginTable("", "FilterContainerTable"));
			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

			//Search button
			if (ShouldGenerateSearchButton())
			{
				string searchButton = GenerateSearchButtonWebForm(eventName, settings);
				// With layout Right, the button gets its own cell beside the filters in the same
				// row. Any other value closes the row and puts the button in a new row below.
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
			// Closes whichever cell and row are still open: the filter cell, the button cell
			// beside it, or the button cell in the second row.
			sb.Append("</TD></TR>");
			sb.Append(WebForm.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection() + Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		/// <summary>
		/// Both parameters are typed object and cast. eventName must be a string and settings must
		/// be a WebPanelDesignerSettings, or the casts throw. When an image is configured, the
		/// method writes an image with the event and adds an alt attribute only for a non-empty
		/// tooltip. Otherwise it writes a text button labelled with the Search setting.
		/// </summary>
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			WebPanelDesignerSettings designerSettings = (WebPanelDesignerSettings)settings;
			string buttonCode;
			if (designerSettings.SearchButtonImage != null)
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(designerSettings.SearchButtonTooltip))
					properties.Add("alt", designerSettings.SearchButtonTooltip);
				buttonCode = Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Empty, designerSettings.SearchButtonClass.ToString(), designerSettings.SearchButtonImage.ToString(), (string)eventName, designerSettings.SearchButtonTooltip, properties);
			}
			else
			{
				buttonCode = Jalnora.Genexus.Common.Helpers.WebForm.Button(string.Empty, designerSettings.SearchButtonClass.ToString(), designerSettings.Search, (string)eventName);
			}
			return buttonCode;
		}

		/// <summary>
		/// Uses the same layout as GetWebForm but with responsive table helpers and the node's
		/// ResponsiveSizes. The search button here always targets the parent's GridSearch event,
		/// whatever ShouldGenerateGridSearch returns.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
            StringBuilder sb = new StringBuilder();
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, this.GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            string generateResponsiveAttributes = this.GetControlNameFromId("FilterContainerTable");
            // The same generated control name is recorded in the root form's NonDeletableTables
            // and used as the table name for the responsive filter attributes.
            webFormNode.NonDeletableTables.Add(generateResponsiveAttributes);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(generateResponsiveAttributes, this.ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			//Search button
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
		/// The control name comes from the SearchButtonControl id. The image variant carries the
		/// handler in an eventGX property and always sets title, even to an empty tooltip, but adds
		/// alt only when the tooltip is non-empty. The button variant receives the handler
		/// directly.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string buttonCode, handlerName;
			handlerName = this.Parent.GetEventNameFromId("GridSearch");

			if (settings.SearchButtonImage != null)
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties.Add("eventGX", handlerName);
				properties.Add("title", settings.SearchButtonTooltip);
				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
					properties.Add("alt", settings.SearchButtonTooltip);
				buttonCode = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), properties);
			}
			else
			{
				buttonCode = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, handlerName);
			}
			return buttonCode;
		}

		#region Gets & Sets

		/// <summary>
		/// Advanced filter code is appended before any variable code. Then each element matched by
		/// the Variable path adds its initialization code. The foreach casts each element to
		/// VariableNode and would throw on any other type.
		/// </summary>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			AdvancedFilters advancedFilters = base.GetChildByType<AdvancedFilters>();
			if (advancedFilters != null)
				advancedFilters.AppendBeforeFilterValueChangeInitializationCode(sbStart);
			foreach (VariableNode var in this.SelectElements(".//Variable"))
			{
				var.AppendFilterInitializationCode(sbStart);
			}
		}

		/// <summary>
		/// After the advanced filter code, each variable appends its multiple-filter start code.
		/// When the parent grid asks for previous values, that variable's previous-value assignment
		/// follows right after it, so the two are interleaved per variable. The flag is read once,
		/// before the loop.
		/// </summary>
		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			AdvancedFilters advancedFilters = base.GetChildByType<AdvancedFilters>();
			if (advancedFilters != null)
				advancedFilters.AppendAfterFilterValueChangeInitializationCode(sbStart);
			bool shouldGeneratePreviousValue = this.GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();

			foreach (VariableNode var in this.SelectElements(".//Variable"))
			{
				var.AppendMultipleFiltersStartCode(sbStart);
				
				if (shouldGeneratePreviousValue)
					var.AppendPreviousValueFilterAssignment(sbStart);
			}
		}

        #endregion

        /// <summary>
        /// Wraps each column filter's active condition in parentheses and joins them with or.
        /// Filters with conditions A and B give "(A) or (B)", and no filters give an empty string.
        /// </summary>
        internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
        {
			IEnumerable<VariableNode> columnFilters = this.GetColumnFiltersForColumn(item);
			return string.Join(" or ", columnFilters.Select(v => "(" + v.GetIsActiveFilterCondition() + ")"));
        }

		/// <summary>
		/// Determines if this instance contains column filters.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if this instance contains column filters; otherwise, <c>false</c>.
		/// </returns>
		internal bool ContainsColumnFilters()
		{
			// Counts a variable as a column filter when its effective display is Grid, without
			// checking its Visible flag.
			return this.GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue()== FilterDisplayIn_Enum.Grid);
		}

        /// <summary>
		/// Determines whether [should generate clean filter action].
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if [should generate clean filter action]; otherwise, <c>false</c>.
		/// </returns>
		internal bool ShouldGenerateCleanFilterAction()
		{

			// The checks run in order. TransactionBC forms and a cleared flag give false, and so
			// does a missing layout object. Global support gives true. Otherwise the result
			// depends on the filter layout. For example, a generic filter plus a visible Layout
			// variable gives GenericAndDetailedWithinSection, which uses the combined support
			// flag.
			if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.TransactionBC)
				return false;
			if (this.IncludeCleanFiltersAction == false)
				return false;

            var layoutObject = (Jalnora.SELDAZO.Common.LayoutObject)Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, this.Model);
			if (layoutObject == null)
				return false;
			if (layoutObject.SupportsCleanFiltersActionGlobal)
				return true;

			FilterLayoutEnum filterLayout = GetFiltersLayout();
			switch (filterLayout)
			{
				case FilterLayoutEnum.None:
					return false;
				case FilterLayoutEnum.GenericOnly:
					return layoutObject.SupportsCleanFiltersActionOnlyGeneric;
				case FilterLayoutEnum.DetailedOnly:
					return layoutObject.SupportsCleanFiltersActionOnlyDetailed;
				case FilterLayoutEnum.GenericAndDetailedWithinSection:
					return layoutObject.SupportsCleanFiltersActionCombined;
				case FilterLayoutEnum.ColumnOnly:
					return layoutObject.SupportsCleanFiltersActionOnlyOffSection;
				default:
					return false;
			}			
		}

		/// <summary>
		/// Gets a value indicating whether [should generate search button].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [should generate search button]; otherwise, <c>false</c>.
		/// </value>
		public bool ShouldGenerateSearchButton()
		{
			// The button is left out only when HideSearchButton is set and the form also refreshes
			// automatically. With HideSearchButton set and no automatic refresh, the button is
			// still generated.
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
			return !settings.HideSearchButton || !webFormNode.HasAutomaticRefresh();
		}

        /// <summary>
        /// Only WebPanel forms can support generic filters. Other generators, or a layout object
        /// that is not found, give false.
        /// </summary>
        private bool LayoutSupportsGenericFilters()
        {
            if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.WebPanel)
            {
                Jalnora.SELDAZO.Common.LayoutObject layoutObject = Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, this.Model);
                if (layoutObject == null)
                    return false;

				return layoutObject.SupportsGenericFilters;
            }
			return false;
        }

		public bool LayoutSupportsCleanFiltersAction()
		{
			// True only for WebPanel forms whose layout object exists and lists at least one clean
			// action control. A missing layout object makes the null-conditional produce null,
			// which fails the == true test.
			return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.WebPanel && ((Jalnora.SELDAZO.Common.LayoutObject)Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, this.Model))?.CleanActionControlList.Any() == true;
		}

		/// <summary>
		/// Determines whether should include Generic Filter fields or not and it takes into account that th selected layout supports Generic Filters, so the option is allowed and that the end user has configured to include them.
		/// </summary>
		/// <returns></returns>
        internal bool ShouldIncludeGenericFilter() { return IncludeGenericFilter && LayoutSupportsGenericFilters(); }

        /// <summary>
        /// Gets the filters layout.
        /// </summary>
        /// <returns></returns>
        public FilterLayoutEnum GetFiltersLayout()
        {
            // The checks run in priority order: generic filter, then visible detailed filters,
            // then column filters. With the generic filter off, one visible Layout variable and
            // one Grid variable, the result is DetailedOnly, so column filters count only when no
            // detailed filter is visible.
            if (this.ShouldIncludeGenericFilter())
            {
                if (HasVisibleDetailedFilters())
                    return FilterLayoutEnum.GenericAndDetailedWithinSection;
                return FilterLayoutEnum.GenericOnly;
            }

            if (HasVisibleDetailedFilters())
                return FilterLayoutEnum.DetailedOnly;
            if (ContainsColumnFilters())
                return FilterLayoutEnum.ColumnOnly;

            return FilterLayoutEnum.None;
        }

		internal bool HasVisibleFilterVariables()
		{
			// A variable counts when it is visible, or when its effective display is Grid even if
			// it is not visible.
			return SelectElements(".//Variable").Any(v => ((v as VariableNode).Visible == true) || (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Grid);
		}

		/// <summary>
		/// Determines whether [has visible detailed filters].
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if [has visible detailed filters]; otherwise, <c>false</c>.
		/// </returns>
        internal bool HasVisibleDetailedFilters()
        {
			// Unlike HasVisibleFilterVariables, both conditions must hold: the variable is visible
			// and its effective display is Layout.
			return SelectElements(".//Variable").Any(v => ((v as VariableNode).Visible == true) && (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Layout);
        }

        /// <summary>
        /// Gets the column filters for column.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
        {
            // The Where query is lazy, so IsFilterForColumn runs again each time the result is
            // enumerated.
            return this.GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
        }

        public override int GetHelpPageId()
        {
            return 20000;
        }
    }
}
