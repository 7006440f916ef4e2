/*
 * Defines the Filters node of the web panel designer, which holds a grid's filter settings and
 * child filter variables and emits their markup and event code. Property defaults come from
 * designer or general settings through GetDefaultValue, and property visibility comes from
 * IsVisibleProperty; both are keyed by property name and throw on names they do not handle.
 * Classic forms are built by GetWebForm and responsive forms by GetAbstractWebForm. Each puts the
 * child attributes in a table and may add a search button beside or below them. Start and refresh
 * event code, variable definitions and dynamic variable names walk the generic filter first and
 * then each string-search filter variable. GetVariables and GetDynamicVariables follow that same
 * sequence, so a change to one belongs in the other.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resources;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Utils;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The three ControlDef entries declare hidden static controls whose names get the node's
	/// InternalName as a suffix. GetControlNameFromId later resolves "FilterContainerTable",
	/// "SearchButtonControl" and "MainFilterResponsiveTable" against these ids, so renaming an id
	/// here requires the same change at those calls.
	/// </summary>
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible=false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("FilterContainerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.Hidden, "FilterContainerTable_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("SearchButtonControl", ControlType_Enum.Static, ControlVisibilityType_Enum.Hidden, "SearchButtonControl_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("MainFilterResponsiveTable", ControlType_Enum.Static, ControlVisibilityType_Enum.Hidden, "MainFilterResponsiveTable_{InternalName}", true)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells, IVariablesGenerator, IVariablesDefinitionGenerator, IDynamicVariablesGenerator, IFiltersComponent
	{
		#region NEW PROPERTIES
		/// <summary>
		/// Only "Left" or "Top" are offered. The default is the settings' FilterDescriptionLayout,
		/// resolved again when the parent changes.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(Values="{Left;Top}")]
		public string DescriptionsLayout
		{
			get {return this.GetPropertyValue<string>("DescriptionsLayout"); }
			set { this.SetPropertyValue("DescriptionsLayout", value); }
		}

		/// <summary>
		/// The default depends on the general FilterSummaryRender setting; see the
		/// "SummaryGenerator" case in GetDefaultValue. None is allowed, so the property may hold no
		/// procedure.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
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

		/// <summary>
		/// Shown only when the responsive layout object lists clean-action controls
		/// (LayoutSupportsCleanFiltersAction). Generation additionally depends on
		/// ShouldGenerateCleanFilterAction.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool IncludeCleanFiltersAction
		{
			get { return this.GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
			set { this.SetPropertyValue("IncludeCleanFiltersAction", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Generic Filter")]
		public bool IncludeGenericFilter
		{
			get { return this.GetPropertyValue<bool>("IncludeGenericFilter"); }
			set { this.SetPropertyValue("IncludeGenericFilter", value); }
		}
						
        /// <summary>
        /// Holds the attributes the generic search text is matched against. Its default is built by
        /// GetConditionAttributesDefaultValue from the parent grid's visible string and datetime
        /// columns.
        /// </summary>
        [NodePropertyDefinition(NotNull = false)]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
		[Category("Generic Filter")]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
			set { SetPropertyValue("GenericFilterConditionAttributes", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
		[Category("Generic Filter")]
		public ConditionType GenericFilterCondition
		{
		    // Reads through ConditionType.GetConditionTypePropertyValue on the raw Attributes bag
		    // instead of GetPropertyValue. Its default resolver is keyed to
		    // GenericFilterConditionAttributes, so the default condition follows the chosen
		    // attributes.
		    get { return ConditionType.GetConditionTypePropertyValue(this.Attributes, "GenericFilterCondition"); }
		    set { SetPropertyValue("GenericFilterCondition", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[Category("Generic Filter")]
		public string GenericFilterInviteMessage
		{
			get { return this.GetPropertyValue<string>("GenericFilterInviteMessage"); }
			set { this.SetPropertyValue("GenericFilterInviteMessage", value); }
		}

		/// <summary>
		/// Unlike its siblings, this property has no default resolver; its initial value comes from
		/// the DefaultValue(true) attribute.
		/// </summary>
		[NodePropertyDefinition()]
	    [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [Category("Generic Filter")]
        [System.ComponentModel.DefaultValue(true)]
		public bool GenericFilterSaveState
		{
			get { return this.GetPropertyValue<bool>("GenericFilterSaveState"); }
			set { this.SetPropertyValue("GenericFilterSaveState", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			// Visible only for responsive web panels. The default is recomputed when child nodes
			// are added or removed.
			get { return (ResponsiveSizes)this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		#region INodeIsVisibleProperty implementation 
		/// <summary>
		/// Each case maps a property to the layout or generator condition under which the designer
		/// shows it. The four generic-filter detail properties share the ShouldIncludeGenericFilter
		/// test, so they hide together when the flag is off or the layout lacks support.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "IncludeGenericFilter":
				{
					return this.LayoutSupportsGenericFilters();
				}
				case "GenericFilterConditionAttributes":
				case "GenericFilterCondition":
				case "GenericFilterInviteMessage":
				case "GenericFilterSaveState":
				{
					return this.ShouldIncludeGenericFilter();
				}
				case "IncludeCleanFiltersAction":
				{
					return this.LayoutSupportsCleanFiltersAction();
				}
				case "ResponsiveSizes":
				{
					// Assumes the root element is a WebFormNode. The property is shown only when
					// the ResponsiveWebPanel generator is used.
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWebPanel;
				}
				default:
					// Any property name not listed above is treated as a designer error, so adding
					// a property with a visible resolver requires a case here.
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}
		#endregion
		#endregion
		#region VISIBLE RESOLVERS
		#endregion
		#region DEFAULT RESOLVERS
		#region INodeGetDefaultValue implementation
		/// <summary>
		/// Returns true with a value for every handled property except ResponsiveSizes, which
		/// returns false when the helper yields null. That lets the caller keep no default there.
		/// Unhandled names throw.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "DescriptionsLayout":
				{
					var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.FilterDescriptionLayout;
					return true;
				}
				case "SummaryGenerator":
				{
					value = null;
					// When the model's FilterSummaryRender differs from the enum default, the
					// default is the "K2BGetTagCollectionForFilterValues" procedure, left null if
					// that procedure is absent. Otherwise the designer setting
					// DefaultSummaryGenerator applies.
					if (Jalnora.SELDAZO.Common.Entities.K2BGeneralSettings.GetK2BGeneralSettings(this.Model).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != default(FilterSummaryRender_Enum))
					{
						Procedure tagCollectionProcedure = Procedure.Get(this.Model, new QualifiedName("K2BGetTagCollectionForFilterValues"));
						if (tagCollectionProcedure != null)
							value = new KBObjectReference(tagCollectionProcedure);
					}
					else
					{
						var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.DefaultSummaryGenerator;
					}
					return true;
				}
                case "IncludeCleanFiltersAction":
                {
                    // Read from the shared K2BGeneralSettings.Instance, unlike the
                    // SummaryGenerator case, which looks the settings up for this.Model.
                    value = Jalnora.SELDAZO.Common.Entities.K2BGeneralSettings.Instance.GetPropertyValue<bool>("IncludeCleanFiltersAction");
					return true;
				}
                case "IncludeGenericFilter":
                {
                    var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.IncludeGenericFilter;
					return true;
                }
                case "GenericFilterConditionAttributes":
                {
                    value = this.GetConditionAttributesDefaultValue();
					return true;
                }
                case "GenericFilterCondition":
                {
                    // The default condition is derived from the grid's generic search variable and
                    // the current GenericFilterConditionAttributes. It therefore depends on that
                    // property being resolved first.
                    value = ConditionsHelper.GetDefaultConditionForStringSearch(this.Model, this.Parent.GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes);
					return true;
                }
                case "GenericFilterInviteMessage":
                {
                    var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.GenericFilterInviteMessage;
					return true;
                }
				case "SummaryEmptyStateMessage":
				{
					var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.SummaryEmptyStateMessage;					
					return true;
				}
				case "ResponsiveSizes":
				{
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return value != null;
				}
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}
		#endregion
		/// <summary>
		/// Builds the default generic filter attribute list from the parent grid and deduplicates
		/// by EntityKey. Eligible grid attributes are added first, then visible grid variables
		/// loaded from an attribute. Example: a grid with a visible VARCHAR column on Name and a
		/// visible variable based on Name yields one entry. If the parent is not a BaseGridNode,
		/// the list is empty.
		/// </summary>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList condttributess = new AttributeReferenceList();

			if (this.Parent is BaseGridNode g)
			{
				foreach (var gridAtt in g.GridAttributes.Where(att => FiltersNode.AddAttributeToGenericFilter(att, g.FormDesignerPart.Model)))
				{
					if (condttributess.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
						condttributess.ReferencedAttributes.Add(gridAtt.Attribute);
				}

				foreach (var gridVar in g.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
				{
					var attribute = gridVar.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					// The variable's base object must resolve to an Attribute that passes the type
					// and formula check. The duplicate test compares against the variable's
					// BasedOn key, so an attribute already added from a column is skipped.
					if (attribute != null && FiltersNode.AddAttributeToGenericFilter(attribute) && condttributess.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridVar.BasedOn.ObjKey))
						condttributess.ReferencedAttributes.Add(new KBObjectReference(attribute));
				}
			}
			return condttributess;
		}

		/// <summary>
		/// Checks if the <see cref="Attribute"/> pointed by the grid attribute is eligible
		/// to power up the generic filter condition.
		/// </summary>
		/// <param name="gridAttributeNode">the attribute node from the grid</param>
		/// <param name="model">the knowledge base model</param>
		public static bool AddAttributeToGenericFilter(IGridAttributeNode gridAttributeNode, KBModel model)
		{
			// Needs a visible grid attribute that resolves in the given model to an Attribute.
			// That Attribute then goes through the type and formula check below.
			return gridAttributeNode.Visible && gridAttributeNode.Attribute.GetKBObject(model) is Jalnora.Genexus.Common.Objects.Attribute att && AddAttributeToGenericFilter(att);
		}

		/// <summary>
		/// Checks if an attribute is eligible to power up the generic filter condition collection
		/// </summary>
		/// <param name="att">the Attribute</param>
		public static bool AddAttributeToGenericFilter(Jalnora.Genexus.Common.Objects.Attribute att)
		{
			// Attributes whose "idATTISFORMULA" property is true are excluded. Only VARCHAR,
			// LONGVARCHAR, NVARCHAR and DATETIME types qualify, so a numeric or plain CHAR column
			// never feeds the generic filter.
			return att.GetPropertyValue<bool>("idATTISFORMULA") == false && (att.Type == eDBType.VARCHAR || att.Type == eDBType.LONGVARCHAR || att.Type == eDBType.NVARCHAR || att.Type == eDBType.DATETIME);
		}
		#endregion
		#region INTERFACE IGetRowsCells

		public string[][] GetRowsCells()
		{			
			return WebFormHelper.GetRowsCells(this);
		}
		#endregion

		#region WEB FORM GENERATION
		/// <summary>
		/// Helper function that generates the filters web form for a given event.
		/// </summary>
		/// <param name="eventName">is the name of the event (i.e. the generic search event for this Grid, empty string for the main filter section</param>
		/// <param name="sb">the <see cref="StringBuilder"/> where to add the generated Web Form</param>
		/// <param name="webFormPart">the <see cref="WebFormPart"/> that has the layout of the current WebPanel/WorkWith being generated</param>
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			// The order of sections matters: an outer section encloses a header section with the
			// title text and an inner section holding the table. The two EndSection calls at the
			// end close the inner section and then the outer one.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

			var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable("", "FilterContainerTable"));
			sb.Append("<TR><TD>");

			// Child filter attributes are written into the single open cell of the first row.
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

			if (ShouldGenerateSearchButton())
			{
				string searchButton = GenerateSearchButtonWebForm(eventName, settings);
				// With "Right", the button gets a new cell in the same row. Any other layout
				// closes the row and opens a new one, so the button sits below the filters. In
				// both cases the trailing "</TD></TR>" closes whatever cell and row are open.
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
		/// Helper function that generates the search button web form
		/// </summary>
		/// <param name="eventName">the event name</param>
		/// <param name="settings">the WebPanelDesigner <see cref="Settings"/></param>
		/// <returns>a string with the search button web form generated</returns>
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			// The parameters are typed object and cast back to WebPanelDesignerSettings and string
			// at each use. Callers must pass those exact types or the cast throws.
			string value;
			var attributes = new Dictionary<string, object>();
            // An image button gets an "alt" attribute only for a non-empty tooltip. Without an
            // image, a plain button labelled with settings.Search is emitted. The same event name
            // is attached in both cases.
            if (((WebPanelDesignerSettings)settings).SearchButtonImage != null)
            {
                if (!string.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
                    attributes.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
                return Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Empty, ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(), (string)eventName, ((WebPanelDesignerSettings)settings).SearchButtonTooltip, attributes);
            }
			else 
			{ 
				value = Jalnora.Genexus.Common.Helpers.WebForm.Button(string.Empty, ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).Search, (string)eventName);
			}			
			return value;
		}

		/// <summary>
		/// Generates the Web Form
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			// The grid-search event is bound only when the parent is a grid that generates grid
			// search. Otherwise an empty event name is passed, so the button carries no grid
			// search event.
			var g = this.Parent as BaseGridNode;
			if (g!=null && g.ShouldGenerateGridSearch())
			{
				this.GenerateFiltersWebForm((g.GetEventNameFromId("GridSearch")), ref sb, webFormPart);
			}
			else
			{
				this.GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
			}

			return sb.ToString();
		}

		
		/// <summary>
		/// Computes the Hidden Variables Web Form
		/// </summary>
		internal string GetHiddenWebForm(WebFormPart webFormPart)
		{
			var sb = new StringBuilder();
			
			// The section wraps the hidden forms of all variable children and is emitted even when
			// there are none.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

			// Only direct variable children contribute their hidden web form; other children are
			// skipped.
			foreach (VariableNode node in this.GetChildrenByType<VariableNode>())
			{
				sb.Append(node.GetHiddenWebForm());
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{	
			var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			WebFormNode root = (this.FormDesignerPart.RootElement as WebFormNode);

			StringBuilder sb = new StringBuilder();
			// The outer responsive table is sized by the settings' SearchButtonResponsiveSizes,
			// while the inner attribute table below uses this node's ResponsiveSizes.
			sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, this.GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			string filterTablleName = this.GetControlNameFromId("FilterContainerTable");
			// The inner filter table name is registered in the root's NonDeletableTables before
			// the attributes are generated into it.
			root.NonDeletableTables.Add(filterTablleName);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(filterTablleName, ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(WebLayoutHelper.EndTableCell());

			// Same placement rule as the classic form: "Right" adds a cell to the current row, and
			// anything else ends the row and starts a new one. The final EndTableRow closes
			// whichever row is open.
			if (ShouldGenerateSearchButton())
			{
				string strSearchButton = GenerateSearchButtonAbstractForm(settings);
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
				sb.Append(strSearchButton);
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			return sb.ToString();
		}

		/// <summary>
		/// Helper function that generates the search button for the abstract web form.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string strSearchButton;
			// The event name always comes from the parent grid's "GridSearch" id. This requires
			// the parent to be a BaseGridNode, and it ignores the ShouldGenerateGridSearch test
			// that GetWebForm applies.
			string eventName = (this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");
			if (settings.SearchButtonImage != null)
			{
				var attributes = new Dictionary<string, object>();
				// The image form carries the event in an "eventGX" attribute and always sets
				// "title". "alt" is set only when the tooltip is non-empty.
				attributes.Add("eventGX", eventName);
				attributes.Add("title", settings.SearchButtonTooltip);
				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
					attributes.Add("alt", settings.SearchButtonTooltip);
				strSearchButton = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), attributes);
			}
			else 
			{				 
				strSearchButton = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, eventName);
			}
			return strSearchButton;
		}

		#endregion 
		#region METHODS
		/// <summary>
		/// Each variable matched by the ".//Variable" selection appends its own filter
		/// initialization code in selection order. This is the part of the Start event that runs
		/// before saved state is loaded.
		/// </summary>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			foreach (VariableNode variable in this.SelectElements(".//Variable"))
			{
				variable.AppendFilterInitializationCode(sbStart);
			}
		}

        public Boolean ContainsFilter(VariableNode var)
        {
            return (this.SelectElements(".//Variable")).Contains(var);
        }

		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
		   	// The previous-value test is made once for the parent grid. Each variable then appends
		   	// its multiple-filter start code before its previous-value assignment, so per variable
		   	// that order is fixed.
		   	var hasPreviousValueFilters = this.GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();

			foreach (VariableNode variable in this.SelectElements(".//Variable"))
			{
				variable.AppendMultipleFiltersStartCode(sbStart);
				if (hasPreviousValueFilters)
					variable.AppendPreviousValueFilterAssignment(sbStart);
			}
		}

		internal void AppendGridRefreshEventInitializationCode(StringBuilder sb)
		{
			this.AppendStringSearchDomainUpdateCode(sb);
		}

		internal void AppendStringSearchDomainUpdateCode(StringBuilder sb)
		{
			// The generic search field's domain collection is initialized first when the generic
			// filter applies. Each STRING_SEARCH filter then initializes its own collection from
			// its variable and condition attributes.
			if (this.ShouldIncludeGenericFilter())
			{
                ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, this.Model, this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes);
			}

			foreach (VariableNode filter in this.SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.STRING_SEARCH))
			{
                ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, this.Model, filter.GetVariableNameFromId("Variable"), filter.ConditionAttributes);
			}
		}

		internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
		{
			// Wraps each matching column filter's active condition in parentheses and joins them
			// with " or ". Example: conditions A and B give "(A) or (B)". A column with no filters
			// gives an empty string.
			return string.Join(" or ", GetColumnFiltersForColumn(item).Select(v => "(" + v.GetIsActiveFilterCondition() + ")"));
		}
        #region LAYOUT
        internal bool ContainsColumnFilters()
        {
            return this.GetChildrenByType<VariableNode>().Any( a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
        }

        internal bool ShouldGenerateCleanFilterAction()
        {
            // Classic forms never get the clean-filters action.
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic)
                return false;

            else if (this.IncludeCleanFiltersAction && LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.Model) is LayoutObject layout)
            {
                // A layout that supports the action globally wins outright. Otherwise support is
                // checked per filter layout, and None or an unmatched value gives false.
                if (layout.SupportsCleanFiltersActionGlobal) return true;


				switch (this.GetFiltersLayout())
				{
					case FilterLayoutEnum.None:
						return false;
                    case FilterLayoutEnum.Combined:
                        return layout.SupportsCleanFiltersActionCombined;
                    case FilterLayoutEnum.Detailed:
                        return layout.SupportsCleanFiltersActionOnlyDetailed;
                    case FilterLayoutEnum.Generic:
                        return layout.SupportsCleanFiltersActionOnlyGeneric;
                    case FilterLayoutEnum.Column:
                        return layout.SupportsCleanFiltersActionOnlyOffSection;
					default:
						return false;
				}
            }
            return false;
        }

        public Boolean ShouldGenerateSearchButton()
        {
            var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            // The button is dropped only when HideSearchButton is set and the form refreshes
            // automatically. Example: HideSearchButton true with no automatic refresh still yields
            // a button.
            return (!settings.HideSearchButton || !((this.FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh()));
        }

		private bool LayoutSupportsGenericFilters()
		{				
            // Generic filters need a responsive web panel whose grid layout object is found in the
            // cache. A missing layout object or cache entry gives false.
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWebPanel)
            {
                var lObj = LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, this.Model);
                if (lObj != null) return lObj.SupportsGenericFilters;
            }

			return false;
		}

		public bool LayoutSupportsCleanFiltersAction()
		{			
            // Like the generic-filter check, a missing responsive layout object or cached layout
            // yields false.
            return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWebPanel &&
                    (LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, this.Model)?.CleanActionControlList.Any() ?? false);
		}

		/// <summary>
		/// Checks if the Generic filter should be generated taking into account all the relevant information such as
		/// whether the node includes the generic filter, whether the layout supports the generic filter, etc.
		/// </summary>
		/// <returns>a boolean indicating if the generic filter should be generated</returns>
		internal bool ShouldIncludeGenericFilter()
		{
			// Both the node flag and layout support are required, so turning the flag on has no
			// effect on a layout without generic filter support.
			return this.IncludeGenericFilter && this.LayoutSupportsGenericFilters();
		}

		/// <summary>
		/// Computes the FiltersLayout Enumeration value.
		/// </summary>
		/// <returns>the <see cref="FilterLayoutEnum"/> layout</returns>
		public FilterLayoutEnum GetFiltersLayout()
		{
			// Generic with visible detailed filters gives Combined, and generic alone gives
			// Generic. Without generic, visible detailed filters give Detailed, then column-only
			// filters give Column, otherwise None. The precedence means column filters surface
			// only when neither generic nor detailed filters apply.
			FilterLayoutEnum layout = FilterLayoutEnum.None;

			if (this.ShouldIncludeGenericFilter())
			{
				layout = FilterLayoutEnum.Generic;
				if (this.HasVisibleDetailedFilters())
				{
					layout = FilterLayoutEnum.Combined;
				}
			}
			else if (this.HasVisibleDetailedFilters())
			{
				layout = FilterLayoutEnum.Detailed;
			}
            else if (this.ContainsColumnFilters())
                layout = FilterLayoutEnum.Column;
			return layout;
		}

		/// <summary>
		/// Checks if there are any visible filter variables or filters displayed in a column
		/// </summary>
		/// <returns>a boolean indicating if there are any visible filter variables</returns>
		internal bool HasVisibleFilterVariables()
		{
			// A filter counts when it is visible or shown in a column, so a hidden column filter
			// still counts here.
			return this.SelectElements(".//Variable").Any(v => (v as VariableNode).Visible || (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
		}

		/// <summary>
		/// Checks if there are any visible detailed filters 
		/// </summary>
		/// <returns>a boolean indicating if there are any visible detailed filters</returns>
		internal bool HasVisibleDetailedFilters()
		{
			// Detailed means visible and displayed in the enum's default location.
			// Column-displayed filters are therefore excluded.
			return this.SelectElements(".//Variable").Any(v => (v as VariableNode).Visible && (v as VariableNode).GetEffectiveDisplayInValue() == default(FilterDisplayIn_Enum));
		}
		#endregion

		#region PUBLIC METHODS
		internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
		{
			// Unlike the ".//Variable" selections, this checks only direct VariableNode children.
			return this.GetChildrenByType<VariableNode>().Where(v=>v.IsFilterForColumn(item));
		}
		#endregion
		#endregion
		#region IFiltersComponent Implementation

		Jalnora.Genexus.Common.Objects.Procedure IFiltersComponent.SummaryGenerator => SummaryGenerator?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Procedure;
		string IFiltersComponent.GenericFilterVariableName => (this.Parent as BaseGridNode).GetVariableNameFromId("LanviRaGenericSearchField");
		bool IFiltersComponent.IncludeGenericFilter => this.ShouldIncludeGenericFilter();
        /// <summary>
        /// Returns every VariableNode except those under an AdvancedFilters node. Those are exposed
        /// separately by AdvancedFilterAttributes.
        /// </summary>
        IEnumerable<IFilterAttribute> IFiltersComponent.FilterAttributes => this.GetNodesByType<VariableNode>().Where(f => !f.IsInsideParentType<AdvancedFilters>());
		/// <summary>
		/// With no AdvancedFilters child, an empty sequence and a count of zero are returned
		/// instead of null.
		/// </summary>
		IEnumerable<IFilterAttribute> IFiltersComponent.AdvancedFilterAttributes => (this.GetChildByType<AdvancedFilters>()?.GetNodesByType<VariableNode>()) ?? Array.Empty<VariableNode>();
		int IFiltersComponent.OptionalAdvancedFilterAttributesCount => (this.GetChildByType<AdvancedFilters>()?.GetOptionalFilterCount()) ?? 0;
        AttributeReferenceList IFiltersComponent.GenericFilterConditionAttributes => this.GenericFilterConditionAttributes;
		IEnumerable<IFilterAttribute> IFiltersComponent.GetColumnFiltersForColumn(IStandardGridDataColumn iGridItem) => this.GetColumnFiltersForColumn(iGridItem as IGridItem);
		string IFiltersComponent.GetContainsActiveFilterConditionForColumn(IStandardGridDataColumn iGridItem) => this.GetContainsActiveFilterConditionForColumn(iGridItem as IGridItem);

        #endregion

        #region IVariablesGenerator implementation
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// This node contributes no form variables through this overload; its variable
			// definitions come from the parameterless GetVariables.
			return Enumerable.Empty<FormVariable>();
		}

		/// <summary>
		/// Yields lazily: the generic search field's enumerated-domain variables come first, then
		/// those of each STRING_SEARCH filter.
		/// </summary>
		public IEnumerable<VariableDefinition> GetVariables()
		{
            if (this.ShouldIncludeGenericFilter())
            {
                foreach (var v in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes))
                {
                    yield return v;
                }
            }
			foreach (var v in this.SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.STRING_SEARCH).SelectMany(v => ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
			{
				yield return v;
			}
		}
		#endregion

		#region IDynamicVariablesGenerator implementation
		public ICollection<Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute> GetDynamicVariables()
		{
			// Mirrors the parameterless GetVariables sequence but builds the list eagerly. It
			// keeps only each variable's NameNoAmp as a VariableDefAttribute.
			List<VariableDefAttribute> values = new List<VariableDefAttribute>();			
			if (this.ShouldIncludeGenericFilter())
			{
                foreach (var v in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes))
                {
                    values.Add(new VariableDefAttribute(v.NameNoAmp));
                }
			}

			foreach (var v in this.SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.STRING_SEARCH).SelectMany(v => ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
            {
                values.Add(new VariableDefAttribute(v.NameNoAmp));
			}
			return values;
		}
		#endregion
		
		#region INodeHelpProperty implementation
		public override int GetHelpPageId()
		{
			return 20000;
		}
		#endregion
	}
}
