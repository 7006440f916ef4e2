/*
 * This node is the filter area of a grid. It exposes editable properties whose defaults and
 * visibility are resolved by name, and it renders the filters in two forms: a classic table-based
 * web form and a responsive abstract layout. It also emits start-event and refresh-event code and
 * variable definitions for the filter variables beneath it. Property accessors go through the base
 * node's property bag by string key. Most decisions depend on the parent BaseGridNode, the root
 * WebFormNode's generator, and the layout object cached for the grid's responsive layout.
 * Generic-filter output is produced only when ShouldIncludeGenericFilter holds.
 */
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The three ControlDef entries declare controls whose names are built from the node's
	/// InternalName. GetAbstractWebForm and GenerateSearchButtonAbstractForm look them up through
	/// GetControlNameFromId.
	/// </summary>
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("SearchButtonControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.InPlace, "SearchButtonControl_{InternalName}", true)]
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.Normal, ControlVisibilityType_Enum.InPlace, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDef("FilterContainerTable", ControlType_Enum.Normal, ControlVisibilityType_Enum.InPlace, "FilterContainerTable_{InternalName}", true)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells, IVariablesGenerator, IVariablesDefinitionGenerator, IDynamicVariablesGenerator, IFiltersComponent
	{
		/// <summary>
		/// The node reuses the parent's FormDesignerPart, so it reads the same settings and root
		/// element as the rest of the tree.
		/// </summary>
		public FiltersNode(BaseDesignerNode parent) : base(parent, parent.FormDesignerPart) { }

		/// <summary>
		/// Allowed values are Left and Top. The default comes from the designer settings'
		/// FilterDescriptionLayout through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout");  }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		/// <summary>
		/// The default is the procedure found in GetDefaultValue, or the settings'
		/// DefaultSummaryGenerator when filter summaries are turned off.
		/// </summary>
		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference SummaryGenerator
		{
			get { return GetPropertyValue<KBObjectReference>("SummaryGenerator");  }
			set { SetPropertyValue("SummaryGenerator", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string SummaryEmptyStateMessage
		{
			get { return GetPropertyValue<string>("SummaryEmptyStateMessage");  }
			set { SetPropertyValue("SummaryEmptyStateMessage", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("")]
		public bool IncludeCleanFiltersAction
		{
			get { return GetPropertyValue<bool>("IncludeCleanFiltersAction");  }
			set { SetPropertyValue("IncludeCleanFiltersAction", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Generic Filter")]
		[BaseDesignerNodeVisibleResolver("")]
		public bool IncludeGenericFilter
		{
			get { return GetPropertyValue<bool>("IncludeGenericFilter");  }
			set { SetPropertyValue("IncludeGenericFilter", value); }
		}

		[NodePropertyDefinition(NotNull = false)]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = true, AllowMissingObject = false)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Generic Filter")]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes");  }
			set { SetPropertyValue("GenericFilterConditionAttributes", value); }
		}

		[NodePropertyDefinition()]
		[Category("Generic Filter")]
		[BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		public ConditionType GenericFilterCondition
		{
			// Unlike the other getters, this reads through
			// ConditionType.GetConditionTypePropertyValue on the node's Attributes rather than
			// GetPropertyValue. Its default, built in GetDefaultValue, is derived from
			// GenericFilterConditionAttributes.
			get { return (ConditionType)Jalnora.SELDAZO.Common.Types.ConditionType.GetConditionTypePropertyValue(this.Attributes, "GenericFilterCondition");  }
			set { SetPropertyValue("GenericFilterCondition", value); }
		}

		[NodePropertyDefinition()]
		[Category("Generic Filter")]
		[BaseDesignerNodeDefaultValueResolver((string)null)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		public string GenericFilterInviteMessage
		{
			get { return GetPropertyValue<string>("GenericFilterInviteMessage");  }
			set { SetPropertyValue("GenericFilterInviteMessage", value); }
		}

		/// <summary>
		/// This property takes its default from a plain DefaultValue(true) rather than a resolver,
		/// which is why GetDefaultValue has no case for it.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Generic Filter")]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		public bool GenericFilterSaveState
		{
			get { return GetPropertyValue<bool>("GenericFilterSaveState");  }
			set { SetPropertyValue("GenericFilterSaveState", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");  }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		/// <summary>
		/// Answers visibility for the properties that name a visible resolver. Any other name
		/// reaches the throw at the end.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					// Responsive sizes apply only to the Advantage generator.
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Advantage;
				case "IncludeGenericFilter":
					return LayoutSupportsGenericFilters();
				case "IncludeCleanFiltersAction":
					return LayoutSupportsCleanFiltersAction();
				case "GenericFilterCondition":
				case "GenericFilterConditionAttributes":
				case "GenericFilterInviteMessage":
				case "GenericFilterSaveState":
					// All four generic-filter settings share one rule: the generic filter must be
					// switched on and the layout must support it.
					return ShouldIncludeGenericFilter();
			}
			throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Returns true when a default was supplied in value. Unknown property names throw a
		/// WebPanelDesignerException instead of returning false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					// This is the only case that can report no default, which happens when the
					// helper returns null.
					return value != null;
				case "DescriptionsLayout":
					value = settings.FilterDescriptionLayout;
					return true;
				case "SummaryGenerator":
					// When the general settings do not disable the generic filter summary, the
					// default is the procedure named K2BGetTagCollectionForFilterValues. If that
					// procedure is absent, value stays null, but the method still returns true.
					if (((PropertiesObject)Jalnora.SELDAZO.Common.Entities.K2BGeneralSettings.GetK2BGeneralSettings(this.Model)).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != FilterSummaryRender_Enum.DoNotGenerateGenericFilterSummary)
					{
						Procedure proc = Procedure.Get(this.Model, new QualifiedName("K2BGetTagCollectionForFilterValues"));
						if (proc != null)
							value = new KBObjectReference(proc);
					}
					else
						value = settings.DefaultSummaryGenerator;
					return true;
				case "SummaryEmptyStateMessage":
					value = settings.SummaryEmptyStateMessage;
					return true;
				case "IncludeCleanFiltersAction":
					// Read from the shared K2BGeneralSettings instance rather than from the
					// settings for this.Model.
					value = ((PropertiesObject)Jalnora.SELDAZO.Common.Entities.K2BGeneralSettings.Instance).GetPropertyValue<bool>("IncludeCleanFiltersAction");
					return true;
				case "IncludeGenericFilter":
					value = settings.IncludeGenericFilter;
					return true;
				case "GenericFilterConditionAttributes":
					value = GetConditionAttributesDefaultValue();
					return true;
				case "GenericFilterCondition":
					// Built from the grid's generic search variable name and the attribute list
					// currently in effect, so changing the attributes changes this default.
					value = Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetDefaultConditionForStringSearch(this.Model, this.Parent.GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes);
					return true;
				case "GenericFilterInviteMessage":
					value = settings.GenericFilterInviteMessage;
					return true;
			}
			throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// A grid column qualifies only when it is visible and its reference resolves to an
		/// Attribute in the given model. Hidden columns return false without any lookup.
		/// </summary>
		public static bool AddAttributeToGenericFilter(IGridAttributeNode gridAttributeNode, Jalnora.Architecture.Common.Objects.KBModel model)
		{
			Attribute catAtt;
			if (gridAttributeNode.Visible)
			{
				catAtt = gridAttributeNode.Attribute.GetKBObject(model) as Attribute;
				if (catAtt != null)
					return AddAttributeToGenericFilter(catAtt);
			}
			return false;
		}

		/// <summary>
		/// Formula attributes are rejected first. Of the rest, only character, varchar, long
		/// varchar and numeric types pass; a date attribute, for example, returns false.
		/// </summary>
		public static bool AddAttributeToGenericFilter(Attribute att)
		{
			if (att.GetPropertyValue<bool>("idATTISFORMULA"))
				return false;
			return att.Type == eDBType.CHARACTER || att.Type == eDBType.VARCHAR || att.Type == eDBType.LONGVARCHAR || att.Type == eDBType.NUMERIC;
		}

		/// <summary>
		/// Produces the default generic-filter attribute list from the parent grid. If the parent
		/// is not a BaseGridNode, the list stays empty.
		/// </summary>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList refAttList = new AttributeReferenceList();
			if (this.Parent is BaseGridNode)
			{
				var gridNode = this.Parent as BaseGridNode;
				foreach (var gridAtt in gridNode.GridAttributes.Where(att => FiltersNode.AddAttributeToGenericFilter(att, gridNode.FormDesignerPart.Model)))
				{
					// Duplicates are skipped by EntityKey, so two columns showing the same
					// attribute add it only once.
					if (refAttList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
						refAttList.ReferencedAttributes.Add(gridAtt.Attribute);
				}
				// variables
				foreach (var v in gridNode.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
				{
					// Only visible variables that load from an attribute are considered here,
					// using the attribute they are based on.
					Attribute att = v.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Attribute;
					// The duplicate check compares with BasedOn.ObjKey. A variable based on
					// CustomerName, when a CustomerName column was already added, therefore adds
					// nothing.
					if (AddAttributeToGenericFilter(att) && refAttList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != v.BasedOn.ObjKey))
						refAttList.ReferencedAttributes.Add(new KBObjectReference(att));
				}
			}
			return refAttList;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Builds the classic form in two sections. The first is a header section holding the
		/// filter title text block. The second holds the FilterContainerTable, whose first cell
		/// receives the filter attributes.
		/// </summary>
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(WebForm.BeginTable("", "FilterContainerTable"));
			sb.Append("<TR><TD>");

			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

			if (this.ShouldGenerateSearchButton())
			{
				string searchBtnWebForm = GenerateSearchButtonWebForm(eventName, settings);
				// Any layout other than "Right" closes the attributes row and places the button in
				// a new row below. "Right" opens a second cell in the same row. In both cases the
				// final row is closed after this block.
				if (settings.SearchButtonLayout != "Right")
				{
					sb.Append("</TD></TR>");
					sb.Append("<TR><TD class=\"SearchButtonCell\">");
				}
				else
					sb.Append("</TD><TD class=\"SearchButtonCell\">");
				sb.Append(searchBtnWebForm);
			}

			sb.Append("</TD></TR>");
			sb.Append(WebForm.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		/// <summary>
		/// The button is an image when SearchButtonImage is set, with an alt attribute only for a
		/// non-empty tooltip. Otherwise it is a text button labelled with the settings' Search
		/// text.
		/// </summary>
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			string searchButton;

			if ((settings as WebPanelDesignerSettings).SearchButtonImage != null)
			{
				Dictionary<string, object> dict = new Dictionary<string, object>();

				if (!string.IsNullOrEmpty((settings as WebPanelDesignerSettings).SearchButtonTooltip))
					dict.Add("alt", (settings as WebPanelDesignerSettings).SearchButtonTooltip);

				searchButton = WebForm.Image("", (settings as WebPanelDesignerSettings).SearchButtonClass.ToString(), (settings as WebPanelDesignerSettings).SearchButtonImage.ToString(), (string)eventName, (settings as WebPanelDesignerSettings).SearchButtonTooltip, dict);
			}
			else
			{
				searchButton = WebForm.Button("", (settings as WebPanelDesignerSettings).SearchButtonClass.ToString(), (settings as WebPanelDesignerSettings).Search, (string)eventName);
			}

			return searchButton;
		}

		/// <summary>
		/// The parent must be a BaseGridNode. The search button gets the grid's GridSearch event
		/// only when the grid generates grid search; otherwise it gets an empty event name.
		/// </summary>
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			BaseGridNode grid = this.Parent as BaseGridNode;
			if (!grid.ShouldGenerateGridSearch())
			{
				GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
			}
			else
			{
				GenerateFiltersWebForm(grid.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Emits each child variable's hidden markup inside one section. Only children that are
		/// VariableNode instances are included.
		/// </summary>
		internal string GetHiddenWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			foreach (VariableNode var in this.Children.OfType<VariableNode>())
				sb.Append(var.GetHiddenWebForm());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			return sb.ToString();

		}


		/// <summary>
		/// Builds the responsive version: a table named from the MainFilterResponsiveTable control
		/// with class FilterContainerTable, whose first cell holds the attribute table. The
		/// attribute table is registered in the root's NonDeletableTables before its contents are
		/// generated.
		/// </summary>
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
			StringBuilder sb = new StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, this.GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			string filterContainerTable = this.GetControlNameFromId("FilterContainerTable");
			webFormNode.NonDeletableTables.Add(filterContainerTable);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(filterContainerTable, this.ResponsiveSizes, this, ref sb, webFormPart);

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			if (this.ShouldGenerateSearchButton())
			{
				string searchButton = GenerateSearchButtonAbstractForm(settings);
				// As in the classic form, a layout other than "Right" moves the search button to a
				// new row. "Right" keeps it in a second cell of the same row.
				if (settings.SearchButtonLayout != "Right")
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				}
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sb.Append(searchButton);
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			}
			// Closes whichever row is open at this point: the attributes row, or the button row.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			return sb.ToString();
		}

		/// <summary>
		/// The button here is always bound to the grid's GridSearch event, whether or not the grid
		/// generates grid search. The title attribute is always added, while alt is added only for
		/// a non-empty tooltip.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string searchButton;
			string searchEvent = (this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");
			Dictionary<string, object> dict;
			if (settings.SearchButtonImage != null)
			{
				dict = new Dictionary<string, object>();
				dict.Add("eventGX", searchEvent);
				dict.Add("title", settings.SearchButtonTooltip);
				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
					dict.Add("alt", settings.SearchButtonTooltip);

				searchButton = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("SearchButtonControl"), (settings).SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), dict);
			}
			else
			{
				searchButton = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(this.GetControlNameFromId("SearchButtonControl"), (settings).SearchButtonClass.ToString(), settings.Search, searchEvent);
			}

			return searchButton;
		}

		/// <summary>
		/// Appends the filter initialization code of every Variable element found under this node,
		/// in the order SelectElements returns them.
		/// </summary>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			foreach (var var in SelectElements<VariableNode>(".//Variable"))
				var.AppendFilterInitializationCode(sbStart);
		}

		public bool ContainsFilter(VariableNode var)
		{
			return this.SelectElements<VariableNode>(".//Variable").Contains(var);
		}

		/// <summary>
		/// Generic-filter previous-value code comes first, and only when the generic filter is
		/// included and the grid generates previous-value filters. Each variable then appends its
		/// multiple-filters start code, followed by its own previous-value assignment when that
		/// flag is set.
		/// </summary>
		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
			bool previousValueFilter = parentGrid.ShouldGeneratePreviousValueFilters();
			if (this.ShouldIncludeGenericFilter() && previousValueFilter)
			{
				parentGrid.AppendPreviousValueGenericFilterAssignment(sbStart);
			}

			foreach (var var in this.SelectElements<VariableNode>(".//Variable"))
			{
				var.AppendMultipleFiltersStartCode(sbStart);
				if (previousValueFilter)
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
		/// Initializes the string-search collections for the generic search field and for each
		/// String-type filter variable. GetVariables and GetDynamicVariables use the same two
		/// sources, so every variable this code refers to is also declared.
		/// </summary>
		internal void AppendStringSearchDomainUpdateCode(StringBuilder sb)
		{
			if (ShouldIncludeGenericFilter())
				Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, this.Model, this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes);
			foreach (VariableNode v in this.SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.String))
				Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, this.Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes);
		}

		internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
		{
			// Each column filter's active condition is wrapped in parentheses and joined with " or
			// ". Two filters A and B give "(A) or (B)", and no filters give an empty string.
			return string.Join(" or ", this.GetColumnFiltersForColumn(item).Select(var => "(" + var.GetIsActiveFilterCondition() + ")"));
		}

		internal bool ContainsColumnFilters()
		{
			return this.GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.DisplayInColumn);
		}

		/// <summary>
		/// Checks are applied in order. The Classic generator and a cleared property both return
		/// false. Then a layout with global clean-filter support returns true. Otherwise the answer
		/// depends on the effective filter layout.
		/// </summary>
		internal bool ShouldGenerateCleanFilterAction()
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic)
				return false;

			if (!IncludeCleanFiltersAction)
				return false;
			LayoutObject layout = null;

			// The layout is fetched from the cache using the entity key of the parent grid's
			// ResponsiveLayoutObject.
			layout = LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.Model);

			if (layout.SupportsCleanFiltersActionGlobal)
				return true;

			FilterLayoutEnum effectiveLayout = GetFiltersLayout();

			switch (effectiveLayout)
			{
				case FilterLayoutEnum.OffThePanel:
					return false;
				case FilterLayoutEnum.Generic:
					return layout.SupportsCleanFiltersActionOnlyGeneric;
				case FilterLayoutEnum.Detailed:
					return layout.SupportsCleanFiltersActionOnlyDetailed;
				case FilterLayoutEnum.CombinedDetailedAndGeneric:
					return layout.SupportsCleanFiltersActionCombined;
				case FilterLayoutEnum.Columns:
					return layout.SupportsCleanFiltersActionOnlyOffSection;
				default:
					return false;
			}
		}

		public bool ShouldGenerateSearchButton()
		{
			// The button is left out only when HideSearchButton is set and the form also has
			// automatic refresh. With HideSearchButton set but no automatic refresh, it is still
			// generated.
			return ((FormDesignerPart)(this.FormDesignerPart)).GetSettingsProperties<WebPanelDesignerSettings>().HideSearchButton == false || (this.FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh() == false;
		}
		/// <summary>
		/// Only the Advantage generator can support generic filters. A null responsive layout
		/// passes a null key, and a layout not found in the cache gives false.
		/// </summary>
		private bool LayoutSupportsGenericFilters()
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Advantage)
			{
				var responsiveLayout = this.GetParent<BaseGridNode>().ResponsiveLayoutObject;
				var layout = LayoutObjectCache.GetLayoutObject(responsiveLayout != null ? responsiveLayout.EntityKey : null, this.Model);
				if (layout == null)
				{
					return false;
				}

				return layout.SupportsGenericFilters;

			}
			return false;
		}

		public bool LayoutSupportsCleanFiltersAction()
		{
			// True only for Advantage with a cached layout that lists at least one clean-action
			// control. A missing layout or key falls through to false.
			return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Advantage && (LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, this.Model)?.CleanActionControlList.Any() ?? false);
		}

		internal bool ShouldIncludeGenericFilter()
		{
			return (IncludeGenericFilter && LayoutSupportsGenericFilters());
		}
		/// <summary>
		/// Precedence is combined, then generic, then detailed, then columns, then off the panel.
		/// For example, with the generic filter included and only column filters present, the
		/// result is Generic.
		/// </summary>
		public FilterLayoutEnum GetFiltersLayout()
		{
			if (ShouldIncludeGenericFilter() && HasVisibleDetailedFilters())
				return FilterLayoutEnum.CombinedDetailedAndGeneric;
			if (ShouldIncludeGenericFilter())
				return FilterLayoutEnum.Generic;
			if (HasVisibleDetailedFilters())
				return FilterLayoutEnum.Detailed;
			if (ContainsColumnFilters())
				return FilterLayoutEnum.Columns;
			return FilterLayoutEnum.OffThePanel;
		}

		internal bool HasVisibleFilterVariables()
		{
			// Counts a variable when it is visible or when it is shown in a column, even if it is
			// not visible.
			return this.SelectElements<VariableNode>(".//Variable").Any(v => (v.Visible || v.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.DisplayInColumn));
		}

		internal bool HasVisibleDetailedFilters()
		{
			// Stricter than HasVisibleFilterVariables: the variable must be visible and must be
			// displayed in the command area.
			return this.SelectElements<VariableNode>(".//Variable").Any(v => (v.Visible && v.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.DisplayInCommandArea));
		}

		internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
		{
			return this.GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
		}

		#region IFiltersComponent Members
		Jalnora.Genexus.Common.Objects.Procedure IFiltersComponent.SummaryGenerator
		{
			get
			{
				// A null reference, or one that does not resolve to a Procedure, yields null.
				return this.SummaryGenerator?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Procedure;
			}
		}

		string IFiltersComponent.GenericFilterVariableName
		{
			get
			{
				return (this.Parent as BaseGridNode).GetVariableNameFromId("LanviRaGenericSearchField");
			}
		}

		bool IFiltersComponent.IncludeGenericFilter
		{
			get
			{
				return this.ShouldIncludeGenericFilter();
			}
		}

		IEnumerable<IFilterAttribute> IFiltersComponent.FilterAttributes
		{
			get
			{
				// Regular filters are all VariableNodes under this node except those nested inside
				// an AdvancedFilters node. The advanced ones are returned by the member below.
				return this.GetNodesByType<VariableNode>().Where(f => !f.IsInsideParentType<AdvancedFilters>());
			}
		}

		IEnumerable<IFilterAttribute> IFiltersComponent.AdvancedFilterAttributes
		{
			get
			{
				// Returns an empty sequence when there is no AdvancedFilters child. The count
				// below likewise falls back to zero.
				return this.GetChildByType<AdvancedFilters>()?.GetNodesByType<VariableNode>() ?? Enumerable.Empty<VariableNode>();
			}
		}

		int IFiltersComponent.OptionalAdvancedFilterAttributesCount
		{
			get
			{
				return this.GetChildByType<AdvancedFilters>()?.GetOptionalFilterCount() ?? 0;
			}
		}

		AttributeReferenceList IFiltersComponent.GenericFilterConditionAttributes
		{
			get
			{
				return this.GenericFilterConditionAttributes;
			}
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// This overload contributes no form variables. The search-collection variables are
			// supplied by the parameterless GetVariables.
			return Enumerable.Empty<FormVariable>();
		}

		/// <summary>
		/// An iterator, so the generic-filter check and the variable lookups run only when the
		/// result is enumerated.
		/// </summary>
		public IEnumerable<VariableDefinition> GetVariables()
		{
			if (ShouldIncludeGenericFilter())
				foreach (var enumeratedDomainVariable in Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes))
					yield return enumeratedDomainVariable;
			foreach (VariableNode v in this.SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.String))
				foreach (var enumeratedDomainVariable in Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes))
					yield return enumeratedDomainVariable;
		}

		/// <summary>
		/// Builds the list eagerly, from the same two sources as GetVariables, keeping only each
		/// variable's name without the ampersand.
		/// </summary>
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			List<VariableDefAttribute> list = new List<VariableDefAttribute>();
			if (ShouldIncludeGenericFilter())
				foreach (var enumeratedDomainVariable in Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes))
					list.Add(new VariableDefAttribute(enumeratedDomainVariable.NameNoAmp));
			foreach (var enumeratedDomainVariable in this.SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.String).SelectMany(v => Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
				list.Add(new VariableDefAttribute(enumeratedDomainVariable.NameNoAmp));
			return list;
		}

		public override int GetHelpPageId()
		{
			return 20000;
		}

		/// <summary>
		/// The explicit interface members forward to the internal column-filter methods, passing
		/// the column as an IGridItem.
		/// </summary>
		IEnumerable<IFilterAttribute> IFiltersComponent.GetColumnFiltersForColumn(IStandardGridDataColumn iGridItem)
		{
			return this.GetColumnFiltersForColumn(iGridItem as IGridItem);
		}

		string IFiltersComponent.GetContainsActiveFilterConditionForColumn(IStandardGridDataColumn iGridItem)
		{
			return this.GetContainsActiveFilterConditionForColumn(iGridItem as IGridItem);
		}
		#endregion
	}
}
