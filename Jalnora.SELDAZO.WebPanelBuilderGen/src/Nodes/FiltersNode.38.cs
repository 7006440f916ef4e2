/*
 * Designer node for the filter area of a grid on a web panel. Its typed properties are stored in
 * the node's property bag, and their visibility and defaults come from IsVisibleProperty and
 * GetDefaultValue, which draw on the designer settings, the root WebFormNode and the layout object
 * of the parent grid. The same inputs drive output: GetWebForm builds classic web form HTML,
 * GetAbstractWebForm builds responsive table markup, and the Append methods add filter variable
 * code to the Start event. GetFiltersLayout, ShouldGenerateCleanFilterAction and
 * ShouldGenerateSearchButton decide which filter parts and actions are produced.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Declares three table controls whose names come from a pattern with the node's internal name.
	/// GetAbstractWebForm and GenerateSearchButtonAbstractForm look them up by id through
	/// GetControlNameFromId.
	/// </summary>
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.ResponsiveProperties, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.ResponsiveProperties, "FilterContainerTable_{InternalName}", true)]
	[ControlDef("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.ResponsiveProperties, "SearchButtonControl_{InternalName}", true)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{

		#region Properties

		/// <summary>
		/// Accepts only Left or Top. When unset, GetDefaultValue takes the value from the designer
		/// setting FilterDescriptionLayout.
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		#region Summary

		/// <summary>
		/// A procedure reference, or none. GetDefaultValue picks the default according to the
		/// general FilterSummaryRender setting.
		/// </summary>
		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(Procedure), AllowNone=true, AllowMissingObject=false)]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference SummaryGenerator
		{
			get { return GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
			set { SetPropertyValue("SummaryGenerator", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string SummaryEmptyStateMessage
		{
			get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); }
			set { SetPropertyValue("SummaryEmptyStateMessage", value); }
		}

		#endregion

		/// <summary>
		/// IsVisibleProperty shows this property only when LayoutSupportsCleanFiltersAction is
		/// true. The value alone does not produce the action; see ShouldGenerateCleanFilterAction.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool IncludeCleanFiltersAction
		{
			get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
			set { SetPropertyValue("IncludeCleanFiltersAction", value); }
		}

		#region GenericFilter

		[Category("Generic Filter")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool IncludeGenericFilter
		{
			get { return GetPropertyValue<bool>("IncludeGenericFilter"); }
			set { SetPropertyValue("IncludeGenericFilter", value); }
		}

		/// <summary>
		/// GetConditionAttributesDefaultValue builds the default list. IsVisibleProperty shows it
		/// only while ShouldIncludeGenericFilter is true.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition( NotNull = false)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
			set { SetPropertyValue("GenericFilterConditionAttributes", value); }
		}

		/// <summary>
		/// The default depends on GenericFilterConditionAttributes, so the resolver is keyed on
		/// that property, and GetDefaultValue reads it while building the condition.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
		public ConditionType GenericFilterCondition
		{
			get { return GetPropertyValue<ConditionType>("GenericFilterCondition"); }
			set { SetPropertyValue("GenericFilterCondition", value); }
		}

		[Category("Generic Filter")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver((string)null)]
		public string GenericFilterInviteMessage
		{
			get { return GetPropertyValue<string>("GenericFilterInviteMessage"); }
			set { SetPropertyValue("GenericFilterInviteMessage", value); }  
		}

		/// <summary>
		/// Takes its default from the standard DefaultValue attribute, not from a resolver, which
		/// is why GetDefaultValue has no case for it.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Generic Filter")]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[DefaultValue(true)]
		public bool GenericFilterSaveState
		{
			get { return GetPropertyValue<bool>("GenericFilterSaveState"); }
			set { SetPropertyValue("GenericFilterSaveState", value); }
		}

		#endregion

		/// <summary>
		/// Shown only for the WebPanelResponsive generator. GetDefaultValue reports no default when
		/// the helper returns null.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#endregion
		#region Methods

		#region Interop Methods
		/// <summary>
		/// Each property that has a visible resolver needs a case here. Any other name throws
		/// WebPanelDesignerException, so a new resolver-backed property must be added to the
		/// switch.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					// Expects the designer's root element to be a WebFormNode. The same cast
					// appears in the other generator checks below.
					WebFormGenerators_Enum webFormGenerator = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator;
					return webFormGenerator == WebFormGenerators_Enum.WebPanelResponsive;

				case "IncludeCleanFiltersAction":
					return LayoutSupportsCleanFiltersAction();

				case "IncludeGenericFilter":
					return LayoutSupportsGenericFilters();

				case "GenericFilterConditionAttributes":
				case "GenericFilterCondition":
				case "GenericFilterInviteMessage":
				case "GenericFilterSaveState":
					return ShouldIncludeGenericFilter();
			}

			throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Returns true and sets value for each known property. ResponsiveSizes returns false when
		/// the helper yields null, and an unknown name throws. Several cases read the settings
		/// fetched once at the top.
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
					// If the general setting is anything other than Default, the default is the
					// procedure with that fixed name. When the model lacks that procedure, value
					// stays null, so the property defaults to none but still returns true.
					if (Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(this.Model).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != FilterSummaryRender_Enum.Default)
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

				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return value != null;

				case "IncludeGenericFilter":
					value = settings.IncludeGenericFilter;
					return true;

				case "GenericFilterConditionAttributes":
					value = GetConditionAttributesDefaultValue();
					return true;

				case "GenericFilterCondition":
					// Builds the string-search condition from the parent grid's variable for the
					// generic search field and the attribute list as it currently resolves.
					// Changing the attributes therefore changes this default.
					value = ConditionsHelper.GetDefaultConditionForStringSearch(this.Model, this.Parent.GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes);
					return true;

				case "GenericFilterInviteMessage":
					value = settings.GenericFilterInviteMessage;
					return true;

				case "IncludeCleanFiltersAction":
					// Reads the shared general settings instance rather than the per-model
					// settings used in the SummaryGenerator case.
					value = Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Instance.GetPropertyValue<bool>("IncludeCleanFiltersAction");
					return true;
			}

			throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}
		/// <summary>
		/// Returns an empty list when the parent is not a grid. Otherwise it collects visible grid
		/// attributes and visible grid variables loaded from attributes. It skips formulas and any
		/// type other than LongVarChar, Character, Numeric or VarChar. For example, visible columns
		/// for a VarChar name shown twice, a Numeric formula and a date attribute yield a list
		/// holding only the name, once.
		/// </summary>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList attributeReferenceList = new AttributeReferenceList();
			if (!(this.Parent is BaseGridNode))
				return attributeReferenceList;
			BaseGridNode gridNode = this.Parent as BaseGridNode;
			foreach (IGridAttributeNode gridAtt in gridNode.GridAttributes.Where(att => att.Visible))
			{
				Jalnora.Genexus.Common.Objects.Attribute a = gridAtt.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				// Assumes the reference resolves to an Attribute. A null result would throw here.
				if (a.GetPropertyValue<bool>("idATTISFORMULA"))
					continue;
				if (!(a.Type == eDBType.LONGVARCHAR || a.Type == eDBType.CHARACTER || a.Type == eDBType.NUMERIC || a.Type == eDBType.VARCHAR))
					continue;
				// Duplicates are removed by entity key, so an attribute shown in two columns is
				// listed once.
				if (attributeReferenceList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
					attributeReferenceList.ReferencedAttributes.Add(gridAtt.Attribute);
			}
			foreach (IGridVariableNode var in gridNode.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
			{
				Jalnora.Genexus.Common.Objects.Attribute a = var.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				if (a.GetPropertyValue<bool>("idATTISFORMULA"))
					continue;
				if (!(a.Type == eDBType.LONGVARCHAR || a.Type == eDBType.CHARACTER || a.Type == eDBType.NUMERIC || a.Type == eDBType.VARCHAR))
					continue;
				// Compares the variable's base attribute key with keys already listed. A variable
				// based on an attribute that already appears as a column adds nothing.
				if (attributeReferenceList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
					attributeReferenceList.ReferencedAttributes.Add(new Jalnora.Architecture.Common.Objects.KBObjectReference(a));
			}
			return attributeReferenceList;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		#endregion

		#region WebForm
		/// <summary>
		/// Emits an outer section holding a header section with the title text block, then a
		/// section with the FilterContainerTable. The first cell gets the filter attributes, and
		/// the search button goes into a second cell of the same row or into a new row. The builder
		/// is passed by reference and appended to in place.
		/// </summary>
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable("", "FilterContainerTable"));
			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

			// eventName is empty when the grid does not generate a search event, so the button is
			// still emitted but without an event.
			if (this.ShouldGenerateSearchButton())
			{
				string html = GenerateSearchButtonWebForm(eventName, settings);
				// Only the exact value Right keeps the button beside the filters. Any other value,
				// including null, puts it on a row below.
				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append("</TD><TD class=\"SearchButtonCell\">");
				}
				else
				{
					sb.Append("</TD></TR>");
					sb.Append("<TR><TD class=\"SearchButtonCell\">");
				}
				sb.Append(html);
			}

			// Closes whichever row is open, whether or not a button was added.
			sb.Append("</TD></TR>");
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}
		/// <summary>
		/// Parameters are typed object but are cast to WebPanelDesignerSettings and string, so
		/// other argument types throw InvalidCastException. An image is used when SearchButtonImage
		/// is set, with alt only for a non-empty tooltip. Otherwise a button captioned with the
		/// Search text is used.
		/// </summary>
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			string html;
			if ((((WebPanelDesignerSettings)settings).SearchButtonImage) != null)
			{
				Dictionary<string, object> htmlAttributes = new Dictionary<string, object>();
				if (!String.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
					htmlAttributes.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
				html = Jalnora.Genexus.Common.Helpers.WebForm.Image("", ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(), (String)eventName, ((WebPanelDesignerSettings)settings).SearchButtonTooltip, htmlAttributes);
			}
			else
			{
				html = Jalnora.Genexus.Common.Helpers.WebForm.Button("", ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).Search, (String)eventName);
			}

			return html;
		}
		/// <summary>
		/// The parent is taken to be a grid node; with any other parent, gridNode is null and the
		/// call below throws.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			BaseGridNode gridNode = this.Parent as BaseGridNode;

			if (gridNode.ShouldGenerateGridSearch())
			{
				GenerateFiltersWebForm(gridNode.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
			}
			else
			{
				GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
			}

			return sb.ToString();
		}
		/// <summary>
		/// Wraps the hidden markup of each child in one section. The foreach casts every child to
		/// VariableNode, so a child of another type throws InvalidCastException.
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
		

		#endregion
		#region AbstractForm
		/// <summary>
		/// The outer responsive table uses the settings' SearchButtonResponsiveSizes, while the
		/// filter attributes inside use this node's ResponsiveSizes. The button placement follows
		/// the same Right-or-below rule as the classic web form.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
			StringBuilder sb = new StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, this.GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			string controlID = (string)this.GetControlNameFromId("FilterContainerTable");
			// Registers the container table name in the root node's NonDeletableTables each time
			// this form is generated.
			webFormNode.NonDeletableTables.Add(controlID);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(controlID, ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

			if (ShouldGenerateSearchButton())
			{
				string html = GenerateSearchButtonAbstractForm(settings);
				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
					sb.Append(html);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				}
				else
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
					sb.Append(html);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				}
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());

			return sb.ToString();
		}
		/// <summary>
		/// Unlike the classic variant, this always wires the grid's GridSearch event and names the
		/// control SearchButtonControl. For an image, eventGX and title are always set, and alt
		/// only when the tooltip is non-empty.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string html;
			string eventName = (this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");

			if (settings.SearchButtonImage != null)
			{
				Dictionary<string, object> htmlAttributes = new Dictionary<string, object>();
				htmlAttributes.Add("eventGX", eventName);
				htmlAttributes.Add("title", settings.SearchButtonTooltip);
				if (!String.IsNullOrEmpty(settings.SearchButtonTooltip))
					htmlAttributes.Add("alt", settings.SearchButtonTooltip);
				html = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image((string)this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), htmlAttributes);
			}
			else
				html = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button((string)this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, eventName);

			return html;
		}
		#endregion

		#region WebPanel
		/// <summary>
		/// Selects Variable elements at any depth below this node, not only direct children, and
		/// lets each append its own initialization to the Start event code. The method name places
		/// it before state is loaded.
		/// </summary>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			foreach (VariableNode var in this.SelectElements(".//Variable"))
			{
				var.AppendFilterInitializationCode(sbStart);
			}
		}
		/// <summary>
		/// Matches a variable anywhere beneath this node, using the same descendant query as the
		/// Start event code.
		/// </summary>
		public bool ContainsFilter(VariableNode var)
		{
			return this.SelectElements(".//Variable").Contains(var);
		}
		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			// Asked once, before the loop. When false, no variable gets a previous-value
			// assignment.
			bool isRequired = this.GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();

			foreach (VariableNode var in this.SelectElements(".//Variable"))
			{
				var.AppendMultipleFiltersStartCode(sbStart);
				if (isRequired)
					var.AppendPreviousValueFilterAssignment(sbStart);
			}
		}
		#endregion

		/// <summary>
		/// Wraps each column filter's active condition in parentheses and joins them with or.
		/// Conditions A and B give "(A) or (B)", and a column with no filters gives an empty
		/// string.
		/// </summary>
		internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
		{
			return String.Join(" or ", GetColumnFiltersForColumn(item).Select(a => "(" + a.GetIsActiveFilterCondition() + ")"));
		}

		/// <summary>
		/// A column filter is a variable whose effective display-in value is Second.
		/// </summary>
		internal bool ContainsColumnFilters()
		{
			return GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Second);
		}
		/// <summary>
		/// Checks run in this order: the property must be on, the Flex generator never gets the
		/// action, and a layout that supports it globally always does. Otherwise the answer depends
		/// on the filters layout, and Hide or any unlisted value gives false.
		/// </summary>
		internal bool ShouldGenerateCleanFilterAction()
		{
			if (!this.IncludeCleanFiltersAction)
				return false;
			WebFormGenerators_Enum webFormGenerator = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator;
			if(webFormGenerator == WebFormGenerators_Enum.WebPanelResponsiveFlex)
				return false;

			// Unlike LayoutSupportsGenericFilters, this does not guard against a missing layout
			// object or reference.
			LayoutObject layout = LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.Model) as LayoutObject;
			if (layout.SupportsCleanFiltersActionGlobal)
				return true;

			FilterLayoutEnum filterLayoutEnum = this.GetFiltersLayout();
			switch(filterLayoutEnum)
			{
				case FilterLayoutEnum.Hide:
					return false;
				case FilterLayoutEnum.CombinedSections:
					return layout.SupportsCleanFiltersActionCombined;
				case FilterLayoutEnum.DetailedTable:
					return layout.SupportsCleanFiltersActionOnlyDetailed;
				case FilterLayoutEnum.SingleTable:
					return layout.SupportsCleanFiltersActionOnlyGeneric;
				case FilterLayoutEnum.OffSection:
					return layout.SupportsCleanFiltersActionOnlyOffSection;
			}

			return false;
		}
		/// <summary>
		/// Hides the button only when the settings hide it and the form also refreshes
		/// automatically. If either condition is missing, the button is generated.
		/// </summary>
		public bool ShouldGenerateSearchButton()
		{
			return !((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).HideSearchButton || !((this.FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh());
		}

		#region LayoutsSupportsFilters
		private bool LayoutSupportsGenericFilters()
		{
			WebFormGenerators_Enum webFormGenerator = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator;
			if (webFormGenerator != WebFormGenerators_Enum.WebPanelResponsive)
				return false;

			// A missing layout reference or a layout not found in the cache both make generic
			// filters unsupported, not an error.
			LayoutObject layout = LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, this.Model) as LayoutObject;
			if (layout == null)
				return false;

			return layout.SupportsGenericFilters;
		}

		public bool LayoutSupportsCleanFiltersAction()
		{
			WebFormGenerators_Enum webFormGenerator = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator;
			if (webFormGenerator != WebFormGenerators_Enum.WebPanelResponsive)
				return false;

			LayoutObject layout = LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.Model) as LayoutObject;
			// Support means the layout defines at least one clean-action control.
			return layout.CleanActionControlList.Any();
		}

		#endregion
		/// <summary>
		/// Requires both the user's choice and layout support. This is why IsVisibleProperty uses
		/// it for all generic filter settings.
		/// </summary>
		internal bool ShouldIncludeGenericFilter()
		{
			return this.IncludeGenericFilter && this.LayoutSupportsGenericFilters();
		}
		/// <summary>
		/// The order sets precedence. A generic filter plus a visible First filter gives
		/// CombinedSections. A generic filter alone gives SingleTable, and visible First filters
		/// alone give DetailedTable. With neither, Second filters give OffSection, and with none of
		/// these the result is Hide.
		/// </summary>
		public FilterLayoutEnum GetFiltersLayout()
		{
			if (this.ShouldIncludeGenericFilter() && this.HasVisibleDetailedFilters())
				return FilterLayoutEnum.CombinedSections;
			if (this.ShouldIncludeGenericFilter())
				return FilterLayoutEnum.SingleTable;
			if (this.HasVisibleDetailedFilters())
				return FilterLayoutEnum.DetailedTable;
			if (this.ContainsColumnFilters())
				return FilterLayoutEnum.OffSection;
			
			return FilterLayoutEnum.Hide;
		}

		internal bool HasVisibleFilterVariables()
		{
			// Counts a variable that is visible, or one displayed in Second even when not visible.
			// Elements that are not VariableNode count as neither.
			return this.SelectElements(".//Variable").Any(v => ((v as VariableNode)?.Visible ?? false) || (v as VariableNode)?.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Second);
		}
		internal bool HasVisibleDetailedFilters()
		{
			// Unlike HasVisibleFilterVariables, this requires both visibility and display in
			// First, so hidden First filters and all Second filters are ignored.
			return this.SelectElements(".//Variable").Any(v => ((v as VariableNode)?.Visible ?? false) && (v as VariableNode)?.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.First);
		}
		/// <summary>
		/// Each variable decides for itself whether it filters the given column.
		/// GetContainsActiveFilterConditionForColumn relies on this list.
		/// </summary>
		internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
		{
			return GetChildrenByType<VariableNode>().Where(v => (((VariableNode)v).IsFilterForColumn(item)));
		}

		public override int GetHelpPageId()
		{
			return 20000;
		}
		#endregion
	}
}
