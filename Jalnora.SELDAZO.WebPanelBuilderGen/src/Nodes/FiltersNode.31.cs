/*
 * Models the filter area of a grid on a web panel. It resolves property defaults and visibility by
 * name through GetDefaultValue and IsVisibleProperty, and it emits the filter markup in two ways.
 * GetWebForm builds classic table markup, and GetAbstractWebForm builds a responsive table. Both
 * place the search button in the same row or in a new row, based on SearchButtonLayout.
 * Layout-support checks apply only under the Toppers generator and read the parent grid's
 * responsive layout object from LayoutObjectCache. Descendant Variable nodes supply hidden fields,
 * Start-event initialization code and column filter conditions. Most members cast Parent to
 * BaseGridNode, so the node expects a grid as its parent.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The three ControlDef ids declared here are the ones GetAbstractWebForm resolves through
	/// GetControlNameFromId. Each resolved name follows its template, with InternalName filled in.
	/// </summary>
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.DesignData, ControlVisibilityType_Enum.VisibleNotOptional, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDef("SearchButtonControl", ControlType_Enum.DesignData, ControlVisibilityType_Enum.VisibleNotOptional, "SearchButtonControl_{InternalName}", true)]
	[ControlDef("FilterContainerTable", ControlType_Enum.DesignData, ControlVisibilityType_Enum.VisibleNotOptional, "FilterContainerTable_{InternalName}", true)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{

		/// <summary>
		/// Limited to Left or Top. GetDefaultValue supplies its default from the designer settings'
		/// FilterDescriptionLayout.
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return base.GetPropertyValue<string>(); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		/// <summary>
		/// A Procedure reference that may be none. GetDefaultValue picks its default from the
		/// model's FilterSummaryRender setting.
		/// </summary>
		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference SummaryGenerator
		{
			get { return base.GetPropertyValue<KBObjectReference>(); }
			set { SetPropertyValue("SummaryGenerator", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string SummaryEmptyStateMessage
		{
			get { return base.GetPropertyValue<string>(); }
			set { SetPropertyValue("SummaryEmptyStateMessage", value); }
		}

		/// <summary>
		/// IsVisibleProperty shows this only when LayoutSupportsCleanFiltersAction is true. Its
		/// default comes from the global general settings instance.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition()]
		public bool IncludeCleanFiltersAction
		{
			get { return base.GetPropertyValue<bool>(); }
			set { SetPropertyValue("IncludeCleanFiltersAction", value); }
		}

		/// <summary>
		/// IsVisibleProperty shows this only when the grid's responsive layout supports generic
		/// filters.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Generic Filter")]
		public bool IncludeGenericFilter
		{
			get { return base.GetPropertyValue<bool>(); }
			set { SetPropertyValue("IncludeGenericFilter", value); }
		}

		/// <summary>
		/// The default is built by GetConditionAttributesDefaultValue from the parent grid's
		/// eligible visible attributes and attribute-based variables.
		/// </summary>
		[NodePropertyDefinition(NotNull=false)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[Category("Generic Filter")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get { return base.GetPropertyValue<AttributeReferenceList>(); }
			set { SetPropertyValue("GenericFilterConditionAttributes", value); }
		}

		/// <summary>
		/// The resolver names GenericFilterConditionAttributes, and GetDefaultValue computes this
		/// default from the current value of that list.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		public ConditionType GenericFilterCondition
		{
			get { return base.GetPropertyValue<ConditionType>(); }
			set { SetPropertyValue("GenericFilterCondition", value); }
		}

		[BaseDesignerNodeDefaultValueResolver((string)null)]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[Category("Generic Filter")]
		public string GenericFilterInviteMessage
		{
			get { return base.GetPropertyValue<string>(); }
			set { SetPropertyValue("GenericFilterInviteMessage", value); }
		}

		/// <summary>
		/// Has no case in GetDefaultValue; its default of true comes only from the DefaultValue
		/// attribute.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[Category("Generic Filter")]
		[NodePropertyDefinition()]
		[DefaultValue(true)]
		public bool GenericFilterSaveState
		{
			get { return base.GetPropertyValue<bool>(); }
			set { SetPropertyValue("GenericFilterSaveState", value); }
		}

		/// <summary>
		/// Visible only when the root web form uses the Toppers generator. GetAbstractWebForm
		/// passes it when laying out the filter fields.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return base.GetPropertyValue<ResponsiveSizes>(); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		/// <summary>
		/// Each property with a visibility resolver needs a case here. A name without a case throws
		/// WebPanelDesignerException, with the property name and node path in the message.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			bool visible;
			switch (propertyName)
			{
				case "ResponsiveSizes":
					visible = ((WebFormNode)((FormDesignerPart)FormDesignerPart).RootElement).WebFormGenerator == WebFormGenerators_Enum.Toppers;
					break;
				case "IncludeCleanFiltersAction":
					visible = LayoutSupportsCleanFiltersAction();
					break;
				case "IncludeGenericFilter":
					visible = LayoutSupportsGenericFilters();
					break;
				// All four generic-filter detail properties share one rule: they appear only when
				// the generic filter is both enabled and supported by the layout.
				case "GenericFilterInviteMessage":
				case "GenericFilterConditionAttributes":
				case "GenericFilterCondition":
				case "GenericFilterSaveState":
					visible = ShouldIncludeGenericFilter();
					break;
				default:
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
			return visible;
		}

		/// <summary>
		/// Returns whether a default was found. Cases that break out of the switch report false
		/// when the value is null. Cases that return directly report true even for null. For
		/// example, SummaryGenerator resolving to no procedure yields true with null as the
		/// default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			WebPanelDesignerSettings setting;
			value = null;
			// The settings are read before the switch, so every case, including unknown names,
			// first fetches them.
			setting = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			switch (propertyName)
			{
				case "IncludeCleanFiltersAction":
					// Reads the general settings singleton rather than the per-panel
					// WebPanelDesignerSettings used by the other cases.
					value = ((PropertiesObject)SELDAZOGeneralSettings.Instance).GetPropertyValue<bool>("IncludeCleanFiltersAction");
					break;
				case "IncludeGenericFilter":
					value = setting.IncludeGenericFilter;
					break;
				case "GenericFilterInviteMessage":
					value = setting.GenericFilterInviteMessage;
					return true;
				case "GenericFilterConditionAttributes":
					value = GetConditionAttributesDefaultValue();
					break;
				case "GenericFilterCondition":
					// Uses the grid's variable name for the generic search field and the current
					// GenericFilterConditionAttributes. A change to that list therefore changes
					// this default.
					value = ConditionsHelper.GetDefaultConditionForStringSearch(this.Model, this.Parent.GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
					return true;
				case "DescriptionsLayout":
					value = setting.FilterDescriptionLayout;
					return true;
				case "SummaryGenerator":
					value = null;
					// When the summary render mode is not Concatenated, a procedure with a fixed
					// name is looked up in the model. If it is absent, the default stays null. In
					// Concatenated mode, the settings' DefaultSummaryGenerator is used instead.
					if (((PropertiesObject)SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(this.Model)).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != FilterSummaryRender_Enum.Concatenated)
					{
						Procedure _summaryGenerator = Procedure.Get(this.Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
						if (_summaryGenerator != null)
							value = new KBObjectReference(_summaryGenerator);
					}
					else
						value = setting.DefaultSummaryGenerator;
					return true;
				case "SummaryEmptyStateMessage":
					value = setting.SummaryEmptyStateMessage;
					return true;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return (value != null);
		}

		/// <summary>
		/// A hidden grid attribute, or a reference that does not resolve to an Attribute in the
		/// model, gives false. Otherwise the type check in the other overload decides.
		/// </summary>
		public static bool AddAttributeToGenericFilter(IGridAttributeNode gridAttributeNode, KBModel model)
		{
			if (!gridAttributeNode.Visible)
				return false;
			Jalnora.Genexus.Common.Objects.Attribute actualAtt = gridAttributeNode.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
			if (actualAtt!=null)
				return AddAttributeToGenericFilter(actualAtt);
			return false;
		}

		/// <summary>
		/// Accepts non-formula attributes of character, varchar, long varchar or numeric type. For
		/// example, a non-formula NUMERIC attribute returns true, while a DATE attribute or any
		/// formula returns false.
		/// </summary>
		public static bool AddAttributeToGenericFilter(Jalnora.Genexus.Common.Objects.Attribute att)
		{
			return (!att.GetPropertyValue<bool>("idATTISFORMULA")									// avoid formula attributes.
				&& (att.Type == eDBType.CHARACTER || att.Type == eDBType.VARCHAR
				|| att.Type == eDBType.LONGVARCHAR || att.Type == eDBType.NUMERIC));
		}

		/// <summary>
		/// Yields an empty list when the parent is not a BaseGridNode. Otherwise, eligible grid
		/// attributes are added first and attribute-based variables second, so column order decides
		/// the list order.
		/// </summary>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList attributeList;
			attributeList = new AttributeReferenceList();
			if (this.Parent is BaseGridNode)
			{
				BaseGridNode gridNode = this.Parent as BaseGridNode;

				// Only visible grid attributes that pass the type and formula test are considered.
				// An attribute already in the list by EntityKey is skipped, so repeated columns
				// add one reference.
				foreach (IGridAttributeNode att in gridNode.GridAttributes.Where(att => att.Visible && AddAttributeToGenericFilter(att, gridNode.FormDesignerPart.Model)))
				{
					if (attributeList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != att.Attribute.EntityKey))
						attributeList.ReferencedAttributes.Add(att.Attribute);
				}
				// Variables count only when visible and loaded from an attribute. Their BasedOn
				// must resolve to an Attribute that passes the same test, and the reference added
				// is built from that resolved attribute.
				foreach (IGridVariableNode var in gridNode.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
				{
					Jalnora.Genexus.Common.Objects.Attribute actualAtt = (var.BasedOn.GetTypedObject(gridNode.FormDesignerPart.Model)) as Jalnora.Genexus.Common.Objects.Attribute;
					if (actualAtt != null && AddAttributeToGenericFilter(actualAtt))
					{
						if (attributeList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
							attributeList.ReferencedAttributes.Add(new KBObjectReference(actualAtt));
					}
				}
			}
			return attributeList;
		}

		public string[][] GetRowsCells()
		{
			// Delegates the row and cell layout to WebFormHelper, using this node.
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Generate the Filters code per se.
		/// </summary>
		/// <param name="eventName"></param>
		/// <param name="sb"></param>
		/// <param name="webFormPart"></param>
		void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			// Emits an outer section holding a header section with the title text block and an
			// inner section with FilterContainerTable. The filter fields go into the table's first
			// cell.
			WebPanelDesignerSettings settings;
			string searchButtonHtml;
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "FilterContainerTable"));
			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");
			if (this.ShouldGenerateSearchButton())
			{
				searchButtonHtml = GenerateSearchButtonWebForm(eventName, settings);
				// With Right, the button gets a second cell in the same row. Otherwise the field
				// row is closed and a new row opens. Example: Right gives <TR><TD>fields</TD><TD
				// class="SearchButtonCell">button</TD></TR>.
				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append("</TD><TD class=\"SearchButtonCell\">");
				}
				else
				{
					sb.Append("</TD></TR>");
					sb.Append("<TR><TD class=\"SearchButtonCell\">");
				}
				sb.Append(searchButtonHtml);
			}
			// Closes whichever row is open, covering both the no-button case and either button
			// layout.
			sb.Append("</TD></TR>");
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		/// <summary>
		/// Both parameters are typed object and are cast to WebPanelDesignerSettings and string on
		/// use.
		/// </summary>
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			string searchButtonHtml;
			Dictionary<string, object> additionalInfo;
			// With an image configured, an image control is emitted, with alt added only for a
			// non-empty tooltip. Otherwise a text button is emitted, captioned with the settings'
			// Search text.
			if (((WebPanelDesignerSettings)settings).SearchButtonImage != null)
			{
				additionalInfo = new Dictionary<string, object>();
				if (!String.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
				{
					additionalInfo.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
				}
				searchButtonHtml = Jalnora.Genexus.Common.Helpers.WebForm.Image(String.Empty, ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(), (string)eventName, ((WebPanelDesignerSettings)settings).SearchButtonTooltip, additionalInfo);
			}
			else
			{
				searchButtonHtml = Jalnora.Genexus.Common.Helpers.WebForm.Button(String.Empty, ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).Search, (string)eventName);
			}
			return searchButtonHtml;
		}

		/// <summary>
		/// We want to add value of GridSearch to the Filter event.
		/// </summary>
		/// <param name="webFormPart"></param>
		/// <returns></returns>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			sb = new StringBuilder();
			BaseGridNode gridNode;
			// Relies on the parent being a BaseGridNode.
			gridNode = this.Parent as BaseGridNode;

			// The search event is the grid's GridSearch event only when the grid generates a grid
			// search. Otherwise the button is emitted with an empty event name.
			if (gridNode.ShouldGenerateGridSearch())
				GenerateFiltersWebForm((string)(gridNode).GetEventNameFromId("GridSearch"), ref sb, webFormPart);
			else
				GenerateFiltersWebForm(String.Empty, ref sb, webFormPart);

			return sb.ToString();
		}

		/// <summary>
		/// Generates the hidden variables that the Filters node includes.
		/// </summary>
		/// <param name="webFormPart"></param>
		/// <returns></returns>
		internal string GetHiddenWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			// Iterates direct children only, and foreach casts each one to VariableNode, so a
			// child of another type would throw InvalidCastException.
			foreach (VariableNode item in this.Children)
			{
				sb.Append(item.GetHiddenWebForm());
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings;
			StringBuilder sb;
			String searchButtonText, _containerControlName;

			settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			WebFormNode webFormNode = ((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode;
			sb = new StringBuilder();
			// The outer responsive table takes its sizes from the settings'
			// SearchButtonResponsiveSizes. The filter fields inside use this node's
			// ResponsiveSizes property.
			sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, this.GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			_containerControlName = this.GetControlNameFromId("FilterContainerTable");
			// Registers the container table's resolved name in the root form node's
			// NonDeletableTables before the fields are generated into it.
			webFormNode.NonDeletableTables.Add(_containerControlName);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(_containerControlName, ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(WebLayoutHelper.EndTableCell());
			if (this.ShouldGenerateSearchButton())
			{
				searchButtonText = GenerateSearchButtonAbstractForm(settings);
				bool isRightSearch = (settings.SearchButtonLayout == "Right");
				// For any layout other than Right, the field row is closed and the button gets a
				// row of its own. The final EndTableRow closes whichever row is open.
				if (!isRightSearch)
				{
					sb.Append(WebLayoutHelper.EndTableRow());
					sb.Append(WebLayoutHelper.BeginTableRow());
				}
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(searchButtonText);
				sb.Append(WebLayoutHelper.EndTableCell());
			}
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			return sb.ToString();
		}
		/// <summary>
		/// Unlike GetWebForm, this takes the GridSearch event name from the parent grid without
		/// checking ShouldGenerateGridSearch.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string searchButtonText;
			string eventName = String.Empty;
			Dictionary<String, Object> imageAdditionalInfo;
			eventName = (string)((BaseGridNode)this.Parent).GetEventNameFromId("GridSearch");
			// The image variant carries the event as eventGX and always sets title, even to an
			// empty tooltip. The alt attribute is added only for a non-empty tooltip.
			if (settings.SearchButtonImage != null)
			{
				imageAdditionalInfo = new Dictionary<String, Object>();
				imageAdditionalInfo.Add("eventGX", eventName);
				imageAdditionalInfo.Add("title", settings.SearchButtonTooltip);
				if (!String.IsNullOrEmpty(settings.SearchButtonTooltip))
				{
					imageAdditionalInfo.Add("alt", settings.SearchButtonTooltip);
				}
				searchButtonText = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), imageAdditionalInfo);
			}
			else
			{
				searchButtonText = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, eventName);
			}
			return searchButtonText;
		}

		/// <summary>
		/// Adds the filter initialization code for the Start event.
		/// </summary>
		/// <param name="sbStart"></param>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			// The .//Variable selection reaches descendants at any depth, unlike GetHiddenWebForm,
			// which walks direct children only.
			foreach (VariableNode var in this.SelectElements(".//Variable"))
				var.AppendFilterInitializationCode(sbStart);
		}

		public bool ContainsFilter(VariableNode var)
		{
			// Membership is tested against the same descendant Variable selection used for
			// Start-event code.
			return this.SelectElements(".//Variable").Contains(var);
		}

		/// <summary>
		/// Adds the filter initialization code, after LoadState is called
		/// </summary>
		/// <param name="sbStart"></param>
		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			// Evaluated once from the parent grid. For each variable, the multiple-filter start
			// code is appended before any previous-value assignment.
			bool shouldGeneratePreviousValueFilters = this.GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();
			foreach (VariableNode var in this.SelectElements(".//Variable"))
			{
				var.AppendMultipleFiltersStartCode(sbStart);
				if (shouldGeneratePreviousValueFilters)
					var.AppendPreviousValueFilterAssignment(sbStart);
			}
		}
		
		internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
		{
			// Each column filter's active condition is parenthesized and OR-joined. Example:
			// conditions A and B give "(A) or (B)", and no matching filters give an empty string.
			return string.Join(" or ", GetColumnFiltersForColumn(item).Select(var => "(" + var.GetIsActiveFilterCondition() + ")"));
		}

		internal bool ContainsColumnFilters()
		{
			// True when any child VariableNode's effective display-in value is Column.
			return this.GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
		}

		#region Public methods
		/// <summary>
		/// Requires the Toppers generator, the IncludeCleanFiltersAction property and a cached
		/// layout object. Global support in the layout short-circuits to true.
		/// </summary>
		internal bool ShouldGenerateCleanFilterAction()
		{
			if (((WebFormNode)((FormDesignerPart)this.FormDesignerPart).RootElement).WebFormGenerator != WebFormGenerators_Enum.Toppers)
				return false;
			if (!this.IncludeCleanFiltersAction)
				return false;
			LayoutObject layout = ((LayoutObject)LayoutObjectCache.GetLayoutObject((EntityKey)((KBObjectReference)this.GetParent<BaseGridNode>().ResponsiveLayoutObject).EntityKey, this.Model));
			if (layout == null)
				return false;
			if (layout.SupportsCleanFiltersActionGlobal)
				return true;
			// Otherwise the layout flag matching the current filter layout decides. Example: a
			// generic-only layout checks SupportsCleanFiltersActionOnlyGeneric, and Column checks
			// SupportsCleanFiltersActionOnlyOffSection.
			FilterLayoutEnum layoutEnum = GetFiltersLayout();
			switch (layoutEnum)
			{
				case FilterLayoutEnum.None: return false;
				case FilterLayoutEnum.Generic: return layout.SupportsCleanFiltersActionOnlyGeneric;
				case FilterLayoutEnum.Detailed: return layout.SupportsCleanFiltersActionOnlyDetailed;
				case FilterLayoutEnum.GenericAndDetailed: return layout.SupportsCleanFiltersActionCombined;
				case FilterLayoutEnum.Column: return layout.SupportsCleanFiltersActionOnlyOffSection;
			}
			return false;
		}

		public bool ShouldGenerateSearchButton()
		{
			// The button is dropped only when HideSearchButton is set and the form also refreshes
			// automatically. If HideSearchButton is set without automatic refresh, the button is
			// still generated.
			return !((WebPanelDesignerSettings)((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).HideSearchButton
				|| !(((WebFormNode)((FormDesignerPart)this.FormDesignerPart).RootElement).HasAutomaticRefresh());
		}

		private bool LayoutSupportsGenericFilters()
		{
			if (((WebFormNode)((FormDesignerPart)this.FormDesignerPart).RootElement).WebFormGenerator != WebFormGenerators_Enum.Toppers)
				return false;

			// The parent grid's layout reference may be null. The null-conditional passes a null
			// key, and a missing layout object yields false.
			object _layoutObject = LayoutObjectCache.GetLayoutObject(
				((KBObjectReference)this.GetParent<BaseGridNode>().ResponsiveLayoutObject)?.EntityKey, this.Model);
			if (_layoutObject == null)
				return false;
			return ((LayoutObject)_layoutObject).SupportsGenericFilters;
		}

		public bool LayoutSupportsCleanFiltersAction()
		{
			if (((WebFormNode)((FormDesignerPart)this.FormDesignerPart).RootElement).WebFormGenerator != WebFormGenerators_Enum.Toppers)
				return false;

			// True only when the layout lists at least one clean-action control. A null layout
			// gives false through the null-coalescing fallback.
			return ((LayoutObject)LayoutObjectCache.GetLayoutObject(
				((KBObjectReference)this.GetParent<BaseGridNode>().ResponsiveLayoutObject)?.EntityKey, this.Model))
				?.CleanActionControlList.Any() ?? false;
		}

		internal bool ShouldIncludeGenericFilter()
		{
			// The property alone is not enough; the layout must also support generic filters.
			return this.IncludeGenericFilter && this.LayoutSupportsGenericFilters();
		}

		/// <summary>
		/// Returns the layout of the generic filters dependending on the IncludeGenericFilter property and the content of the variables
		/// </summary>
		/// <returns></returns>
		public FilterLayoutEnum GetFiltersLayout()
		{
			// Without a generic filter: Detailed if any visible filter-area variable exists, else
			// Column if a column filter exists, else None. With a generic filter:
			// GenericAndDetailed or Generic, depending on the same detailed check.
			if (!this.ShouldIncludeGenericFilter())
				return HasVisibleDetailedFilters() ? FilterLayoutEnum.Detailed : ContainsColumnFilters() ? FilterLayoutEnum.Column : FilterLayoutEnum.None;
			else
				return HasVisibleDetailedFilters() ? FilterLayoutEnum.GenericAndDetailed : FilterLayoutEnum.Generic;
		}

		internal bool HasVisibleFilterVariables()
		{
			// Column filters count even when they are not Visible.
			return this.SelectElements(".//Variable").Any(v => ((VariableNode)v).Visible || ((VariableNode)v).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
		}

		internal bool HasVisibleDetailedFilters()
		{
			// Needs both Visible and a filter-area display, so column filters never make this
			// true.
			return this.SelectElements(".//Variable").Any(v => ((VariableNode)v).Visible && ((VariableNode)v).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.FilterArea);
		}

		internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
		{
			// Yields the child VariableNodes whose IsFilterForColumn matches the given grid item.
			return this.GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
		}
		public override int GetHelpPageId()
		{
			return 20000;
		}

		#endregion

	}
}
