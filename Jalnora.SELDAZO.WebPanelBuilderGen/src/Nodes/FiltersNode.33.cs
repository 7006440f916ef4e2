/*
 * Defines the designer node for a grid's filter section and the markup and start-event code
 * generated from it. Its properties live in the node's property bag. GetDefaultValue and
 * IsVisibleProperty pick each property's default and visibility by property name. GetWebForm
 * builds classic table markup through GenerateFiltersWebForm, and GetAbstractWebForm builds the
 * responsive layout with the same search-button placement rules. Start-event code and layout
 * decisions walk the descendant Variable elements. GetFiltersLayout and
 * ShouldGenerateCleanFilterAction combine those variables' visibility and display-in values with
 * the capabilities of the parent grid's responsive layout object.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Classes;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Attributes;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each ControlDef declares a control id whose concrete name follows a pattern containing
	/// {InternalName}. GetAbstractWebForm and GenerateSearchButtonAbstractForm resolve
	/// MainFilterResponsiveTable, FilterContainerTable and SearchButtonControl through
	/// GetControlNameFromId.
	/// </summary>
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Dynamic, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDef("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Dynamic, "SearchButtonControl_{InternalName}", true)]
	[ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Dynamic, "FilterContainerTable_{InternalName}", true)]
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Design Get/Set Properties

		/// <summary>
		/// The allowed values are Left and Top. The default comes from the designer settings'
		/// FilterDescriptionLayout through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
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
		/// The default depends on the general FilterSummaryRender setting, as resolved in
		/// GetDefaultValue, so a model without the named procedure gets a null default.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
		[BaseDesignerNodeDefaultValueResolver("")]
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
			get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); }
			set { SetPropertyValue("SummaryEmptyStateMessage", value); }
		}

		/// <summary>
		/// Visible only when the layout object lists clean-action controls. Even when set,
		/// ShouldGenerateCleanFilterAction can still return false because of the generator or the
		/// layout.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("")]
		public bool IncludeCleanFiltersAction
		{
			get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
			set { SetPropertyValue("IncludeCleanFiltersAction", value); }
		}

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
		/// The default is built by GetConditionAttributesDefaultValue from the parent grid's
		/// eligible attributes and variables. The property is shown only while
		/// ShouldIncludeGenericFilter holds.
		/// </summary>
		[Category("Generic Filter")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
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

		/// <summary>
		/// The default condition is built from the current GenericFilterConditionAttributes value,
		/// so the attribute list must resolve before this condition does.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
		public ConditionType GenericFilterCondition
		{
			get
			{
				return GetPropertyValue<ConditionType>("GenericFilterCondition");
			}
			set
			{
				SetPropertyValue("GenericFilterCondition", value);
			}
		}

		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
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
		/// Uses a plain DefaultValue(true) attribute instead of a default resolver, which is why
		/// GetDefaultValue has no case for this property.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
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

		/// <summary>
		/// Shown only for the GeneXus generator. GetDefaultValue reports no default when the helper
		/// returns null.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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

		#endregion

		#region Design Methods
		/// <summary>
		/// Dispatches on the property name. Any property carrying a BaseDesignerNodeVisibleResolver
		/// needs a case here, because unknown names throw WebPanelDesignerException.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus);
				case "IncludeCleanFiltersAction":
					return LayoutSupportsCleanFiltersAction();
				case "GenericFilterInviteMessage":
				case "GenericFilterConditionAttributes":
				case "GenericFilterCondition":
				case "GenericFilterSaveState":
					return ShouldIncludeGenericFilter();
				case "IncludeGenericFilter":
					return LayoutSupportsGenericFilters();
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Returns true when the out value should be applied as the default. The designer settings
		/// are fetched once before the switch, and unknown property names throw.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			WebPanelDesignerSettings settings = (WebPanelDesignerSettings)((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			switch (propertyName)
			{
				case "ResponsiveSizes":
					// A null result makes the method return false, so no default is applied for
					// ResponsiveSizes.
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return value != null;
				case "GenericFilterCondition":
					// Reads GenericFilterConditionAttributes through its getter, so the condition
					// reflects whatever attribute list is current at this moment.
					value = ConditionsHelper.GetDefaultConditionForStringSearch(this.Model, this.Parent.GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
					return true;
				case "GenericFilterConditionAttributes":
					value = GetConditionAttributesDefaultValue();
					return true;
				case "GenericFilterInviteMessage":
					value = settings.GenericFilterInviteMessage;
					return true;
				case "DescriptionsLayout":
					value = settings.FilterDescriptionLayout;
					return true;
				case "SummaryGenerator":
					value = null;
					// When the general render setting is anything other than Text, the default
					// points at the SELDAZOGetTagCollectionForFilterValues procedure. It stays
					// null if that procedure does not exist in the model.
					if (Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(this.Model).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != FilterSummaryRender_Enum.Text)
					{
						var proc = Procedure.Get(this.Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues")) as Procedure;
						if (proc != null) {
							value = new KBObjectReference(proc);
						}
					}
					else
					{
						// With Text rendering, the designer settings' DefaultSummaryGenerator is
						// used instead.
						value = settings.DefaultSummaryGenerator;
					}
					return true;
				case "SummaryEmptyStateMessage":
					value = settings.SummaryEmptyStateMessage;
					return true;
				case "IncludeCleanFiltersAction":
					// This default comes from the general settings Instance, not from the designer
					// settings used by the other cases.
					value = Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Instance.GetPropertyValue<bool>("IncludeCleanFiltersAction");
					return true;
				case "IncludeGenericFilter":
					value = settings.IncludeGenericFilter;
					return true;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// A grid attribute qualifies only if it is visible and resolves to an Attribute in the
		/// given model. The type rules of the other overload then decide.
		/// </summary>
		public static bool AddAttributeToGenericFilter(IGridAttributeNode gridAttributeNode, KBModel model)
		{
			if (gridAttributeNode.Visible)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = gridAttributeNode.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
				if (att != null)
				{
					return AddAttributeToGenericFilter(att);
				}
			}

			return false;
		}

		/// <summary>
		/// Formula attributes never qualify. Only CHARACTER, VARCHAR, LONGVARCHAR and GUID types
		/// do, so a numeric or date attribute returns false.
		/// </summary>
		public static bool AddAttributeToGenericFilter(Jalnora.Genexus.Common.Objects.Attribute att)
		{
			// NOTE: We are editing here only the filters that we are showing by default.
			// The others filters has to be selected by the developer, regardless that are GridAttributes
			if (att.GetPropertyValue<bool>("idATTISFORMULA"))
			{
				return false;
			}

			return att.Type == Jalnora.Genexus.Common.eDBType.CHARACTER || att.Type == Jalnora.Genexus.Common.eDBType.VARCHAR
					|| att.Type == Jalnora.Genexus.Common.eDBType.LONGVARCHAR || att.Type == Jalnora.Genexus.Common.eDBType.GUID;
		}

		#region Default Value Resolvers
		/// <summary>
		/// Returns an empty list when the parent is not a BaseGridNode. Grid attributes are added
		/// first, then visible variables loaded from attributes, deduplicated by entity key. For
		/// example, a grid attribute and a visible variable based on that same character attribute
		/// produce a single entry.
		/// </summary>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList defaultValue = new AttributeReferenceList();

			BaseGridNode gridNode = this.Parent as BaseGridNode;
			if (gridNode != null)
			{
				foreach (IGridAttributeNode gridAtt in gridNode.GridAttributes.Where(att => AddAttributeToGenericFilter(att, gridNode.FormDesignerPart.Model)))
				{
					// Skips an attribute whose entity key is already in the list, so repeated grid
					// columns add it once.
					if (defaultValue.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
					{
						defaultValue.ReferencedAttributes.Add(gridAtt.Attribute);
					}
				}

				foreach (IGridVariableNode var in gridNode.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
				{
					// Variables whose BasedOn does not resolve to an Attribute yield null and are
					// skipped below.
					Jalnora.Genexus.Common.Objects.Attribute att = var.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

					// Only include if the attribute can be used on a generic filter
					if (att == null || !AddAttributeToGenericFilter(att))
					{
						continue;
					}

					// Compares the variable's BasedOn key with the keys already collected, so an
					// attribute added from a grid column is not added again here.
					if (!defaultValue.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
					{
						continue;
					}

					defaultValue.ReferencedAttributes.Add(new KBObjectReference(att));
				}
			}
			return defaultValue;
		}
		#endregion
		#endregion

		#region GetWebForms
		public string[][] GetRowsCells()
		{
			// Rows and cells are computed entirely by WebFormHelper for this node.
			return WebFormHelper.GetRowsCells(this);
		}
		/// <summary>
		/// Emits an outer section, a header section holding the Filters title text block, and a
		/// section holding FilterContainerTable. The attributes go in the first cell of that table.
		/// The final closing cell and row tags close whichever cell is open last, whether that is
		/// the attributes cell or the search-button cell.
		/// </summary>
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			WebPanelDesignerSettings settings = (WebPanelDesignerSettings)((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(WebForm.BeginTable(String.Empty, "FilterContainerTable")); // Content table for the whole filters
			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

			if (ShouldGenerateSearchButton())
			{
				string onClick = GenerateSearchButtonWebForm(eventName, settings);
				// Any SearchButtonLayout value other than Right puts the button in a new row below
				// the attributes.
				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append("</TD><TD class=\"SearchButtonCell\">");
					sb.Append(onClick); //Search button
				}
				else
				{
					sb.Append("</TD></TR>");
					sb.Append("<TR><TD class=\"SearchButtonCell\">");
					sb.Append(onClick); //Search button
				}
			}

			sb.Append("</TD></TR>");
			sb.Append(WebForm.EndTable()); //End Table structure

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		/// <summary>
		/// Settings arrive as object and are cast to WebPanelDesignerSettings on each use. Without
		/// an image, a Button is emitted with the Search caption. With an image, an Image is
		/// emitted, and the alt parameter is added only for a non-empty tooltip.
		/// </summary>
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			string onClick;
			Dictionary<string, object> parameters;

			if (((WebPanelDesignerSettings)settings).SearchButtonImage == null)
			{
				onClick = WebForm.Button(String.Empty, ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).Search, (string)eventName);
			}
			else
			{
				parameters = new Dictionary<string, object>();
				if (!String.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
				{
					parameters.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
				}

				onClick = WebForm.Image(String.Empty, ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(), (string)eventName, ((WebPanelDesignerSettings)settings).SearchButtonTooltip, parameters);
			}

			return onClick;
		}

		/// <summary>
		/// The search event name is taken from the parent grid's GridSearch id only when the grid
		/// generates grid search. Otherwise an empty event name is passed through to the button.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			BaseGridNode gridNode = this.Parent as BaseGridNode;

			if (gridNode.ShouldGenerateGridSearch())
			{
				GenerateFiltersWebForm(gridNode.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
			}
			else
			{
				GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Wraps each child's hidden form in one section. The foreach casts every child to
		/// VariableNode, so all children are expected to be variables.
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
		/// Builds a responsive table sized by the settings' SearchButtonResponsiveSizes, with one
		/// row whose first cell holds the attributes. Search-button placement follows the same
		/// Right-versus-new-row rule as the classic form.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings = (WebPanelDesignerSettings)((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			WebFormNode node = this.FormDesignerPart.RootElement as WebFormNode;
			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, (string)GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			var nonDeletableTable = (string)GetControlNameFromId("FilterContainerTable");
			node.NonDeletableTables.Add(nonDeletableTable); // This table should not be removed even if the filters only contains hidden stuff

			// The attributes are generated into the registered container table using this node's
			// ResponsiveSizes.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(nonDeletableTable, this.ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(WebLayoutHelper.EndTableCell());
			if (ShouldGenerateSearchButton())
			{
				string filtersAbstract = GenerateSearchButtonAbstractForm(settings);
				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(filtersAbstract);
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				else
				{
					// Closes the attributes row and opens a new one so the button sits below the
					// filters. The EndTableRow after the if block closes this second row.
					sb.Append(WebLayoutHelper.EndTableRow());
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(filtersAbstract);
					sb.Append(WebLayoutHelper.EndTableCell());
				}
			}
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			return sb.ToString();
		}
		/// <summary>
		/// Unlike the classic form, the event is always the parent grid's GridSearch event. For the
		/// image variant, the event travels in the eventGX parameter, title is always set, and alt
		/// only when the tooltip is non-empty.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string onClick;
			Dictionary<string, object> parameters;
			var eventForm = (this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");
			if (settings.SearchButtonImage == null)
			{
				onClick = WebLayoutHelper.Button((string)GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, eventForm);
			}
			else
			{
				parameters = new Dictionary<string, object>();
				parameters.Add("eventGX", eventForm);
				parameters.Add("title", settings.SearchButtonTooltip);
				if (!String.IsNullOrEmpty(settings.SearchButtonTooltip))
				{
					parameters.Add("alt", settings.SearchButtonTooltip);
				}

				onClick = WebLayoutHelper.Image((string)GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), parameters);
			}

			return onClick;
		}
		#endregion

		/// <summary>
		/// Runs before the saved state is loaded. Every element matched by .//Variable appends its
		/// own filter initialization code, in document order.
		/// </summary>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			var vars = SelectElements(".//Variable");
			foreach (VariableNode var in vars)
			{
				var.AppendFilterInitializationCode(sbStart);
			}
		}

		public bool ContainsFilter(VariableNode var)
		{
			return this.SelectElements(".//Variable").Contains(var);
		}

		/// <summary>
		/// The previous-value flag is computed once from the parent grid. Each variable then
		/// appends its multiple-filters start code, followed by the previous-value assignment when
		/// that flag is set.
		/// </summary>
		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			bool generatePreviousValueFilter = (this.GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters());
			var vars = SelectElements(".//Variable");
			foreach (VariableNode var in vars)
			{
				var.AppendMultipleFiltersStartCode(sbStart);
				if (generatePreviousValueFilter)
				{
					var.AppendPreviousValueFilterAssignment(sbStart);
				}
			}
		}

		/// <summary>
		/// Wraps each matching filter's active condition in parentheses and joins them with or. For
		/// example, filters with conditions A and B give (A) or (B), and no matching filters give
		/// an empty string.
		/// </summary>
		internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
		{
			return String.Join(" or ", GetColumnFiltersForColumn(item).Select(var => "(" + var.GetIsActiveFilterCondition() + ")"));
		}

		internal bool ContainsColumnFilters()
		{
			// True as soon as any VariableNode child has an effective display-in value of Column.
			return this.GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
		}

        /// <summary>
        /// The checks run in order: generator, property, global layout support, then the flag for
        /// the current filters layout. Global support short-circuits the per-layout flags.
        /// </summary>
        internal bool ShouldGenerateCleanFilterAction()
        {
			// Forms built with the LanviRa generator never get the clean-filters action,
			// whatever the property or layout says.
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.LanviRa)
			{
				return false;
			}

			if (!IncludeCleanFiltersAction)
            {
				return false;
            }

			BaseGridNode baseGridNode = this.GetParent<BaseGridNode>();
			// The layout object is looked up from the parent grid's ResponsiveLayoutObject key
			// through the cache.
			LayoutObject layoutObj = LayoutObjectCache.GetLayoutObject(baseGridNode.ResponsiveLayoutObject.EntityKey, this.Model);

			if (layoutObj.SupportsCleanFiltersActionGlobal)
			{
				return true;
			}

			// Each filters layout maps to its own layout-object flag. None, and any unmapped
			// value, yield false.
			switch (GetFiltersLayout())
			{
				case FilterLayoutEnum.None:
					return false;
				case FilterLayoutEnum.Combined:
					return layoutObj.SupportsCleanFiltersActionCombined;
				case FilterLayoutEnum.OnlyDetailed:
					return layoutObj.SupportsCleanFiltersActionOnlyDetailed;
				case FilterLayoutEnum.OnlyGeneric:
					return layoutObj.SupportsCleanFiltersActionOnlyGeneric;
				case FilterLayoutEnum.OnlyGenericOffSection:
					return layoutObj.SupportsCleanFiltersActionOnlyOffSection;
				default:
					return false;
			}
		}

		/// <summary>
		/// The button is omitted only when HideSearchButton is set and the form also has automatic
		/// refresh. If either condition is false, the button is generated.
		/// </summary>
		public bool ShouldGenerateSearchButton()
		{
			return !((WebPanelDesignerSettings)((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).HideSearchButton ||
				!(this.FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh();
		}

		/// <summary>
		/// Only the GeneXus generator can support generic filters. A missing responsive layout
		/// reference is passed as a null key, and a null layout object yields false.
		/// </summary>
		private bool LayoutSupportsGenericFilters()
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus)
			{
				{
					object obj = this.GetParent<BaseGridNode>().ResponsiveLayoutObject;
                    LayoutObject layoutObj = Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(obj == null ? null : ((KBObjectReference)obj).EntityKey, this.Model);
                    if (layoutObj == null)
					{
						return false;
					}
					else
					{
						return layoutObj.SupportsGenericFilters;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Support means the layout object exists and has at least one clean-action control. This
		/// result drives the visibility of IncludeCleanFiltersAction.
		/// </summary>
		public bool LayoutSupportsCleanFiltersAction()
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus)
			{
				BaseGridNode baseGridNode = this.GetParent<BaseGridNode>();
				LayoutObject layoutObj = LayoutObjectCache.GetLayoutObject(baseGridNode.ResponsiveLayoutObject == null ? null : baseGridNode.ResponsiveLayoutObject.EntityKey, this.Model);

				return layoutObj != null && layoutObj.CleanActionControlList.Any();
			}

			return false;
		}
		internal bool ShouldIncludeGenericFilter()
		{
			// The property alone is not enough: the layout must also support generic filters.
			return IncludeGenericFilter && LayoutSupportsGenericFilters();
		}
		internal bool HasVisibleFilterVariables()
		{
			// A variable counts if it is visible, or if it is displayed in a column even while not
			// visible.
			return this.SelectElements(".//Variable").Any(v => ((v as VariableNode).Visible || (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column));
		}

		/// <summary>
		/// Detailed filters combined with a generic filter give Combined, and detailed filters
		/// alone give OnlyDetailed. A generic filter alone gives OnlyGeneric, and column filters
		/// alone give OnlyGenericOffSection. For example, with no visible detailed filters, the
		/// generic filter off and one column filter, the result is OnlyGenericOffSection.
		/// </summary>
		public FilterLayoutEnum GetFiltersLayout()
		{
			if (this.HasVisibleDetailedFilters())
			{
				if (ShouldIncludeGenericFilter())
				{
					return FilterLayoutEnum.Combined;
				}
				else
				{
					return FilterLayoutEnum.OnlyDetailed;
				}
			}
			else if (ShouldIncludeGenericFilter())
			{
				return FilterLayoutEnum.OnlyGeneric;
			}
			else if (ContainsColumnFilters())
			{
				return FilterLayoutEnum.OnlyGenericOffSection;
			}

			return  FilterLayoutEnum.None;
		}

		internal bool HasVisibleDetailedFilters()
		{
			// Detailed means visible and not displayed in a column. Column filters are excluded
			// even when visible.
			return this.SelectElements(".//Variable").Any(v => (v as VariableNode).Visible && (v as VariableNode).GetEffectiveDisplayInValue() != FilterDisplayIn_Enum.Column);
		}

		/// <summary>
		/// Returns a deferred query, so IsFilterForColumn is evaluated each time the result is
		/// enumerated.
		/// </summary>
		internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
		{
			return from v in this.GetChildrenByType<VariableNode>()
				   where v.IsFilterForColumn(item)
				   select v;
		}

		public override int GetHelpPageId()
		{
			return 20000;
		}
	}
}
