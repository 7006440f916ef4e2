/*
 * Models a grid's filter section in the web panel designer. It resolves property defaults and
 * visibility, builds the filter form markup, and emits filter-related code and variable
 * definitions. Property values live in the node's property bag, keyed by the property name.
 * GetDefaultValue and IsVisibleProperty are switch tables keyed by that name and throw for names
 * they do not handle. Generic filter and clean filters decisions depend on the parent grid's
 * responsive layout object, read through LayoutObjectCache. Filter variables are gathered either
 * through the ".//Variable" selection or through GetChildrenByType, and each member keeps its own
 * choice.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Text;

	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Common.Properties;
	using Jalnora.SELDAZO.Common.Entities;
	using Jalnora.SELDAZO.Common.Types;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Jalnora.Udm.Framework;
	using Jalnora.Genexus.Common;
	using Jalnora.Genexus.Common.CustomTypes;
	using Jalnora.Genexus.Common.Helpers;
	using Jalnora.Genexus.Common.Objects;
	using Jalnora.Genexus.Common.Parts;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;

	using LanviRa.Resources;
	using LanviRa.Utils;

	using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

	/// <summary>
	/// Represents the filters in designer
	/// </summary>
	[ControlDef("SearchButtonControl", ControlType_Enum.web, ControlVisibilityType_Enum.custom, "SearchButtonControl_{InternalName}", true)]
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.web, ControlVisibilityType_Enum.custom, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDef("FilterContainerTable", ControlType_Enum.web, ControlVisibilityType_Enum.custom, "FilterContainerTable_{InternalName}", true)]
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	public partial class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells, IVariablesGenerator, IVariablesDefinitionGenerator, IDynamicVariablesGenerator, IFiltersComponent
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.FiltersNode"/> class.
		/// <param name="parent">The parent node to be associated with the new instance to create.</param>
		/// </summary>
		public FiltersNode(BaseDesignerNode parent)
			: this(parent, parent.FormDesignerPart)
		{
		}

		/// <summary>
		/// Get or set DescriptionsLayout category for filters node
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			// Reads the value stored under "DescriptionsLayout", whose default is resolved by the
			// matching case in GetDefaultValue from the designer settings'
			// FilterDescriptionLayout.
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		/// <summary>
		/// Get or set SummaryGenerator category for filters node
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference SummaryGenerator
		{
			get { return GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
			set { SetPropertyValue("SummaryGenerator", value); }
		}

		/// <summary>
		/// Get or set SummaryEmptyStateMessage category for filters node
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string SummaryEmptyStateMessage
		{
			get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); }
			set { SetPropertyValue("SummaryEmptyStateMessage", value); }
		}

		/// <summary>
		/// Get or set IncludeCleanFiltersAction category for filters node
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool IncludeCleanFiltersAction
		{
			get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
			set { SetPropertyValue("IncludeCleanFiltersAction", value); }
		}

		/// <summary>
		/// Get or set IncludeGenericFilter category for filters node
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
		/// Get or set GenericFilterConditionAttributes category for filters node
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition(NotNull = false)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
			set { SetPropertyValue("GenericFilterConditionAttributes", value); }
		}

		/// <summary>
		/// Get or set GenericFilterCondition category for filters node
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
		public ConditionType GenericFilterCondition
		{
			// Unlike the other properties, the getter reads through
			// ConditionType.GetConditionTypePropertyValue on this node's Attributes, while the
			// setter stores through SetPropertyValue like the rest.
			get { return Jalnora.SELDAZO.Common.Types.ConditionType.GetConditionTypePropertyValue(this.Attributes, "GenericFilterCondition"); }
			set { SetPropertyValue("GenericFilterCondition", value); }
		}

		/// <summary>
		/// Get or set GenericFilterInviteMessage category for filters node
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public string GenericFilterInviteMessage
		{
			get { return GetPropertyValue<string>("GenericFilterInviteMessage"); }
			set { SetPropertyValue("GenericFilterInviteMessage", value); }
		}

		/// <summary>
		/// Get or set GenericFilterSaveState category for filters node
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

		/// <summary>
		/// Get or set ResponsiveSizes category for filters node
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		/// <summary>
		/// Gives the visibility rule for each property that carries a
		/// BaseDesignerNodeVisibleResolver attribute. All generic filter detail properties share
		/// one rule: both the IncludeGenericFilter flag and layout support must hold.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "IncludeGenericFilter":
					return LayoutSupportsGenericFilters();

				case "GenericFilterInviteMessage":
				case "GenericFilterConditionAttributes":
				case "GenericFilterCondition":
				case "GenericFilterSaveState":
					return ShouldIncludeGenericFilter();

				case "IncludeCleanFiltersAction":
					return LayoutSupportsCleanFiltersAction();

				case "ResponsiveSizes":
					// ResponsiveSizes is shown only when the root web form uses the Responsive
					// generator; in every other generator mode it stays hidden.
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
			}

			// Any property whose visibility is routed here needs a case above; otherwise a
			// WebPanelDesignerException reports the property name and this node's path.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Supplies the default for each property whose default resolver routes here, and returns
		/// true when value holds that default. Every case returns true except ResponsiveSizes,
		/// which returns false when the helper yields null. An unhandled name throws.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "DescriptionsLayout":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().FilterDescriptionLayout;
					return true;

				case "SummaryGenerator":
					value = null;

					// When the general settings' FilterSummaryRender is anything but Default, the
					// default is a reference to the procedure named
					// SELDAZOGetTagCollectionForFilterValues. If that procedure is not in the
					// model, value stays null but the method still returns true. With Default
					// rendering, the designer settings' DefaultSummaryGenerator is used instead.
					if (((PropertiesObject)SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(this.Model)).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != FilterSummaryRender_Enum.Default)
					{
						Procedure summaryGeneratorProc = (Procedure)Procedure.Get(this.Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));

						if (summaryGeneratorProc != null)
						{
							value = new KBObjectReference(summaryGeneratorProc);
						}
					}
					else
					{
						value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DefaultSummaryGenerator;
					}

					return true;

				case "SummaryEmptyStateMessage":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SummaryEmptyStateMessage;
					return true;

				case "IncludeGenericFilter":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().IncludeGenericFilter;
					return true;

				case "IncludeCleanFiltersAction":
					// This default is read from SELDAZOGeneralSettings.Instance, not from the
					// model-specific settings object used for SummaryGenerator.
					value = ((PropertiesObject)SELDAZOGeneralSettings.Instance).GetPropertyValue<bool>("IncludeCleanFiltersAction");
					return true;

				case "GenericFilterConditionAttributes":
					value = GetConditionAttributesDefaultValue();
					return true;

				case "GenericFilterCondition":
					// The default condition is built from the parent grid's generic search
					// variable name and the current GenericFilterConditionAttributes, so it
					// follows whatever attributes are configured at the time it is resolved.
					value = Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetDefaultConditionForStringSearch(this.Model, ((BaseDesignerNode)this.Parent).GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes);
					return true;

				case "GenericFilterInviteMessage":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenericFilterInviteMessage;
					return true;

				case "ResponsiveSizes":
					// Delegates to the helper used for attribute sections; a null result makes
					// this case return false.
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return value != null;
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// A grid column qualifies only when it is visible and its attribute reference resolves to
		/// an Attribute in the model; hidden or unresolved columns return false without checking
		/// the type.
		/// </summary>
		public static bool AddAttributeToGenericFilter(IGridAttributeNode gridAttributeNode, KBModel model)
		{
			Attribute att = null;
			if (gridAttributeNode.Visible)
			{
				att = gridAttributeNode.Attribute.GetKBObject(model) as Attribute;
			}

			if (att != null)
			{
				return AddAttributeToGenericFilter(att);
			}

			return false;
		}

		public static bool AddAttributeToGenericFilter(Attribute att)
		{
			// Formulas cannot be saved in a VariableNode's ConditionAttributes.
			if (att.GetPropertyValue<bool>("idATTISFORMULA"))
			{
				return false;
			}

			// Only character-like types pass. For example, a VARCHAR attribute returns true, while
			// a numeric or date attribute returns false.
			return att.Type == eDBType.VARCHAR || att.Type == eDBType.LONGVARCHAR || att.Type == eDBType.GUID || att.Type == eDBType.CHARACTER;
		}
		
		/// <summary>
		/// Gets the default value for generic filter condition attributes.
		/// </summary>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			// Builds the list in two passes: qualifying grid attribute columns first, then visible
			// grid variables that load from a qualifying attribute. If the parent is not a
			// BaseGridNode, the list comes back empty.
			AttributeReferenceList conditionAttributes = new AttributeReferenceList();

			BaseGridNode grid = this.Parent as BaseGridNode;

			if (grid != null)
			{
				// Grid attributes.
				foreach (IGridAttributeNode gridAtt in grid.GridAttributes.Where(att => AddAttributeToGenericFilter(att, grid.FormDesignerPart.Model)))
				{
					// Deduplicates by EntityKey with a linear scan. Two columns referencing the
					// same attribute add it once, and an attribute already present as a column is
					// not added again through a variable based on it.
					if (conditionAttributes.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
					{
						conditionAttributes.ReferencedAttributes.Add(gridAtt.Attribute);
					}
				}

				// Grid variables loaded from attributes.
				foreach (IGridVariableNode var in grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && (((IGridItem)v).Visible)))
				{
					// Only variables whose BasedOn resolves to an Attribute take part; anything
					// else is skipped before the type check.
					Attribute att = var.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Attribute;

					if (att != null && AddAttributeToGenericFilter(att))
					{
						// Compares the variable's BasedOn.ObjKey against keys already collected,
						// then stores a fresh reference to the resolved attribute.
						if (conditionAttributes.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
						{
							conditionAttributes.ReferencedAttributes.Add(new KBObjectReference(att));
						}
					}
				}
			}

			return conditionAttributes;
		}

		/// <summary>
		/// Gets the rows and cells of the filters section.
		/// </summary>
		/// <returns></returns>
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Writes the HTML layout as nested sections: an outer section, then a header section
		/// holding the title text block, then a section wrapping FilterContainerTable. The table's
		/// first cell receives the filter attributes. The search button, when generated, goes after
		/// them. The eventName argument is empty when the grid does not generate grid search.
		/// </summary>
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			
			string searchButton = string.Empty;

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "FilterContainerTable"));
			sb.Append("<TR><TD>");

			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

			if (this.ShouldGenerateSearchButton())
			{
				searchButton = GenerateSearchButtonWebForm(eventName, settings);

				// The "Right" layout yields <TR><TD>fields</TD><TD
				// class="SearchButtonCell">button</TD></TR>. Any other value closes the first row
				// and opens a second row for the button.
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

			// This closes whichever cell and row are open at this point, in all three paths: no
			// button, button to the right, or button below. Any change to the branches above must
			// keep the tags balanced.
			sb.Append("</TD></TR>");
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		/// <summary>
		/// Both parameters are typed object and cast here: eventName must be a string or null, and
		/// settings must be a WebPanelDesignerSettings. An image button is produced when
		/// SearchButtonImage is set. Its tooltip is added as "alt" only when non-empty. Otherwise a
		/// text button captioned with settings.Search is produced.
		/// </summary>
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			string searchButton;
			Dictionary<string, object> dynProps;
			WebPanelDesignerSettings webPanelSettings = (WebPanelDesignerSettings)settings;

			if (webPanelSettings.SearchButtonImage != null)
			{
				dynProps = new Dictionary<string, object>();

				if (!string.IsNullOrEmpty(webPanelSettings.SearchButtonTooltip))
				{
					dynProps.Add("alt", webPanelSettings.SearchButtonTooltip);
				}

				searchButton = Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Empty, webPanelSettings.SearchButtonClass.ToString(), webPanelSettings.SearchButtonImage.ToString(), (string)eventName, webPanelSettings.SearchButtonTooltip, dynProps);
			}
			else
			{
				searchButton = Jalnora.Genexus.Common.Helpers.WebForm.Button(string.Empty, webPanelSettings.SearchButtonClass.ToString(), webPanelSettings.Search, (string)eventName);
			}

			return searchButton;
		}

		/// <summary>
		/// Gets the web form string.
		/// </summary>
		/// <param name="webFormPart"></param>
		/// <returns></returns>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;

			sb = new StringBuilder();
			// The parent is expected to be a BaseGridNode, since grid is used directly below. Its
			// GridSearch event is wired to the search button only when the grid generates grid
			// search; otherwise the button gets an empty event name.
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
		/// Gets the hidden web form string.
		/// </summary>
		/// <param name="webFormPart"></param>
		/// <returns></returns>
		internal string GetHiddenWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			sb = new StringBuilder();
			// Wraps the hidden form of each VariableNode child in a single section, in child
			// order.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

			// Only direct variable children are written to this form; other children are skipped.
			foreach (VariableNode variable in this.GetChildrenByType<VariableNode>())
			{
				sb.Append(variable.GetHiddenWebForm());
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			return sb.ToString();
		}

		/// <summary>
		/// Gets the form abstract web form string.
		/// </summary>
		/// <param name="webFormPart"></param>
		/// <returns></returns>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Builds the responsive layout. MainFilterResponsiveTable is sized by the settings'
			// SearchButtonResponsiveSizes. Its first cell holds the FilterContainerTable
			// attributes, sized by this node's ResponsiveSizes. The search button goes either in a
			// further cell on the same row or in a new row.
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			StringBuilder sb;

			string searchButton = string.Empty;

			WebFormNode rootElement = (this.FormDesignerPart.RootElement as WebFormNode);
			sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, this.GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			string filterContainerTableControlName = (string)this.GetControlNameFromId("FilterContainerTable");
			// Adds the filter container's control name to the root form's NonDeletableTables
			// before its contents are generated.
			rootElement.NonDeletableTables.Add(filterContainerTableControlName);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(filterContainerTableControlName, this.ResponsiveSizes, this, ref sb, webFormPart);

			sb.Append(WebLayoutHelper.EndTableCell());

			if (this.ShouldGenerateSearchButton())
			{
				searchButton = this.GenerateSearchButtonAbstractForm(settings);

				// The attribute cell was already closed above, so a non-"Right" layout only needs
				// to end the row and start a new one. The final EndTableRow then closes whichever
				// row holds the button.
				if (settings.SearchButtonLayout != "Right")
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

		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string searchButton;
			// Unlike the HTML form, the event name here always comes from the grid's GridSearch
			// event, whether or not grid search is generated. The parent must be a BaseGridNode
			// for this cast and call to succeed.
			string eventName = (string)(this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");

			if (settings.SearchButtonImage != null)
			{
				Dictionary<string, object> dynProps;
				dynProps = new Dictionary<string, object>();
				// For the image variant, the event travels in the "eventGX" dynamic property.
				// "title" is always set, even when the tooltip is empty; "alt" is added only for a
				// non-empty tooltip.
				dynProps.Add("eventGX", (object)eventName);
				dynProps.Add("title", settings.SearchButtonTooltip);

				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
				{
					dynProps.Add("alt", settings.SearchButtonTooltip);
				}

				// The control name is derived from the "SearchButtonControl" id declared in this
				// class's ControlDef attributes.
				searchButton = WebLayoutHelper.Image(this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), dynProps);
			}
			else
			{
				searchButton = WebLayoutHelper.Button(this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, eventName);
			}

			return searchButton;
		}

		/// <summary>
		/// Defines the initialization code for the filters that are inside the Filters node and should be loaded by default. This code is appended before the InitializeControls event.
		/// </summary>
		/// <param name="sbStart"></param>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			// Each variable found by the ".//Variable" selection appends its own initialization
			// code, in selection order.
			foreach (VariableNode var in this.SelectElements<VariableNode>(".//Variable"))
			{
				var.AppendFilterInitializationCode(sbStart);
			}
		}

		public bool ContainsFilter(VariableNode var)
		{
			// Checks membership in the same ".//Variable" selection used for code generation,
			// using the default equality of VariableNode.
			return this.SelectElements<VariableNode>(".//Variable").Contains(var);
		}

		/// <summary>
		/// Defines the initialization code for the filters that are inside the Filters node and should be loaded by default. This code is appended after the InitializeControls event to allow resetting the filters to their previous values.
		/// </summary>
		/// <param name="sbStart"></param>
		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			// The generic filter's previous-value assignment is written first, and only when the
			// generic filter is included and the grid generates previous-value code. Then each
			// variable writes its multiple-filter start code, followed by its own previous-value
			// assignment when that code is enabled.
			BaseGridNode grid = this.GetParent<BaseGridNode>();
			bool generatePreviousValueCode = grid.ShouldGeneratePreviousValueFilters();
			if (this.ShouldIncludeGenericFilter() && generatePreviousValueCode)
			{
				grid.AppendPreviousValueGenericFilterAssignment(sbStart);
			}

			foreach (VariableNode var in this.SelectElements<VariableNode>(".//Variable"))
			{
				var.AppendMultipleFiltersStartCode(sbStart);

				if (generatePreviousValueCode)
				{
					var.AppendPreviousValueFilterAssignment(sbStart);
				}
			}
		}

		/// <summary>
		/// Defines the RefreshData initialization code for the filters that are inside the Filters node. This code is appended before the call to the Bind Method.
		/// </summary>
		/// <param name="sb"></param>
		internal void AppendGridRefreshEventInitializationCode(StringBuilder sb)
		{
			// For now, the refresh initialization consists only of the string search domain
			// update.
			AppendStringSearchDomainUpdateCode(sb);
		}
						
		/// <summary>
		/// Writes collection initialization for the generic filter, using the grid's generic search
		/// variable and GenericFilterConditionAttributes. It then does the same for each
		/// TextualMultiple variable, using that variable's name and ConditionAttributes. The
		/// conditions match those in the parameterless GetVariables, which declares the variables
		/// this code uses, so the two must change together.
		/// </summary>
		internal void AppendStringSearchDomainUpdateCode(StringBuilder sb)
		{
			if (this.ShouldIncludeGenericFilter())
			{
				ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, this.Model, this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes);
			}

			foreach (VariableNode var in this.SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.TextualMultiple))
			{
				ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, this.Model, var.GetVariableNameFromId("Variable"), var.ConditionAttributes);
			}
		}

		internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
		{
			// Wraps each column filter's active condition in parentheses and joins them with " or
			// ". For example, filters with conditions A and B give "(A) or (B)"; a column with no
			// filters gives an empty string.
			return string.Join(" or ", this.GetColumnFiltersForColumn(item).Select(var => "(" + var.GetIsActiveFilterCondition() + ")"));
		}

		internal bool ContainsColumnFilters()
		{
			// Looks only at VariableNode children whose effective display location is a grid
			// column, regardless of their Visible flag.
			return this.GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.GridColumn);
		}

		/// <summary>
		/// Returns true if clean filters action should be generated for current grid.
		/// </summary>
		/// <returns></returns>
		internal bool ShouldGenerateCleanFilterAction()
		{
			// Do not generate clean filter action for HTML layout.
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML)
			{
				return false;
			}

			if (!this.IncludeCleanFiltersAction)
			{
				return false;
			}

			// The layout object comes from the parent grid's ResponsiveLayoutObject. If it
			// supports the clean filters action globally, the action is generated for any filter
			// layout.
			LayoutObject layoutObj = (LayoutObject)LayoutObjectCache.GetLayoutObject(this
										.GetParent<BaseGridNode>()
										.ResponsiveLayoutObject
										.EntityKey, this.Model);

			if (layoutObj.SupportsCleanFiltersActionGlobal)
			{
				return true;
			}

			// Otherwise support depends on the current filter layout. For example, a GenericOnly
			// layout uses SupportsCleanFiltersActionOnlyGeneric, and None or any unlisted value
			// returns false.
			switch (this.GetFiltersLayout())
			{
				case FilterLayoutEnum.None:
					return false;

				case FilterLayoutEnum.DetailedOnly:
					return layoutObj.SupportsCleanFiltersActionOnlyDetailed;

				case FilterLayoutEnum.GenericOnly:
					return layoutObj.SupportsCleanFiltersActionOnlyGeneric;

				case FilterLayoutEnum.Combined:
					return layoutObj.SupportsCleanFiltersActionCombined;

				case FilterLayoutEnum.OffSectionDetailedOnly:
					return layoutObj.SupportsCleanFiltersActionOnlyOffSection;

				default:
					return false;
			}
		}

		/// <summary>
		/// Returns true unless the search button is hidden and the form refreshes automatically.
		/// </summary>
		public bool ShouldGenerateSearchButton()
		{
			WebPanelDesignerSettings settings = (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>());

			// False only when HideSearchButton is set and the root form refreshes automatically;
			// either condition alone still produces the button.
			return !settings.HideSearchButton || !(this.FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh();
		}

		/// <summary>
		/// Returns true if grid layout supports generic filters.
		/// </summary>
		/// <returns></returns>
		private bool LayoutSupportsGenericFilters()
		{
			LayoutObject layoutObj = null;

			// Generic filters are supported only by the Responsive generator. A grid without a
			// responsive layout object yields a null key here, and a null layout object from the
			// cache also returns false.
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
			{
				return false;
			}

			EntityKey entityKey = this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey;

			layoutObj = (LayoutObject)LayoutObjectCache.GetLayoutObject(entityKey, this.Model);

			if (layoutObj != null)
			{
				return layoutObj.SupportsGenericFilters;
			}

			return false;
		}

		/// <summary>
		/// Returns true if grid supports an available Clean Filters Actions.
		/// </summary>
		/// <returns></returns>
		public bool LayoutSupportsCleanFiltersAction()
		{
			// True only when the form uses the Responsive generator and the grid's layout object
			// lists at least one clean action control.
			return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive
				&& ((LayoutObject)LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.Model)).CleanActionControlList.Any();
		}

		internal bool ShouldIncludeGenericFilter()
		{
			// Requires both the user's IncludeGenericFilter choice and layout support. Every
			// generic filter decision in this class goes through this method, so a layout that
			// drops support silently disables an enabled flag.
			return this.IncludeGenericFilter && this.LayoutSupportsGenericFilters();
		}

		/// <summary>
		/// Gets the type of layout used to display the filters.
		/// </summary>
		/// <returns></returns>
		public FilterLayoutEnum GetFiltersLayout()
		{
			// Decision table: generic filter plus visible search-form filters gives Combined;
			// generic filter alone gives GenericOnly; visible search-form filters without the
			// generic filter give DetailedOnly. With none of these, column filters give
			// OffSectionDetailedOnly, and anything else gives None.
			if (this.ShouldIncludeGenericFilter())
			{
				if (this.HasVisibleDetailedFilters())
				{
					return FilterLayoutEnum.Combined;
				}

				return FilterLayoutEnum.GenericOnly;
			}
			else if (this.HasVisibleDetailedFilters())
			{
				return FilterLayoutEnum.DetailedOnly;
			}
			else if (this.ContainsColumnFilters())
			{
				return FilterLayoutEnum.OffSectionDetailedOnly;
			}

			return FilterLayoutEnum.None;
		}

		internal bool HasVisibleFilterVariables()
		{
			// A variable counts if it is visible, or if it is shown in a grid column even while
			// not Visible.
			return this.SelectElements<VariableNode>(".//Variable").Any(v => v.Visible || v.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.GridColumn);
		}

		internal bool HasVisibleDetailedFilters()
		{
			// Unlike HasVisibleFilterVariables, this requires both Visible and the SearchForm
			// display location, so column filters never count here.
			return this.SelectElements<VariableNode>(".//Variable").Any(v => v.Visible && v.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.SearchForm);
		}

		Jalnora.Genexus.Common.Objects.Procedure IFiltersComponent.SummaryGenerator
		{
			// Resolves the stored reference against the model; the result is null when no
			// reference is set or it does not resolve to a Procedure.
			get { return (this.SummaryGenerator as KBObjectReference)?.GetKBObject(this.Model) as Procedure; }
		}

		string IFiltersComponent.GenericFilterVariableName
		{
			get { return (this.Parent as BaseGridNode).GetVariableNameFromId("LanviRaGenericSearchField"); }
		}

		bool IFiltersComponent.IncludeGenericFilter
		{
			get { return this.ShouldIncludeGenericFilter(); }
		}

		IEnumerable<IFilterAttribute> IFiltersComponent.FilterAttributes
		{
			get
			{
				// Variables nested anywhere under an AdvancedFilters node are excluded here; they
				// are exposed through AdvancedFilterAttributes instead.
				return this.GetNodesByType<VariableNode>().Where(f => !f.IsInsideParentType<AdvancedFilters>());
			}
		}

		IEnumerable<IFilterAttribute> IFiltersComponent.GetColumnFiltersForColumn(IStandardGridDataColumn iGridItem)
		{
			// A column that is not an IGridItem arrives as null in GetColumnFiltersForColumn.
			return this.GetColumnFiltersForColumn(iGridItem as IGridItem);
		}

		string IFiltersComponent.GetContainsActiveFilterConditionForColumn(IStandardGridDataColumn iGridItem)
		{
			return this.GetContainsActiveFilterConditionForColumn(iGridItem as IGridItem);
		}

		internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
		{
			// Only direct VariableNode children are matched, each deciding for itself whether it
			// filters the given column.
			return this.GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
		}

		IEnumerable<IFilterAttribute> IFiltersComponent.AdvancedFilterAttributes
		{
			get
			{
				// Yields an empty sequence when this node has no AdvancedFilters child.
				return this.GetChildByType<AdvancedFilters>()?.GetNodesByType<VariableNode>() ?? Enumerable.Empty<VariableNode>();
			}
		}

		int IFiltersComponent.OptionalAdvancedFilterAttributesCount
		{
			// Reports zero when there is no AdvancedFilters child.
			get { return this.GetChildByType<AdvancedFilters>()?.GetOptionalFilterCount() ?? 0; }
		}

		AttributeReferenceList IFiltersComponent.GenericFilterConditionAttributes
		{
			get { return this.GenericFilterConditionAttributes; }
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// No form variables come from this node; the variable definitions it needs are
			// produced by the parameterless GetVariables overload.
			return Enumerable.Empty<FormVariable>();
		}

		/// <summary>
		/// Lazy iterator that yields the generic filter's search variables first, then those of
		/// each TextualMultiple variable. Its conditions match AppendStringSearchDomainUpdateCode.
		/// </summary>
		public IEnumerable<VariableDefinition> GetVariables()
		{
			if (ShouldIncludeGenericFilter())
			{
				foreach (VariableDefinition var in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes))
				{
					yield return var;
				}
			}

			foreach (VariableDefinition var in this.SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.TextualMultiple).SelectMany(v => ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
			{
				yield return var;
			}
		}

		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			// Materializes GetVariables into a list, creating one VariableDefAttribute per
			// definition from its NameNoAmp.
			return this.GetVariables().Select(var => new VariableDefAttribute(var.NameNoAmp)).ToList();
		}

		public override int GetHelpPageId()
		{
			return 20000;
		}
	}
}
