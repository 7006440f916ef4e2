/*
 * Represents the filters section of a grid in a web panel designer: it stores the section's
 * properties, answers the designer's questions about their default values and visibility, and
 * renders the section as markup. GetWebForm builds a classic HTML table and GetAbstractWebForm
 * builds a responsive layout; both place the filter attributes first and then an optional search
 * button, to the right or on its own row. The parent BaseGridNode supplies event names, the
 * responsive layout object and grid columns, while the designer settings from FormDesignerPart
 * supply captions, images and defaults. GetFiltersLayout works out which kind of filtering is
 * present, and ShouldGenerateCleanFilterAction uses that result. The node also adds Start event
 * code for its variable descendants, in two passes around loading saved state.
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
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The control ids passed to GetControlNameFromId further down match these three declarations,
	/// and each control's name is built from its template with the node's InternalName.
	/// </summary>
	[NodeDefinitionAttribute("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
	[ControlDefAttribute("MainFilterResponsiveTable", ControlType_Enum.Simple, ControlVisibilityType_Enum.AlwaysRequired, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDefAttribute("FilterContainerTable", ControlType_Enum.Simple, ControlVisibilityType_Enum.AlwaysRequired, "FilterContainerTable_{InternalName}", true)]
	[ControlDefAttribute("SearchButtonControl", ControlType_Enum.Simple, ControlVisibilityType_Enum.AlwaysRequired, "SearchButtonControl_{InternalName}", true)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		#region ----- [Properties] -----



		/// <summary>
		/// Only Left or Top are allowed here. When no value is set, GetDefaultValue returns
		/// FilterDescriptionLayout from the designer settings.
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { this.SetPropertyValue("DescriptionsLayout", value); }
		}
		/// <summary>
		/// Accepts only Procedure objects or none. The default depends on the FilterSummaryRender
		/// general setting, as resolved in GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
		public KBObjectReference SummaryGenerator
		{
			get { return GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
			set { SetPropertyValue("SummaryGenerator", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string SummaryEmptyStateMessage
		{
			get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); }
			set { SetPropertyValue("SummaryEmptyStateMessage", value); }
		}
		/// <summary>
		/// The designer shows this only when LayoutSupportsCleanFiltersAction is true. Setting it
		/// is necessary but not enough for ShouldGenerateCleanFilterAction to return true.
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
		/// Its default is built by GetConditionAttributesDefaultValue from the parent grid's
		/// columns. It is shown only while ShouldIncludeGenericFilter holds.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
			set { SetPropertyValue("GenericFilterConditionAttributes", value); }
		}
		/// <summary>
		/// The default condition is computed from GenericFilterConditionAttributes, so it reflects
		/// whatever attribute list is current when the default is resolved.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		public ConditionType GenericFilterCondition
		{
			get { return GetPropertyValue<ConditionType>("GenericFilterCondition"); }
			set { SetPropertyValue("GenericFilterCondition", value); }
		}
		/// <summary>
		/// This is the only property here that uses a fixed DefaultValue instead of the resolver,
		/// and GetDefaultValue has no branch for it.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		public bool GenericFilterSaveState
		{
			get { return GetPropertyValue<bool>("GenericFilterSaveState"); }
			set { SetPropertyValue("GenericFilterSaveState", value); }
		}
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		public string GenericFilterInviteMessage
		{
			get { return GetPropertyValue<string>("GenericFilterInviteMessage"); }
			set { SetPropertyValue("GenericFilterInviteMessage", value); }
		}

		/// <summary>
		/// Shown only for the Bootstrap3 generator. GetAbstractWebForm passes it on when laying out
		/// the filter attributes.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion

		#region ----- [Node Interface] -----

		/// <summary>
		/// Dispatches on the property name. Any name without a branch throws
		/// WebPanelDesignerException, so each new property routed here needs its own case.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if(propertyName == "ResponsiveSizes")
			{
				return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Bootstrap3;
			}
			if(propertyName == "IncludeCleanFiltersAction")
				return LayoutSupportsCleanFiltersAction();

			// The four generic-filter settings appear only when the generic filter is both
			// requested and supported by the grid's layout.
			if(Equals(propertyName, "GenericFilterConditionAttributes")   || 
			   Equals(propertyName, "GenericFilterCondition")             || 
			   Equals(propertyName, "GenericFilterInviteMessage")         ||
			   Equals(propertyName, "GenericFilterSaveState"))
				return ShouldIncludeGenericFilter();

			if(propertyName == "IncludeGenericFilter")
                return LayoutSupportsGenericFilters();

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Sets value and returns true for each known property. ResponsiveSizes is the exception:
		/// it returns false when the helper yields null, so the caller gets no default. Unknown
		/// names throw.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			if(propertyName == "ResponsiveSizes")
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				return value != null;
			}
			if(propertyName == "DescriptionsLayout")
			{
				value = settings.FilterDescriptionLayout;
				return true;
			}
			else if(propertyName == "SummaryGenerator")
			{
				var generalSettings = (PropertiesObject)SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(Model);
				// With any summary render other than Default, the default is the
				// SELDAZOGetTagCollectionForFilterValues procedure when it exists in the model;
				// if it is missing, value stays null but true is still returned, so the default is
				// an empty reference.
				if (generalSettings.GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != FilterSummaryRender_Enum.Default)
				{
					var gridSearch = Procedure.Get(Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
					if (gridSearch != null)
						value = new KBObjectReference(gridSearch);
				}
				else
				{
					value = settings.DefaultSummaryGenerator;
				}
				return true;
			}
			else if(propertyName == "SummaryEmptyStateMessage")
			{
				value = settings.SummaryEmptyStateMessage;
				return true;
			}
			else if(propertyName == "IncludeCleanFiltersAction")
			{
				// Reads the global settings instance, while the SummaryGenerator branch asks for
				// the settings of this Model.
				var generalSettings = (PropertiesObject)SELDAZOGeneralSettings.Instance;
				value = generalSettings.GetPropertyValue<bool>("IncludeCleanFiltersAction");
				return true;
			}
			else if(propertyName == "IncludeGenericFilter")
			{
				value = settings.IncludeGenericFilter;
				return true;
			}
			else if(propertyName == "GenericFilterConditionAttributes")
			{
				value = GetConditionAttributesDefaultValue();
				return true;
			}
			else if(propertyName == "GenericFilterCondition")
			{
				// The condition is built against the parent's variable registered under the
				// generic search field id and the current condition attributes.
				value = ConditionsHelper.GetDefaultConditionForStringSearch(Model, ((BaseDesignerNode)Parent).GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
				return true;
			}
			else if(propertyName == "GenericFilterInviteMessage")
			{
				value = settings.GenericFilterInviteMessage;
				return true;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}
		#endregion

		/// <summary>
		/// Collects the default generic-filter attributes from the parent grid: its visible
		/// attribute columns first, then its visible variables loaded from an attribute. Formulas
		/// are skipped, and only character, varchar, longvarchar and numeric types are kept. For
		/// example, visible columns A (VARCHAR), B (DATE) and C (NUMERIC), with C also shown
		/// through a variable, give [A, C]. If the parent is not a BaseGridNode, the list is empty.
		/// </summary>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			var atts = new AttributeReferenceList();

			if(Parent is BaseGridNode grid)
			{
				foreach (IGridAttributeNode att in grid.GridAttributes.Where(att => att.Visible))
				{
					var a = att.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					if (a.GetPropertyValue<bool>("idATTISFORMULA")) continue;
					// The All check keeps entity keys unique, so an attribute shown twice is
					// referenced once.
					if ((a.Type == eDBType.CHARACTER || a.Type == eDBType.VARCHAR || a.Type == eDBType.LONGVARCHAR || a.Type == eDBType.NUMERIC)
						&& atts.ReferencedAttributes.All(refAtt => refAtt.EntityKey != att.Attribute.EntityKey))
					{
						atts.ReferencedAttributes.Add(att.Attribute);
					}
				}

				// A variable only counts when it is visible and loads from an attribute. Its
				// attribute is resolved through BasedOn.
				var visibleFilterVariables = grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible);
				foreach (IGridVariableNode var in visibleFilterVariables)
				{
					Jalnora.Genexus.Common.Objects.Attribute a = var.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					if (a.GetPropertyValue<bool>("idATTISFORMULA")) continue;
					if ((a.Type == eDBType.CHARACTER || a.Type == eDBType.VARCHAR || a.Type == eDBType.LONGVARCHAR || a.Type == eDBType.NUMERIC)
						&& atts.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
					{
						// Columns add their existing reference, but for variables a new reference
						// is built from the resolved attribute.
						atts.ReferencedAttributes.Add(new KBObjectReference(a));
					}
				}
			}
			return atts;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Emits an outer section that holds a header section with the filters title, followed by a
		/// section with FilterContainerTable. The "&lt;TR&gt;&lt;TD&gt;" opened here is closed by
		/// the closing "&lt;/TD&gt;&lt;/TR&gt;" on every path, so the appends must keep this order.
		/// eventName is empty when the grid has no grid search.
		/// </summary>
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable("", "FilterContainerTable"));
			sb.Append("<TR><TD>");

			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

			// With layout Right the output is "<TR><TD>filters</TD><TD
			// class=SearchButtonCell>button</TD></TR>". Otherwise the button gets its own row:
			// "<TR><TD>filters</TD></TR><TR><TD ...>button</TD></TR>". With no button it is just
			// "<TR><TD>filters</TD></TR>".
			if (ShouldGenerateSearchButton())
			{
				string searchButton = GenerateSearchButtonWebForm(eventName, settings);
				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append("</TD><TD class=\"SearchButtonCell\">");
				}
				else
				{
					sb.Append("</TD></TR>");
					sb.Append("<TR><TD class=\"SearchButtonCell\">");
				}
				sb.Append(searchButton);
			}

			sb.Append("</TD></TR>");
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		/// <summary>
		/// The object parameters are cast to string and WebPanelDesignerSettings, so callers must
		/// pass those types. When a search image is configured it produces an image carrying the
		/// tooltip, and adds alt only if the tooltip is non-empty. Otherwise it produces a button
		/// captioned with settings.Search; both are bound to eventName.
		/// </summary>
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			string button;

			if (((WebPanelDesignerSettings)settings).SearchButtonImage != null)
			{
				Dictionary<string, object> htmlAttributes = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
				{
					htmlAttributes.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
				}
				button = Jalnora.Genexus.Common.Helpers.WebForm.Image("", ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(), (string)eventName, ((WebPanelDesignerSettings)settings).SearchButtonTooltip, htmlAttributes);
			}
			else
			{
				button = Jalnora.Genexus.Common.Helpers.WebForm.Button("", ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).Search, (string)eventName);
			}
			return button;
		}

		/// <summary>
		/// The grid's GridSearch event name is used only when the grid generates grid search.
		/// Otherwise the search button is rendered with an empty event.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			BaseGridNode grid = this.Parent as BaseGridNode;
			if (grid.ShouldGenerateGridSearch())
			{
				this.GenerateFiltersWebForm((string)grid.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
			}
			else
			{
				this.GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Wraps the hidden markup of each child, rendered through the VariableNode cast in the
		/// foreach, in a single section.
		/// </summary>
		internal string GetHiddenWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			foreach (VariableNode node in this.Children)
			{
				sb.Append(node.GetHiddenWebForm());
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			return sb.ToString();
		}

		/// <summary>
		/// This is the responsive counterpart of GenerateFiltersWebForm. The outer table is named
		/// from MainFilterResponsiveTable and sized by SearchButtonResponsiveSizes. The inner
		/// FilterContainerTable name is added to the root form's NonDeletableTables before the
		/// attributes are placed into it.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			WebFormNode wf = FormDesignerPart.RootElement as WebFormNode;
			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			string table = GetControlNameFromId("FilterContainerTable");
			wf.NonDeletableTables.Add(table);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(table, ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(WebLayoutHelper.EndTableCell());

			// With layout Right the button becomes a second cell in the same row. Otherwise the
			// row is closed and a new one opened. In both cases the closing EndTableRow closes
			// whichever row is open last.
			if (this.ShouldGenerateSearchButton())
			{
				string searchButton = this.GenerateSearchButtonAbstractForm(settings);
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
		/// Unlike the classic form, this always uses the grid's GridSearch event name. The image
		/// variant carries that name in an eventGX attribute and always sets title, while alt is
		/// added only for a non-empty tooltip.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string button;

			string action = (string)(this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");

			if (settings.SearchButtonImage != null)
			{
				Dictionary<string, object> htmlAttributes = new Dictionary<string, object>();
				htmlAttributes.Add("eventGX", action);
				htmlAttributes.Add("title", settings.SearchButtonTooltip);
				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
				{
					htmlAttributes.Add("alt", settings.SearchButtonTooltip);
				}
				button = WebLayoutHelper.Image(GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), htmlAttributes);
			}
			else
			{
				button = WebLayoutHelper.Button(GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, action);
			}

			return button;
		}

		/// <summary>
		/// Runs before saved state is loaded. The AdvancedFilters child, if present, writes its
		/// code first, then every Variable descendant, found by the ".//Variable" selection at any
		/// depth, writes its filter initialization.
		/// </summary>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			AdvancedFilters filterNode = base.GetChildByType<AdvancedFilters>();
			if (filterNode != null)
				filterNode.AppendBeforeFilterValueChangeInitializationCode(sbStart);

			// Generar las variables de los filtros
			foreach (VariableNode varNode in base.SelectElements(".//Variable"))
			{
				varNode.AppendFilterInitializationCode(sbStart);
			}
		}

		/// <summary>
		/// Runs after saved state is loaded. For each variable the multiple-filters start code is
		/// written first, immediately followed by the previous-value assignment when the grid
		/// generates previous-value filters.
		/// </summary>
		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			AdvancedFilters filterNode = base.GetChildByType<AdvancedFilters>();
			filterNode?.AppendAfterFilterValueChangeInitializationCode(sbStart);
			bool iniciariteracion = base.GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();

			foreach (VariableNode varNode in base.SelectElements(".//Variable"))
			{
				varNode.AppendMultipleFiltersStartCode(sbStart);
				if (iniciariteracion)
					varNode.AppendPreviousValueFilterAssignment(sbStart);
			}
		}

		/// <summary>
		/// Wraps each column filter's active condition in parentheses and joins them with " or ".
		/// Conditions X and Y give "(X) or (Y)", and no filters give an empty string.
		/// </summary>
		internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
		{
			return string.Join(" or ", GetColumnFiltersForColumn(item).Select(var => $"({var.GetIsActiveFilterCondition()})"));
		}

		internal bool ContainsColumnFilters()
		{
			return base.GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
		}

		/// <summary>
		/// Returns false on Mobile or when the property is off. A layout that supports the action
		/// globally returns true at once. Otherwise the flag matching GetFiltersLayout decides, and
		/// Off always yields false.
		/// </summary>
		internal bool ShouldGenerateCleanFilterAction()
		{
			if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Mobile)
				return false;

			if (!this.IncludeCleanFiltersAction)
				return false;

			var layout = (LayoutObject)LayoutObjectCache.GetLayoutObject(base.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.Model);

			if (layout.SupportsCleanFiltersActionGlobal)
				return true;

			switch (GetFiltersLayout())
			{
				case FilterLayoutEnum.Off:
					return false;
				case FilterLayoutEnum.Combined:
					return layout.SupportsCleanFiltersActionCombined;
				case FilterLayoutEnum.Detailed:
					return layout.SupportsCleanFiltersActionOnlyDetailed;
				case FilterLayoutEnum.Generic:
					return layout.SupportsCleanFiltersActionOnlyGeneric;
				case FilterLayoutEnum.OffSection:
					return layout.SupportsCleanFiltersActionOnlyOffSection;
			}
			return false;
		}

		/// <summary>
		/// Returns false only when the settings hide the button and the form also refreshes
		/// automatically. For example, HideSearchButton true without automatic refresh still
		/// produces a button.
		/// </summary>
		public bool ShouldGenerateSearchButton()
		{
			var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			return settings.HideSearchButton == false ||
				   ((WebFormNode)this.FormDesignerPart.RootElement).HasAutomaticRefresh() == false;
		}

		/// <summary>
		/// A missing responsive layout object, or one not found in the cache, fails the pattern
		/// match and yields false rather than throwing.
		/// </summary>
		private bool LayoutSupportsGenericFilters()
		{
			if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.Bootstrap3)
				return false;

			if (LayoutObjectCache.GetLayoutObject(base.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, this.Model) is LayoutObject lo)
			{
				return lo.SupportsGenericFilters;
			}
			return false;
		}

		/// <summary>
		/// The &amp;&amp; short-circuits, so the layout is looked up only for Bootstrap3. The
		/// layout must list at least one clean-action control.
		/// </summary>
		public bool LayoutSupportsCleanFiltersAction()
		{
			return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Bootstrap3 &&
				((LayoutObject)LayoutObjectCache.GetLayoutObject(base.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.Model)).CleanActionControlList.Any();
		}

		internal bool ShouldIncludeGenericFilter()
		{
			return IncludeGenericFilter && LayoutSupportsGenericFilters();
		}

		/// <summary>
		/// Visible detailed filters plus an included generic filter give Combined, and detailed
		/// filters alone give Detailed. Generic alone gives Generic. With neither, column filters
		/// give OffSection and nothing gives Off.
		/// </summary>
		public FilterLayoutEnum GetFiltersLayout()
		{
			if (HasVisibleDetailedFilters())
			{
				if (this.ShouldIncludeGenericFilter())
				{
					return FilterLayoutEnum.Combined;
				}
				else
				{
					return FilterLayoutEnum.Detailed;
				}
			}
			else if (this.ShouldIncludeGenericFilter())
			{
				return FilterLayoutEnum.Generic;
			}
			else
			{
				if (ContainsColumnFilters())
				{
					return FilterLayoutEnum.OffSection;
				}
				else
				{
					return FilterLayoutEnum.Off;
				}
			}
		}

		/// <summary>
		/// A variable shown in a column counts even when it is not Visible. Elements that are not
		/// VariableNode evaluate to false through the null-conditional.
		/// </summary>
		internal bool HasVisibleFilterVariables()
		{
			return this.SelectElements(".//Variable").Any(v => (v as VariableNode)?.Visible == true ||
															   (v as VariableNode)?.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
		}

		/// <summary>
		/// Both conditions must hold: the variable is visible and displays in the Advanced area.
		/// </summary>
		internal bool HasVisibleDetailedFilters()
		{
			return this.SelectElements(".//Variable").Any(v => (v as VariableNode)?.Visible == true &&
															   (v as VariableNode)?.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Advanced);
		}

		internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
		{
			return GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
		}

		#region ----- [Help] -----
		public override int GetHelpPageId()
		{
			return 20000;
		}
		#endregion
	}
}
