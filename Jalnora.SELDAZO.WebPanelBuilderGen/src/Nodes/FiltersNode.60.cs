/*
 * Models the filter area attached to a grid in the web panel designer. It exposes filter
 * properties whose defaults and visibility are resolved from the designer settings, from the
 * parent grid's visible columns and from the root form's layout generator. It renders the filters
 * as either a classic table web form (GetWebForm) or a responsive abstract form
 * (GetAbstractWebForm), placing the search button beside or below the filter fields. It also
 * appends Start-event initialization code through its AdvancedFilters child and its descendant
 * VariableNode elements. Most members read settings and the root WebFormNode through
 * FormDesignerPart, and several assume the parent is a BaseGridNode.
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
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using WebPanelDesignerException = Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The three ControlDef ids are resolved to concrete control names through GetControlNameFromId
	/// in the responsive form code; the "{InternalName}" part of each pattern keeps the names
	/// distinct when a form has several filter nodes.
	/// </summary>
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
	[ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "FilterContainerTable_{InternalName}", true)]
	[ControlDef("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "SearchButtonControl_{InternalName}", true)]
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "MainFilterResponsiveTable_{InternalName}", true)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Properties

		/// <summary>
		/// Only Left or Top are offered; the default comes from the settings'
		/// FilterDescriptionLayout through GetDefaultValue.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(Values = "{Left;Top}")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		/// <summary>
		/// May reference no procedure; when unset, the default is the settings'
		/// DefaultSummaryGenerator.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
		[NodePropertyDefinition]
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

		/// <summary>
		/// IsVisibleProperty shows this only when the layout supports generic filters.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		[Category("Generic Filter")]
		public bool IncludeGenericFilter
		{
			get { return GetPropertyValue<bool>("IncludeGenericFilter"); }
			set { SetPropertyValue("IncludeGenericFilter", value); }
		}

		/// <summary>
		/// The default list is computed by GetConditionAttributesDefaultValue from the parent
		/// grid's visible columns and variables.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[NodePropertyDefinition(NotNull = false)]
		[Category("Generic Filter")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
			set { SetPropertyValue("GenericFilterConditionAttributes", value); }
		}

		/// <summary>
		/// The resolver names GenericFilterConditionAttributes, and the default condition text is
		/// built from that list by GetGenericFilterConditionDefaultValue.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[NodePropertyDefinition]
		[Category("Generic Filter")]
		public ConditionType GenericFilterCondition
		{
			get { return GetPropertyValue<ConditionType>("GenericFilterCondition"); }
			set { SetPropertyValue("GenericFilterCondition", value); }
		}

		[BaseDesignerNodeDefaultValueResolver((string)null)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[NodePropertyDefinition]
		[Category("Generic Filter")]
		public string GenericFilterInviteMessage
		{
			get { return GetPropertyValue<string>("GenericFilterInviteMessage"); }
			set { SetPropertyValue("GenericFilterInviteMessage", value); }
		}

		/// <summary>
		/// Uses a static default of true; GetDefaultValue has no case for this property.
		/// </summary>
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[NodePropertyDefinition]
		[Category("Generic Filter")]
		public bool GenericFilterSaveState
		{
			get { return GetPropertyValue<bool>("GenericFilterSaveState"); }
			set { SetPropertyValue("GenericFilterSaveState", value); }
		}

		/// <summary>
		/// Shown only under the responsive generator; when the helper yields no default,
		/// GetDefaultValue reports that none exists.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#endregion
		#region Handling dynamic visibility of properties

		/// <summary>
		/// Any property name not handled here raises WebPanelDesignerException with the name and
		/// this node's path, so a new property carrying a visible resolver needs a case added.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "IncludeGenericFilter":
					{
						return LayoutSupportsGenericFilters();
					}
				case "GenericFilterConditionAttributes":
				case "GenericFilterCondition":
				case "GenericFilterSaveState":
				case "GenericFilterInviteMessage":
					{
						// The generic filter detail properties need both layout support and
						// IncludeGenericFilter set, so unchecking the flag hides all four.
						return LayoutSupportsGenericFilters() && IncludeGenericFilter;
					}
				case "ResponsiveSizes":
					{
						// Assumes the root element is a WebFormNode; otherwise the cast yields
						// null and the member access throws.
						return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
					}
				default:
					{
						throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
					}
			}
		}

		#endregion

		#region Handling dynamic default value of properties

		/// <summary>
		/// Returns true with value filled for every handled name except ResponsiveSizes, which
		/// returns false when the helper gives null; unknown names throw. Settings are read up
		/// front even for cases that compute their value elsewhere.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			switch (propertyName)
			{
				case "DescriptionsLayout":
					value = settings.FilterDescriptionLayout;
					return true;
				case "SummaryGenerator":
					value = settings.DefaultSummaryGenerator;
					return true;
				case "SummaryEmptyStateMessage":
					value = settings.SummaryEmptyStateMessage;
					return true;
				case "IncludeGenericFilter":
					value = settings.IncludeGenericFilter;
					return true;
				case "GenericFilterInviteMessage":
					value = settings.GenericFilterInviteMessage;
					return true;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return value != null;
				case "GenericFilterConditionAttributes":
					value = GetConditionAttributesDefaultValue();
					return true;
				case "GenericFilterCondition":
					value = GetGenericFilterConditionDefaultValue();
					return true;
				default:
					throw new WebPanelDesignerException(
							string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Builds the default search attribute list: visible grid attributes of character, varchar,
		/// long varchar or numeric type, then visible grid variables loaded from string-typed
		/// attributes. Formulas and duplicates by key are skipped. If the parent is not a
		/// BaseGridNode, the list is empty.
		/// </summary>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList attList = new AttributeReferenceList();
			BaseGridNode gridNode = this.Parent as BaseGridNode;

			if (gridNode != null)
			{
				KBModel model = ((FormDesignerPart)FormDesignerPart).Model;

				foreach (IGridAttributeNode gridAtt in gridNode.GridAttributes.Where((IGridAttributeNode att) => att.Visible))
				{
					bool attAlreadyInList = false;
					Jalnora.Genexus.Common.Objects.Attribute att = gridAtt.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;

					// Formula attributes are excluded by checking the "idATTISFORMULA" property.
					if (att.GetPropertyValue<bool>("idATTISFORMULA"))
					{
						continue;
					}

					if (att.Type == Jalnora.Genexus.Common.eDBType.CHARACTER || att.Type == Jalnora.Genexus.Common.eDBType.VARCHAR || att.Type == Jalnora.Genexus.Common.eDBType.LONGVARCHAR || att.Type == Jalnora.Genexus.Common.eDBType.NUMERIC)
					{
						// All over an empty list is true, so the first attribute is always added;
						// if two grid columns reference the same attribute, the second finds a
						// matching EntityKey and is skipped.
						attAlreadyInList = !attList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey);

						if (attAlreadyInList)
						{
							continue;
						}

						// Grid attributes reuse the column's own reference, whereas variables
						// below get a new reference built from the resolved attribute.
						attList.ReferencedAttributes.Add(gridAtt.Attribute);
						continue;
					}
				}

				foreach (var v in gridNode.GridVariables.Where((IGridVariableNode v) => v.ShouldLoadFromAttribute() && v.Visible))
				{
					bool attAlreadyInList = false;
					Jalnora.Genexus.Common.Objects.Attribute att = v.BasedOn.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;

					if (att.GetPropertyValue<bool>("idATTISFORMULA"))
					{
						continue;
					}

					// Unlike grid attributes, numeric attributes behind variables are not added.
					if (att.Type == Jalnora.Genexus.Common.eDBType.CHARACTER || att.Type == Jalnora.Genexus.Common.eDBType.VARCHAR || att.Type == Jalnora.Genexus.Common.eDBType.LONGVARCHAR)
					{
						// Duplicates are detected by comparing the variable's BasedOn key with the
						// keys already collected, so a variable based on an attribute already
						// taken from a grid column is skipped.
						attAlreadyInList = !attList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != v.BasedOn.ObjKey);

						if (attAlreadyInList)
						{
							continue;
						}

						attList.ReferencedAttributes.Add(new KBObjectReference(att));
						continue;
					}
				}
			}

			return attList;
		}

		/// <summary>
		/// Produces a condition string with one clause per selected attribute, joined by or.
		/// Example with variable name Search, string attribute Name and numeric attribute Id: Name
		/// like "%" + &amp;Search + "%" or Id.ToString() like "%" + &amp;Search + "%" when not
		/// &amp;Search.IsEmpty().
		/// </summary>
		private string GetGenericFilterConditionDefaultValue()
		{
			if (this.GenericFilterConditionAttributes.ReferencedAttributes.Count > 0)
			{
				KBModel model = ((FormDesignerPart)FormDesignerPart).Model;
				string genericVariableName = GetGenericFilterVariableName();
				List<string> condition = new List<string>();

				foreach (KBObjectReference refAtt in this.GenericFilterConditionAttributes.ReferencedAttributes)
				{
					Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)refAtt.GetKBObject(model);

					// For an enumerated domain, one clause is emitted per enum value. Each clause
					// matches the attribute against that value and checks the lowercased
					// description against the lowercased search text, so users can search by the
					// displayed description.
					if (att.DomainBasedOn != null && att.DomainBasedOn.IsEnumerated)
					{
						foreach (EnumValue enumValue in att.DomainBasedOn.GetPropertyValue<EnumValues>("IDEnumDefinedValues").Values)
						{
							condition.Add(
								"(" + att.Name + " = " + att.DomainBasedOn.Name + "." + enumValue.Name + " and strsearch(\"" +
								enumValue.Description.ToLowerInvariant() + "\", &" + genericVariableName + ".ToLower()) <> 0)"
								);
						}
						// Enumerated attributes get only the per-value clauses, never a like
						// clause.
						continue;
					}

					// Non-string types are converted with ToString() so that like can be applied
					// to them.
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
					{
						condition.Add(att.Name + " like \"%\" + &" + genericVariableName + " + \"%\"");
					}
					else
					{
						condition.Add(att.Name + ".ToString() like \"%\" + &" + genericVariableName + " + \"%\"");
					}
				}

				// The trailing when guard means the condition applies only when the search
				// variable has a value.
				return string.Join(" or ", condition.ToArray()) + " when not &" + genericVariableName + ".IsEmpty()";
			}

			// With no attributes selected there is no default condition.
			return null;
		}
		#endregion

		#region Implementation of IGetRowsCells

		/// <summary>
		/// Row and cell layout is computed entirely by WebFormHelper from this node.
		/// </summary>
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		#endregion

		#region IWebFormGenerator Members

		/// <summary>
		/// Emits an outer section holding a header section with the title text from
		/// settings.Filters, then a body section with a one-row FilterContainerTable whose first
		/// cell holds the attribute fields. The search button goes in a second cell on the same row
		/// when the layout is "Right", otherwise in a new row. The closing TD/TR after the if ends
		/// whichever cell is open last.
		/// </summary>
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(WebForm.BeginTable("", "FilterContainerTable"));
			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

			if (ShouldGenerateSearchButton())
			{
				string searchButton = GenerateSearchButtonWebForm(eventName, settings);

				// Only the exact value "Right" puts the button beside the fields; any other
				// setting places it on its own row below.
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
			sb.Append(WebForm.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		/// <summary>
		/// Parameters arrive as object and are cast back to string and WebPanelDesignerSettings.
		/// Without a configured image a text button labelled settings.Search is produced; with one,
		/// an image whose alt attribute is set only when a tooltip exists.
		/// </summary>
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			string img;

			if (((WebPanelDesignerSettings)settings).SearchButtonImage == null)
			{
				img = WebForm.Button("", ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).Search, (string)eventName);
			}
			else
			{
				Dictionary<string, object> attribs = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
				{
					attribs.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
				}

				img = WebForm.Image("", ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(), (string)eventName, ((WebPanelDesignerSettings)settings).SearchButtonTooltip, attribs);
			}

			return img;
		}


		/// <summary>
		/// Requires the parent to be a BaseGridNode. The button is bound to the grid's "GridSearch"
		/// event only when the grid generates grid search; otherwise it gets an empty event name.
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
		/// Wraps the hidden form of each direct VariableNode child in one section; other child
		/// kinds are ignored.
		/// </summary>
		internal string GetHiddenWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

			foreach (object child in this.Children)
			{
				VariableNode variable = child as VariableNode;
				if (variable != null)
				{
					sb.Append(variable.GetHiddenWebForm());
				}
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			return sb.ToString();
		}

		/// <summary>
		/// Responsive counterpart of the classic form: a table sized by
		/// settings.SearchButtonResponsiveSizes with the filter fields in the first cell and the
		/// button placed beside or below by the same "Right" rule.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			WebFormNode webform = ((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode;
			StringBuilder sb = new StringBuilder();

			sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			string filterTableName = GetControlNameFromId("FilterContainerTable");

			// Registers the filter table name on the root form's NonDeletableTables as a side
			// effect of generating this form.
			webform.NonDeletableTables.Add(filterTableName);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(filterTableName, ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(WebLayoutHelper.EndTableCell());

			if (ShouldGenerateSearchButton())
			{
				string searchButton = GenerateSearchButtonAbstractForm(settings);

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
		/// Always binds to the grid's "GridSearch" event, even when the grid does not generate grid
		/// search, unlike the classic form. The image variant carries the event in an eventGX
		/// attribute along with title and optional alt; the button variant passes it directly.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string eventGX = (this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");

			string searchButton;

			if (settings.SearchButtonImage != null)
			{
				Dictionary<string, object> attribs = new Dictionary<string, object>();

				attribs.Add("eventGX", eventGX);
				attribs.Add("title", settings.SearchButtonTooltip);

				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
				{
					attribs.Add("alt", settings.SearchButtonTooltip);
				}

				searchButton = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), attribs);
			}
			else
			{
				searchButton = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, eventGX);
			}

			return searchButton;
		}

		#endregion

		#region Handling editor validation

		/// <summary>
		/// Appends, in this order, the AdvancedFilters child's pre-load code (if that child exists)
		/// and each descendant variable's filter initialization code.
		/// </summary>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			AdvancedFilters syncMode = base.GetChildByType<AdvancedFilters>();
			if (syncMode != null)
			{
				syncMode.AppendBeforeLoadGridStateInitializationCode(sbStart);
			}

			foreach (VariableNode variable in base.SelectElements(".//Variable"))
			{
				variable.AppendFilterInitializationCode(sbStart);
			}
		}

		/// <summary>
		/// After grid state loads, the AdvancedFilters child's code comes first, then for each
		/// descendant variable its multiple-filter start code, followed by its previous-value
		/// assignment when the parent grid requests previous-value filters. Requires a BaseGridNode
		/// ancestor.
		/// </summary>
		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			AdvancedFilters syncMode = base.GetChildByType<AdvancedFilters>();
			if (syncMode != null)
			{
				syncMode.AppendAfterLoadGridStateInitializationCode(sbStart);
			}

			bool generatePrevValueFilters = (base.GetParent<BaseGridNode>()).ShouldGeneratePreviousValueFilters();

			foreach (VariableNode variable in base.SelectElements(".//Variable"))
			{
				variable.AppendMultipleFiltersStartCode(sbStart);
				if (generatePrevValueFilters)
				{
					variable.AppendPreviousValueFilterAssignment(sbStart);
				}
			}
		}

		#endregion

		/// <summary>
		/// The button is omitted only when the settings hide it and the form also refreshes
		/// automatically; if either condition is false it is generated.
		/// </summary>
		public bool ShouldGenerateSearchButton()
		{
			return !((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().HideSearchButton ||
				   !(((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).HasAutomaticRefresh();
		}

		/// <summary>
		/// Returns null when there is no grid ancestor.
		/// </summary>
		private string GetGenericFilterVariableName()
		{
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();

			if (gridNode == null)
			{
				return null;
			}

			return gridNode.GetVariableNameFromId("GenericFilter");
		}

		/// <summary>
		/// Generic filters need both the responsive generator and a layout object that declares
		/// support for them.
		/// </summary>
		private bool LayoutSupportsGenericFilters()
		{
			return ((((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive &&
				(((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).GetLayoutObject().SupportsGenericFilters);
		}

		internal bool ShouldIncludeGenericFilter()
		{
			return IncludeGenericFilter && LayoutSupportsGenericFilters();
		}

		/// <summary>
		/// Maps two flags to a layout: generic plus visible detailed gives Combined, generic only
		/// gives OnlyGeneric, detailed only gives OnlyDetailed, and neither gives NoFilters.
		/// </summary>
		public FilterLayoutEnum GetFiltersLayout()
		{
			if (ShouldIncludeGenericFilter())
			{
				if (HasVisibleDetailedFilters())
				{
					return FilterLayoutEnum.Combined;
				}
				else
				{
					return FilterLayoutEnum.OnlyGeneric;
				}
			}
			else if (HasVisibleDetailedFilters())
			{
				return FilterLayoutEnum.OnlyDetailed;
			}
			else
			{
				return FilterLayoutEnum.NoFilters;
			}
		}

		/// <summary>
		/// Checks all descendant Variable elements and is true when at least one is visible.
		/// </summary>
		internal bool HasVisibleDetailedFilters()
		{
			return SelectElements(".//Variable").Any(v => (v as VariableNode).Visible);
		}

		public override int GetHelpPageId()
		{
			return 20000;
		}
	}
}
