/*
 * Models the filter area that sits under a grid node: it holds filter variables as descendant
 * VariableNode nodes and settles the area's designer properties through IsVisibleProperty and
 * GetDefaultValue. Those two methods draw on the web panel designer settings, the general settings
 * and the parent grid's responsive layout object. The area is rendered either as classic table
 * markup (GetWebForm) or as a responsive abstract layout (GetAbstractWebForm), each with an
 * optional search button placed by the SearchButtonLayout setting. For event code and variable
 * definitions, the code walks the descendant variables and adds the string-search collection for
 * the generic filter when that filter is in effect. Most members expect Parent to be a
 * BaseGridNode and FormDesignerPart.RootElement to be a WebFormNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Popups;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Handlers;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.SkippedWhenEmpty, "SearchButtonControl_{InternalName}", true)]
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.SkippedWhenEmpty, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.SkippedWhenEmpty, "FilterContainerTable_{InternalName}", true)]
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	public partial class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty,
					IGetRowsCells, IVariablesGenerator, IVariablesDefinitionGenerator, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.IFiltersComponent
	{
		/// <summary>
		/// Hands off to the two-argument constructor with the parent's FormDesignerPart, so the
		/// parent must be non-null.
		/// </summary>
		public FiltersNode(BaseDesignerNode parent)
			: this(parent, parent.FormDesignerPart)
		{
		}

		/// <summary>
		/// Only Left or Top are offered; when no value is set, GetDefaultValue supplies
		/// FilterDescriptionLayout from the designer settings.
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return this.GetPropertyValue<string>("DescriptionsLayout"); }
			set { this.SetPropertyValue("DescriptionsLayout", value); }
		}

		/// <summary>
		/// A Procedure reference that may be None; GetDefaultValue chooses its default according to
		/// the general FilterSummaryRender setting.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
		public KBObjectReference SummaryGenerator
		{
			get { return this.GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
			set { this.SetPropertyValue("SummaryGenerator", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string SummaryEmptyStateMessage
		{
			get { return this.GetPropertyValue<string>("SummaryEmptyStateMessage"); }
			set { this.SetPropertyValue("SummaryEmptyStateMessage", value); }
		}

		/// <summary>
		/// Shown only when LayoutSupportsCleanFiltersAction is true; being true is required but not
		/// enough for ShouldGenerateCleanFilterAction.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool IncludeCleanFiltersAction
		{
			get { return this.GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
			set { this.SetPropertyValue("IncludeCleanFiltersAction", value); }
		}

		/// <summary>
		/// The raw user switch; code generation reads ShouldIncludeGenericFilter instead, which
		/// also requires layout support.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("")]
		public bool IncludeGenericFilter
		{
			get { return this.GetPropertyValue<bool>("IncludeGenericFilter"); }
			set { this.SetPropertyValue("IncludeGenericFilter", value); }
		}

		/// <summary>
		/// Its default is built by GetConditionAttributesDefaultValue from the parent grid's
		/// eligible columns and variables.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get { return this.GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
			set { this.SetPropertyValue("GenericFilterConditionAttributes", value); }
		}

		/// <summary>
		/// The getter reads through ConditionType.GetConditionTypePropertyValue on the attribute
		/// bag rather than GetPropertyValue; the default is derived from the current
		/// GenericFilterConditionAttributes, so it depends on that list.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
		public ConditionType GenericFilterCondition
		{
			get { return ConditionType.GetConditionTypePropertyValue(this.Attributes, "GenericFilterCondition"); }
			set { this.SetPropertyValue("GenericFilterCondition", value); }
		}

		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public string GenericFilterInviteMessage
		{
			get { return this.GetPropertyValue<string>("GenericFilterInviteMessage"); }
			set { this.SetPropertyValue("GenericFilterInviteMessage", value); }
		}

		/// <summary>
		/// Gets its default from DefaultValue(true), which is why GetDefaultValue has no case for
		/// it.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[DefaultValue(true)]
		public bool GenericFilterSaveState
		{
			get { return this.GetPropertyValue<bool>("GenericFilterSaveState"); }
			set { this.SetPropertyValue("GenericFilterSaveState", value); }
		}

		/// <summary>
		/// Visible only with the Advanced generator; if the helper yields no default sizes,
		/// GetDefaultValue reports no default.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		/// <summary>
		/// Maps each property that has a visible resolver to its rule; any other name throws
		/// WebPanelDesignerException, so every new property marked with a visible resolver needs a
		/// case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case ("IncludeGenericFilter"):
					return LayoutSupportsGenericFilters();
				case ("GenericFilterConditionAttributes"):
				case ("GenericFilterCondition"):
				case ("GenericFilterInviteMessage"):
				case ("GenericFilterSaveState"):
					return ShouldIncludeGenericFilter();
				case ("IncludeCleanFiltersAction"):
					return LayoutSupportsCleanFiltersAction();
				case ("ResponsiveSizes"):
					// Responsive sizes only apply when the root web form uses the Advanced
					// generator.
					return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Advanced;
				default:
					throw new WebPanelDesignerException(
						string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Fills value for each property that has a default resolver. The handled cases return true
		/// even when value ends up null, except ResponsiveSizes, which returns false on null;
		/// unknown names throw.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			// The settings are read once and shared by all the cases below.
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			switch (propertyName)
			{
				case ("ResponsiveSizes"):
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return value != null;
				case ("DescriptionsLayout"):
					value = settings.FilterDescriptionLayout;
					return true;
				case ("SummaryGenerator"):
					// When FilterSummaryRender is anything other than its enum default, the
					// default is the procedure with the fixed qualified name below. If the model
					// lacks that procedure, value stays null but the method still returns true.
					if (SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(this.Model).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != default(FilterSummaryRender_Enum))
					{
						Procedure generatorProc = (Procedure)Procedure.Get(this.Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
						if (generatorProc != null)
							value = new KBObjectReference(generatorProc);
					}
					else
					{
						value = settings.DefaultSummaryGenerator;
					}
					return true;
				case ("SummaryEmptyStateMessage"):
					value = settings.SummaryEmptyStateMessage;
					return true;
				case ("IncludeGenericFilter"):
					value = settings.IncludeGenericFilter;
					return true;
				case ("IncludeCleanFiltersAction"):
					value = SELDAZOGeneralSettings.Instance.GetPropertyValue<bool>("IncludeCleanFiltersAction");
					return true;
				case ("GenericFilterConditionAttributes"):
					value = GetConditionAttributesDefaultValue();
					return true;
				case ("GenericFilterCondition"):
					// The condition is computed for the parent's generic search field variable
					// against the currently resolved condition attributes.
					value = ConditionsHelper.GetDefaultConditionForStringSearch(this.Model, this.Parent.GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes);
					return true;
				case ("GenericFilterInviteMessage"):
					value = settings.GenericFilterInviteMessage;
					return true;
				default:
					throw new WebPanelDesignerException(
						string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// A hidden grid column is never eligible. A visible one is eligible only if its reference
		/// resolves to an Attribute that passes the type check in the other overload.
		/// </summary>
		public static bool AddAttributeToGenericFilter(IGridAttributeNode gridAttributeNode, KBModel model)
		{
			if (gridAttributeNode.Visible)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = gridAttributeNode.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;

				if (att != null && FiltersNode.AddAttributeToGenericFilter(att))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Eligible only for non-formula attributes of type VARCHAR, DATE, DATETIME or LONGVARCHAR.
		/// A formula VARCHAR returns false, and so does a plain numeric attribute.
		/// </summary>
		public static bool AddAttributeToGenericFilter(Jalnora.Genexus.Common.Objects.Attribute att)
		{
			if (!att.GetPropertyValue<bool>("idATTISFORMULA"))
			{
				if (att.Type == eDBType.VARCHAR)
				{
					return true;
				}

				if (att.Type == eDBType.DATE)
				{
					return true;
				}

				if (att.Type == eDBType.DATETIME)
				{
					return true;
				}

				if (att.Type == eDBType.LONGVARCHAR)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Builds the default condition list: first the eligible visible grid attributes, then the
		/// visible grid variables loaded from attributes whose based-on attribute is eligible.
		/// Duplicates are skipped, and the list is empty when the parent is not a BaseGridNode.
		/// </summary>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList attList = new AttributeReferenceList();

			BaseGridNode grid = this.Parent as BaseGridNode;
			if (grid == null)
				return attList;

			foreach (IGridAttributeNode att in grid.GridAttributes.Where(att => AddAttributeToGenericFilter(att, grid.FormDesignerPart.Model)))
			{
				// All over an empty list is true, so the first eligible attribute is always added;
				// after that, an attribute whose EntityKey is already listed is skipped.
				if (attList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != att.Attribute.EntityKey))
				{
					attList.ReferencedAttributes.Add(att.Attribute);
				}
			}

			foreach (IGridVariableNode gridVar in grid.GridVariables.Where((IGridVariableNode v) => { return v.ShouldLoadFromAttribute() && v.Visible; }))
			{
				Jalnora.SELDAZO.Common.Types.BasedOnReference refAtt = gridVar.BasedOn;

				Jalnora.Genexus.Common.Objects.Attribute att = refAtt.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				if (!AddAttributeToGenericFilter(att))
					continue;

				// For variables, the duplicate check compares each listed EntityKey with the
				// based-on reference's ObjKey.
				if (attList.ReferencedAttributes.All(currentAtt => currentAtt.EntityKey != refAtt.ObjKey))
				{
					attList.ReferencedAttributes.Add(new KBObjectReference(att));
				}
			}

			return attList;
		}

		/// <summary>
		/// Row and cell layout is computed entirely by WebFormHelper from this node.
		/// </summary>
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Writes an outer section, a header section with the localized Filters title, then a
		/// container table whose first cell holds the filter attributes. The search button, if any,
		/// goes in a second cell or a new row; either way one cell and row are left open for the
		/// closing markup below.
		/// </summary>
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(WebForm.BeginTable(string.Empty, "FilterContainerTable"));
			sb.Append("<TR><TD>");

			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

			if (ShouldGenerateSearchButton())
			{
				string searchButtonWebComponent = GenerateSearchButtonWebForm(eventName, settings);

				// Right puts the button in a second cell of the same row; any other value closes
				// the row and starts a new one.
				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append("</TD><TD class=\"SearchButtonCell\">");
					sb.Append(searchButtonWebComponent);
				}
				else
				{
					sb.Append("</TD></TR>");
					sb.Append("<TR><TD class=\"SearchButtonCell\">");
					sb.Append(searchButtonWebComponent);
				}
			}

			// Closes whichever cell and row the branches above left open, so the table markup
			// stays balanced.
			sb.Append("</TD></TR>");
			sb.Append(WebForm.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		/// <summary>
		/// Parameters are typed object and cast on each use. An image is used when
		/// SearchButtonImage is set, with alt added only for a non-empty tooltip; otherwise a text
		/// button labelled with the Search setting is produced. An empty eventName gives a control
		/// with an empty event name.
		/// </summary>
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			string searchButtonWebComponent;

			if (((WebPanelDesignerSettings)settings).SearchButtonImage != null)
			{
				Dictionary<string, object> attributes = new Dictionary<string, object>();

				if (!string.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
					attributes.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);

				searchButtonWebComponent = WebForm.Image(string.Empty,
					((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(),
					((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(),
					(string)eventName,
					((WebPanelDesignerSettings)settings).SearchButtonTooltip,
					attributes);
			}
			else
			{
				searchButtonWebComponent = WebForm.Button(string.Empty,
					((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(),
					((WebPanelDesignerSettings)settings).Search,
					(string)eventName);
			}
			return searchButtonWebComponent;
		}


		/// <summary>
		/// The GridSearch event name is passed only when the parent grid asks for grid search;
		/// otherwise an empty event name reaches the search button.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			BaseGridNode parent = this.Parent as BaseGridNode;

			if (parent.ShouldGenerateGridSearch())
				GenerateFiltersWebForm((string)parent.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
			else
				GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);

			return sb.ToString();
		}

		/// <summary>
		/// Wraps the hidden markup of the filter variables in one section; unlike the .//Variable
		/// walks elsewhere in this class, it does not descend below direct children.
		/// </summary>
		internal string GetHiddenWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

			// Only direct children that are VariableNode instances are included; children of any
			// other type are skipped.
			foreach (VariableNode var in this.Children.OfType<VariableNode>())
				sb.Append(var.GetHiddenWebForm());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			return sb.ToString();
		}

		/// <summary>
		/// Responsive counterpart of GetWebForm: an outer responsive table sized by
		/// SearchButtonResponsiveSizes, whose first cell holds a named container table laid out
		/// with this node's ResponsiveSizes, plus the same Right-or-new-row search button
		/// placement.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			WebFormNode rootNode = this.FormDesignerPart.RootElement as WebFormNode;
			StringBuilder sb = new StringBuilder();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, (string)this.GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			string filterContainerTableId = (string)this.GetControlNameFromId("FilterContainerTable");
			// Records the container table name in the root node's NonDeletableTables before the
			// attributes are generated into it.
			rootNode.NonDeletableTables.Add(filterContainerTableId);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(filterContainerTableId, this.ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(WebLayoutHelper.EndTableCell());

			if (ShouldGenerateSearchButton())
			{
				string searchButtonWebComponent = GenerateSearchButtonAbstractForm(settings);
				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(searchButtonWebComponent);
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				else
				{
					sb.Append(WebLayoutHelper.EndTableRow());
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(searchButtonWebComponent);
					sb.Append(WebLayoutHelper.EndTableCell());
				}
			}
			// Closes the row left open by either button branch, or the first row when there is no
			// button, then the table.
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			return sb.ToString();
		}

		/// <summary>
		/// Always wires the parent's GridSearch event, unlike GetWebForm, which checks
		/// ShouldGenerateGridSearch first. An image gets eventGX and title attributes, plus alt
		/// when the tooltip is non-empty; the control name comes from the SearchButtonControl
		/// definition on this class.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string eventName = (string)(this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");
			string searchButtonWebComponent;
			if (settings.SearchButtonImage != null)
			{
				Dictionary<string, object> attributes = new Dictionary<string, object>();
				attributes.Add("eventGX", eventName);
				attributes.Add("title", settings.SearchButtonTooltip);
				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
					attributes.Add("alt", settings.SearchButtonTooltip);

				searchButtonWebComponent = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image((string)this.GetControlNameFromId("SearchButtonControl"),
					settings.SearchButtonClass.ToString(),
					settings.SearchButtonImage.ToString(),
					attributes);
			}
			else
			{
				searchButtonWebComponent = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button((string)this.GetControlNameFromId("SearchButtonControl"),
					settings.SearchButtonClass.ToString(),
					settings.Search,
					eventName);
			}

			return searchButtonWebComponent;
		}

		/// <summary>
		/// Appends each descendant variable's filter initialization code in the order
		/// SelectElements returns them.
		/// </summary>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			foreach (VariableNode var in SelectElements<VariableNode>(".//Variable"))
			{
				var.AppendFilterInitializationCode(sbStart);
			}
		}

		/// <summary>
		/// True when var is one of the descendants matched by .//Variable, not only a direct child.
		/// </summary>
		public bool ContainsFilter(VariableNode var)
		{
			return SelectElements<VariableNode>(".//Variable").Contains(var);
		}

		/// <summary>
		/// The generic filter's previous-value assignment comes first, only when that filter is in
		/// effect and the parent grid generates previous values. Each variable's multiple-filter
		/// start code then precedes its own previous-value assignment.
		/// </summary>
		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			BaseGridNode parent = this.GetParent<BaseGridNode>();

			bool shouldGeneratePrevValues = parent.ShouldGeneratePreviousValueFilters();

			if (this.ShouldIncludeGenericFilter() && shouldGeneratePrevValues)
			{
				parent.AppendPreviousValueGenericFilterAssignment(sbStart);
			}

			foreach (VariableNode var in SelectElements<VariableNode>(".//Variable"))
			{
				var.AppendMultipleFiltersStartCode(sbStart);

				if (shouldGeneratePrevValues)
				{
					var.AppendPreviousValueFilterAssignment(sbStart);
				}
			}
		}

		internal void AppendGridRefreshEventInitializationCode(StringBuilder sb)
		{
			this.AppendStringSearchDomainUpdateCode(sb);
		}

		/// <summary>
		/// Emits the string-search collection setup for the generic search field, then for each
		/// DomainStringSearch variable. It covers the same name and attribute pairs that
		/// GetVariables and GetDynamicVariables declare, so the three must stay in step.
		/// </summary>
		internal void AppendStringSearchDomainUpdateCode(StringBuilder sb)
		{
			if (ShouldIncludeGenericFilter())
			{
				ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, this.Model, this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes);
			}

			foreach (VariableNode var in SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.DomainStringSearch))
			{
				ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, this.Model, var.GetVariableNameFromId("Variable"), var.ConditionAttributes);
			}
		}

		internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
		{
			// For two filters on the column with conditions A and B, this gives "(A) or (B)"; with
			// none, it gives an empty string.
			return string.Join(" or ", GetColumnFiltersForColumn(item).Select((VariableNode var) => "(" + var.GetIsActiveFilterCondition() + ")"));
		}

		internal bool ContainsColumnFilters()
		{
			// Looks only at direct VariableNode children and ignores Visible, so a hidden filter
			// shown in the column header still counts.
			return GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.ColumnHeader);
		}

		/// <summary>
		/// False under the Base generator or when IncludeCleanFiltersAction is off. Next, a layout
		/// with global support returns true. Otherwise the result depends on GetFiltersLayout; for
		/// example, the Detailed layout uses SupportsCleanFiltersActionOnlyDetailed.
		/// </summary>
		internal bool ShouldGenerateCleanFilterAction()
		{
			if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Base)
				return false;

			if (!this.IncludeCleanFiltersAction)
				return false;

			// The layout object is looked up through the cache by the parent grid's responsive
			// layout key.
			LayoutObject layoutObject = (LayoutObject)Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.Model);

			if (layoutObject.SupportsCleanFiltersActionGlobal)
				return true;

			FilterLayoutEnum filtersLayout = this.GetFiltersLayout();

			switch (filtersLayout)
			{
				case FilterLayoutEnum.None:
					return false;

				case FilterLayoutEnum.Combined:
					return layoutObject.SupportsCleanFiltersActionCombined;

				case FilterLayoutEnum.Detailed:
					return layoutObject.SupportsCleanFiltersActionOnlyDetailed;

				case FilterLayoutEnum.Generic:
					return layoutObject.SupportsCleanFiltersActionOnlyGeneric;

				case FilterLayoutEnum.Column:
					return layoutObject.SupportsCleanFiltersActionOnlyOffSection;
			}

			// Reached for any layout value that has no case above.
			return false;
		}

		public bool ShouldGenerateSearchButton()
		{
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			// The button is left out only when the settings hide it and the root form refreshes
			// automatically; if either condition fails, it is generated.
			return (!settings.HideSearchButton || !((WebFormNode)this.FormDesignerPart.RootElement).HasAutomaticRefresh());
		}

		/// <summary>
		/// False under any non-Advanced generator, when no layout object is found, or when the
		/// layout does not declare generic filter support.
		/// </summary>
		private bool LayoutSupportsGenericFilters()
		{
			if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.Advanced)
			{
				return false;
			}

			LayoutObject filtersLayoutObject =
				(LayoutObject)Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(
				this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey,
				this.Model);

			if (filtersLayoutObject != null)
			{
				return filtersLayoutObject.SupportsGenericFilters;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Support here means the layout lists at least one clean action control; this only gates
		/// the property's visibility, while ShouldGenerateCleanFilterAction reads separate
		/// per-layout flags.
		/// </summary>
		public bool LayoutSupportsCleanFiltersAction()
		{
			// Like LayoutSupportsGenericFilters, a missing responsive layout object or cached
			// layout means the clean-filters action is unsupported.
			return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Advanced &&
				(((LayoutObject)Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, this.Model))?.CleanActionControlList.Any() ?? false);
		}

		internal bool ShouldIncludeGenericFilter()
		{
			// The effective generic filter flag: the user setting is ignored when the current
			// layout does not support generic filters.
			return this.IncludeGenericFilter && LayoutSupportsGenericFilters();
		}

		/// <summary>
		/// Generic plus visible detailed filters gives Combined; generic alone gives Generic;
		/// visible detailed alone gives Detailed. With neither, column filters give Column,
		/// otherwise None; column filters are not checked once generic or detailed applies.
		/// </summary>
		public FilterLayoutEnum GetFiltersLayout()
		{
			if (this.ShouldIncludeGenericFilter())
			{
				if (this.HasVisibleDetailedFilters())
				{
					return FilterLayoutEnum.Combined;
				}
				else
				{
					return FilterLayoutEnum.Generic;
				}
			}
			else
			{
				if (this.HasVisibleDetailedFilters())
				{
					return FilterLayoutEnum.Detailed;
				}
				else
				{
					if (this.ContainsColumnFilters())
					{
						return FilterLayoutEnum.Column;
					}
					else
					{
						return FilterLayoutEnum.None;
					}
				}
			}
		}

		internal bool HasVisibleFilterVariables()
		{
			// A variable counts if it is visible or shown in a column header, so a hidden
			// column-header filter still makes this true.
			return this.SelectElements<VariableNode>(".//Variable").Any(v => v.Visible || v.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.ColumnHeader);
		}

		internal bool HasVisibleDetailedFilters()
		{
			// Requires both Visible and the Detailed display setting on some descendant variable.
			return this.SelectElements<VariableNode>(".//Variable").Any(v => v.Visible && v.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Detailed);
		}

		internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
		{
			// Only direct VariableNode children are checked for the given column.
			return this.GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
		}

		Jalnora.Genexus.Common.Objects.Procedure Jalnora.SELDAZO.Common.IFiltersComponent.SummaryGenerator
		{
			// Null when no reference is set or the resolved object is not a Procedure.
			get { return this.SummaryGenerator?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Procedure; }
		}

		string Jalnora.SELDAZO.Common.IFiltersComponent.GenericFilterVariableName
		{
			get { return ((BaseGridNode)this.Parent).GetVariableNameFromId("LanviRaGenericSearchField"); }
		}

		bool Jalnora.SELDAZO.Common.IFiltersComponent.IncludeGenericFilter
		{
			// Reports the effective flag, not the raw IncludeGenericFilter property.
			get { return this.ShouldIncludeGenericFilter(); }
		}

		IEnumerable<Jalnora.SELDAZO.Common.IFilterAttribute> Jalnora.SELDAZO.Common.IFiltersComponent.FilterAttributes
		{
			// All descendant variables except those nested under an AdvancedFilters node, which
			// AdvancedFilterAttributes reports instead.
			get { return GetNodesByType<VariableNode>().Where(f => !f.IsInsideParentType<AdvancedFilters>()); }
		}

		IEnumerable<Jalnora.SELDAZO.Common.IFilterAttribute> Jalnora.SELDAZO.Common.IFiltersComponent.AdvancedFilterAttributes
		{
			// Empty when there is no AdvancedFilters child.
			get { return this.GetChildByType<AdvancedFilters>()?.GetNodesByType<VariableNode>() ?? Enumerable.Empty<VariableNode>(); }
		}

		int Jalnora.SELDAZO.Common.IFiltersComponent.OptionalAdvancedFilterAttributesCount
		{
			// Zero when there is no AdvancedFilters child.
			get { return this.GetChildByType<AdvancedFilters>()?.GetOptionalFilterCount() ?? 0; }
		}

		AttributeReferenceList Jalnora.SELDAZO.Common.IFiltersComponent.GenericFilterConditionAttributes
		{
			get { return this.GenericFilterConditionAttributes; }
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Contributes no form variables through this overload.
			yield break;
		}

		/// <summary>
		/// Lazily yields the generic search field's string-search variables first, then those of
		/// each DomainStringSearch variable; nothing is computed until enumeration.
		/// </summary>
		public IEnumerable<LanviRa.Utils.VariableDefinition> GetVariables()
		{
			if (this.ShouldIncludeGenericFilter())
			{
				foreach (var var in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes))
				{
					yield return var;
				}
			}

			foreach (LanviRa.Utils.VariableDefinition varDefinition in this.SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.DomainStringSearch).SelectMany(v => ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
			{
				yield return varDefinition;
			}
		}

		/// <summary>
		/// Eager variant of GetVariables with the same order, keeping only each variable's name
		/// without the ampersand.
		/// </summary>
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			List<VariableDefAttribute> list = new List<VariableDefAttribute>();

			if (this.ShouldIncludeGenericFilter())
			{
				foreach (var varDefinition in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes))
				{
					list.Add(new VariableDefAttribute(varDefinition.NameNoAmp));
				}
			}

			foreach (LanviRa.Utils.VariableDefinition varDefinition in this.SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.DomainStringSearch).SelectMany(v => ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
			{
				list.Add(new VariableDefAttribute(varDefinition.NameNoAmp));
			}

			return list;
		}

		public override int GetHelpPageId()
		{
			return 20000;
		}

		IEnumerable<Jalnora.SELDAZO.Common.IFilterAttribute> Jalnora.SELDAZO.Common.IFiltersComponent.GetColumnFiltersForColumn(Jalnora.SELDAZO.Common.IStandardGridDataColumn iGridItem)
		{
			// A column that is not an IGridItem reaches GetColumnFiltersForColumn as null.
			return GetColumnFiltersForColumn(iGridItem as IGridItem);
		}

		string Jalnora.SELDAZO.Common.IFiltersComponent.GetContainsActiveFilterConditionForColumn(Jalnora.SELDAZO.Common.IStandardGridDataColumn iGridItem)
		{
			return GetContainsActiveFilterConditionForColumn(iGridItem as IGridItem);
		}
	}
}
