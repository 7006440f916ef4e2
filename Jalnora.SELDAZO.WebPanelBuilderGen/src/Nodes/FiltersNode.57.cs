/*
 * Describes the filters area of a grid in the web panel designer and turns it into form markup and
 * Start event code. Designer-facing properties are read and written through the base node's
 * property accessors. IsVisibleProperty decides which of them are shown, and GetDefaultValue
 * supplies their defaults, mostly from the part's WebPanelDesignerSettings. GetWebForm builds a
 * classic HTML table and GetAbstractWebForm builds a responsive layout; both put the filter
 * attributes in one cell and place the search button either to the right or on a following row.
 * The parent grid supplies event and variable names, so most methods expect this node to sit under
 * a BaseGridNode.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using LanviRa.Resources;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Forms.Editors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The three ControlDef entries declare container controls whose names come from templates
	/// built on the node's InternalName; GetAbstractWebForm and GenerateSearchButtonAbstractForm
	/// look them up by id through GetControlNameFromId.
	/// </summary>
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
	[ControlDef("FilterContainerTable", ControlType_Enum.Container, ControlVisibilityType_Enum.WhenDataExists, "FilterContainerTable_{InternalName}", true)]
	[ControlDef("SearchButtonControl", ControlType_Enum.Container, ControlVisibilityType_Enum.WhenDataExists, "SearchButtonControl_{InternalName}", true)]
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.Container, ControlVisibilityType_Enum.WhenDataExists, "MainFilterResponsiveTable_{InternalName}", true)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Node properties
		/// <summary>
		/// Limited to Left or Top. The default is read from settings.FilterDescriptionLayout in
		/// GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get
			{
				return GetPropertyValue<string>();
			}
			set
			{
				SetPropertyValue(value);
			}
		}

		/// <summary>
		/// Refers to a Procedure object. AllowNone permits leaving it unset, and the default comes
		/// from settings.DefaultSummaryGenerator.
		/// </summary>
		[KBObjectReferenceSettings(typeof(Procedure), AllowMissingObject = false, AllowNone = true)]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition()]
		public KBObjectReference SummaryGenerator
		{
			get
			{
				return GetPropertyValue<KBObjectReference>();
			}
			set
			{
				SetPropertyValue(value);
			}
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string SummaryEmptyStateMessage
		{
			get
			{
				return GetPropertyValue<string>();
			}
			set
			{
				SetPropertyValue(value);
			}
		}

		/// <summary>
		/// Shown only when LayoutSupportsGenericFilters holds. The four generic filter properties
		/// below are hidden unless this flag is also true.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Generic Filter")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition()]
		public bool IncludeGenericFilter
		{
			get
			{
				return GetPropertyValue<bool>();
			}
			set
			{
				SetPropertyValue(value);
			}
		}

		/// <summary>
		/// Its default is computed from the parent grid's visible columns by
		/// GetConditionAttributesDefaultValue rather than taken from settings.
		/// </summary>
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowMissingObject = false, AllowNone = true)]
		[BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
		[Category("Generic Filter")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = false)]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get
			{
				return GetPropertyValue<AttributeReferenceList>();
			}
			set
			{
				SetPropertyValue(value);
			}
		}

		/// <summary>
		/// The default resolver names GenericFilterConditionAttributes because the default text
		/// built by GetGenericFilterConditionDefaultValue is derived from that list.
		/// </summary>
		[BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
		[BaseDesignerNodeDefaultValueResolver(nameof(GenericFilterConditionAttributes))]
		[Category("Generic Filter")]
		[NodePropertyDefinition()]
		public ConditionType GenericFilterCondition
		{
			get
			{
				return GetPropertyValue<ConditionType>();
			}
			set
			{
				SetPropertyValue(value);
			}
		}


		[BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[Category("Generic Filter")]
		[NodePropertyDefinition()]
		public string GenericFilterInviteMessage
		{
			get
			{
				return GetPropertyValue<string>();
			}
			set
			{
				SetPropertyValue(value);
			}
		}

		/// <summary>
		/// There is no case for this property in GetDefaultValue; it carries a DefaultValue
		/// attribute of true instead.
		/// </summary>
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
		[Category("Generic Filter")]
		[NodePropertyDefinition()]
		public bool GenericFilterSaveState
		{
			get
			{
				return GetPropertyValue<bool>();
			}
			set
			{
				SetPropertyValue(value);
			}
		}

		/// <summary>
		/// Used by GetAbstractWebForm to size the responsive attribute cells. It is visible only
		/// when the root form uses the Full generator.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition()]
		public ResponsiveSizes ResponsiveSizes
		{
			get
			{
				return GetPropertyValue<ResponsiveSizes>();
			}
			set
			{
				SetPropertyValue(value);
			}
		}
		#endregion

		#region IPropertyEnabledResolver Members
		/// <summary>
		/// Any property name without a case here throws WebPanelDesignerException, so a property
		/// that gains a visible resolver attribute needs a matching case.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case nameof(IncludeGenericFilter):
					return LayoutSupportsGenericFilters();
				case nameof(ResponsiveSizes):
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Full;
				case nameof(GenericFilterConditionAttributes):
				case nameof(GenericFilterInviteMessage):
				case nameof(GenericFilterCondition):
				case nameof(GenericFilterSaveState):
					// The detail properties require both a layout that supports generic filters
					// and IncludeGenericFilter being on. If the layout lacks support, they stay
					// hidden even when the flag is set.
					if (LayoutSupportsGenericFilters())
						return IncludeGenericFilter;
					else
						return false;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		#endregion

		#region IPropertyDefaultValueResolver
		/// <summary>
		/// Returns true with the default in value. The one exception is ResponsiveSizes, which
		/// returns false when the helper yields null. Unknown names throw, and settings are fetched
		/// before the switch even in that case.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			WebPanelDesignerSettings settings;
			value = null;
			settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			switch (propertyName)
			{
				case nameof(DescriptionsLayout):
					value = settings.FilterDescriptionLayout;
					return true;
				case nameof(SummaryGenerator):
					value = settings.DefaultSummaryGenerator;
					return true;
				case nameof(SummaryEmptyStateMessage):
					value = settings.SummaryEmptyStateMessage;
					return true;
				case nameof(IncludeGenericFilter):
					value = settings.IncludeGenericFilter;
					return true;
				case nameof(GenericFilterInviteMessage):
					value = settings.GenericFilterInviteMessage;
					return true;
				case nameof(GenericFilterConditionAttributes):
					value = GetConditionAttributesDefaultValue();
					return true;
				case nameof(GenericFilterCondition):
					value = GetGenericFilterConditionDefaultValue();
					return true;
				case nameof(ResponsiveSizes):
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return value != null;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}
		#endregion

		/// <summary>
		/// Builds the default list of attributes that the generic filter searches. Visible grid
		/// attributes qualify when they are not formulas and are character, varchar, long varchar
		/// or numeric. Visible grid variables that load from an attribute qualify only for the
		/// three text types. Entries are de-duplicated by entity key, so an attribute present both
		/// as a column and as the base of a variable is listed once.
		/// </summary>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
        {
			AttributeReferenceList attRefList = new AttributeReferenceList();
			
			BaseGridNode grid = this.Parent as BaseGridNode;
			if (grid != null)
			{
				var gridAttributesAreNull = grid.GridAttributes.Where(att => att.Visible);
				foreach (var gridAtt in gridAttributesAreNull)
				{
					Jalnora.Genexus.Common.Objects.Attribute att = gridAtt.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					if (att.GetPropertyValue<bool>("idATTISFORMULA")) continue;
					if (att.Type == Jalnora.Genexus.Common.eDBType.CHARACTER || att.Type == Jalnora.Genexus.Common.eDBType.VARCHAR || att.Type == Jalnora.Genexus.Common.eDBType.LONGVARCHAR || att.Type == Jalnora.Genexus.Common.eDBType.NUMERIC)
					{
						// The check is linear over the list being built, so adding n attributes
						// costs on the order of n squared comparisons.
						if (attRefList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
							attRefList.ReferencedAttributes.Add(gridAtt.Attribute);
					}
				}
				// Numeric is not accepted for variables, unlike grid attributes. A variable based
				// on a numeric attribute therefore never reaches the default list.
				var variablesAreNull = grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible);
				foreach (var gridVar in variablesAreNull)
				{
					Jalnora.Genexus.Common.Objects.Attribute att = gridVar.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					if (att.GetPropertyValue<bool>("idATTISFORMULA")) continue;
					if (att.Type == Jalnora.Genexus.Common.eDBType.CHARACTER || att.Type == Jalnora.Genexus.Common.eDBType.VARCHAR || att.Type == Jalnora.Genexus.Common.eDBType.LONGVARCHAR)
					{
						// Here the existing entity keys are compared with the variable's
						// BasedOn.ObjKey, and a new KBObjectReference is built from the resolved
						// attribute.
						if (attRefList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridVar.BasedOn.ObjKey))
							attRefList.ReferencedAttributes.Add(new KBObjectReference(att));
					}
				}
			}
			return attRefList;
		}

		/// <summary>
		/// Turns the condition attributes into a single generic filter condition, or returns null
		/// when the list is empty. With variable V, a string attribute Name plus a numeric Id
		/// produce: Name like "%" + &amp;V + "%" or Id.ToString() like "%" + &amp;V + "%" when not
		/// &amp;V.IsEmpty(). The when clause leaves the filter inactive while the variable is
		/// empty.
		/// </summary>
		private string GetGenericFilterConditionDefaultValue()
		{
			if (GenericFilterConditionAttributes.ReferencedAttributes.Count > 0)
			{
				List<string> conditions = new List<string>();
				KBModel model = (KBModel)this.FormDesignerPart.Model;
				string varName = GetGenericFilterVariableName();
				foreach (var refAtt in GenericFilterConditionAttributes.ReferencedAttributes)
				{
					Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)refAtt.GetKBObject(model);
					// For an enumerated domain, one clause is added per enum value. Each clause
					// matches the attribute to that value and requires strsearch to find the
					// lower-cased variable text inside the value's lower-cased description, so
					// users can search by the description they see.
					if (att.DomainBasedOn != null && att.DomainBasedOn.IsEnumerated)
					{
						foreach (EnumValue value in att.DomainBasedOn.GetPropertyValue<EnumValues>("IDEnumDefinedValues").Values)
							conditions.Add("(" + att.Name + " = " + att.DomainBasedOn.Name + "." + value.Name + " and strsearch(\"" + value.Description.ToLowerInvariant() + "\", &" + varName + ".ToLower()) <> 0)");
						continue;
					}
					else if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
						conditions.Add(att.Name + " like \"%\" + &" + varName + " + \"%\"");
					else
						conditions.Add(att.Name + ".ToString() like \"%\" + &" + varName + " + \"%\"");
				}
				return String.Join(" or ", conditions.ToArray()) + " when not &" + varName + ".IsEmpty()";

			}
			return null;
		}

		#region Getting the HTML form
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		#endregion
		#region IWebFormGenerator
		/// <summary>
		/// The output is an outer section holding a header section with the title text block,
		/// followed by a section holding a one-row FilterContainerTable. The attributes go in the
		/// first cell. The closing cell and row tags after the button branch close whichever cell
		/// is open at that point.
		/// </summary>
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings;
			string generatedEvent = "";

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(String.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(String.Empty, "FilterContainerTable"));
			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");
			if (ShouldGenerateSearchButton())
			{
				generatedEvent = GenerateSearchButtonWebForm(eventName, settings);
				// Right keeps the button in a second cell of the same row. Any other layout closes
				// the first row and puts the button alone in a new row.
				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append("</TD><TD class=\"SearchButtonCell\">");
					sb.Append(generatedEvent);
				}
				else
				{
					sb.Append("</TD></TR>");
					sb.Append("<TR><TD class=\"SearchButtonCell\">");
					sb.Append(generatedEvent);
				}
			}
			sb.Append("</TD></TR>");
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		/// <summary>
		/// The parameters are typed object and cast back to string and WebPanelDesignerSettings.
		/// Callers must therefore pass exactly those types, or the casts throw.
		/// </summary>
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			string result;
			Dictionary<string, object> dicAttributes;
			// Without an image, a plain button labelled settings.Search is produced. With an
			// image, the tooltip is added as alt only when it is non-empty.
			if (((WebPanelDesignerSettings)settings).SearchButtonImage == null)
			{
				result = Jalnora.Genexus.Common.Helpers.WebForm.Button("", ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).Search, (string)eventName);
			}
			else
			{
				dicAttributes = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
					dicAttributes.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
				result = Jalnora.Genexus.Common.Helpers.WebForm.Image("", ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(), (string)eventName, ((WebPanelDesignerSettings)settings).SearchButtonTooltip, dicAttributes);
			}
			return result;
		}


		/// <summary>
		/// The parent is dereferenced without a null check, so this node is expected under a
		/// BaseGridNode.
		/// </summary>
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb;
			sb = new StringBuilder();

			BaseGridNode grid = this.Parent as BaseGridNode;
			// When the grid does not generate its search event, an empty event name is passed, so
			// the button is rendered without an event.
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

		#region Hidden Web Form

		internal string GetHiddenWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			// Only the node's direct children that are variables are included.
			foreach (VariableNode v in ((BaseCollection<BaseDesignerNode>)this.Children).OfType<VariableNode>())
			{
				sb.Append(v.GetHiddenWebForm());
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			return sb.ToString();
		}

		#endregion

		#region Abstract Web Form
		/// <summary>
		/// Builds the same structure as the classic form, but as a responsive table sized by
		/// settings.SearchButtonResponsiveSizes. The attribute cell is sized by this node's
		/// ResponsiveSizes.
		/// </summary>
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb;
			string columnsClassName;
			WebPanelDesignerSettings settings;
			string abstractSearchButton = string.Empty;
			settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
			sb = new StringBuilder();

			sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, this.GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			columnsClassName = this.GetControlNameFromId("FilterContainerTable");
			// The container's control name is recorded in the root form's NonDeletableTables
			// before the attributes are generated inside it.
			webFormNode.NonDeletableTables.Add(columnsClassName);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(columnsClassName, ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(WebLayoutHelper.EndTableCell());
			// The placement rule matches the classic form: Right adds a cell to the current row,
			// and any other value ends the row and starts a new one for the button.
			if (ShouldGenerateSearchButton())
			{
				abstractSearchButton = GenerateSearchButtonAbstractForm(settings);
				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(abstractSearchButton);
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				else
				{
					sb.Append(WebLayoutHelper.EndTableRow());
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(abstractSearchButton);
					sb.Append(WebLayoutHelper.EndTableCell());
				}
			}
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			return sb.ToString();
		}

		/// <summary>
		/// Unlike GetWebForm, this always takes the grid's GridSearch event name without checking
		/// ShouldGenerateGridSearch. The image variant passes the event as an eventGX attribute and
		/// always sets title, while alt is added only for a non-empty tooltip.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string generatedEvent, eventName;
			Dictionary<string, object> dicAttributes;
			eventName = (string)(this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");
			if (settings.SearchButtonImage == null)
			{
				generatedEvent = WebLayoutHelper.Button(this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, eventName);
			}
			else
			{
				dicAttributes = new Dictionary<string, object>();
				dicAttributes.Add("eventGX", eventName);
				dicAttributes.Add("title", settings.SearchButtonTooltip);
				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
					dicAttributes.Add("alt", settings.SearchButtonTooltip);
				generatedEvent = WebLayoutHelper.Image(this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), dicAttributes);
			}
			return generatedEvent;
		}

		#endregion

		#endregion

		#region Methods used by Start Event generators

		/// <summary>
		/// Advanced filter code is appended before any variable code. ".//Variable" matches
		/// Variable nodes at any depth under this node, not only its direct children.
		/// </summary>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			AdvancedFilters afNode;
			afNode = this.GetChildByType<AdvancedFilters>();
			if (afNode != null)
			{
				afNode.AppendBeforeLoadGridStateInitializationCode(sbStart);
			}
			foreach (VariableNode variable in ((IEnumerable<BaseDesignerNode>)this.SelectElements(".//Variable")))
			{
				variable.AppendFilterInitializationCode(sbStart);
			}
		}

		/// <summary>
		/// The previous-value flag is read once from the grid ancestor. For each variable, the
		/// multiple-filters start code is then appended before its optional previous-value
		/// assignment.
		/// </summary>
		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			AdvancedFilters advFiltersNode;
			advFiltersNode = this.GetChildByType<AdvancedFilters>();
			if (advFiltersNode != null)
			{
				advFiltersNode.AppendAfterLoadGridStateInitializationCode(sbStart);
			}

			bool shouldGeneratePreviousValueFilters = this.GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();

			foreach (VariableNode variable in ((IEnumerable<BaseDesignerNode>)this.SelectElements(".//Variable")))
			{
				variable.AppendMultipleFiltersStartCode(sbStart);
				if (shouldGeneratePreviousValueFilters)
				{
					variable.AppendPreviousValueFilterAssignment(sbStart);
				}
			}
		}
        #endregion

        /// <summary>
        /// Returns true if the SearchButton must be generated.
        /// </summary>
        public bool ShouldGenerateSearchButton()
        {
            // The button is omitted only when settings hide it and the root form also has
            // automatic refresh. Hiding it alone still leaves it in place.
            return
                !((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).HideSearchButton
                || !((WebFormNode)this.FormDesignerPart.RootElement).HasAutomaticRefresh();
        }

        /// <summary>
        /// Returns the name of the local generic filter variable.
        /// </summary>
        private string GetGenericFilterVariableName()
        {
            // Returns null when no grid ancestor exists; otherwise it returns the name the grid
            // assigns to its GenericFilter variable id.
            BaseGridNode parent = this.GetParent<BaseGridNode>();

            if (parent == null)
                return null;

            return parent.GetVariableNameFromId("GenericFilter") as string;
        }

        /// <summary>
        /// Returns whether the main layout supports the generic filter.
        /// </summary>
        private bool LayoutSupportsGenericFilters()
        {
            // Both conditions are required: the root form must use the Full generator, and its
            // layout object must report SupportsGenericFilters.
            return
                (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Full &&
                (this.FormDesignerPart.RootElement as WebFormNode).GetLayoutObject().SupportsGenericFilters;
        }

        /// <summary>
        /// Returns whether the generic filter should be included or not. This is a helper method
        /// for code generation purposes.
        /// </summary>
        internal bool ShouldIncludeGenericFilter()
        {
            return IncludeGenericFilter && LayoutSupportsGenericFilters();
        }

        /// <summary>
        /// Defines what kind of filters the main layout needs to draw.
        /// </summary>
        public FilterLayoutEnum GetFiltersLayout()
        {
            // With generic and visible detailed filters the result is Combined. Generic only gives
            // OnlyGeneric, detailed only gives OnlyDetailed, and neither gives NoFilters.
            if (this.ShouldIncludeGenericFilter() && this.HasVisibleDetailedFilters())
                return FilterLayoutEnum.Combined;

            if (this.ShouldIncludeGenericFilter())
                return FilterLayoutEnum.OnlyGeneric;

            if (this.HasVisibleDetailedFilters())
                return FilterLayoutEnum.OnlyDetailed;

            return FilterLayoutEnum.NoFilters;
        }

        /// <summary>
        /// Returns true if the <see cref="FiltersNode"/> contains visible detailed filters.
        /// </summary>
        internal bool HasVisibleDetailedFilters()
        {
            // Looks at Variable nodes at any depth and returns false when there are none.
            return this.SelectElements(".//Variable").Any(v => (v as VariableNode).Visible);
        }

        /// <summary>
        /// Defines the help page ID to be displayed when overriding UI controls.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20000;
        }
    }
}
