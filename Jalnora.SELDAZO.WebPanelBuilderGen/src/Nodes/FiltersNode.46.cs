/*
 * Builds the filter section that sits above a grid in a web panel designer, and the start-event
 * code for its filter variables. Node properties get their visibility and defaults from
 * IsVisibleProperty and GetDefaultValue, which switch on the property name. Markup comes out in
 * two forms. GetWebForm writes classic table HTML through GenerateFiltersWebForm, and
 * GetAbstractWebForm writes a responsive layout. Both put the attribute rows first, then an
 * optional search button beside or below them. Layout decisions read the parent grid's responsive
 * layout object, and most methods expect the parent to be a BaseGridNode.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each ControlDef declares a control id that GetControlNameFromId later resolves. The name
	/// pattern embeds {InternalName}, so the generated control name carries this node's internal
	/// name.
	/// </summary>
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.Generic, ControlVisibilityType_Enum.ShowWithValues, "MainFilterResponsiveTable_{InternalName}", true)]
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("SearchButtonControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.ShowWithValues, "SearchButtonControl_{InternalName}", true)]
	[ControlDef("FilterContainerTable", ControlType_Enum.Generic, ControlVisibilityType_Enum.ShowWithValues, "FilterContainerTable_{InternalName}", true)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Override Properties

		#region Apariencia

		/// <summary>
		/// Only Left or Top are offered. The default comes from the designer settings'
		/// FilterDescriptionLayout through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{ 
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}
		#endregion

		/// <summary>
		/// The default depends on the general FilterSummaryRender setting; see the SummaryGenerator
		/// case in GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Procedure), AllowNone = true, AllowMissingObject = false)]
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

		#region Clean filters
		/// <summary>
		/// Shown only when the responsive layout lists clean-action controls
		/// (LayoutSupportsCleanFiltersAction). The default is read from the general settings.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("")]
		public bool IncludeCleanFiltersAction
		{
			get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
			set { SetPropertyValue("IncludeCleanFiltersAction", value); }
		}
		#endregion

		#region Generic Filter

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
		/// The default is built by GetConditionAttributesDefaultValue from the grid's visible
		/// string-typed attributes. NotNull = false lets the list be left unset.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = false)]
		[Category("Generic Filter")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
			set { SetPropertyValue("GenericFilterConditionAttributes", value); }
		}

		/// <summary>
		/// The default resolver names GenericFilterConditionAttributes, and GetDefaultValue builds
		/// this condition from that list and the generic search variable.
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

		[BaseDesignerNodeDefaultValueResolver(null)]
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		public string GenericFilterInviteMessage
		{
			get { return GetPropertyValue<string>("GenericFilterInviteMessage"); }
			set { SetPropertyValue("GenericFilterInviteMessage", value); }
		}

		/// <summary>
		/// This uses a plain DefaultValue(true), so GetDefaultValue has no case for it. Only its
		/// visibility goes through IsVisibleProperty.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[DefaultValue(true)]
		public bool GenericFilterSaveState
		{
			get { return GetPropertyValue<bool>("GenericFilterSaveState"); }
			set { SetPropertyValue("GenericFilterSaveState", value); }
		}
		#endregion

		#region Responsive

		/// <summary>
		/// Visible only for the responsive generator. The default can be absent: GetDefaultValue
		/// returns false when the helper yields null.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion

		/// <summary>
		/// Every property that carries a visible resolver needs a case here, because an unknown
		/// name falls through to the exception below. Generic filter sub-properties depend on both
		/// IncludeGenericFilter and layout support.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "GenericFilterConditionAttributes":
				case "GenericFilterCondition":
					return ShouldIncludeGenericFilter();
				case "IncludeGenericFilter":
					return LayoutSupportsGenericFilters();
				case "ResponsiveSizes":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWebForm;
				case "GenericFilterInviteMessage":
					return ShouldIncludeGenericFilter();
				case "IncludeCleanFiltersAction":
					return LayoutSupportsCleanFiltersAction();
				case "GenericFilterSaveState":
					return ShouldIncludeGenericFilter();
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Returns true when value holds a usable default. Only ResponsiveSizes can return false,
		/// when its helper finds nothing. An unknown property name throws, so a new default
		/// resolver needs a matching case.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return value != null;
				case "IncludeCleanFiltersAction":
					value = K2BGeneralSettings.Instance.GetPropertyValue<bool>("IncludeCleanFiltersAction");
					return true;
				case "GenericFilterInviteMessage":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenericFilterInviteMessage;
					return true;
				case "IncludeGenericFilter":
					var settingsProperties = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settingsProperties.IncludeGenericFilter;
					return true;
				case "DescriptionsLayout":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().FilterDescriptionLayout;
					return true;
				case "SummaryEmptyStateMessage":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SummaryEmptyStateMessage;
					return true;
				case "SummaryGenerator":
					value = null;
					// When the summary is rendered, the default is a procedure looked up by name.
					// If that procedure is missing, value stays null but true is still returned.
					// When rendering is NotRender, the designer settings' DefaultSummaryGenerator
					// is used instead.
					if (K2BGeneralSettings.GetK2BGeneralSettings(Model).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != FilterSummaryRender_Enum.NotRender)
					{
						var summaryGenerator = Jalnora.Genexus.Common.Objects.Procedure.Get(Model, new QualifiedName("K2BGetTagCollectionForFilterValues"));
						if (summaryGenerator != null)
							value = new KBObjectReference(summaryGenerator);
					}
					else
					{
						value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DefaultSummaryGenerator;
					}
					return true;
				case "GenericFilterCondition":
					// Reads the current GenericFilterConditionAttributes, so the condition follows
					// whatever attribute list is in effect when the default is resolved.
					value = ConditionsHelper.GetDefaultConditionForStringSearch(Model, Parent.GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
					return true;
				case "GenericFilterConditionAttributes":
					value = GetConditionAttributesDefaultValue();
					return true;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// Collects the visible grid attributes and visible attribute-based variables of type
		/// CHARACTER, VARCHAR, LONGVARCHAR or GUID, skipping formula attributes and repeated entity
		/// keys. Example: a grid shows CustomerName (VARCHAR) and CustomerId (numeric), plus a
		/// visible variable based on CustomerName; the result is just [CustomerName]. If the parent
		/// is not a BaseGridNode, the list comes back empty.
		/// </summary>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList attRefList = new AttributeReferenceList();
			if (this.Parent is BaseGridNode) //por si el parent todavia todavía no tiene valor
			{
				BaseGridNode gridNode = this.Parent as BaseGridNode;
				// Adds any displayed attribute as condition attribute.
				foreach (IGridAttributeNode gridAtt in (from att in gridNode.GridAttributes where att.Visible select att))
				{
					Jalnora.Genexus.Common.Objects.Attribute att = gridAtt.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					// Formula attributes are skipped, so they never become generic-filter
					// condition attributes.
					if (att.GetPropertyValue<bool>("idATTISFORMULA"))
						continue;
					// The All check keeps each entity key once, even when the same attribute
					// appears in more than one grid column.
					if ((att.Type == eDBType.CHARACTER || att.Type == eDBType.VARCHAR || att.Type == eDBType.LONGVARCHAR || att.Type == eDBType.GUID)
						&& attRefList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
					{
						attRefList.ReferencedAttributes.Add(gridAtt.Attribute);
					}
				}
				// Adds any displayed attribute based variables as condition attributes.
				foreach (IGridVariableNode var in (from v in gridNode.GridVariables where v.ShouldLoadFromAttribute() && v.Visible select v))
				{
					// Only variables for which ShouldLoadFromAttribute is true reach this point,
					// so BasedOn is expected to resolve to an attribute here.
					Jalnora.Genexus.Common.Objects.Attribute attRef = var.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					if (attRef.GetPropertyValue<bool>("idATTISFORMULA"))
						continue;
					// Compares against keys already collected from columns, so an attribute shown
					// both directly and through a variable is added only once.
					if ((attRef.Type == eDBType.CHARACTER || attRef.Type == eDBType.VARCHAR || attRef.Type == eDBType.LONGVARCHAR || attRef.Type == eDBType.GUID)
						&& attRefList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
					{
						attRefList.ReferencedAttributes.Add(new KBObjectReference(attRef));
					}
				}
				
			}

			return attRefList;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Complete the structure of the given xml string buildier with the webform code
		/// </summary>
		/// <param name="eventName">the event name for the search button</param>
		/// <param name="sb">the xml string builder to fill.</param>
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			string btnName = string.Empty;
			// The outer section wraps a header section with the title text block and a body
			// section with the filter table. The two EndSection calls at the end close the body
			// and then the outer section, in that order.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "FilterContainerTable"));
			// This cell holds the attribute rows. The search-button branch or the closing append
			// below closes it, so exactly one row/cell pair stays open until the end.
			sb.Append("<TR><TD>");

			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

			if (this.ShouldGenerateSearchButton())
			{
				btnName = GenerateSearchButtonWebForm(eventName, settings);
				// With "Right" the button gets a second cell in the same row. Any other value
				// closes the row and opens a new one, so the button sits below the filters. Either
				// way, the final append closes the last cell.
				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append("</TD><TD class=\"SearchButtonCell\">");
				}
				else
				{
					sb.Append("</TD></TR>");
					sb.Append("<TR><TD class=\"SearchButtonCell\">");
				}
				sb.Append(btnName);
			}

			sb.Append("</TD></TR>");
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		//Genera el botón de Buscar
		private static string GenerateSearchButtonWebForm(object eventName, WebPanelDesignerSettings settings)
		{
			string btn;
			// Without an image, a text button captioned with the Search setting is generated. With
			// an image, the tooltip becomes the alt attribute, but only when it is non-empty.
			if (settings.SearchButtonImage == null)
			{
				btn = Jalnora.Genexus.Common.Helpers.WebForm.Button(string.Empty, settings.SearchButtonClass.ToString(), settings.Search, (string)eventName);
			}
			else
			{
				Dictionary<string, object> attributes = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
				{
					attributes.Add("alt", settings.SearchButtonTooltip);
				}
				btn = Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Empty, settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), (string)eventName, settings.SearchButtonTooltip, attributes);
			}
			return btn;
		}

		/// <summary>
		/// The search button fires the grid's GridSearch event only when the grid generates grid
		/// search; otherwise the button gets an empty event name.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			BaseGridNode gridNode = this.Parent as BaseGridNode;
			if (gridNode.ShouldGenerateGridSearch())
			{
				GenerateFiltersWebForm(gridNode.GetEventNameFromId("GridSearch"), ref sb,  webFormPart);
			}
			else
			{
				GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
			}
			return sb.ToString();
		}

		internal string GetHiddenWebForm(WebFormPart webFormPart)
		{
			// Emits the hidden form of each VariableNode child inside a single section, with no
			// table or search button.
			StringBuilder sb = new StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
			{
				sb.Append(var.GetHiddenWebForm());
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			string btnName = string.Empty;
			var webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
			StringBuilder sb = new StringBuilder();

			// The outer responsive table is sized by the settings' SearchButtonResponsiveSizes.
			// The inner attribute table uses this node's own ResponsiveSizes, applied in
			// GenerateResponsiveAttributesInFormSection.
			sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, this.GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());	

			var webFormTableName = this.GetControlNameFromId("FilterContainerTable");
			// Registers the inner table name on the root web form node as non-deletable. This
			// happens on every call, before the table markup is generated.
			webFormNode.NonDeletableTables.Add(webFormTableName);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(webFormTableName, this.ResponsiveSizes, this, ref sb, webFormPart);

			sb.Append(WebLayoutHelper.EndTableCell());

			if (this.ShouldGenerateSearchButton())
			{
				btnName = GenerateSearchButtonAbstractForm(settings);
				// Any layout other than "Right" ends the current row and starts a new one, so the
				// button cell goes below the attributes instead of beside them.
				if (settings.SearchButtonLayout != "Right")
				{
					sb.Append(WebLayoutHelper.EndTableRow());
					sb.Append(WebLayoutHelper.BeginTableRow());
				}
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(btnName);
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());

			return sb.ToString();
		}

		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string button;
			// Unlike GetWebForm, this always uses the grid's GridSearch event name and does not
			// check ShouldGenerateGridSearch.
			var eventName = (this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");
			if (settings.SearchButtonImage == null)
			{
				button = WebLayoutHelper.Button(this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, eventName);
			}
			else
			{
				Dictionary<string, object> attributes = new Dictionary<string, object>();
				// An image control has no event parameter, so the event travels in the "eventGX"
				// attribute. The title is set even when the tooltip is empty, while alt is added
				// only for a non-empty tooltip.
				attributes.Add("eventGX", eventName);
				attributes.Add("title", settings.SearchButtonTooltip);
				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
				{
					attributes.Add("alt", settings.SearchButtonTooltip);
				}
				button = WebLayoutHelper.Image(this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), attributes);
			}

			return button;
		}

		#endregion
		
		#region Internal Methods

		/// <summary>
		/// Runs before saved state is loaded. The AdvancedFilters child, if any, adds its code
		/// first, then each Variable element found by ".//Variable" (descendants at any depth) adds
		/// its filter initialization.
		/// </summary>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			AdvancedFilters filters = this.GetChildByType<AdvancedFilters>();
			if (filters != null)
				filters.AppendBeforeFilterValueChangeInitializationCode(sbStart);

			foreach (VariableNode v in this.SelectElements(".//Variable"))
			{
				v.AppendFilterInitializationCode(sbStart);
			}
		}

		/// <summary>
		/// Runs after saved state is loaded. Every variable appends its multiple-filter start code,
		/// and the previous-value assignment is added only when the parent grid generates
		/// previous-value filters.
		/// </summary>
		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			AdvancedFilters filters = this.GetChildByType<AdvancedFilters>();
			if (filters != null)
				filters.AppendAfterFilterValueChangeInitializationCode(sbStart);

			bool showPreviousValues = base.GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();
			foreach (VariableNode v in this.SelectElements(".//Variable"))
			{
				v.AppendMultipleFiltersStartCode(sbStart);

				if (!showPreviousValues)
					continue;

				v.AppendPreviousValueFilterAssignment(sbStart);

			}
		}

		internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
		{
			// Wraps each column filter's active condition in parentheses and joins them with " or
			// ". Example: two filters give "(c1) or (c2)". With no filters for the column, the
			// result is an empty string.
			return string.Join(" or ", GetColumnFiltersForColumn(item).Select(var => "(" + var.GetIsActiveFilterCondition() + ")"));
		}

		internal bool ContainsColumnFilters()
		{
			return this.GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Columns);
		}

		#endregion

		#region Private Methods

		internal bool ShouldGenerateCleanFilterAction()
		{
			// Checked in order: the classic generator, then the node property, then the layout's
			// global flag. Only after those does the answer depend on the specific filter layout.
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ClassicWebForm)
			{
				return false;
			}
			if (!IncludeCleanFiltersAction)
			{
				return false;
			}
			var gridNode = base.GetParent<BaseGridNode>();
			var layout = LayoutObjectCache.GetLayoutObject(gridNode.ResponsiveLayoutObject.EntityKey, Model);
			if (layout.SupportsCleanFiltersActionGlobal)
			{
				return true;
			}
			// Each FilterLayoutEnum value maps to its own support flag on the layout object. None,
			// and any unlisted value, yields false.
			var cleanFiltersActionForLayout = GetFiltersLayout();
			switch (cleanFiltersActionForLayout)
			{
				case FilterLayoutEnum.None:
					return false;
				case FilterLayoutEnum.CombinedGeneric:
					return layout.SupportsCleanFiltersActionCombined;
				case FilterLayoutEnum.OnlyDetailedFilters:
					return layout.SupportsCleanFiltersActionOnlyDetailed;
				case FilterLayoutEnum.OnlyGenericFilter:
					return layout.SupportsCleanFiltersActionOnlyGeneric;
				case FilterLayoutEnum.OnlyOffSection:
					return layout.SupportsCleanFiltersActionOnlyOffSection;
				default:
					return false;
			}
		}
		public bool ShouldGenerateSearchButton()
		{
			var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			// The button is left out only when HideSearchButton is set and the form also refreshes
			// automatically. Example: hidden = true with no automatic refresh still generates the
			// button.
			return (!settings.HideSearchButton || !(FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh());
		}

		private bool LayoutSupportsGenericFilters()
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveWebForm)
			{
				return false;
			}

			var gridNode = base.GetParent<BaseGridNode>();
			// A missing layout object reference or an uncached layout makes generic filters
			// unsupported rather than throwing.
			var layout = LayoutObjectCache.GetLayoutObject(gridNode.ResponsiveLayoutObject?.EntityKey, Model);
			if (layout == null)
			{
				return false;
			}

			return layout.SupportsGenericFilters;
		}

		public bool LayoutSupportsCleanFiltersAction()
		{
			// True only for the responsive generator when the grid's layout object exists and
			// lists at least one clean-action control. The "== true" turns a null from the
			// null-conditional chain into false.
			return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWebForm)
				&& LayoutObjectCache.GetLayoutObject((base.GetParent<BaseGridNode>()).ResponsiveLayoutObject?.EntityKey, Model)?.CleanActionControlList.Any() == true;
		}



			/// <summary>
			/// The IncludeGenericFilter property alone is not enough; the grid's layout must also
			/// support generic filters.
			/// </summary>
			internal bool ShouldIncludeGenericFilter()
		{
			return IncludeGenericFilter && LayoutSupportsGenericFilters();
		}

		public FilterLayoutEnum GetFiltersLayout()
		{
			// Precedence is generic plus detailed, then generic only, then detailed only, then
			// column-only filters. Example: generic filter on with no visible detailed filters
			// gives OnlyGenericFilter. Generic off with only column filters gives OnlyOffSection.
			if (ShouldIncludeGenericFilter() && HasVisibleDetailedFilters())
			{
				return FilterLayoutEnum.CombinedGeneric;
			}
			else if (ShouldIncludeGenericFilter())
			{
				return FilterLayoutEnum.OnlyGenericFilter;
			}
			else if (HasVisibleDetailedFilters())
			{
				return FilterLayoutEnum.OnlyDetailedFilters;
			}
			else if (ContainsColumnFilters())
			{
				return FilterLayoutEnum.OnlyOffSection;
			}
			else
			{
				return FilterLayoutEnum.None;
			}
		}

		internal bool HasVisibleFilterVariables()
		{
			// A variable counts if it is visible or is displayed in grid columns. So a hidden
			// variable that filters a column still makes this true.
			return this.SelectElements(".//Variable").Any(v => ((v as VariableNode).Visible == true) || ((v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Columns));
		}

		internal bool HasVisibleDetailedFilters()
		{
			// Unlike HasVisibleFilterVariables, this needs both conditions: the variable is
			// visible and is displayed among the detailed filters.
			return this.SelectElements(".//Variable").Any(v => ((v as VariableNode).Visible == true) && ((v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.DetailedFilters));
		}

		internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
		{
			// Only VariableNode children whose IsFilterForColumn returns true for the given grid
			// item are kept. GetContainsActiveFilterConditionForColumn builds its condition from
			// these.
			return this.GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item) == true);
		}
		#endregion

		#region Map metodos a modelo conceptual

		public override int GetHelpPageId()
		{
			return 20000;
		}

		#endregion
	}

}
