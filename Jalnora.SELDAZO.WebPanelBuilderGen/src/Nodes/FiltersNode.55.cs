/*
 * Builds the filter area of a grid in a web panel designer, as classic table markup through
 * GetWebForm or as a responsive layout through GetAbstractWebForm, and exposes the filter's
 * designer properties. The property getters and setters read and write named values through
 * GetPropertyValue and SetPropertyValue. Their defaults come from GetDefaultValue, which draws on
 * the designer settings, the general settings and the parent grid's visible string attributes.
 * Their visibility comes from IsVisibleProperty, which checks the generator and what the parent
 * grid's layout object supports. The helper methods combine the IncludeGenericFilter property,
 * layout capabilities and visible child variables into a FilterLayoutEnum, which decides whether a
 * clean-filters action is generated. Two further methods append Start event code by delegating to
 * the AdvancedFilters child and to every Variable below this node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Core.UI;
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
using Artech.Architecture.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Artech.Genexus.Common.CustomTypes;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each ControlDef id declared here is passed as a string literal to GetControlNameFromId later
	/// in this class, so the ids and those literals must stay in step.
	/// </summary>
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.ResponsiveLayout, ControlVisibilityType_Enum.Hidden, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDef("SearchButtonControl", ControlType_Enum.ResponsiveLayout, ControlVisibilityType_Enum.Hidden, "SearchButtonControl_{InternalName}", true)]
	[ControlDef("FilterContainerTable", ControlType_Enum.ResponsiveLayout, ControlVisibilityType_Enum.Hidden, "FilterContainerTable_{InternalName}", true)]
	[NodeDefinitionAttribute("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Properties

		/// <summary>
		/// Only Left or Top can be chosen, and the default comes from the settings'
		/// FilterDescriptionLayout through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get
			{
				return GetPropertyValue<string>("DescriptionsLayout");
			}
			set
			{
				SetPropertyValue("DescriptionsLayout", value);
			}
		}

		/// <summary>
		/// Can reference a Procedure or be left as none, and its default is the settings'
		/// DefaultSummaryGenerator.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
		[NodePropertyDefinition]
		public KBObjectReference SummaryGenerator
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("SummaryGenerator");
			}
			set
			{
				SetPropertyValue("SummaryGenerator", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string SummaryEmptyStateMessage
		{
			get
			{
				return GetPropertyValue<string>("SummaryEmptyStateMessage");
			}
			set
			{
				SetPropertyValue("SummaryEmptyStateMessage", value);
			}
		}

		/// <summary>
		/// Even when this is true, ShouldGenerateCleanFilterAction still rejects rich client forms
		/// and layouts that lack support. The default is read from the general settings rather than
		/// from the designer settings.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool IncludeCleanFiltersAction
		{
			get
			{
				return GetPropertyValue<bool>("IncludeCleanFiltersAction");
			}
			set
			{
				SetPropertyValue("IncludeCleanFiltersAction", value);
			}
		}

		/// <summary>
		/// The default is computed by GetConditionAttributesDefaultValue from the parent grid's
		/// visible, non-formula character attributes.
		/// </summary>
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[Category("Generic Filter")]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = true, AllowMissingObject = false)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get
			{
				return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes");
			}
			set
			{
				SetPropertyValue("GenericFilterConditionAttributes", value);
			}
		}

		/// <summary>
		/// The default resolver is tied to GenericFilterConditionAttributes, and GetDefaultValue
		/// builds the default condition from the generic search variable and those attributes.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
		[Category("Generic Filter")]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		public ConditionType GenericFilterCondition
		{
			get
			{
				return GetPropertyValue<ConditionType>("GenericFilterCondition");
			}
			set
			{
				SetPropertyValue("GenericFilterCondition", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("")]
		[Category("Generic Filter")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[NodePropertyDefinitionAttribute]
		public bool IncludeGenericFilter
		{
			get
			{
				return GetPropertyValue<bool>("IncludeGenericFilter");
			}
			set
			{
				SetPropertyValue("IncludeGenericFilter", value);
			}
		}

		[BaseDesignerNodeDefaultValueResolverAttribute(null)]
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		public string GenericFilterInviteMessage
		{
			get
			{
				return GetPropertyValue<string>("GenericFilterInviteMessage");
			}
			set
			{
				SetPropertyValue("GenericFilterInviteMessage", value);
			}
		}

		/// <summary>
		/// Uses a fixed DefaultValue of true instead of a default resolver, so GetDefaultValue has
		/// no case for it.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[DefaultValue(true)]
		[Category("Generic Filter")]
		public bool GenericFilterSaveState
		{
			get
			{
				return GetPropertyValue<bool>("GenericFilterSaveState");
			}
			set
			{
				SetPropertyValue("GenericFilterSaveState", value);
			}
		}

		/// <summary>
		/// Shown only for the WebForm generator, and it feeds the responsive attribute layout built
		/// in GetAbstractWebForm.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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

		#endregion

		#region Interactive methods

		//Hide IncludeCleanFiltersAction if layout does not support clean filters actions.
		//Hide IncludeGenericFilter if layout does not support generic filters, and the other generic filter properties if no generic filter is included
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property carrying a visible resolver needs a case here; any other name throws
			// WebPanelDesignerException.
			switch(propertyName)
			{
				case "IncludeGenericFilter":
					return LayoutSupportsGenericFilters();
				case "GenericFilterConditionAttributes":
				case "GenericFilterCondition":
				case "GenericFilterInviteMessage":
				case "GenericFilterSaveState":
					// The generic filter sub-properties show only when IncludeGenericFilter is set
					// and the layout also supports generic filters.
					return ShouldIncludeGenericFilter();
				case "IncludeCleanFiltersAction":
					return LayoutSupportsCleanFiltersAction();
				case "ResponsiveSizes":
					// The root element is cast with as and then used directly, so this expects the
					// root to be a WebFormNode.
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebForm;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Returns true for most properties even when the resolved value is null. Only
		/// ResponsiveSizes falls through to the null check at the end, and an unknown name throws.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			switch (propertyName)
			{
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
					// The condition is derived from the parent's variable for the
					// LanviRaGenericSearchField id and from the current
					// GenericFilterConditionAttributes value, so it follows that list.
					value = ConditionsHelper.GetDefaultConditionForStringSearch(Model, Parent.GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
					return true;
				case "GenericFilterInviteMessage":
					value = settings.GenericFilterInviteMessage;
					return true;
				case "IncludeCleanFiltersAction":
					value = SELDAZOGeneralSettings.Instance.GetPropertyValue<bool>("IncludeCleanFiltersAction");
					return true;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					// This is the one case that breaks instead of returning, so a null default
					// here makes the method return false.
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return value != null;
		}

		/// <summary>
		/// Collects candidate attributes for the generic search from the parent grid, first from
		/// visible grid attributes and then from visible variables loaded from an attribute, with
		/// duplicates removed by entity key. For example, visible CustomerName (VARCHAR) and
		/// CustomerId (numeric) plus a variable based on CustomerName yield a list holding
		/// CustomerName once. A parent that is not a BaseGridNode yields an empty list.
		/// </summary>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList gridReferencedAttributes = new AttributeReferenceList();

			if (Parent is BaseGridNode gridNode)
			{
				foreach (IGridAttributeNode att in gridNode.GridAttributes.Where(att => att.Visible))
				{
					Attribute attObj = (att.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute);
					// Formula attributes are skipped, and so is every type other than VARCHAR,
					// LONGVARCHAR, LONGVARCHAR_OLD and CHARACTER.
					if (attObj.GetPropertyValue<bool>("idATTISFORMULA") || (attObj.Type != eDBType.VARCHAR && attObj.Type != eDBType.LONGVARCHAR && attObj.Type != eDBType.LONGVARCHAR_OLD && attObj.Type != eDBType.CHARACTER))
						continue;
					else if (gridReferencedAttributes.ReferencedAttributes.All(refAtt => refAtt.EntityKey != att.Attribute.EntityKey))
						gridReferencedAttributes.ReferencedAttributes.Add(att.Attribute);
				}

				// Variables are matched against already collected attributes by the BasedOn object
				// key, and a new reference is created for each one added.
				foreach (IGridVariableNode v in gridNode.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
				{
					Attribute attObj = (v.BasedOn.GetTypedObject(FormDesignerPart.Model) as Attribute);
					if (attObj.GetPropertyValue<bool>("idATTISFORMULA") || (attObj.Type != eDBType.VARCHAR && attObj.Type != eDBType.LONGVARCHAR && attObj.Type != eDBType.LONGVARCHAR_OLD && attObj.Type != eDBType.CHARACTER))
						continue;
					else if (gridReferencedAttributes.ReferencedAttributes.All(refAtt => refAtt.EntityKey != v.BasedOn.ObjKey))
						gridReferencedAttributes.ReferencedAttributes.Add(new KBObjectReference(attObj));
				}
			}

			return gridReferencedAttributes;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		#endregion

		#region Generation Methods

		/// <summary>
		/// Emits an outer section, a header section with the filter title text block, and an inner
		/// section holding FilterContainerTable. The table has one row for the filter attributes
		/// and, when needed, a search button cell.
		/// </summary>
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(WebForm.BeginTable(string.Empty, "FilterContainerTable"));

			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

			if (ShouldGenerateSearchButton())
			{
				string searchButton = GenerateSearchButtonWebForm(eventName, settings);
				// Any layout value other than Right places the button on its own row below the
				// filters.
				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append("</TD><TD class=\"SearchButtonCell\">");
					sb.Append(searchButton);
				}
				else
				{
					// The first row is closed before the button row opens, so the shared closing
					// tags after this block close whichever row is still open.
					sb.Append("</TD></TR>");
					sb.Append("<TR><TD class=\"SearchButtonCell\">");
					sb.Append(searchButton);
				}
			}
			sb.Append("</TD></TR>");

			sb.Append(WebForm.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		/// <summary>
		/// Both parameters are typed object and cast inside. Settings must be a
		/// WebPanelDesignerSettings, and eventName must be a string or null, or the cast throws.
		/// </summary>
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			WebPanelDesignerSettings webPanelSettings = (WebPanelDesignerSettings)settings;
			string searchButton;
			if (webPanelSettings.SearchButtonImage == null)
			{
				searchButton = WebForm.Button(string.Empty, webPanelSettings.SearchButtonClass.ToString(), webPanelSettings.Search, (string)eventName);
			}
			else
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();
				// The alt entry is added only for a non-empty tooltip, while the tooltip itself is
				// always passed to the image.
				if (!string.IsNullOrEmpty(webPanelSettings.SearchButtonTooltip))
					properties.Add("alt", webPanelSettings.SearchButtonTooltip);
				searchButton = WebForm.Image(string.Empty, webPanelSettings.SearchButtonClass.ToString(), webPanelSettings.SearchButtonImage.ToString(), (string)eventName, webPanelSettings.SearchButtonTooltip, properties);
			}

			return searchButton;
		}

		/// <summary>
		/// The parent must be a BaseGridNode. When the grid does not generate grid search, the
		/// search button gets an empty event name; otherwise it gets the GridSearch event name.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			BaseGridNode gridNode = Parent as BaseGridNode;
			if (!gridNode.ShouldGenerateGridSearch())
				GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
			else
				GenerateFiltersWebForm(gridNode.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
			return sb.ToString();
		}

		internal string GetHiddenWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			// The foreach casts every direct child to VariableNode, so any other kind of child
			// would throw here.
			foreach (VariableNode var in Children)
			{
				sb.Append(var.GetHiddenWebForm());
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			return sb.ToString();
		}

		/// <summary>
		/// Builds a responsive table sized by the settings' SearchButtonResponsiveSizes. Its first
		/// cell holds the filter attributes, and the search button goes in a second cell or a
		/// second row, just as in the classic form.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			WebFormNode wfn = FormDesignerPart.RootElement as WebFormNode;
			StringBuilder sb = new StringBuilder();

			sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			string fltTblId = GetControlNameFromId("FilterContainerTable");
			// Each call records the filter table name in the root node's NonDeletableTables.
			wfn.NonDeletableTables.Add(fltTblId);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(fltTblId, ResponsiveSizes, this, ref sb, webFormPart);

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

		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			// Unlike the classic form, this always uses the GridSearch event name, whether or not
			// the grid generates grid search.
			string eventName = (Parent as BaseGridNode).GetEventNameFromId("GridSearch");
			string searchButton;
			if (settings.SearchButtonImage == null)
			{
				searchButton = WebLayoutHelper.Button(GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, eventName);
			}
			else
			{
				// The title is always set, even to a null tooltip, while alt is added only when
				// the tooltip is not empty.
				Dictionary<string, object> properties = new Dictionary<string, object>()
				{
					{ "eventGX", eventName },
					{ "title", settings.SearchButtonTooltip }
				};
				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
					properties.Add("alt", settings.SearchButtonTooltip);
				searchButton = WebLayoutHelper.Image(GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), properties);
			}

			return searchButton;
		}
		#region AppendInitializationCode

		/// <summary>
		/// The AdvancedFilters child, if there is one, appends its code first, and then every
		/// Variable at any depth below this node appends its filter initialization code.
		/// </summary>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			AdvancedFilters advFilters = GetChildByType<AdvancedFilters>();
			if (advFilters != null)
				advFilters.AppendBeforeFilterValueChangeInitializationCode(sbStart);

			foreach (VariableNode var in SelectElements(".//Variable"))
			{
				var.AppendFilterInitializationCode(sbStart);
			}
		}

		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			bool useMultipleFilters;
			AdvancedFilters advFilters = GetChildByType<AdvancedFilters>();
			if (advFilters != null)
				advFilters.AppendAfterFilterValueChangeInitializationCode(sbStart);
			// Read once before the loop, so every variable either gets the previous value
			// assignment or none does.
			useMultipleFilters = GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();

			foreach (VariableNode var in SelectElements(".//Variable"))
			{
				var.AppendMultipleFiltersStartCode(sbStart);
				if (useMultipleFilters)
					var.AppendPreviousValueFilterAssignment(sbStart);
			}
		}
		#endregion

		#endregion

		#region Helper methods

		/// <summary>
		/// The checks run in order: rich client returns false, a cleared property returns false,
		/// and global layout support returns true. Otherwise the answer depends on the per-layout
		/// flag for the current filter layout.
		/// </summary>
		internal bool ShouldGenerateCleanFilterAction()
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.RichClient)
				return false; //No clean action is generated in rich client
			if (!IncludeCleanFiltersAction)
				return false;
			// The layout is cast directly from the cache result, so this path expects the parent
			// grid to have a resolvable layout object.
			LayoutObject layout = (LayoutObject)LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, Model);
			if (layout.SupportsCleanFiltersActionGlobal)
				return true;
			switch (GetFiltersLayout())
			{
				case FilterLayoutEnum.NoFilters:
					return false;
				case FilterLayoutEnum.Combined:
					return layout.SupportsCleanFiltersActionCombined;
				case FilterLayoutEnum.OnlyDetailed:
					return layout.SupportsCleanFiltersActionOnlyDetailed;
				case FilterLayoutEnum.OnlyGeneric:
					return layout.SupportsCleanFiltersActionOnlyGeneric;
				default:
					return false;
			}
		}

		/// <summary>
		/// False only when the settings hide the search button and the form also has automatic
		/// refresh. With HideSearchButton true and no automatic refresh, the button is still
		/// generated.
		/// </summary>
		public bool ShouldGenerateSearchButton()
		{
			return !FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().HideSearchButton
				|| !(FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh();
		}

		/// <summary>
		/// Non-WebForm generators and grids whose layout object cannot be found are both treated as
		/// not supporting generic filters.
		/// </summary>
		private bool LayoutSupportsGenericFilters()
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WebForm)
				return false;

			KBObjectReference lastLayoutUsed = GetParent<BaseGridNode>().ResponsiveLayoutObject;
			object layoutObj = LayoutObjectCache.GetLayoutObject(lastLayoutUsed == null ? null : lastLayoutUsed.EntityKey, Model);
			if (layoutObj == null)
				return false;

			return ((LayoutObject)layoutObj).SupportsGenericFilters;
		}

		public bool LayoutSupportsCleanFiltersAction()
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WebForm)
				return false;
			KBObjectReference lastLayoutUsed = GetParent<BaseGridNode>().ResponsiveLayoutObject;
			object layoutObj = LayoutObjectCache.GetLayoutObject(lastLayoutUsed == null ? null : lastLayoutUsed.EntityKey, Model);
			// Support here means that the layout lists at least one clean action control.
			return layoutObj != null && ((LayoutObject)layoutObj).CleanActionControlList.Any();
		}

		internal bool ShouldIncludeGenericFilter()
		{
			return this.IncludeGenericFilter && LayoutSupportsGenericFilters();
		}

		/// <summary>
		/// Generic plus visible detailed filters gives Combined, generic alone gives OnlyGeneric,
		/// detailed alone gives OnlyDetailed, and neither gives NoFilters.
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
			else if (HasVisibleDetailedFilters())
				return FilterLayoutEnum.OnlyDetailed;
			else
				return FilterLayoutEnum.NoFilters;
		}

		internal bool HasVisibleDetailedFilters()
		{
			// Looks at Variable elements at any depth and returns true as soon as one of them is
			// visible.
			return SelectElements(".//Variable").Any(v => (v as VariableNode).Visible);
		}

		public override int GetHelpPageId()
		{
			return 20000;
		}
		#endregion

	}
}
