/*
 * Represents the filter section under a grid in the web panel designer. It keeps its settings in
 * the node's property bag and answers the designer's default-value and visibility questions for
 * them. It renders the filters in two forms: a classic HTML table and a responsive layout-based
 * table. It also gathers Start event code from its filter variable nodes. It decides how filters
 * are laid out and whether a clean-filters action is offered by reading the cached layout object
 * of its parent grid and the designer settings. Most members cast the parent to BaseGridNode and
 * the form root to WebFormNode, so the node is meant to sit under a grid in a WebFormNode form.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing;

using Jalnora.Common.Properties;
using Jalnora.Common.Framework.Commands;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Objects;
using Jalnora.Architecture.UI.Framework.Properties;
using Jalnora.Core.UI;
using Jalnora.Common.Framework.Selection;
using Jalnora.Common.Controls.PropertiesGrid;
using Jalnora.Common.Controls.PropertiesGrid.Categorized;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Layout;
using Jalnora.Genexus.Common.Objects;

using LanviRa.Resources;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Helpers;
using Jalnora.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The three control ids declared here are the ones later passed to GetControlNameFromId. Their
	/// generated names embed the node's InternalName.
	/// </summary>
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Never, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Never, "FilterContainerTable_{InternalName}", true)]
	[ControlDef("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Never, "SearchButtonControl_{InternalName}", true)]
	[NodeDefinition("Filters", false, @"LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible=false)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		/// <summary>
		/// Only Left or Top is offered. When unset, the value comes from the designer settings'
		/// FilterDescriptionLayout through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition(Values="{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		/// <summary>
		/// The default depends on the general FilterSummaryRender setting; see the SummaryGenerator
		/// case in GetDefaultValue.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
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
		/// This property is shown only when LayoutSupportsCleanFiltersAction is true. Setting it is
		/// necessary but not sufficient: ShouldGenerateCleanFilterAction also checks the panel
		/// generator and the layout's per-kind support flags.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool IncludeCleanFiltersAction
		{
			get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
			set { SetPropertyValue("IncludeCleanFiltersAction", value); }
		}

		
		/// <summary>
		/// The stored flag alone is not the effective value. ShouldIncludeGenericFilter also
		/// requires the layout to support generic filters.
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
		/// When unset, the list is built by GetConditionAttributesDefaultValue from the grid's
		/// visible text-typed, non-formula attributes and variables.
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
		/// The default is computed from the current GenericFilterConditionAttributes and the grid's
		/// generic search field variable, so it follows whatever that list resolves to.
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
		/// Unlike the other generic-filter properties, this one has no case in GetDefaultValue and
		/// relies on DefaultValue(true).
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
		
		/// <summary>
		/// Gets or sets the size of the responsive columns for the filter conditions in Responsive Design.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		/// <summary>
		/// Any property name without a case here throws WebPanelDesignerException. A new property
		/// marked with BaseDesignerNodeVisibleResolver therefore needs a matching case.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{

				// Responsive sizes only apply when the root form uses the LayoutBased generator.
				case "ResponsiveSizes": return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.LayoutBased;
				case "IncludeGenericFilter": return LayoutSupportsGenericFilters();
				case "GenericFilterConditionAttributes":
				case "GenericFilterCondition":
				case "GenericFilterInviteMessage":
				case "GenericFilterSaveState":
					// The four generic-filter details are visible only while the flag is set and
					// the layout supports generic filters.
					return ShouldIncludeGenericFilter();
				case "IncludeCleanFiltersAction": return LayoutSupportsCleanFiltersAction();

			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}
		
		/// <summary>
		/// Returns true when a default is supplied in value. The ResponsiveSizes case returns false
		/// when the helper yields null. Unknown names throw. The settings are read once up front
		/// for all cases.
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

				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return value != null;
				
				case "SummaryGenerator":
					// For any render mode other than Attributes, the default is the model's
					// SELDAZOGetTagCollectionForFilterValues procedure. If that procedure is not
					// found, value stays null but the method still returns true, giving an empty
					// reference. In Attributes mode the designer settings' DefaultSummaryGenerator
					// is used.
					if (((PropertiesObject)SELDAZOGeneralSettings.GetSELDAZOGeneralSettings((Jalnora.Architecture.Common.Objects.KBModel)this.Model)).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != FilterSummaryRender_Enum.Attributes)
					{
						Procedure procedure = Procedure.Get(this.Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
						if (procedure != null)
							value = new KBObjectReference(procedure);
					}
					else
					{
						value = settings.DefaultSummaryGenerator;
					}
					return true;

				case "SummaryEmptyStateMessage":
					value = settings.SummaryEmptyStateMessage;
					return true;

				case "GenericFilterConditionAttributes":
					value = this.GetConditionAttributesDefaultValue();
					return true;

				case "IncludeGenericFilter":
					value = settings.IncludeGenericFilter;
					return true;

				case "GenericFilterCondition":
					// Reading GenericFilterConditionAttributes here may itself go through the
					// default resolver, so the condition is derived from the resolved attribute
					// list.
					value = Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetDefaultConditionForStringSearch(this.Model, this.Parent.GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes);
					return true;

				case "GenericFilterInviteMessage":
					value = settings.GenericFilterInviteMessage;
					return true;

				case "IncludeCleanFiltersAction":
					value = ((PropertiesObject)SELDAZOGeneralSettings.Instance).GetPropertyValue<bool>("IncludeCleanFiltersAction");
					return true;
				
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Returns an empty list when the parent is not a grid. Otherwise it runs two passes:
		/// visible grid attributes, then visible grid variables loaded from an attribute. Each pass
		/// skips formula attributes and any type other than CHARACTER, VARCHAR, LONGVARCHAR or
		/// GUID. Attributes found in the first pass keep their order ahead of those from the
		/// second.
		/// </summary>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{

			AttributeReferenceList value = new AttributeReferenceList();
			if (!(this.Parent is BaseGridNode))
				return value;

			BaseGridNode grid = this.Parent as BaseGridNode;

			foreach (IGridAttributeNode gridAtt in grid.GridAttributes.Where(att => att.Visible))
			{
				Jalnora.Genexus.Common.Objects.Attribute att = gridAtt.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				if (((Jalnora.Common.Properties.PropertiesObject)att).GetPropertyValue<bool>("idATTISFORMULA"))
					continue;
				if (att.Type != Jalnora.Genexus.Common.eDBType.CHARACTER
					&& att.Type != Jalnora.Genexus.Common.eDBType.VARCHAR
					&& att.Type != Jalnora.Genexus.Common.eDBType.LONGVARCHAR
					&& att.Type != Jalnora.Genexus.Common.eDBType.GUID)
					continue;
				// This de-duplicates by entity key. For example, a grid column showing a VARCHAR
				// attribute plus a variable based on that same attribute yields one entry, while a
				// numeric column adds nothing.
				if (value.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
					value.ReferencedAttributes.Add(gridAtt.Attribute);
			}

			foreach (IGridVariableNode v in grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
			{
				Jalnora.Genexus.Common.Objects.Attribute att = (v.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute);
				if (((Jalnora.Common.Properties.PropertiesObject)att).GetPropertyValue<bool>("idATTISFORMULA"))
					continue;
				if (att.Type != Jalnora.Genexus.Common.eDBType.CHARACTER
					&& att.Type != Jalnora.Genexus.Common.eDBType.VARCHAR
					&& att.Type != Jalnora.Genexus.Common.eDBType.LONGVARCHAR
					&& att.Type != Jalnora.Genexus.Common.eDBType.GUID)
					continue;
				// Variables are compared through their BasedOn object key and added as a new
				// reference to the resolved attribute, not as the variable itself.
				if (value.ReferencedAttributes.All(refAtt => refAtt.EntityKey != v.BasedOn.ObjKey))
					value.ReferencedAttributes.Add(new KBObjectReference(att));
			}

			return value;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Builds the classic HTML form. An outer section holds a header section with the title
		/// text block, then a body section containing the FilterContainerTable. That table has one
		/// row whose first cell holds the filter attributes. The search button goes either into a
		/// second cell on the same row or into a new row below. The closing TD/TR at the end closes
		/// whichever row is open. The two final EndSection calls close the body section and then
		/// the outer section.
		/// </summary>
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			// start of table with table id
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "FilterContainerTable"));

				sb.Append("<TR><TD>");

				WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

				if (ShouldGenerateSearchButton())
				{
					string searchButton = GenerateSearchButtonWebForm(eventName, settings);
					// This is an exact string comparison. Any value other than "Right" puts the
					// button on its own row beneath the filters.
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
		/// Produces an image button when SearchButtonImage is set, adding an alt attribute only for
		/// a non-empty tooltip. Otherwise it produces a text button captioned with settings.Search.
		/// Both parameters are cast, so callers must pass a string event name and a
		/// WebPanelDesignerSettings.
		/// </summary>
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{

			string searchButton;

			if (((WebPanelDesignerSettings)settings).SearchButtonImage != null)
			{
				Dictionary<string, object> hash = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
				{
					hash.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
				}

				searchButton = Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Empty,
					((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(),
					((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(),
					(string)eventName,
					((WebPanelDesignerSettings)settings).SearchButtonTooltip,
					hash);
			}
			else
			{
				searchButton = Jalnora.Genexus.Common.Helpers.WebForm.Button(
					string.Empty,
					((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(),
					((WebPanelDesignerSettings)settings).Search,
					(string)eventName);
			}
			return searchButton;
		}

		/// <summary>
		/// The parent is dereferenced after an as-cast, so this node must sit under a BaseGridNode.
		/// The search button is wired to the grid's GridSearch event only when the grid generates
		/// grid search; otherwise it gets an empty event name.
		/// </summary>
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			BaseGridNode grid = this.Parent as BaseGridNode;
			if (!grid.ShouldGenerateGridSearch())
			{
				GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
				return sb.ToString();
			}

			GenerateFiltersWebForm(
				grid.GetEventNameFromId("GridSearch"),
				ref sb,
				webFormPart);

			return sb.ToString();
		}

		/// <summary>
		/// Each direct child is cast to VariableNode by the foreach, so every child must be one.
		/// Their hidden markup is wrapped in a single section.
		/// </summary>
		internal string GetHiddenWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			foreach (VariableNode var in this.Children)
			{
				sb.Append(var.GetHiddenWebForm());
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			return sb.ToString();
		}

		/// <summary>
		/// Builds the responsive form. The outer responsive table, named from
		/// MainFilterResponsiveTable and sized by settings.SearchButtonResponsiveSizes, has a first
		/// cell holding an inner table named from FilterContainerTable and sized by this node's
		/// ResponsiveSizes. The button placement rule matches the classic form.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			WebFormNode panel = this.FormDesignerPart.RootElement as WebFormNode;
			StringBuilder sb = new StringBuilder();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, this.GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			{

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

				string responsiveTable = this.GetControlNameFromId("FilterContainerTable");

				// The inner table is registered with the panel as non-deletable before its content
				// is generated, so calling this method changes panel state as well as returning
				// markup.
				panel.NonDeletableTables.Add(responsiveTable);

				WebFormHelper.GenerateResponsiveAttributesInFormSection(responsiveTable, this.ResponsiveSizes, this, ref sb, webFormPart);

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

				if (this.ShouldGenerateSearchButton())
				{
					string searchButton = GenerateSearchButtonAbstractForm(settings);
					if ("Right".Equals(settings.SearchButtonLayout))
					{
						sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
						sb.Append(searchButton);
						sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
					}
					else
					{ 
						// This closes the filters row and opens a new one for the button. The
						// EndTableRow after this block then closes whichever row is open.
						sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
						sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
						sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
						sb.Append(searchButton);
						sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
					}
				}

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());

			return sb.ToString();
		}

		/// <summary>
		/// Unlike the classic form, this always wires the button to the parent grid's GridSearch
		/// event and names the control from the SearchButtonControl id.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string searchButton = (this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");

			string button;

			if (settings.SearchButtonImage != null)
			{
				Dictionary<string, object> hash = new Dictionary<string, object>();
				hash.Add("eventGX", searchButton);
				// The title attribute is added even when the tooltip is empty, whereas alt is
				// added only for a non-empty tooltip.
				hash.Add("title", settings.SearchButtonTooltip);
				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
				{
					hash.Add("alt", settings.SearchButtonTooltip);
				}

				button = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("SearchButtonControl"),
					settings.SearchButtonClass.ToString(),
					settings.SearchButtonImage.ToString(),
					hash);
			}
			else
			{
				button = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(
				this.GetControlNameFromId("SearchButtonControl"),
				settings.SearchButtonClass.ToString(),
				settings.Search,
				searchButton);
			}
			return button;
		}

		/// <summary>
		/// This selects every descendant Variable element, not just direct children, and lets each
		/// append its own initialization code in document order.
		/// </summary>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			foreach (VariableNode var in this.SelectElements(".//Variable"))
			{
				var.AppendFilterInitializationCode(sbStart);
			}
		}

		public bool ContainsFilter(VariableNode var)
		{
			return this.SelectElements(".//Variable").Contains(var);
		}

		/// <summary>
		/// The grid's previous-value decision is evaluated once. For each variable, its
		/// multiple-filter start code is appended before its previous-value assignment.
		/// </summary>
		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			bool generatePrevious = this.GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();
			foreach (VariableNode var in this.SelectElements(".//Variable"))
			{
				var.AppendMultipleFiltersStartCode(sbStart);
				if (generatePrevious)
					var.AppendPreviousValueFilterAssignment(sbStart);
			}
		}

		/// <summary>
		/// Wraps each matching filter's active condition in parentheses and joins them with " or ".
		/// For example, conditions A and B give "(A) or (B)", and no matching filters give an empty
		/// string.
		/// </summary>
		internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
		{
			return string.Join(" or ", GetColumnFiltersForColumn(item).Select(var => "(" + var.GetIsActiveFilterCondition() + ")"));
		}

		/// <summary>
		/// Only direct VariableNode children are checked here, unlike the descendant selection used
		/// by the Start event helpers.
		/// </summary>
		internal bool ContainsColumnFilters()
		{
			return GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
		}

		/// <summary>
		/// Returns false for QueryViewerLayoutBased panels or when the flag is off. Otherwise,
		/// global support in the layout wins. Failing that, the answer comes from the layout's flag
		/// for the current filter layout kind, and None or an unknown kind yields false.
		/// </summary>
		internal bool ShouldGenerateCleanFilterAction()
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.QueryViewerLayoutBased)
				return false;

			if (IncludeCleanFiltersAction)
			{
				LayoutObject layout = (LayoutObject)Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.Model);

				if (layout.SupportsCleanFiltersActionGlobal)
					return true;

				FilterLayoutEnum filterLayoutEnum = this.GetFiltersLayout();

				switch (filterLayoutEnum)
				{
				case FilterLayoutEnum.None:
					return false;
				case FilterLayoutEnum.Combined:
					{
						return layout.SupportsCleanFiltersActionCombined;
					}
				case FilterLayoutEnum.OnlyDetailed:
					{
						return layout.SupportsCleanFiltersActionOnlyDetailed;
					}
				case FilterLayoutEnum.OnlyGeneric:
					{
						return layout.SupportsCleanFiltersActionOnlyGeneric;
					}
				case FilterLayoutEnum.OnlyOffSection:
					{
						return layout.SupportsCleanFiltersActionOnlyOffSection;
					}
				default:
					{
						return false;
					}
				}
			}
			return false;
		}

        /// <summary>
        /// The button is omitted only when HideSearchButton is set and the panel also refreshes
        /// automatically. For example, hide set with no automatic refresh still generates the
        /// button.
        /// </summary>
        public bool ShouldGenerateSearchButton()
        {
            return !FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().HideSearchButton || !(FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh();
        }

		/// <summary>
		/// Applies only to LayoutBased panels. A missing layout reference passes a null key to the
		/// cache, and a null cached object means no support.
		/// </summary>
		private bool LayoutSupportsGenericFilters()
		{


			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.LayoutBased)
			{
				EntityKey key = null;

				KBObjectReference layoutReference = this.GetParent<BaseGridNode>().ResponsiveLayoutObject;
				if (layoutReference != null)
					key = layoutReference.EntityKey;

				LayoutObject layoutObj = (LayoutObject)Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(key, this.Model);
				if (layoutObj != null)
				{
					return layoutObj.SupportsGenericFilters;
				}

				return false;
			}
			return false;

		}

		public bool LayoutSupportsCleanFiltersAction()
		{
			// Like LayoutSupportsGenericFilters, a missing layout reference or cached object
			// means the action is unsupported on layout-based panels.
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.LayoutBased)
				return false;
			KBObjectReference layoutReference = this.GetParent<BaseGridNode>().ResponsiveLayoutObject;
			LayoutObject layoutObj = layoutReference == null ? null : (LayoutObject)Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(layoutReference.EntityKey, this.Model);
			// Support requires at least one control in the layout's CleanActionControlList. This
			// differs from the per-kind flags consulted by ShouldGenerateCleanFilterAction.
			return layoutObj != null && layoutObj.CleanActionControlList.Any();

		}

		internal bool ShouldIncludeGenericFilter()
		{
			return this.IncludeGenericFilter && this.LayoutSupportsGenericFilters();
		}

		/// <summary>
		/// Generic plus visible detailed filters give Combined, detailed alone gives OnlyDetailed,
		/// and generic alone gives OnlyGeneric. Column filters matter only when neither generic nor
		/// detailed filters are present, giving OnlyOffSection; with nothing at all the result is
		/// None.
		/// </summary>
		public FilterLayoutEnum GetFiltersLayout()
		{
			if (this.ShouldIncludeGenericFilter() && this.HasVisibleDetailedFilters())
			 	return FilterLayoutEnum.Combined;
			if (this.HasVisibleDetailedFilters() && !this.ShouldIncludeGenericFilter())
			    return FilterLayoutEnum.OnlyDetailed;
			if (this.ShouldIncludeGenericFilter() && !this.HasVisibleDetailedFilters())
			 	   return FilterLayoutEnum.OnlyGeneric;
			if (this.ContainsColumnFilters())
				return FilterLayoutEnum.OnlyOffSection;
			return FilterLayoutEnum.None;
		}

		internal bool HasVisibleFilterVariables()
		{
			// A variable counts when it is visible or displayed in a column, so column filters
			// count even when not visible.
			return this.SelectElements(".//Variable").Any(v => (v as VariableNode).Visible || (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
		}

		internal bool HasVisibleDetailedFilters()
		{
			// Both conditions are required: the variable must be visible and displayed in the
			// Detailed area.
			return this.SelectElements(".//Variable").Any(v => (v as VariableNode).Visible && (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Detailed);
		}

		internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
		{
			// Only direct VariableNode children are considered, each deciding through
			// IsFilterForColumn whether it filters the given grid item.
			return this.GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
		}

		public override int GetHelpPageId()
		{
			return 20000;
		}

	}
}
