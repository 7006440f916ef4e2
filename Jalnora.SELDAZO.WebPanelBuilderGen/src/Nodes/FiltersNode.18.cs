/*
 * Describes one filters section of a grid in a web panel designer and turns it into form markup,
 * event code and variable definitions for the grid's filter variables and its optional generic
 * text filter. The designer reads and defaults properties through IsVisibleProperty and
 * GetDefaultValue, which switch on the property name and throw for any name without a case.
 * GetWebForm and GetAbstractWebForm build markup for the two form generators, laying out filter
 * attributes and an optional search button beside or below them. Many decisions depend on the
 * parent BaseGridNode, its responsive layout object and the designer settings, so the node expects
 * to sit under a grid. The generic filter and multi-selection variables feed the same
 * string-search helpers in the code, variable and dynamic-variable methods, in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using System.ComponentModel;
using System.Drawing.Design;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Collections;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Timestamps;
using LanviRa.Utils;
using Artech.Genexus.Common.Helpers;
using System.Xml.Serialization;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Architecture.Common.Events;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The three ControlDef ids are resolved through GetControlNameFromId when the abstract form is
	/// built, with {InternalName} standing for the node's internal name so each filters node gets
	/// its own control names.
	/// </summary>
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "FilterContainerTable_{InternalName}", true)]
	[ControlDef("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "SearchButtonControl_{InternalName}", true)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells,
	IVariablesGenerator, IVariablesDefinitionGenerator, IDynamicVariablesGenerator, IFiltersComponent
	{
		/// <summary>
		/// Limited to Left or Top; the default comes from the designer settings'
		/// FilterDescriptionLayout through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		/// <summary>
		/// Only procedures can be chosen, and None is allowed; the default depends on the general
		/// setting for filter summary rendering, as traced in GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
		public KBObjectReference SummaryGenerator
		{
			get { return GetPropertyValue<KBObjectReference>(nameof(SummaryGenerator)); }
			set { SetPropertyValue(nameof(SummaryGenerator), value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string SummaryEmptyStateMessage
		{
			get { return GetPropertyValue<string>(nameof(SummaryEmptyStateMessage)); }
			set { SetPropertyValue(nameof(SummaryEmptyStateMessage), value); }
		}

		/// <summary>
		/// Shown only when the grid's layout has clean-action controls; the stored flag alone is
		/// not enough to emit the action, see ShouldGenerateCleanFilterAction.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool IncludeCleanFiltersAction
		{
			get { return GetPropertyValue<bool>(nameof(IncludeCleanFiltersAction)); }
			set { SetPropertyValue(nameof(IncludeCleanFiltersAction), value); }
		}

		[Category("Generic Filter")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("")]
		public bool IncludeGenericFilter
		{
			get { return GetPropertyValue<bool>(nameof(IncludeGenericFilter)); }
			set { SetPropertyValue(nameof(IncludeGenericFilter), value); }
		}

		/// <summary>
		/// Default is built from the parent grid's visible, string-searchable attributes and
		/// variables in GetConditionAttributesDefaultValue.
		/// </summary>
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
		[Category("Generic Filter")]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>(nameof(GenericFilterConditionAttributes)); }
			set { SetPropertyValue(nameof(GenericFilterConditionAttributes), value); }
		}

		[Category("Generic Filter")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
		[BaseDesignerNodeDefaultValueResolver(nameof(GenericFilterConditionAttributes))]
		public ConditionType GenericFilterCondition
		{
			// Read through the ConditionType helper from the raw attribute bag instead of
			// GetPropertyValue, while the setter stores it like any other property.
			get { return ConditionType.GetConditionTypePropertyValue(this.Attributes, nameof(GenericFilterCondition)); }
			set { SetPropertyValue(nameof(GenericFilterCondition), value); }
		}

		[Category("Generic Filter")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public string GenericFilterInviteMessage
		{
			get { return GetPropertyValue<string>(nameof(GenericFilterInviteMessage)); }
			set { SetPropertyValue(nameof(GenericFilterInviteMessage), value); }
		}

		/// <summary>
		/// Defaults through the standard DefaultValue attribute, so it has no case in
		/// GetDefaultValue, but it must keep its case in IsVisibleProperty.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
		[System.ComponentModel.DefaultValue(true)]
		public bool GenericFilterSaveState
		{
			get { return GetPropertyValue<bool>(nameof(GenericFilterSaveState)); }
			set { SetPropertyValue(nameof(GenericFilterSaveState), value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>(nameof(ResponsiveSizes)); }
			set { SetPropertyValue(nameof(ResponsiveSizes), value); }
		}

		/// <summary>
		/// Every property here that carries a visible resolver must have a case, because unknown
		/// names fall to the default branch and throw a designer exception naming the property and
		/// node path.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case (nameof(ResponsiveSizes)):
					// Responsive sizes apply only to the Default generator; the root element is
					// cast with as, so a root that is not a WebFormNode would fail on the member
					// access.
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default;
				case (nameof(IncludeGenericFilter)):
					return LayoutSupportsGenericFilters();
				case (nameof(GenericFilterConditionAttributes)):
				case (nameof(GenericFilterCondition)):
				case (nameof(GenericFilterInviteMessage)):
				case (nameof(GenericFilterSaveState)):
					// All generic-filter detail properties share one rule: visible only when the
					// flag is set and the layout supports generic filters.
					return ShouldIncludeGenericFilter();
				case (nameof(IncludeCleanFiltersAction)):
					return LayoutSupportsCleanFiltersAction();
				default: throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			};
		}

		/// <summary>
		/// Returns whether a default was produced in value; callers get false only for
		/// ResponsiveSizes when the helper yields null, every other known name returns true even if
		/// value stays null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			value = null;
			WebPanelDesignerSettings settings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			switch (propertyName)
			{
				case nameof(ResponsiveSizes):
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return value != null;
				case nameof(DescriptionsLayout):
					value = settings.FilterDescriptionLayout;
					return true;
				case nameof(SummaryEmptyStateMessage):
					value = settings.SummaryEmptyStateMessage;
					return true;
				case nameof(SummaryGenerator):
					// When the general setting is still its enum default, the designer settings'
					// default generator is used; otherwise a fixed procedure is looked up by name
					// in the model.
					if (K2BGeneralSettings.GetK2BGeneralSettings(this.Model).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") == default(FilterSummaryRender_Enum))
					{
						value = settings.DefaultSummaryGenerator;
						return true;
					}

					Procedure summaryGenerator = (Procedure)Procedure.Get(this.Model, new QualifiedName("K2BGetTagCollectionForFilterValues"));
					// If that procedure is missing, value stays null but the method still reports
					// a default, so the property ends up unset.
					if (summaryGenerator != null)
					{
						value = new KBObjectReference(summaryGenerator);
					}
					return true;
				case nameof(IncludeGenericFilter):
					value = settings.IncludeGenericFilter;
					return true;
				case nameof(GenericFilterInviteMessage):
					value = settings.GenericFilterInviteMessage;
					return true;
				case nameof(GenericFilterConditionAttributes):
					value = GetConditionAttributesDefaultValue();
					return true;
				case nameof(GenericFilterCondition):
					// The default condition is derived from the parent's generic search variable
					// name and the current condition attributes, so it follows changes to
					// GenericFilterConditionAttributes.
					value = Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetDefaultConditionForStringSearch(this.Model, ((BaseDesignerNode)this.Parent).GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
					return true;
				case nameof(IncludeCleanFiltersAction):
					// Read from the shared settings instance rather than the model-specific
					// settings used for SummaryGenerator.
					value = K2BGeneralSettings.Instance.GetPropertyValue<bool>(nameof(IncludeCleanFiltersAction));
					return true;
				default:
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

		}

		/// <summary>
		/// Hidden grid attributes and references that do not resolve to an attribute in the model
		/// are never offered to the generic filter.
		/// </summary>
		public static bool AddAttributeToGenericFilter(IGridAttributeNode gridAttributeNode, KBModel model)
		{
			if (!gridAttributeNode.Visible)
				return false;

			Jalnora.Genexus.Common.Objects.Attribute att = gridAttributeNode.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;

			if (att != null)
				return AddAttributeToGenericFilter(att);
			else
				return false;
		}

		/// <summary>
		/// Formula attributes are excluded first; of the rest, only VARCHAR, CHARACTER, BOOLEAN and
		/// DATE types qualify, so a numeric attribute returns false.
		/// </summary>
		public static bool AddAttributeToGenericFilter(Jalnora.Genexus.Common.Objects.Attribute att)
		{
			if (att.GetPropertyValue<bool>("idATTISFORMULA"))
				return false;

			if (att.Type == eDBType.VARCHAR || att.Type == eDBType.CHARACTER ||
				att.Type == eDBType.BOOLEAN || att.Type == eDBType.DATE)
				return true;

			return false;
		}

		/// <summary>
		/// Returns an empty list when the parent is not a grid; otherwise grid attributes come
		/// first, then visible variables loaded from attributes, each added once.
		/// </summary>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList defValue = new AttributeReferenceList();

			BaseGridNode gridNode = this.Parent as BaseGridNode;
			if (gridNode != null)
			{
				Func<IGridAttributeNode, bool> func =
					att => AddAttributeToGenericFilter(att, gridNode.FormDesignerPart.Model);

				foreach (IGridAttributeNode gridAtt in gridNode.GridAttributes.Where(func))
				{
					// Skips an attribute whose entity key is already listed, so an attribute that
					// appears twice in the grid is referenced once.
					if (defValue.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
						defValue.ReferencedAttributes.Add(gridAtt.Attribute);
				}

				foreach (IGridVariableNode var in gridNode.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
				{
					// Only variables based on a real attribute count; BasedOn resolving to
					// something else yields null and is skipped.
					Jalnora.Genexus.Common.Objects.Attribute att = var.BasedOn.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					if (att != null && AddAttributeToGenericFilter(att))
					{
						// Compares the variable's base object key against listed keys, so a
						// variable based on an attribute already taken from the grid columns is
						// not added again.
						if (defValue.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
						{
							defValue.ReferencedAttributes.Add(new KBObjectReference(att));
						}
					}
				}
			}

			return defValue;
		}

		public string[][] GetRowsCells() => WebFormHelper.GetRowsCells(this);

		/// <summary>
		/// Emits an outer section holding a header section with the Filters title and a second
		/// section with a one-cell table of filter attributes. With layout Right the button goes
		/// into a second cell of the same row; otherwise that row is closed and a new row opened
		/// for it. The trailing row close at the end closes whichever row is still open, so both
		/// branches must leave exactly one row open.
		/// </summary>
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

			WebPanelDesignerSettings settings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(WebForm.BeginTable(string.Empty, "FilterContainerTable"));

			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

			if (ShouldGenerateSearchButton())
			{
				string searchButton = GenerateSearchButtonWebForm(eventName, settings);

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
			sb.Append(WebForm.EndTable());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		/// <summary>
		/// Parameters arrive as object and are cast; settings must be a WebPanelDesignerSettings
		/// and eventName a string or null. An image button is built when an image is configured,
		/// with an alt entry only for a non-empty tooltip; otherwise a text button uses the Search
		/// caption.
		/// </summary>
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			string control;
			if (((WebPanelDesignerSettings)settings).SearchButtonImage != null)
			{
				Dictionary<string, object> parms = new Dictionary<string, object>();
				if (!String.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
					parms.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);

				control = Jalnora.Genexus.Common.Helpers.WebForm.Image("", ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(), (string)eventName,
					((WebPanelDesignerSettings)settings).SearchButtonTooltip, parms);
			}

			else
				control = Jalnora.Genexus.Common.Helpers.WebForm.Button("", ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).Search, (string)eventName);
			return control;
		}

		/// <summary>
		/// The parent is assumed to be a BaseGridNode. When grid search is not generated the search
		/// button, if shown, is built with an empty event name.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			BaseGridNode parentGrid = this.Parent as BaseGridNode;
			if (parentGrid.ShouldGenerateGridSearch())
			{
				string eventName = parentGrid.GetEventNameFromId("GridSearch");
				GenerateFiltersWebForm(eventName, ref sb, webFormPart);
			}
			else
			{
				GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Every child is cast to VariableNode by the foreach, so a child of any other type raises
		/// InvalidCastException here.
		/// </summary>
		internal string GetHiddenWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			foreach (VariableNode var in this.Children)
			{
				sb.Append(var.GetHiddenWebForm());
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			return sb.ToString();
		}

		/// <summary>
		/// Builds a responsive table sized by the search-button settings, with filter attributes in
		/// the first cell and the button beside or below them as in GenerateFiltersWebForm.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			var container = (this.FormDesignerPart.RootElement as WebFormNode);

			StringBuilder sb = new StringBuilder();

			sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, this.GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			string filterContainerTableName = this.GetControlNameFromId("FilterContainerTable");
			// Registering the container table name marks it as non-deletable on the root web form
			// node before its content is generated.
			container.NonDeletableTables.Add(filterContainerTableName);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(filterContainerTableName, ResponsiveSizes, this, ref sb, webFormPart);

			sb.Append(WebLayoutHelper.EndTableCell());

			if (ShouldGenerateSearchButton())
			{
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
		/// The event name always comes from the parent grid's GridSearch id here. For an image it
		/// is passed as the eventGX parameter, the title is always set, and alt is added only when
		/// the tooltip is non-empty.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string control;

			string eventName = (this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");

			if (settings.SearchButtonImage != null)
			{
				Dictionary<string, object> parms = new Dictionary<string, object>();
				parms.Add("eventGX", (object)eventName);
				parms.Add("title", settings.SearchButtonTooltip);
				if (!String.IsNullOrEmpty(settings.SearchButtonTooltip))
					parms.Add("alt", settings.SearchButtonTooltip);
				control = WebLayoutHelper.Image(this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), parms);
			}
			else
				control = WebLayoutHelper.Button(this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, eventName);

			return control;
		}

		/// <summary>
		/// Runs before saved state is loaded, so these initial values can be overwritten by the
		/// loaded state.
		/// </summary>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			foreach (VariableNode var in this.SelectElements<VariableNode>(".//Variable"))
			{
				var.AppendFilterInitializationCode(sbStart);
			}
		}

		public bool ContainsFilter(VariableNode var)
		{
			return this.SelectElements<VariableNode>(".//Variable").Contains(var);
		}

		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			// The previous-value flag is read once and applies both to the generic filter and to
			// each variable below.
			BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
			bool generatePreviousValueFilters = parentGrid.ShouldGeneratePreviousValueFilters();

			// The generic filter assignment is emitted once, ahead of any per-variable code.
			if (ShouldIncludeGenericFilter() && generatePreviousValueFilters)
			{
				parentGrid.AppendPreviousValueGenericFilterAssignment(sbStart);
			}
			foreach (VariableNode var in this.SelectElements<VariableNode>(".//Variable"))
			{
				// Multiple-filter start code is always emitted for each variable; the
				// previous-value assignment follows it only when the grid asks for it.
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
		/// Emits collection initialization for the generic search field first, then for each
		/// multi-selection variable, the same sources and order used by GetVariables and
		/// GetDynamicVariables.
		/// </summary>
		internal void AppendStringSearchDomainUpdateCode(StringBuilder sb)
		{
			if (ShouldIncludeGenericFilter())
			{
				Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, this.Model, this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes);
			}
			foreach (VariableNode v in this.SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.MultiSelection))
			{
				Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, this.Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes);
			}
		}

		/// <summary>
		/// Wraps each column filter's active condition in parentheses and joins them with " or ";
		/// two filters with conditions A and B give "(A) or (B)", and none give an empty string.
		/// </summary>
		internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
		{
			return string.Join(" or ", this.GetColumnFiltersForColumn(item).Select(var => "(" + var.GetIsActiveFilterCondition() + ")"));
		}

		internal bool ContainsColumnFilters()
		{
			// True if any child variable's effective display-in value is Column, regardless of its
			// Visible flag.
			return this.GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
		}

		/// <summary>
		/// ReactNative forms never get the action, and neither does a node with
		/// IncludeCleanFiltersAction off. Otherwise a layout with global support always allows it,
		/// and failing that the answer depends on the current filters layout; for example a
		/// Detailed layout returns SupportsCleanFiltersActionOnlyDetailed.
		/// </summary>
		internal bool ShouldGenerateCleanFilterAction()
		{
			if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.ReactNative)
			{
				return false;
			}
			else if (this.IncludeCleanFiltersAction)
			{
				// The cast assumes the cache returns a LayoutObject for the grid's layout key;
				// unlike the other layout checks, a null layout is not handled here.
				var layout = (LayoutObject)LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, Model);
				if (layout.SupportsCleanFiltersActionGlobal)
				{
					return true;
				}
				switch (GetFiltersLayout())
				{
					case FilterLayoutEnum.None:
						return false;
					case FilterLayoutEnum.Both:
						return layout.SupportsCleanFiltersActionCombined;
					case FilterLayoutEnum.Detailed:
						return layout.SupportsCleanFiltersActionOnlyDetailed;
					case FilterLayoutEnum.Simple:
						return layout.SupportsCleanFiltersActionOnlyGeneric;
					case FilterLayoutEnum.OffSection:
						return layout.SupportsCleanFiltersActionOnlyOffSection;
					default:
						return false;
				}
			}

			return false;
		}

		/// <summary>
		/// The button is hidden only when HideSearchButton is set and the form refreshes
		/// automatically; HideSearchButton true with no automatic refresh still gives true.
		/// </summary>
		public bool ShouldGenerateSearchButton()
		{
			return !((WebPanelDesignerSettings)((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).HideSearchButton || !((WebFormNode)(this.FormDesignerPart.RootElement)).HasAutomaticRefresh();
		}

		/// <summary>
		/// Only the Default generator can host generic filters, and a grid without a resolvable
		/// layout object gives false.
		/// </summary>
		private bool LayoutSupportsGenericFilters()
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default)
			{
				var layoutObjectKey = this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey;

				var layout = (LayoutObject)LayoutObjectCache.GetLayoutObject(layoutObjectKey, this.Model);
				if (layout == null)
					return false;

				return layout.SupportsGenericFilters;
			}
			return false;
		}

		public bool LayoutSupportsCleanFiltersAction()
		{
			// Needs the Default generator and a layout with at least one clean-action control; a
			// missing layout yields null, and the == true comparison turns that into false.
			return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default &&
				   ((LayoutObject)LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, this.Model))?.CleanActionControlList.Any() == true;
		}

		/// <summary>
		/// Both the user flag and layout support are required, so a stored true has no effect under
		/// an unsupported layout.
		/// </summary>
		internal bool ShouldIncludeGenericFilter()
		{
			return IncludeGenericFilter && LayoutSupportsGenericFilters();
		}

		/// <summary>
		/// Checked in precedence order: generic plus visible detailed filters gives Both, generic
		/// alone gives Simple, detailed alone gives Detailed, column-only filters give OffSection,
		/// else None.
		/// </summary>
		public FilterLayoutEnum GetFiltersLayout()
		{
			if (ShouldIncludeGenericFilter() && HasVisibleDetailedFilters())
			{
				return FilterLayoutEnum.Both;
			}

			if (ShouldIncludeGenericFilter())
			{
				return FilterLayoutEnum.Simple;
			}

			if (HasVisibleDetailedFilters())
			{
				return FilterLayoutEnum.Detailed;
			}

			if (ContainsColumnFilters())
			{
				return FilterLayoutEnum.OffSection;
			}

			return FilterLayoutEnum.None;
		}

		internal bool HasVisibleFilterVariables()
		{
			// A hidden variable still counts here when it is displayed in a column.
			return SelectElements<VariableNode>(".//Variable").Any(v => v.Visible || v.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
		}

		internal bool HasVisibleDetailedFilters()
		{
			// Counts only visible variables whose effective display-in value is Above, the ones
			// shown in the detailed filter area.
			return SelectElements<VariableNode>(".//Variable").Any(v => v.Visible && v.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Above);
		}

		internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
		{
			return GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
		}

		Jalnora.Genexus.Common.Objects.Procedure IFiltersComponent.SummaryGenerator => SummaryGenerator?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Procedure;

		string IFiltersComponent.GenericFilterVariableName => (this.Parent as BaseGridNode).GetVariableNameFromId("LanviRaGenericSearchField");

		bool IFiltersComponent.IncludeGenericFilter => ShouldIncludeGenericFilter();

		/// <summary>
		/// Variables nested under an AdvancedFilters node are left out here and reported by
		/// AdvancedFilterAttributes instead.
		/// </summary>
		IEnumerable<IFilterAttribute> IFiltersComponent.FilterAttributes => this.GetNodesByType<VariableNode>().Where(f => !f.IsInsideParentType<AdvancedFilters>());
		/// <summary>
		/// Without an AdvancedFilters child this yields an empty sequence, and the optional count
		/// below is 0.
		/// </summary>
		IEnumerable<IFilterAttribute> IFiltersComponent.AdvancedFilterAttributes => GetChildByType<AdvancedFilters>()?.GetNodesByType<VariableNode>() ?? Enumerable.Empty<VariableNode>();
		int IFiltersComponent.OptionalAdvancedFilterAttributesCount => GetChildByType<AdvancedFilters>()?.GetOptionalFilterCount() ?? 0;

		AttributeReferenceList IFiltersComponent.GenericFilterConditionAttributes => GenericFilterConditionAttributes;

		/// <summary>
		/// Contributes no form variables from the variables part; the filter variables come from
		/// GetVariables() and GetDynamicVariables.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			return Enumerable.Empty<FormVariable>();
		}

		/// <summary>
		/// Yields lazily, the generic search variables first and then those of each multi-selection
		/// variable, so the generic filter state is read when enumeration starts rather than when
		/// the method is called.
		/// </summary>
		public IEnumerable<VariableDefinition> GetVariables()
		{
			if (ShouldIncludeGenericFilter())
			{
				foreach (var field in Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes))
				{
					yield return field;
				}
			}
			foreach (var field in this.SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.MultiSelection).SelectMany(v => Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
			{
				yield return field;
			}
		}

		/// <summary>
		/// Built eagerly from the same sources as GetVariables(), keeping only each definition's
		/// NameNoAmp; the two methods must change together or names will not match.
		/// </summary>
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			List<VariableDefAttribute> dynVars = new List<VariableDefAttribute>();
			if (ShouldIncludeGenericFilter())
			{
				foreach (VariableDefinition varDef in Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes))
				{
					dynVars.Add(new VariableDefAttribute(varDef.NameNoAmp));
				}
			}
			foreach (VariableDefinition varDef in this.SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.MultiSelection).SelectMany(v => Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
			{
				dynVars.Add(new VariableDefAttribute(varDef.NameNoAmp));
			}
			return dynVars;
		}

		public override int GetHelpPageId()
		{
			return 20000;
		}

		/// <summary>
		/// The column is passed on with an as cast, so a column that is not an IGridItem reaches
		/// the helper as null.
		/// </summary>
		IEnumerable<IFilterAttribute> IFiltersComponent.GetColumnFiltersForColumn(IStandardGridDataColumn iGridItem)
		{
			return this.GetColumnFiltersForColumn(iGridItem as IGridItem);
		}

		string IFiltersComponent.GetContainsActiveFilterConditionForColumn(IStandardGridDataColumn iGridItem)
		{
			return this.GetContainsActiveFilterConditionForColumn(iGridItem as IGridItem);
		}
	}
}
