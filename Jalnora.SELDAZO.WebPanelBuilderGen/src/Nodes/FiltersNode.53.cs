/*
 * Models the filters section of a grid in a web panel designer and produces its output. It exposes
 * configurable properties whose visibility and defaults are resolved by property name in
 * IsVisibleProperty and GetDefaultValue. It renders the section two ways: as classic web form
 * markup built in a StringBuilder, and as an abstract responsive table. It also appends
 * start-event initialization code for its filter variables. Most methods assume the parent is a
 * BaseGridNode and the designer root is a WebFormNode. Layout capabilities come from
 * LayoutObjectCache, keyed by the parent grid's responsive layout object, and GetFiltersLayout
 * combines them with which filters are present.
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
using Artech.Genexus.Common.Helpers;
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
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Declares three table controls whose names follow a pattern containing {InternalName};
	/// GetAbstractWebForm and GenerateSearchButtonAbstractForm look them up by these ids through
	/// GetControlNameFromId.
	/// </summary>
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDef("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "SearchButtonControl_{InternalName}", true)]
	[ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "FilterContainerTable_{InternalName}", true)]
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		/// <summary>
		/// Only Left or Top are offered; GetDefaultValue takes the default from the designer
		/// settings' FilterDescriptionLayout.
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout { get { return GetPropertyValue<string>("DescriptionsLayout"); } set { SetPropertyValue("DescriptionsLayout", value); } }

		/// <summary>
		/// May be left empty; GetDefaultValue picks its default from the general
		/// FilterSummaryRender setting.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject=false)]
        public KBObjectReference SummaryGenerator { get { return GetPropertyValue<KBObjectReference>("SummaryGenerator"); } set { SetPropertyValue("SummaryGenerator", value); } }

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string SummaryEmptyStateMessage { get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); } set { SetPropertyValue("SummaryEmptyStateMessage", value); } }

		/// <summary>
		/// Shown only when LayoutSupportsCleanFiltersAction is true;
		/// ShouldGenerateCleanFilterAction reads it as one of its gates.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("")]
		public bool IncludeCleanFiltersAction { get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); } set { SetPropertyValue("IncludeCleanFiltersAction", value); } }

		/// <summary>
		/// Shown only for the AppWeb generator when the grid's layout object supports generic
		/// filters; the other Generic Filter properties are shown only when this is on and
		/// supported.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool IncludeGenericFilter { get { return GetPropertyValue<bool>("IncludeGenericFilter"); } set { SetPropertyValue("IncludeGenericFilter", value); } }

        /// <summary>
        /// The default is built by GetConditionAttributesDefaultValue from the visible,
        /// non-formula, text-like attributes of the parent grid.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition(NotNull = false)]
		[Category("Generic Filter")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject=false)]
		public AttributeReferenceList GenericFilterConditionAttributes { get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); } set { SetPropertyValue("GenericFilterConditionAttributes", value); } }

		/// <summary>
		/// The default is computed from the current GenericFilterConditionAttributes value and the
		/// parent's generic search field variable.
		/// </summary>
		[Category("Generic Filter")]
		[BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [NodePropertyDefinition]
        public ConditionType GenericFilterCondition { get { return GetPropertyValue<ConditionType>("GenericFilterCondition"); } set { SetPropertyValue("GenericFilterCondition", value); } }

		[BaseDesignerNodeDefaultValueResolver(null)]
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		public string GenericFilterInviteMessage { get { return GetPropertyValue<string>("GenericFilterInviteMessage"); } set { SetPropertyValue("GenericFilterInviteMessage", value); } }

		/// <summary>
		/// Uses a fixed DefaultValue of true rather than a resolver, so GetDefaultValue has no case
		/// for it.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool GenericFilterSaveState { get { return GetPropertyValue<bool>("GenericFilterSaveState"); } set { SetPropertyValue("GenericFilterSaveState", value); } }

		/// <summary>
		/// Shown only for the AppWeb generator; the default comes from WebFormHelper and may be
		/// absent.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes { get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); } set { SetPropertyValue("ResponsiveSizes", value); } }

		/// <summary>
		/// Answers visibility for each property marked with a visible resolver by switching on its
		/// name; names without a case throw rather than defaulting to visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "IncludeCleanFiltersAction":
					return LayoutSupportsCleanFiltersAction();
				case "GenericFilterInviteMessage":
				case "GenericFilterCondition":
				case "GenericFilterConditionAttributes":
				case "GenericFilterSaveState":
                    return ShouldIncludeGenericFilter();
                case "IncludeGenericFilter":
                    return LayoutSupportsGenericFilters();
                case "ResponsiveSizes":
                    // Casts the root element to WebFormNode; the property is visible only when the
                    // form generator is AppWeb.
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AppWeb;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}
		/// <summary>
		/// Returns true with value set when a default is resolved, and false only for
		/// ResponsiveSizes when the helper yields null; unknown names throw.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Starts at null so the out value stays null when a branch leaves it unset, such as
			// SummaryGenerator when the tag procedure does not exist.
			value = null;
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			switch (propertyName)
			{
				case "DescriptionsLayout":
					value = settings.FilterDescriptionLayout;
					return true;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    return value != null;
                case "IncludeGenericFilter":
					value = settings.IncludeGenericFilter;
					return true;
                case "GenericFilterConditionAttributes":
                    value = GetConditionAttributesDefaultValue();
					return true;
				case "GenericFilterCondition":
					// The parent resolves the generic search field's variable name by id; if the
					// result is not a string, the "as string" cast passes null to the condition
					// helper.
					object variableName = ((BaseDesignerNode)this.Parent).GetVariableNameFromId("LanviRaGenericSearchField");
					value = ConditionsHelper.GetDefaultConditionForStringSearch(Model, variableName as string, GenericFilterConditionAttributes);
					return true;
				case "GenericFilterInviteMessage":
					value = settings.GenericFilterInviteMessage;
					return true;
                case "SummaryEmptyStateMessage":
                    value = settings.SummaryEmptyStateMessage;
                    return true;
                case "SummaryGenerator":
					// When the render mode is anything other than Summary, the default points to
					// the K2BGetTagCollectionForFilterValues procedure if the model has it;
					// otherwise the default is null but still counts as resolved.
					if (K2BGeneralSettings.GetK2BGeneralSettings(Model).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != FilterSummaryRender_Enum.Summary)
					{
						Procedure tagsProcedure = Procedure.Get(Model, new QualifiedName("K2BGetTagCollectionForFilterValues"));
						if (tagsProcedure != null)
							value = new KBObjectReference(tagsProcedure);
					}
					else
					{
						value = settings.DefaultSummaryGenerator;
					}
					return true;
                case "IncludeCleanFiltersAction":
                    // Reads the shared K2BGeneralSettings.Instance, unlike the SummaryGenerator
                    // case, which looks the settings up for this Model.
                    value = K2BGeneralSettings.Instance.GetPropertyValue<bool>("IncludeCleanFiltersAction");
                    return true;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Collects first the visible grid attributes, then the visible grid variables loaded from
		/// an attribute, keeping those that are not formulas and have a searchable type. If the
		/// parent is not a BaseGridNode, the list is empty. For example, visible Name (VARCHAR) and
		/// Price (NUMERIC) attributes plus a visible variable based on Name yield a list holding
		/// only Name, once.
		/// </summary>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList conditionAttributes = new AttributeReferenceList();
			BaseGridNode grid = Parent as BaseGridNode;
			if (grid != null)
			{
				foreach (IGridAttributeNode gridAtt in grid.GridAttributes.Where(att => att.Visible))
				{
					Jalnora.Genexus.Common.Objects.Attribute attribute = gridAtt.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					// The All check on EntityKey keeps each attribute in the list at most once,
					// even if both a column and a variable refer to it.
					if (!attribute.GetPropertyValue<bool>("idATTISFORMULA") && IsSearchableType(attribute.Type)
						&& conditionAttributes.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
					{
						conditionAttributes.ReferencedAttributes.Add(gridAtt.Attribute);
					}
				}
				
				foreach(IGridVariableNode var in grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
				{
					// The variable's BasedOn object is resolved to an attribute and tested the
					// same way as grid attributes; its ObjKey is the key compared against existing
					// entries.
					Jalnora.Genexus.Common.Objects.Attribute att = var.BasedOn.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					if (!att.GetPropertyValue<bool>("idATTISFORMULA") && IsSearchableType(att.Type)
						&& conditionAttributes.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
					{
						conditionAttributes.ReferencedAttributes.Add(new KBObjectReference(att));
					}
				}
			}

			return conditionAttributes;
		}

		/// <summary>
		/// Only VARCHAR, LONGVARCHAR, GUID and CHARACTER count as searchable; numeric, date and
		/// other types are left out of the generic condition.
		/// </summary>
		private static bool IsSearchableType(eDBType type)
		{
			return type == eDBType.VARCHAR || type == eDBType.LONGVARCHAR || type == eDBType.GUID || type == eDBType.CHARACTER;
		}

		
		#region IGetRowsCells Members

		/// <summary>
		/// Delegates row and cell layout to WebFormHelper for this node.
		/// </summary>
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		#endregion IGetRowsCells Members


		/// <summary>
		/// Writes an outer section holding a header section with the title text block, then a
		/// section with FilterContainerTable. Its first cell holds the filter attributes; the
		/// search button goes either in a second cell of the same row or in a new row below.
		/// </summary>
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			// Begin table for filters container.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(WebForm.BeginTable(String.Empty, "FilterContainerTable"));
			// Opens the first row and cell; whichever button branch runs, the closing "</TD></TR>"
			// after the if closes the cell and row left open.
			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");
			
			if (ShouldGenerateSearchButton())
			{
				string searchButton = GenerateSearchButtonWebForm(eventName, settings);
				// Any layout value other than exactly "Right" places the button in its own row
				// below the filters.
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

			// Close table for filters container.
			sb.Append("</TD></TR>");
			sb.Append(WebForm.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		/// <summary>
		/// Parameters are typed object and cast: settings must be WebPanelDesignerSettings and
		/// eventName a string or null. Without an image it emits a button captioned with
		/// settings.Search; with an image it emits an image control, adding an alt attribute only
		/// for a non-empty tooltip.
		/// </summary>
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			string searchButton;
			Dictionary<string, object> properties;
			if (((WebPanelDesignerSettings)settings).SearchButtonImage == null)
			{
				searchButton = WebForm.Button(String.Empty, ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).Search, (string)eventName);
			}
			else
			{				
				properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
				{
					properties.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
				}
				searchButton = WebForm.Image(String.Empty, ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(), (string)eventName, ((WebPanelDesignerSettings)settings).SearchButtonTooltip, properties);				
			}

			return searchButton;
		}
		
		/// <summary>
		/// Assumes the parent is a BaseGridNode. The search button fires the grid's GridSearch
		/// event only when the grid generates grid search; otherwise an empty event name is passed.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			BaseGridNode grid = Parent as BaseGridNode;
			// If grid search is not included in the main web form this should not have effect.
			if (grid.ShouldGenerateGridSearch())
			{
				GenerateFiltersWebForm(grid.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
				return sb.ToString();
			}

			GenerateFiltersWebForm(String.Empty, ref sb, webFormPart);
			return sb.ToString();
		}

		/// <summary>
		/// Wraps the hidden markup of the direct variable children in one section; with no
		/// variables, only the empty section is returned.
		/// </summary>
		internal string GetHiddenWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			
			// Only direct children of type VariableNode contribute to the hidden form.
			foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
				sb.Append(var.GetHiddenWebForm());
							
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			
			return sb.ToString();
		}

		/// <summary>
		/// Builds a responsive table sized by settings.SearchButtonResponsiveSizes, with a first
		/// cell holding the FilterContainerTable of responsive attributes. The search button is
		/// placed with the same Right-or-below rule as GenerateFiltersWebForm.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			WebFormNode root = FormDesignerPart.RootElement as WebFormNode;
			StringBuilder sb = new StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

			string controlName = GetControlNameFromId("FilterContainerTable");
			// The inner filter table's name is recorded in the root's NonDeletableTables list
			// before its content is generated.
			root.NonDeletableTables.Add(controlName);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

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
			// Closes whichever row is still open: the first row for the Right layout or when there
			// is no button, otherwise the button's own row.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());

			return sb.ToString();
		}		
		
		/// <summary>
		/// Always uses the grid's GridSearch event, unlike GetWebForm, which falls back to an empty
		/// event. In the image variant, the event goes through the eventGX property and a title is
		/// always added, while alt is added only for a non-empty tooltip.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string eventName = (Parent as BaseGridNode).GetEventNameFromId("GridSearch");
			string searchButton;			
			Dictionary<string, object> properties;

			if (settings.SearchButtonImage == null)
			{
				searchButton = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, eventName);
			}
			else
			{
				properties = new Dictionary<string, object>();
				properties.Add("eventGX", (object)eventName);
				properties.Add("title", settings.SearchButtonTooltip);
				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
				{	
					properties.Add("alt", settings.SearchButtonTooltip);
				}
				searchButton = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), properties);
			}
			return searchButton;			
		}

		#region Append Code
		/// <summary>
		/// Advanced filter initialization is appended before any variable's code. ".//Variable"
		/// selects descendant variables, not only direct children.
		/// </summary>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			AdvancedFilters advFilters = base.GetChildByType<AdvancedFilters>();
			if (advFilters != null)
				advFilters.AppendBeforeFilterValueChangeInitializationCode(sbStart);

			foreach (VariableNode filter in this.SelectElements(".//Variable"))
			{
				filter.AppendFilterInitializationCode(sbStart);
			}
		}

		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			AdvancedFilters advFilters = base.GetChildByType<AdvancedFilters>();
			if (advFilters != null)
				advFilters.AppendAfterFilterValueChangeInitializationCode(sbStart);

			// Computed once from the parent grid so every variable in the loop uses the same
			// decision.
			bool generatePreviousFilters = (this.GetParent<BaseGridNode>()).ShouldGeneratePreviousValueFilters();

			foreach (VariableNode filter in this.SelectElements(".//Variable"))
			{
				filter.AppendMultipleFiltersStartCode(sbStart); 

				if (generatePreviousFilters)
					filter.AppendPreviousValueFilterAssignment(sbStart);
			}
		}
		#endregion Append Code

		/// <summary>
		/// Wraps each matching column filter's active condition in parentheses and joins them with
		/// " or "; conditions A and B give "(A) or (B)", and no matching filters give an empty
		/// string.
		/// </summary>
		internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
		{
			return string.Join(" or ", GetColumnFiltersForColumn(item).Select(var => "(" + var.GetIsActiveFilterCondition() + ")"));
		}

		/// <summary>
		/// Checks direct VariableNode children only and stops at the first one whose effective
		/// display target is Column.
		/// </summary>
		internal bool ContainsColumnFilters()
		{
			bool result = false;
			foreach (VariableNode variable in base.GetChildrenByType<VariableNode>())
			{
				if (variable.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column)
				{
					result = true;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Gates run in order: the AppWebNative generator or the property being off returns false;
		/// a missing layout object returns false; global layout support returns true; otherwise the
		/// layout's flag for the current filters layout decides.
		/// </summary>
		internal bool ShouldGenerateCleanFilterAction()
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AppWebNative)
				return false;
			if (!IncludeCleanFiltersAction)
				return false;

			// When the grid has no responsive layout object, the ?. passes a null key; a null
			// layout from the cache turns the action off.
			LayoutObject layout = LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, Model);
			if (layout == null)
				return false;
			if (layout.SupportsCleanFiltersActionGlobal)
				return true;

			switch (GetFiltersLayout())
			{
				case FilterLayoutEnum.None:
					return false;

				case FilterLayoutEnum.Generic:
                    return layout.SupportsCleanFiltersActionOnlyGeneric;

				case FilterLayoutEnum.GenericAndValueRanges:
                    return layout.SupportsCleanFiltersActionCombined;

				case FilterLayoutEnum.ValueRanges:
                    return layout.SupportsCleanFiltersActionOnlyDetailed;

				case FilterLayoutEnum.OffSection:
					return layout.SupportsCleanFiltersActionOnlyOffSection;
				
				default:
					return false;
			}
		}

		/// <summary>
		/// The button is left out only when settings hide it and the root has automatic refresh;
		/// with HideSearchButton true and no automatic refresh, it is still generated.
		/// </summary>
		public bool ShouldGenerateSearchButton()
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			WebFormNode root = FormDesignerPart.RootElement as WebFormNode;
			return !settings.HideSearchButton || !root.HasAutomaticRefresh();
		}

		/// <summary>
		/// Generic filters require the AppWeb generator and a layout object that reports support; a
		/// missing layout gives false.
		/// </summary>
		private bool LayoutSupportsGenericFilters()
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AppWeb)
				return false;

			LayoutObject layout = LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, Model);
			if (layout != null)
				return layout.SupportsGenericFilters;
			else
				return false;			
		}

        /// <summary>
        /// The layout object must also list at least one clean action control; comparing to true
        /// turns a null result into false.
        /// </summary>
        public bool LayoutSupportsCleanFiltersAction()
        {
            // As in LayoutSupportsGenericFilters, a missing layout object or layout yields false.
            return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AppWeb && LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, Model)?.CleanActionControlList.Any() == true;
        }

        /// <summary>
        /// Requires both the user-facing property and layout support, so a stale true value has no
        /// effect on an unsupported layout.
        /// </summary>
        internal bool ShouldIncludeGenericFilter()
        {
            return IncludeGenericFilter && LayoutSupportsGenericFilters();
        }

        /// <summary>
        /// With a generic filter, the result is GenericAndValueRanges if visible where-section
        /// filters exist, else Generic. Without one, it is ValueRanges, then OffSection if only
        /// column filters exist, else None. Detailed filters are searched among descendants, while
        /// column filters are checked on direct children only.
        /// </summary>
        public FilterLayoutEnum GetFiltersLayout()
		{
			if (ShouldIncludeGenericFilter())
			{
				if (HasVisibleDetailedFilters())
					return FilterLayoutEnum.GenericAndValueRanges;
				else
					return FilterLayoutEnum.Generic;
			}
			else
			{
				if (HasVisibleDetailedFilters())
					return FilterLayoutEnum.ValueRanges;
				else if (ContainsColumnFilters())
					return FilterLayoutEnum.OffSection;
				else
					return FilterLayoutEnum.None;
			}
		}

		internal bool HasVisibleFilterVariables()
		{
			// True if any descendant variable is visible, or is shown in a grid column even when
			// not visible.
			return this.SelectElements(".//Variable").Any(v => ((v as VariableNode) != null && (v as VariableNode).Visible) || ((v as VariableNode)?.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column));
		}
		internal bool HasVisibleDetailedFilters()
		{
			// Counts only descendant variables that are both visible and shown in the where
			// section.
			return this.SelectElements(".//Variable").Any(v => ((v as VariableNode) != null && (v as VariableNode).Visible) && ((v as VariableNode)?.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.WhereSection));
		}

		internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
		{
			// Checks only direct VariableNode children, and asks each variable whether it filters
			// the given grid item.
			return this.GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
		}

		#region IDesignerNode Members

		public override int GetHelpPageId()
		{
			// Returns a fixed help page id for this node type.
			return 20000;
		}

		#endregion
	}
}
