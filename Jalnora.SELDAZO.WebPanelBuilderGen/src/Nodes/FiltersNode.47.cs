/*
 * Designer node for the filter area of a grid in a web panel. Its properties live in the node's
 * property bag. Their defaults come from designer settings, general settings and the parent grid,
 * and whether each is shown depends on the form generator and the grid's layout object. It emits
 * markup in two forms: classic HTML tables through GetWebForm, and responsive layout through
 * GetAbstractWebForm. In both, filter attributes come first and an optional search button sits to
 * the right or below. It also appends Start-event code from child variables and advanced filters.
 * Most methods assume the parent is a BaseGridNode and the root element is a WebFormNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Resources;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Common.Helpers.String;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each ControlDef declares a control id that GetControlNameFromId resolves in the abstract
	/// form ("MainFilterResponsiveTable", "FilterContainerTable", "SearchButtonControl"). The
	/// concrete name is the pattern with {InternalName} replaced by this node's internal name.
	/// </summary>
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.Control, ControlVisibilityType_Enum.AlwaysVisible, "MainFilterResponsiveTable_{InternalName}", true)]
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("SearchButtonControl", ControlType_Enum.Control, ControlVisibilityType_Enum.AlwaysVisible, "SearchButtonControl_{InternalName}", true)]
	[ControlDef("FilterContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.AlwaysVisible, "FilterContainerTable_{InternalName}", true)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		/// <summary>
		/// Limited to Left or Top. When no value is set, GetDefaultValue takes it from the designer
		/// settings' FilterDescriptionLayout.
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}"), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { this.SetPropertyValue("DescriptionsLayout", value); }
		}
	
		/// <summary>
		/// Must reference a Procedure or be none. Its default depends on the model's
		/// FilterSummaryRender setting, traced in GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition, KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference SummaryGenerator
		{
			get { return GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
			set { this.SetPropertyValue("SummaryGenerator", value); }
		}

		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("")]
		public string SummaryEmptyStateMessage
		{
			get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); }
			set { this.SetPropertyValue("SummaryEmptyStateMessage", value); }
		}

		/// <summary>
		/// Shown only when LayoutSupportsCleanFiltersAction holds. Even when true, the action is
		/// generated only if ShouldGenerateCleanFilterAction also agrees.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("")]
		public bool IncludeCleanFiltersAction
		{
			get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
			set { this.SetPropertyValue("IncludeCleanFiltersAction", value); }
		}

		[NodePropertyDefinition, Category("Generic Filter"), BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("")]
		public bool IncludeGenericFilter
		{
			get { return GetPropertyValue<bool>("IncludeGenericFilter"); }
			set { this.SetPropertyValue("IncludeGenericFilter", value); }
		}

		/// <summary>
		/// Default is built by GetConditionAttributesDefaultValue from the parent grid's visible
		/// text and boolean columns. Visible only while ShouldIncludeGenericFilter is true.
		/// </summary>
		[NodePropertyDefinition(NotNull=false), Category("Generic Filter")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
			set { this.SetPropertyValue("GenericFilterConditionAttributes", value); }
		}

		/// <summary>
		/// The resolver names GenericFilterConditionAttributes because the default condition is
		/// derived from that attribute list in GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition, Category("Generic Filter")]
		[BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes"), BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		public ConditionType GenericFilterCondition
		{
			get { return GetPropertyValue<ConditionType>("GenericFilterCondition"); }
			set { this.SetPropertyValue("GenericFilterCondition", value); }
		}
		
		[NodePropertyDefinition, Category("Generic Filter"), BaseDesignerNodeDefaultValueResolver((string)null), BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		public string GenericFilterInviteMessage
		{
			get { return GetPropertyValue<string>("GenericFilterInviteMessage"); }
			set { this.SetPropertyValue("GenericFilterInviteMessage", value); }
		}

		/// <summary>
		/// Its default comes from the DefaultValue attribute, so GetDefaultValue has no case for
		/// it; IsVisibleProperty still needs one.
		/// </summary>
		[NodePropertyDefinition, Category("Generic Filter"), DefaultValue(true), BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		public bool GenericFilterSaveState
		{
			get { return GetPropertyValue<bool>("GenericFilterSaveState"); }
			set { this.SetPropertyValue("GenericFilterSaveState", value); }
		}

		/// <summary>
		/// Visibility is decided in IsVisibleProperty, which shows this property only under the
		/// classic layout generator.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}
	
		/// <summary>
		/// Called for each property that carries a BaseDesignerNodeVisibleResolver. Any name
		/// without a case throws, so a new property with that attribute needs a case added here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ClassicLayout;
				case "IncludeGenericFilter":
					return LayoutSupportsGenericFilters();
				case "IncludeCleanFiltersAction":
					return LayoutSupportsCleanFiltersAction();
				case "GenericFilterSaveState":
				case "GenericFilterInviteMessage":
				case "GenericFilterCondition":
				case "GenericFilterConditionAttributes":
					// All four generic-filter settings appear together, only when
					// IncludeGenericFilter is on and the grid's layout object supports generic
					// filters.
					return ShouldIncludeGenericFilter();
				default:
					throw new WebPanelDesignerException(string.Format(
						LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}
		
		/// <summary>
		/// Returns true for most names even when value stays null. Only ResponsiveSizes falls
		/// through to the final check. Every property with a BaseDesignerNodeDefaultValueResolver
		/// needs a case here or the call throws.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			WebPanelDesignerSettings nodeProp = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			switch (propertyName)
			{
				case "DescriptionsLayout":
					value = nodeProp.FilterDescriptionLayout;
					return true;
				case "SummaryGenerator":
					// Unless summaries render WithTitle, the default is the model's
					// "SELDAZOGetTagCollectionForFilterValues" procedure when it exists. If it
					// does not, value stays null but true is still returned. With WithTitle, the
					// settings' DefaultSummaryGenerator is used.
					if (SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(Model).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != FilterSummaryRender_Enum.WithTitle)
					{
						Procedure getCollection = Procedure.Get(Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
						if (getCollection != null)
							value = new KBObjectReference(getCollection);
					}
					else
						value = nodeProp.DefaultSummaryGenerator;
					return true;
				case "IncludeCleanFiltersAction":
					// Read through SELDAZOGeneralSettings.Instance, whereas the SummaryGenerator
					// case looks the general settings up by Model.
					value = SELDAZOGeneralSettings.Instance.GetPropertyValue<bool>("IncludeCleanFiltersAction");
					return true;
				case "SummaryEmptyStateMessage":
					value = nodeProp.SummaryEmptyStateMessage;
					return true;
				case "IncludeGenericFilter":
					value = nodeProp.IncludeGenericFilter;
					return true;
				case "GenericFilterConditionAttributes":
					value = GetConditionAttributesDefaultValue();
					return true;
				case "GenericFilterCondition":
					// The default condition is computed from the parent's variable named for the
					// id "LanviRaGenericSearchField" and the current
					// GenericFilterConditionAttributes value. Changing the attribute list
					// therefore changes this default.
					value = Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetDefaultConditionForStringSearch(Model, (string)Parent.GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
					return true;
				case "GenericFilterInviteMessage":
					value = nodeProp.GenericFilterInviteMessage;
					return true;
				case "ResponsiveSizes":
					// Uses break instead of return, so the method reports true only when a
					// non-null size value was produced.
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					throw new WebPanelDesignerException(string.Format(
						LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}

			return value != null;
		}

		/// <summary>
		/// Builds the candidate attribute list for the generic search. It scans visible grid
		/// attributes, then visible grid variables loaded from an attribute. Formulas are skipped
		/// and only character, varchar, long varchar and boolean types are kept, with no entity key
		/// added twice. Example: visible columns Name (varchar) and Id (numeric), plus a variable
		/// based on Name, yield one entry, Name. A non-grid parent yields an empty list.
		/// </summary>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList attributeList = new AttributeReferenceList();
			BaseGridNode gridNode = Parent as BaseGridNode;
			if (gridNode != null)
			{
				foreach (IGridAttributeNode att in gridNode.GridAttributes.Where(att => att.Visible))
				{
					Jalnora.Genexus.Common.Objects.Attribute attrib = att.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					if (attrib.GetPropertyValue<bool>("idATTISFORMULA"))
						continue;
					if (attrib.Type == Genexus.Common.eDBType.CHARACTER || attrib.Type == Genexus.Common.eDBType.VARCHAR || attrib.Type == Genexus.Common.eDBType.BOOLEAN || attrib.Type == Genexus.Common.eDBType.LONGVARCHAR )
					{
						// Deduplicates by entity key so an attribute shown both as a column and as
						// a variable is listed once.
						if (attributeList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != att.Attribute.EntityKey))
						{
							attributeList.ReferencedAttributes.Add(att.Attribute);
						}
					}
				}

				foreach (IGridVariableNode var in gridNode.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
				{
					Jalnora.Genexus.Common.Objects.Attribute attrib = var.BasedOn.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					if (attrib.GetPropertyValue<bool>("idATTISFORMULA"))
						continue;
					if (attrib.Type == Genexus.Common.eDBType.CHARACTER || attrib.Type == Genexus.Common.eDBType.VARCHAR || attrib.Type == Genexus.Common.eDBType.BOOLEAN || attrib.Type == Genexus.Common.eDBType.LONGVARCHAR)
					{
						// For variables the key compared is BasedOn.ObjKey, and the reference
						// added is created from the resolved attribute object.
						if (attributeList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
							attributeList.ReferencedAttributes.Add(new KBObjectReference(attrib));
					}
				}
			}
			return attributeList;
		}
		
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Writes nested sections: an outer one, a header holding the title text block, then a body
		/// with FilterContainerTable. That table has one row whose first cell holds the filter
		/// attributes. The open/close order must stay balanced, because the final
		/// "&lt;/TD&gt;&lt;/TR&gt;" closes whichever cell is open last.
		/// </summary>
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			WebPanelDesignerSettings nodeProp = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", nodeProp.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable("", "FilterContainerTable"));
			sb.Append("<TR><TD>");

			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");
			
			if (ShouldGenerateSearchButton())
			{
				string genSearch = GenerateSearchButtonWebForm(eventName, nodeProp);
				// Ordinal match, so only the exact value "Right" puts the button in a second cell
				// of the same row. Any other value, including null, puts it in a new row below.
				if (string.Equals(nodeProp.SearchButtonLayout, "Right", StringComparison.Ordinal))
				{
					sb.Append("</TD><TD class=\"SearchButtonCell\">");
					sb.Append(genSearch);
				}
				else
				{
					// Closes the attributes row before opening the button row; the shared closing
					// tags after this block then end the button row.
					sb.Append("</TD></TR>");
					sb.Append("<TR><TD class=\"SearchButtonCell\">");
					sb.Append(genSearch);
				}
			}

			sb.Append("</TD></TR>");
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		/// <summary>
		/// Takes object parameters and casts them to WebPanelDesignerSettings and string. With a
		/// configured SearchButtonImage it emits an image bound to the event, with an "alt"
		/// property only for a non-empty tooltip. Otherwise it emits a button captioned with the
		/// settings' Search text. eventName may be empty when the grid has no grid search.
		/// </summary>
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			string imageControl;

			if (((WebPanelDesignerSettings)settings).SearchButtonImage != null)
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();
				
				if (!string.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
				{
					properties.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
				}

				imageControl = Jalnora.Genexus.Common.Helpers.WebForm.Image( string.Empty, ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(), (string)eventName, ((WebPanelDesignerSettings)settings).SearchButtonTooltip, properties);
			}
			else
			{
				imageControl = Jalnora.Genexus.Common.Helpers.WebForm.Button( string.Empty, ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).Search, (string)eventName);
			}
			return imageControl;
		}
		
		/// <summary>
		/// Chooses the event bound to the search button: the parent grid's GridSearch event when
		/// the grid generates a grid search, otherwise an empty name.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			
			BaseGridNode gridNode = Parent as BaseGridNode;
			if (gridNode.ShouldGenerateGridSearch())
			{
				this.GenerateFiltersWebForm((string)gridNode.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
			}
			else
			{
				this.GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
			}
			
			return sb.ToString();
		}

		/// <summary>
		/// Wraps the hidden form of each VariableNode from GetChildrenByType in a single section.
		/// </summary>
		internal string GetHiddenWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

			foreach (VariableNode node in GetChildrenByType<VariableNode>())
			{
				sb.Append(node.GetHiddenWebForm());
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			
			return sb.ToString();
		}

		/// <summary>
		/// Responsive counterpart of GetWebForm. The outer table is named from
		/// MainFilterResponsiveTable and sized by the settings' SearchButtonResponsiveSizes. Its
		/// first cell holds the container table with the attributes, and the search button follows
		/// with the same Right-or-below rule.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			WebPanelDesignerSettings nodeProp = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			WebFormNode webForm = FormDesignerPart.RootElement as WebFormNode;

			StringBuilder sb = new StringBuilder();
			sb.Append(
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(nodeProp.SearchButtonResponsiveSizes, (string)this.GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

			string containerTable = (string)this.GetControlNameFromId("FilterContainerTable");
			// The container table name is recorded in the root form's NonDeletableTables before
			// the attributes are generated into it.
			webForm.NonDeletableTables.Add(containerTable);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(containerTable, ResponsiveSizes, this, ref sb, webFormPart);

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

			if (ShouldGenerateSearchButton())
			{
				string genSearch = GenerateSearchButtonAbstractForm(nodeProp);
				if (string.Equals(nodeProp.SearchButtonLayout, "Right", StringComparison.Ordinal))
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
					sb.Append(genSearch);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				}
				else
				{
					// Below layout: the first row is ended and a second row holds the button. The
					// closing EndTableRow after this block ends that second row.
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
					sb.Append(genSearch);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				}
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			return sb.ToString();
		}

		/// <summary>
		/// Always binds the parent grid's GridSearch event, without the ShouldGenerateGridSearch
		/// check that GetWebForm makes. For an image, "title" is always set, even to an empty
		/// tooltip, while "alt" is added only for a non-empty tooltip.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string genSearch = (string)(this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");
			string imageControl;

			if (settings.SearchButtonImage != null)
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties.Add("eventGX", genSearch);
				properties.Add("title", settings.SearchButtonTooltip);
				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
				{
					properties.Add("alt", settings.SearchButtonTooltip);
				}
				imageControl = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image((string)this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), properties);
			}
			else
			{
				imageControl = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button((string)this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, genSearch);
			}
			return imageControl;
		}

		/// <summary>
		/// Runs before state is loaded in the Start event. Advanced-filter code is emitted first,
		/// then initialization code for each Variable element found by the ".//Variable" selection.
		/// </summary>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			AdvancedFilters advanced = GetChildByType<AdvancedFilters>();
			if (advanced != null)
				advanced.AppendBeforeFilterValueChangeInitializationCode(sbStart);

			foreach (VariableNode node in this.SelectElements(".//Variable"))
				node.AppendFilterInitializationCode(sbStart);
		}

		/// <summary>
		/// Runs after state is loaded. Advanced-filter code comes first, then each variable's
		/// multiple-filter start code. A previous-value assignment is added per variable only when
		/// the grid generates previous-value filters, a flag read once before the loop.
		/// </summary>
		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			AdvancedFilters advanced = GetChildByType<AdvancedFilters>();
			if (advanced != null)
				advanced.AppendAfterFilterValueChangeInitializationCode(sbStart);

			bool hasPreviousValueFiler = GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();
			foreach (VariableNode variable in this.SelectElements(".//Variable"))
			{
				variable.AppendMultipleFiltersStartCode(sbStart);
				if (!hasPreviousValueFiler)
					continue;
				variable.AppendPreviousValueFilterAssignment(sbStart);
			}
		}

		/// <summary>
		/// Wraps each column filter's active condition in parentheses and joins them with " or ".
		/// Example: conditions A and B give "(A) or (B)"; a column with no filters gives an empty
		/// string.
		/// </summary>
		internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
		{
			return string.Join(" or ", this.GetColumnFiltersForColumn(item).Select(var => "(" + var.GetIsActiveFilterCondition() + ")"));
		}

		/// <summary>
		/// True when any VariableNode's effective display location is CellTable, meaning the filter
		/// is shown in the grid's column cells rather than the filter section.
		/// </summary>
		internal bool ContainsColumnFilters()
		{
			return this.GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.CellTable);
		}

		/// <summary>
		/// Checks in order: reactive mode, the IncludeCleanFiltersAction property, presence of a
		/// layout object, global support, then the flag matching the current filter layout.
		/// Example: a Combined layout whose object lacks SupportsCleanFiltersActionCombined and
		/// global support returns false.
		/// </summary>
		internal bool ShouldGenerateCleanFilterAction()
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ReactiveMode)
				return false;
			if (!IncludeCleanFiltersAction)
				return false;
			LayoutObject layoutObject = GetGridLayoutObject();
			if (layoutObject == null)
				return false;
			if (layoutObject.SupportsCleanFiltersActionGlobal)
				return true;
			switch (GetFiltersLayout())
			{
				case FilterLayoutEnum.None:
					return false;
				case FilterLayoutEnum.Combined:
					return layoutObject.SupportsCleanFiltersActionCombined; 
				case FilterLayoutEnum.OnlyDetailed:
					return layoutObject.SupportsCleanFiltersActionOnlyDetailed;
				case FilterLayoutEnum.OnlyGeneric:
					return layoutObject.SupportsCleanFiltersActionOnlyGeneric;
				case FilterLayoutEnum.OnlyOffSection:	
					return layoutObject.SupportsCleanFiltersActionOnlyOffSection;
				default:
					return false;
			}
		}
		
		/// <summary>
		/// True unless both conditions hold: HideSearchButton is set and the form has automatic
		/// refresh. With HideSearchButton set but no automatic refresh, the button is still
		/// generated.
		/// </summary>
		public bool ShouldGenerateSearchButton()
		{
			return !(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().HideSearchButton) || !(FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh();
		}

		/// <summary>
		/// Outside the classic generator this is false. The layout object is looked up by the
		/// parent grid's ResponsiveLayoutObject key, with null passed when there is no reference. A
		/// missing layout object also gives false.
		/// </summary>
		private bool LayoutSupportsGenericFilters()
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ClassicLayout)
				return false;

			KBObjectReference d = GetParent<BaseGridNode>().ResponsiveLayoutObject;
			LayoutObject l = (LayoutObject)LayoutObjectCache.GetLayoutObject(d != null ? d.EntityKey : null, this.Model);
			if (l != null)
				return l.SupportsGenericFilters;
			return false;
		}

		/// <summary>
		/// Requires the classic generator, a layout object, and at least one control in its
		/// CleanActionControlList.
		/// </summary>
		public bool LayoutSupportsCleanFiltersAction()
		{
			bool supportsCleanAction =
					(FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ClassicLayout &&
					 GetGridLayoutObject() != null && GetGridLayoutObject().CleanActionControlList.Any();
			return supportsCleanAction;
		}

		/// <summary>
		/// Shared lookup of the parent grid's layout object through LayoutObjectCache. It may
		/// return null, which callers check.
		/// </summary>
		private LayoutObject GetGridLayoutObject()
		{
			KBObjectReference layoutRef = GetParent<BaseGridNode>().ResponsiveLayoutObject;
			return (LayoutObject)LayoutObjectCache.GetLayoutObject(layoutRef != null ? layoutRef.EntityKey : null, this.Model);
		}

		internal bool ShouldIncludeGenericFilter()
		{
			return IncludeGenericFilter && LayoutSupportsGenericFilters();
		}

		/// <summary>
		/// Precedence decides the result: generic plus visible detailed filters gives Combined,
		/// then generic alone, then detailed alone, then column-only filters, otherwise None.
		/// Example: generic search included with only column filters gives OnlyGeneric, because
		/// column filters are checked only after the generic case.
		/// </summary>
		public FilterLayoutEnum GetFiltersLayout()
		{
			if (ShouldIncludeGenericFilter() && HasVisibleDetailedFilters())
				return FilterLayoutEnum.Combined;

			if (ShouldIncludeGenericFilter())
				return FilterLayoutEnum.OnlyGeneric;

			if (HasVisibleDetailedFilters())
				return FilterLayoutEnum.OnlyDetailed;

			if (ContainsColumnFilters())
				return FilterLayoutEnum.OnlyOffSection;

			return FilterLayoutEnum.None;
		}

		/// <summary>
		/// Counts a variable if it is visible or shown in the grid cells, so a CellTable filter
		/// counts even when its Visible flag is off.
		/// </summary>
		internal bool HasVisibleFilterVariables()
		{
			return SelectElements(".//Variable").Any(v => (v as VariableNode).Visible || (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.CellTable);
		}

		/// <summary>
		/// Requires both conditions: the variable is visible and its effective display location is
		/// Detailed.
		/// </summary>
		internal bool HasVisibleDetailedFilters()
		{
			return SelectElements(".//Variable").Any(v => (v as VariableNode).Visible && (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Detailed);
		}
		
        /// <summary>
        /// Yields the VariableNode children whose IsFilterForColumn matches the given grid item.
        /// Used by GetContainsActiveFilterConditionForColumn.
        /// </summary>
        internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
        {
            return GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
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
