/*
 * Represents a filters section placed under a grid node in the web panel designer. It exposes
 * designer properties whose defaults and visibility are worked out in GetDefaultValue and
 * IsVisibleProperty from the panel settings, the general settings and the parent grid. It writes
 * filter markup either as HTML tables (GetWebForm) or as a responsive abstract layout
 * (GetAbstractWebForm), with the filter attributes first and an optional search button. It also
 * has its descendant Variable nodes add start-event code, and works out the filter layout and
 * whether a clean-filters action is supported from the parent grid's cached layout object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Linq;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The three ControlDef ids declared here are the ids later passed to GetControlNameFromId in
	/// GetAbstractWebForm and GenerateSearchButtonAbstractForm.
	/// </summary>
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]

	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.LayoutControl, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDef("FilterContainerTable", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.LayoutControl, "FilterContainerTable_{InternalName}", true)]
	[ControlDef("SearchButtonControl", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.LayoutControl, "SearchButtonControl_{InternalName}", true)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Description Properties

		/// <summary>
		/// The default comes from settings.FilterDescriptionLayout in GetDefaultValue, and Values
		/// limits the choice to Left or Top.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(Values = "{Left;Top}")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		#endregion


		#region Filters

		/// <summary>
		/// The default depends on the FilterSummaryRender general setting; see the SummaryGenerator
		/// case in GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Procedure), AllowMissingObject=false, AllowNone = true)]
		[BaseDesignerNodeDefaultValueResolver("")]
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
		/// Shown only when LayoutSupportsCleanFiltersAction is true. Turning it on does not by
		/// itself enable the action, because ShouldGenerateCleanFilterAction also checks the
		/// generator and the layout.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("")]
		public bool IncludeCleanFiltersAction
		{
			get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
			set { SetPropertyValue("IncludeCleanFiltersAction", value); }
		}

		#region Generic Filter

		/// <summary>
		/// Shown only for the Abstract generator with a layout that supports generic filters, and
		/// it takes effect only through ShouldIncludeGenericFilter, which repeats that layout
		/// check.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool IncludeGenericFilter
		{
			get { return GetPropertyValue<bool>("IncludeGenericFilter"); }
			set { SetPropertyValue("IncludeGenericFilter", value); }
		}

		/// <summary>
		/// The default is built by GetConditionAttributesDefaultValue from the parent grid's
		/// visible text-typed attributes and attribute-based variables.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition(NotNull = false)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowMissingObject=false, AllowNone = true)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
			set { SetPropertyValue("GenericFilterConditionAttributes", value); }
		}

		/// <summary>
		/// The resolver names GenericFilterConditionAttributes because the default condition is
		/// built from that property's current value.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		public ConditionType GenericFilterCondition
		{
			get { return GetPropertyValue<ConditionType>("GenericFilterCondition"); }
			set { SetPropertyValue("GenericFilterCondition", value); }
		}

		[BaseDesignerNodeDefaultValueResolver((string)null)]
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		public string GenericFilterInviteMessage
		{
			get { return GetPropertyValue<string>("GenericFilterInviteMessage"); }
			set { SetPropertyValue("GenericFilterInviteMessage", value); }
		}

		/// <summary>
		/// The default comes from DefaultValue(true), not from GetDefaultValue, which has no case
		/// for this name.
		/// </summary>
		[Category("Generic Filter")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		public bool GenericFilterSaveState
		{
			get { return GetPropertyValue<bool>("GenericFilterSaveState"); }
			set { SetPropertyValue("GenericFilterSaveState", value); }
		}
		#endregion

		/// <summary>
		/// Shown only when the root web form uses the Abstract generator, the only path that reads
		/// ResponsiveSizes.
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

		#region Node IsVisibleResolver
		/// <summary>
		/// Maps each property carrying a visible resolver to its check. Any other name throws
		/// WebPanelDesignerException with the name and this node's Path, so a new property given a
		/// visible resolver needs a case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "GenericFilterConditionAttributes":
				case "GenericFilterInviteMessage":
				case "GenericFilterCondition":
				case "GenericFilterSaveState":
					return ShouldIncludeGenericFilter();
				case "IncludeGenericFilter":
					return LayoutSupportsGenericFilters();
				case "IncludeCleanFiltersAction":
					return LayoutSupportsCleanFiltersAction();
				case "ResponsiveSizes":
					return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
			}
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}
		#endregion
		#region Node DefaultValue

		/// <summary>
		/// Returns true with the default in value, except for ResponsiveSizes, where false means no
		/// default was found. Names with no case throw, as in IsVisibleProperty.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			value = null;
			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			switch (propertyName)
			{
				case "DescriptionsLayout":
					// Get the default value from the FilterDescriptionLayout setting
					value = settings.FilterDescriptionLayout;
					return true;
				case "SummaryGenerator":{
						// When FilterSummaryRender is None the default comes from the panel
						// settings. Otherwise the procedure K2BGetTagCollectionForFilterValues is
						// looked up in the model; if it is absent, value stays null and the method
						// still returns true.
						if(((Jalnora.Common.Properties.PropertiesObject)K2BGeneralSettings.GetK2BGeneralSettings(Model)).GetPropertyValue<Jalnora.SELDAZO.Common.FilterSummaryRender_Enum>("FilterSummaryRender") == Jalnora.SELDAZO.Common.FilterSummaryRender_Enum.None){						
							value = settings.DefaultSummaryGenerator;
						}else{
							Jalnora.Genexus.Common.Objects.Procedure defaultGen = Jalnora.Genexus.Common.Objects.Procedure.Get(Model, new QualifiedName("K2BGetTagCollectionForFilterValues"));
							if (defaultGen != null){
								value = new KBObjectReference(defaultGen);
							}
						}
						return true;
					}
				case "SummaryEmptyStateMessage":
					value = settings.SummaryEmptyStateMessage;
					return true;
				case "IncludeCleanFiltersAction":
					// This reads K2BGeneralSettings.Instance, while the SummaryGenerator case
					// reads GetK2BGeneralSettings(Model).
					value = ((Jalnora.Common.Properties.PropertiesObject)K2BGeneralSettings.Instance).GetPropertyValue<bool>("IncludeCleanFiltersAction");
					return true;
				case "IncludeGenericFilter":
					value = settings.IncludeGenericFilter;
					return true;
				case "GenericFilterConditionAttributes":
					value = GetConditionAttributesDefaultValue();
					return true;
				case "GenericFilterCondition":
					// Uses the parent's variable name for the LanviRaGenericSearchField id
					// together with the current GenericFilterConditionAttributes, so this default
					// follows whatever attributes are set.
					value = Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetDefaultConditionForStringSearch(Model, ((BaseDesignerNode)Parent).GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
					return true;
				case "GenericFilterInviteMessage":
					value = settings.GenericFilterInviteMessage;
					return true;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return value != null;
			}
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Returns an empty list unless the parent is a BaseGridNode. It first takes visible grid
		/// attributes, then visible grid variables loaded from attributes, skipping formulas,
		/// non-text types and keys already taken. For example, visible CustomerName (VARCHAR),
		/// CustomerId (numeric) and a variable based on CustomerName give one entry, CustomerName.
		/// </summary>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList referenceAttributes = new AttributeReferenceList();

			if (Parent is BaseGridNode)
			{
				BaseGridNode grid = Parent as BaseGridNode;
				foreach (IGridAttributeNode gridAtt in grid.GridAttributes.Where(att => att.Visible))
				{
					Jalnora.Genexus.Common.Objects.Attribute attribute = gridAtt.Attribute.GetKBObject(((FormDesignerPart)FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.Attribute;
					// Formula attributes are left out of the generic search condition.
					if (((Jalnora.Common.Properties.PropertiesObject)attribute).GetPropertyValue<bool>("idATTISFORMULA"))
						continue;
					// Only the four types listed (VARCHAR, LONGVARCHAR, GUID, CHARACTER) are kept;
					// every other type is skipped.
					if (attribute.Type != Jalnora.Genexus.Common.eDBType.VARCHAR
						&& attribute.Type != Jalnora.Genexus.Common.eDBType.LONGVARCHAR
						&& attribute.Type != Jalnora.Genexus.Common.eDBType.GUID
						&& attribute.Type != Jalnora.Genexus.Common.eDBType.CHARACTER)
						continue;
					// All is true when no existing entry has this entity key, so the skip fires
					// only on a duplicate. On an empty list All is true and the first attribute is
					// added.
					if (!referenceAttributes.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
						continue;
					referenceAttributes.ReferencedAttributes.Add(gridAtt.Attribute);
				}

				foreach (IGridVariableNode var in grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
				{
					Jalnora.Genexus.Common.Objects.Attribute att = var.BasedOn.GetTypedObject(((FormDesignerPart)FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.Attribute;
					if (((Jalnora.Common.Properties.PropertiesObject)att).GetPropertyValue<bool>("idATTISFORMULA"))
						continue;
					if (att.Type != Jalnora.Genexus.Common.eDBType.VARCHAR
						&& att.Type != Jalnora.Genexus.Common.eDBType.LONGVARCHAR
						&& att.Type != Jalnora.Genexus.Common.eDBType.GUID
						&& att.Type != Jalnora.Genexus.Common.eDBType.CHARACTER)
						continue;
					// Compares against the variable's BasedOn key, so a variable based on an
					// attribute already added by the first loop is skipped.
					if (!referenceAttributes.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
						continue;
					referenceAttributes.ReferencedAttributes.Add(new KBObjectReference(att));
				}
			}
			return referenceAttributes;
		}
		#endregion

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		#region Filters code generation

		/// <summary>
		/// Builds the HTML form: an outer section, a header section with the title text block, then
		/// a section holding FilterContainerTable. Filter attributes go in the first cell, and the
		/// search button goes either in a second cell of the same row or in a new row. The trailing
		/// "&lt;/TD&gt;&lt;/TR&gt;" closes whichever cell is still open, and the two EndSection
		/// calls close the inner and outer sections.
		/// </summary>
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(WebForm.BeginTable("", "FilterContainerTable"));
			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");
			if (ShouldGenerateSearchButton())
			{
				string searchButton = GenerateSearchButtonWebForm(eventName, settings);
				// Right gives <TR><TD>filters</TD><TD class="SearchButtonCell">button</TD></TR>;
				// any other value gives <TR><TD>filters</TD></TR><TR><TD
				// class="SearchButtonCell">button</TD></TR>.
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
			sb.Append(WebForm.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		/// <summary>
		/// The parameters are typed object and cast back inside. A configured image becomes a
		/// clickable image, with an alt attribute only when the tooltip is non-empty; otherwise a
		/// text button labelled settings.Search is made. Both are bound to eventName, which may be
		/// empty.
		/// </summary>
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			WebPanelDesignerSettings buttonSettings = settings as WebPanelDesignerSettings;
			string img;
			if (buttonSettings.SearchButtonImage != null)
			{
				Dictionary<string, object> parameters = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(buttonSettings.SearchButtonTooltip))
					parameters.Add("alt", buttonSettings.SearchButtonTooltip);
				img = WebForm.Image("", buttonSettings.SearchButtonClass.ToString(), buttonSettings.SearchButtonImage.ToString(), (string)eventName, buttonSettings.SearchButtonTooltip, parameters);
			}
			else
			{
				img = WebForm.Button("", buttonSettings.SearchButtonClass.ToString(), buttonSettings.Search, (string)eventName);
			}
			return img;
		}

		/// <summary>
		/// Expects the parent to be a BaseGridNode. The search button gets the grid's GridSearch
		/// event only when the grid generates grid search; otherwise it gets an empty event name.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			BaseGridNode grid = Parent as BaseGridNode;
			if (grid.ShouldGenerateGridSearch())
				GenerateFiltersWebForm(grid.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
			else
				GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
			return sb.ToString();
		}

		/// <summary>
		/// Puts each child's hidden markup in one section, treating every child as a VariableNode
		/// in the foreach.
		/// </summary>
		internal string GetHiddenWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

			foreach (VariableNode var in Children)
			{
				sb.Append(var.GetHiddenWebForm());
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			return sb.ToString();
		}


		/// <summary>
		/// Validates IGenerator.GetAbstractWebForm
		/// </summary>
		/// <param name="webFormPart"></param>
		/// <returns></returns>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			//Get the setting in order to use it in WebForm txt.
			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			// The root WebFormNode is needed below to register the inner table name in its
			// NonDeletableTables list.
			WebFormNode webFormNode = ((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode;

			StringBuilder sb = new StringBuilder();
			//To generate the inner table so we can refresh it without refreshing the header
			sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			// Filters sit in an inner table inside the outer responsive table, so the inner table
			// can be refreshed on its own. Its name comes from the FilterContainerTable control id
			// declared on the class.
			string innerTableName = GetControlNameFromId("FilterContainerTable");
			webFormNode.NonDeletableTables.Add(innerTableName);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(innerTableName, ResponsiveSizes, this, ref sb, webFormPart);

			sb.Append(WebLayoutHelper.EndTableCell());

			// Works like the HTML layout: Right adds a cell to the current row, any other value
			// starts a new row. Here the filter cell was already closed above, so the button cell
			// is closed on its own before the final EndTableRow.
			if (ShouldGenerateSearchButton())
			{
				string searchButton = GenerateSearchButtonAbstractForm(settings);

				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append(WebLayoutHelper.BeginTableCell());
				}
				else
				{
					sb.Append(WebLayoutHelper.EndTableRow());
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
				}

				sb.Append(searchButton);

				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());

			return sb.ToString();
		}

		/// <summary>
		/// Always binds the button to the parent grid's GridSearch event, without the
		/// ShouldGenerateGridSearch check made in GetWebForm. The image variant passes the event
		/// through the eventGX parameter and always sets title, but adds alt only for a non-empty
		/// tooltip.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			BaseGridNode baseGridNode = (Parent as BaseGridNode);
			string eventName = baseGridNode.GetEventNameFromId("GridSearch");
			string searchButton;

			if (settings.SearchButtonImage != null)
			{
				Dictionary<string, object> parameters = new Dictionary<string, object>();
				parameters.Add("eventGX", eventName);
				parameters.Add("title", settings.SearchButtonTooltip);
				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
					parameters.Add("alt", settings.SearchButtonTooltip);
				searchButton = WebLayoutHelper.Image(GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), parameters);
			}
			else
			{
				searchButton = WebLayoutHelper.Button(GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, eventName);
			}

			return searchButton;
		}

		/// <summary>
		/// Appends any required code for filters to start event
		/// </summary>
		/// <param name="sbStart"></param>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			// The .//Variable path reaches Variable elements at any depth below this node, not
			// only direct children; ContainsFilter and the other Variable queries here use the
			// same path.
			foreach (VariableNode var in this.SelectElements(".//Variable"))
			{
				var.AppendFilterInitializationCode(sbStart);
			}
		}

		public bool ContainsFilter(VariableNode var)
		{
			return SelectElements(".//Variable").Contains(var);
		}


		/// <summary>
		/// Appends any required code for filters for start event ( or other events)
		/// </summary>
		/// <param name="sbStart"></param>
		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			// The previous-value check is read once from the parent grid. Every variable gets its
			// multiple-filter start code, and only grids that generate previous-value filters also
			// get each variable's previous-value assignment.
			bool isTransactionGridWithPrevious = base.GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();
			foreach (VariableNode var in this.SelectElements(".//Variable"))
			{
				var.AppendMultipleFiltersStartCode(sbStart);
				if (!isTransactionGridWithPrevious)
					continue;
				var.AppendPreviousValueFilterAssignment(sbStart);
			}
		}

		/// <summary>
		/// Joins each matching filter's active condition in parentheses with " or "; for example,
		/// conditions X and Y give "(X) or (Y)". With no column filters the result is an empty
		/// string.
		/// </summary>
		internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
		{
			IEnumerable<VariableNode> filters = GetColumnFiltersForColumn(item);

			return string.Join(" or ", filters.Select(var => "(" + var.GetIsActiveFilterCondition() + ")"));
		}

		/// <summary>
		/// True when any child variable's effective display is Column, which is the input
		/// GetFiltersLayout uses to pick OffSectionOnly.
		/// </summary>
		internal bool ContainsColumnFilters()
		{
			return GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
		}

		/// <summary>
		/// HTML forms or a switched-off property give false. A layout with global clean-action
		/// support gives true; otherwise the answer depends on GetFiltersLayout. For example, a
		/// generic filter with no visible section filters gives GenericOnly, so
		/// SupportsCleanFiltersActionOnlyGeneric decides, and None gives false.
		/// </summary>
		internal bool ShouldGenerateCleanFilterAction()
		{
			if ((((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML || IncludeCleanFiltersAction==false)
				return false;

			// Unlike the other layout lookups in this class, this one uses no null-conditional
			// operators, so the parent grid is expected to have a ResponsiveLayoutObject that the
			// cache resolves.
			LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, Model);

			if (layoutObject.SupportsCleanFiltersActionGlobal)
				return true;

			switch (GetFiltersLayout())
			{
				case FilterLayoutEnum.Both:
					return layoutObject.SupportsCleanFiltersActionCombined;
				case FilterLayoutEnum.DetailedOnly:
					return layoutObject.SupportsCleanFiltersActionOnlyDetailed;
				case FilterLayoutEnum.GenericOnly:
					return layoutObject.SupportsCleanFiltersActionOnlyGeneric;
				case FilterLayoutEnum.OffSectionOnly:
					return layoutObject.SupportsCleanFiltersActionOnlyOffSection;
				default:
					return false;
			}
		}

		/// <summary>
		/// The button is left out only when HideSearchButton is set and the form also refreshes
		/// automatically; either condition alone keeps it.
		/// </summary>
		public bool ShouldGenerateSearchButton()
		{
			var settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			var webFormNode = ((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode;

			return !settings.HideSearchButton || !webFormNode.HasAutomaticRefresh();
		}

		/// <summary>
		/// Gives false for non-Abstract generators, and the null-conditionals also give false when
		/// the grid has no layout object or the cache returns none.
		/// </summary>
		private bool LayoutSupportsGenericFilters()
		{
			if ((((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
				return false;

			return LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, Model)?.SupportsGenericFilters ?? false;
		}


		public bool LayoutSupportsCleanFiltersAction()
		{
			if ((((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
				return false;

			var layout = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, Model);

			// Clean-filters support here means the layout defines at least one clean-action
			// control.
			return layout?.CleanActionControlList.Any() ?? false;
		}

		/// <summary>
		/// Requires both the user property and layout support, so a switched-on property is ignored
		/// after a layout change that drops generic filters.
		/// </summary>
		internal bool ShouldIncludeGenericFilter()
		{
			return IncludeGenericFilter && LayoutSupportsGenericFilters();
		}

		/// <summary>
		/// The checks run in priority order. With the generic filter on, Both or GenericOnly is
		/// chosen whatever column filters exist. With it off, column filters and no visible section
		/// filters give OffSectionOnly, visible section filters give DetailedOnly, and anything
		/// else gives None.
		/// </summary>
		public FilterLayoutEnum GetFiltersLayout()
		{
			if (ShouldIncludeGenericFilter() && HasVisibleDetailedFilters())
				return FilterLayoutEnum.Both;
			if (ShouldIncludeGenericFilter() && !HasVisibleDetailedFilters())
				return FilterLayoutEnum.GenericOnly;
			if (ContainsColumnFilters() && !HasVisibleDetailedFilters())
				return FilterLayoutEnum.OffSectionOnly;
			if (!(ShouldIncludeGenericFilter()) && HasVisibleDetailedFilters())
				return FilterLayoutEnum.DetailedOnly;

			return FilterLayoutEnum.None;
		}

		/// <summary>
		/// A column filter counts even when it is not visible, because either condition is enough.
		/// </summary>
		internal bool HasVisibleFilterVariables()
		{
			return this.SelectElements(".//Variable").Any(v => (v as VariableNode).Visible || (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
		}
		
		/// <summary>
		/// Only visible filters shown in the Section count, so column filters never make this true.
		/// </summary>
		internal bool HasVisibleDetailedFilters()
		{
			return this.SelectElements(".//Variable").Any(v => (v as VariableNode).Visible && (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Section);
		}

		#endregion

		/// <summary>
		/// Yields the child variables whose IsFilterForColumn accepts the given grid item;
		/// GetContainsActiveFilterConditionForColumn joins their conditions.
		/// </summary>
		internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
		{
			return GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
		}

		#region Helper method
		public override int GetHelpPageId()
		{
			return 20000;
		}
		#endregion
	}
}
