/*
 * FiltersNode is a designer node that sits under a grid and holds filter Variable nodes, an
 * optional generic text filter and the search-button settings for that grid. It works out property
 * defaults and visibility from the designer settings, the general settings and the grid's
 * responsive layout object. From these it writes either classic web form markup or responsive
 * abstract form markup. It also supplies variable definitions for enumerated-domain string
 * searches and appends code to the start and refresh events. Most members read the parent or an
 * ancestor as a BaseGridNode without checking for null, so the node must always be placed under a
 * grid.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;

	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.ComponentModel;
	using System.Windows.Forms;

	using Artech.Architecture.Common.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Artech.Genexus.Common.Helpers;
	using Artech.Udm.Framework;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Objects.Properties;
	using Artech.Common.Properties;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.CustomTypes;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Objects;
	using Artech.Common.Helpers.Types;
	using Artech.Common.Helpers.Structure;
	using Artech.Common.Helpers.Strings;
	using Artech.Common.Helpers.Reflection;
	using Artech.Architecture.Language.Generator;
	using Artech.Genexus.Common.Properties;
	using Artech.Udm.Framework.References;
	using Artech.Udm.Framework.Auxiliary;
	using Jalnora.SELDAZO.Common.Types;
	using Jalnora.SELDAZO.Common.Exceptions;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common.Entities;
	using Jalnora.SELDAZO.Common;
	using LanviRa.Utils;
	using LanviRa.Resources;

	[ControlDefAttribute("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.AlwaysVisible, "SearchButtonControl_{InternalName}", true)]
	[ControlDefAttribute("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.AlwaysVisible, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDefAttribute("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.AlwaysVisible, "FilterContainerTable_{InternalName}", true)]
	[NodeDefinitionAttribute("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
	public partial class FiltersNode : BaseDesignerNode, IDescriptionsLayout,
												IWebFormGenerator,												
												IAbstractWebFormGenerator,
												INodeGetDefaultValue,
												INodeIsVisibleProperty,
												IGetRowsCells,
												IVariablesGenerator,
												IVariablesDefinitionGenerator,
												IDynamicVariablesGenerator,
												IFiltersComponent
	{
		/// <summary>
		/// Takes the designer part from the parent, so the parent must not be null.
		/// </summary>
		public FiltersNode(BaseDesignerNode parent) : this(parent, parent.FormDesignerPart) { }

		#region Properties

		/// <summary>
		/// Only Left or Top are allowed; the default is the designer settings'
		/// FilterDescriptionLayout, returned by GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		/// <summary>
		/// Holds a reference to a Procedure, or none. Its default depends on the general
		/// FilterSummaryRender setting, as resolved in GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		[KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
		public KBObjectReference SummaryGenerator
		{
			get { return GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
			set { SetPropertyValue("SummaryGenerator", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		public string SummaryEmptyStateMessage
		{
			get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); }
			set { SetPropertyValue("SummaryEmptyStateMessage", value); }
		}

		/// <summary>
		/// Shown only when LayoutSupportsCleanFiltersAction is true. The default comes from the
		/// shared general settings instance.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange"),
		BaseDesignerNodeVisibleResolverAttribute("")]
		public bool IncludeCleanFiltersAction
		{
			get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
			set { SetPropertyValue("IncludeCleanFiltersAction", value); }
		}

		#region Generic Filter

		/// <summary>
		/// Shown only when the grid's responsive layout supports generic filters.
		/// ShouldIncludeGenericFilter requires both this flag and that support, so setting the flag
		/// alone has no effect.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Generic Filter")]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		public bool IncludeGenericFilter
		{
			get { return GetPropertyValue<bool>("IncludeGenericFilter"); }
			set { SetPropertyValue("IncludeGenericFilter", value); }
		}

		/// <summary>
		/// The default is built by GetConditionAttributesDefaultValue from the grid's visible text
		/// and datetime columns.
		/// </summary>
		[NodePropertyDefinition(NotNull=false)]
		[Category("Generic Filter")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[BaseDesignerNodeVisibleResolverAttribute("IncludeGenericFilter")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone=true, AllowMissingObject = false)]		
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
			set { SetPropertyValue("GenericFilterConditionAttributes", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolverAttribute(null)]
		[Category("Generic Filter")]
		[BaseDesignerNodeVisibleResolverAttribute("IncludeGenericFilter")]		
		public string GenericFilterInviteMessage
		{
			get { return GetPropertyValue<string>("GenericFilterInviteMessage"); }
			set { SetPropertyValue("GenericFilterInviteMessage", value); }
		}

		/// <summary>
		/// This property has no default resolver, so the DefaultValue of true is its only default.
		/// </summary>
		[NodePropertyDefinition, DefaultValue(true)]
		[Category("Generic Filter")]
		[BaseDesignerNodeVisibleResolverAttribute("IncludeGenericFilter")]		
		public bool GenericFilterSaveState
		{
			get { return GetPropertyValue<bool>("GenericFilterSaveState"); }
			set { SetPropertyValue("GenericFilterSaveState", value); }
		}

		/// <summary>
		/// The getter reads through ConditionType over Attributes rather than GetPropertyValue. Its
		/// default resolver is keyed on GenericFilterConditionAttributes, so the default condition
		/// follows that list.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolverAttribute("GenericFilterConditionAttributes")]
		[Category("Generic Filter")]
		[BaseDesignerNodeVisibleResolverAttribute("IncludeGenericFilter")]
		public ConditionType GenericFilterCondition
		{
			get { return ConditionType.GetConditionTypePropertyValue(Attributes, "GenericFilterCondition"); }
			set { SetPropertyValue("GenericFilterCondition", value); }
		}

		#endregion

		/// <summary>
		/// Visible only when the root form uses the RCG generator; the default comes from
		/// WebFormHelper in GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#endregion		

		#region IPropertiesVisibilityProvider Members

		/// <summary>
		/// Any property name without a case here throws WebPanelDesignerException. A new property
		/// that declares a visible resolver therefore needs a case added here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "GenericFilterCondition":
				case "GenericFilterInviteMessage":
				case "GenericFilterSaveState":
				case "GenericFilterConditionAttributes":
					// All four generic filter settings are hidden together unless the flag is on
					// and the layout supports generic filters.
					return this.ShouldIncludeGenericFilter();
				case "IncludeGenericFilter":
					return LayoutSupportsGenericFilters();
				case "IncludeCleanFiltersAction":
					return LayoutSupportsCleanFiltersAction();
				case "ResponsiveSizes":
					return (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.RCG);
			}
			
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented,
				propertyName, Path));
		}

		#endregion
		#region IPropertiesDefaultValueProvider

		/// <summary>
		/// Returns true with a value for every listed name. The one exception is ResponsiveSizes,
		/// which returns false when the helper gives null, leaving no default. An unlisted name
		/// throws, as in IsVisibleProperty.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			WebPanelDesignerSettings settings;

			switch (propertyName)
			{
				case "DescriptionsLayout":
					settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

					value = settings.FilterDescriptionLayout;
					return true;

				case "SummaryGenerator":
					// A FilterSummaryRender value other than the enum default selects the
					// procedure SELDAZOGetTagCollectionForFilterValues, or null if the model lacks
					// it. Otherwise the designer settings' DefaultSummaryGenerator is used.
					if (SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(Model).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != default(FilterSummaryRender_Enum))
					{
						Procedure defaultSummaryProcedure = Procedure.Get(Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));

						value = defaultSummaryProcedure != null ? new KBObjectReference(defaultSummaryProcedure) : null;
					}
					else
					{
						settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

						value = settings.DefaultSummaryGenerator;
					}
					return true;

				case "SummaryEmptyStateMessage":
					settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

					value = settings.SummaryEmptyStateMessage;
					return true;
				
				case "IncludeGenericFilter":
					settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

					value = settings.IncludeGenericFilter;
					return true;

				case "GenericFilterConditionAttributes":
					value = GetConditionAttributesDefaultValue();
					return true;

				case "GenericFilterCondition":
					// Builds the default condition from the grid's generic search variable name
					// and the current condition attributes, which may themselves still be the
					// default list.
					value = ConditionsHelper.GetDefaultConditionForStringSearch(Model, Parent.GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
					return true;

				case "GenericFilterInviteMessage":
					settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

					value = settings.GenericFilterInviteMessage;
					return true;

				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return value != null;

				case "IncludeCleanFiltersAction":
					// Reads the shared general settings instance, not the per-model lookup used
					// for SummaryGenerator.
					value = SELDAZOGeneralSettings.Instance.GetPropertyValue<bool>("IncludeCleanFiltersAction");
					return true;
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented,
				propertyName, Path));
		}

		#endregion

		#region Ado

		/// <summary>
		/// Hidden grid columns are rejected first. A reference that does not resolve to an
		/// Attribute gives false rather than an error.
		/// </summary>
		public static bool AddAttributeToGenericFilter(IGridAttributeNode gridAttributeNode, KBModel model)
		{
			if (!gridAttributeNode.Visible)
				return false;

			Jalnora.Genexus.Common.Objects.Attribute att = gridAttributeNode.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;

			if (att != null)
				return AddAttributeToGenericFilter(att);

			return false;
		}

		/// <summary>
		/// Formula attributes are excluded. Of the rest, only character, varchar, long varchar and
		/// datetime types qualify, so a numeric attribute returns false.
		/// </summary>
		public static bool AddAttributeToGenericFilter(Jalnora.Genexus.Common.Objects.Attribute att)
		{
			if (att.GetPropertyValue<bool>("idATTISFORMULA"))
				return false;

			return (att.Type == eDBType.CHARACTER || att.Type == eDBType.VARCHAR ||
					att.Type == eDBType.LONGVARCHAR || att.Type == eDBType.DATETIME);
		}

		/// <summary>
		/// Returns an empty list when the parent is not a grid. Otherwise it first adds qualifying
		/// visible grid attributes in grid order, then attributes behind visible variables that
		/// load from an attribute. Each addition is skipped if an entry with the same key is
		/// already present. For example, a CustomerName column followed by a variable based on
		/// CustomerName adds that attribute once.
		/// </summary>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList atts = new AttributeReferenceList();
				
			if (Parent is BaseGridNode)
			{
				BaseGridNode grid = Parent as BaseGridNode;

				using (IEnumerator<IGridAttributeNode> gridAttributeNodeEnumerator = grid.GridAttributes.Where(att => AddAttributeToGenericFilter(att, grid.FormDesignerPart.Model)).GetEnumerator())
				{
					while (gridAttributeNodeEnumerator.MoveNext())
					{
						IGridAttributeNode gridAtt = gridAttributeNodeEnumerator.Current;
						// This check drops a grid attribute whose EntityKey is already listed, so
						// repeated columns add a single reference.
						if (atts.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
							atts.ReferencedAttributes.Add(gridAtt.Attribute);
					}
				}

				using (IEnumerator<IGridVariableNode> gridVariableNodeEnumerator = grid.GridVariables
					.Where(v => v.ShouldLoadFromAttribute() && v.Visible)
					.GetEnumerator())
				{
					while(gridVariableNodeEnumerator.MoveNext())
					{
						// The variable's BasedOn is resolved in the model. Variables not based on
						// an Attribute give null here and are skipped.
						Jalnora.Genexus.Common.Objects.Attribute var = gridVariableNodeEnumerator.Current.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

						if (var != null && AddAttributeToGenericFilter(var))
							if (atts.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridVariableNodeEnumerator.Current.BasedOn.ObjKey))
								atts.ReferencedAttributes.Add(new Jalnora.Architecture.Common.Objects.KBObjectReference(var));
					}
				}
			}

			return atts;
		}
		#endregion
		
		#region IVariablesGenerator Members

		/// <summary>
		/// Yields no form variables through this interface; the generated filter variables come
		/// from the parameterless GetVariables.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			return Enumerable.Empty<FormVariable>();
		}

		#endregion

		#region IVariablesDefinitionGenerator Members

		/// <summary>
		/// A lazy iterator. It yields the generic filter's search variables first when the generic
		/// filter is in effect, then those of each Variable node of type EnumDomainStringSearch. It
		/// reads the grid through GetParent, so it must run while the node is attached.
		/// </summary>
		public IEnumerable<VariableDefinition> GetVariables()
		{
			if (ShouldIncludeGenericFilter())
			{
				foreach (VariableDefinition var in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes))
					yield return var;
			}

			// The .//Variable path is used here and in the other filter-wide members, while some
			// members use GetChildrenByType. Which one a member uses decides whether Variable
			// nodes nested deeper, such as under AdvancedFilters, take part.
			foreach (VariableDefinition v in SelectElements<VariableNode>(".//Variable").Where(node => node.Type == FilterType.EnumDomainStringSearch).SelectMany(node => ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, node.GetVariableNameFromId("Variable"), node.ConditionAttributes)))
				yield return v;
		}

		#endregion

		#region IDynamicVariablesGenerator Members

		/// <summary>
		/// Mirrors GetVariables but collects only the names without the ampersand into a list. Both
		/// must keep the same selection rules so the dynamic names match the definitions.
		/// </summary>
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			List<VariableDefAttribute> ret = new List<VariableDefAttribute>();

			if (ShouldIncludeGenericFilter())
			{
				foreach (VariableDefinition var in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes))
					ret.Add(new VariableDefAttribute(var.NameNoAmp));
			}


			foreach (VariableDefinition v in SelectElements<VariableNode>(".//Variable").Where(node => node.Type == FilterType.EnumDomainStringSearch).SelectMany(node => ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, node.GetVariableNameFromId("Variable"), node.ConditionAttributes)))
				ret.Add(new VariableDefAttribute(v.NameNoAmp));

			return ret;
		}

		#endregion

		#region Generated Code

		/// <summary>
		/// Wraps the hidden markup of each direct Variable child in one section. Nested Variable
		/// nodes are not visited here.
		/// </summary>
		internal string GetHiddenWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

			foreach (VariableNode node in this.GetChildrenByType<VariableNode>())
			{
				sb.Append(node.GetHiddenWebForm());
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 20000;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Builds the classic markup: an outer section, a header section holding the filter title,
		/// then a table with one row. Attributes go in the first cell. With layout Right the button
		/// gets a second cell, giving &lt;TR&gt;&lt;TD&gt;attrs&lt;/TD&gt;&lt;TD
		/// class="SearchButtonCell"&gt;button&lt;/TD&gt;&lt;/TR&gt;. Otherwise it opens a new row.
		/// The closing &lt;/TD&gt;&lt;/TR&gt; ends whichever row is open, including the single row
		/// when there is no button.
		/// </summary>
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

			WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable("", "FilterContainerTable"));		

			sb.Append("<TR><TD>");

			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");
			
			if (this.ShouldGenerateSearchButton())
			{
				String generateSearchButton = GenerateSearchButtonWebForm(eventName, settings);

				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append("</TD><TD class=\"SearchButtonCell\">");
					sb.Append(generateSearchButton);
				}
				else
				{
					sb.Append("</TD></TR>");
					sb.Append("<TR><TD class=\"SearchButtonCell\">");
					sb.Append(generateSearchButton);
				}
			}

			sb.Append("</TD></TR>");
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		/// <summary>
		/// Uses an image when SearchButtonImage is set, adding alt only for a non-empty tooltip.
		/// Otherwise it uses a text button labelled with the settings' Search text. An empty
		/// eventName comes through when the grid has no search event.
		/// </summary>
		private static String GenerateSearchButtonWebForm(string eventName, WebPanelDesignerSettings settings)
		{
			String generateSearchButton;

			if (settings.SearchButtonImage != null)
			{
				Dictionary<string, object> dicAttributes = new Dictionary<string, object>();

				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
					dicAttributes.Add("alt", settings.SearchButtonTooltip);

				generateSearchButton = Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Empty,
					settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(),
					eventName, settings.SearchButtonTooltip, dicAttributes);
			}
			else
				generateSearchButton = Jalnora.Genexus.Common.Helpers.WebForm.Button(String.Empty, settings.SearchButtonClass.ToString(), settings.Search, eventName);

			return generateSearchButton;
		}

		/// <summary>
		/// Passes the grid's GridSearch event only when the grid generates a grid search, and an
		/// empty event name otherwise. The parent must be a BaseGridNode, because the as-cast
		/// result is used without a null check.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			BaseGridNode searchButtonNode = this.Parent as BaseGridNode;
			if (searchButtonNode.ShouldGenerateGridSearch())
				GenerateFiltersWebForm(searchButtonNode.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
			else
				GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);

			return sb.ToString();
		}

		#endregion

		#region IAbstractWebFormGenerator Members

		/// <summary>
		/// The responsive counterpart of GetWebForm, without the outer sections and title header.
		/// The outer table is sized by the settings' SearchButtonResponsiveSizes, while the
		/// attributes inside use this node's own ResponsiveSizes. The button placement follows the
		/// same Right-or-new-row rule as the classic form.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{			
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			WebFormNode node = this.FormDesignerPart.RootElement as WebFormNode;
			StringBuilder sb = new StringBuilder();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, (String)GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			string filterContainerTable = (String)GetControlNameFromId("FilterContainerTable");
			// Adds the filter table's control name to the root node's NonDeletableTables on every
			// call.
			node.NonDeletableTables.Add(filterContainerTable);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(filterContainerTable, this.ResponsiveSizes, this, ref sb, webFormPart);
		
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

			if (this.ShouldGenerateSearchButton())
			{
				String generateSearchButton = GenerateSearchButtonAbstractForm(settings);

				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
					sb.Append(generateSearchButton);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				}
				else
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
					sb.Append(generateSearchButton);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				}
			}

			// Closes whichever row is still open, the first row or the button row.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());

			return sb.ToString();

		}

		/// <summary>
		/// Always binds the GridSearch event, unlike the classic form, which checks
		/// ShouldGenerateGridSearch first. For an image, the event goes in the eventGX attribute
		/// and title is always added, while alt is added only for a non-empty tooltip.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			String generateSearchButton;
			String searchEventName = (this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");
			String searchButtonControl = (String)GetControlNameFromId("SearchButtonControl");

			if (settings.SearchButtonImage != null)
			{
				Dictionary<string, object> dicAttributes;
				dicAttributes = new Dictionary<string, object>();

				dicAttributes.Add("eventGX", searchEventName);
				dicAttributes.Add("title", settings.SearchButtonTooltip);

				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
					dicAttributes.Add("alt", settings.SearchButtonTooltip);

				generateSearchButton = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(searchButtonControl,
					settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), dicAttributes);
			}
			else
				generateSearchButton = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(searchButtonControl, settings.SearchButtonClass.ToString(), settings.Search, searchEventName);


			return generateSearchButton;
		}

		#endregion

		#region Util functions

		/// <summary>
		/// Appends each Variable node's filter initialization code in the order SelectElements
		/// returns them. Where this code goes in the start event is decided by the caller.
		/// </summary>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			foreach (VariableNode node in this.SelectElements<VariableNode>(".//Variable"))
			{
				node.AppendFilterInitializationCode(sbStart);
			}
		}

		public bool ContainsFilter(VariableNode var)
		{
			return SelectElements<VariableNode>(".//Variable").Contains(var);
		}

		/// <summary>
		/// The generic filter's previous-value assignment is appended only when the generic filter
		/// is in effect and the grid generates previous-value filters. After that, each Variable
		/// node appends its multiple-filter start code, then its own previous-value assignment when
		/// enabled, one node at a time.
		/// </summary>
		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			BaseGridNode grid = this.GetParent<BaseGridNode>();

			bool generatePreviousValueFilters = grid.ShouldGeneratePreviousValueFilters();

			if (this.ShouldIncludeGenericFilter() && generatePreviousValueFilters)
				grid.AppendPreviousValueGenericFilterAssignment(sbStart);

			foreach (VariableNode node in this.SelectElements<VariableNode>(".//Variable"))
			{
				node.AppendMultipleFiltersStartCode(sbStart);

				if (generatePreviousValueFilters)
					node.AppendPreviousValueFilterAssignment(sbStart);
			}
		}

		internal void AppendGridRefreshEventInitializationCode(StringBuilder sb)
		{
			AppendStringSearchDomainUpdateCode(sb);
		}

		/// <summary>
		/// Generic filter collection code is written only when the generic filter is in effect.
		/// Then each EnumDomainStringSearch variable gets its own collection initialization, in the
		/// same order GetVariables uses.
		/// </summary>
		internal void AppendStringSearchDomainUpdateCode(StringBuilder sb)
		{
			if (IncludeGenericFilter && ShouldIncludeGenericFilter())
			{
				ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, this.Model, this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
			}

			foreach (VariableNode v in SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.EnumDomainStringSearch))
			{
				ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, this.Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes);
			}
		}

		/// <summary>
		/// Puts each column filter's active condition in brackets and joins them with or. For
		/// example, filters with conditions A and B give "(A) or (B)". A column with no filters
		/// gives an empty string.
		/// </summary>
		internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
		{
			return string.Join(" or ", GetColumnFiltersForColumn(item).Select(var => "(" + var.GetIsActiveFilterCondition() + ")"));
		}

		/// <summary>
		/// Only direct Variable children are checked here, not nested ones.
		/// </summary>
		internal bool ContainsColumnFilters()
		{
			return GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
		}

		/// <summary>
		/// Classic forms and a cleared IncludeCleanFiltersAction always give false. A layout with
		/// global support gives true. Otherwise the answer depends on the current filter layout;
		/// for example, a generic filter with no visible detailed filters is OnlyGeneric and uses
		/// SupportsCleanFiltersActionOnlyGeneric. Any other layout value falls through to false.
		/// </summary>
		internal bool ShouldGenerateCleanFilterAction()
		{
			if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Classic)
				return false;

			if (!this.IncludeCleanFiltersAction)
				return false;

			// Here the grid's ResponsiveLayoutObject and the cached layout are used without null
			// checks, so both must be present once this line is reached.
			LayoutObject layout = LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.Model);

			if (layout.SupportsCleanFiltersActionGlobal)
				return true;

			switch (this.GetFiltersLayout())
			{
				case FilterLayoutEnum.NoFilters:
					return false;
				case FilterLayoutEnum.Combined:
					return layout.SupportsCleanFiltersActionCombined;
				case FilterLayoutEnum.OnlyDetailed:
					return layout.SupportsCleanFiltersActionOnlyDetailed;
				case FilterLayoutEnum.OnlyGeneric:
					return layout.SupportsCleanFiltersActionOnlyGeneric;
				case FilterLayoutEnum.OnColumn:
					return layout.SupportsCleanFiltersActionOnlyOffSection;
			}

			return false;
		}


		/// <summary>
		/// Returns false only when HideSearchButton is set and the form also refreshes
		/// automatically. With HideSearchButton on but no automatic refresh, the button is still
		/// generated.
		/// </summary>
		public bool ShouldGenerateSearchButton()
		{
			return !this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().HideSearchButton
				|| !((this.FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh());
		}


		/// <summary>
		/// Returns false for non-RCG forms, for a grid with no layout reference, and for a layout
		/// the cache cannot find.
		/// </summary>
		private bool LayoutSupportsGenericFilters()
		{
			if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.RCG)
				return false;

			KBObjectReference layoutReference = this.GetParent<BaseGridNode>().ResponsiveLayoutObject;

			LayoutObject layout = LayoutObjectCache.GetLayoutObject(layoutReference?.EntityKey, this.Model);

			if (layout == null)
				return false;

			return layout.SupportsGenericFilters;
		}

		/// <summary>
		/// Requires RCG and at least one control in the layout's CleanActionControlList. Unlike
		/// LayoutSupportsGenericFilters, it does not guard against a missing layout.
		/// </summary>
		public bool LayoutSupportsCleanFiltersAction()
		{
			return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.RCG &&
				    LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.Model).CleanActionControlList.Any();
		}

		internal bool ShouldIncludeGenericFilter()
		{
			return (this.IncludeGenericFilter && this.LayoutSupportsGenericFilters());
		}

		/// <summary>
		/// Generic filter in effect: Combined if visible detailed filters exist, otherwise
		/// OnlyGeneric. Without it: OnlyDetailed if visible detailed filters exist, then OnColumn
		/// if any direct child shows in a column, and NoFilters otherwise.
		/// </summary>
		public FilterLayoutEnum GetFiltersLayout()
		{
			if (ShouldIncludeGenericFilter())
				return HasVisibleDetailedFilters() ? FilterLayoutEnum.Combined : FilterLayoutEnum.OnlyGeneric;

			return HasVisibleDetailedFilters() ? FilterLayoutEnum.OnlyDetailed : (ContainsColumnFilters() ? FilterLayoutEnum.OnColumn : FilterLayoutEnum.NoFilters);
		}

		/// <summary>
		/// A filter counts if it is visible or shown in a column, so hidden column filters still
		/// count.
		/// </summary>
		internal bool HasVisibleFilterVariables()
		{
			return SelectElements<VariableNode>(".//Variable").Any(
									v => v.Visible				||
									v.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
		}

		/// <summary>
		/// Counts only filters that are both visible and shown in the detail area.
		/// </summary>
		internal bool HasVisibleDetailedFilters()
		{
			return SelectElements<VariableNode>(".//Variable").Any(
									v => v.Visible &&
									v.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Detail);
		}

		/// <summary>
		/// Searches direct Variable children only, the same scope as ContainsColumnFilters.
		/// </summary>
		internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
		{
			return this.GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
		}

		#endregion

		#region IFilterCollection Members

		/// <summary>
		/// Gives null when no summary generator is set or the reference does not resolve to a
		/// Procedure.
		/// </summary>
		Jalnora.Genexus.Common.Objects.Procedure IFiltersComponent.SummaryGenerator
		{
			get
			{
				return SummaryGenerator?.GetKBObject( this.Model ) as Jalnora.Genexus.Common.Objects.Procedure;
			}
		}

		string IFiltersComponent.GenericFilterVariableName
		{
			// The cast throws InvalidCastException if the parent is not a BaseGridNode.
			get { return ((BaseGridNode)this.Parent).GetVariableNameFromId("LanviRaGenericSearchField"); }
		}

		bool IFiltersComponent.IncludeGenericFilter
		{
			// Reports whether the generic filter is in effect, which needs layout support as well
			// as the raw property.
			get { return this.ShouldIncludeGenericFilter(); }
		}

		IEnumerable<IFilterAttribute> IFiltersComponent.FilterAttributes
		{
			// Leaves out Variable nodes inside AdvancedFilters; those are exposed separately by
			// AdvancedFilterAttributes.
			get { return this.GetNodesByType<VariableNode>().Where(f => !f.IsInsideParentType<AdvancedFilters>()); }
		}

		IEnumerable<IFilterAttribute> IFiltersComponent.AdvancedFilterAttributes
		{
			// Gives an empty sequence when there is no AdvancedFilters child.
			get { return GetChildByType<AdvancedFilters>()?.GetNodesByType<VariableNode>() ?? Enumerable.Empty<VariableNode>(); }
		}

		int IFiltersComponent.OptionalAdvancedFilterAttributesCount
		{
			// Gives 0 when there is no AdvancedFilters child.
			get { return GetChildByType<AdvancedFilters>()?.GetOptionalFilterCount() ?? 0; }
		}

		AttributeReferenceList IFiltersComponent.GenericFilterConditionAttributes
		{
			get { return GenericFilterConditionAttributes; }
		}

		IEnumerable<IFilterAttribute> IFiltersComponent.GetColumnFiltersForColumn(IStandardGridDataColumn iGridItem)
		{
			// A column that does not implement IGridItem is passed on as null.
			return this.GetColumnFiltersForColumn(iGridItem as IGridItem);
		}

		string IFiltersComponent.GetContainsActiveFilterConditionForColumn(IStandardGridDataColumn iGridItem)
		{
			return this.GetContainsActiveFilterConditionForColumn(iGridItem as IGridItem);
		}
		#endregion
	}
}
