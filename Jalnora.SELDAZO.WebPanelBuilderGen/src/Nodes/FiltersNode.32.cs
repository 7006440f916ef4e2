/*
 * Models the filter area of a grid in the web panel designer and turns it into form markup and
 * event code. Its stored properties get defaults from GetDefaultValue, which reads the designer
 * settings, the general settings and the parent grid. Their visibility comes from
 * IsVisibleProperty, which depends on the root WebFormNode's generator and on the parent grid's
 * responsive layout object. GetWebForm builds the classic HTML table and GetAbstractWebForm the
 * responsive layout; both put the filter attributes in a first cell and can add a search button to
 * the right of them or in a new row. Other methods walk the descendant Variable nodes to add Start
 * event code and to decide the filters layout and the clean filters action. Parent and root are
 * cast to BaseGridNode and WebFormNode.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Properties;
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
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The control ids declared here are the ones later passed to GetControlNameFromId when the
	/// responsive form is built, and each control name is formed from this node's internal name.
	/// </summary>
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible=false)]
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDef("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "SearchButtonControl_{InternalName}", true)]
	[ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "FilterContainerTable_{InternalName}", true)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		/// <summary>
		/// Only Left or Top may be chosen; the default comes from the designer settings'
		/// FilterDescriptionLayout in GetDefaultValue.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(Values = "{Left;Top}")]
		public string DescriptionsLayout
		{
			get { return this.GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		/// <summary>
		/// May reference no procedure at all; the default depends on the general
		/// FilterSummaryRender setting, as resolved in GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference SummaryGenerator
		{
			get { return this.GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
			set { SetPropertyValue("SummaryGenerator", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string SummaryEmptyStateMessage
		{
			get { return this.GetPropertyValue<string>("SummaryEmptyStateMessage"); }
			set { SetPropertyValue("SummaryEmptyStateMessage", value); }
		}

		/// <summary>
		/// Shown only when the grid's layout supports generic filters. The four generic filter
		/// properties below are shown only when this flag is set and that support exists.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		[Category("Generic Filter")]
		public bool IncludeGenericFilter
		{
			get { return this.GetPropertyValue<bool>("IncludeGenericFilter"); }
			set { SetPropertyValue("IncludeGenericFilter", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		public bool IncludeCleanFiltersAction
		{
			get { return this.GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
			set { SetPropertyValue("IncludeCleanFiltersAction", value); }
		}

		/// <summary>
		/// The default condition is built from the grid's generic search variable and the current
		/// GenericFilterConditionAttributes value.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[Category("Generic Filter")]
		public ConditionType GenericFilterCondition
		{
			get { return this.GetPropertyValue<ConditionType>("GenericFilterCondition"); }
			set { SetPropertyValue("GenericFilterCondition", value); }
		}

		/// <summary>
		/// By default this holds the qualifying attributes of the parent grid, gathered by
		/// GetConditionAttributesDefaultValue.
		/// </summary>
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = true, AllowMissingObject = false)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[Category("Generic Filter")]
		[NodePropertyDefinition(NotNull=false)]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get { return this.GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
			set { SetPropertyValue("GenericFilterConditionAttributes", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[Category("Generic Filter")]
		public string GenericFilterInviteMessage
		{
			get { return this.GetPropertyValue<string>("GenericFilterInviteMessage"); }
			set { SetPropertyValue("GenericFilterInviteMessage", value); }
		}

		/// <summary>
		/// Its default comes from the DefaultValue attribute rather than from GetDefaultValue,
		/// which has no case for this property.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[Category("Generic Filter")]
		public bool GenericFilterSaveState
		{
			get { return this.GetPropertyValue<bool>("GenericFilterSaveState"); }
			set { SetPropertyValue("GenericFilterSaveState", value); }
		}

		/// <summary>
		/// Shown only for forms built by the SELDAZO generator; GetAbstractWebForm uses these sizes
		/// to lay out the filter attributes.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		/// <summary>
		/// Each property carrying a named visibility resolver needs a case here; any name not
		/// listed throws a WebPanelDesignerException that quotes the property and the node path.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "IncludeGenericFilter":
					return LayoutSupportsGenericFilters();

				case "GenericFilterConditionAttributes":
				case "GenericFilterCondition":
				case "GenericFilterInviteMessage":
				case "GenericFilterSaveState":
					return ShouldIncludeGenericFilter();

				case "IncludeCleanFiltersAction":
					return LayoutSupportsCleanFiltersAction();

				case "ResponsiveSizes":
					{
						// The responsive sizes apply only to forms built by the SELDAZO
						// generator.
						WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;
						return webForm.WebFormGenerator == WebFormGenerators_Enum.SELDAZO;
					}

				default:
					throw new Exception.WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented,
						propertyName, this.Path));
			}
		}

		/// <summary>
		/// The return value tells whether a default was produced. Most cases return true even if
		/// value ends up null, for example when the summary procedure is missing. Only
		/// ResponsiveSizes breaks out and reports value != null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			switch (propertyName)
			{
				case "SummaryGenerator":
					{
						value = null;
						// Any render mode other than Text uses the procedure named
						// SELDAZOGetTagCollectionForFilterValues when it exists in the model, and
						// null otherwise. Text mode takes the designer settings'
						// DefaultSummaryGenerator.
						if (SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(this.Model).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != FilterSummaryRender_Enum.Text)
						{
							var proc = Procedure.Get(this.Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
							if (proc != null)
							{
								value = new KBObjectReference(proc);
							}
						}
						else
						{
							value = settings.DefaultSummaryGenerator;
						}
						return true;
					}
				case "SummaryEmptyStateMessage":
					{
						value = settings.SummaryEmptyStateMessage;
						return true;
					}
				case "IncludeGenericFilter":
					{
						value = settings.IncludeGenericFilter;
						return true;
					}

				case "GenericFilterInviteMessage":
					{
						value = settings.GenericFilterInviteMessage;
						return true;
					}

				case "IncludeCleanFiltersAction":
					{
						// Unlike the other cases, this is read from the shared general settings
						// instance, not from this form's designer settings.
						value = SELDAZOGeneralSettings.Instance.GetPropertyValue<bool>("IncludeCleanFiltersAction");
						return true;
					}
				case "DescriptionsLayout":
					{
						value = settings.FilterDescriptionLayout;
						return true;
					}

				case "GenericFilterConditionAttributes":
					{
						value = this.GetConditionAttributesDefaultValue();
						return true;
					}

				case "GenericFilterCondition":
					{
						// The search variable's name is resolved on the parent node from the id
						// LanviRaGenericSearchField, and the condition covers the attributes
						// currently selected for the generic filter.
						value = ConditionsHelper.GetDefaultConditionForStringSearch(Model,
							(this.Parent as BaseDesignerNode).GetVariableNameFromId("LanviRaGenericSearchField"),
							this.GenericFilterConditionAttributes);
						return true;
					}
				case "ResponsiveSizes":
					{
						value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
						// Break instead of return, so the method returns true only if the helper
						// produced a non-null value.
						break;
					}
				default:
					{
						throw new Exception.WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented,
							propertyName, this.Path));
					}
			}
			return value != null;
		}

		/// <summary>
		/// Returns whether the attribute referenced by the given visible grid node can be part of the generic filter
		/// </summary>
		/// <param name="gridAttributeNode"></param>
		/// <param name="model"></param>
		/// <returns>Returns false if the attribute can not be part of the generic filter.</returns>
		public static bool AddAttributeToGenericFilter(IGridAttributeNode gridAttributeNode, KBModel model)
		{
			if (gridAttributeNode.Visible)
			{
				Attribute att = gridAttributeNode.Attribute.GetKBObject(model) as Attribute;
				if (att != null)
				{
					return AddAttributeToGenericFilter(att);
				}
			}
			return false;
		}

		/// <summary>
		/// Returns whether the attribute can be part of the generic filter.
		/// Formulas are excluded and only numeric and character based types are accepted.
		/// </summary>
		/// <param name="att"></param>
		/// <returns></returns>
		public static bool AddAttributeToGenericFilter(Attribute att)
		{
			if (att.GetPropertyValue<bool>("idATTISFORMULA"))
				return false;

			return att.Type == eDBType.CHARACTER || att.Type == eDBType.VARCHAR || att.Type == eDBType.LONGVARCHAR || att.Type == eDBType.NUMERIC;
		}

		/// <summary>
		/// Returns the attributes selection in the grid
		/// </summary>
		/// <returns></returns>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList atts = new AttributeReferenceList();

			BaseGridNode grid = this.Parent as BaseGridNode;

			if (grid != null)
			{
				var gridAttributes = grid.GridAttributes.Where(gridAttribute => AddAttributeToGenericFilter(gridAttribute, grid.FormDesignerPart.Model));

				foreach (IGridAttributeNode gridAtt in gridAttributes)
				{
					if (atts.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
					{
						atts.ReferencedAttributes.Add(gridAtt.Attribute);
					}
				}

				// Only variables that are visible and load their value from an attribute are
				// considered; their BasedOn reference is resolved to the Attribute that gets
				// added.
				var gridVars = grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible);

				foreach (IGridVariableNode var in gridVars)
				{
					Attribute att = var.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Attribute;
					if (AddAttributeToGenericFilter(att) && atts.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
					{
						atts.ReferencedAttributes.Add(new KBObjectReference(att));
					}
				}
			}

			return atts;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Emits an outer section, a header section titled with settings.Filters, then a section
		/// holding the FilterContainerTable. The attributes fill the first cell of its first row.
		/// </summary>
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "FilterContainerTable"));
			sb.Append("<TR><TD>");

			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

			string searchButton = string.Empty;
			// Right layout opens a second cell in the same row; any other layout closes the row
			// and puts the button in a new row. The closing tags after this block close whichever
			// cell is then open.
			if (ShouldGenerateSearchButton())
			{
				searchButton = GenerateSearchButtonWebForm(eventName, settings);
				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append("</TD><TD class=\"SearchButtonCell\">");
					sb.Append(searchButton);
				}
				else
				{
					sb.Append("</TD></TR>");
					sb.Append("<TR><TD class=\"SearchButtonCell\">");
					sb.Append(searchButton);
				}
			}
			sb.Append("</TD></TR>");
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			// Two section ends close, in order, the section opened for the table and the outer
			// section opened first.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		/// <summary>
		/// The arguments are cast back to WebPanelDesignerSettings and string, so callers must pass
		/// exactly those types. With no image, a text button is emitted; otherwise an image carries
		/// the tooltip as alt only when the tooltip is non-empty.
		/// </summary>
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			string result = "";
			if (((WebPanelDesignerSettings)settings).SearchButtonImage == null)
			{
				result = Jalnora.Genexus.Common.Helpers.WebForm.Button(string.Empty, ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).Search, (string)eventName);
			}
			else
			{
				var imgProperties = new System.Collections.Generic.Dictionary<string, object>();
				if (!string.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
				{
					imgProperties.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
				}
				result = Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Empty, ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(), (string)eventName, (string)((WebPanelDesignerSettings)settings).SearchButtonTooltip, imgProperties);
			}
			return result;
		}

		/// <summary>
		/// When the grid does not generate a search event, the button is bound to an empty event
		/// name; otherwise it is bound to the grid's GridSearch event.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			BaseGridNode baseGrid = this.Parent as BaseGridNode;
			if (!baseGrid.ShouldGenerateGridSearch())
			{
				GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
				return sb.ToString();
			}
			GenerateFiltersWebForm(baseGrid.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
			return sb.ToString();
		}

		/// <summary>
		/// Every direct child is cast to VariableNode, so a child of any other type throws
		/// InvalidCastException.
		/// </summary>
		internal string GetHiddenWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			foreach (BaseDesignerNode child in this.Children)
			{
				VariableNode varNode = (VariableNode)child;
				sb.Append(varNode.GetHiddenWebForm());
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			return sb.ToString();
		}

		/// <summary>
		/// The responsive table is sized with settings.SearchButtonResponsiveSizes. Its first cell
		/// is a named container, listed in the root form's NonDeletableTables, that holds the
		/// attributes laid out with this node's ResponsiveSizes. Unlike the classic form, no title
		/// header is emitted.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			string searchButton = string.Empty;
			WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;
			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, this.GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));

			sb.Append(WebLayoutHelper.BeginTableRow());

			sb.Append(WebLayoutHelper.BeginTableCell());
			string cellContainer = this.GetControlNameFromId("FilterContainerTable");
			webForm.NonDeletableTables.Add(cellContainer);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(cellContainer, this.ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(WebLayoutHelper.EndTableCell());

			// Same placement rule as the classic form: Right adds a cell to the current row;
			// otherwise the row is ended and a new row holds the button cell.
			if (ShouldGenerateSearchButton())
			{
				searchButton = GenerateSearchButtonAbstractForm(settings);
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

		/// <summary>
		/// Always bound to the grid's GridSearch event, even when the classic path would use an
		/// empty name. The image variant carries the event in an eventGX property. It always adds a
		/// title, even when the tooltip is empty, but adds alt only for a non-empty tooltip.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string searchButton;
			string eventName = (this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");

			if (settings.SearchButtonImage == null)
			{
				searchButton = WebLayoutHelper.Button(this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, eventName);
			}
			else
			{
				var imgProperties = new System.Collections.Generic.Dictionary<string, object>
					{
						{ "eventGX", eventName }
					};
				imgProperties.Add("title", settings.SearchButtonTooltip);
				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
				{
					imgProperties.Add("alt", settings.SearchButtonTooltip);
				}
				searchButton = WebLayoutHelper.Image(this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), imgProperties);
			}
			return searchButton;
		}

		/// <summary>
		/// The .//Variable selection reaches Variable elements at any depth under this node, not
		/// just direct children; each one appends its own initialization code.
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

		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			// The flag is true when the grid does not generate previous-value filters. Every
			// variable appends its multiple filters code, but the previous-value assignment is
			// appended only when the grid does generate such filters.
			bool generatePreviousValueFilter = !this.GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();

			foreach (VariableNode var in this.SelectElements(".//Variable"))
			{
				var.AppendMultipleFiltersStartCode(sbStart);
				if (generatePreviousValueFilter)
					continue;

				var.AppendPreviousValueFilterAssignment(sbStart);
			}
		}

		internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
		{
			// Each matching filter's active condition is wrapped in parentheses and joined with
			// or. Two filters with conditions A and B give "(A) or (B)", and no matching filters
			// give an empty string.
			return string.Join(" or ", this.GetColumnFiltersForColumn(item).Select(@var => "(" + @var.GetIsActiveFilterCondition() + ")"));
		}

		internal bool ContainsColumnFilters()
		{
			// True when at least one VariableNode from GetChildrenByType is effectively displayed
			// in a column.
			return this.GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.InColumn);
		}

		/// <summary>
		/// Checks run in order: the GeneXus generator returns false, then a cleared
		/// IncludeCleanFiltersAction returns false, then a layout with global support returns true.
		/// Otherwise the layout's flag for the current filters layout decides. Example: a generic
		/// filter plus a visible detailed filter gives CombinedCleanFilter, so
		/// SupportsCleanFiltersActionCombined is returned.
		/// </summary>
		internal bool ShouldGenerateCleanFilterAction()
		{
			WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;

			if (webForm.WebFormGenerator == WebFormGenerators_Enum.GeneXus)
				return false;

			if (!IncludeCleanFiltersAction)
				return false;

			var layoutObj = LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.Model);

			if (layoutObj.SupportsCleanFiltersActionGlobal)
				return true;

			FilterLayoutEnum filtersLayout = GetFiltersLayout();

			switch (filtersLayout)
			{
				case FilterLayoutEnum.CombinedCleanFilter:
					return layoutObj.SupportsCleanFiltersActionCombined;
				case FilterLayoutEnum.OnlyDetailed:
					return layoutObj.SupportsCleanFiltersActionOnlyDetailed;
				case FilterLayoutEnum.OnlyGeneric:
					return layoutObj.SupportsCleanFiltersActionOnlyGeneric;
				case FilterLayoutEnum.SeparatedCleanFilter:
					return layoutObj.SupportsCleanFiltersActionOnlyOffSection;
				case FilterLayoutEnum.None:
					return false;
			}

			return false;
		}

		public bool ShouldGenerateSearchButton()
		{
			// The button is left out only when the settings hide it and the form also refreshes
			// automatically; if either condition fails, it is generated.
			return !this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().HideSearchButton || !(this.FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh();
		}

		/// <summary>
		/// False for any generator other than SELDAZO. A missing layout reference passes a null key
		/// to the cache, and an unresolved layout object also gives false.
		/// </summary>
		private bool LayoutSupportsGenericFilters()
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.SELDAZO)
				return false;

			var token = this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey;

			var layoutObj = LayoutObjectCache.GetLayoutObject(token, this.Model);

			if (layoutObj == null)
				return false;

			return layoutObj.SupportsGenericFilters;
		}

		public bool LayoutSupportsCleanFiltersAction()
		{
			// Needs the SELDAZO generator and a layout whose CleanActionControlList has at least
			// one entry; a null layout makes the comparison with true fail.
			return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SELDAZO &&
				LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, this.Model)?.CleanActionControlList.Any() == true;
		}

		internal bool ShouldIncludeGenericFilter()
		{
			return IncludeGenericFilter && LayoutSupportsGenericFilters();
		}

		/// <summary>
		/// Precedence: generic plus detailed filters, then generic only, then detailed only, then
		/// column filters alone, else None. Example: a generic filter with only column filters
		/// gives OnlyGeneric, because column filters are checked last.
		/// </summary>
		public FilterLayoutEnum GetFiltersLayout()
		{
			if (ShouldIncludeGenericFilter() && HasVisibleDetailedFilters())
				return FilterLayoutEnum.CombinedCleanFilter;

			if (ShouldIncludeGenericFilter())
				return FilterLayoutEnum.OnlyGeneric;

			if (HasVisibleDetailedFilters())
				return FilterLayoutEnum.OnlyDetailed;

			if (ContainsColumnFilters())
				return FilterLayoutEnum.SeparatedCleanFilter;

			return FilterLayoutEnum.None;
		}

		internal bool HasVisibleFilterVariables()
		{
			// A hidden variable still counts if it is displayed in a column. Elements that are not
			// VariableNode give null on both sides and are not counted.
			return SelectElements(".//Variable").Any(v => (v as VariableNode)?.Visible == true || (v as VariableNode)?.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.InColumn);
		}

		internal bool HasVisibleDetailedFilters()
		{
			// Only variables that are both visible and effectively displayed among the detailed
			// filters count; column filters do not.
			return SelectElements(".//Variable").Any(v => (v as VariableNode)?.Visible == true && (v as VariableNode)?.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.DetailedFilters);
		}

		internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
		{
			// Selects the VariableNode children from GetChildrenByType whose IsFilterForColumn
			// accepts the given grid item; GetContainsActiveFilterConditionForColumn builds its
			// condition from this sequence.
			return GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
		}

		public override int GetHelpPageId()
		{
			return 20000;
		}
	}
}
