/*
 * Represents the filters area of a grid in a web panel design and turns it into generated markup,
 * event code and variable declarations. The node expects a BaseGridNode as its parent, which
 * supplies the generic search variable name, the GridSearch event name and the responsive layout
 * object. Property defaults and visibility are resolved from the designer settings, the general
 * settings and the chosen layout. The form is built either as a classic HTML table (GetWebForm) or
 * as a responsive table (GetAbstractWebForm). Start and Refresh event code and the extra
 * string-search variables come from the descendant Variable nodes and the generic filter, always
 * in the same order.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared by these three ControlDef attributes are the ones later passed to
	/// GetControlNameFromId when building the responsive form and its search button.
	/// </summary>
	[ControlDef("SearchButtonControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.AlwaysVisible, "SearchButtonControl_{InternalName}", true)]
	[ControlDef("FilterContainerTable", ControlType_Enum.WebControl, ControlVisibilityType_Enum.AlwaysVisible, "FilterContainerTable_{InternalName}", true)]
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.WebControl, ControlVisibilityType_Enum.AlwaysVisible, "MainFilterResponsiveTable_{InternalName}", true)]
	[NodeDefinition("Filters", false, @"LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells, IVariablesGenerator, IVariablesDefinitionGenerator, IDynamicVariablesGenerator, IFiltersComponent
	{
		#region IFiltersComponent properties

		/// <summary>
		/// Resolves the stored reference in the node's model; the result is null when no generator
		/// is set or the referenced object is not a Procedure.
		/// </summary>
		Procedure IFiltersComponent.SummaryGenerator
		{
			get { return SummaryGenerator?.GetKBObject(this.Model) as Procedure; }
		}

		string IFiltersComponent.GenericFilterVariableName
		{
			// The parent grid owns the generic search variable, so every method here asks it for
			// the same name; a parent that is not a BaseGridNode makes this dereference fail.
			get { return (Parent as BaseGridNode).GetVariableNameFromId("LanviRaGenericSearchField"); }
		}

		bool IFiltersComponent.IncludeGenericFilter
		{
			get { return ShouldIncludeGenericFilter(); }
		}

		IEnumerable<IFilterAttribute> IFiltersComponent.FilterAttributes
		{
			// Takes every descendant VariableNode except those nested under AdvancedFilters, so
			// this set and AdvancedFilterAttributes never share a node.
			get { return this.GetNodesByType<VariableNode>().Where(f => !f.IsInsideParentType<AdvancedFilters>()); }
		}

		IEnumerable<IFilterAttribute> IFiltersComponent.AdvancedFilterAttributes
		{
			get
			{
				var advancedFilters = this.GetChildByType<AdvancedFilters>();
				// With no AdvancedFilters child the result is an empty sequence rather than null.
				return advancedFilters?.GetNodesByType<VariableNode>() ?? Enumerable.Empty<VariableNode>();
			}
		}

		int IFiltersComponent.OptionalAdvancedFilterAttributesCount
		{
			get
			{
				var advancedFilters = this.GetChildByType<AdvancedFilters>();
				// Counts nothing, and so gives 0, when there is no AdvancedFilters child.
				return advancedFilters?.GetOptionalFilterCount() ?? 0;
			}
		}

		AttributeReferenceList IFiltersComponent.GenericFilterConditionAttributes => GenericFilterConditionAttributes;

		#endregion
		#region IWebFormGenerator Members

		/// <summary>
		/// Tells the property grid whether a property is shown; the generic filter sub-properties
		/// follow ShouldIncludeGenericFilter, so they hide when either the flag is off or the
		/// layout cannot show generic filters.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Light;
				case "IncludeCleanFiltersAction":
					return LayoutSupportsCleanFiltersAction();
				case "IncludeGenericFilter":
					return LayoutSupportsGenericFilters();
				case "GenericFilterCondition":
				case "GenericFilterInviteMessage":
				case "GenericFilterConditionAttributes":
				case "GenericFilterSaveState":
					return ShouldIncludeGenericFilter();
			}
			// Any property name not listed above is reported as an error naming the property and
			// this node's path.
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Supplies defaults for the node's properties; it returns true when a value was supplied,
		/// false only for ResponsiveSizes when the helper has no value, and throws for names it
		/// does not handle.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			var settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			switch (propertyName)
			{
				case "DescriptionsLayout":
					value = settings.FilterDescriptionLayout;
					break;
				case "SummaryGenerator":
					// When the general setting renders filter summaries by property, the default
					// is a reference to the procedure named
					// SELDAZOGetTagCollectionForFilterValues; if that procedure is not found,
					// value stays null and the designer setting is not consulted.
					if (((PropertiesObject)Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(Model)).GetPropertyValue<Jalnora.SELDAZO.Common.FilterSummaryRender_Enum>("FilterSummaryRender") == Jalnora.SELDAZO.Common.FilterSummaryRender_Enum.Property)
					{
						var proc = (Procedure)Procedure.Get(Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
						if (proc != null)
							value = new KBObjectReference(proc);
						break;
					}
					value = settings.DefaultSummaryGenerator;
					break;
				case "SummaryEmptyStateMessage":
					value = settings.SummaryEmptyStateMessage;
					break;
				case "IncludeGenericFilter":
					value = settings.IncludeGenericFilter;
					break;
				case "GenericFilterConditionAttributes":
					value = GetConditionAttributesDefaultValue();
					break;
				case "GenericFilterCondition":
					// The default condition is derived from the generic search variable name and
					// the current GenericFilterConditionAttributes, which is why that property
					// drives this one's default resolver.
					value = Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetDefaultConditionForStringSearch(this.Model, ((BaseDesignerNode)Parent).GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
					break;
				case "GenericFilterInviteMessage":
					value = settings.GenericFilterInviteMessage;
					break;
				case "IncludeCleanFiltersAction":
					// Reads the flag from the shared general settings instance, not from the
					// per-model settings used for SummaryGenerator.
					value = ((PropertiesObject)Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Instance).GetPropertyValue<bool>("IncludeCleanFiltersAction");
					break;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return value != null;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
			return true;
		}

		/// <summary>
		/// A grid attribute qualifies only if it is visible and its reference resolves to an
		/// Attribute in the given model; any other case gives false.
		/// </summary>
		public static bool AddAttributeToGenericFilter(IGridAttributeNode gridAttributeNode, KBModel model)
		{
			if (gridAttributeNode.Visible)
			{
				KBObjectReference attRef = gridAttributeNode.Attribute;
				Attribute att = attRef.GetKBObject(model) as Attribute;
				if (att != null)
				{
					return AddAttributeToGenericFilter(att);
				}
			}
			return false;
		}

		/// <summary>
		/// Only non-formula attributes of character types (CHARACTER, VARCHAR, LONGVARCHAR, NCHAR)
		/// can be searched as text; for example a VARCHAR that is not a formula gives true, a
		/// numeric attribute gives false.
		/// </summary>
		public static bool AddAttributeToGenericFilter(Attribute att)
		{
			return (!att.GetPropertyValue<bool>("idATTISFORMULA") &&
					(att.Type == eDBType.CHARACTER ||
					 att.Type == eDBType.VARCHAR ||
					 att.Type == eDBType.LONGVARCHAR ||
					 att.Type == eDBType.NCHAR));
		}

		/// <summary>
		/// Builds the default generic filter attribute list from the parent grid: qualifying grid
		/// attributes first, then visible variables loaded from qualifying attributes, each entity
		/// key added once; a parent that is not a grid gives an empty list.
		/// </summary>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList attRefs = new AttributeReferenceList();
			if (Parent is BaseGridNode)
			{
				var grid = Parent as BaseGridNode;
				foreach (var gridAtt in grid.GridAttributes.Where(att => AddAttributeToGenericFilter(att, grid.FormDesignerPart.Model)))
				{
					// An attribute shown in two grid columns is added only once.
					if (attRefs.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
					{
						attRefs.ReferencedAttributes.Add(gridAtt.Attribute);
					}
				}

				// A variable based on an attribute already in the list is skipped, because its
				// BasedOn key matches the existing entity key.
				foreach (var gridVariableNode in grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
				{
					var att = gridVariableNode.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Attribute;
					if (AddAttributeToGenericFilter(att) &&
						attRefs.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridVariableNode.BasedOn.ObjKey))
						attRefs.ReferencedAttributes.Add(new KBObjectReference(att));
				}
			}
			return attRefs;
		}


		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Generates the filters web form for the filters node
		/// </summary>
		/// <param name="eventName">The event assigned to the search button.</param>
		/// <param name="sb">The stringbuilder container of the entire web form. We'll write our part in here.</param>
		/// <param name="webFormPart">The web form container of this node, so we can inspect the variables in the page.</param>
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			// Writes an outer section, a header section holding the title text block, and a body
			// section holding FilterContainerTable with the filter attributes in its first cell.
			var settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "FilterContainerTable"));
			// The first row and cell stay open so that the attributes, and possibly the search
			// button, can be written into them.
			sb.Append("<TR><TD>");

			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

			if (ShouldGenerateSearchButton())
			{
				string searchButtonCode = GenerateSearchButtonWebForm(eventName, settings);

				// "Right" puts the button in a second cell of the same row; any other layout
				// closes the row and opens a new one so the button sits below the filters.
				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append("</TD><TD class=\"SearchButtonCell\">");
					sb.Append(searchButtonCode);
				}
				else
				{
					sb.Append("</TD></TR>");
					sb.Append("<TR><TD class=\"SearchButtonCell\">");
					sb.Append(searchButtonCode);
				}
			}
			// Closes whichever row is open at this point, so it must stay outside the search
			// button branch.
			sb.Append("</TD></TR>");
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		/// <summary>
		/// Ontains the search button's code, mostly depending on whether it's an image or a text button.
		/// Sadly, the image buttons support the alt, but not the title attribute, because otherwise it would have sufficed to build a gx button in GxNet, as we'll do in text buttons.
		/// </summary>
		/// <param name="eventName">The name of the event to execute after the user presses the button</param>
		/// <param name="settings">Web panel settings as configured in the user's model</param>
		/// <returns>The code of the search button.</returns>
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			// Both parameters are cast, to WebPanelDesignerSettings and string, so callers must
			// pass those types.
			string searchButtonCode;
			// An image button is used whenever an image is configured; the tooltip becomes an alt
			// attribute only when it is not empty.
			if (((WebPanelDesignerSettings)settings).SearchButtonImage != null)
			{
				Dictionary<string, object> attributes = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
				{
					attributes.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
				}
				searchButtonCode = Jalnora.Genexus.Common.Helpers.WebForm.Image("", ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(), (string)eventName, ((WebPanelDesignerSettings)settings).SearchButtonTooltip, attributes);
			}
			else
			{
				// Without an image, a text button labelled with the Search setting is produced.
				searchButtonCode = Jalnora.Genexus.Common.Helpers.WebForm.Button("", ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).Search, (string)eventName);
			}
			return searchButtonCode;
		}

		/// <summary>
		/// When the parent grid does not generate grid search, the form is built with an empty
		/// event name; otherwise the button raises the grid's GridSearch event.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			BaseGridNode buttonContainerNode = Parent as BaseGridNode;
			if (!buttonContainerNode.ShouldGenerateGridSearch())
			{
				GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
				return sb.ToString();
			}
			GenerateFiltersWebForm(buttonContainerNode.GetEventNameFromId("GridSearch"), ref sb, webFormPart);

			return sb.ToString();
		}

		/// <summary>
		/// Emits each child's hidden markup inside one section; only direct VariableNode children
		/// are handled.
		/// </summary>
		internal string GetHiddenWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
			{
				sb.Append(var.GetHiddenWebForm());
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			return sb.ToString();
		}
		#endregion

		#region IAbstractWebFormGenerator
		/// <summary>
		/// Builds the responsive form as an outer table named from MainFilterResponsiveTable and
		/// sized by the settings' search button sizes, with an inner table named from
		/// FilterContainerTable and sized by this node's ResponsiveSizes.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			var settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			string searchButtonCode = "";

			WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
			StringBuilder sb = new StringBuilder();

			sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, this.GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			string filterContainerTableName = this.GetControlNameFromId("FilterContainerTable");
			// Each call registers the inner table name in the root form's list of tables that
			// cannot be deleted.
			webFormNode.NonDeletableTables.Add(filterContainerTableName);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(filterContainerTableName, ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(WebLayoutHelper.EndTableCell());

			// Button placement follows the same rule as the classic form: "Right" adds a cell to
			// the current row, anything else starts a new row; the EndTableRow below closes
			// whichever row is open.
			if (ShouldGenerateSearchButton())
			{
				searchButtonCode = GenerateSearchButtonAbstractForm(settings);
				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(searchButtonCode);
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				else
				{
					sb.Append(WebLayoutHelper.EndTableRow());
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(searchButtonCode);
					sb.Append(WebLayoutHelper.EndTableCell());
				}
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());

			return sb.ToString();
		}

		/// <summary>
		/// Takes the GridSearch event name from the parent grid without checking
		/// ShouldGenerateGridSearch, whereas GetWebForm passes an empty name in that case.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string searchButtonCode;

			string eventName = (Parent as BaseGridNode).GetEventNameFromId("GridSearch");

			// The image always carries eventGX and title, title possibly empty; alt is added only
			// for a non-empty tooltip.
			if (settings.SearchButtonImage != null)
			{
				//Attributes for Image
				Dictionary<string, object> attributes = new Dictionary<string, object>
				{
					{"eventGX", eventName},
					{"title", settings.SearchButtonTooltip}
				};

				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
				{
					attributes.Add("alt", settings.SearchButtonTooltip);
				}
				searchButtonCode = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(
					this.GetControlNameFromId("SearchButtonControl"),
					settings.SearchButtonClass.ToString(),
					settings.SearchButtonImage.ToString(), attributes);
			}
			else
			{
				searchButtonCode = WebLayoutHelper.Button(
					this.GetControlNameFromId("SearchButtonControl"),
					settings.SearchButtonClass.ToString(),
					settings.Search,
					eventName);
			}
			return searchButtonCode;
		}
		#endregion

		/// <summary>
		/// Visits every descendant Variable node, advanced filters included, in document order, and
		/// lets each append its own initialization code.
		/// </summary>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			foreach (var v in SelectElements(".//Variable"))
				((VariableNode)v).AppendFilterInitializationCode(sbStart);
		}

		public bool ContainsFilter(VariableNode var)
		{
			// Membership is checked among all descendant Variable nodes, so a filter under
			// AdvancedFilters also counts.
			return SelectElements(".//Variable").Contains(var);
		}

		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			// The grid's persistence check is made once; for each variable the multiple-filter
			// start code comes first and the previous-value assignment follows only when the grid
			// generates previous value filters.
			bool isBaseGridPersistent = GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();
			foreach (var variableNode in SelectElements(".//Variable"))
			{
				VariableNode v = (VariableNode)variableNode;
				v.AppendMultipleFiltersStartCode(sbStart);

				if (isBaseGridPersistent)
					v.AppendPreviousValueFilterAssignment(sbStart);
			}
		}


		/// <summary>
		/// Refresh initialization currently consists only of the string-search domain update.
		/// </summary>
		internal void AppendGridRefreshEventInitializationCode(StringBuilder sb)
		{
			AppendStringSearchDomainUpdateCode(sb);
		}

		internal void AppendStringSearchDomainUpdateCode(StringBuilder sb)
		{
			// The generic filter's collection code comes first, then one block per StringSearch
			// variable, the same order GetVariables uses.
			if (ShouldIncludeGenericFilter())
			{
				Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, this.Model,
						   GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"),
						   GenericFilterConditionAttributes);
			}
			foreach (VariableNode v in SelectElements<VariableNode>(".//Variable").Where(v => v.Type == Jalnora.SELDAZO.Common.FilterType.StringSearch))
			{
				Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, this.Model,
					v.GetVariableNameFromId("Variable"),
					v.ConditionAttributes);
			}
		}

		internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
		{
			// Wraps each column filter's active condition in parentheses and joins them with " or
			// "; filters with conditions A and B give "(A) or (B)", and no filters give an empty
			// string.
			return string.Join(" or ", GetColumnFiltersForColumn(item).Select(var => "(" + var.GetIsActiveFilterCondition() + ")"));
		}

		internal bool ContainsColumnFilters()
		{
			// Looks only at direct VariableNode children for a Column display setting.
			return GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == Jalnora.SELDAZO.Common.FilterDisplayIn_Enum.Column);
		}

		/// <summary>
		/// Returns false for the Responsive generator or when the property is off; otherwise global
		/// layout support wins, and failing that the layout flag matching GetFiltersLayout decides,
		/// e.g. a generic-only layout uses SupportsCleanFiltersActionOnlyGeneric.
		/// </summary>
		internal bool ShouldGenerateCleanFilterAction()
		{
			LayoutObject layout;

			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
				return false;
			if (!IncludeCleanFiltersAction)
				return false;

			// The layout is looked up through the parent grid's responsive layout object key.
			layout = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, Model);
			if (layout.SupportsCleanFiltersActionGlobal)
				return true;

			switch (this.GetFiltersLayout())
			{
				case Jalnora.SELDAZO.Common.FilterLayoutEnum.None:
					return false;
				case Jalnora.SELDAZO.Common.FilterLayoutEnum.All:
					return layout.SupportsCleanFiltersActionCombined;
				case Jalnora.SELDAZO.Common.FilterLayoutEnum.DetailedOnly:
					return layout.SupportsCleanFiltersActionOnlyDetailed;
				case Jalnora.SELDAZO.Common.FilterLayoutEnum.GenericOnly:
					return layout.SupportsCleanFiltersActionOnlyGeneric;
				case Jalnora.SELDAZO.Common.FilterLayoutEnum.OffSectionOnly:
					return layout.SupportsCleanFiltersActionOnlyOffSection;
				default:
					return false;
			}
		}

		/// <summary>
		/// The button is omitted only when HideSearchButton is set and the form also refreshes
		/// automatically; with HideSearchButton set but no automatic refresh it is still generated.
		/// </summary>
		public bool ShouldGenerateSearchButton()
		{
			return !((WebPanelDesignerSettings)((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).HideSearchButton ||
				   !(this.FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh();
		}

		/// <summary>
		/// Generic filters are possible only with the Light generator and a layout that supports
		/// them; a missing layout object or layout gives false.
		/// </summary>
		private bool LayoutSupportsGenericFilters()
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Light)
			{
				var layout = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, Model);
				if (layout == null)
				{
					return false;
				}
				return layout.SupportsGenericFilters;
			}
			return false;
		}

		/// <summary>
		/// True for the Light generator when the grid's layout lists at least one clean action
		/// control.
		/// </summary>
		public bool LayoutSupportsCleanFiltersAction()
		{
			return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Light &&
					LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, Model).CleanActionControlList.Any();
		}

		/// <summary>
		/// The generic filter is used only when the property is on and the layout supports it; most
		/// generic filter logic here goes through this check.
		/// </summary>
		internal bool ShouldIncludeGenericFilter()
		{
			return IncludeGenericFilter && LayoutSupportsGenericFilters();
		}

		/// <summary>
		/// Chosen in priority order: visible detailed filters give All or DetailedOnly depending on
		/// the generic filter, then the generic filter alone gives GenericOnly, then column filters
		/// give OffSectionOnly, else None.
		/// </summary>
		public Jalnora.SELDAZO.Common.FilterLayoutEnum GetFiltersLayout()
		{
			if (HasVisibleDetailedFilters())
			{
				if (ShouldIncludeGenericFilter())
				{
					return Jalnora.SELDAZO.Common.FilterLayoutEnum.All;
				}
				return Jalnora.SELDAZO.Common.FilterLayoutEnum.DetailedOnly;
			}
			if (ShouldIncludeGenericFilter())
			{
				return Jalnora.SELDAZO.Common.FilterLayoutEnum.GenericOnly;
			}
			if (ContainsColumnFilters())
			{
				return Jalnora.SELDAZO.Common.FilterLayoutEnum.OffSectionOnly;
			}
			return Jalnora.SELDAZO.Common.FilterLayoutEnum.None;
		}

		/// <summary>
		/// Counts a filter if it is visible or displayed in a column, so column filters count even
		/// when hidden.
		/// </summary>
		internal bool HasVisibleFilterVariables()
		{
			return SelectElements(".//Variable").Any(
				v => (v as VariableNode).Visible ||
				(v as VariableNode).GetEffectiveDisplayInValue() == Jalnora.SELDAZO.Common.FilterDisplayIn_Enum.Column);
		}

		/// <summary>
		/// A detailed filter counts only when it is both visible and displayed as Detailed.
		/// </summary>
		internal bool HasVisibleDetailedFilters()
		{
			return
				SelectElements(".//Variable")
				.Any(
					v =>
						(v as VariableNode).Visible &&
						(v as VariableNode).GetEffectiveDisplayInValue() == Jalnora.SELDAZO.Common.FilterDisplayIn_Enum.Detailed);
		}
		
		/// <summary>
		/// Only direct VariableNode children that report themselves as filters for the given
		/// column.
		/// </summary>
		internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
		{
			return GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
		}


		/// <summary>
		/// Limited to Left or Top; the default comes from the FilterDescriptionLayout setting in
		/// GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition(Values = @"{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return base.GetPropertyValue<string>(nameof(DescriptionsLayout)); }
			set { this.SetPropertyValue(nameof(DescriptionsLayout), value); }
		}

		/// <summary>
		/// May be left as none; its default depends on the FilterSummaryRender general setting.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Procedure), AllowNone = true, AllowMissingObject = false)]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference SummaryGenerator
		{
			get { return base.GetPropertyValue<KBObjectReference>(nameof(SummaryGenerator)); }
			set { this.SetPropertyValue(nameof(SummaryGenerator), value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string SummaryEmptyStateMessage
		{
			get { return base.GetPropertyValue<string>(nameof(SummaryEmptyStateMessage)); }
			set { this.SetPropertyValue(nameof(SummaryEmptyStateMessage), value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool IncludeCleanFiltersAction
		{
			get { return base.GetPropertyValue<bool>(nameof(IncludeCleanFiltersAction)); }
			set { this.SetPropertyValue(nameof(IncludeCleanFiltersAction), value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("")]
		[System.ComponentModel.Category("Generic Filter")]
		public bool IncludeGenericFilter
		{
			get { return base.GetPropertyValue<bool>(nameof(IncludeGenericFilter)); }
			set { this.SetPropertyValue(nameof(IncludeGenericFilter), value); }
		}

		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = true, AllowMissingObject = false)]
		[System.ComponentModel.Category("Generic Filter")]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get { return base.GetPropertyValue<AttributeReferenceList>(nameof(GenericFilterConditionAttributes)); }
			set { this.SetPropertyValue(nameof(GenericFilterConditionAttributes), value); }
		}

		/// <summary>
		/// The getter reads the condition through ConditionType's helper over the node's attributes
		/// instead of GetPropertyValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
		[BaseDesignerNodeDefaultValueResolver(nameof(GenericFilterConditionAttributes))]
		[System.ComponentModel.Category("Generic Filter")]
		public ConditionType GenericFilterCondition
		{
			get { return ConditionType.GetConditionTypePropertyValue(Attributes, nameof(GenericFilterCondition)); }
			set { this.SetPropertyValue(nameof(GenericFilterCondition), value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[System.ComponentModel.Category("Generic Filter")]
		public string GenericFilterInviteMessage
		{
			get { return base.GetPropertyValue<string>(nameof(GenericFilterInviteMessage)); }
			set { this.SetPropertyValue(nameof(GenericFilterInviteMessage), value); }
		}

		/// <summary>
		/// Its default comes from the DefaultValue attribute, since GetDefaultValue has no case for
		/// this property.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
		[System.ComponentModel.DefaultValue(true)]
		[System.ComponentModel.Category("Generic Filter")]
		public bool GenericFilterSaveState
		{
			get { return base.GetPropertyValue<bool>(nameof(GenericFilterSaveState)); }
			set { this.SetPropertyValue(nameof(GenericFilterSaveState), value); }
		}

		/// <summary>
		/// Shown only for the Light generator, per IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			get { return base.GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>(nameof(ResponsiveSizes)); }
			set { this.SetPropertyValue(nameof(ResponsiveSizes), value); }
		}


		/// <summary>
		/// This node contributes no form variables through the variables part.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			return Enumerable.Empty<FormVariable>();
		}


		/// <summary>
		/// Lazily yields the generic filter's string-search variables, then those of each
		/// StringSearch variable, in the same order as the Refresh code.
		/// </summary>
		public IEnumerable<VariableDefinition> GetVariables()
		{
			if (ShouldIncludeGenericFilter())
			{
				foreach (var var in Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model,
							GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"),
							GenericFilterConditionAttributes))
				{
					yield return var;
				}
			}

			foreach (var var in this.SelectElements<VariableNode>(".//Variable").Where(v => v.Type == Jalnora.SELDAZO.Common.FilterType.StringSearch)
				.SelectMany(v => Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model,
						v.GetVariableNameFromId("Variable"),
						v.ConditionAttributes)))
			{
				yield return var;
			}
		}

		/// <summary>
		/// Enumerates the same variables as GetVariables, but eagerly, keeping only each name
		/// without its ampersand; the two lists must be changed together.
		/// </summary>
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			List<VariableDefAttribute> vars = new List<VariableDefAttribute>();

			if (ShouldIncludeGenericFilter())
			{
				foreach (var var in Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model,
							GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"),
							GenericFilterConditionAttributes))
				{
					vars.Add(new VariableDefAttribute(var.NameNoAmp));
				}
			}

			foreach (var var in this.SelectElements<VariableNode>(".//Variable").Where(v => v.Type == Jalnora.SELDAZO.Common.FilterType.StringSearch)
				.SelectMany(v => Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model,
						v.GetVariableNameFromId("Variable"),
						v.ConditionAttributes)))
			{
				vars.Add(new VariableDefAttribute(var.NameNoAmp));
			}

			return vars;
		}

		/// <summary>
		/// A fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20000;
		}

		IEnumerable<IFilterAttribute> IFiltersComponent.GetColumnFiltersForColumn(IStandardGridDataColumn iGridItem)
		{
			// The column is converted with as, so a column that is not an IGridItem is passed on
			// as null.
			return GetColumnFiltersForColumn(iGridItem as IGridItem);
		}

		string IFiltersComponent.GetContainsActiveFilterConditionForColumn(IStandardGridDataColumn iGridItem)
		{
			return GetContainsActiveFilterConditionForColumn(iGridItem as IGridItem);
		}

	}
}
