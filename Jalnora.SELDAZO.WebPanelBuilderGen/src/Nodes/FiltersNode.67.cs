/*
 * Backs the filter area of a grid in the web panel designer. Its properties take their defaults
 * from the designer settings and from the parent grid. The generic-filter properties are shown
 * only when the root web form's layout supports generic filters. The default generic filter
 * condition is built from the default condition attribute list, so that list is resolved first.
 * The node renders the filters either as HTML web form markup or as a responsive abstract form,
 * adding a search button in both. It also lets its variable descendants and any advanced filters
 * add initialization code to the Start event, both before and after the grid state is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Helpers;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Exception = System.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Artech.Genexus.Common.CustomTypes;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Artech.Common.Collections;
using Artech.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The three control definitions are the ids later passed to GetControlNameFromId, and each
	/// resolves to a name that follows the pattern shown, with {InternalName} filled in.
	/// </summary>
	[NodeDefinitionAttribute("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDefAttribute("FilterContainerTable", ControlType_Enum.Html, ControlVisibilityType_Enum.NotVisibleForEventCreation, "FilterContainerTable_{InternalName}", true)]
	[ControlDefAttribute("MainFilterResponsiveTable", ControlType_Enum.Html, ControlVisibilityType_Enum.NotVisibleForEventCreation, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDefAttribute("SearchButtonControl", ControlType_Enum.Html, ControlVisibilityType_Enum.NotVisibleForEventCreation, "SearchButtonControl_{InternalName}", true)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		/// <summary>
		/// Only Left or Top are offered; the default is the settings' FilterDescriptionLayout,
		/// returned by GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return base.GetPropertyValue<string>("DescriptionsLayout"); }
			set { base.SetPropertyValue("DescriptionsLayout", value); }
		}
		
		/// <summary>
		/// A procedure reference that may be left empty; its default is the settings'
		/// DefaultSummaryGenerator.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Procedure), AllowNone = true, AllowMissingObject = false)]
		public KBObjectReference SummaryGenerator
		{
			get { return base.GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
			set { base.SetPropertyValue("SummaryGenerator", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string SummaryEmptyStateMessage
		{
			get { return base.GetPropertyValue<string>("SummaryEmptyStateMessage"); }
			set { base.SetPropertyValue("SummaryEmptyStateMessage", value); }
		}
		
		/// <summary>
		/// The default comes from the designer settings. IsVisibleProperty shows this property only
		/// when the layout supports generic filters.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("")]
		public bool IncludeGenericFilter
		{
			get { return base.GetPropertyValue<bool>("IncludeGenericFilter"); }
			set { base.SetPropertyValue("IncludeGenericFilter", value); }
		}
		
		/// <summary>
		/// Visible only while IncludeGenericFilter is on; its default list is built from the parent
		/// grid by GetConditionAttributesDefaultValue.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull=false)]
		[BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
		[Category("Generic Filter")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get { return base.GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
			set { base.SetPropertyValue("GenericFilterConditionAttributes", value); }
		}

        /// <summary>
        /// The default resolver names GenericFilterConditionAttributes, and
        /// GetGenericFilterConditionDefaultValue derives the condition text from that list.
        /// </summary>
        [Category("Generic Filter")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
        [BaseDesignerNodeDefaultValueResolver(nameof(GenericFilterConditionAttributes))]
        public ConditionType GenericFilterCondition
        {
            get { return base.GetPropertyValue<ConditionType>("GenericFilterCondition"); }
            set { base.SetPropertyValue("GenericFilterCondition", value); }
        }

		[Category("Generic Filter")]
        [NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
		[BaseDesignerNodeDefaultValueResolver((string)null)]
		public string GenericFilterInviteMessage
		{
			get { return base.GetPropertyValue<string>("GenericFilterInviteMessage"); }
			set { base.SetPropertyValue("GenericFilterInviteMessage", value); }
		}
		
		/// <summary>
		/// Defaults to true through DefaultValue rather than through GetDefaultValue, which has no
		/// case for this property.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
		[DefaultValue(true)]
		public bool GenericFilterSaveState
		{
			get { return base.GetPropertyValue<bool>("GenericFilterSaveState"); }
			set { base.SetPropertyValue("GenericFilterSaveState", value); }
		}
		
		/// <summary>
		/// Shown only for vertical web forms; its default may remain unresolved when the helper
		/// returns null.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { base.SetPropertyValue("ResponsiveSizes", value); }
		}

		/// <summary>
		/// Every property whose visibility is resolved here needs its own case; any other name
		/// throws a WebPanelDesignerException carrying the property name and this node's path.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					// Any root that is not a WebFormNode using the Vertical generator hides
					// ResponsiveSizes.
					return FormDesignerPart.RootElement is WebFormNode webFormNode
                        && webFormNode.WebFormGenerator == WebFormGenerators_Enum.Vertical;
				case "GenericFilterConditionAttributes": case "GenericFilterCondition": case "GenericFilterSaveState":
				case "GenericFilterInviteMessage":
					// The detail properties need both conditions: layout support and
					// IncludeGenericFilter turned on.
					return LayoutSupportsGenericFilters() && IncludeGenericFilter;
				case "IncludeGenericFilter":
					return LayoutSupportsGenericFilters();
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Returns true with a value for each listed property. For ResponsiveSizes it returns false
		/// when the helper gives null, so no default is applied. Unlisted names throw.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
            switch (propertyName)
            {
				case "GenericFilterConditionAttributes":
					value = GetConditionAttributesDefaultValue();
					return true;
				case "GenericFilterCondition":
					value = GetGenericFilterConditionDefaultValue();
					return true;
                case "IncludeGenericFilter":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().IncludeGenericFilter;
                    return true;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    return value != null;
                case "DescriptionsLayout":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().FilterDescriptionLayout;
                    return true;
				case "SummaryGenerator":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DefaultSummaryGenerator;
					return true;
				case "SummaryEmptyStateMessage":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SummaryEmptyStateMessage;
					return true;
				case "GenericFilterInviteMessage":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenericFilterInviteMessage;
                    return true;
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Starts from an empty list and fills it only when the parent is a grid. Visible grid
		/// attributes are added when they are not formulas and are character, varchar, long varchar
		/// or numeric. Visible variables loaded from an attribute are added when they are not
		/// formulas and are string typed. An entity key already in the list is not added again. For
		/// example, visible non-formula attributes of type VARCHAR and NUMERIC plus a formula
		/// attribute yield a list of the first two.
		/// </summary>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList attRef = new AttributeReferenceList();
            if(Parent is BaseGridNode)
            {
				BaseGridNode grid = Parent as BaseGridNode;
				foreach (IGridAttributeNode gridAtt in grid.GridAttributes.Where(att => att.Visible))
				{
					Jalnora.Genexus.Common.Objects.Attribute iIN = gridAtt.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

					// Formula attributes are skipped, because the generated condition compares
					// stored values.
					if (iIN.GetPropertyValue<bool>("idATTISFORMULA"))
						continue;

					if (!(iIN.Type == eDBType.CHARACTER || iIN.Type == eDBType.VARCHAR || iIN.Type == eDBType.LONGVARCHAR || iIN.Type == eDBType.NUMERIC))
						continue;

					// Keeps the list free of duplicate entity keys, so an attribute appears once
					// even if several grid columns use it.
					if (attRef.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
					{
						attRef.ReferencedAttributes.Add(gridAtt.Attribute);
					}
				}
				IEnumerable<IGridVariableNode> filterVariables = grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible);
				foreach (IGridVariableNode var in filterVariables)
				{
					Jalnora.Genexus.Common.Objects.Attribute iIN = var.BasedOn.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

					if (iIN.GetPropertyValue<bool>("idATTISFORMULA"))
						continue;

					// Unlike grid attributes, numeric types are excluded for variables; only the
					// three string types qualify.
					if (!(iIN.Type == eDBType.CHARACTER || iIN.Type == eDBType.VARCHAR || iIN.Type == eDBType.LONGVARCHAR))
						continue;

					// The check compares against the variable's BasedOn key, while the added
					// reference is built from the resolved attribute object.
					if (attRef.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
					{
						attRef.ReferencedAttributes.Add(new KBObjectReference(iIN));
					}
				}
			}
			return attRef;
        }

        /// <summary>
        /// Returns null when no condition attributes are set. Otherwise it emits one clause per
        /// attribute, or per enum value for enumerated domains, and joins them with " or ". With a
        /// varchar attribute A, a numeric attribute B and variable V it yields: A like "%" + &amp;V
        /// + "%" or B.ToString() like "%" + &amp;V + "%" when not &amp;V.IsEmpty().
        /// </summary>
        private string GetGenericFilterConditionDefaultValue()
		{
			KBModel model;
			string genericfilterVariableName;
			List<string> conditions;

			if(GenericFilterConditionAttributes.ReferencedAttributes.Count <= 0)
			{
				return null;
			}
			else
			{
				model = (KBModel)this.FormDesignerPart.Model;
				genericfilterVariableName = GetGenericFilterVariableName();
				conditions = new List<string>();

				foreach(Attribute iIN in GenericFilterConditionAttributes.ReferencedAttributes.Select(attRef => (Jalnora.Genexus.Common.Objects.Attribute)attRef.GetKBObject(model)))
				{
					if(iIN.DomainBasedOn != null && iIN.DomainBasedOn.IsEnumerated)
					{
						foreach(EnumValue enumValue in iIN.DomainBasedOn.GetPropertyValue<EnumValues>("IDEnumDefinedValues").Values)
						{
							// For attribute S on domain D with value X described as "Xy", this
							// adds (S = D.X and strsearch("xy", &V.ToLower()) <> 0). Both sides
							// are lowercased, so the match on the description ignores case.
							conditions.Add("(" + iIN.Name + " = " + iIN.DomainBasedOn.Name + "." + enumValue.Name + " and strsearch(\"" + enumValue.Description.ToLowerInvariant() + "\", &" + genericfilterVariableName + ".ToLower()) <> 0)");
						}
						// Enumerated attributes get only their per-value clauses and never the
						// like clause below.
						continue;
					}

					if(Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(iIN.Type))
					{
						conditions.Add(iIN.Name + " like \"%\" + &" + genericfilterVariableName + " + \"%\"");
					}
					else
					{
						conditions.Add(iIN.Name + ".ToString() like \"%\" + &" + genericfilterVariableName + " + \"%\"");
					}
				}
				// The trailing when clause makes the whole condition apply only while the generic
				// filter variable has a value.
				return string.Join(" or ", conditions.ToArray()) + " when not &" + genericfilterVariableName + ".IsEmpty()";
			}
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Builds nested sections: a header section holding the filter title text block, then a
		/// section holding FilterContainerTable. The filter attributes go in the first cell. When a
		/// search button is generated, it goes beside them or below them, depending on
		/// SearchButtonLayout.
		/// </summary>
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "FilterContainerTable"));
			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");
			if(ShouldGenerateSearchButton())
			{
				string searchButton = GenerateSearchButtonWebForm(eventName, settings);
				// "Right" opens a second cell in the same row; any other value closes the row and
				// opens a new one for the button.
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
			// Closes whichever cell and row were opened last, whether or not a button was added.
			sb.Append("</TD></TR>");
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		/// <summary>
		/// Parameters are typed object and cast inside, so callers must pass a string event name
		/// and a WebPanelDesignerSettings. A set SearchButtonImage gives an image button that gets
		/// an alt text only when the tooltip is non-empty. Otherwise a text button with the Search
		/// caption is produced.
		/// </summary>
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			string searchButton;
			Dictionary<string, object> attributes;

			if(((WebPanelDesignerSettings)settings).SearchButtonImage != null)
			{
				attributes = new Dictionary<string, object>();
				if(!string.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
				{
					attributes.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
				}
				searchButton = Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Empty, ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(), (string)eventName, (string)((WebPanelDesignerSettings)settings).SearchButtonTooltip, attributes);
			}
			else
			{
				searchButton = Jalnora.Genexus.Common.Helpers.WebForm.Button(string.Empty, ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).Search, (string)eventName);
			}
			return searchButton;
		}

		/// <summary>
		/// Assumes the parent is a grid. The search button gets the GridSearch event only when the
		/// grid generates a grid search; otherwise the event name is empty.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			BaseGridNode gridNode = this.Parent as BaseGridNode;
			if(gridNode.ShouldGenerateGridSearch())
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
		/// Visits only direct VariableNode children, while the Start event methods below select
		/// Variable nodes at any depth.
		/// </summary>
		internal string GetHiddenWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			foreach(VariableNode vNode in this.Children.OfType<VariableNode>())
			{
				sb.Append(vNode.GetHiddenWebForm());
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			return sb.ToString();
		}

		/// <summary>
		/// Lays out a responsive table sized by SearchButtonResponsiveSizes. The first cell holds
		/// the responsive filter attributes, and an optional button follows in a new cell or a new
		/// row.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			WebFormNode rootWeb = FormDesignerPart.RootElement as WebFormNode;
			StringBuilder sb = new StringBuilder();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, this.GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			string tableName = this.GetControlNameFromId("FilterContainerTable");
			// The filter container table name is recorded on the root web form as non-deletable
			// before the attributes are generated into it.
			rootWeb.NonDeletableTables.Add(tableName);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(tableName, ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

			// Search Button In Flow
			if (ShouldGenerateSearchButton())
			{
				string searchButton = GenerateSearchButtonAbstractForm(settings);
				// As in the HTML form, any layout other than "Right" moves the button to its own
				// row. The EndTableRow after the block closes whichever row is open.
				if (settings.SearchButtonLayout != "Right")
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				}
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sb.Append(searchButton);
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());

			return sb.ToString();
		}

		/// <summary>
		/// The event name always comes from the parent grid's GridSearch id, whether or not the
		/// grid generates a grid search. Image buttons always get eventGX and title attributes, and
		/// get alt only when the tooltip is non-empty.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string searchButton;
			string eventName;
			Dictionary<string, object> attributes;

			eventName = ((BaseGridNode)Parent).GetEventNameFromId("GridSearch");

			if (((WebPanelDesignerSettings)settings).SearchButtonImage != null)
			{
				attributes = new Dictionary<string, object>();
				attributes.Add("eventGX", eventName);
				attributes.Add("title", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
				if(!string.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
				{
					attributes.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
				}

				searchButton = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("SearchButtonControl"),
					((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), 
					((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(),
					attributes);
			}
			else
			{
                searchButton = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(this.GetControlNameFromId("SearchButtonControl"),
																				((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(),
																				((WebPanelDesignerSettings)settings).Search, 
																				eventName);
			}
			return searchButton;
		}

        /// <summary>
        /// Advanced filters add their code first. Then each Variable descendant, in selection
        /// order, appends its filter initialization.
        /// </summary>
        internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
        {
			AdvancedFilters advancedFilters = GetChildByType<AdvancedFilters>();

			if (advancedFilters != null)
				advancedFilters.AppendBeforeLoadGridStateInitializationCode(sbStart);

			foreach (VariableNode varNode in SelectElements(".//Variable"))
            {
				varNode.AppendFilterInitializationCode(sbStart);
            }
        }

		/// <summary>
		/// After the state is loaded, advanced filters go first. Then each variable appends its
		/// multiple-filter start code and, when the grid asks for previous values, its previous
		/// value assignment.
		/// </summary>
		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			AdvancedFilters advancedFilters = GetChildByType<AdvancedFilters>();

			if (advancedFilters != null)
				advancedFilters.AppendAfterLoadGridStateInitializationCode(sbStart);

            bool generatePreviousValue = GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();
			foreach (VariableNode varNode in SelectElements(".//Variable"))
			{
				varNode.AppendMultipleFiltersStartCode(sbStart);
				if (generatePreviousValue)
					varNode.AppendPreviousValueFilterAssignment(sbStart);
			}
		}

		/// <summary>
		/// The button is left out only when HideSearchButton is set and the root web form also has
		/// automatic refresh; every other combination keeps it.
		/// </summary>
		public bool ShouldGenerateSearchButton()
        {
			return
				!((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).HideSearchButton ||
				!(this.FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh();
        }

        /// <summary>
        /// Returns null when there is no grid ancestor; otherwise the grid maps the GenericFilter
        /// id to a variable name.
        /// </summary>
        private string GetGenericFilterVariableName()
        {
            BaseGridNode gridNode = this.GetParent<BaseGridNode>();

            if (gridNode == null)
                return null;

            return gridNode.GetVariableNameFromId("GenericFilter");
        }

        /// <summary>
        /// Requires a WebFormNode root using the Vertical generator whose layout object reports
        /// generic filter support.
        /// </summary>
        private bool LayoutSupportsGenericFilters()
        {
            return FormDesignerPart.RootElement is WebFormNode rootWeb
                && rootWeb.WebFormGenerator == WebFormGenerators_Enum.Vertical
                && rootWeb.GetLayoutObject().SupportsGenericFilters;
        }

        internal bool ShouldIncludeGenericFilter()
		{
			return IncludeGenericFilter && LayoutSupportsGenericFilters();
		}

		/// <summary>
		/// Visible detailed filters with a generic filter give Combined. Visible detailed filters
		/// without one give OnlyDetailed. No visible detailed filters with a generic filter give
		/// OnlyGeneric. Neither gives NoFilters.
		/// </summary>
		public FilterLayoutEnum GetFiltersLayout()
		{
			if (HasVisibleDetailedFilters())
			{
				if (ShouldIncludeGenericFilter())
				{
					return FilterLayoutEnum.Combined;
				}
				else
				{
					return FilterLayoutEnum.OnlyDetailed;
				}
			}
			else
			{
				if (ShouldIncludeGenericFilter())
				{
					return FilterLayoutEnum.OnlyGeneric;
				}
				else
				{
					return FilterLayoutEnum.NoFilters;
				}
			}
		}

		/// <summary>
		/// True when any Variable descendant is visible; a null entry counts as not visible.
		/// </summary>
		internal bool HasVisibleDetailedFilters()
		{
			return SelectElements(".//Variable").Any(v => ((VariableNode)v)?.Visible == true);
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
