/*
 * Represents the filters section under a grid in the web panel designer. Its properties get their
 * defaults mostly from the designer settings, and the generic filter's defaults come from the
 * parent grid's visible text-like columns. IsVisibleProperty and GetDefaultValue are the resolver
 * callbacks named by the property attributes, and both throw for a property they do not handle.
 * GetWebForm emits table-based markup and GetAbstractWebForm emits a responsive-table layout; both
 * place a search button beside or below the filter controls depending on settings. The two
 * Append...InitializationCode methods add start-event code before and after grid state loading,
 * delegating to an advanced-filters child and to the variable nodes.
 */
#region Dependencies

using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;

using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;


using Artech.Genexus.Common.Helpers;
using Artech.Udm.Framework;


using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;

using LanviRa.Resources;

using Messages = LanviRa.Resources.Messages;
using Artech.Genexus.Common.Parts;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Domain = Artech.Genexus.Common.Objects.Domain;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;
#endregion
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The three ControlDef entries declare the ids FilterContainerTable, MainFilterResponsiveTable
	/// and SearchButtonControl, each with a name pattern containing {InternalName};
	/// GetAbstractWebForm asks GetControlNameFromId for control names by these ids.
	/// </summary>
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
	[ControlDef("FilterContainerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.Always, "FilterContainerTable_{InternalName}", true)]
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.Static, ControlVisibilityType_Enum.Always, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDef("SearchButtonControl", ControlType_Enum.Static, ControlVisibilityType_Enum.Always, "SearchButtonControl_{InternalName}", true)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout,
                                                     IWebFormGenerator, IAbstractWebFormGenerator,
                                                     INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		/// <summary>
		/// Limited to Left or Top; its default is the FilterDescriptionLayout designer setting,
		/// supplied by GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get
			{
				return GetPropertyValue<string>(nameof(DescriptionsLayout));
			}
			set
			{
				SetPropertyValue(nameof(DescriptionsLayout), value);
			}
		}

		/// <summary>
		/// Optional procedure reference where None is allowed; the default comes from the
		/// DefaultSummaryGenerator setting.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
		public KBObjectReference SummaryGenerator
		{
			get
			{
				return GetPropertyValue<KBObjectReference>(nameof(SummaryGenerator));
			}
			set
			{
				SetPropertyValue(nameof(SummaryGenerator), value);
			}
		}
		
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string SummaryEmptyStateMessage
		{
			get
			{
				return GetPropertyValue<string>(nameof(SummaryEmptyStateMessage));
			}
			set
			{
				SetPropertyValue(nameof(SummaryEmptyStateMessage), value);
			}
		}

		/// <summary>
		/// Offered only when LayoutSupportsGenericFilters holds, and the other Generic Filter
		/// properties are shown only when this is also true.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("")]
		public bool IncludeGenericFilter
		{
			get
			{
				return GetPropertyValue<bool>(nameof(IncludeGenericFilter));
			}
			set
			{
				SetPropertyValue(nameof(IncludeGenericFilter), value);
			}
		}

		/// <summary>
		/// The default is built by GetConditionAttributesDefaultValue from the parent grid's
		/// visible columns; NotNull is off, so the list may be unset.
		/// </summary>
		[Category("Generic Filter")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = true, AllowMissingObject = false)]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get
			{
				return GetPropertyValue<AttributeReferenceList>(nameof(GenericFilterConditionAttributes));
			}
			set
			{
				SetPropertyValue(nameof(GenericFilterConditionAttributes), value);
			}
		}

		/// <summary>
		/// The default resolver is keyed to GenericFilterConditionAttributes, and
		/// GetGenericFilterConditionDefaultValue builds the condition text from that list, so the
		/// condition default follows the chosen attributes.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(nameof(GenericFilterConditionAttributes))]
		[BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
		public ConditionType GenericFilterCondition
		{
			get
			{
				return GetPropertyValue<ConditionType>(nameof(GenericFilterCondition));
			}
			set
			{
				SetPropertyValue(nameof(GenericFilterCondition), value);
			}
		}

		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
		public string GenericFilterInviteMessage
		{
			get
			{
				return GetPropertyValue<string>(nameof(GenericFilterInviteMessage));
			}
			set
			{
				SetPropertyValue(nameof(GenericFilterInviteMessage), value);
			}
		}

		/// <summary>
		/// Uses a plain DefaultValue of true instead of a resolver, so GetDefaultValue has no case
		/// for it.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
		public bool GenericFilterSaveState
		{
			get
			{
				return GetPropertyValue<bool>(nameof(GenericFilterSaveState));
			}
			set
			{
				SetPropertyValue(nameof(GenericFilterSaveState), value);
			}
		}

		/// <summary>
		/// Visible only when the root form is generated as a WebPanel; the default comes from the
		/// attributes-section helper and may be absent.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get
			{
				return GetPropertyValue<ResponsiveSizes>(nameof(ResponsiveSizes));
			}
			set
			{
				SetPropertyValue(nameof(ResponsiveSizes), value);
			}
		}

		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case nameof(ResponsiveSizes):
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebPanel;

				case nameof(IncludeGenericFilter):
					return LayoutSupportsGenericFilters();
				case nameof(GenericFilterConditionAttributes):
				case nameof(GenericFilterSaveState):
                case nameof(GenericFilterInviteMessage):
                case nameof(GenericFilterCondition):

					// Detail properties follow the IncludeGenericFilter switch, but only where the
					// layout supports generic filters at all.
					if (LayoutSupportsGenericFilters())
						return IncludeGenericFilter;
					else
						return false;
			}

			// Any property routed to this resolver but not handled above reaches this throw.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case nameof(DescriptionsLayout):
					value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).FilterDescriptionLayout;
					return true;
				case nameof(SummaryGenerator):
					value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).DefaultSummaryGenerator;
					return true;
				case nameof(SummaryEmptyStateMessage):
					value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).SummaryEmptyStateMessage;
					return true;
				case nameof(IncludeGenericFilter):
					value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).IncludeGenericFilter;
					return true;
				case nameof(GenericFilterConditionAttributes):
					value = GetConditionAttributesDefaultValue();
					return true;
                case nameof(GenericFilterInviteMessage):
                    value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).GenericFilterInviteMessage;
                    return true;
				case nameof(GenericFilterCondition):
					value = GetGenericFilterConditionDefaultValue();
					return true;
				case nameof(ResponsiveSizes):
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					// A null helper result is reported as no default rather than as a null
					// default.
					return value != null;
			}
			// A property with no case here throws, so each resolver-backed property needs a case.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Collects the parent grid's visible columns that can be searched as text. These are grid
		/// attributes of VARCHAR, LONGVARCHAR, GUID or CHARACTER type, and visible variables loaded
		/// from an attribute of VARCHAR, LONGVARCHAR or GUID type. Each attribute is added once,
		/// and without a grid parent the list is returned empty.
		/// </summary>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList att = new AttributeReferenceList();
			BaseGridNode grid = Parent as BaseGridNode;
			if (grid != null)
			{
				KBModel mdl = FormDesignerPart.Model;
				var visGridAttributes = grid.GridAttributes.Where(gridAttribute => gridAttribute.Visible);
				var visGridVariables = grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible);

				foreach (IGridAttributeNode gridAtt in visGridAttributes)
				{
					Attribute a = gridAtt.Attribute.GetKBObject(mdl) as Attribute;
					// Attributes whose idATTISFORMULA property is true are left out of the generic
					// search.
					if (a.GetPropertyValue<bool>("idATTISFORMULA"))
						continue;

					if ((a.Type == eDBType.VARCHAR || a.Type == eDBType.LONGVARCHAR || a.Type == eDBType.GUID || a.Type == eDBType.CHARACTER)
						&& att.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
						att.ReferencedAttributes.Add(gridAtt.Attribute);
				}

				foreach (IGridVariableNode var in visGridVariables)
				{
					Attribute a = var.BasedOn.GetTypedObject(mdl) as Attribute;
					if (a.GetPropertyValue<bool>("idATTISFORMULA"))
						continue;

					// Unlike the grid attribute loop, CHARACTER is not in this type list for
					// variables.
					if ((a.Type == eDBType.VARCHAR || a.Type == eDBType.LONGVARCHAR || a.Type == eDBType.GUID)
						&& att.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
						att.ReferencedAttributes.Add(new KBObjectReference(a));
				}
			}
			return att;
		}

		/// <summary>
		/// Builds one OR-joined condition over GenericFilterConditionAttributes, guarded so it
		/// applies only when the search variable is not empty, and returns null for a null or empty
		/// list. Example with search variable V, a string attribute Name and a numeric Id: Name
		/// like "%" + &amp;V + "%" or Id.ToString() like "%" + &amp;V + "%" when not
		/// &amp;V.IsEmpty().
		/// </summary>
		private string GetGenericFilterConditionDefaultValue()
		{
			if (GenericFilterConditionAttributes != null && GenericFilterConditionAttributes.ReferencedAttributes.Count > 0)
			{
				string searchFilterVariableName = GetGenericFilterVariableName();
				KBModel mdl = FormDesignerPart.Model;
				List<string> filters = new List<string>();

				foreach (KBObjectReference refAtt in GenericFilterConditionAttributes.ReferencedAttributes)
				{
					Attribute att = (Attribute)refAtt.GetKBObject(mdl);
					// References that no longer resolve are skipped; if none resolve, the result
					// is only the when clause.
					if (att == null)
						continue;
					// Enumerated domains are matched by description. Each enum value gets one
					// clause that tests the attribute for that value and searches the lowercased
					// description for the lowercased search text, so typing part of a description
					// selects that value.
					if (att != null && att.DomainBasedOn != null && att.DomainBasedOn.IsEnumerated)
					{
						foreach (EnumValue value in att.DomainBasedOn.GetPropertyValue<EnumValues>("IDEnumDefinedValues").Values)
						{
							filters.Add("(" + att.Name + " = " + att.DomainBasedOn.Name + "." + value.Name + " and strsearch(\"" +
								value.Description.ToLowerInvariant() + "\", &" + searchFilterVariableName + ".ToLower()) <> 0)");
						}
						continue;
					}

					// Non-string types are converted with ToString so the like pattern can still
					// be applied.
					if (Helpers.IsStringDataType(att.Type))
					{
						filters.Add(att.Name + " like \"%\" + &" + searchFilterVariableName + " + \"%\"");
					}
					else
					{
						filters.Add(att.Name + ".ToString() like \"%\" + &" + searchFilterVariableName + " + \"%\"");
					}
				}
				return string.Join(" or ", filters.ToArray()) + " when not &" + searchFilterVariableName + ".IsEmpty()";
			}
			else
				return null;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Writes the classic table layout: an outer section holding a header section with the
		/// filters title, then a body section with FilterContainerTable. The filter controls fill
		/// the first cell. With layout Right the search button gets a second cell in the same row;
		/// otherwise the row is closed and a new row is opened for it. The closing TD and TR after
		/// the if end whichever cell is open, so both branches leave balanced markup.
		/// </summary>
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

			var settings = (WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			string searchButtonWebForm;

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(WebForm.BeginTable("", "FilterContainerTable"));
			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

			if (ShouldGenerateSearchButton())
			{
				searchButtonWebForm = GenerateSearchButtonWebForm(eventName, settings);

				if (settings.SearchButtonLayout == "Right")
					sb.Append("</TD><TD class=\"SearchButtonCell\">");
				else
				{
					sb.Append("</TD></TR>");
					sb.Append("<TR><TD class=\"SearchButtonCell\">");
				}

				sb.Append(searchButtonWebForm);
			}
			sb.Append("</TD></TR>");
			sb.Append(WebForm.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		/// <summary>
		/// Settings and event name arrive as object and are cast or converted with ToString. An
		/// image is produced when SearchButtonImage is set, with an alt entry only for a non-empty
		/// tooltip; otherwise the result is a text button captioned with the Search setting.
		/// </summary>
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			string searchButtonWebForm;
			if (((WebPanelDesignerSettings)settings).SearchButtonImage != null)
			{
				var attr = new System.Collections.Generic.Dictionary<string, object>();

				if (!string.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
					attr.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);

				searchButtonWebForm = WebForm.Image(string.Empty,
													((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(),
													((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(),
													eventName.ToString(),
													((WebPanelDesignerSettings)settings).SearchButtonTooltip,
													attr);
			}
			else
				searchButtonWebForm = WebForm.Button(string.Empty,
													 ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(),
													 ((WebPanelDesignerSettings)settings).Search, eventName.ToString());

			return searchButtonWebForm;
		}

		/// <summary>
		/// Passes the grid's GridSearch event name to the search button only when the grid
		/// generates grid search; otherwise the button gets an empty event name. The parent is
		/// expected to be a BaseGridNode.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			var sb = new StringBuilder();

			if ((Parent as BaseGridNode).ShouldGenerateGridSearch())
			{
				string search = (Parent as BaseGridNode).GetEventNameFromId("GridSearch");
				GenerateFiltersWebForm(search, ref sb, webFormPart);
			}
			else
			{
				GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Emits one section holding the hidden form of each direct VariableNode child, in child
		/// order.
		/// </summary>
		internal string GetHiddenWebForm(WebFormPart webFormPart)
		{
			var sb = new StringBuilder();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

			foreach (VariableNode var in Children.OfType<VariableNode>())
			{
				sb.Append(var.GetHiddenWebForm());
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			return sb.ToString();
		}

		/// <summary>
		/// Responsive counterpart of GetWebForm. A responsive table sized by
		/// SearchButtonResponsiveSizes wraps a cell holding FilterContainerTable, and the search
		/// button takes a cell in the same row or in a new row, as in the classic layout.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			var settings = (WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			string searchButton;

			var formNode = FormDesignerPart.RootElement as WebFormNode;
			var builder = new StringBuilder();

			string mainFilterTable = WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable");
			string beginRowResponsive = WebLayoutHelper.BeginTableRow();
			string beginCellResponsive = WebLayoutHelper.BeginTableCell();
			string endCellResponsive = WebLayoutHelper.EndTableCell();
			string endRowResponsive = WebLayoutHelper.EndTableRow();
			string endTableResponsive = WebLayoutHelper.EndTable();

			builder.Append(mainFilterTable);
			builder.Append(beginRowResponsive);
			builder.Append(beginCellResponsive);

			var controlName = GetControlNameFromId("FilterContainerTable");
			// Records the container table name in the root form's NonDeletableTables list.
			formNode.NonDeletableTables.Add(controlName);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, ResponsiveSizes, this, ref builder, webFormPart);

			builder.Append(endCellResponsive);

			if (ShouldGenerateSearchButton())
			{
				searchButton = GenerateSearchButtonAbstractForm(settings);

				if (settings.SearchButtonLayout == "Right")
				{
					builder.Append(beginCellResponsive);
				}
				else
				{
					builder.Append(endRowResponsive);
					builder.Append(beginRowResponsive);
					builder.Append(beginCellResponsive);
				}

				builder.Append(searchButton);
				builder.Append(endCellResponsive);
			}

			builder.Append(endRowResponsive);
			builder.Append(endTableResponsive);

			return builder.ToString();
		}

		/// <summary>
		/// Always wires the GridSearch event, regardless of ShouldGenerateGridSearch. For an image,
		/// title and eventGX are always set, and alt is set only for a non-empty tooltip.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string searchButton;
			string onClickEvent = (Parent as BaseGridNode).GetEventNameFromId("GridSearch");

			if (settings.SearchButtonImage != null)
			{
				var attr = new System.Collections.Generic.Dictionary<string, object>();
				attr.Add("eventGX", onClickEvent);
				attr.Add("title", settings.SearchButtonTooltip);

				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
					attr.Add("alt", settings.SearchButtonTooltip);

				searchButton = WebLayoutHelper.Image(GetControlNameFromId("SearchButtonControl"),
													 settings.SearchButtonClass.ToString(),
													 settings.SearchButtonImage.ToString(),
													 attr);
			}
			else
				searchButton = WebLayoutHelper.Button(GetControlNameFromId("SearchButtonControl"),
													  settings.SearchButtonClass.ToString(),
													  settings.Search,
													  onClickEvent);

			return searchButton;
		}

		/// <summary>
		/// Runs before grid state is loaded. The advanced-filters child, if any, writes its code
		/// first, then each variable matched by .//Variable appends its filter initialization in
		/// selection order.
		/// </summary>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			var advFilters = this.GetChildByType<AdvancedFilters>();
			if (advFilters != null)
				advFilters.AppendBeforeLoadGridStateInitializationCode(sbStart);

			foreach (VariableNode var in base.SelectElements(".//Variable"))
			{
				var.AppendFilterInitializationCode(sbStart);
			}
		}

		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			var advFilters = this.GetChildByType<AdvancedFilters>();
			if (advFilters != null)
				advFilters.AppendAfterLoadGridStateInitializationCode(sbStart);

			// Read once before the loop; when true, each variable also appends its previous-value
			// assignment right after its multiple-filters code.
			bool generatePreviousValueFilters = GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();

			foreach (VariableNode var in base.SelectElements(".//Variable"))
			{
				var.AppendMultipleFiltersStartCode(sbStart);

				if (generatePreviousValueFilters)
				{
					var.AppendPreviousValueFilterAssignment(sbStart);
				}
			}
		}

		/// <summary>
		/// True unless the button is hidden in settings and the form also refreshes automatically;
		/// for example, HideSearchButton true with no automatic refresh still yields a button.
		/// </summary>
		public bool ShouldGenerateSearchButton()
		{
			WebPanelDesignerSettings settings = (WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			return !settings.HideSearchButton || !((WebFormNode)FormDesignerPart.RootElement).HasAutomaticRefresh();
		}
		/// <summary>
		/// Returns null when GetParent finds no BaseGridNode.
		/// </summary>
		private string GetGenericFilterVariableName()
		{
			BaseGridNode grid = GetParent<BaseGridNode>();
			if (grid != null)
				return grid.GetVariableNameFromId("GenericFilter");
			return null;
		}

		/// <summary>
		/// Requires both the WebPanel generator and a layout object that reports support for
		/// generic filters.
		/// </summary>
		private bool LayoutSupportsGenericFilters()
		{
			return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebPanel && (FormDesignerPart.RootElement as WebFormNode).GetLayoutObject().SupportsGenericFilters;
		}

		/// <summary>
		/// The stored IncludeGenericFilter value alone is not enough; the layout must also support
		/// generic filters.
		/// </summary>
		internal bool ShouldIncludeGenericFilter()
		{
			return IncludeGenericFilter && LayoutSupportsGenericFilters();
		}

		/// <summary>
		/// Maps generic-filter inclusion and detailed-filter visibility to a layout. Both give
		/// Combined, the generic filter alone gives OnlyGeneric, visible variables alone give
		/// OnlyDetailed, and neither gives NoFilters.
		/// </summary>
		public FilterLayoutEnum GetFiltersLayout()
		{
			if (ShouldIncludeGenericFilter())
			{
				if (HasVisibleDetailedFilters())
					return FilterLayoutEnum.Combined;
				else
					return FilterLayoutEnum.OnlyGeneric;
			}
			if (HasVisibleDetailedFilters())
			{
				return FilterLayoutEnum.OnlyDetailed;
			}
			else
			{
				return FilterLayoutEnum.NoFilters;
			}
		}

		internal bool HasVisibleDetailedFilters()
		{
			// A single visible Variable element matched by .//Variable is enough to count as
			// detailed filters.
			return SelectElements(".//Variable").Any(v => (v as VariableNode).Visible);
		}

		/// <summary>
		/// Returns a fixed help page id, independent of node state.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20000;
		}
	}
}
