/*
 * Describes the filters section of a grid in the web panel designer, as a node whose properties
 * are stored through GetPropertyValue and SetPropertyValue and resolved by IsVisibleProperty and
 * GetDefaultValue. The rest of the class reads those properties together with the parent
 * BaseGridNode, the designer settings of the FormDesignerPart and the cached layout object. From
 * them it builds the classic HTML form, the responsive abstract form and the hidden-variable
 * block. It also appends Start and Refresh event code for its filter variables and declares the
 * enumerated-domain search variables those snippets use. The Start code comes in two pieces that
 * belong on either side of the LoadState call.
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
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The three control ids declared below are the ones GetAbstractWebForm and
	/// GenerateSearchButtonAbstractForm resolve through GetControlNameFromId, so renaming an id
	/// here requires changing those lookups too.
	/// </summary>
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDefAttribute("MainFilterResponsiveTable", ControlType_Enum.Html, ControlVisibilityType_Enum.OnlyRecord, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDefAttribute("FilterContainerTable", ControlType_Enum.Html, ControlVisibilityType_Enum.OnlyRecord, "FilterContainerTable_{InternalName}", true)]
	[ControlDefAttribute("SearchButtonControl", ControlType_Enum.Html, ControlVisibilityType_Enum.OnlyRecord, "SearchButtonControl_{InternalName}", true)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells, IVariablesGenerator, IVariablesDefinitionGenerator, IDynamicVariablesGenerator, IFiltersComponent
	{	
		/// <summary>
		/// Only Left and Top are offered; when unset, the value comes from the
		/// FilterDescriptionLayout designer setting through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition(Values="{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout 
		{ 
			get
			{
				return GetPropertyValue<string>("DescriptionsLayout");
			}
			set
			{
				SetPropertyValue("DescriptionsLayout", value);
			}			
		}

		/// <summary>
		/// Restricted to Procedure objects and may be left empty; its default depends on the
		/// general FilterSummaryRender setting, as resolved in GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Procedure), AllowNone=true, AllowMissingObject=false)]
		public KBObjectReference SummaryGenerator 
		{ 
			get
			{
				return GetPropertyValue<KBObjectReference>("SummaryGenerator");
			}
			set
			{
				SetPropertyValue("SummaryGenerator", value);
			}			
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string SummaryEmptyStateMessage 
		{ 
			get
			{
				return GetPropertyValue<string>("SummaryEmptyStateMessage");
			}
			set
			{
				SetPropertyValue("SummaryEmptyStateMessage", value);
			}			
		}

		/// <summary>
		/// Shown only when the layout object of the parent grid declares clean-action controls; its
		/// default is the general SELDAZO setting of the same name.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("")]
		public bool IncludeCleanFiltersAction 
		{ 
			get
			{
				return GetPropertyValue<bool>("IncludeCleanFiltersAction");
			}
			set
			{
				SetPropertyValue("IncludeCleanFiltersAction", value);
			}			
		}

		[System.ComponentModel.Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("")]
		public bool IncludeGenericFilter 
		{ 
			get
			{
				return GetPropertyValue<bool>("IncludeGenericFilter");
			}
			set
			{
				SetPropertyValue("IncludeGenericFilter", value);
			}			
		}
		/// <summary>
		/// Defaults to the visible, searchable grid attributes and attribute-based variables
		/// collected by GetConditionAttributesDefaultValue, with each attribute listed at most
		/// once.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull=false)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[System.ComponentModel.Category("Generic Filter")]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone=true, AllowMissingObject=false)]
 		public AttributeReferenceList GenericFilterConditionAttributes 
		{ 
			get
			{
				return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes");
			}
			set
			{
				SetPropertyValue("GenericFilterConditionAttributes", value);
			}			
		}

		[System.ComponentModel.Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
		public ConditionType GenericFilterCondition 
		{ 
			get
			{
				// Unlike the other getters, this reads through
				// ConditionType.GetConditionTypePropertyValue on the node's Attributes bag rather
				// than GetPropertyValue.
				return ConditionType.GetConditionTypePropertyValue(Attributes, "GenericFilterCondition");
			}
			set
			{
				SetPropertyValue("GenericFilterCondition", value);
			}			
		}


		[System.ComponentModel.Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public string GenericFilterInviteMessage 
		{ 
			get
			{
				return GetPropertyValue<string>("GenericFilterInviteMessage");
			}
			set
			{
				SetPropertyValue("GenericFilterInviteMessage", value);
			}			
		}

		/// <summary>
		/// Has no case in GetDefaultValue; its default is supplied only by the DefaultValue
		/// attribute.
		/// </summary>
		[System.ComponentModel.Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[DefaultValue(true)]
		public bool GenericFilterSaveState 
		{ 
			get
			{
				return GetPropertyValue<bool>("GenericFilterSaveState");
			}
			set
			{
				SetPropertyValue("GenericFilterSaveState", value);
			}			
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes 
		{ 
			get
			{
				return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			}
			set
			{
				SetPropertyValue("ResponsiveSizes", value);
			}			
		}

		/// <summary>
		/// Answers the visibility resolvers declared on the properties above. The generic-filter
		/// sub-properties are all tied to ShouldIncludeGenericFilter, so they stay hidden when the
		/// flag is on but the layout cannot host a generic filter.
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
				case "GenericFilterSaveState":
				case "GenericFilterInviteMessage":
					return ShouldIncludeGenericFilter();
				case "ResponsiveSizes":
					// ResponsiveSizes only applies to the WorkWithDevices generator; for any other
					// generator it is hidden.
					return (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithDevices;
				default:
					// Any property that declares a visibility resolver without a matching case
					// here makes the designer throw instead of silently showing it.
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out Object value)
		{
			value = null;
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			switch (propertyName)
			{
				case "DescriptionsLayout":
					value = settings.FilterDescriptionLayout;
					return true;

				case "IncludeCleanFiltersAction":
					value = SELDAZOGeneralSettings.Instance.GetPropertyValue<bool>("IncludeCleanFiltersAction");
					return true;

				case "GenericFilterInviteMessage":
					value = settings.GenericFilterInviteMessage;
					return true;

				case "SummaryEmptyStateMessage":
					value = settings.SummaryEmptyStateMessage;
					return true;

				case "IncludeGenericFilter":
					value = settings.IncludeGenericFilter;
					return true;

				case "GenericFilterCondition":
					// The default condition is built from the grid's generic search variable name
					// and the current condition attributes, so changing those attributes changes
					// this default.
					value = ConditionsHelper.GetDefaultConditionForStringSearch(this.Model, ((BaseDesignerNode)this.Parent).GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes);
					return true;

				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return value != null;

				case "SummaryGenerator":
					// When summaries are not rendered as icons, the default is the procedure
					// looked up by its qualified name. If that procedure is not in the model,
					// value stays null while the method still returns true, leaving the property
					// empty.
					if (((PropertiesObject)SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(this.Model)).GetPropertyValue<Jalnora.SELDAZO.Common.FilterSummaryRender_Enum>("FilterSummaryRender") != Jalnora.SELDAZO.Common.FilterSummaryRender_Enum.Icon)
					{
						Procedure procedure = (Procedure)Procedure.Get(this.Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
						if (procedure != null)
						{
							value = new KBObjectReference(procedure);
						}
					}
					else
					{
						value = settings.DefaultSummaryGenerator;
					}
					return true;

				case "GenericFilterConditionAttributes":
					value = GetConditionAttributesDefaultValue();
					return true;
			}

			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// A grid column qualifies only if it is visible and its attribute reference resolves to an
		/// Attribute in the given model; hidden or unresolved columns return false.
		/// </summary>
		public static bool AddAttributeToGenericFilter(IGridAttributeNode gridAttributeNode, KBModel model)
		{
			if (gridAttributeNode.Visible)
			{
				Attribute attribute = gridAttributeNode.Attribute.GetKBObject(model) as Attribute;

				if (attribute != null)
				{
					return AddAttributeToGenericFilter(attribute);
				}
			}

			return false;
		}

		/// <summary>
		/// Formula attributes are always excluded, and only the four text and numeric types listed
		/// qualify. For example, a visible date or boolean attribute returns false.
		/// </summary>
		public static bool AddAttributeToGenericFilter(Attribute att)
		{
			if (att.GetPropertyValue<bool>("idATTISFORMULA"))
			{
				return false;
			}
			
			return att.Type == eDBType.LONGVARCHAR ||
				att.Type == eDBType.VARCHAR ||
				att.Type == eDBType.CHARACTER ||
				att.Type == eDBType.NUMERIC;
		}

		// Gets the default value for the "GenericFilterConditionAttributes" property
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList attRefList = new AttributeReferenceList();

			BaseGridNode grid = this.Parent as BaseGridNode;
			if (grid != null)
			{
				foreach (IGridAttributeNode gridAttribute in grid.GridAttributes.Where(att => AddAttributeToGenericFilter(att, ((FormDesignerPart)grid.FormDesignerPart).Model)))
				{
					if (attRefList.ReferencedAttributes.All(refAtt =>
								refAtt.EntityKey != gridAttribute.Attribute.EntityKey))
					{
						attRefList.ReferencedAttributes.Add(gridAttribute.Attribute);
					}
				}
				// Only visible variables that load from an attribute are considered, and the
				// attribute they are based on must pass the same type and formula test as grid
				// columns.
				foreach (IGridVariableNode v in grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
				{
					Attribute att = v.BasedOn.GetTypedObject(((FormDesignerPart)this.FormDesignerPart).Model) as Attribute;
					if (AddAttributeToGenericFilter(att))
					{
						if (attRefList.ReferencedAttributes.All(refAtt =>
								refAtt.EntityKey != v.BasedOn.ObjKey))
						{
							attRefList.ReferencedAttributes.Add(new KBObjectReference(att));
						}
					}
				}
			}

			return attRefList;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		#region Code for HTML Form web design

		/// <summary>
		/// Generates the web form for work with web event grid filters
		/// </summary>
		/// <param name="eventName">Event name</param>
		/// <param name="sb">Web form StringBuilder</param>
		/// <param name="webFormPart">The web form</param>
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			// The outer section wraps both the header section and the controls section; it is
			// closed by the last of the two EndSection calls at the end of the method.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			// Filters text
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			// Filters controls
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "FilterContainerTable"));
			sb.Append("<TR><TD>");
			// The filter controls are written inside the first cell of the container table; the
			// row and cell opened just above are left open for the search button.
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

			// Search button
			if (this.ShouldGenerateSearchButton())
			{
				string searchButtonHtml = GenerateSearchButtonWebForm(eventName, settings);
				// With the Right layout the button gets a second cell in the same row. Otherwise
				// the row is closed and a new row is opened, so the button sits below the filters.
				// Both paths leave one cell open for the shared closing tags that follow.
				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append("</TD><TD class=\"SearchButtonCell\">");
					sb.Append(searchButtonHtml);
				}
				else
				{
					sb.Append("</TD></TR>");
					sb.Append("<TR><TD class=\"SearchButtonCell\">");
					sb.Append(searchButtonHtml);
				}
			}

			sb.Append("</TD></TR>");
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		/// <summary>
		/// Both arguments arrive as object and are cast back, so callers must pass the event name
		/// as a string and a WebPanelDesignerSettings. An image is used when SearchButtonImage is
		/// set, with alt added only for a non-empty tooltip; otherwise a text button with the
		/// Search caption is built.
		/// </summary>
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			string searchButtonHtml;
			Dictionary<string, object> dictAtts;
			if (((WebPanelDesignerSettings)settings).SearchButtonImage != null)
			{
				dictAtts = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
					dictAtts.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);

				searchButtonHtml = Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Empty, ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(), (string)eventName, (string)((WebPanelDesignerSettings)settings).SearchButtonTooltip, dictAtts);
			}
			else
			{
				searchButtonHtml = Jalnora.Genexus.Common.Helpers.WebForm.Button(string.Empty, ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), (string)((WebPanelDesignerSettings)settings).Search, (string)eventName);
			}

			return searchButtonHtml;
		}

		/// <summary>
		/// Returns the web form 
		/// </summary>
		/// <returns>Web form string</returns>
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			BaseGridNode grid = this.Parent as BaseGridNode;
			if (grid.ShouldGenerateGridSearch())
			{
				GenerateFiltersWebForm((string)grid.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
			}
			else
			{
				this.GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
			}						

			return sb.ToString();
		}


		/// <summary>
		/// Return the hidden variables web form block
		/// </summary>
		/// <returns>Web form string</returns>
		internal string GetHiddenWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

			// Only the filter variables that are direct children are included.
			foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
			{
				sb.Append(var.GetHiddenWebForm());
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			return sb.ToString();
		}

		/// <summary>
		/// Return the abstract layout HTML
		/// </summary>
		/// <param name="webFormPart">The web form</param>
		/// <returns>Abstract layout HTML web form string</returns>
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			WebFormNode webForm = ((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode;

			StringBuilder sb = new StringBuilder();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, (string)this.GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

			string filterContainerTable = (string)this.GetControlNameFromId("FilterContainerTable");
			// The filter container table name is registered on the root web form as non-deletable
			// before the attributes are generated into it.
			webForm.NonDeletableTables.Add(filterContainerTable);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(filterContainerTable, ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

			// The cell/row arrangement mirrors GenerateFiltersWebForm. With Right the button gets
			// its own cell in the same row; otherwise it moves to a new row. Either way one row
			// remains open for the final EndTableRow.
			if (this.ShouldGenerateSearchButton())
			{
				string searchButtonHtml = GenerateSearchButtonAbstractForm(settings);
				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
					sb.Append(searchButtonHtml);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				}
				else
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
					sb.Append(searchButtonHtml);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				}
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			return sb.ToString();
		}

		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string searchButtonHtml;
			Dictionary<string, object> dictAtts;
			// Assumes the parent is a BaseGridNode and always binds to its GridSearch event,
			// unlike the classic form, which may pass an empty event name.
			string evtSearch = (string)(this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");
			if (settings.SearchButtonImage != null)
			{
				dictAtts = new Dictionary<string, object>();
				dictAtts.Add("eventGX", evtSearch);
				// The title attribute is added even for an empty tooltip, while alt is added only
				// when the tooltip has text.
				dictAtts.Add("title", settings.SearchButtonTooltip);
				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
					dictAtts.Add("alt", settings.SearchButtonTooltip);

				searchButtonHtml = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image((string)this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), dictAtts);
			}
			else
			{
				searchButtonHtml = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button((string)this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, evtSearch);
			}

			return searchButtonHtml;
		}

		/// <summary>
		/// Appends to the Start event code the add filter values for Filter
		/// that should be initialized before loading filter state.
		/// Should be called after Load and before LoadState
		/// </summary>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			// Visits every variable matched by the .//Variable selection and lets each append its
			// own initialization code; the order of the appended snippets follows the selection
			// order.
			foreach (VariableNode item in this.SelectElements<VariableNode>(".//Variable"))
			{
				item.AppendFilterInitializationCode(sbStart);
			}
		}

		/// <summary>
		/// Uses the same .//Variable selection as the event-code methods, so it answers for the
		/// same set of variables those methods emit code for.
		/// </summary>
		public bool ContainsFilter(VariableNode var)
		{
			return this.SelectElements<VariableNode>(".//Variable").Contains(var);
		}

		/// <summary>
		/// Code that is called in the Start after the LoadState () initialization code, before the FilterInit 
		/// </summary>
		/// <param name="sbStart"></param>
		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			BaseGridNode g = this.GetParent<BaseGridNode>();
			bool previousValues = g.ShouldGeneratePreviousValueFilters();
			// The generic-filter previous value is assigned once, before any per-variable code,
			// and only when the generic filter is included and the grid keeps previous values.
			if (this.ShouldIncludeGenericFilter() && previousValues)
			{
				g.AppendPreviousValueGenericFilterAssignment(sbStart);
			}
			foreach (VariableNode item in this.SelectElements<VariableNode>(".//Variable"))
			{
				// Multiple-filter start code is emitted for every variable; the previous-value
				// assignment that follows is skipped for all of them when the grid does not keep
				// previous values.
				item.AppendMultipleFiltersStartCode(sbStart);

				if (!previousValues)
				{
					continue;
				}

				item.AppendPreviousValueFilterAssignment(sbStart);
			}
		}

		/// <summary>
		/// Appends code for initializing domain search string.
		/// </summary>
		/// <param name="sb"></param>
		internal void AppendGridRefreshEventInitializationCode(StringBuilder sb)
		{
			AppendStringSearchDomainUpdateCode(sb);
		}

		/// <summary>
		/// Appends code for initializing domain search string for all filters.
		/// </summary>
		/// <param name="sb"></param>
		internal void AppendStringSearchDomainUpdateCode(StringBuilder sb)
		{
			// Emits the generic filter's collection first, then one per Domain-typed variable.
			// GetVariables and GetDynamicVariables declare variables for exactly the same two
			// sources, so all three must change together.
			if (this.ShouldIncludeGenericFilter())
			{
				ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, this.Model, this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes);
			}
			foreach (VariableNode v in this.SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.Domain))
			{
				ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, this.Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes);
			}
		}

		internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
		{
			// Wraps each matching filter's active condition in parentheses and joins them with or.
			// Filters with conditions A and B give "(A) or (B)"; with no matching filter the
			// result is an empty string.
			return string.Join(" or ", GetColumnFiltersForColumn(item).Select(var => "(" + var.GetIsActiveFilterCondition() + ")"));
		}

		/// <summary>
		/// Return true if any of the Filter has ColumnFilter
		/// </summary>
		internal bool ContainsColumnFilters()
		{
			// Uses GetChildrenByType, so unlike the .//Variable selections elsewhere it checks
			// only direct child variables.
			return this.GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == Jalnora.SELDAZO.Common.FilterDisplayIn_Enum.Column);
		}

		#endregion

		/// <summary>
		/// Return true if the clean filters action should be generated
		/// </summary>
		internal bool ShouldGenerateCleanFilterAction()
		{
			// Mobile forms and a switched-off property both end the check before the layout object
			// is consulted.
			if ((((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithMobile || !IncludeCleanFiltersAction)
			{
				return false;
			}

			// A missing responsive layout reference on the grid passes a null key to the cache; a
			// null layout object means no clean action.
			LayoutObject layoutObject = (LayoutObject)Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, this.Model);
			if (layoutObject == null)
			{
				return false;
			}

			// Global support wins regardless of layout; otherwise support depends on the filter
			// layout computed by GetFiltersLayout, and None falls to the default case and returns
			// false.
			if (layoutObject.SupportsCleanFiltersActionGlobal)
			{
				return true;
			}

			var layout = GetFiltersLayout();
			switch (layout)
			{
				default:
					return false;
				case Jalnora.SELDAZO.Common.FilterLayoutEnum.Combined:
					return layoutObject.SupportsCleanFiltersActionCombined;
				case Jalnora.SELDAZO.Common.FilterLayoutEnum.Container:
					return layoutObject.SupportsCleanFiltersActionOnlyDetailed;
				case Jalnora.SELDAZO.Common.FilterLayoutEnum.Generic:
					return layoutObject.SupportsCleanFiltersActionOnlyGeneric;
				case Jalnora.SELDAZO.Common.FilterLayoutEnum.OffSection:
					return layoutObject.SupportsCleanFiltersActionOnlyOffSection;
			}
		}

		public bool ShouldGenerateSearchButton()
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			// The button is omitted only when the settings hide it and the form also refreshes
			// automatically. For example, HideSearchButton set on a form without automatic refresh
			// still gets a button.
			return !settings.HideSearchButton || !(((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).HasAutomaticRefresh();
		}

		/// <summary>
		/// Generic filters are possible only with the WorkWithDevices generator and a layout object
		/// that resolves from the grid's responsive layout reference and declares support for them.
		/// </summary>
		private bool LayoutSupportsGenericFilters()
		{
			WebFormGenerators_Enum generator = (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator;

			if (generator != WebFormGenerators_Enum.WorkWithDevices)
			{
				return false;
			}

			KBObjectReference responsiveLayoutObject = this.GetParent<BaseGridNode>().ResponsiveLayoutObject;

			LayoutObject layoutObject = (LayoutObject)Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(responsiveLayoutObject?.EntityKey, this.Model);
			if (layoutObject == null)
			{
				return false;
			}

			return layoutObject.SupportsGenericFilters;
		}

		/// <summary>
		/// Shown as a separate check from ShouldGenerateCleanFilterAction: this only asks whether
		/// the layout has any clean-action controls, not whether the current filter layout supports
		/// them.
		/// </summary>
		public bool LayoutSupportsCleanFiltersAction()
		{
			WebFormGenerators_Enum generator = (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator;

			if (generator != WebFormGenerators_Enum.WorkWithDevices)
			{
				return false;
			}

			LayoutObject layoutObject = (LayoutObject)Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(((KBObjectReference)this.GetParent<BaseGridNode>().ResponsiveLayoutObject)?.EntityKey, this.Model);
			return layoutObject != null && layoutObject.CleanActionControlList.Any();
		}


		/// <summary>
		/// The property alone is not enough; the layout must support generic filters too, so every
		/// generic-filter code path stays off under other generators.
		/// </summary>
		internal bool ShouldIncludeGenericFilter()
		{
			return IncludeGenericFilter && LayoutSupportsGenericFilters();
		}

		/// <summary>
		/// Return the location where the generic filter and the filter container will be generated
		/// </summary>
		/// <returns></returns>
		public Jalnora.SELDAZO.Common.FilterLayoutEnum GetFiltersLayout()
		{
			// Checked in priority order. Generic plus visible container filters gives Combined,
			// generic alone gives Generic, container filters alone give Container, and only column
			// filters give OffSection. For example, a generic filter with every variable shown in
			// columns yields Generic, not OffSection.
			if (ShouldIncludeGenericFilter() && HasVisibleDetailedFilters())
			{
				return Jalnora.SELDAZO.Common.FilterLayoutEnum.Combined;
			}
			else if (ShouldIncludeGenericFilter())
			{
				return Jalnora.SELDAZO.Common.FilterLayoutEnum.Generic;
			}
			else if (HasVisibleDetailedFilters())
			{
				return Jalnora.SELDAZO.Common.FilterLayoutEnum.Container;
			}
			else if (ContainsColumnFilters())
			{
				return Jalnora.SELDAZO.Common.FilterLayoutEnum.OffSection;
			}
			else
			{
				return Jalnora.SELDAZO.Common.FilterLayoutEnum.None;
			}
		}

		/// <summary>
		/// Return true if any of the Filter is Visible or is displayed in a column
		/// </summary>
		internal bool HasVisibleFilterVariables()
		{
			// Broader than HasVisibleDetailedFilters: column-displayed filters count here even
			// when not Visible.
			return this.SelectElements<VariableNode>(".//Variable").Any(v => v.Visible || v.GetEffectiveDisplayInValue() == Jalnora.SELDAZO.Common.FilterDisplayIn_Enum.Column);
		}

		/// <summary>
		/// Return true if any of the Filter is Visible and is displayed in the filter container
		/// </summary>
		internal bool HasVisibleDetailedFilters()
		{
			return this.SelectElements<VariableNode>(".//Variable").Any(v => v.Visible && v.GetEffectiveDisplayInValue() == Jalnora.SELDAZO.Common.FilterDisplayIn_Enum.FilterContainer);
		}

		internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
		{
			// Direct children only, matching ContainsColumnFilters; each child decides for itself
			// whether it filters the given grid item.
			return GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
		}

		#region IFilterComponent Members

		/// <summary>
		/// Resolves the reference against the node's model; an empty reference or a non-procedure
		/// object gives null.
		/// </summary>
		Procedure IFiltersComponent.SummaryGenerator => this.SummaryGenerator?.GetKBObject(this.Model) as Procedure;

		string IFiltersComponent.GenericFilterVariableName => (string)(this.Parent as BaseGridNode).GetVariableNameFromId("LanviRaGenericSearchField");

		bool IFiltersComponent.IncludeGenericFilter => this.ShouldIncludeGenericFilter();

		/// <summary>
		/// Variables placed anywhere under an AdvancedFilters child are excluded here and exposed
		/// through AdvancedFilterAttributes instead, so each variable appears in only one of the
		/// two lists.
		/// </summary>
		IEnumerable<IFilterAttribute> IFiltersComponent.FilterAttributes => GetNodesByType<VariableNode>().Where(f => !f.IsInsideParentType<AdvancedFilters>());
		/// <summary>
		/// Without an AdvancedFilters child the sequence is empty and the optional count below is
		/// zero, rather than null.
		/// </summary>
		IEnumerable<IFilterAttribute> IFiltersComponent.AdvancedFilterAttributes => GetChildByType<AdvancedFilters>()?.GetNodesByType<VariableNode>() ?? Enumerable.Empty<VariableNode>();
		int IFiltersComponent.OptionalAdvancedFilterAttributesCount => GetChildByType<AdvancedFilters>()?.GetOptionalFilterCount() ?? 0;

		AttributeReferenceList IFiltersComponent.GenericFilterConditionAttributes => this.GenericFilterConditionAttributes;

		#endregion

		#region IVariablesGenerator members
		/// <summary>
		/// Gets a collection of variables that must be created or treated by the form the node is in.
		/// </summary>
		/// <param name="varPart">The variables part</param>
		/// <returns>An IEnumerable of FormVariable objects</returns>
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varPart)
		{
			// The VariablesPart overload contributes no variables; the variables of this node come
			// from the parameterless overload.
			yield break;
		}
		#endregion
		
		#region IVariablesDefinitionGenerator members
		/// <summary>
		/// Gets a collection of variables that must be created or treated by the form the node is in.
		/// </summary>
		/// <returns>An IEnumerable of VariableDefinition objects</returns>
		public IEnumerable<VariableDefinition> GetVariables()
		{
			if (this.ShouldIncludeGenericFilter())
			{
				foreach (VariableDefinition var in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes))
				{
					yield return var;
				}
			}

			foreach (VariableDefinition var in this.SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.Domain).SelectMany(v => ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
			{
				yield return var;
			}
		}
		#endregion

		#region IDynamicVariablesGenerator members
		/// <summary>
		/// Gets a collection of variables that must be created or treated a priori
		/// because they are added dynamically by default nodes if the action adds a node
		/// with variables.
		/// </summary>
		/// <returns>A list of VariableDefAttribute objects</returns>
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			// Collects the same variables as GetVariables, keeping only their names without the
			// ampersand, into a new list on every call.
			List<VariableDefAttribute> results = new List<VariableDefAttribute>();

			if (this.ShouldIncludeGenericFilter())
			{
				foreach (VariableDefinition var in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes))
				{
					results.Add(new VariableDefAttribute(var.NameNoAmp));
				}
			}

			foreach (VariableDefinition var in this.SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.Domain).SelectMany(v => ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
			{
				results.Add(new VariableDefAttribute(var.NameNoAmp));
			}

			return results;
		}
		#endregion


		public override int GetHelpPageId()
		{
			return 20000;
		}

		IEnumerable<IFilterAttribute> IFiltersComponent.GetColumnFiltersForColumn(IStandardGridDataColumn iGridItem)
		{
			// A column that is not an IGridItem is passed on as null.
			return this.GetColumnFiltersForColumn(iGridItem as IGridItem);
		}

		string IFiltersComponent.GetContainsActiveFilterConditionForColumn(IStandardGridDataColumn iGridItem)
		{
			return this.GetContainsActiveFilterConditionForColumn(iGridItem as IGridItem);
		}
	}
}
