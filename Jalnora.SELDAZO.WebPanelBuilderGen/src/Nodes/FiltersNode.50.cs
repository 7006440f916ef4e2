/*
 * Represents the filter section of a grid inside the web panel designer and turns it into form
 * markup and event code. Property defaults and visibility come from the designer settings, the
 * general settings, the root WebFormNode's generator and the parent grid's responsive layout
 * object, looked up through LayoutObjectCache. Two renderers produce markup: GetWebForm builds a
 * plain table with the search button, and GetAbstractWebForm builds the responsive version with
 * named controls. The parent BaseGridNode drives the rest. It calls the Start-event helpers before
 * and after state loading, and it asks the filter-layout and clean-filter questions whose answers
 * depend on the variable children.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects.Panel;

using LanviRa.Resources;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Validations;

using Exc = Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Types;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Declares three controls whose names are built from the node's InternalName.
	/// GetAbstractWebForm and GenerateSearchButtonAbstractForm resolve these same ids through
	/// GetControlNameFromId, so renaming an id here means renaming it there as well.
	/// </summary>
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.VisiblePuba, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDef("SearchButtonControl", ControlType_Enum.Button, ControlVisibilityType_Enum.VisiblePuba, "SearchButtonControl_{InternalName}", true)]
	[ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.VisiblePuba, "FilterContainerTable_{InternalName}", true)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Properties

		/// <summary>
		/// Allowed values are Left and Top. When unset, GetDefaultValue reads the default from the
		/// designer settings' FilterDescriptionLayout.
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout { get { return GetPropertyValue<string>("DescriptionsLayout"); } set { this.SetPropertyValue("DescriptionsLayout", value); } }
		
		/// <summary>
		/// Can reference no procedure at all. Its default depends on the general
		/// FilterSummaryRender setting, as resolved in GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
		public KBObjectReference SummaryGenerator { get { return GetPropertyValue<KBObjectReference>("SummaryGenerator"); } set { this.SetPropertyValue("SummaryGenerator", value); } }
		
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("")]

		public string SummaryEmptyStateMessage { get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); } set { this.SetPropertyValue("SummaryEmptyStateMessage", value); } }

		/// <summary>
		/// IsVisibleProperty shows this only when the layout object defines clean-filter action
		/// controls. Its default comes from the general settings instance.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("")]
		public bool IncludeCleanFiltersAction { get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); } set { this.SetPropertyValue("IncludeCleanFiltersAction", value); } }

		#region FiltersGenericVariable

		/// <summary>
		/// Shown only when the grid's responsive layout supports generic filters. See
		/// LayoutSupportsGenericFilters.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver(""), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool IncludeGenericFilter { get { return GetPropertyValue<bool>("IncludeGenericFilter"); } set { this.SetPropertyValue("IncludeGenericFilter", value); } }

		/// <summary>
		/// The default list is built from the parent grid's visible string-like columns by
		/// GetConditionAttributesDefaultValue.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter"), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = false)]
		[Category("Generic Filter")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
		public AttributeReferenceList GenericFilterConditionAttributes { get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); } set { this.SetPropertyValue("GenericFilterConditionAttributes", value); } }
		
		/// <summary>
		/// The default resolver is keyed on GenericFilterConditionAttributes, because
		/// GetDefaultValue builds the condition from that list's current value.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes"), BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		public ConditionType GenericFilterCondition { get { return GetPropertyValue<ConditionType>("GenericFilterCondition"); } set { this.SetPropertyValue("GenericFilterCondition", value); } }

		[BaseDesignerNodeDefaultValueResolver(null)]
		[Category("Generic Filter")]
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]		
		public string GenericFilterInviteMessage { get { return GetPropertyValue<string>("GenericFilterInviteMessage"); } set { this.SetPropertyValue("GenericFilterInviteMessage", value); } }

		/// <summary>
		/// Uses a fixed DefaultValue of true instead of a resolver, so GetDefaultValue has no case
		/// for this property.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[Category("Generic Filter")]
		[NodePropertyDefinition(), DefaultValue(true)]
		public bool GenericFilterSaveState { get { return GetPropertyValue<bool>("GenericFilterSaveState"); } set { this.SetPropertyValue("GenericFilterSaveState", value); } }

		#endregion;

		#region Responsive.
		/// <summary>
		/// Visible only when the root form uses the SDForm generator. The default comes from the
		/// attributes-section helper and may be absent.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes { get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); } set { this.SetPropertyValue("ResponsiveSizes", value); } }
		#endregion // Responsive.
		#endregion // Properties

		#region IsVisibleProperty
		/// <summary>
		/// Answers visibility for every property that declares a BaseDesignerNodeVisibleResolver.
		/// Each name maps to one layout or settings check.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "IncludeCleanFiltersAction":
					return LayoutSupportsCleanFiltersAction();

				case "ResponsiveSizes":
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SDForm);

				// All four generic-filter detail properties appear only when the flag is on and
				// the layout can host a generic filter.
				case "GenericFilterCondition":
				case "GenericFilterConditionAttributes":
				case "GenericFilterSaveState":
				case "GenericFilterInviteMessage":
					return ShouldIncludeGenericFilter();

				case "IncludeGenericFilter":
					return LayoutSupportsGenericFilters();
			}
			// A property that is given a visible resolver but no case here will throw at design
			// time.
			throw new Exc.WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}
		#endregion

		#region IsPropertyDefaultValueProperty
		/// <summary>
		/// Supplies default values by property name. It returns true when a default was produced,
		/// and only ResponsiveSizes can return false, which happens when the helper yields null.
		/// Unknown names throw.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{				
				case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    return value != null;

				case "DescriptionsLayout":
					WebPanelDesignerSettings webPanelSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = webPanelSettings.FilterDescriptionLayout;
					return true;

				case "SummaryGenerator":
					value = null;
					// If the summary is not Generated, the designer setting supplies the
					// procedure. Otherwise the default is the named procedure when it exists, and
					// stays null, meaning none, when it does not.
					if (SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(Model).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != FilterSummaryRender_Enum.Generated)
					{
						value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DefaultSummaryGenerator;
						return true;
					}
					Procedure p = Procedure.Get(Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
					if (p != null)
						value = new KBObjectReference(p);
					return true;

				case "SummaryEmptyStateMessage":
					value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).SummaryEmptyStateMessage;
					return true;

				case "IncludeCleanFiltersAction":
					value = SELDAZOGeneralSettings.Instance.GetPropertyValue<bool>("IncludeCleanFiltersAction");
					return true;

				case "IncludeGenericFilter":
					value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).IncludeGenericFilter;
					return true;

				case "GenericFilterConditionAttributes":
					value = GetConditionAttributesDefaultValue();
					return true;

				case "GenericFilterCondition":
					// The condition is built from the parent grid's generic search variable and
					// the current attribute list. Changing the attributes therefore changes this
					// default.
					string fieldGenericSearch = (string)((BaseDesignerNode)Parent).GetVariableNameFromId("LanviRaGenericSearchField");
					value = ConditionsHelper.GetDefaultConditionForStringSearch(Model, fieldGenericSearch, GenericFilterConditionAttributes);
					return true;

				case "GenericFilterInviteMessage":
					value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).GenericFilterInviteMessage;
					return true;
			}
			throw new Exc.WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Collects candidate attributes for the generic filter from the parent grid. A parent that
		/// is not a BaseGridNode yields an empty list. Visible attribute columns are taken first,
		/// then visible variables loaded from an attribute. Formulas are skipped, and only the four
		/// eDBType values tested below qualify. For example, an attribute shown both as a column
		/// and through a based-on variable is added once.
		/// </summary>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList value = new AttributeReferenceList();

			BaseGridNode grid = this.Parent as BaseGridNode;
			if (grid != null)
			{
				foreach (IGridAttributeNode att in grid.GridAttributes.Where(att => att.Visible))
				{
					Jalnora.Genexus.Common.Objects.Attribute attribute = att.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					if (!attribute.GetPropertyValue<bool>("idATTISFORMULA") && (attribute.Type == (eDBType)5 || attribute.Type == (eDBType)8 || attribute.Type == (eDBType)13 || attribute.Type == (eDBType)4))
					{
						// Deduplicates by EntityKey so the same attribute is never listed twice.
						if (value.ReferencedAttributes.All(refAtt => refAtt.EntityKey != att.Attribute.EntityKey))
						{
							value.ReferencedAttributes.Add(att.Attribute);
						}
					}
				}

				foreach (IGridVariableNode var in grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
				{
					Jalnora.Genexus.Common.Objects.Attribute attribute = var.BasedOn.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					if (!attribute.GetPropertyValue<bool>("idATTISFORMULA") && (attribute.Type == (eDBType)5 || attribute.Type == (eDBType)8 || attribute.Type == (eDBType)13 || attribute.Type == (eDBType)4))
					{
						// Compares the variable's BasedOn key with the keys already collected, so
						// an attribute already added from a column is not repeated.
						if (value.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
						{
							value.ReferencedAttributes.Add(new KBObjectReference(attribute));
						}
					}
				}
			}

			return value;
		}

		#endregion

		#region IGetRowsCells

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		#endregion
		#region IWebFormGenerator

		/// <summary>
		/// Writes nested sections: an outer section, then a header section holding the Filters
		/// title, then a section holding FilterContainerTable. The first cell of that table
		/// receives the filter fields.
		/// </summary>
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			WebPanelDesignerSettings noFilterSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", noFilterSettings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "FilterContainerTable"));
			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

			if (ShouldGenerateSearchButton())
			{
				string searchFilterGridInfo = GenerateSearchButtonWebForm(eventName, noFilterSettings);
				if (noFilterSettings.SearchButtonLayout == "Right")
				{
					sb.Append("</TD><TD class=\"SearchButtonCell\">");
				}
				else
				{
					sb.Append("</TD></TR>");
					sb.Append("<TR><TD class=\"SearchButtonCell\">");
				}
				sb.Append(searchFilterGridInfo);
			}
			sb.Append("</TD></TR>");
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		/// <summary>
		/// Uses an image button when SearchButtonImage is set, adding alt only for a non-empty
		/// tooltip. Otherwise it uses a text button with the Search caption. An empty eventName
		/// gives a control with no event.
		/// </summary>
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			string result;
			Dictionary<string, object> buttonSettings;
			if (((WebPanelDesignerSettings)settings).SearchButtonImage != null)
			{
				buttonSettings = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
				{
					buttonSettings.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
				}

				result = Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Empty, ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(), (string)eventName, (string)((WebPanelDesignerSettings)settings).SearchButtonTooltip, buttonSettings);
			}
			else
			{
				result = Jalnora.Genexus.Common.Helpers.WebForm.Button(string.Empty, ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).Search, (string)eventName);
			};
			return result;
		}

		/// <summary>
		/// Expects the parent to be a BaseGridNode. The GridSearch event is attached only when the
		/// grid generates a grid search.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			BaseGridNode grid = this.Parent as BaseGridNode;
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
		/// Wraps the hidden markup of the direct VariableNode children in a single section.
		/// </summary>
		internal string GetHiddenWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

			// Only VariableNode children are included. Children of other types are skipped.
			foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
			{
				sb.Append(var.GetHiddenWebForm());
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			return sb.ToString();
		}

		#endregion

		#region IAbstractWebFormGenerator Members

		/// <summary>
		/// Builds the responsive form: the filter fields go in one cell of a responsive table sized
		/// by SearchButtonResponsiveSizes, and the search button is optional.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			WebPanelDesignerSettings noFilterSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			WebFormNode node = this.FormDesignerPart.RootElement as WebFormNode;
			StringBuilder sb = new StringBuilder();

			sb.Append(WebLayoutHelper.BeginResponsiveTable(noFilterSettings.SearchButtonResponsiveSizes, (string)GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));

			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			string FilterContainerTable = (string)GetControlNameFromId("FilterContainerTable");
			// Adds the container table's control name to the root node's NonDeletableTables before
			// the responsive attributes are written into that table.
			node.NonDeletableTables.Add(FilterContainerTable);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(FilterContainerTable, this.ResponsiveSizes, this, ref sb, webFormPart);

			sb.Append(WebLayoutHelper.EndTableCell());
			if (ShouldGenerateSearchButton())
			{
				string searchButton = GenerateSearchButtonAbstractForm(noFilterSettings);
				// The same Right rule as the plain form applies: any other layout starts a new row
				// for the button.
				if (noFilterSettings.SearchButtonLayout != "Right")
				{
					sb.Append(WebLayoutHelper.EndTableRow());
					sb.Append(WebLayoutHelper.BeginTableRow());
				}
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(searchButton);
				sb.Append(WebLayoutHelper.EndTableCell());
			}
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());

			return sb.ToString();
		}

		/// <summary>
		/// Unlike GetWebForm, this always takes the GridSearch event from the parent grid. The
		/// image variant always passes eventGX and title, and passes alt only for a non-empty
		/// tooltip.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string result;
			Dictionary<string, object> buttonSettings;
			string searchFilterGridInfo = (string)(this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");
			if (settings.SearchButtonImage != null)
			{
				buttonSettings = new Dictionary<string, object>();
				buttonSettings.Add("eventGX", searchFilterGridInfo);
				buttonSettings.Add("title", settings.SearchButtonTooltip);

				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
				{
					buttonSettings.Add("alt", settings.SearchButtonTooltip);
				}
				result = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image((string)GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), buttonSettings);
			}
			else
			{
				result = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button((string)GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, (string)searchFilterGridInfo);
			};

			return result;
		}

		#endregion
		/// <summary>
		/// Runs before state is loaded in the Start event. Advanced-filter code comes first, then
		/// each Variable descendant found by the ".//Variable" search appends its own
		/// initialization.
		/// </summary>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			AdvancedFilters filtersAdvancedFilters = GetChildByType<AdvancedFilters>();
			if (filtersAdvancedFilters != null)
			{
				filtersAdvancedFilters.AppendBeforeFilterValueChangeInitializationCode(sbStart);
			}

			foreach (VariableNode variable in this.SelectElements(".//Variable"))
			{
				variable.AppendFilterInitializationCode(sbStart);
			}
		}

		/// <summary>
		/// Runs after state is loaded. The parent grid's previous-value decision is read once, and
		/// each descendant variable then appends its start code and, if needed, its previous-value
		/// assignment.
		/// </summary>
		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			AdvancedFilters filtersAdvancedFilters = GetChildByType<AdvancedFilters>();
			if (filtersAdvancedFilters != null)
			{
				filtersAdvancedFilters.AppendAfterFilterValueChangeInitializationCode(sbStart);
			}

			bool shouldAssignPreviousValue = this.GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();

			foreach (VariableNode variable in this.SelectElements(".//Variable"))
			{
				variable.AppendMultipleFiltersStartCode(sbStart);
				if (shouldAssignPreviousValue)
				{
					variable.AppendPreviousValueFilterAssignment(sbStart);
				}
			}
		}

		/// <summary>
		/// Wraps each column filter's active condition in parentheses and joins them. For example,
		/// filters with conditions A and B give "(A) or (B)", and no matching filters give an empty
		/// string.
		/// </summary>
		internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
		{
			return string.Join(" or ", GetColumnFiltersForColumn(item).Select(var=>"(" + var.GetIsActiveFilterCondition() + ")"));
		}

		/// <summary>
		/// Considers only direct VariableNode children, not every descendant.
		/// </summary>
		internal bool ContainsColumnFilters()
		{
			return GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.PerColumn);
		}

		/// <summary>
		/// Returns false for SDPanel forms, when the flag is off, or when the layout object is
		/// missing. A layout with global support returns true. Otherwise the current filter layout
		/// selects one of the layout object's per-layout flags.
		/// </summary>
		internal bool ShouldGenerateCleanFilterAction()
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SDPanel)
			{
				return false;
			}
			if (this.IncludeCleanFiltersAction)
			{
				LayoutObject layoutObject = (LayoutObject)LayoutObjectCache.GetLayoutObject(((KBObjectReference)this.GetParent<BaseGridNode>().ResponsiveLayoutObject).EntityKey, Model);
				if (layoutObject == null)
				{
					return false;
				}

				if (layoutObject.SupportsCleanFiltersActionGlobal)
				{
					return true;
				}
				switch (this.GetFiltersLayout())
				{
					case FilterLayoutEnum.Off:
						return false;
					case FilterLayoutEnum.Combined:
						return layoutObject.SupportsCleanFiltersActionCombined;
					case FilterLayoutEnum.OnlyDetailed:
						return layoutObject.SupportsCleanFiltersActionOnlyDetailed;
					case FilterLayoutEnum.OnlyGeneric:
						return layoutObject.SupportsCleanFiltersActionOnlyGeneric;
					case FilterLayoutEnum.OnlyOnSection:
						return layoutObject.SupportsCleanFiltersActionOnlyOffSection;
				}
			}
			return false;
		}

		/// <summary>
		/// Hides the button only when HideSearchButton is set and the form refreshes automatically.
		/// For example, Hide true with no automatic refresh still shows it.
		/// </summary>
		public bool ShouldGenerateSearchButton()
		{
			return !((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).HideSearchButton || !((WebFormNode)this.FormDesignerPart.RootElement).HasAutomaticRefresh();
		}

		/// <summary>
		/// Only SDForm layouts can support generic filters. The answer comes from the parent grid's
		/// cached responsive layout object, and a missing object means false.
		/// </summary>
		private bool LayoutSupportsGenericFilters()
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SDForm)
			{
				object layout = this.GetParent<BaseGridNode>()?.ResponsiveLayoutObject;
				object layoutObject = LayoutObjectCache.GetLayoutObject(((KBObjectReference)layout).EntityKey, Model);

				if (layoutObject == null)
				{
					return false;
				}
				else
				{
					return ((LayoutObject)layoutObject).SupportsGenericFilters;
				}
			}
			return false;
		}

		/// <summary>
		/// Requires SDForm and a layout object with at least one clean-action control. A missing
		/// layout object makes the comparison with true yield false.
		/// </summary>
		public bool LayoutSupportsCleanFiltersAction()
		{
			WebFormNode node = this.FormDesignerPart.RootElement as WebFormNode;
			return node.WebFormGenerator == WebFormGenerators_Enum.SDForm && ((LayoutObject)LayoutObjectCache.GetLayoutObject(((KBObjectReference)this.GetParent<BaseGridNode>().ResponsiveLayoutObject).EntityKey, Model))?.CleanActionControlList.Any() == true; 
		}

		internal bool ShouldIncludeGenericFilter()
		{
			return this.IncludeGenericFilter && this.LayoutSupportsGenericFilters();
		}

		/// <summary>
		/// Checks in priority order: detailed filters, then generic filter, then column filters.
		/// For example, with no visible detailed filters, the generic filter off, and one PerColumn
		/// variable, the result is OnlyOnSection.
		/// </summary>
		public FilterLayoutEnum GetFiltersLayout()
		{
			if (this.HasVisibleDetailedFilters())
			{
				if (this.ShouldIncludeGenericFilter())
				{
					return FilterLayoutEnum.Combined;
				}
				else
				{
					return FilterLayoutEnum.OnlyDetailed;
				}
			}
			else if (this.ShouldIncludeGenericFilter())
			{
				return FilterLayoutEnum.OnlyGeneric;
			}
			else if (this.ContainsColumnFilters())
			{
				return FilterLayoutEnum.OnlyOnSection;
			}
			else
			{
				return FilterLayoutEnum.Off;
			}

		}

		/// <summary>
		/// An element counts when it is a visible VariableNode or a VariableNode shown per column.
		/// Elements of other types never count.
		/// </summary>
		internal bool HasVisibleFilterVariables()
		{
			return this.SelectElements(".//Variable").Any((v) => ((v as VariableNode)?.Visible ?? false) || ((v as VariableNode)?.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.PerColumn));
		}
		
		/// <summary>
		/// Counts only variables that are both visible and displayed as an attribute, which is the
		/// detailed-filter case used by GetFiltersLayout.
		/// </summary>
		internal bool HasVisibleDetailedFilters()
		{
			return this.SelectElements(".//Variable").Any((v) => ((v as VariableNode)?.Visible ?? false) && ((v as VariableNode)?.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Attribute));
		}
		
		/// <summary>
		/// Matches only direct VariableNode children, using each one's IsFilterForColumn test.
		/// </summary>
		internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
		{
			return this.GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
		}


		/// <summary>
		/// Returns a fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20000;
		}
	}
}
