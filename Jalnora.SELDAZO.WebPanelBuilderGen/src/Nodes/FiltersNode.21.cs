/*
 * Models the filters area of a grid in the panel designer. It holds the node's configurable
 * properties, supplies their defaults and visibility, and emits both the classic HTML web form and
 * the responsive abstract form for the filter fields and the search button. Most decisions combine
 * two inputs: the designer settings fetched from FormDesignerPart, and the responsive layout
 * object of the parent grid looked up through LayoutObjectCache. Generic filters, clean-filters
 * actions and responsive sizes are only enabled with the Combined web form generator. The parent
 * BaseGridNode supplies the generic search variable name and the GridSearch event. Child
 * VariableNode elements are the individual filters, and this node gathers them for layout
 * classification, start-event and refresh code, and the extra string-search variables that generic
 * and range filters need.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Types;
using Jalnora.Common.Controls;
using Jalnora.Common.Exceptions;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Descriptors.Rules;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The three control definitions supply the ids that GetControlNameFromId resolves below:
	/// MainFilterResponsiveTable, FilterContainerTable and SearchButtonControl. Each name pattern
	/// appends the node's {InternalName}.
	/// </summary>
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons),
	InternalNameVisible = false)]
	[ControlDef("MainFilterResponsiveTable",
		Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, ControlVisibilityType_Enum.AlwaysVisible, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDef("FilterContainerTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table,
	ControlVisibilityType_Enum.AlwaysVisible, "FilterContainerTable_{InternalName}", true)]
	[ControlDef("SearchButtonControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table,
	ControlVisibilityType_Enum.AlwaysVisible, "SearchButtonControl_{InternalName}", true)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells, IVariablesGenerator,
		IVariablesDefinitionGenerator, IDynamicVariablesGenerator, IFiltersComponent
	{
		/// <summary>
		/// Restricted to Left or Top. Its default comes from the FilterDescriptionLayout designer
		/// setting through the DescriptionsLayout case of GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}"), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		/// <summary>
		/// Accepts only a Procedure reference or none. The SummaryGenerator case of GetDefaultValue
		/// decides which default applies.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
		public KBObjectReference SummaryGenerator
		{
			get { return GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
			set { SetPropertyValue("SummaryGenerator", value); }
		}

		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("")]
		public string SummaryEmptyStateMessage
		{
			get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); }
			set { SetPropertyValue("SummaryEmptyStateMessage", value); }
		}

		/// <summary>
		/// Shown only when LayoutSupportsCleanFiltersAction holds. Even when this is true,
		/// ShouldGenerateCleanFilterAction still checks the generator and the layout before any
		/// action is produced.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool IncludeCleanFiltersAction
		{
			get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
			set { SetPropertyValue("IncludeCleanFiltersAction", value); }
		}

		/// <summary>
		/// This is only the stored flag. Generation reads ShouldIncludeGenericFilter, which also
		/// requires the layout to support generic filters, so a true value here can still yield no
		/// generic filter.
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
		/// The default list is built by GetConditionAttributesDefaultValue from the parent grid's
		/// searchable attributes and attribute-based variables.
		/// </summary>
		[Category("Generic Filter")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true,
		   AllowMissingObject = false)]
		[NodePropertyDefinition(NotNull = false)]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
			set { SetPropertyValue("GenericFilterConditionAttributes", value); }
		}

		/// <summary>
		/// Read through ConditionType.GetConditionTypePropertyValue over Attributes rather than
		/// GetPropertyValue. Its default is derived from the grid's generic search variable and
		/// GenericFilterConditionAttributes.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Generic Filter")]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
		public ConditionType GenericFilterCondition
		{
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
		/// Defaults to true through DefaultValue and has no case in GetDefaultValue.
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
		/// Visible only with the Combined generator. The default helper may find nothing, in which
		/// case GetDefaultValue reports false.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		/// <summary>
		/// Any property name without a case here raises WebPanelDesignerException, so every
		/// property whose visibility is asked of this node needs its own case.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Combined;

				case "IncludeGenericFilter":
					return LayoutSupportsGenericFilters();

				// The four generic-filter settings share one rule: each is shown only when the
				// flag is set and the grid's layout supports generic filters.
				case "GenericFilterCondition":
				case "GenericFilterSaveState":
				case "GenericFilterInviteMessage":
				case "GenericFilterConditionAttributes":
					return ShouldIncludeGenericFilter();

				case "IncludeCleanFiltersAction":
					return LayoutSupportsCleanFiltersAction();
			}

			throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Returns true when a default was produced. Unknown names throw, as in IsVisibleProperty.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// With the Procedure_Dynamic summary render setting, the default is a reference to
				// the named procedure, left null when the model lacks it. Otherwise it is the
				// designer's DefaultSummaryGenerator. True is returned in every case, so null
				// counts as a valid default.
				case "SummaryGenerator":
					value = null;
					if (((PropertiesObject)SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(Model)).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") == FilterSummaryRender_Enum.Procedure_Dynamic)
					{
						Procedure kbObject = Procedure.Get(Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
						if (kbObject != null)
							value = new KBObjectReference(kbObject);
					}
					else
						value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DefaultSummaryGenerator;
					return true;

				case "SummaryEmptyStateMessage":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SummaryEmptyStateMessage;
					return true;

				case "IncludeGenericFilter":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().IncludeGenericFilter;
					return true;

				case "GenericFilterConditionAttributes":
					value = GetConditionAttributesDefaultValue();
					return true;

				// Reads GenericFilterConditionAttributes, whose own default may apply, so this
				// default follows whatever condition attributes are in effect. The search variable
				// name is taken from the parent grid.
				case "GenericFilterCondition":
					value = ConditionsHelper.GetDefaultConditionForStringSearch(Model, ((BaseDesignerNode)Parent).GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
					return true;

				case "GenericFilterInviteMessage":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenericFilterInviteMessage;
					return true;

				// Unlike the other defaults, this one comes from the general settings instance
				// rather than the designer settings.
				case "IncludeCleanFiltersAction":
					value = SELDAZOGeneralSettings.Instance.GetPropertyValue<bool>("IncludeCleanFiltersAction");
					return true;

				case "DescriptionsLayout":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().FilterDescriptionLayout;
					return true;

				// The helper may return null, and false then tells the caller that no default
				// exists.
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return value != null;
			}

			throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Only visible grid columns whose reference resolves to an Attribute can qualify. The type
		/// rule itself is in the overload below.
		/// </summary>
		public static bool AddAttributeToGenericFilter(IGridAttributeNode gridAttributeNode, KBModel model)
		{
			if (gridAttributeNode.Visible)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = (gridAttributeNode.Attribute.GetKBObject(model)) as Jalnora.Genexus.Common.Objects.Attribute;
				if (att != null)
					return AddAttributeToGenericFilter(att);
			}
			return false;
		}

		/// <summary>
		/// Accepts attributes whose idATTISFORMULA value is false and whose type is CHARACTER,
		/// VARCHAR, LONGVARCHAR or NUMERIC. For example, a VARCHAR formula and a DATE attribute
		/// both return false.
		/// </summary>
		public static bool AddAttributeToGenericFilter(Jalnora.Genexus.Common.Objects.Attribute att)
		{
			if (!(att.GetPropertyValue<bool>("idATTISFORMULA"))
				&& (att.Type == eDBType.CHARACTER || att.Type == eDBType.VARCHAR || att.Type == eDBType.LONGVARCHAR || att.Type == eDBType.NUMERIC))
				return true;

			return false;
		}

		/// <summary>
		/// Lists qualifying grid attributes first, then visible variables loaded from an attribute,
		/// skipping any attribute already listed by key. If attribute A is a visible column and a
		/// visible variable is also based on A, A appears once. A parent that is not a grid yields
		/// an empty list.
		/// </summary>
		AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList refAtts = new Jalnora.SELDAZO.Common.Types.AttributeReferenceList();

			BaseGridNode grid = Parent as BaseGridNode;
			if (Parent is BaseGridNode)
			{
				foreach (IGridAttributeNode att in grid.GridAttributes.Where(att => AddAttributeToGenericFilter(att, grid.FormDesignerPart.Model)))
				{
					// All(...) is true only when no listed reference has this key, so the negation
					// skips duplicates.
					if (!refAtts.ReferencedAttributes.All(refAtt => refAtt.EntityKey != att.Attribute.EntityKey ))
						continue;

					refAtts.ReferencedAttributes.Add((KBObjectReference)att.Attribute);
				}
				foreach (IGridVariableNode v in grid.GridVariables.Where(v => (v.ShouldLoadFromAttribute() && v.Visible)))
				{
					// Variables whose BasedOn does not resolve to an Attribute are skipped, as are
					// attributes that fail the type rule.
					Jalnora.Genexus.Common.Objects.Attribute att = v.BasedOn.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					if (att == null || !AddAttributeToGenericFilter(att))
						continue;

					if (!refAtts.ReferencedAttributes.All(refAtt => refAtt.EntityKey != v.BasedOn.ObjKey))
						continue;

					refAtts.ReferencedAttributes.Add(new KBObjectReference(att));
				}
			}
			return refAtts;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// The classic layout is an outer section, a header section holding the title text block,
		/// then a body section with a table containing the filter fields. The two EndSection calls
		/// at the end close the body and outer sections that are still open.
		/// </summary>
		void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

			sb.Append(Genexus.Common.Helpers.WebForm.BeginTable("", "FilterContainerTable"));
			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

			// With SearchButtonLayout set to Right, the fields cell is closed and the button gets
			// a cell in the same row. Any other value ends the row and puts the button in a new
			// one. The </TD></TR> after this block closes whichever cell is open.
			if (ShouldGenerateSearchButton())
			{
				string button = GenerateSearchButtonWebForm(eventName, settings);

				if (settings.SearchButtonLayout == "Right")
					sb.Append("</TD><TD class=\"SearchButtonCell\">");
				else
				{
					sb.Append("</TD></TR>");
					sb.Append("<TR><TD class=\"SearchButtonCell\">");
				}

				sb.Append(button);
			}

			sb.Append("</TD></TR>");
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		/// <summary>
		/// The parameters are typed as object and cast, so eventName must be a string and settings
		/// a WebPanelDesignerSettings. A configured image yields an image control, with the tooltip
		/// as alt text when it is non-empty. Otherwise the result is a text button labelled with
		/// the Search setting.
		/// </summary>
		static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			string button;
			Dictionary<string, object> buttonProperties = null;
			if (((WebPanelDesignerSettings)settings).SearchButtonImage != null)
			{
				buttonProperties = new Dictionary<string, object>();
				if (!String.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
					buttonProperties.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
				button = Jalnora.Genexus.Common.Helpers.WebForm.Image("", ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(), (string)eventName, ((WebPanelDesignerSettings)settings).SearchButtonTooltip, buttonProperties);
			}
			else
				button = Jalnora.Genexus.Common.Helpers.WebForm.Button("", ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).Search, (string)eventName);
			return button;
		}

		/// <summary>
		/// An empty event name is passed when the grid does not generate a grid search.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			BaseGridNode grid = Parent as BaseGridNode;
			if (grid.ShouldGenerateGridSearch())
				GenerateFiltersWebForm((string)grid.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
			else
				GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
			return sb.ToString();
		}

		/// <summary>
		/// Wraps the hidden forms of the child VariableNode elements in one section.
		/// </summary>
		internal string GetHiddenWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			foreach (VariableNode varNode in GetChildrenByType<VariableNode>())
			{
				sb.Append(varNode.GetHiddenWebForm());
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			return sb.ToString();
		}

		/// <summary>
		/// Responsive counterpart of GenerateFiltersWebForm. The first cell holds the fields, and
		/// the button cell, when shown, sits beside it for Right or in a new row otherwise. The
		/// outer table uses SearchButtonResponsiveSizes from the settings, while the fields use
		/// this node's ResponsiveSizes.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, (string)GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			string tableName = (string)GetControlNameFromId("FilterContainerTable");
			// The generated inner table name is added to the root form's NonDeletableTables before
			// the fields are written into it.
			webFormNode.NonDeletableTables.Add(tableName);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(tableName, ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(WebLayoutHelper.EndTableCell());

			if (ShouldGenerateSearchButton())
			{
				string button = GenerateSearchButtonAbstractForm(settings);
				// Only the row is restarted here. The button's own cell is opened and closed
				// explicitly around it.
				if (settings.SearchButtonLayout != "Right")
				{
					sb.Append(WebLayoutHelper.EndTableRow());
					sb.Append(WebLayoutHelper.BeginTableRow());
				}
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(button);
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			return sb.ToString();
		}

		/// <summary>
		/// Binds the parent grid's GridSearch event. A text button takes it as its callback, while
		/// an image carries it in the eventGX property. The image always gets a title, and gets alt
		/// only when the tooltip is non-empty.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string callback;
			callback = (string)(Parent as BaseGridNode).GetEventNameFromId("GridSearch");

			if (settings.SearchButtonImage == null)
			{
				return WebLayoutHelper.Button((string)GetControlNameFromId("SearchButtonControl"),
					settings.SearchButtonClass.ToString(), settings.Search,
					callback);
			}

			Dictionary<string, object> buttonProperties = new Dictionary<string, object>();
			buttonProperties.Add("eventGX", callback);

			string searchButtonTooltip = settings.SearchButtonTooltip;
			buttonProperties.Add("title", searchButtonTooltip);
			if (!String.IsNullOrEmpty(searchButtonTooltip))
			{
				buttonProperties.Add("alt", searchButtonTooltip);
			}
			return WebLayoutHelper.Image((string)GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), buttonProperties);
		}

		/// <summary>
		/// Appends each variable's filter initialization code to the Start event text, in the order
		/// SelectElements yields them.
		/// </summary>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			foreach (VariableNode var in SelectElements<VariableNode>(".//Variable"))
				var.AppendFilterInitializationCode(sbStart);
		}

		public bool ContainsFilter(VariableNode var)
		{
			return SelectElements<VariableNode>(".//Variable").Contains(var);
		}

		/// <summary>
		/// When the grid generates previous-value filters, the generic filter's previous-value
		/// assignment goes first. Each variable then contributes its multiple-filters start code,
		/// followed by its previous-value assignment.
		/// </summary>
		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			BaseGridNode grid = GetParent<BaseGridNode>();
			bool shouldUseLast = grid.ShouldGeneratePreviousValueFilters();

			if (ShouldIncludeGenericFilter() && shouldUseLast)
				grid.AppendPreviousValueGenericFilterAssignment(sbStart);

			foreach (VariableNode var in SelectElements<VariableNode>(".//Variable"))
			{
				var.AppendMultipleFiltersStartCode(sbStart);
				if (shouldUseLast)
					var.AppendPreviousValueFilterAssignment(sbStart);
			}
		}

		/// <summary>
		/// The grid refresh event receives only the string-search collection code.
		/// </summary>
		internal void AppendGridRefreshEventInitializationCode(StringBuilder sb)
		{
			AppendStringSearchDomainUpdateCode(sb);
		}

		/// <summary>
		/// Adds collection initialization for the generic search field and for each RANGE filter.
		/// GetVariables and GetDynamicVariables take the same inputs, so the variables they declare
		/// match this code.
		/// </summary>
		internal void AppendStringSearchDomainUpdateCode(StringBuilder sb)
		{
			if (ShouldIncludeGenericFilter())
				ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, Model, GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);

			foreach (VariableNode var in SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.RANGE))
				ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, Model, var.GetVariableNameFromId("Variable"), var.ConditionAttributes);
		}

		/// <summary>
		/// Wraps each column filter's active condition in parentheses and joins them with or.
		/// Conditions A and B give (A) or (B), and no matching filters give an empty string.
		/// </summary>
		internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
		{
			return String.Join(" or ", GetColumnFiltersForColumn(item).Select(var => "(" + var.GetIsActiveFilterCondition() + ")").ToArray());
		}

		internal bool ContainsColumnFilters()
		{
			return GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
		}

		/// <summary>
		/// Requires the Combined generator and the IncludeCleanFiltersAction flag. A layout that
		/// supports the action globally then wins; otherwise support is checked for the specific
		/// case returned by GetFiltersLayout.
		/// </summary>
		internal bool ShouldGenerateCleanFilterAction()
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Combined)
			{
				return false;
			}

			if (!IncludeCleanFiltersAction)
				return false;

			BaseGridNode grid = GetParent<BaseGridNode>();

			LayoutObject layoutObject = (LayoutObject)LayoutObjectCache.GetLayoutObject(grid.ResponsiveLayoutObject.EntityKey, this.Model);

			if (layoutObject.SupportsCleanFiltersActionGlobal)
			{
				return true;
			}

			FilterLayoutEnum layout = GetFiltersLayout();

			switch (layout)
			{
				case FilterLayoutEnum.NO_FILTERS:
					return false;

				case FilterLayoutEnum.BOTH:
					return layoutObject.SupportsCleanFiltersActionCombined;

				case FilterLayoutEnum.DETAILED:
					return layoutObject.SupportsCleanFiltersActionOnlyDetailed;

				case FilterLayoutEnum.GENERIC:
					return layoutObject.SupportsCleanFiltersActionOnlyGeneric;

				case FilterLayoutEnum.DETAILED_DETAILED_IN_COLUMN_OFF_SECTION:
					return layoutObject.SupportsCleanFiltersActionOnlyOffSection;

				default:
					return false;
			}
		}

		/// <summary>
		/// True unless the search button is hidden in settings and the form also refreshes
		/// automatically. Hiding it alone keeps the button when there is no automatic refresh.
		/// </summary>
		public bool ShouldGenerateSearchButton()
		{
			return !((FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).HideSearchButton) || !(FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh();
		}

		private bool LayoutSupportsGenericFilters()
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Combined)
			{
				BaseGridNode grid = GetParent<BaseGridNode>();
				if (grid.ResponsiveLayoutObject == null)
					return false;
				LayoutObject layoutObject = (LayoutObject)LayoutObjectCache.GetLayoutObject(grid.ResponsiveLayoutObject.EntityKey, this.Model);
				return layoutObject != null && layoutObject.SupportsGenericFilters;
			}
			return false;
		}

		/// <summary>
		/// A layout supports the action when its CleanActionControlList has any entry. A missing
		/// layout object yields false through ?. and ?? false.
		/// </summary>
		public bool LayoutSupportsCleanFiltersAction()
		{
			return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Combined
				&& GetParent<BaseGridNode>().ResponsiveLayoutObject != null
				&& (((LayoutObject)LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.Model))?.CleanActionControlList.Any() ?? false);
		}

		internal bool ShouldIncludeGenericFilter()
		{
			return IncludeGenericFilter && (LayoutSupportsGenericFilters());
		}

		/// <summary>
		/// Checks in priority order: generic plus visible detailed filters gives BOTH, generic
		/// alone gives GENERIC, and detailed alone gives DETAILED. Column-only filters give the
		/// off-section case, and anything else gives NO_FILTERS. With the generic filter off and
		/// one variable displayed in a Column, the result is
		/// DETAILED_DETAILED_IN_COLUMN_OFF_SECTION.
		/// </summary>
		public FilterLayoutEnum GetFiltersLayout()
		{
			if (ShouldIncludeGenericFilter() && HasVisibleDetailedFilters())
				return FilterLayoutEnum.BOTH;

			if (ShouldIncludeGenericFilter())
				return FilterLayoutEnum.GENERIC;

			if (HasVisibleDetailedFilters())
				return FilterLayoutEnum.DETAILED;

			if (ContainsColumnFilters())
				return FilterLayoutEnum.DETAILED_DETAILED_IN_COLUMN_OFF_SECTION;

			return FilterLayoutEnum.NO_FILTERS;
		}

		/// <summary>
		/// Returns the filters not inside an AdvancedFilters node. The advanced ones are exposed
		/// separately by AdvancedFilterAttributes.
		/// </summary>
		IEnumerable<IFilterAttribute> IFiltersComponent.FilterAttributes
		{
			get { return GetNodesByType<VariableNode>().Where(f => !f.IsInsideParentType<AdvancedFilters>()); }
		}

		IEnumerable<IFilterAttribute> IFiltersComponent.AdvancedFilterAttributes
		{
			get
			{
				AdvancedFilters advFilter = GetChildByType<AdvancedFilters>();
				return (advFilter == null) ? Enumerable.Empty<VariableNode>() : advFilter.GetNodesByType<VariableNode>();
			}
		}

		/// <summary>
		/// Zero when there is no AdvancedFilters child.
		/// </summary>
		int IFiltersComponent.OptionalAdvancedFilterAttributesCount
		{
			get { return GetChildByType<AdvancedFilters>()?.GetOptionalFilterCount() ?? 0; }
		}

		string IFiltersComponent.GenericFilterVariableName
		{
			get { return (Parent as BaseGridNode).GetVariableNameFromId("LanviRaGenericSearchField"); }
		}

		bool IFiltersComponent.IncludeGenericFilter
		{
			get { return ShouldIncludeGenericFilter(); }
		}

		AttributeReferenceList IFiltersComponent.GenericFilterConditionAttributes
		{
			get { return GenericFilterConditionAttributes; }
		}

		/// <summary>
		/// Null when no reference is set or when it does not resolve to a Procedure.
		/// </summary>
		Jalnora.Genexus.Common.Objects.Procedure IFiltersComponent.SummaryGenerator
		{
			get { return (SummaryGenerator == null) ? null : SummaryGenerator.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Procedure; }
		}

		string IFiltersComponent.GetContainsActiveFilterConditionForColumn(Common.IStandardGridDataColumn iGridItem)
		{
			return GetContainsActiveFilterConditionForColumn(iGridItem as IGridItem);
		}

		IEnumerable<IFilterAttribute> IFiltersComponent.GetColumnFiltersForColumn(Common.IStandardGridDataColumn iGridItem)
		{
			return GetColumnFiltersForColumn(iGridItem as IGridItem);
		}

		/// <summary>
		/// A variable counts here if it is visible or displayed in a Column.
		/// HasVisibleDetailedFilters instead requires both visibility and the Filter display.
		/// </summary>
		internal bool HasVisibleFilterVariables()
		{
			return SelectElements<VariableNode>(".//Variable").Any(v => (v.Visible || v.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column));
		}

		internal bool HasVisibleDetailedFilters()
		{
			return SelectElements<VariableNode>(".//Variable").Any(v => v.Visible && v.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Filter);
		}


		internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
		{
			return GetChildrenByType<VariableNode>().Where(v => (v.IsFilterForColumn(item)));
		}

		/// <summary>
		/// This overload contributes no form variables. The string-search variables come from the
		/// parameterless GetVariables.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			return Enumerable.Empty<FormVariable>();
		}

		public IEnumerable<VariableDefinition> GetVariables()
		{
			if (ShouldIncludeGenericFilter())
				foreach (var v in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes))
					yield return v;

			foreach (var v in SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.RANGE).SelectMany(v => ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
				yield return v;
		}

		/// <summary>
		/// Uses the same sources as GetVariables but keeps only each variable's NameNoAmp, wrapped
		/// as a VariableDefAttribute.
		/// </summary>
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			List<VariableDefAttribute> vars = new List<VariableDefAttribute>();

			if (ShouldIncludeGenericFilter())
				foreach (var v in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes))
					vars.Add(new VariableDefAttribute(v.NameNoAmp));

			foreach (var v in SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.RANGE).SelectMany(v => ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
				vars.Add(new VariableDefAttribute(v.NameNoAmp));

			return vars;
		}

		public override int GetHelpPageId()
		{
			return 20000;
		}
	}
}
