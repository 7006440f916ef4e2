/*
 * Defines the designer node for a grid's filter area. It exposes filter properties whose defaults
 * come from the web panel designer settings or the general settings, and whose visibility depends
 * on the form generator and on what the parent grid's responsive layout object supports. It
 * renders the filter variables and an optional search button two ways: as a classic HTML web form,
 * or as a responsive abstract form that uses WebLayoutHelper tables. It also emits Start event
 * code for its filter variables. Most decisions read shared state from the parent BaseGridNode,
 * the FormDesignerPart settings and root WebFormNode, and the LayoutObjectCache.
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
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The three ControlDef ids are the ones later passed to GetControlNameFromId, and each control
	/// name is built from its pattern with the node's internal name.
	/// </summary>
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "SearchButtonControl_{InternalName}", true)]
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "FilterContainerTable_{InternalName}", true)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Properties

		/// <summary>
		/// Default comes from the designer setting FilterDescriptionLayout, and the only listed
		/// values are Left and Top.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[NodePropertyDefinition(Values = "{Left;Top}")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		/// <summary>
		/// Allows no procedure (AllowNone). GetDefaultValue picks either a fixed procedure or the
		/// designer's DefaultSummaryGenerator, depending on the general FilterSummaryRender
		/// setting.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		[KBObjectReferenceSettings(typeof(Procedure), AllowMissingObject = false, AllowNone = true)]
		[NodePropertyDefinition()]
		public KBObjectReference SummaryGenerator
		{
			get { return GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
			set { SetPropertyValue("SummaryGenerator", value); }
		}

		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		[NodePropertyDefinition()]
		public string SummaryEmptyStateMessage
		{
			get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); }
			set { SetPropertyValue("SummaryEmptyStateMessage", value); }
		}

		/// <summary>
		/// Shown only when the layout object lists clean-action controls. Whether the action is
		/// actually generated is decided separately by ShouldGenerateCleanFilterAction.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition()]
		public bool IncludeCleanFiltersAction
		{
			get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
			set { SetPropertyValue("IncludeCleanFiltersAction", value); }
		}

		// Generic Filter START

		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition()]
		[Category("Generic Filter")]
		public bool IncludeGenericFilter
		{
			get { return GetPropertyValue<bool>("IncludeGenericFilter"); }
			set { SetPropertyValue("IncludeGenericFilter", value); }
		}

		/// <summary>
		/// The default list is built from the parent grid's visible text and numeric columns in
		/// GetConditionAttributesDefaultValue.
		/// </summary>
		[Category("Generic Filter")]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Attribute), AllowMissingObject = false, AllowNone = true)]
		[NodePropertyDefinition(NotNull = false)]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
			set { SetPropertyValue("GenericFilterConditionAttributes", value); }
		}

		/// <summary>
		/// The default condition is computed from the current GenericFilterConditionAttributes, the
		/// property named in this resolver attribute, together with the grid's generic search
		/// variable.
		/// </summary>
		[Category("Generic Filter")]
		[BaseDesignerNodeDefaultValueResolverAttribute("GenericFilterConditionAttributes")]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[NodePropertyDefinition()]
		public ConditionType GenericFilterCondition
		{
			get { return GetPropertyValue<ConditionType>("GenericFilterCondition"); }
			set { SetPropertyValue("GenericFilterCondition", value); }
		}

		[Category("Generic Filter")]
		[BaseDesignerNodeDefaultValueResolverAttribute(null)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[NodePropertyDefinition()]
		public string GenericFilterInviteMessage
		{
			get { return GetPropertyValue<string>("GenericFilterInviteMessage"); }
			set { SetPropertyValue("GenericFilterInviteMessage", value); }
		}

		/// <summary>
		/// Uses a plain DefaultValue instead of a resolver, so GetDefaultValue has no case for it.
		/// </summary>
		[Category("Generic Filter")]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[NodePropertyDefinition()]
		[DefaultValue(true)]
		public bool GenericFilterSaveState
		{
			get { return GetPropertyValue<bool>("GenericFilterSaveState"); }
			set { SetPropertyValue("GenericFilterSaveState", value); }
		}

		// Generic Filter END

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
		[NodePropertyDefinition()]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#endregion

		#region Property resolvers

		#region IsVisibleProperty

		/// <summary>
		/// Every property that carries a visible resolver needs a case here, because any unknown
		/// name falls through to an exception naming the property and this node's path.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "GenericFilterConditionAttributes":
				case "GenericFilterCondition":
				case "GenericFilterInviteMessage":
				case "GenericFilterSaveState":
					// The four generic-filter properties need both the IncludeGenericFilter flag
					// and a responsive layout object that supports generic filters.
					return ShouldIncludeGenericFilter();

				case "IncludeCleanFiltersAction":
					return LayoutSupportsCleanFiltersAction();

				case "ResponsiveSizes":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;

				case "IncludeGenericFilter":
					return LayoutSupportsGenericFilters();

				default:
					throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		#endregion

		#region GetDefaultValue

		/// <summary>
		/// Returns true with the resolved value for every known property, except ResponsiveSizes,
		/// which returns false when no default exists. Unknown names throw.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			// Settings are read again on every call, so defaults follow the current designer
			// settings.
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			switch (propertyName)
			{
				#region DescriptionsLayout
				case "DescriptionsLayout":
					value = settings.FilterDescriptionLayout;
					return true;
				#endregion

				#region GenericFilterConditionAttributes
				case "GenericFilterConditionAttributes":
					value = GetConditionAttributesDefaultValue();
					return true;
				#endregion

				#region GenericFilterCondition
				case "GenericFilterCondition":
					// Builds the condition from the parent's variable for the generic search field
					// and the attributes currently selected for the filter.
					value = ConditionsHelper.GetDefaultConditionForStringSearch(Model, (Parent as BaseDesignerNode).GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes);
					return true;
				#endregion

				#region GenericFilterInviteMessage
				case "GenericFilterInviteMessage":
					value = settings.GenericFilterInviteMessage;
					return true;
				#endregion

				#region IncludeCleanFiltersAction
				case "IncludeCleanFiltersAction":
					// Reads the global general settings instance rather than the designer settings
					// used by the other cases.
					value = ((PropertiesObject)K2BGeneralSettings.Instance).GetPropertyValue<bool>("IncludeCleanFiltersAction");
					return true;
				#endregion

				#region SummaryGenerator
				case "SummaryGenerator":
					// A non-default FilterSummaryRender selects the procedure by name. If that
					// procedure is not found, value stays null but true is still returned.
					if (((PropertiesObject)K2BGeneralSettings.GetK2BGeneralSettings(Model)).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != default(FilterSummaryRender_Enum))
					{
						KBObject summaryGenerator = Procedure.Get(Model, new QualifiedName("K2BGetTagCollectionForFilterValues"));
						if (summaryGenerator != null)
							value = new KBObjectReference(summaryGenerator);
					}
					else
						value = settings.DefaultSummaryGenerator;
					return true;
				#endregion

				#region SummaryEmptyStateMessage
				case "SummaryEmptyStateMessage":
					value = settings.SummaryEmptyStateMessage;
					return true;
				#endregion

				#region IncludeGenericFilter
				case "IncludeGenericFilter":
					value = settings.IncludeGenericFilter;
					return true;
				#endregion

				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return value != null;
				default:
					throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));

			}
		}

		#endregion

		#endregion

		#region Static Methods

		/// <summary>
		/// Adds the column's attribute only when it resolves to an Attribute in the model, the
		/// column is visible, and the type rule below accepts it.
		/// </summary>
		public static bool AddAttributeToGenericFilter(IGridAttributeNode gridAttributeNode, KBModel model)
		{
			Attribute att = gridAttributeNode.Attribute.GetKBObject(model) as Attribute;
			return (att != null && gridAttributeNode.Visible && AddAttributeToGenericFilter(att));
		}

		/// <summary>
		/// Accepts non-formula attributes of character, varchar, long varchar or numeric type. For
		/// example, a Date attribute is rejected, and so is a character attribute that is a
		/// formula.
		/// </summary>
		public static bool AddAttributeToGenericFilter(Attribute att)
		{
			return !att.GetPropertyValue<bool>("idATTISFORMULA") &&
				  ((att.Type == eDBType.CHARACTER) || (att.Type == eDBType.VARCHAR) ||
				  (att.Type == eDBType.LONGVARCHAR) || (att.Type == eDBType.NUMERIC));
		}

		#endregion

		/// <summary>
		/// Collects default generic-filter attributes from the parent grid: first its eligible
		/// columns, then its visible variables that load from an attribute. Duplicates are skipped,
		/// so the first occurrence keeps its position.
		/// </summary>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList value = new AttributeReferenceList();

			// A parent that is not a grid yields an empty list.
			if (this.Parent is BaseGridNode)
			{
				BaseGridNode grid = this.Parent as BaseGridNode;

				IEnumerator<IGridAttributeNode> gridAttributes = grid.GridAttributes.Where((att =>
					AddAttributeToGenericFilter(att, grid.FormDesignerPart.Model))).GetEnumerator();
				while (gridAttributes.MoveNext())
				{
					IGridAttributeNode gridAtt = gridAttributes.Current;
					// Deduplicates by entity key, so an attribute shown in two columns is added
					// once.
					if (value.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
						value.ReferencedAttributes.Add(gridAtt.Attribute);
				}

				IEnumerator<IGridVariableNode> gridVariables = grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible).GetEnumerator();
				while (gridVariables.MoveNext())
				{
					IGridVariableNode item = gridVariables.Current;
					Attribute att = item.BasedOn.GetTypedObject(FormDesignerPart.Model) as Attribute;
					// A variable's base attribute is added only if it passes the type rule and is
					// not already in the list from a column.
					if (AddAttributeToGenericFilter(att) &&
						value.ReferencedAttributes.All(refAtt => refAtt.EntityKey != item.BasedOn.ObjKey))
						value.ReferencedAttributes.Add(new KBObjectReference(att));
				}
			}
			return value;
		}

		#region Writing code methods

		#region Rows & Form Generation

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Writes an outer section, a header section with the filter title, and a body section
		/// holding a one-row table. The first cell gets the filter attributes, and the search
		/// button goes in a second cell or in a new row.
		/// </summary>
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			//INFO: Se hace Begin/EndTable y no una Collapsable Group porque el span que se utiliza para la misma rompe las tablas al ser usado en Table CAB
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "FilterContainerTable"));
			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

			string searchButtonGenerated = string.Empty;
			if (ShouldGenerateSearchButton())
			{
				searchButtonGenerated = GenerateSearchButtonWebForm(eventName, settings);

				// With Right the output is <TR><TD>attrs</TD><TD
				// class=SearchButtonCell>button</TD></TR>. With any other value the first row
				// closes and the button gets its own row.
				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append("</TD><TD class=\"SearchButtonCell\">");
					sb.Append(searchButtonGenerated);
				}
				else
				{
					sb.Append("</TD></TR>");
					sb.Append("<TR><TD class=\"SearchButtonCell\">");
					sb.Append(searchButtonGenerated);
				}
			}

			// Closes whichever row is open at this point, which is either the single row or the
			// button row.
			sb.Append("</TD></TR>");
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			// The two EndSection calls close the body section and then the outer section; the
			// header section was already closed above.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		/// <summary>
		/// Without an image setting this renders a text button using the Search caption. With an
		/// image it renders a clickable image, and the alt attribute is added only when the tooltip
		/// is non-empty.
		/// </summary>
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			string searchButtonGenerated;

			if (((WebPanelDesignerSettings)settings).SearchButtonImage == null)
				searchButtonGenerated = Jalnora.Genexus.Common.Helpers.WebForm.Button(string.Empty, ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).Search, (string)eventName);
			else
			{
				Dictionary<string, object> attributes = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
				{
					attributes.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
				}

				searchButtonGenerated = Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Empty, ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(), (string)eventName, ((WebPanelDesignerSettings)settings).SearchButtonTooltip, attributes);
			}

			return searchButtonGenerated;
		}

		/// <summary>
		/// The search button is wired to the grid's GridSearch event only when the grid generates
		/// grid search. Otherwise it gets an empty event name.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder builder = new StringBuilder();
			BaseGridNode grid = this.Parent as BaseGridNode;

			if (grid.ShouldGenerateGridSearch())
			{
				GenerateFiltersWebForm((string)grid.GetEventNameFromId("GridSearch"), ref builder, webFormPart);
			}
			else
			{
				GenerateFiltersWebForm(string.Empty, ref builder, webFormPart);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Wraps the hidden markup of each direct child in one section. The loop treats every child
		/// as a VariableNode.
		/// </summary>
		internal string GetHiddenWebForm(WebFormPart webFormPart)
		{
			StringBuilder builder = new StringBuilder();

			builder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

			foreach (VariableNode var in this.Children)
			{
				builder.Append(@var.GetHiddenWebForm());
			}
			builder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			return builder.ToString();
		}
		#endregion

		#region Abstract Forms

		/// <summary>
		/// Responsive counterpart of GenerateFiltersWebForm. It opens a responsive table named
		/// after MainFilterResponsiveTable, sized by the designer's SearchButtonResponsiveSizes,
		/// and fills its first cell with the filter attributes laid out by this node's
		/// ResponsiveSizes.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
			StringBuilder builder = new StringBuilder();

			builder.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, this.GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
			builder.Append(WebLayoutHelper.BeginTableRow());
			builder.Append(WebLayoutHelper.BeginTableCell());

			string filterContainerTable = (string)this.GetControlNameFromId("FilterContainerTable");
			// The filter container table is registered as non-deletable on the root form node
			// before the attributes are generated into it.
			webFormNode.NonDeletableTables.Add(filterContainerTable);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(filterContainerTable, ResponsiveSizes, this, ref builder, webFormPart);
			builder.Append(WebLayoutHelper.EndTableCell());

			string searchButtonGenerated = string.Empty;

			if (ShouldGenerateSearchButton())
			{
				searchButtonGenerated = GenerateSearchButtonAbstractForm(settings);

				// Right places the button in a second cell of the same row. Any other value ends
				// the row and opens a new one for the button, and the final EndTableRow closes
				// that new row.
				if (settings.SearchButtonLayout == "Right")
				{
					builder.Append(WebLayoutHelper.BeginTableCell());
					builder.Append(searchButtonGenerated);
					builder.Append(WebLayoutHelper.EndTableCell());
				}
				else
				{
					builder.Append(WebLayoutHelper.EndTableRow());

					builder.Append(WebLayoutHelper.BeginTableRow());
					builder.Append(WebLayoutHelper.BeginTableCell());
					builder.Append(searchButtonGenerated);
					builder.Append(WebLayoutHelper.EndTableCell());
				}
			}

			builder.Append(WebLayoutHelper.EndTableRow());
			builder.Append(WebLayoutHelper.EndTable());

			return builder.ToString();
		}

		/// <summary>
		/// Unlike GetWebForm, this always takes the event from the grid's GridSearch id, whether or
		/// not grid search is generated.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string eventGX = (string)(this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");

			if (settings.SearchButtonImage == null)
			{
				return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button((string)this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, eventGX);
			}

			Dictionary<string, object> attributes = new Dictionary<string, object>();
			attributes.Add("eventGX", eventGX);
			// The title is added even when the tooltip is empty, while alt is added only for a
			// non-empty tooltip.
			attributes.Add("title", settings.SearchButtonTooltip);
			if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
			{
				attributes.Add("alt", settings.SearchButtonTooltip);
			}

			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image((string)this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), attributes);
		}

		#endregion		

		#endregion

		#region Auxiliar Methods

		#region Variable/Filter

		/// <summary>
		/// Uses the .//Variable path, so Variable elements at any depth below this node get their
		/// filter initialization code. Per its name, this is the part that runs before state
		/// loading.
		/// </summary>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			foreach (VariableNode var in SelectElements(".//Variable"))
			{
				var.AppendFilterInitializationCode(sbStart);
			}
		}

		public bool ContainsFilter(VariableNode var)
		{
			return SelectElements(".//Variable").Contains(var);
		}

		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			// Computed once for the whole loop. It is true when the parent grid generates
			// previous-value filters.
			bool writePreviousValueFilters = GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();

			foreach (VariableNode var in SelectElements(".//Variable"))
			{
				// For each variable, the multiple-filter start code comes first and its
				// previous-value assignment follows.
				var.AppendMultipleFiltersStartCode(sbStart);

				if (writePreviousValueFilters)
					var.AppendPreviousValueFilterAssignment(sbStart);
			}
		}

		/// <summary>
		/// Joins the active-filter condition of each filter for the column, each in parentheses.
		/// For example, conditions X and Y give "(X) or (Y)", and a column with no filters gives an
		/// empty string.
		/// </summary>
		internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
		{
			return string.Join(" or ", GetColumnFiltersForColumn(item).Select(@var => "(" + @var.GetIsActiveFilterCondition() + ")"));
		}

		/// <summary>
		/// Returns true if there are variables that should be displayed in the Columns section.
		/// </summary>
		/// <returns></returns>
		internal bool ContainsColumnFilters()
		{
			// Looks only at direct VariableNode children, unlike the .//Variable selections
			// elsewhere.
			return GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Columns);
		}

		/// <summary>
		/// Never generated under the Basic generator. When the flag is set, a layout object with
		/// global support wins; otherwise the support flag matching GetFiltersLayout decides, and
		/// the None layout gives false.
		/// </summary>
		internal bool ShouldGenerateCleanFilterAction()
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Basic)
			{
				return false;
			}

			if (this.IncludeCleanFiltersAction)
			{
				// We know that the generator supports CleanFiltersAction. Lets make sure the placeholder is included in the HTML.
				LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.Model);

				if (layoutObject.SupportsCleanFiltersActionGlobal)
				{
					return true;
				}

				// For example, a DetailedFilters layout returns true only if the layout object
				// supports the clean action for detailed filters alone.
				switch (GetFiltersLayout())
				{
					case FilterLayoutEnum.None:
						{
							return false;
						}
					case FilterLayoutEnum.Both:
						{
							return layoutObject.SupportsCleanFiltersActionCombined;
						}
					case FilterLayoutEnum.DetailedFilters:
						{
							return layoutObject.SupportsCleanFiltersActionOnlyDetailed;
						}
					case FilterLayoutEnum.GenericFilter:
						{
							return layoutObject.SupportsCleanFiltersActionOnlyGeneric;
						}
					case FilterLayoutEnum.FiltersOffSection:
						{
							return layoutObject.SupportsCleanFiltersActionOnlyOffSection;
						}
				}
			}
			return false;
		}

		#endregion

		#region Boolean Auxiliary Methods

		/// <summary>
		/// Returns false only when the designer settings hide the search button and the root form
		/// also has automatic refresh; either condition alone keeps the button.
		/// </summary>
		public bool ShouldGenerateSearchButton()
		{
			return !FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().HideSearchButton || !(FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh();
		}

		/// <summary>
		/// Returns true if the layout object of the grid supports generic filters.
		/// </summary>
		/// <returns></returns>
		private bool LayoutSupportsGenericFilters()
		{
			// Only the Responsive generator can have generic filters. A missing layout reference
			// passes a null key, and a layout not found in the cache gives false.
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
			{
				return false;
			}

			KBObjectReference layoutReference = GetParent<BaseGridNode>().ResponsiveLayoutObject;

			Jalnora.SELDAZO.Common.LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(layoutReference?.EntityKey, this.Model);

			if (layoutObject == null)
			{
				return false;
			}
			else
			{
				return layoutObject.SupportsGenericFilters;
			}
		}

		public bool LayoutSupportsCleanFiltersAction()
		{
			// Like LayoutSupportsGenericFilters, a grid with no responsive layout object, or one
			// that is not found in the cache, yields false instead of failing.
			return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive &&
				(LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, this.Model)?.CleanActionControlList.Any() ?? false);
		}

		/// <summary>
		/// Returns true if the Generic Filter should be included in the panel.
		/// </summary>
		/// <returns></returns>
		internal bool ShouldIncludeGenericFilter()
		{
			// The flag alone is not enough; the layout must also support generic filters.
			return (this.IncludeGenericFilter && LayoutSupportsGenericFilters());
		}

		#endregion

		/// <summary>
		/// Returns the filter layout according to the filters and the selected generator.
		/// </summary>
		/// <returns></returns>
		public FilterLayoutEnum GetFiltersLayout()
		{
			if (ShouldIncludeGenericFilter() && HasVisibleDetailedFilters())
			{
				return FilterLayoutEnum.Both;
			}
			else if (HasVisibleDetailedFilters())
			{
				return FilterLayoutEnum.DetailedFilters;
			}
			else if (ShouldIncludeGenericFilter())
			{
				return FilterLayoutEnum.GenericFilter;
			}
			else if (ContainsColumnFilters())
			{
				return FilterLayoutEnum.FiltersOffSection;
			}
			else
			{
				return FilterLayoutEnum.None;
			}
		}

		/// <summary>
		/// Counts a variable shown in the grid's columns even when it is not visible in the filter
		/// area.
		/// </summary>
		internal bool HasVisibleFilterVariables()
		{
			return SelectElements(".//Variable").Any(v => (v as VariableNode).Visible || (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Columns);
		}

		internal bool HasVisibleDetailedFilters()
		{
			// A variable counts only if it is both visible and displayed in the filter area.
			return SelectElements(".//Variable").Any(v => (v as VariableNode).Visible && (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.FilterArea);
		}

		/// <summary>
		/// Returns the list of filters that refer to a certain item.
		/// </summary>
		/// <param name="item"></param> The grid column
		/// <returns></returns>
		internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
		{
			// Considers only direct VariableNode children that filter the given grid column.
			return this.GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
		}

		public override int GetHelpPageId()
		{
			return 20000;
		}
		#endregion
	}
}
