/*
 * Defines the designer node for the filter area of a grid in a web panel designer. Its properties
 * are kept through GetPropertyValue and SetPropertyValue. Their defaults come from the panel-wide
 * WebPanelDesignerSettings or are derived from the parent grid's visible columns. The
 * generic-filter properties show only when the root form uses the responsive generator and its
 * layout supports generic filters. GetWebForm builds table-based markup and GetAbstractWebForm
 * builds a responsive table; both place the filter attributes first and an optional search button
 * after them. Two Append methods write start-event initialization code from the AdvancedFilters
 * child and from each Variable element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.ComponentModel;

using Artech.Udm.Framework;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Common.Properties;
using Artech.Architecture.UI.Framework.Services;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;

using Jalnora.SELDAZO.Common.Wrappers;
using Jalnora.SELDAZO.Common.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Objects;
using Jalnora.SELDAZO.Metadata;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Exception;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Data;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Naming;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Procedures;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Interfaces.HTMLText;
using Artech.Genexus.Common.Lib;
using Artech.Genexus.Common.Layout;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using System.ComponentModel.Design;
using static Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using static Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper;
using static Jalnora.SELDAZO.Common.Helpers.WebFormHelper;
using static Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each ControlDef declares a table that is hidden when it has no children and whose name comes
	/// from the given pattern. The ids MainFilterResponsiveTable, FilterContainerTable and
	/// SearchButtonControl are the ones later passed to GetControlNameFromId.
	/// </summary>
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.HiddenIfNoChildren, "FilterContainerTable_{InternalName}", true)]
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.HiddenIfNoChildren, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDef("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.HiddenIfNoChildren, "SearchButtonControl_{InternalName}", true)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		#region NodeProperties
		/// <summary>
		/// Accepts Left or Top. When unset, GetDefaultValue takes the FilterDescriptionLayout value
		/// from the designer settings.
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>(nameof(DescriptionsLayout)); }
			set { SetPropertyValue(nameof(DescriptionsLayout), value); }
		}

		/// <summary>
		/// Only Procedure objects can be referenced, and None is allowed. The default is the
		/// DefaultSummaryGenerator setting.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
		public KBObjectReference SummaryGenerator
		{
			get { return GetPropertyValue<KBObjectReference>(nameof(SummaryGenerator)); }
			set { SetPropertyValue(nameof(SummaryGenerator), value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string SummaryEmptyStateMessage
		{
			get { return GetPropertyValue<string>(nameof(SummaryEmptyStateMessage)); }
			set { SetPropertyValue(nameof(SummaryEmptyStateMessage), value); }
		}

		[Category("Generic Filter")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("")]
		public bool IncludeGenericFilter
		{
			get { return GetPropertyValue<bool>(nameof(IncludeGenericFilter)); }
			set { SetPropertyValue(nameof(IncludeGenericFilter), value); }
		}

		/// <summary>
		/// Shown only while IncludeGenericFilter is on. The default list is built by
		/// GetConditionAttributesDefaultValue from the parent grid's visible columns.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
		[Category("Generic Filter")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>(nameof(GenericFilterConditionAttributes)); }
			set { SetPropertyValue(nameof(GenericFilterConditionAttributes), value); }
		}

		/// <summary>
		/// The default resolver is keyed on GenericFilterConditionAttributes because the default
		/// text is generated from that list. Changing the attribute list therefore changes the
		/// derived condition.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
		[BaseDesignerNodeDefaultValueResolver(nameof(GenericFilterConditionAttributes))]
		public ConditionType GenericFilterCondition
		{
			get { return GetPropertyValue<ConditionType>(nameof(GenericFilterCondition)); }
			set { SetPropertyValue(nameof(GenericFilterCondition), value); }
		}

		[Category("Generic Filter")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public string GenericFilterInviteMessage
		{
			get { return GetPropertyValue<string>(nameof(GenericFilterInviteMessage)); }
			set { SetPropertyValue(nameof(GenericFilterInviteMessage), value); }
		}

		/// <summary>
		/// Uses a plain DefaultValue of true instead of a resolver, so GetDefaultValue has no case
		/// for this property.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
		[DefaultValue(true)]
		public bool GenericFilterSaveState
		{
			get { return GetPropertyValue<bool>(nameof(GenericFilterSaveState)); }
			set { SetPropertyValue(nameof(GenericFilterSaveState), value); }
		}


		/// <summary>
		/// Visible only under the responsive generator. GetDefaultValue may report no default for
		/// it.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>(nameof(ResponsiveSizes)); }
			set { SetPropertyValue(nameof(ResponsiveSizes), value); }
		}

		#endregion

		/// <summary>
		/// Answers only for the properties that declare a visible resolver; any other name throws
		/// with the property name and this node's Path. The detail properties of the generic filter
		/// need both layout support and IncludeGenericFilter set to true, while
		/// IncludeGenericFilter itself needs only layout support.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case nameof(IncludeGenericFilter):
					return LayoutSupportsGenericFilters();
				case nameof(GenericFilterCondition):
				case nameof(GenericFilterConditionAttributes):
				case nameof(GenericFilterInviteMessage):
				case nameof(GenericFilterSaveState):
					return LayoutSupportsGenericFilters() && IncludeGenericFilter;
				case nameof(ResponsiveSizes):
					return (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.WebPanelResponsive);
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// Returns true and a value for each handled name. ResponsiveSizes returns false when the
		/// helper yields null, so the caller gets no default. An unhandled name throws instead of
		/// returning false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case nameof(DescriptionsLayout):
					value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).FilterDescriptionLayout;
					return true;
				case nameof(SummaryGenerator):
					value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).DefaultSummaryGenerator;
					return true;
				case nameof(SummaryEmptyStateMessage):
					value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).SummaryEmptyStateMessage;
					return true;
				case nameof(IncludeGenericFilter):
					value = (bool)((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).IncludeGenericFilter;
					return true;
				case nameof(GenericFilterCondition):
					value = GetGenericFilterConditionDefaultValue();
					return true;
				case nameof(GenericFilterConditionAttributes):
					value = GetConditionAttributesDefaultValue();
					return true;
				case nameof(GenericFilterInviteMessage):
					value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).GenericFilterInviteMessage;
					return true;
				case nameof(ResponsiveSizes):
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return value != null;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// Collects the columns a free-text search can use. Visible grid attributes are kept when
		/// they are not formulas and their type is CHARACTER, VARCHAR, LONGVARCHAR or NUMERIC.
		/// Visible grid variables that load from an attribute are kept for the three character
		/// types only. If the parent is not a BaseGridNode, the result is an empty list.
		/// </summary>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			var result = new AttributeReferenceList();
			var grid = Parent as BaseGridNode;
			if (grid != null)
			{
				foreach (var gridAtt in grid.GridAttributes.Where(att => att.Visible))
				{
					Jalnora.Genexus.Common.Objects.Attribute att = gridAtt.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

					if (att.GetPropertyValue<bool>("idATTISFORMULA"))
						continue;

					if (att.Type == eDBType.CHARACTER || att.Type == eDBType.VARCHAR || att.Type == eDBType.LONGVARCHAR || att.Type == eDBType.NUMERIC)
					{
						// Deduplicates by entity key. All returns true on an empty list, so the
						// first match is always added, and a second column bound to the same
						// attribute is skipped.
						if (result.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
							result.ReferencedAttributes.Add(gridAtt.Attribute);
					}
				}

				foreach (var v in grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
				{
					Jalnora.Genexus.Common.Objects.Attribute att = v.BasedOn.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

					if (att.GetPropertyValue<bool>("idATTISFORMULA"))
						continue;

					if (att.Type == eDBType.CHARACTER || att.Type == eDBType.VARCHAR || att.Type == eDBType.LONGVARCHAR)
					{
						// Variables are compared by the key of the attribute they are based on. A
						// fresh reference to that attribute is added, so a variable and a column
						// over the same attribute yield one entry.
						if (result.ReferencedAttributes.All(refAtt => refAtt.EntityKey != v.BasedOn.ObjKey))
							result.ReferencedAttributes.Add(new KBObjectReference(att));
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Builds one clause per selected attribute, joins them with "or", and guards the whole
		/// expression with "when not &amp;V.IsEmpty()", where V is the grid's GenericFilter
		/// variable name. For example, with V = Search, a string attribute Name and a numeric
		/// attribute Id, the result is: Name like "%" + &amp;Search + "%" or Id.ToString() like "%"
		/// + &amp;Search + "%" when not &amp;Search.IsEmpty(). With no attributes selected it
		/// returns null.
		/// </summary>
		private string GetGenericFilterConditionDefaultValue()
		{
			KBModel model = FormDesignerPart.Model;
			string variableName = GetGenericFilterVariableName();
			List<string> conditions = new List<string>();
			if (GenericFilterConditionAttributes.ReferencedAttributes.Count > 0)
			{
				foreach (KBObjectReference reference in GenericFilterConditionAttributes.ReferencedAttributes)
				{
					Jalnora.Genexus.Common.Objects.Attribute att = reference.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
					// An attribute with an enumerated domain gets one clause per enum value. Each
					// clause pairs the equality test with strsearch of the lowercased value
					// description against the lowercased variable, so typing part of a description
					// matches that value. The continue skips the like clause for that attribute.
					if (att.DomainBasedOn != null && att.DomainBasedOn.IsEnumerated)
					{
						foreach (Jalnora.Genexus.Common.CustomTypes.EnumValue enumValue in att.DomainBasedOn.GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.EnumValues>("IDEnumDefinedValues").Values)
						{
							conditions.Add($"({att.Name} = {att.DomainBasedOn.Name}.{enumValue.Name} and strsearch(\"{enumValue.Description.ToLowerInvariant()}\", &{variableName}.ToLower()) <> 0)");
						}
						continue;
					}
					// String types are matched directly. Any other type is converted with ToString
					// first so that like can be applied.
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
						conditions.Add($"{att.Name} like \"%\" + &{variableName} + \"%\"");
					else
						conditions.Add($"{att.Name}.ToString() like \"%\" + &{variableName} + \"%\"");
				}
				return $"{string.Join(" or ", conditions.ToArray())} when not &{variableName}.IsEmpty()";
			}
			return null;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Writes an outer section, a header section holding the title text block, then a body
		/// section with FilterContainerTable, whose first cell holds the attributes. An empty
		/// eventName produces a button with no event bound. The Begin and End calls must stay
		/// paired: three sections and one table are opened and closed.
		/// </summary>
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			sb.Append(BeginSection());
			sb.Append(BeginSection("Section_FiltersHeader"));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(EndSection());
			sb.Append(BeginSection());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "FilterContainerTable"));
			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

			if (ShouldGenerateSearchButton())
			{
				string defaultSearchButton = GenerateSearchButtonWebForm(eventName, settings);

				// Any value other than Right places the button in a new row below the attributes.
				// In either branch a cell is left open, and the closing TD/TR after the if ends
				// it.
				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append("</TD><TD class=\"SearchButtonCell\">");
					sb.Append(defaultSearchButton);
				}
				else
				{
					sb.Append("</TD></TR>");
					sb.Append("<TR><TD class=\"SearchButtonCell\">");
					sb.Append(defaultSearchButton);
				}
			}

			sb.Append("</TD></TR>");
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			sb.Append(EndSection());
			sb.Append(EndSection());
		}

		/// <summary>
		/// Produces an image button when SearchButtonImage is set, otherwise a text button labelled
		/// with the Search setting. The tooltip becomes an alt attribute only when it is non-empty.
		/// </summary>
		private static string GenerateSearchButtonWebForm(string eventName, WebPanelDesignerSettings settings)
		{
			string defaultSearchButton;
			if (settings.SearchButtonImage != null)
			{
				Dictionary<string, object> imageProperties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
				{
					imageProperties.Add("alt", settings.SearchButtonTooltip);
				}
				defaultSearchButton = Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Empty, settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), eventName, settings.SearchButtonTooltip, imageProperties);
			}
			else
			{
				defaultSearchButton = Jalnora.Genexus.Common.Helpers.WebForm.Button(string.Empty, settings.SearchButtonClass.ToString(), settings.Search, eventName);
			}

			return defaultSearchButton;
		}

		/// <summary>
		/// Expects the parent to be a BaseGridNode. The search button is wired to the grid's
		/// GridSearch event only when the grid generates a grid search; otherwise it gets an empty
		/// event name.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			BaseGridNode grid = Parent as BaseGridNode;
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
		/// Each VariableNode child contributes its hidden markup, and all of it is wrapped in a
		/// single section.
		/// </summary>
		internal string GetHiddenWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(BeginSection());
			// Only children that are VariableNode are included; children of other types are skipped.
			foreach (VariableNode v in Children.OfType<VariableNode>())
			{
				sb.Append(v.GetHiddenWebForm());
			}
			sb.Append(EndSection());
			return sb.ToString();
		}

		/// <summary>
		/// Responsive counterpart of GetWebForm. The outer table uses the MainFilterResponsiveTable
		/// name and the SearchButtonResponsiveSizes setting, and its first cell holds the layout
		/// named from FilterContainerTable. Button placement follows the same Right-or-below rule.
		/// The trailing EndTableRow closes whichever row is still open.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			WebFormNode rootNode = FormDesignerPart.RootElement as WebFormNode;

			StringBuilder sb = new StringBuilder();

			string mainFilterContainerTableName = GetControlNameFromId("MainFilterResponsiveTable");

			sb.Append(BeginResponsiveTable(settings.SearchButtonResponsiveSizes, mainFilterContainerTableName, "FilterContainerTable"));
			sb.Append(BeginTableRow());
			sb.Append(BeginTableCell());

			string mainFilterLayoutName = GetControlNameFromId("FilterContainerTable");

			// The inner layout name is resolved and added to the root node's NonDeletableTables
			// before the attributes are generated into that same layout.
			rootNode.NonDeletableTables.Add(mainFilterLayoutName);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(mainFilterLayoutName, ResponsiveSizes, this, ref sb, webFormPart);

			sb.Append(EndTableCell());

			if (ShouldGenerateSearchButton())
			{
				string searchButton = GenerateSearchButtonAbstractForm(settings);

				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append(BeginTableCell());
				}
				else
				{
					sb.Append(EndTableRow());
					sb.Append(BeginTableRow());
					sb.Append(BeginTableCell());
				}

				sb.Append(searchButton);
				sb.Append(EndTableCell());
			}

			sb.Append(EndTableRow());
			sb.Append(EndTable());
			return sb.ToString();
		}

		/// <summary>
		/// Unlike the table-based form, this always binds the button to the grid's GridSearch
		/// event. Like GetWebForm, it expects a BaseGridNode parent. The image variant passes the
		/// event through the eventGX entry and always sets title, even when empty; alt is added
		/// only for a non-empty tooltip. Both variants use the SearchButtonControl name.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string abstractSearchButton;
			string gridSearchEventName = (string)(Parent as BaseGridNode).GetEventNameFromId("GridSearch");

			if (settings.SearchButtonImage != null)
			{
				Dictionary<string, object> res = new Dictionary<string, object>();
				res.Add("eventGX", gridSearchEventName);
				res.Add("title", settings.SearchButtonTooltip);
				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
				{
					res.Add("alt", settings.SearchButtonTooltip);
				}

				abstractSearchButton = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), res);
			}
			else
			{
				abstractSearchButton = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, gridSearchEventName);
			}

			return abstractSearchButton;
		}

		/// <summary>
		/// Writes the AdvancedFilters child's code first, when that child exists, and then the
		/// filter initialization of each element matched by .//Variable, in the order
		/// SelectElements returns them.
		/// </summary>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			AdvancedFilters advancedFilters = GetChildByType<Nodes.AdvancedFilters>();
			if (advancedFilters != null)
			{
				advancedFilters.AppendBeforeLoadGridStateInitializationCode(sbStart);
			}
			foreach (VariableNode v in SelectElements(".//Variable"))
			{
				v.AppendFilterInitializationCode(sbStart);
			}
		}

		/// <summary>
		/// After the AdvancedFilters code, each Variable element writes its multiple-filter start
		/// code. It also writes a previous-value assignment when the grid asks for previous-value
		/// filters. The grid flag is read once, before the loop.
		/// </summary>
		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			AdvancedFilters advancedFilters = GetChildByType<AdvancedFilters>();
			if (advancedFilters != null)
			{
				advancedFilters.AppendAfterLoadGridStateInitializationCode(sbStart);
			}
			bool mergedFilters = GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();
			foreach (VariableNode v in SelectElements(".//Variable"))
			{
				v.AppendMultipleFiltersStartCode(sbStart);
				if (mergedFilters)
				{
					v.AppendPreviousValueFilterAssignment(sbStart);
				}
			}
		}

		/// <summary>
		/// Returns false only when HideSearchButton is set and the root form also has automatic
		/// refresh. For example, HideSearchButton true without automatic refresh still yields a
		/// button.
		/// </summary>
		public bool ShouldGenerateSearchButton()
		{
			return !(((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).HideSearchButton && ((WebFormNode)FormDesignerPart.RootElement).HasAutomaticRefresh());
		}

		/// <summary>
		/// Returns null when no BaseGridNode ancestor is found.
		/// </summary>
		private string GetGenericFilterVariableName()
		{
			if (GetParent<BaseGridNode>() is BaseGridNode grid)
			{
				return (string)grid.GetVariableNameFromId("GenericFilter");
			}
			return null;
		}

		/// <summary>
		/// Requires both the WebPanelResponsive generator and a layout object that reports
		/// SupportsGenericFilters.
		/// </summary>
		private bool LayoutSupportsGenericFilters()
		{
			return (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.WebPanelResponsive) && ((WebFormNode)FormDesignerPart.RootElement).GetLayoutObject().SupportsGenericFilters;
		}

		internal bool ShouldIncludeGenericFilter()
		{
			return IncludeGenericFilter && LayoutSupportsGenericFilters();
		}

		/// <summary>
		/// Checks run in order. Visible detailed filters plus an enabled generic filter give
		/// Combined. The generic filter alone gives OnlyGeneric. Detailed filters alone give
		/// OnlyDetailed. Otherwise the result is NoFilters.
		/// </summary>
		public FilterLayoutEnum GetFiltersLayout()
		{
			if (HasVisibleDetailedFilters() && ShouldIncludeGenericFilter())
			{
				return FilterLayoutEnum.Combined;
			}
			else
			if (ShouldIncludeGenericFilter())
			{
				return FilterLayoutEnum.OnlyGeneric;
			}
			else
			if (HasVisibleDetailedFilters())
			{
				return FilterLayoutEnum.OnlyDetailed;
			}
			else
			{
				return FilterLayoutEnum.NoFilters;
			}
		}

		/// <summary>
		/// True when any element matched by .//Variable is visible. With no matches, Any returns
		/// false.
		/// </summary>
		internal bool HasVisibleDetailedFilters()
		{
			return SelectElements(".//Variable").Any(delegate (BaseDesignerNode v) { return (v as VariableNode).Visible; });
		}

		public override int GetHelpPageId()
		{
			return 20000;
		}
	}
}
