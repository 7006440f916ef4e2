/*
 * Models the filters area of a grid in the web panel designer. Its properties live in the node's
 * property bag, and their defaults and visibility come from the panel's WebPanelDesignerSettings
 * and the root WebFormNode. GetWebForm builds table-based HTML and GetAbstractWebForm builds a
 * responsive layout. Both emit the filter attributes first, then a search button beside or below
 * them when ShouldGenerateSearchButton allows. The generic filter turns attributes taken from the
 * parent grid into one condition string over a grid variable. Two Append methods add Start-event
 * code for the AdvancedFilters child and the descendant Variable nodes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The three declared control ids are the ones passed to GetControlNameFromId below; each name
	/// is built from its pattern by substituting the node's internal name.
	/// </summary>
	[ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Dynamic, "FilterContainerTable_{InternalName}", true)]
	[ControlDef("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Dynamic, "SearchButtonControl_{InternalName}", true)]
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Dynamic, "MainFilterResponsiveTable_{InternalName}", true)]
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		/// <summary>
		/// Accepts only Left or Top; when unset, GetDefaultValue copies FilterDescriptionLayout
		/// from the panel settings.
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		/// <summary>
		/// Reference to a Procedure, where none is allowed; its default is the settings'
		/// DefaultSummaryGenerator.
		/// </summary>
		[KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition()]
		public KBObjectReference SummaryGenerator
		{
			get	{ return GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
			set { SetPropertyValue("SummaryGenerator", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string SummaryEmptyStateMessage
		{
			get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); }
			set	{ SetPropertyValue("SummaryEmptyStateMessage", value); }
		}

		/// <summary>
		/// Shown only when LayoutSupportsGenericFilters holds; its default comes from the settings'
		/// IncludeGenericFilter.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Generic Filter")]
		public bool IncludeGenericFilter
		{
			get { return GetPropertyValue<bool>("IncludeGenericFilter"); }
			set { SetPropertyValue("IncludeGenericFilter", value); }
		}

		/// <summary>
		/// Default list is built by GetConditionAttributesDefaultValue from the parent grid's
		/// visible columns; the order of this list fixes the order of the clauses in
		/// GenericFilterCondition.
		/// </summary>
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Generic Filter")]
		[NodePropertyDefinition(NotNull = false)]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get	{ return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
			set	{ SetPropertyValue("GenericFilterConditionAttributes", value); }
		}

		/// <summary>
		/// Default is derived from the current GenericFilterConditionAttributes by
		/// GetGenericFilterConditionDefaultValue, and is null when that list is empty.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[Category("Generic Filter")]
		[NodePropertyDefinition()]
		public ConditionType GenericFilterCondition
		{
			get	{ return GetPropertyValue<ConditionType>("GenericFilterCondition"); }
			set	{ SetPropertyValue("GenericFilterCondition", value); }
		}

		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		public string GenericFilterInviteMessage
		{
			get	{ return GetPropertyValue<string>("GenericFilterInviteMessage"); }
			set	{ SetPropertyValue("GenericFilterInviteMessage", value); }
		}

		/// <summary>
		/// Not handled by GetDefaultValue; its default of true comes from the DefaultValue
		/// attribute instead.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[DefaultValue(true)]
		[Category("Generic Filter")]
		[NodePropertyDefinition()]
		public bool GenericFilterSaveState
		{
			get { return GetPropertyValue<bool>("GenericFilterSaveState"); }
			set	{ SetPropertyValue("GenericFilterSaveState", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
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


		/// <summary>
		/// Decides designer visibility per property name; any name not listed here, such as
		/// DescriptionsLayout, throws a WebPanelDesignerException.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
				{
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.StandardGenerator;
				}
				case "IncludeGenericFilter":
				{
					return LayoutSupportsGenericFilters();
				}
				// The four generic-filter settings need both a supporting layout and
				// IncludeGenericFilter turned on, so switching the option off hides them all.
				case "GenericFilterConditionAttributes":
				case "GenericFilterCondition":
				case "GenericFilterInviteMessage":
				case "GenericFilterSaveState":
				{
					if (!LayoutSupportsGenericFilters())
					{
						return false;
					}

					return IncludeGenericFilter;
				}
				default:
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// Returns true when it supplies a default, with the value in the out parameter. Only
		/// ResponsiveSizes can return false, when the helper yields null. A name without a case,
		/// GenericFilterSaveState among them, throws.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			WebPanelDesignerSettings webPanelSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			value = null;

			switch (propertyName)
			{
				case "ResponsiveSizes":
					{
						value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
						return value != null;
					}
				case "DescriptionsLayout":
					{
						value = webPanelSettings.FilterDescriptionLayout;
						return true;
					}
				case "SummaryGenerator":
					{
						value = webPanelSettings.DefaultSummaryGenerator;
						return true;
					}
				case "SummaryEmptyStateMessage":
					{
						value = webPanelSettings.SummaryEmptyStateMessage;
						return true;
					}
				case "IncludeGenericFilter":
					{
						value = webPanelSettings.IncludeGenericFilter;
						return true;
					}
				case "GenericFilterInviteMessage":
					{
						value = webPanelSettings.GenericFilterInviteMessage;
						return true;
					}
				case "GenericFilterConditionAttributes":
					{
						value = GetConditionAttributesDefaultValue();
						return true;
					}
				case "GenericFilterCondition":
					{
						value = GetGenericFilterConditionDefaultValue();
						return true;
					}
				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// Collects candidate generic-filter attributes from the parent grid, and stays empty if
		/// the parent is not a BaseGridNode. Grid attributes come first, then grid variables loaded
		/// from an attribute. Formulas are left out, and an attribute already in the list is not
		/// added again.
		/// </summary>
		AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList referencedAttributes = new AttributeReferenceList();

			BaseGridNode grid = this.Parent as BaseGridNode;
			if (grid != null)
			{
				foreach (IGridAttributeNode gridAtt in grid.GridAttributes.Where(att => att.Visible))
				{
					Attribute attribute = gridAtt.Attribute.GetKBObject((KBModel)this.FormDesignerPart.Model) as Attribute;
					// Grid attributes accept CHARACTER, VARCHAR, NUMERIC and LONGVARCHAR;
					// duplicates are detected by comparing EntityKey.
					if (!attribute.GetPropertyValue<bool>("idATTISFORMULA")
						&& (attribute.Type == eDBType.CHARACTER || attribute.Type == eDBType.VARCHAR || attribute.Type == eDBType.NUMERIC || attribute.Type == eDBType.LONGVARCHAR)
						&& referencedAttributes.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
					{
						referencedAttributes.ReferencedAttributes.Add(gridAtt.Attribute);
					}
				}

				foreach (IGridVariableNode var in grid.GridVariables.Where(v => v.Visible && v.ShouldLoadFromAttribute()))
				{
					Attribute attribute = var.BasedOn.GetTypedObject((KBModel)this.FormDesignerPart.Model) as Attribute;
					// Variables accept CHARACTER, VARCHAR and NUMERIC only. The duplicate test
					// compares the BasedOn object key against keys already collected, so a grid
					// attribute and a variable based on the same attribute yield one entry.
					if ((attribute != null) && !attribute.GetPropertyValue<bool>("idATTISFORMULA")
						&& (attribute.Type == eDBType.CHARACTER || attribute.Type == eDBType.VARCHAR || attribute.Type == eDBType.NUMERIC)
						&& referencedAttributes.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
					{
						referencedAttributes.ReferencedAttributes.Add(new KBObjectReference(attribute));
					}
				}
			}

			return referencedAttributes;
		}

		/// <summary>
		/// Builds one clause per selected attribute, joins them with "or" and guards the whole with
		/// "when not &amp;V.IsEmpty()", where V is the grid's generic filter variable.
		/// </summary>
		string GetGenericFilterConditionDefaultValue()
		{
			KBModel model;
			string sValue;

			if (GenericFilterConditionAttributes.ReferencedAttributes.Count > 0)
			{
				model = (KBModel)this.FormDesignerPart.Model;
				sValue = GetGenericFilterVariableName();
			}
			else
			{
				return null;
			}

			List<string> clauses = new List<string>();

			foreach (KBObjectReference refAtt in GenericFilterConditionAttributes.ReferencedAttributes)
			{
				Attribute attribute = (Attribute)refAtt.GetKBObject(model);

				// For an enumerated domain, e.g. domain Status with value Active described as
				// "Active", each value adds: (Sts = Status.Active and strsearch("active",
				// &V.ToLower()) <> 0). The description is matched in lower case.
				if (attribute.DomainBasedOn != null && attribute.DomainBasedOn.IsEnumerated)
				{
					foreach (EnumValue enumItem in attribute.DomainBasedOn.GetPropertyValue<EnumValues>("IDEnumDefinedValues").Values)
					{
						clauses.Add("(" + attribute.Name + " = " + attribute.DomainBasedOn.Name + "." + enumItem.Name + " and strsearch(\"" + enumItem.Description.ToLowerInvariant() + "\", &" + sValue + ".ToLower()) <> 0)");
					}
				}
				else if (attribute.Type.IsStringDataType())
				{
					// A string attribute Name gives: Name like "%" + &V + "%". A numeric CustId
					// gives: CustId.ToString() like "%" + &V + "%". Both end up in the joined
					// result.
					clauses.Add(attribute.Name + " like \"%\" + &" + sValue + " + \"%\"");
				}
				else
				{
					clauses.Add(attribute.Name + ".ToString() like \"%\" + &" + sValue + " + \"%\"");
				}
			}

			return string.Join(" or ", clauses.ToArray()) + " when not &" + sValue + ".IsEmpty()";
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Writes an outer section holding a header section with the filter title, then a section
		/// with a table whose first cell holds the filter attributes. eventName is empty when the
		/// grid does not generate a grid search.
		/// </summary>
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			string searchButtonWebForm;

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable("", "FilterContainerTable"));

			sb.Append("<TR><TD>");

			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

			if (this.ShouldGenerateSearchButton())
			{
				searchButtonWebForm = GenerateSearchButtonWebForm(eventName, settings);
				// Only the exact string "Right" puts the button in a new cell of the same row. Any
				// other value closes the row and opens a new one, giving
				// <TR><TD>filters</TD></TR><TR><TD class="SearchButtonCell">button</TD></TR>.
				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append("</TD><TD class=\"SearchButtonCell\">");
				}
				else
				{
					sb.Append("</TD></TR>");
					sb.Append("<TR><TD class=\"SearchButtonCell\">");
				}
				sb.Append(searchButtonWebForm);
			}

			// Closes whichever cell and row is still open, whether or not a search button was
			// written.
			sb.Append("</TD></TR>");

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		/// <summary>
		/// Renders an image control when SearchButtonImage is set, otherwise a button showing the
		/// Search caption. The alt attribute is added only for a non-empty tooltip.
		/// </summary>
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			string searchButtonWebForm;
			Dictionary<string, object> attributes;

			if ((settings as WebPanelDesignerSettings).SearchButtonImage != null)
			{
				attributes = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty((settings as WebPanelDesignerSettings).SearchButtonTooltip))
				{
					attributes.Add("alt", (settings as WebPanelDesignerSettings).SearchButtonTooltip);
				}
				searchButtonWebForm = Jalnora.Genexus.Common.Helpers.WebForm.Image("", (settings as WebPanelDesignerSettings).SearchButtonClass.ToString(), (settings as WebPanelDesignerSettings).SearchButtonImage.ToString(), (string)eventName, (settings as WebPanelDesignerSettings).SearchButtonTooltip, attributes);
			}
			else
			{
				searchButtonWebForm = Jalnora.Genexus.Common.Helpers.WebForm.Button("", (settings as WebPanelDesignerSettings).SearchButtonClass.ToString(), (settings as WebPanelDesignerSettings).Search, (string)eventName);
			}
			return searchButtonWebForm;
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;

			sb = new StringBuilder();

			BaseGridNode parentGrid = this.Parent as BaseGridNode;

			// The event name is looked up only when the grid generates a grid search, so the
			// search button fires nothing otherwise.
			if (parentGrid.ShouldGenerateGridSearch())
				GenerateFiltersWebForm((string)parentGrid.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
			else
				GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);

			return sb.ToString();
		}

		/// <summary>
		/// Wraps the hidden markup of the node's direct VariableNode children, not deeper
		/// descendants, in a single section.
		/// </summary>
		internal string GetHiddenWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;

			sb = new StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			foreach (VariableNode variable in this.Children.OfType<VariableNode>())
			{
				sb.Append(variable.GetHiddenWebForm());
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			return sb.ToString();
		}

		/// <summary>
		/// Builds a responsive table sized by the settings' SearchButtonResponsiveSizes. Its first
		/// cell holds the filter attributes, placed in the FilterContainerTable control using this
		/// node's ResponsiveSizes.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			WebFormNode root = this.FormDesignerPart.RootElement as WebFormNode;

			StringBuilder sb = new StringBuilder();

			sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, this.GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			string filterContainerTable = this.GetControlNameFromId("FilterContainerTable");
			// Records the filter container table as non-deletable on the root form before
			// attributes are generated into it.
			root.NonDeletableTables.Add(filterContainerTable);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(filterContainerTable, this.ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(WebLayoutHelper.EndTableCell());

			if (this.ShouldGenerateSearchButton())
			{
				string tableWebForm = GenerateSearchButtonAbstractForm(settings);

				// Same placement rule as the HTML form: "Right" gives a cell in the same row,
				// anything else ends the row and starts a new one.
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

				sb.Append(tableWebForm);
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());

			return sb.ToString();
		}

		/// <summary>
		/// Always resolves the GridSearch event from the parent grid. An image control always gets
		/// eventGX and title attributes and gets alt only for a non-empty tooltip; a button takes
		/// the event directly.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string eventName;
			Dictionary<string, object> attributes;
			string tableWebForm = string.Empty;

			BaseGridNode parentGrid = this.Parent as BaseGridNode;
			eventName = (string)parentGrid.GetEventNameFromId("GridSearch");

			if (settings.SearchButtonImage != null)
			{
				attributes = new Dictionary<string, object>();
				attributes.Add("eventGX", eventName);
				attributes.Add("title", settings.SearchButtonTooltip);
				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
				{
					attributes.Add("alt", settings.SearchButtonTooltip);
				}
				tableWebForm = WebLayoutHelper.Image(this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), attributes);
			}
			else
			{
				tableWebForm = WebLayoutHelper.Button(this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, eventName);
			}
			return tableWebForm;
		}

		/// <summary>
		/// Appends the AdvancedFilters child's code first, if such a child exists, then each
		/// descendant Variable's filter initialization code, in selection order.
		/// </summary>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			AdvancedFilters gridFilter = this.GetChildByType<AdvancedFilters>();
			if (gridFilter != null)
			{
				gridFilter.AppendBeforeLoadGridStateInitializationCode(sbStart);
			}

			foreach (VariableNode variable in this.SelectElements(".//Variable"))
			{
				variable.AppendFilterInitializationCode(sbStart);
			}
		}

		/// <summary>
		/// After the AdvancedFilters code, each descendant Variable appends its multiple-filter
		/// code. When the grid asks for previous-value filters, each variable also appends the
		/// assignment straight after its own code.
		/// </summary>
		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			AdvancedFilters gridFilter = this.GetChildByType<AdvancedFilters>();
			if (gridFilter != null)
			{
				gridFilter.AppendAfterLoadGridStateInitializationCode(sbStart);
			}

			bool shouldGenerateFilters = this.GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();

			foreach (VariableNode variable in this.SelectElements(".//Variable"))
			{
				variable.AppendMultipleFiltersStartCode(sbStart);
				if (shouldGenerateFilters)
				{
					variable.AppendPreviousValueFilterAssignment(sbStart);
				}
			}
		}

		/// <summary>
		/// Hidden only when HideSearchButton is set and the form refreshes automatically; for
		/// example, with HideSearchButton on but no automatic refresh, the button is still
		/// generated.
		/// </summary>
		public bool ShouldGenerateSearchButton()
		{
			return !((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).HideSearchButton
				|| !((this.FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh());
		}

		/// <summary>
		/// Returns null when no BaseGridNode ancestor exists; otherwise it is the grid's variable
		/// for the GenericFilter id.
		/// </summary>
		private string GetGenericFilterVariableName()
		{
			BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
			if (parentGrid == null)
				return null;
			return parentGrid.GetVariableNameFromId("GenericFilter");
		} 

		/// <summary>
		/// Requires the standard web form generator and a layout object that declares support for
		/// generic filters.
		/// </summary>
		private bool LayoutSupportsGenericFilters()
		{
			return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.StandardGenerator && (this.FormDesignerPart.RootElement as WebFormNode).GetLayoutObject().SupportsGenericFilters;
		}

		internal bool ShouldIncludeGenericFilter()
		{
			return this.IncludeGenericFilter && LayoutSupportsGenericFilters();
		}

		/// <summary>
		/// Maps two flags to four layouts. Generic filter plus a visible variable gives Combined, a
		/// visible variable alone gives OnlyDetailed, the generic filter alone gives OnlyGeneric,
		/// and neither gives NoFilters.
		/// </summary>
		public FilterLayoutEnum GetFiltersLayout()
		{
			if (ShouldIncludeGenericFilter() && HasVisibleDetailedFilters())
				return FilterLayoutEnum.Combined;

			if (HasVisibleDetailedFilters())
				return FilterLayoutEnum.OnlyDetailed;

			if (ShouldIncludeGenericFilter())
				return FilterLayoutEnum.OnlyGeneric;

			return FilterLayoutEnum.NoFilters;
		}

		/// <summary>
		/// Considers every descendant Variable element, so one visible variable is enough to count
		/// as having detailed filters.
		/// </summary>
		internal bool HasVisibleDetailedFilters()
		{
			return SelectElements(".//Variable").Any(v => (v as VariableNode).Visible);
		}

		public override int GetHelpPageId()
		{
			return 20000;
		}
	}
}
