/*
 * Models a grid's filter section in a web panel designer: its child Variable nodes are the
 * individual filters, and an optional generic free-text filter can be added alongside them.
 * Properties are stored in a property bag, and IsVisibleProperty and GetDefaultValue decide by
 * property name when each one is shown and what value it starts with, mostly using the designer
 * settings and the parent grid. Form output comes in two forms: GetWebForm builds plain table
 * markup and GetAbstractWebForm builds responsive tables, and both lay out the filter attributes
 * plus an optional search button bound to the grid's GridSearch event. The code appenders,
 * GetVariables and GetDynamicVariables walk the same Variable nodes to emit start and refresh code
 * and the variables that code uses. Much of the behaviour hinges on ShouldIncludeGenericFilter,
 * which needs both the IncludeGenericFilter property and a responsive layout object that supports
 * generic filters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using LanviRa.Utils;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// GetControlNameFromId turns these three control IDs into concrete names using the templates
	/// given here, each of which includes the node's InternalName, so two filter sections on one
	/// form get different control names.
	/// </summary>
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible=false )]
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.ExpandedWhenSet,"MainFilterResponsiveTable_{InternalName}",true)]
	[ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.ExpandedWhenSet, "FilterContainerTable_{InternalName}",true)]
	[ControlDef("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.ExpandedWhenSet, "SearchButtonControl_{InternalName}",true)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells, IVariablesGenerator, IVariablesDefinitionGenerator, IDynamicVariablesGenerator
	{
		/// <summary>
		/// Accepts only Left or Top; GetDefaultValue takes its starting value from the
		/// FilterDescriptionLayout designer setting.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(Values = "{Left;Top}")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		/// <summary>
		/// Only Procedure objects may be referenced, and None is allowed; the default depends on
		/// the FilterSummaryRender general setting, as traced in GetDefaultValue.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Procedure), AllowNone=true, AllowMissingObject=false)]
		public KBObjectReference SummaryGenerator
		{
			get { return GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
			set { SetPropertyValue("SummaryGenerator", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public string SummaryEmptyStateMessage
		{
			get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); }
			set { SetPropertyValue("SummaryEmptyStateMessage", value); }
		}

		#region Clean Filters

		/// <summary>
		/// Shown only when LayoutSupportsCleanFiltersAction is true; even when it is set,
		/// ShouldGenerateCleanFilterAction still checks the form generator and the layout object
		/// before an action is produced.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		public bool IncludeCleanFiltersAction
		{
			get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
			set { SetPropertyValue("IncludeCleanFiltersAction", value); }
		}


		#endregion

		#region Generic Filter Properties

		/// <summary>
		/// Shown only when the layout supports generic filters; setting it alone does not add the
		/// filter, because ShouldIncludeGenericFilter also requires that layout support.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		[Category("Generic Filter")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool IncludeGenericFilter
		{
			get { return GetPropertyValue<bool>("IncludeGenericFilter"); }
			set { SetPropertyValue("IncludeGenericFilter", value); }
		}

		/// <summary>
		/// The attributes the generic filter searches; the default comes from
		/// GetConditionAttributesDefaultValue, built from the visible, eligible columns and
		/// variables of the parent grid.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
			set { SetPropertyValue("GenericFilterConditionAttributes", value); }
		}

		/// <summary>
		/// The default is computed from the grid's LanviRaGenericSearchField variable and the
		/// current GenericFilterConditionAttributes, so the condition follows whatever attribute
		/// list is set.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
		[NodePropertyDefinition]
		[Category("Generic Filter")]
		public ConditionType GenericFilterCondition
		{
			get { return (ConditionType)GetPropertyValue<ConditionType>("GenericFilterCondition"); }
			set { SetPropertyValue("GenericFilterCondition", value); }
		}

		[BaseDesignerNodeDefaultValueResolver(null)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[NodePropertyDefinition]
		[Category("Generic Filter")]
		public string GenericFilterInviteMessage
		{
			get { return GetPropertyValue<string>("GenericFilterInviteMessage"); }
			set { SetPropertyValue("GenericFilterInviteMessage", value); }
		}

		/// <summary>
		/// Defaults to true through DefaultValue; GetDefaultValue has no case for this property.
		/// </summary>
		[Category("Generic Filter")]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool GenericFilterSaveState
		{
			get { return GetPropertyValue<bool>("GenericFilterSaveState"); }
			set { SetPropertyValue("GenericFilterSaveState", value); }
		}
		#endregion

		/// <summary>
		/// Visible only when the root form uses the ResponsiveLayout generator; GetAbstractWebForm
		/// passes it on when laying out the filter attributes.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#region Property Resolvers
		/// <summary>
		/// Every generic-filter detail property is tied to ShouldIncludeGenericFilter, so turning
		/// IncludeGenericFilter off, or using a layout without generic-filter support, hides all
		/// four. Any name not listed throws a WebPanelDesignerException carrying the property name
		/// and the node path, so a new property with a visibility resolver needs a case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "GenericFilterCondition":
				case "GenericFilterConditionAttributes":
					return ShouldIncludeGenericFilter();
				case "GenericFilterInviteMessage":
				case "GenericFilterSaveState":
					return ShouldIncludeGenericFilter();
				case "IncludeCleanFiltersAction":
					return LayoutSupportsCleanFiltersAction();
				case "ResponsiveSizes":
					// Compares the generator of the root WebFormNode, so this depends on the whole
					// form and not on this node.
					return WebFormGenerators_Enum.ResponsiveLayout == (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator;
				case "IncludeGenericFilter":
					return LayoutSupportsGenericFilters();
				default: throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).Path));
			}
		}

		/// <summary>
		/// Every case returns true except ResponsiveSizes, which returns false when the helper
		/// yields null. An unlisted name throws, just as in IsVisibleProperty.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "SummaryGenerator":
					value = null;
					// When the general settings render filter summaries as a service, the default
					// is a reference to the SELDAZOGetTagCollectionForFilterValues procedure, or
					// null if the model does not contain it. Otherwise the designer setting
					// DefaultSummaryGenerator is used. In both cases the method returns true, so a
					// null default still counts as resolved.
					if (((Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings)(Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(Model)))
							.GetPropertyValue<Jalnora.SELDAZO.Common.FilterSummaryRender_Enum>("FilterSummaryRender") == Jalnora.SELDAZO.Common.FilterSummaryRender_Enum.Service)
					{
						Procedure getTagCollectionProcedure = Procedure.Get(Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
						if (getTagCollectionProcedure != null)
						{
							value = new KBObjectReference(getTagCollectionProcedure);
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
				case "DescriptionsLayout":
					value =((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).FilterDescriptionLayout;
					return true;
				case "IncludeCleanFiltersAction":
					// Reads the shared general-settings Instance, not the model-specific settings
					// used for SummaryGenerator or the designer settings used by the other cases.
					value = Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Instance.GetPropertyValue<bool>("IncludeCleanFiltersAction");
					return true;
				case "GenericFilterInviteMessage":
					value = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).GenericFilterInviteMessage;
					return true;
				case "GenericFilterConditionAttributes":
					value = GetConditionAttributesDefaultValue();					
					return true;
				case "GenericFilterCondition":
					// Reads the GenericFilterConditionAttributes property, so the default
					// condition is derived from the current attribute list.
					value = Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetDefaultConditionForStringSearch(Model, this.Parent.GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
					return true;
				case "IncludeGenericFilter":
					value = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).IncludeGenericFilter;
					return true;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return value != null;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).Path));
			}
		}
		#endregion


		/// <summary>
		/// Returns false when the column's reference does not resolve to an Attribute in the model,
		/// when the column is hidden, or when the attribute type is not eligible.
		/// </summary>
		public static bool AddAttributeToGenericFilter(IGridAttributeNode gridAttributeNode, Jalnora.Architecture.Common.Objects.KBModel model)
		{
			Jalnora.Genexus.Common.Objects.Attribute att = gridAttributeNode.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
			if (att != null && gridAttributeNode.Visible && AddAttributeToGenericFilter(att))
			{
				return true;
			}
			return false;

		}
		/// <summary>
		/// An attribute is eligible when its idATTISFORMULA property is false and its type is
		/// LONGVARCHAR, CHARACTER, NUMERIC or VARCHAR. For example, a date attribute is rejected,
		/// and so is a numeric attribute with idATTISFORMULA set.
		/// </summary>
		public static bool AddAttributeToGenericFilter(Jalnora.Genexus.Common.Objects.Attribute att)
		{
			return
				!att.GetPropertyValue<bool>("idATTISFORMULA") &&
				(
					(att.Type == eDBType.LONGVARCHAR) ||
					(att.Type == eDBType.CHARACTER) ||
					(att.Type == eDBType.NUMERIC) ||
					(att.Type == eDBType.VARCHAR)
				);
		}

		/// <summary>
		/// Builds the list from the visible eligible grid columns first, then from the visible
		/// variables that load from an eligible attribute. Duplicates are dropped by comparing
		/// entity keys, so a column and a variable based on the same attribute add it only once.
		/// When Parent is not a BaseGridNode, the list is empty.
		/// </summary>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList list = new AttributeReferenceList();
			BaseGridNode grid = Parent as BaseGridNode;

			if (grid != null)
			{
				foreach (IGridAttributeNode att in grid.GridAttributes.Where(att => att.Visible && AddAttributeToGenericFilter(att, grid.FormDesignerPart.Model)))
				{
					if (list.ReferencedAttributes.All(refAtt => refAtt.EntityKey != att.Attribute.EntityKey))
					{
						list.ReferencedAttributes.Add(att.Attribute);
					}
				}
				// For variables, the duplicate check uses the BasedOn reference's ObjKey, and a
				// new reference is built from the resolved attribute.
				foreach (IGridVariableNode var in grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
				{
					Jalnora.Genexus.Common.Objects.Attribute att = var.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					if (att != null && AddAttributeToGenericFilter(att))
					{
						if (list.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
						{
							list.ReferencedAttributes.Add(new KBObjectReference(att));
						}
					}
				}
			}			
			return list;
		}

		/// <summary>
		/// Rows and cells are worked out by WebFormHelper from this node.
		/// </summary>
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}


		/// <summary>
		/// Produces an outer section containing a header section with the settings.Filters title,
		/// then a section with FilterContainerTable, whose first cell holds the filter attributes.
		/// With the SearchButtonLayout set to Right, the row reads TR TD filters /TD
		/// TD.SearchButtonCell button /TD /TR. With any other value, the button gets a second row
		/// instead. The closing TD TR appended after the if closes whichever row is still open.
		/// </summary>
		private void GenerateFiltersWebForm(String eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(String.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable("", "FilterContainerTable"));
			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");
			if (ShouldGenerateSearchButton())
			{
				string webEventName = GenerateSearchButtonWebForm(eventName, settings);
				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append("</TD><TD class=\"SearchButtonCell\">");
					sb.Append(webEventName);
				}
				else
				{
					sb.Append("</TD></TR>");
					sb.Append("<TR><TD class=\"SearchButtonCell\">");
					sb.Append(webEventName);
				}
			}
			sb.Append("</TD></TR>");
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		/// <summary>
		/// With no SearchButtonImage, this builds a text button labelled settings.Search. Otherwise
		/// it builds an image control, and the tooltip is also added as alt only when it is
		/// non-empty. Both parameters are typed object and cast on use, so settings must be a
		/// WebPanelDesignerSettings and eventName a string.
		/// </summary>
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			string webEventName = "";

			Dictionary<String, Object> attributes = new Dictionary<string, object>();

			if (((WebPanelDesignerSettings)settings).SearchButtonImage == null)
			{
				webEventName = (string)Jalnora.Genexus.Common.Helpers.WebForm.Button("", ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).Search, (string)eventName);
			}
			else
			{
				if (!string.IsNullOrEmpty((string)((WebPanelDesignerSettings)settings).SearchButtonTooltip))
				{
					attributes.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
				}

				webEventName = (string)Jalnora.Genexus.Common.Helpers.WebForm.Image("", ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(), (string)eventName, ((WebPanelDesignerSettings)settings).SearchButtonTooltip, attributes);
			}

			return webEventName;
		}
		/// <summary>
		/// The GridSearch event is attached only when the grid reports ShouldGenerateGridSearch;
		/// otherwise the button gets an empty event name. Parent is cast directly, so it must be a
		/// BaseGridNode.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			BaseGridNode grid;

			if (((BaseGridNode)Parent).ShouldGenerateGridSearch())
			{
				grid = this.Parent as BaseGridNode;
				GenerateFiltersWebForm((String)grid.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
			}
			else
			{
				GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
			}
			return sb.ToString();
		}

		/// <summary>
		/// The foreach casts each direct child to VariableNode, so all children must be
		/// VariableNodes. Each child's hidden markup goes inside one section.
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
		/// This is the responsive counterpart of GenerateFiltersWebForm. The outer table is named
		/// from MainFilterResponsiveTable and sized by settings.SearchButtonResponsiveSizes. The
		/// inner table's name is added to the form's NonDeletableTables before the attributes are
		/// laid out in it. Button placement matches the plain form: Right adds a cell to the first
		/// row, and any other value closes that row and opens a new one. The final EndTableRow
		/// closes whichever row is open.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
			StringBuilder sb = new StringBuilder();
			string webEventName = "";

			sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, this.GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));	
			
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			string filterContainerTableName = this.GetControlNameFromId("FilterContainerTable");
			webFormNode.NonDeletableTables.Add(filterContainerTableName);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(filterContainerTableName, this.ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(WebLayoutHelper.EndTableCell());
			if (ShouldGenerateSearchButton())
			{
				webEventName = GenerateSearchButtonAbstractForm(settings);
				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(webEventName);
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				else
				{
					sb.Append(WebLayoutHelper.EndTableRow());
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(webEventName);
					sb.Append(WebLayoutHelper.EndTableCell());
				}
			}
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			return sb.ToString();
		}

		/// <summary>
		/// Unlike GetWebForm, this always uses the grid's GridSearch event. The image variant
		/// passes the event as the eventGX attribute and always sets title, but sets alt only when
		/// the tooltip is non-empty.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string webEventName;
			BaseGridNode grid = this.Parent as BaseGridNode;
			string eventName = grid.GetEventNameFromId("GridSearch");
			Dictionary<String, Object> imageAttributes = new Dictionary<string, object>();

			if (settings.SearchButtonImage == null)
			{
				webEventName = WebLayoutHelper.Button(this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, eventName);
			}
			else
			{
				imageAttributes.Add("eventGX", eventName);
				imageAttributes.Add("title", settings.SearchButtonTooltip);
				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
				{
					imageAttributes.Add("alt", settings.SearchButtonTooltip);
				}
				webEventName = WebLayoutHelper.Image(this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), imageAttributes);
			}

			return webEventName;
		}

		#region Code appenders
		/// <summary>
		/// Each Variable found under this node, nested ones included, appends its own
		/// initialization code, in the order SelectElements returns them.
		/// </summary>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			foreach (VariableNode var in this.SelectElements(".//Variable"))
			{
				var.AppendFilterInitializationCode(sbStart);
			}
		}

		/// <summary>
		/// Searches all Variable descendants, not just direct children.
		/// </summary>
		public bool ContainsFilter(VariableNode var)
		{
			return this.SelectElements(".//Variable").Contains(var);
		}

		/// <summary>
		/// The grid's previous-value decision is read once before the loop. Each filter then
		/// appends its multiple-filter start code, followed by its previous-value assignment when
		/// that decision is true.
		/// </summary>
		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			bool shouldGeneratePreviousValueFilters = (this.GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters());
			foreach (VariableNode var in this.SelectElements(".//Variable"))
			{
				var.AppendMultipleFiltersStartCode(sbStart);
				if (shouldGeneratePreviousValueFilters)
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
		/// The generic filter's collection is initialized first, then one collection per
		/// SearchCriteria filter. The name and attribute arguments match those used in GetVariables
		/// and GetDynamicVariables, so changes here should be mirrored there.
		/// </summary>
		internal void AppendStringSearchDomainUpdateCode(StringBuilder sb)
		{
			if (ShouldIncludeGenericFilter())
			{
				Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(
					sb, this.Model, this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes);						
			}
			foreach (VariableNode v in SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.SearchCriteria))
			{
				Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(
					sb, this.Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes);
			}
		}

        #endregion

        /// <summary>
        /// With two column filters whose conditions are A and B, the result is "(A) or (B)"; with
        /// none, it is an empty string.
        /// </summary>
        internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
		{
			return String.Join(" or ", GetColumnFiltersForColumn(item).Select((VariableNode @var) => "(" + @var.GetIsActiveFilterCondition() + ")"));
		}

		/// <summary>
		/// True when any child filter's effective display location is Column.
		/// </summary>
		internal bool ContainsColumnFilters()
		{
			return this.GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
		}

		/// <summary>
		/// Returns false for absolute-position forms, when IncludeCleanFiltersAction is off, or
		/// when no layout object resolves. Global support on the layout object allows the action
		/// whatever the filter layout. Otherwise the layout object's flag for the current
		/// GetFiltersLayout value decides, and the All layout always gives false.
		/// </summary>
		internal bool ShouldGenerateCleanFilterAction()
		{
			LayoutObject layoutObject;
			FilterLayoutEnum filterLayout;

			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbsolutePosition)
			{
				return false;
			}
			if (!IncludeCleanFiltersAction)
			{
				return false;
			}
			layoutObject = this.GetParent<BaseGridNode>().ResponsiveLayoutObject == null ? null : (LayoutObject)LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.Model);
			if (layoutObject == null)
			{
				return false;
			}
			if (layoutObject.SupportsCleanFiltersActionGlobal)
			{
				return true;
			}
			filterLayout = GetFiltersLayout();
			switch (filterLayout)
			{
				case FilterLayoutEnum.All:
					return false;
				case FilterLayoutEnum.Combined:
					return layoutObject.SupportsCleanFiltersActionCombined;
				case FilterLayoutEnum.OffSection:
					return layoutObject.SupportsCleanFiltersActionOnlyDetailed;
				case FilterLayoutEnum.GenericSearch:
					return layoutObject.SupportsCleanFiltersActionOnlyGeneric;
				case FilterLayoutEnum.Columns:
					return layoutObject.SupportsCleanFiltersActionOnlyOffSection;
				default:
					return false;
			}
		}

		/// <summary>
		/// The button is omitted only when the settings hide it and the root form also refreshes
		/// automatically; if either condition is missing, the button stays.
		/// </summary>
		public bool ShouldGenerateSearchButton()
		{
			return !((WebPanelDesignerSettings)(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>())).HideSearchButton
				|| !(((WebFormNode)(FormDesignerPart.RootElement as WebFormNode)).HasAutomaticRefresh());
		}

		/// <summary>
		/// Returns false unless the grid references a responsive layout object, the cache resolves
		/// it, and the root WebFormNode uses ResponsiveLayout. In that case the layout object's
		/// SupportsGenericFilters flag decides.
		/// </summary>
		private bool LayoutSupportsGenericFilters()
		{
			if (this.GetParent<BaseGridNode>().ResponsiveLayoutObject != null)
			{
				Object o =
					 LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.Model);
				if (o != null)
				{
					if (this.FormDesignerPart.RootElement as WebFormNode != null)
					{
						if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveLayout)
						{
							return ((LayoutObject)(o)).SupportsGenericFilters;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Besides the responsive generator, this needs the layout object to list at least one
		/// clean-action control.
		/// </summary>
		public bool LayoutSupportsCleanFiltersAction()
		{
			if (this.FormDesignerPart.RootElement as WebFormNode != null)
			{
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveLayout)
				{
					// Like the generic-filter check, a missing or unresolved layout object
					// returns false.
					LayoutObject layoutObject = this.GetParent<BaseGridNode>().ResponsiveLayoutObject == null ? null : (LayoutObject)LayoutObjectCache.
						GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey,
						this.Model);
					return layoutObject != null && layoutObject.CleanActionControlList.Any();
				}
			}
			return false;
		}

		internal bool ShouldIncludeGenericFilter()
		{
			return IncludeGenericFilter && LayoutSupportsGenericFilters();
		}

		/// <summary>
		/// With the generic filter on and a visible OffSectionDetails filter, the result is
		/// Combined; with the generic filter on and no such filter, GenericSearch. With the generic
		/// filter off, a visible detailed filter gives OffSection, a column filter gives Columns,
		/// and otherwise the result is All. Detailed filters must be Visible, but column filters
		/// are counted whether or not they are visible.
		/// </summary>
		public FilterLayoutEnum
			GetFiltersLayout()
		{
			if (ShouldIncludeGenericFilter())
			{
				if (HasVisibleDetailedFilters())
				{
					return FilterLayoutEnum.Combined;
				}
				else
				{
					return FilterLayoutEnum.GenericSearch;
				}
			}
			else
			{
				if (HasVisibleDetailedFilters())
				{
					return FilterLayoutEnum.OffSection;
				}
				else if (ContainsColumnFilters())
				{
					return FilterLayoutEnum.Columns;
				}
				else
				{
					return FilterLayoutEnum.All;
				}
			}
		}

		/// <summary>
		/// Counts column-displayed filters even when they are not Visible, unlike
		/// HasVisibleDetailedFilters, which needs both Visible and OffSectionDetails.
		/// </summary>
		internal bool HasVisibleFilterVariables()
		{
			return SelectElements(".//Variable").Any(v => (v as VariableNode).Visible || (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
		}

		internal bool HasVisibleDetailedFilters()
		{
			return SelectElements(".//Variable").Any(v => (v as VariableNode).Visible && (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.OffSectionDetails);
		}

		internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
		{
			return GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
		}

		public override int GetHelpPageId()
		{
			return 20000;
		}
		#region IVariablesGenerator Members

		/// <summary>
		/// Contributes no form variables; the string search variables come from the parameterless
		/// GetVariables.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			return Enumerable.Empty<FormVariable>();
		}

		/// <summary>
		/// A lazy iterator: the generic filter's variables come first, then those of each
		/// SearchCriteria filter, so the model, layout and property checks run only when the
		/// sequence is enumerated.
		/// </summary>
		public IEnumerable<VariableDefinition> GetVariables()
		{
			if (this.ShouldIncludeGenericFilter())
			{
				foreach (VariableDefinition var in Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes))
				{
					yield return var;
				}
			}
			foreach (VariableDefinition var in
				SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.SearchCriteria).SelectMany<VariableNode, VariableDefinition>(v => Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
			{
				yield return var;
			}
		}

		/// <summary>
		/// Produces the same sequence as GetVariables, but eagerly, keeping only each variable's
		/// NameNoAmp name.
		/// </summary>
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			List<VariableDefAttribute> vars = new List<VariableDefAttribute>();
			
			if (this.ShouldIncludeGenericFilter())
			{
				foreach (VariableDefinition var in Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes))
				{
					vars.Add(new VariableDefAttribute(var.NameNoAmp));
				}
			}
			foreach (VariableDefinition var in
				SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.SearchCriteria).SelectMany<VariableNode, VariableDefinition>(v => Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
			{
				vars.Add(new VariableDefAttribute(var.NameNoAmp));
			}
			return vars;
		}
		#endregion
	}
}
