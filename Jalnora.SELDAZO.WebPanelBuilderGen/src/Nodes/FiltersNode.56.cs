/*
 * Holds the filter settings of a grid node's filter area and renders that area as web form markup.
 * Settings cover the descriptions layout, summary generator, generic filter, clean-filters action
 * and responsive sizes. Each property is read from and written to the node's property bag.
 * IsVisibleProperty and GetDefaultValue resolve visibility and defaults by property name, mostly
 * from WebPanelDesignerSettings and the grid's responsive layout object. GetWebForm builds classic
 * table markup and GetAbstractWebForm builds responsive table markup; both put the search button
 * beside or below the filter fields. The remaining helpers emit start-event code for the
 * descendant Variable nodes and combine the generator type, layout capability flags and filter
 * visibility into layout decisions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Extensibility.Editors.Properties;
using Artech.Architecture.UI.Framework.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Editors.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Declares the three table controls whose names GetAbstractWebForm and
	/// GenerateSearchButtonAbstractForm resolve through GetControlNameFromId, each suffixed with
	/// the node's internal name.
	/// </summary>
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, 
		ControlVisibilityType_Enum.Always, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDef("SearchButtonControl", ControlType_Enum.Table,
		ControlVisibilityType_Enum.Always, "SearchButtonControl_{InternalName}", true)]
	[ControlDef("FilterContainerTable", ControlType_Enum.Table,
		ControlVisibilityType_Enum.Always, "FilterContainerTable_{InternalName}", true)]
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Properties

		/// <summary>
		/// Accepts Left or Top; when unset, GetDefaultValue takes it from the designer settings'
		/// FilterDescriptionLayout.
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { this.SetPropertyValue("DescriptionsLayout", value); }
		}

		/// <summary>
		/// References a Procedure, or none; its default comes from the settings'
		/// DefaultSummaryGenerator.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
		[NodePropertyDefinition]
		public KBObjectReference SummaryGenerator 
		{
			get { return GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
			set { this.SetPropertyValue("SummaryGenerator", value); }
		}

		[NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
		public string SummaryEmptyStateMessage
		{
			get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); }
			set { this.SetPropertyValue("SummaryEmptyStateMessage", value); }
		}

		/// <summary>
		/// Shown only when LayoutSupportsCleanFiltersAction is true; its default comes from the
		/// general settings instance, not from the web panel designer settings.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool IncludeCleanFiltersAction
		{
			get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
			set { this.SetPropertyValue("IncludeCleanFiltersAction", value); }
		}

		/// <summary>
		/// Shown only when the grid's layout object supports generic filters;
		/// ShouldIncludeGenericFilter requires both this flag and that support.
		/// </summary>
		[Category(@"Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("")]
		public bool IncludeGenericFilter
        {
			get { return GetPropertyValue<bool>("IncludeGenericFilter"); }
			set { this.SetPropertyValue("IncludeGenericFilter", value); }
		}

		/// <summary>
		/// When unset, GetConditionAttributesDefaultValue builds it from the grid's visible
		/// text-typed attributes and variables.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull=false)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[Category(@"Generic Filter")]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = true, AllowMissingObject = false)]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
			set { this.SetPropertyValue("GenericFilterConditionAttributes", value); }
		}

		/// <summary>
		/// Its default is built from the current GenericFilterConditionAttributes value, so the
		/// computed condition follows whatever attribute list is in effect.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
		[Category(@"Generic Filter")]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		public ConditionType GenericFilterCondition
		{
			get { return GetPropertyValue<ConditionType>("GenericFilterCondition"); }
			set { this.SetPropertyValue("GenericFilterCondition", value); }
		}

		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver((string)null)]
		[NodePropertyDefinition]
		[Category(@"Generic Filter")]
		public string GenericFilterInviteMessage
		{
			get { return GetPropertyValue<string>("GenericFilterInviteMessage"); }
			set { this.SetPropertyValue("GenericFilterInviteMessage", value); }
		}
		
		/// <summary>
		/// Takes its default from DefaultValue(true); GetDefaultValue has no case for this name and
		/// would throw for it.
		/// </summary>
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[NodePropertyDefinition]
		[Category(@"Generic Filter")]
		public bool GenericFilterSaveState
		{
			get { return GetPropertyValue<bool>("GenericFilterSaveState"); }
			set { this.SetPropertyValue("GenericFilterSaveState", value); }
		}

		/// <summary>
		/// Shown only under the Standard generator; GetAbstractWebForm passes it when laying out
		/// the filter fields.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

        #endregion Properties

		#region IDesignerNode

		/// <summary>
		/// Resolves visibility by property name; the four generic-filter detail properties share
		/// one rule, and any name not listed throws a WebPanelDesignerException that names the
		/// property and the node path.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
                case "ResponsiveSizes":
                    // Casts the root element to WebFormNode, so the root is expected to be a web
                    // form node.
                    return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Standard;
				case "IncludeGenericFilter":
					return LayoutSupportsGenericFilters();
				case "GenericFilterCondition":
				case "GenericFilterConditionAttributes":
				case "GenericFilterSaveState":
				case "GenericFilterInviteMessage":
					return ShouldIncludeGenericFilter();
				case "IncludeCleanFiltersAction":
					return LayoutSupportsCleanFiltersAction();
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// Returns true with a value for each known name, except ResponsiveSizes, which returns
		/// false when the helper yields null so that no default is applied; unknown names throw.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return value != null;

				case "DescriptionsLayout":
					value = settings.FilterDescriptionLayout;
					return true;

				case "SummaryGenerator":
					value = settings.DefaultSummaryGenerator;
					return true;

				case "SummaryEmptyStateMessage":
					value = settings.SummaryEmptyStateMessage;
					return true;

				case "IncludeGenericFilter":
					value = settings.IncludeGenericFilter;
					return true;
				
				case "GenericFilterConditionAttributes":
					value = GetConditionAttributesDefaultValue();
					return true;
				
				case "GenericFilterCondition":
					// Resolves the generic search variable's name on the parent and combines it
					// with the condition attributes to form the default string-search condition.
					value = Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetDefaultConditionForStringSearch(this.Model, Parent.GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
					return true;

				case "GenericFilterInviteMessage":
					value = settings.GenericFilterInviteMessage;
					return true;

				case "IncludeCleanFiltersAction":
					value = Jalnora.SELDAZO.Common.Entities.K2BGeneralSettings.Instance.GetPropertyValue<bool>("IncludeCleanFiltersAction");
					return true;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
		}

		#endregion IDesignerNode

		#region Private Methods

		/// <summary>
		/// Returns an empty list when the parent is not a grid. Otherwise it collects visible grid
		/// attributes, then visible variables loaded from attributes, keeping only CHARACTER,
		/// VARCHAR, LONGVARCHAR and GX_EMAIL types that are not formulas. It adds each entity key
		/// once. For example, a grid showing CustomerName (VARCHAR) and CustomerId (numeric), plus
		/// a variable based on CustomerName, yields just CustomerName.
		/// </summary>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList referencedAttrs = new AttributeReferenceList();
			if (!(Parent is BaseGridNode))
				return referencedAttrs;

			BaseGridNode grid = Parent as BaseGridNode;
			foreach (IGridAttributeNode att in grid.GridAttributes.Where(att => att.Visible))
			{
				Attribute attribute = att.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
				// Formula attributes are excluded from the generic filter condition.
				if (attribute.GetPropertyValue<bool>("idATTISFORMULA"))
					continue;
				
				switch (attribute.Type)
				{
					case eDBType.CHARACTER:
					case eDBType.VARCHAR:
					case eDBType.LONGVARCHAR:
					case eDBType.GX_EMAIL:
						// All(!=) is true when the key is not yet in the list, and also on an
						// empty list, so the negation skips only duplicates.
						if (!referencedAttrs.ReferencedAttributes.All(refAtt => refAtt.EntityKey != att.Attribute.EntityKey))
							continue;
						referencedAttrs.ReferencedAttributes.Add(att.Attribute);
						break;
				}
			}

			foreach (IGridVariableNode var in grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
			{
				// A variable is compared by its BasedOn key, so a variable based on an attribute
				// already taken from the grid attributes is not added again.
				Attribute attribute = var.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Attribute;
				if (attribute.GetPropertyValue<bool>("idATTISFORMULA"))
					continue;
				
				switch (attribute.Type)
				{
					case eDBType.CHARACTER:
					case eDBType.VARCHAR:
					case eDBType.LONGVARCHAR:
					case eDBType.GX_EMAIL:
						if (!referencedAttrs.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
							continue;
						referencedAttrs.ReferencedAttributes.Add(new KBObjectReference(attribute));
						break;
				}
			}
			return referencedAttrs;
		}

		#endregion

		#region IGetRowsCells Members

		/// <summary>
		/// Delegates to the shared helper with this node as the section.
		/// </summary>
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		#endregion

		#region IWebFormGenerator Members

		/// <summary>
		/// Writes an outer section holding a header section with the title text block, then an
		/// inner section with FilterContainerTable. The filter fields go in the first cell, and the
		/// search button goes either in a second cell of the same row or in a cell on a new row.
		/// </summary>
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(WebForm.BeginTable(string.Empty, "FilterContainerTable"));
			// This row and cell stay open through the fields and the optional button; the single
			// closing tags after the if block end whichever cell is open last.
			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

			if (ShouldGenerateSearchButton())
			{
				string script = GenerateSearchButtonWebForm(eventName, settings);
				// Only the exact string Right keeps the button in the same row; any other value,
				// including null, puts it on its own row.
				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append("</TD><TD class=\"SearchButtonCell\">");
				}
				else
				{
					sb.Append("</TD></TR>");
					sb.Append("<TR><TD class=\"SearchButtonCell\">");
				}
				sb.Append(script);
			}
			sb.Append("</TD></TR>");
			sb.Append(WebForm.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			// Closes the inner section and then the outer section opened first.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		/// <summary>
		/// Without an image, renders a text button captioned with settings.Search. With an image,
		/// renders an image button that gets an alt parameter only when a tooltip is set. The event
		/// name is empty when the grid does not generate a search event.
		/// </summary>
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			string buttonsForm = string.Empty;
			Dictionary<string, object> parameters;
			if (((WebPanelDesignerSettings)settings).SearchButtonImage == null)
			{
				buttonsForm = WebForm.Button(string.Empty, ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(),
						((WebPanelDesignerSettings)settings).Search, (string)eventName);
			}
			else
            {
				parameters = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
				{
					parameters.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
                }
				buttonsForm = WebForm.Image(string.Empty, ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(),
						((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(), (string)eventName, (string)((WebPanelDesignerSettings)settings).SearchButtonTooltip, parameters);
			}
			return buttonsForm;
		}

		/// <summary>
		/// Uses the grid's GridSearch event name only when the grid generates a search; otherwise
		/// the button is bound to an empty event name.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
            StringBuilder sb = new StringBuilder();
            BaseGridNode grid = Parent as BaseGridNode;
            if (grid.ShouldGenerateGridSearch())
            {
			    GenerateFiltersWebForm((string)grid.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
            }
            else
            {
			    GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
            }

			return sb.ToString();
		}

		/// <summary>
		/// Wraps the hidden markup of the direct children in one section. Unlike the .//Variable
		/// queries used elsewhere, nested variables are not reached.
		/// </summary>
		internal string GetHiddenWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			// Only the variable children produce hidden markup; other children are skipped.
			foreach (VariableNode var in this.Children.OfType<VariableNode>())
			{
				sb.Append(var.GetHiddenWebForm());
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			return sb.ToString();
		}

		#endregion

		#region IAbstractWebFormGenerator Members

		/// <summary>
		/// Opens the main responsive table sized by the settings' SearchButtonResponsiveSizes. Its
		/// first cell holds the container table that receives the filter fields, and the button row
		/// or cell follows the same Right rule as the classic form.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			WebFormNode rootNode = this.FormDesignerPart.RootElement as WebFormNode;
			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, (string)GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			string controlTable = (string)GetControlNameFromId("FilterContainerTable");
			// Adds the container table's generated name to the root node's NonDeletableTables
			// before the fields are written into it.
			rootNode.NonDeletableTables.Add(controlTable);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(controlTable, ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(WebLayoutHelper.EndTableCell());
			if (ShouldGenerateSearchButton())
			{
				string buttons = GenerateSearchButtonAbstractForm(settings);
				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(buttons);
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				else
				{
					sb.Append(WebLayoutHelper.EndTableRow());
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(buttons);
					sb.Append(WebLayoutHelper.EndTableCell());
				}
			}
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			return sb.ToString();
		}

		/// <summary>
		/// Always binds to the parent grid's GridSearch event name, whether or not the grid
		/// generates a search. The image variant passes the event through an eventGX parameter and
		/// always sets title, even to an empty tooltip, while alt is added only for a non-empty
		/// tooltip.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
            string script = (string)(Parent as BaseGridNode).GetEventNameFromId("GridSearch");
            string buttons;
			Dictionary<string, object> parameters;

            if (settings.SearchButtonImage == null)
            {
                buttons = WebLayoutHelper.Button((string)GetControlNameFromId("SearchButtonControl"),
                                                 settings.SearchButtonClass.ToString(),
                                                 settings.Search,
                                                 script);
            }
            else
            {
                parameters = new Dictionary<string, object>();
                parameters.Add("eventGX", script);
                parameters.Add("title", settings.SearchButtonTooltip);
                if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
                    parameters.Add("alt", settings.SearchButtonTooltip);
                buttons = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image((string)GetControlNameFromId("SearchButtonControl"),
                                                                               settings.SearchButtonClass.ToString(),
                                                                               settings.SearchButtonImage.ToString(),
                                                                               parameters);
            }

            return buttons;
		}

		#endregion

		#region Context Generation

		/// <summary>
		/// The advanced filters child, when present, writes its code first; then every descendant
		/// Variable appends its initialization in element order.
		/// </summary>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			var advancedFilters = base.GetChildByType<AdvancedFilters>();
			if (advancedFilters != null)
				advancedFilters.AppendBeforeFilterValueChangeInitializationCode(sbStart);
			foreach (VariableNode variable in this.SelectElements(".//Variable"))
			{
				variable.AppendFilterInitializationCode(sbStart);
			}
		}

		/// <summary>
		/// Runs after load state: advanced filters code comes first, then each descendant
		/// Variable's multiple-filter start code, followed by its previous-value assignment when
		/// the grid asks for previous-value filters.
		/// </summary>
		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			var advancedFilters = base.GetChildByType<AdvancedFilters>();
			if (advancedFilters != null)
			{
				advancedFilters.AppendAfterFilterValueChangeInitializationCode(sbStart);
			}
			BaseGridNode grid = base.GetParent<BaseGridNode>();
			// Evaluated once, before the loop, and applied to every variable.
			bool fillPreviousValues = grid.ShouldGeneratePreviousValueFilters();

			foreach (VariableNode variable in this.SelectElements(".//Variable"))
			{
				variable.AppendMultipleFiltersStartCode(sbStart);
				if (fillPreviousValues)
					variable.AppendPreviousValueFilterAssignment(sbStart);
			}
		}

		#endregion

		#region Cleaf

		/// <summary>
		/// Checks run in order: the SIP generator gives false, then a cleared
		/// IncludeCleanFiltersAction gives false, then a layout flag for global support gives true.
		/// Otherwise the answer depends on the filter layout. For example, visible variables plus
		/// an included generic filter give Combined, which returns
		/// SupportsCleanFiltersActionCombined.
		/// </summary>
		internal bool ShouldGenerateCleanFilterAction()
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SIP)
			{
				return false;
			}

			if (!IncludeCleanFiltersAction)
				return false;

            Jalnora.SELDAZO.Common.LayoutObject refLayout = (Jalnora.SELDAZO.Common.LayoutObject)Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(
					this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.Model);
			if (refLayout.SupportsCleanFiltersActionGlobal)
				return true;

            FilterLayoutEnum filtersLayout = GetFiltersLayout();
			switch (filtersLayout)
			{
				case FilterLayoutEnum.NoFilters:
					return false;
				case FilterLayoutEnum.Combined:
					return refLayout.SupportsCleanFiltersActionCombined;
				case FilterLayoutEnum.OnlyDetailed:
					return refLayout.SupportsCleanFiltersActionOnlyDetailed;
				case FilterLayoutEnum.OnlyGeneric:
					return refLayout.SupportsCleanFiltersActionOnlyGeneric;
			}

			// Reached only for a layout value outside the four handled cases.
			return false;
		}

		#endregion Cleaf

		#region FILTERS

		/// <summary>
		/// The button is left out only when HideSearchButton is set and the root form also has
		/// automatic refresh; if either is false, it is generated.
		/// </summary>
		public bool ShouldGenerateSearchButton()
		{
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			return !settings.HideSearchButton || !(this.FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh();
		}

		/// <summary>
		/// Maps two flags to four layouts: detailed plus generic gives Combined, detailed only
		/// gives OnlyDetailed, generic only gives OnlyGeneric, and neither gives NoFilters.
		/// </summary>
		public FilterLayoutEnum GetFiltersLayout()
		{
			bool includeGenericFilter = ShouldIncludeGenericFilter();
			if (HasVisibleDetailedFilters())
			{
				if (includeGenericFilter)
					return FilterLayoutEnum.Combined;
				else
					return FilterLayoutEnum.OnlyDetailed;
			}

			if (includeGenericFilter)
				return FilterLayoutEnum.OnlyGeneric;
			return FilterLayoutEnum.NoFilters;
		}

		internal bool HasVisibleDetailedFilters()
		{
			// True when any descendant Variable element is visible; each element is read as a
			// VariableNode.
			return this.SelectElements(".//Variable").Any(v => (v as VariableNode).Visible);
		}

		internal bool ShouldIncludeGenericFilter()
		{
			return this.IncludeGenericFilter && LayoutSupportsGenericFilters();
		}

		/// <summary>
		/// False for any generator other than Standard and when no layout object is found. A
		/// missing layout reference passes a null key to the cache lookup.
		/// </summary>
		private bool LayoutSupportsGenericFilters()
		{
			WebFormNode rootNode = this.FormDesignerPart.RootElement as WebFormNode;
			if (rootNode.WebFormGenerator != WebFormGenerators_Enum.Standard)
				return false;

			var layoutRef = this.GetParent<BaseGridNode>().ResponsiveLayoutObject;
            var refLayout = (Jalnora.SELDAZO.Common.LayoutObject)Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(
					layoutRef?.EntityKey, this.Model);
			if (refLayout == null)
				return false;

			return refLayout.SupportsGenericFilters;
		}

		/// <summary>
		/// True only under the Standard generator when the layout object is found and its
		/// CleanActionControlList has at least one entry; a missing layout yields null, which the
		/// == true comparison turns into false.
		/// </summary>
		public bool LayoutSupportsCleanFiltersAction()
		{
			return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Standard
					&& ((Jalnora.SELDAZO.Common.LayoutObject)Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(
					this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, this.Model))?.CleanActionControlList.Any() == true;
		}

		#endregion

		#region HELP

		/// <summary>
		/// Returns the same fixed help page id for every filters node.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20000;
		}
		
		#endregion HELP
	}
}
