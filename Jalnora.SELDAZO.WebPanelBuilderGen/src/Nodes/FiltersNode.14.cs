/*
 * Represents the filters section of a grid in the web panel designer. It also turns that section
 * into designer properties, web form markup and event code. Property defaults and visibility come
 * from `GetDefaultValue` and `IsVisibleProperty`, which read the designer settings, the general
 * settings, the parent `BaseGridNode` and the cached layout object. Markup is built either as
 * classic sections and tables (`GetWebForm`) or as a responsive table (`GetAbstractWebForm`), and
 * the search button goes to the right of the filters or on a row below them. Most generators first
 * call `ShouldIncludeGenericFilter`, which combines the `IncludeGenericFilter` property with
 * layout support. `GetFiltersLayout` builds on it to decide the clean-filters action and what the
 * `IFiltersComponent` members expose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;

using Artech.Common.Properties;

//Artech.Architecture.Common
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;

//Artech.Genexus.Common
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;

//Artech.SELDAZO.Common
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;

//Artech.SELDAZO.ObjectDesigner
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

//Local
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDefAttribute("SearchButtonControl",
				ControlType_Enum.Layout, ControlVisibilityType_Enum.EditorAndRuntime, "SearchButtonControl_{InternalName}", true)]
	[ControlDefAttribute("MainFilterResponsiveTable",
				ControlType_Enum.Layout, ControlVisibilityType_Enum.EditorAndRuntime, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDefAttribute("FilterContainerTable",
				ControlType_Enum.Layout, ControlVisibilityType_Enum.EditorAndRuntime, "FilterContainerTable_{InternalName}", true)]
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	public partial class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells, IVariablesGenerator, IVariablesDefinitionGenerator, IDynamicVariablesGenerator, IFiltersComponent
	{
		#region Constructor
		/// <summary>
		/// Chains to the two-argument constructor, passing the parent's `FormDesignerPart`, so
		/// `parent` must not be null.
		/// </summary>
		public FiltersNode(BaseDesignerNode parent)
			: this(parent, parent.FormDesignerPart)
		{
		}
		#endregion

		#region Properties
		/// <summary>
		/// Only Left or Top are offered. `GetDefaultValue` takes the default from the designer
		/// settings' `FilterDescriptionLayout`.
		/// </summary>
		[NodePropertyDefinitionAttribute(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return this.GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		/// <summary>
		/// Reference to a Procedure, and it may be none. Its default depends on the general
		/// `FilterSummaryRender` setting (see `GetDefaultValue`).
		/// </summary>
		[KBObjectReferenceSettings(typeof(global::Jalnora.Genexus.Common.Objects.Procedure), AllowNone = true, AllowMissingObject = false)]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference SummaryGenerator
		{
			get { return this.GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
			set { SetPropertyValue("SummaryGenerator", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string SummaryEmptyStateMessage
		{
			get { return this.GetPropertyValue<string>("SummaryEmptyStateMessage"); }
			set { SetPropertyValue("SummaryEmptyStateMessage", value); }
		}

		/// <summary>
		/// Shown only when `LayoutSupportsCleanFiltersAction` holds. Even when true, it yields the
		/// action only if `ShouldGenerateCleanFilterAction` also agrees.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool IncludeCleanFiltersAction
		{
			get { return (this.GetPropertyValue<bool>("IncludeCleanFiltersAction")); }
			set { SetPropertyValue("IncludeCleanFiltersAction", value); }
		}

		/// <summary>
		/// Shown only when the layout supports generic filters. Code generators read
		/// `ShouldIncludeGenericFilter` rather than this raw value.
		/// </summary>
		[Category("Generic Filter")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		public bool IncludeGenericFilter
		{
			get { return this.GetPropertyValue<bool>("IncludeGenericFilter"); }
			set { SetPropertyValue("IncludeGenericFilter", value); }
		}

		/// <summary>
		/// The default list is built by `GetConditionAttributesDefaultValue` from the parent grid's
		/// string-like attributes and variables.
		/// </summary>
		[NodePropertyDefinition(NotNull = false)]
		[KBObjectReferenceSettings(typeof(global::Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Generic Filter")]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get { return this.GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
			set { SetPropertyValue("GenericFilterConditionAttributes", value); }
		}

		/// <summary>
		/// The getter reads through `ConditionType.GetConditionTypePropertyValue` on `Attributes`
		/// instead of `GetPropertyValue`, while the setter still uses `SetPropertyValue`. The
		/// default is computed from `GenericFilterConditionAttributes`, so it follows that list.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
		public ConditionType GenericFilterCondition
		{
			get { return ConditionType.GetConditionTypePropertyValue(this.Attributes, "GenericFilterCondition"); }
			set { SetPropertyValue("GenericFilterCondition", value); }
		}

		[BaseDesignerNodeDefaultValueResolver((string)null)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[NodePropertyDefinition()]
		[Category("Generic Filter")]
		public string GenericFilterInviteMessage
		{
			get { return this.GetPropertyValue<string>("GenericFilterInviteMessage"); }
			set { SetPropertyValue("GenericFilterInviteMessage", value); }
		}

		/// <summary>
		/// Its default comes from `DefaultValueAttribute(true)`. `GetDefaultValue` has no case for
		/// this name.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValueAttribute(true)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[Category("Generic Filter")]
		public bool GenericFilterSaveState
		{
			get { return this.GetPropertyValue<bool>("GenericFilterSaveState"); }
			set { SetPropertyValue("GenericFilterSaveState", value); }
		}

		/// <summary>
		/// Visible only under the default web form generator. `GetDefaultValue` reports no default
		/// when the helper returns null.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Answers visibility per property name. Any name without a case throws
		/// `WebPanelDesignerException` with the name and this node's `Path`, so a new property with
		/// a visible resolver needs a case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum);
				// The generic-filter switch depends on the layout object. The four settings
				// beneath it also need the switch to be on.
				case "IncludeGenericFilter":
					return LayoutSupportsGenericFilters();
				case "GenericFilterCondition":
				case "GenericFilterConditionAttributes":
				case "GenericFilterInviteMessage":
				case "GenericFilterSaveState":
					return ShouldIncludeGenericFilter();
				case "IncludeCleanFiltersAction":
					return LayoutSupportsCleanFiltersAction();
			}
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Fills `value` and returns true when a default was resolved. The only false result is for
		/// `ResponsiveSizes` when the helper yields null. Unknown names throw, as in
		/// `IsVisibleProperty`.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			WebPanelDesignerSettings settings;
			switch (propertyName)
			{
				case "SummaryGenerator":
					value = null;
					// If the general `FilterSummaryRender` setting is the enum's default value,
					// the designer settings' `DefaultSummaryGenerator` is used. Otherwise the
					// procedure is looked up by name. If it is not found, `value` stays null but
					// the method still returns true.
					if (SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(Model).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") == default(FilterSummaryRender_Enum))
					{
						settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.DefaultSummaryGenerator;
					}
					else
					{
						Procedure proc = Procedure.Get(Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
						if (proc != null)
							value = new KBObjectReference(proc);
					}
					return true;
				case "DescriptionsLayout":
					settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.FilterDescriptionLayout;
					return true;
				case "SummaryEmptyStateMessage":
					settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.SummaryEmptyStateMessage;
					return true;
				case "GenericFilterConditionAttributes":
					value = GetConditionAttributesDefaultValue();
					return true;
				case "GenericFilterCondition":
					// Uses the grid's generic search variable name and the current
					// `GenericFilterConditionAttributes`. The result therefore changes when that
					// list changes.
					value = ConditionsHelper.GetDefaultConditionForStringSearch(Model, Parent.GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
					return true;
				case "GenericFilterInviteMessage":
					settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.GenericFilterInviteMessage;
					return true;
				case "IncludeCleanFiltersAction":
					// Read from `SELDAZOGeneralSettings.Instance`, not from the per-model settings
					// used in the `SummaryGenerator` case.
					value = SELDAZOGeneralSettings.Instance.GetPropertyValue<bool>("IncludeCleanFiltersAction");
					return true;
				case "IncludeGenericFilter":
					settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.IncludeGenericFilter;
					return true;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return value != null;
			}
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Hidden grid attributes, and references that do not resolve to an `Attribute` in `model`,
		/// give false. Otherwise the attribute-level check decides.
		/// </summary>
		public static bool AddAttributeToGenericFilter(IGridAttributeNode gridAttributeNode, KBModel model)
		{
			if (gridAttributeNode.Visible)
			{
				Attribute att = gridAttributeNode.Attribute.GetKBObject(model) as Attribute;
				if (att != null)
					return AddAttributeToGenericFilter(att);
			}
			return false;
		}
		/// <summary>
		/// Qualifies only non-formula attributes of a character-like type: CHARACTER, VARCHAR,
		/// LONGVARCHAR or GUID. For example, a VARCHAR formula gives false, and a NUMERIC stored
		/// attribute gives false.
		/// </summary>
		public static bool AddAttributeToGenericFilter(Attribute att)
		{
			if (att.GetPropertyValue<bool>("idATTISFORMULA") == false &&
				  (att.Type == eDBType.CHARACTER || att.Type == eDBType.VARCHAR || att.Type == eDBType.LONGVARCHAR || att.Type == eDBType.GUID))
			{
				return true;
			}
			return false;
		}
		#endregion


		#region Private Methods
		/// <summary>
		/// Returns an empty list unless the parent is a `BaseGridNode`. Grid attributes that
		/// qualify are added first, then the attributes behind visible grid variables that load
		/// from an attribute. Each item is added only if no entry with the same key is already
		/// listed, so a name column that also has a filter variable based on it is listed once.
		/// </summary>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList conditionAttributesList = new AttributeReferenceList();
			if (this.Parent is BaseGridNode)
			{
				BaseGridNode parent = this.Parent as BaseGridNode;
				// `Where` is lazy, so the model lookups in the predicate run during the loop
				// below.
				IEnumerable<IGridAttributeNode> prospectiveAttributes = parent.GridAttributes.Where(att => AddAttributeToGenericFilter(att, parent.FormDesignerPart.Model));
				foreach (IGridAttributeNode gridAtt in prospectiveAttributes)
				{
					if (conditionAttributesList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
						conditionAttributesList.ReferencedAttributes.Add(gridAtt.Attribute);
				}

				// Only visible variables that load from an attribute are considered here.
				var globalFilters = parent.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible);

				foreach (IGridVariableNode var in globalFilters)
				{
					Attribute att = var.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Attribute;
					// att may be null when BasedOn does not resolve to an Attribute; such variables
					// are skipped.
					if (att != null && AddAttributeToGenericFilter(att))
					{
						if (conditionAttributesList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
							conditionAttributesList.ReferencedAttributes.Add(new KBObjectReference(att));
					}
				}
			}
			return conditionAttributesList;
		}

		/// <summary>
		/// Delegates to `WebFormHelper.GetRowsCells`, passing this node.
		/// </summary>
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		/// <summary>
		/// Builds the classic markup: an outer section, a header section with the filters title,
		/// then a section holding `FilterContainerTable` with one cell for the filter attributes.
		/// The final `&lt;/TD&gt;&lt;/TR&gt;` closes whichever cell and row the search-button
		/// branch left open, and the two trailing `EndSection` calls close the sections begun at
		/// 289 and 283.
		/// </summary>
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD",
				settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "FilterContainerTable"));
			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");
			// With layout "Right", the button gets a second cell on the same row. Any other layout
			// value closes the row and puts the button in a new row.
			if (ShouldGenerateSearchButton())
			{
				string htmlControl = GenerateSearchButtonWebForm(eventName, settings);
				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append("</TD><TD class=\"SearchButtonCell\">");
					sb.Append(htmlControl);
				}
				else
				{
					sb.Append("</TD></TR>");
					sb.Append("<TR><TD class=\"SearchButtonCell\">");
					sb.Append(htmlControl);
				}
			}
			sb.Append("</TD></TR>");
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		/// <summary>
		/// Without an image, renders a text button captioned with `settings.Search`. With an image,
		/// the tooltip becomes the `alt` entry only when it is non-empty. An empty `eventName`
		/// produces a button bound to no event.
		/// </summary>
		private static string GenerateSearchButtonWebForm(string eventName, WebPanelDesignerSettings settings)
		{
			string control;
			Dictionary<string, object> theme;
			if (settings.SearchButtonImage == null)
			{
				control = Jalnora.Genexus.Common.Helpers.WebForm.Button(string.Empty, settings.SearchButtonClass.ToString(), settings.Search,
					eventName);
			}
			else
			{
				theme = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
					theme.Add("alt", settings.SearchButtonTooltip);
				control = Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Empty,
					settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), eventName, settings.SearchButtonTooltip, theme);
			}
			return control;
		}
		/// <summary>
		/// Expects the parent to be a `BaseGridNode`. The search button is wired to the grid's
		/// "GridSearch" event only when the grid generates a grid search; otherwise an empty event
		/// name is passed.
		/// </summary>
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			var gridNode = this.Parent as BaseGridNode;

			if (gridNode.ShouldGenerateGridSearch())
				GenerateFiltersWebForm((string)gridNode.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
			else GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
			return sb.ToString();
		}

		/// <summary>
		/// Wraps the hidden form of each child in one section. The loop casts every child to
		/// `VariableNode`, so a child of another type throws `InvalidCastException`.
		/// </summary>
		internal string GetHiddenWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			foreach (VariableNode var in this.Children)
				sb.Append(var.GetHiddenWebForm());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			return sb.ToString();
		}

		/// <summary>
		/// Responsive counterpart of `GetWebForm`. It uses the control names from the class's
		/// `ControlDef` attributes and the settings' `SearchButtonResponsiveSizes` for the outer
		/// table. The search button always uses the grid's "GridSearch" event here, with no
		/// grid-search check.
		/// </summary>
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			string controlHtml = null;
			var webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			string containerTableName = GetControlNameFromId("FilterContainerTable");
			// Registers the container table in `NonDeletableTables` before attributes are
			// generated into it.
			webFormNode.NonDeletableTables.Add(containerTableName);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(containerTableName, this.ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(WebLayoutHelper.EndTableCell());
			if (ShouldGenerateSearchButton())
			{
				controlHtml = GenerateSearchButtonAbstractForm(settings);
				// Same placement rule as the classic form: "Right" adds a cell on the current row,
				// and any other value starts a new row that `EndTableRow` at 385 closes.
				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(controlHtml);
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				else
				{
					sb.Append(WebLayoutHelper.EndTableRow());
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(controlHtml);
					sb.Append(WebLayoutHelper.EndTableCell());
				}
			}
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			return sb.ToString();
		}
		/// <summary>
		/// In the image case the event is carried in the theme as "eventGX". "title" is always
		/// added, even when the tooltip is empty, while "alt" is added only for a non-empty
		/// tooltip.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string control;
			Dictionary<string, object> theme;
			string eventName = (string)(this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");
			if (settings.SearchButtonImage == null)
			{
				control = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(),
					settings.Search, eventName);
			}
			else
			{
				theme = new Dictionary<string, object>();
				theme.Add("eventGX", eventName);
				theme.Add("title", settings.SearchButtonTooltip);
				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
					theme.Add("alt", settings.SearchButtonTooltip);

				control = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId("SearchButtonControl"),
					settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), theme);
			}
			return control;
		}

		/// <summary>
		/// Appends each selected Variable's initialization code to the Start event, in selection
		/// order, for the point before saved state is loaded.
		/// </summary>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			foreach (VariableNode var in this.SelectElements<VariableNode>(".//Variable"))
				var.AppendFilterInitializationCode(sbStart);
		}

		/// <summary>
		/// Tests membership against the same ".//Variable" selection that the code appenders
		/// iterate.
		/// </summary>
		public bool ContainsFilter(VariableNode var)
		{
			return this.SelectElements<VariableNode>(".//Variable").Contains(var);
		}

		/// <summary>
		/// `generatePreviousValueFilters` is read once from the grid. It gates both the generic
		/// filter's previous-value assignment (which also needs the generic filter to be included)
		/// and each variable's previous-value assignment. Multiple-filter start code is emitted for
		/// every variable regardless.
		/// </summary>
		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
			bool generatePreviousValueFilters = gridNode.ShouldGeneratePreviousValueFilters();
			if (this.ShouldIncludeGenericFilter() && generatePreviousValueFilters)
				gridNode.AppendPreviousValueGenericFilterAssignment(sbStart);
			//Set "multiple" fields code to check for other filter.
			foreach (VariableNode var in this.SelectElements<VariableNode>(".//Variable"))
			{
				var.AppendMultipleFiltersStartCode(sbStart);
				if (generatePreviousValueFilters)
				{
					var.AppendPreviousValueFilterAssignment(sbStart);
				}
			}
		}

		internal void AppendGridRefreshEventInitializationCode(StringBuilder sb)
		{
			AppendStringSearchDomainUpdateCode(sb);
		}

		/// <summary>
		/// Emits collection initialization for the generic search variable first, when included. It
		/// then does the same for each Domain-type filter, using that variable's own name and
		/// `ConditionAttributes`.
		/// </summary>
		internal void AppendStringSearchDomainUpdateCode(StringBuilder sb)
		{
			if (ShouldIncludeGenericFilter())
			{
				ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb,
					this.Model, GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes);
			}

			foreach (VariableNode var in this.SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.Domain))
			{
				ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb,
						this.Model, var.GetVariableNameFromId("Variable"), var.ConditionAttributes);
			}
		}

		/// <summary>
		/// Wraps each column filter's active condition in parentheses and joins them with " or ".
		/// For example, filters giving A and B produce "(A) or (B)". A column with no filters
		/// produces an empty string.
		/// </summary>
		internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
		{
			return String.Join(" or ", GetColumnFiltersForColumn(item).Select(var => "(" + var.GetIsActiveFilterCondition() + ")"));
		}

		/// <summary>
		/// Looks only at direct `VariableNode` children, not at the ".//Variable" selection.
		/// </summary>
		internal bool ContainsColumnFilters()
		{
			return GetChildrenByType<VariableNode>().Any((a) => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
		}

		/// <summary>
		/// Returns false under the VerticalGrid generator or when the property is off. If the
		/// layout object supports the action globally, returns true. Otherwise the layout's flag
		/// matching `GetFiltersLayout` decides; for example, Combined returns
		/// `SupportsCleanFiltersActionCombined`, and None returns false.
		/// </summary>
		internal bool ShouldGenerateCleanFilterAction()
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.VerticalGrid)
				return false;

			if (!IncludeCleanFiltersAction)
				return false;

			LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.Model);
			if (layoutObject.SupportsCleanFiltersActionGlobal)
				return true;

			FilterLayoutEnum value = this.GetFiltersLayout();
			switch (value)
			{
				case FilterLayoutEnum.None:
					return false;
				case FilterLayoutEnum.Combined:
					return layoutObject.SupportsCleanFiltersActionCombined;
				case FilterLayoutEnum.Detailed:
					return layoutObject.SupportsCleanFiltersActionOnlyDetailed;
				case FilterLayoutEnum.Generic:
					return layoutObject.SupportsCleanFiltersActionOnlyGeneric;
				case FilterLayoutEnum.OffSection:
					return layoutObject.SupportsCleanFiltersActionOnlyOffSection;
			}
			return false;
		}

		/// <summary>
		/// The button is omitted only when the settings hide it and the form refreshes
		/// automatically. For example, `HideSearchButton` true without automatic refresh still
		/// shows it.
		/// </summary>
		public bool ShouldGenerateSearchButton()
		{
			var webFormsNode = this.FormDesignerPart.RootElement as WebFormNode;
			return !FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().HideSearchButton
				|| !webFormsNode.HasAutomaticRefresh();
		}

		/// <summary>
		/// False under any non-default generator. A missing layout reference is passed to the cache
		/// as a null key, and a null layout object gives false rather than throwing.
		/// </summary>
		private bool LayoutSupportsGenericFilters()
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum))
				return false;

			EntityKey layoutObjectEntityKey = null;
			KBObjectReference responsiveLayoutObject = this.GetParent<BaseGridNode>().ResponsiveLayoutObject;
			if (responsiveLayoutObject != null)
			{
				layoutObjectEntityKey = responsiveLayoutObject.EntityKey;
			}
			object layoutObject = LayoutObjectCache.GetLayoutObject(layoutObjectEntityKey, this.Model);
			if (layoutObject == null) return false;
			return ((LayoutObject)layoutObject).SupportsGenericFilters;
		}

		/// <summary>
		/// True only under the default generator when the grid's layout object lists at least one
		/// clean-action control.
		/// </summary>
		public bool LayoutSupportsCleanFiltersAction()
		{
			return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum)
						&& (((LayoutObject)LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.Model)).CleanActionControlList.Any()));
		}

		/// <summary>
		/// The effective switch used by all generators: the user property and layout support must
		/// both hold.
		/// </summary>
		internal bool ShouldIncludeGenericFilter()
		{
			return this.IncludeGenericFilter && this.LayoutSupportsGenericFilters();
		}

		/// <summary>
		/// Generic plus visible Region filters gives Combined, and generic alone gives Generic.
		/// Without generic, visible Region filters give Detailed, column filters alone give
		/// OffSection, and nothing gives None. Generic is returned even when column filters exist.
		/// </summary>
		public FilterLayoutEnum GetFiltersLayout()
		{
			if (ShouldIncludeGenericFilter()) //Has GenericFilter.
			{
				if (HasVisibleDetailedFilters()) //And also filters and ViewDisplayIn has FilterSectionRegion.
				{
					return FilterLayoutEnum.Combined;
				}
				else
				{
					return FilterLayoutEnum.Generic;
				}
			}
			else
			{
				if (HasVisibleDetailedFilters()) //If it doesn't have generic, but it has filters.
				{
					//Check if we have detailed filters.
					return FilterLayoutEnum.Detailed;
				}
				if (ContainsColumnFilters()) // GenericFilter is not included. If it doesn't have generic, but has column filters.
				{
					//Check if we have column filters.
					return FilterLayoutEnum.OffSection;
				}
				// we can not detect where to put filters, generic search nor render the clean action.
				return FilterLayoutEnum.None;
			}
		}

		/// <summary>
		/// A filter counts if it is visible or if it is displayed in a column, even when not
		/// visible.
		/// </summary>
		internal bool HasVisibleFilterVariables()
		{
			return this.SelectElements<VariableNode>(".//Variable").Any(v => v.Visible || (v.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column));
		}


		/// <summary>
		/// Counts only visible filters displayed in the Region; column filters do not make the
		/// layout Detailed.
		/// </summary>
		internal bool HasVisibleDetailedFilters()
		{
			return this.SelectElements<VariableNode>(".//Variable").Any((v) => (v.Visible && ((v.GetEffectiveDisplayInValue() == Jalnora.SELDAZO.Common.FilterDisplayIn_Enum.Region))));
		}

		/// <summary>
		/// Considers direct `VariableNode` children only, each asked whether it filters the given
		/// column.
		/// </summary>
		internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
		{
			return this.GetChildrenByType<VariableNode>().Where((v) => v.IsFilterForColumn(item));
		}
		#endregion

		#region IFiltersComponent Members

		/// <summary>
		/// Resolves the reference in the current model. It is null when no procedure is set or the
		/// object is not a Procedure.
		/// </summary>
		global::Jalnora.Genexus.Common.Objects.Procedure IFiltersComponent.SummaryGenerator
		{
			get
			{
				KBObjectReference figRef = this.SummaryGenerator;
				return figRef?.GetKBObject(Model) as global::Jalnora.Genexus.Common.Objects.Procedure;
			}
		}

		string IFiltersComponent.GenericFilterVariableName
		{
			get
			{
				return (this.Parent as BaseGridNode).GetVariableNameFromId("LanviRaGenericSearchField");
			}
		}

		/// <summary>
		/// Exposes the effective value, so consumers see false when the layout lacks generic filter
		/// support even if the property is on.
		/// </summary>
		bool IFiltersComponent.IncludeGenericFilter
		{
			get
			{
				return this.ShouldIncludeGenericFilter();
			}
		}

		/// <summary>
		/// All `VariableNode` nodes except those inside an `AdvancedFilters` node.
		/// </summary>
		IEnumerable<global::Jalnora.SELDAZO.Common.IFilterAttribute> IFiltersComponent.FilterAttributes
		{
			get
			{
				return GetNodesByType<VariableNode>().Where(
					f => !f.IsInsideParentType<AdvancedFilters>());
			}
		}

		IEnumerable<global::Jalnora.SELDAZO.Common.IFilterAttribute> IFiltersComponent.AdvancedFilterAttributes
		{
			get
			{
				// Filters of the `AdvancedFilters` child, or an empty sequence when there is no
				// such child.
				return this.GetChildByType<AdvancedFilters>()?.GetNodesByType<VariableNode>() ?? Enumerable.Empty<VariableNode>();
			}
		}

		int global::Jalnora.SELDAZO.Common.IFiltersComponent.OptionalAdvancedFilterAttributesCount
		{
			get
			{
				// Zero when there is no `AdvancedFilters` child.
				return this.GetChildByType<AdvancedFilters>()?.GetOptionalFilterCount() ?? 0;

			}
		}

		AttributeReferenceList IFiltersComponent.GenericFilterConditionAttributes
		{
			get { return this.GenericFilterConditionAttributes; }
		}

		/// <summary>
		/// This overload contributes no form variables and ignores `varPart`.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			return Enumerable.Empty<FormVariable>();
		}

		/// <summary>
		/// Lazy iterator: the generic search variables come first, when included, followed by those
		/// of each Domain-type filter. `GetDynamicVariables` builds the same set eagerly, so the
		/// two must stay in step.
		/// </summary>
		public IEnumerable<LanviRa.Utils.VariableDefinition> GetVariables()
		{
			if (ShouldIncludeGenericFilter())
				foreach (var dv in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model,
					GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes))
					yield return dv;

			foreach (var dv in SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.Domain).SelectMany(
				v => ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
				yield return dv;
		}

		/// <summary>
		/// Eager list of the same variables that `GetVariables()` yields, keyed by `NameNoAmp`.
		/// </summary>
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			var result = new List<VariableDefAttribute>();
			if (ShouldIncludeGenericFilter())
				foreach (var dv in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model,
					GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes))
					result.Add(new VariableDefAttribute(dv.NameNoAmp));

			foreach (var dv in SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.Domain).SelectMany(
				v => ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
				result.Add(new VariableDefAttribute(dv.NameNoAmp));

			return result;
		}
		#endregion

		#region Help Methods
		public override int GetHelpPageId()
		{
			return 20000;
		}
		#endregion

		/// <summary>
		/// An argument that is not an `IGridItem` is passed on as null.
		/// </summary>
		IEnumerable<global::Jalnora.SELDAZO.Common.IFilterAttribute> global::Jalnora.SELDAZO.Common.IFiltersComponent.GetColumnFiltersForColumn(global::Jalnora.SELDAZO.Common.IStandardGridDataColumn iGridItem)
		{
			return GetColumnFiltersForColumn(iGridItem as IGridItem);
		}

		string global::Jalnora.SELDAZO.Common.IFiltersComponent.GetContainsActiveFilterConditionForColumn(global::Jalnora.SELDAZO.Common.IStandardGridDataColumn iGridItem)
		{
			return GetContainsActiveFilterConditionForColumn(iGridItem as IGridItem);
		}
	}
}
