/*
 * Acts as the designer node for a grid's filters: it keeps its settings in named node properties,
 * supplies their default values and decides which of them are shown, and writes the filter area's
 * markup. Defaults come mostly from the form's WebPanelDesignerSettings, and visibility depends on
 * the form's generator and on the layout object that the parent grid references. Markup is
 * produced in two ways: classic HTML via GetWebForm, and a responsive table via
 * GetAbstractWebForm. Both place the search button by the same rule. Most methods expect the
 * parent to be a BaseGridNode and the form root to be a WebFormNode, and GetFiltersLayout's result
 * drives whether the clean-filters action is generated.
 */
using System.Text;
using System.ComponentModel;
using System.Drawing.Design;
using System.Collections.Generic;
using System;
using System.Collections;
using System.Linq;
using Artech.Common.Properties;
using Artech.Architecture.Common.Classes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Artech.Architecture.Common;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Types;
using Artech.Genexus.Common.Objects.Metadata;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Grid.Helpers;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Grid;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Configuration;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{


	/// <summary>
	/// The three control ids declared here are the ones later passed to GetControlNameFromId to
	/// name the responsive table, the container table and the search button.
	/// </summary>
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Optional, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDef("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Optional, "SearchButtonControl_{InternalName}", true)]
	[ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Optional, "FilterContainerTable_{InternalName}", true)]
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		/// <summary>
		/// Limited to Left or Top; when unset, GetDefaultValue takes it from the designer settings'
		/// FilterDescriptionLayout.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(Values = "{Left;Top}")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { this.SetPropertyValue("DescriptionsLayout", value); }
		}

		/// <summary>
		/// May hold no procedure; its default depends on the general summary render setting, as
		/// resolved in GetDefaultValue.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Procedure), AllowNone = true, AllowMissingObject = false)]
		[NodePropertyDefinition()]
		public KBObjectReference SummaryGenerator
		{
			get { return GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
			set { this.SetPropertyValue("SummaryGenerator", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition()]
		public string SummaryEmptyStateMessage
		{
			get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); }
			set { this.SetPropertyValue("SummaryEmptyStateMessage", value); }
		}

		/// <summary>
		/// Being true is not enough to generate the action: ShouldGenerateCleanFilterAction also
		/// checks the generator and the layout object.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		public bool IncludeCleanFiltersAction
		{
			get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
			set { this.SetPropertyValue("IncludeCleanFiltersAction", value); }
		}

		/// <summary>
		/// Takes effect only together with layout support; see ShouldIncludeGenericFilter.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Generic Filter")]
		public bool IncludeGenericFilter
		{
			get { return GetPropertyValue<bool>("IncludeGenericFilter"); }
			set { this.SetPropertyValue("IncludeGenericFilter", value); }
		}

		/// <summary>
		/// Its default lists the string-like, non-formula attributes behind the grid's visible
		/// columns and variables; see GetConditionAttributesDefaultValue.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[Category("Generic Filter")]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
			set { this.SetPropertyValue("GenericFilterConditionAttributes", value); }
		}

		/// <summary>
		/// Its default is computed from the current GenericFilterConditionAttributes value.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[Category("Generic Filter")]
		public ConditionType GenericFilterCondition
		{
			get { return GetPropertyValue<ConditionType>("GenericFilterCondition"); }
			set { this.SetPropertyValue("GenericFilterCondition", value); }
		}

		[BaseDesignerNodeDefaultValueResolver(null)]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[Category("Generic Filter")]
		public string GenericFilterInviteMessage
		{
			get { return GetPropertyValue<string>("GenericFilterInviteMessage"); }
			set { this.SetPropertyValue("GenericFilterInviteMessage", value); }
		}

		/// <summary>
		/// Its default comes from a plain DefaultValue attribute, so GetDefaultValue has no case
		/// for this name.
		/// </summary>
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[Category("Generic Filter")]		
		[NodePropertyDefinition()]
		public bool GenericFilterSaveState
		{
			get { return GetPropertyValue<bool>("GenericFilterSaveState"); }
			set { this.SetPropertyValue("GenericFilterSaveState", value); }
		}

		/// <summary>
		/// Offered only under the AbstractHTML generator; GetDefaultValue may report that no
		/// default exists.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		// Needed to send the help page id
		public override int GetHelpPageId()
		{
			return 20000;
		}

		#region IPropertyVisible Members

		/// <summary>
		/// Every name without a case here throws a WebPanelDesignerException that carries the
		/// property name and this node's path.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "IncludeCleanFiltersAction":
					return LayoutSupportsCleanFiltersAction();
				case "IncludeGenericFilter":
					return LayoutSupportsGenericFilters();
				case "GenericFilterInviteMessage":
				case "GenericFilterCondition":
				case "GenericFilterConditionAttributes":
				case "GenericFilterSaveState":
					// The four generic-filter settings are shown only while the flag is on and the
					// grid's layout supports generic filters.
					return ShouldIncludeGenericFilter();
				case "ResponsiveSizes":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractHTML;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		#endregion

		#region IPropertyDefaultValue Members

		/// <summary>
		/// Returns true when a default was supplied; value starts as null so every path leaves the
		/// out parameter set. The designer settings are read once up front, but two cases read the
		/// general settings instead.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			switch (propertyName)
			{
				case "DescriptionsLayout":
					value = settings.FilterDescriptionLayout;
					return true;
				case "SummaryGenerator":
					value = null;
					// In any render mode other than Text, the default is a reference to the
					// procedure with this qualified name if the model has it. If it is missing,
					// value stays null and the method still returns true. In Text mode the
					// settings' DefaultSummaryGenerator is used.
					if (((PropertiesObject)SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(this.Model)).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != FilterSummaryRender_Enum.Text)
					{
						Procedure tagsProcedure = Procedure.Get(this.Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
						if (tagsProcedure != null)
							value = new KBObjectReference(tagsProcedure);
					}
					else
						value = settings.DefaultSummaryGenerator;
					return true;
				case "SummaryEmptyStateMessage":
					value = settings.SummaryEmptyStateMessage;
					return true;
				case "GenericFilterInviteMessage":
					value = settings.GenericFilterInviteMessage;
					return true;
				case "IncludeGenericFilter":
					value = settings.IncludeGenericFilter;
					return true;
				case "IncludeCleanFiltersAction":
					// Unlike the other cases, this reads the shared general settings instance
					// rather than the per-model general settings or the designer settings.
					value = ((PropertiesObject)SELDAZOGeneralSettings.Instance).GetPropertyValue<bool>("IncludeCleanFiltersAction");
					return true;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					// Returning false when the helper yields null tells the caller that no default
					// exists.
					return value != null;
				case "GenericFilterConditionAttributes":
					value = GetConditionAttributesDefaultValue();
					return true;
				case "GenericFilterCondition":
					// The condition is derived from the parent's variable for the generic search
					// field id and the current attribute list. If that list changes, a recomputed
					// default can change too.
					value = ConditionsHelper.GetDefaultConditionForStringSearch(this.Model, (string)(this.Parent as BaseDesignerNode).GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
					return true;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Yields an empty list when the parent is not a grid. Otherwise it scans visible grid
		/// attributes, then visible variables loaded from an attribute. It keeps those of type
		/// CHARACTER, VARCHAR, LONGVARCHAR or GUID that are not formulas, and dedups by entity key.
		/// Example: visible columns CustomerName (VARCHAR) and CustomerId (numeric) plus a variable
		/// based on CustomerName give a list holding CustomerName once.
		/// </summary>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList value = new AttributeReferenceList();
			if (!(this.Parent is BaseGridNode))
				return value;
			BaseGridNode grid = this.Parent as BaseGridNode;
			// Hidden columns are skipped, so hiding a column removes its attribute from the
			// default.
			foreach (IGridAttributeNode gridAtt in grid.GridAttributes.Where(att => (att as IGridItem).Visible))
			{
				Genexus.Common.Objects.Attribute att = gridAtt.Attribute.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;

				if ((att.Type == Genexus.Common.eDBType.CHARACTER || att.Type == Genexus.Common.eDBType.VARCHAR ||
					att.Type == Genexus.Common.eDBType.LONGVARCHAR || att.Type == Genexus.Common.eDBType.GUID) &&
					!att.GetPropertyValue<bool>("idATTISFORMULA") &&
					value.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
					value.ReferencedAttributes.Add(gridAtt.Attribute);
			}
			// Only variables that load from an attribute count, and their BasedOn reference is
			// resolved to the attribute before the type test.
			foreach (IGridVariableNode v in grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && ((IGridItem)v).Visible))
			{
				Genexus.Common.Objects.Attribute att = v.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;

				if ((att.Type == Genexus.Common.eDBType.CHARACTER || att.Type == Genexus.Common.eDBType.VARCHAR ||
					att.Type == Genexus.Common.eDBType.LONGVARCHAR || att.Type == Genexus.Common.eDBType.GUID) &&
					!att.GetPropertyValue<bool>("idATTISFORMULA") &&
					value.ReferencedAttributes.All(refAtt => refAtt.EntityKey != v.BasedOn.ObjKey))
					value.ReferencedAttributes.Add(new KBObjectReference(att));
			}
			return value;
		}

		#endregion

		#region UDM

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		#endregion

		#region Web Form
		/// <summary>
		/// Writes an outer section holding a header section with the title text block, then a body
		/// section holding FilterContainerTable. The attributes fill the first cell. When the
		/// button goes right, it gets a second cell in the same row; otherwise the row is closed
		/// and the button gets its own row. Example: "Right" yields one row with two cells, and any
		/// other layout value yields two rows. The closing tag pair at the end closes whichever
		/// cell is still open.
		/// </summary>
		void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			WebPanelDesignerSettings settings;
			settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(WebForm.TextBlock(String.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(WebForm.BeginTable(String.Empty, "FilterContainerTable"));
			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

			if (ShouldGenerateSearchButton())
			{
				string button = GenerateSearchButtonWebForm(eventName, settings);
				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append("</TD><TD class=\"SearchButtonCell\">");
					sb.Append(button);
				}
				else
				{
					sb.Append("</TD></TR>");
					sb.Append("<TR><TD class=\"SearchButtonCell\">");
					sb.Append(button);
				}
			}
			sb.Append("</TD></TR>");
			sb.Append(WebForm.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		/// <summary>
		/// Both parameters are typed object and cast on use, so eventName must be a string and
		/// settings a WebPanelDesignerSettings. A set SearchButtonImage yields an image, with an
		/// alt entry only for a non-empty tooltip. Otherwise a text button captioned with
		/// settings.Search is produced. The control name is empty either way.
		/// </summary>
		static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			string button;
			Dictionary<string, object> dictionary;
			if (((WebPanelDesignerSettings)settings).SearchButtonImage != null)
			{
				dictionary = new Dictionary<string, object>();
				if (!String.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
					dictionary.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
				button = Jalnora.Genexus.Common.Helpers.WebForm.Image(String.Empty,
					((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(),
					((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(),
					(string)eventName,
					((WebPanelDesignerSettings)settings).SearchButtonTooltip,
					dictionary);
			}
			else
				button = Jalnora.Genexus.Common.Helpers.WebForm.Button(String.Empty,
					((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(),
					((WebPanelDesignerSettings)settings).Search, (string)eventName);
			return button;
		}

		/// <summary>
		/// The parent must be a grid. The search event name is passed only when the grid generates
		/// a grid search; otherwise an empty event name is passed to the button.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			BaseGridNode node = this.Parent as BaseGridNode;
			if (node.ShouldGenerateGridSearch())
				GenerateFiltersWebForm((string)node.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
			else
				GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
			return sb.ToString();
		}

		/// <summary>
		/// Wraps the hidden markup of the variables in a single section. Here they are taken as
		/// direct children, while the Start event methods select them with ".//Variable".
		/// </summary>
		internal string GetHiddenWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			// The foreach takes every direct VariableNode child.
			foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
				sb.Append(var.GetHiddenWebForm());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			return sb.ToString();
		}

		#endregion

		#region Abstract Web Form

		/// <summary>
		/// Builds a responsive table named from the MainFilterResponsiveTable id and sized by the
		/// settings' SearchButtonResponsiveSizes. The container table's name is added to the root
		/// form's NonDeletableTables before the attributes are written into it with this node's
		/// ResponsiveSizes. The search button follows the same Right-versus-new-row rule as the
		/// classic form, but there is no title header.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			WebFormNode form = (this.FormDesignerPart.RootElement as WebFormNode);

			sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			string containerTable = GetControlNameFromId("FilterContainerTable");
			form.NonDeletableTables.Add(containerTable);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(containerTable, ResponsiveSizes, this, ref sb, webFormPart);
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
		/// Always takes the parent grid's GridSearch event, without the ShouldGenerateGridSearch
		/// check that GetWebForm makes. Both variants are named from the SearchButtonControl id.
		/// The image variant always carries the event and title entries and adds alt only for a
		/// non-empty tooltip.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string searchButton;
			string eventName = (string)(this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");

			if (settings.SearchButtonImage != null)
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties.Add("eventGX", eventName);
				properties.Add("title", settings.SearchButtonTooltip);
				if (!String.IsNullOrEmpty(settings.SearchButtonTooltip))
					properties.Add("alt", settings.SearchButtonTooltip);
				searchButton = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId("SearchButtonControl"),
					settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(),
					properties);
			}
			else
				searchButton = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(GetControlNameFromId("SearchButtonControl"),
					settings.SearchButtonClass.ToString(), settings.Search, eventName);
			return searchButton;
		}

		#endregion

		#region Start Event Code

		/// <summary>
		/// The advanced filters child, when present, writes its code first, so it comes before each
		/// variable's filter initialization in sbStart.
		/// </summary>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			AdvancedFilters af = this.GetChildByType<AdvancedFilters>();
			if (af != null)
				af.AppendBeforeFilterValueChangeInitializationCode(sbStart);
			foreach (VariableNode var in this.SelectElements(".//Variable"))
				var.AppendFilterInitializationCode(sbStart);
		}

		/// <summary>
		/// The advanced filters code again comes first. Each variable then adds its multiple-filter
		/// start code, followed by its previous-value assignment only when the grid needs
		/// previous-value filters. That flag is read once, before the loop.
		/// </summary>
		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			AdvancedFilters af = this.GetChildByType<AdvancedFilters>();
			if (af != null)
				af.AppendAfterFilterValueChangeInitializationCode(sbStart);
			bool needsPrevFilters = this.GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();
			foreach (VariableNode var in this.SelectElements(".//Variable"))
			{
				var.AppendMultipleFiltersStartCode(sbStart);
				if (needsPrevFilters)
					var.AppendPreviousValueFilterAssignment(sbStart);
			}
		}

		#endregion

		internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
		{
			// Each filter's active condition is wrapped in parentheses and joined with " or ".
			// Example: conditions A and B give "(A) or (B)", and a column with no filters gives an
			// empty string.
			return String.Join(" or ", this.GetColumnFiltersForColumn(item).Select(v => "(" + v.GetIsActiveFilterCondition() + ")").ToArray());
		}

		internal bool ContainsColumnFilters()
		{
			// Only direct VariableNode children are checked, by their effective display value.
			return this.GetChildrenByType<VariableNode>().Any(a=> a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.COLUMN);
		}

		/// <summary>
		/// The checks run in order. The ThemeClassicAbstract generator, the property being off, or
		/// a missing layout object each give false. Global layout support gives true. Otherwise the
		/// flag matching GetFiltersLayout decides. Example: with no global support and a DETAILED
		/// layout, the result is SupportsCleanFiltersActionOnlyDetailed, while COLUMN maps to the
		/// OnlyOffSection flag.
		/// </summary>
		internal bool ShouldGenerateCleanFilterAction()
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ThemeClassicAbstract)
				return false;
			if (!this.IncludeCleanFiltersAction)
				return false;

			LayoutObject layout = LayoutObjectCache.GetLayoutObject((this.GetParent<BaseGridNode>().ResponsiveLayoutObject as KBObjectReference)?.EntityKey, this.Model) as LayoutObject;
			if (layout == null)
				return false;
			if (layout.SupportsCleanFiltersActionGlobal)
				return true;

			switch (this.GetFiltersLayout())
			{
				case FilterLayoutEnum.COMBINED:
					return layout.SupportsCleanFiltersActionCombined;
				case FilterLayoutEnum.DETAILED:
					return layout.SupportsCleanFiltersActionOnlyDetailed;
				case FilterLayoutEnum.GENERIC:
					return layout.SupportsCleanFiltersActionOnlyGeneric;
				case FilterLayoutEnum.NONE:
					return false;
				case FilterLayoutEnum.COLUMN:
					return layout.SupportsCleanFiltersActionOnlyOffSection;
			}
			return false;
		}

		/// <summary>
		/// The button is left out only when the settings hide it and the form also has automatic
		/// refresh. Example: HideSearchButton true without automatic refresh still gives true.
		/// </summary>
		public bool ShouldGenerateSearchButton()
		{

			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			return (!settings.HideSearchButton) ||
				!((this.FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh());
		}

		/// <summary>
		/// False outside AbstractHTML. The layout is looked up in the cache by the parent grid's
		/// ResponsiveLayoutObject key, which is null when the grid holds no such reference, and a
		/// null lookup result gives false.
		/// </summary>
		private bool LayoutSupportsGenericFilters()
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractHTML)
				return false;

			EntityKey layoutEntityKey = (this.GetParent<BaseGridNode>().ResponsiveLayoutObject as KBObjectReference)?.EntityKey;
			LayoutObject layout = LayoutObjectCache.GetLayoutObject(layoutEntityKey, this.Model) as LayoutObject;
			if (layout == null)
				return false;

			return layout.SupportsGenericFilters;
		}

		/// <summary>
		/// This visibility test asks only whether the layout lists any clean action control, not
		/// which Supports flags ShouldGenerateCleanFilterAction later reads.
		/// </summary>
		public bool LayoutSupportsCleanFiltersAction()
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractHTML)
				return false;

			EntityKey layoutEntityKey = (this.GetParent<BaseGridNode>().ResponsiveLayoutObject as KBObjectReference)?.EntityKey;
			LayoutObject layout = LayoutObjectCache.GetLayoutObject(layoutEntityKey, this.Model) as LayoutObject;
			if (layout == null)
				return false;

			return layout.CleanActionControlList.Any();
		}

		internal bool ShouldIncludeGenericFilter()
		{
			// Combines the user's flag with layout support, so turning the flag on has no effect
			// under a layout without generic filters.
			return this.IncludeGenericFilter && this.LayoutSupportsGenericFilters();
		}

		/// <summary>
		/// With the generic filter included, the result is COMBINED when visible detailed filters
		/// exist, else GENERIC. Without it, visible detailed filters give DETAILED, then any direct
		/// child column filter gives COLUMN, else NONE. Example: generic filter off, no visible
		/// container filters, one column filter gives COLUMN.
		/// </summary>
		public FilterLayoutEnum GetFiltersLayout()
		{
			if (this.ShouldIncludeGenericFilter())
			{
				if (this.HasVisibleDetailedFilters() && this.ShouldIncludeGenericFilter())
				{
					return FilterLayoutEnum.COMBINED;
				}
				else
				{
					if (this.ShouldIncludeGenericFilter())
						return FilterLayoutEnum.GENERIC;
					else
						return FilterLayoutEnum.DETAILED;
				}
			}
			else
			{
				if (this.HasVisibleDetailedFilters())
				{
					return FilterLayoutEnum.DETAILED;
				}
				else
				{
					if(this.ContainsColumnFilters())
					{
						return FilterLayoutEnum.COLUMN;
					}
					return FilterLayoutEnum.NONE;
				}
			}
		}

		internal bool HasVisibleFilterVariables()
		{
			// A variable counts if it is visible, or if it is shown in a column even while not
			// visible.
			return this.SelectElements(".//Variable").Any(v => (v as VariableNode).Visible || (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.COLUMN);
		}

		internal bool HasVisibleDetailedFilters()
		{
			// Only variables that are both visible and displayed in the container count, so column
			// filters never make the layout DETAILED.
			return this.SelectElements(".//Variable").Any(v => (v as VariableNode).Visible && (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.CONTAINER);
		}

		internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
		{
			// Filters direct VariableNode children by IsFilterForColumn; the sequence is lazy and
			// is re-evaluated on each enumeration.
			return this.GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
		}
	}
}
