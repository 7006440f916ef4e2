/*
 * Defines the Filters node that sits under a grid in the web panel designer and turns its filter
 * variables into generated form markup and Start-event code. Its properties take defaults from
 * WebPanelDesignerSettings through GetDefaultValue and are shown or hidden through
 * IsVisibleProperty, mostly by whether the root WebFormNode uses the Tablet generator and its
 * layout supports generic filters. GetWebForm emits a classic section-and-table form, while
 * GetAbstractWebForm emits a responsive table; both put the filter attributes in one cell and
 * place the search button beside or below it according to SearchButtonLayout. When generic
 * filtering is on, the default condition is built from the parent grid's visible columns. The two
 * Append methods write initialization code for every descendant Variable node into a shared
 * Start-event builder.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.LayoutGeneration;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.ObjectProcessing;
using Jalnora.SELDAZO.Properties.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.UIServices;
using Jalnora.SELDAZO.WebPanelBuilderGen.WorkWithPlus;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Types;
using LanviRa.Resources;
using LanviRa.Properties;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The three ControlDef ids are the ones GetAbstractWebForm and
	/// GenerateSearchButtonAbstractForm pass to GetControlNameFromId, so an id renamed here must be
	/// renamed there too.
	/// </summary>
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
	[ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.ControlNeededInWebpanelDLL, "FilterContainerTable_{InternalName}", true)]
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.ControlNeededInWebpanelDLL, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDef("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.ControlNeededInWebpanelDLL, "SearchButtonControl_{InternalName}", true)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		/// <summary>
		/// Accepts Left or Top; the default comes from settings.FilterDescriptionLayout through
		/// GetDefaultValue.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(Values = "{Left;Top}")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		/// <summary>
		/// Holds a Procedure reference or none; its default is settings.DefaultSummaryGenerator.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference SummaryGenerator
		{
			get { return GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
			set { SetPropertyValue("SummaryGenerator", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string SummaryEmptyStateMessage
		{
			get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); }
			set { SetPropertyValue("SummaryEmptyStateMessage", value); }
		}


		#region Generic Filter Properties
		/// <summary>
		/// Shown only when LayoutSupportsGenericFilters is true; the other Generic Filter
		/// properties also need this flag set before they become visible.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("")]
		public bool IncludeGenericFilter
		{
			get { return GetPropertyValue<bool>("IncludeGenericFilter"); }
			set { SetPropertyValue("IncludeGenericFilter", value); }
		}

		/// <summary>
		/// The default is computed by GetConditionAttributesDefaultValue from the parent grid's
		/// visible columns.
		/// </summary>
		[Category("Generic Filter")]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = true, AllowMissingObject = false)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
			set { SetPropertyValue("GenericFilterConditionAttributes", value); }
		}

		/// <summary>
		/// The default is produced by GetGenericFilterConditionDefaultValue, which reads the
		/// current GenericFilterConditionAttributes, so the two values stay linked.
		/// </summary>
		[Category("Generic Filter")]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
		[NodePropertyDefinition]
		public ConditionType GenericFilterCondition
		{
			get { return GetPropertyValue<ConditionType>("GenericFilterCondition"); }
			set { SetPropertyValue("GenericFilterCondition", value); }
		}

		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		public string GenericFilterInviteMessage
		{
			get { return GetPropertyValue<string>("GenericFilterInviteMessage"); }
			set { SetPropertyValue("GenericFilterInviteMessage", value); }
		}

		/// <summary>
		/// Uses a plain DefaultValue instead of a resolver, which is why GetDefaultValue has no
		/// case for it.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[DefaultValue(true)]
		public bool GenericFilterSaveState
		{
			get { return GetPropertyValue<bool>("GenericFilterSaveState"); }
			set { SetPropertyValue("GenericFilterSaveState", value); }
		}
		#endregion

		/// <summary>
		/// Visible only for the Tablet generator; the default comes from the attributes-section
		/// helper.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		/// <summary>
		/// Every property carrying a visible resolver needs a case here, because an unknown name
		/// throws WebPanelDesignerException with the name and node Path.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					return ( FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Tablet;
				case "IncludeGenericFilter":
					return LayoutSupportsGenericFilters();
				case "GenericFilterCondition":
				case "GenericFilterInviteMessage":
				case "GenericFilterSaveState":
				case "GenericFilterConditionAttributes":
					// Generic filter details are hidden whenever the layout cannot support them,
					// even if IncludeGenericFilter is still true.
					if (LayoutSupportsGenericFilters())
						return IncludeGenericFilter;
					else
						return false;
				default:
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// Returns true when value holds a default. Only ResponsiveSizes can report false, which
		/// happens when the helper yields null. An unhandled property name throws, so a new
		/// property with a default resolver needs a case here.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			switch (propertyName)
			{
				case "DescriptionsLayout":
					value = settings.FilterDescriptionLayout;
					break;
				case "SummaryGenerator":
					value = settings.DefaultSummaryGenerator;
					break;
				case "SummaryEmptyStateMessage":
					value = settings.SummaryEmptyStateMessage;
					break;
				case "IncludeGenericFilter":
					value = settings.IncludeGenericFilter;
					break;
				case "GenericFilterInviteMessage":
					value = settings.GenericFilterInviteMessage;
					break;
				case "GenericFilterConditionAttributes":
					value = GetConditionAttributesDefaultValue();
					break;
				case "GenericFilterCondition":
					value = GetGenericFilterConditionDefaultValue();
					break;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return value != null;
				default:
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
			return true;
		}

		/// <summary>
		/// Collects each visible grid attribute that is not a formula and has one of four type
		/// codes, then each visible variable loaded from an attribute that is not a formula and has
		/// one of three of those codes. Entries are deduplicated by entity key. If the parent is
		/// not a BaseGridNode, the list comes back empty.
		/// </summary>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			var attRefs = new AttributeReferenceList();

			BaseGridNode grid = Parent as BaseGridNode;
			if (grid != null)
			{
				foreach (IGridAttributeNode att in grid.GridAttributes.Where(att => att.Visible))
				{
					Attribute attr = att.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
					if (!attr.GetPropertyValue<bool>("idATTISFORMULA") && (attr.Type == (eDBType)5 || attr.Type == (eDBType)8 || attr.Type == (eDBType)13 || attr.Type == (eDBType)4))
					{
						// Skips an attribute already listed, so a grid column and a variable based
						// on the same attribute add only one entry.
						if (attRefs.ReferencedAttributes.All(refAtt => refAtt.EntityKey != att.Attribute.EntityKey))
						{
							attRefs.ReferencedAttributes.Add(att.Attribute);
						}
					}
				}

				// Variables are resolved through BasedOn, and a new reference is built from the
				// resolved attribute; the duplicate check compares against BasedOn.ObjKey.
				foreach (IGridVariableNode v in grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
				{
					Attribute attr = v.BasedOn.GetTypedObject(FormDesignerPart.Model) as Attribute;
					if (!attr.GetPropertyValue<bool>("idATTISFORMULA") && (attr.Type == (eDBType)5 || attr.Type == (eDBType)8 || attr.Type == (eDBType)13))
					{
						if (attRefs.ReferencedAttributes.All(refAtt => refAtt.EntityKey != v.BasedOn.ObjKey))
						{
							attRefs.ReferencedAttributes.Add(new KBObjectReference(attr));
						}
					}
				}
			}
			return attRefs;
		}

		/// <summary>
		/// Builds one clause per condition attribute, joins them with " or " and appends a guard.
		/// For a string attribute Name, a numeric attribute Id and variable Search, the result is:
		/// Name like "%" + &amp;Search + "%" or Id.ToString() like "%" + &amp;Search + "%" when not
		/// &amp;Search.IsEmpty(). Returns null when no attributes are referenced.
		/// </summary>
		private string GetGenericFilterConditionDefaultValue()
		{
			if (GenericFilterConditionAttributes.ReferencedAttributes.Count > 0)
			{
				KBModel model = FormDesignerPart.Model;
				string variableName = GetGenericFilterVariableName();
				List<string> rowFilter = new List<string>();
				foreach (Attribute att in GenericFilterConditionAttributes.ReferencedAttributes.Select(x => x.GetKBObject(model) as Attribute))
				{
					Domain attDomain;
					// An enumerated domain produces one clause per enum value, matching when the
					// lowercased search text occurs in that value's lowercased description, so
					// users can search by the displayed text instead of the stored value.
					if (att.DomainBasedOn != null && (attDomain = att.DomainBasedOn as Domain) != null && attDomain.IsEnumerated)
					{
						EnumValues values = attDomain.GetPropertyValue<EnumValues>("IDEnumDefinedValues");
						foreach (EnumValue value in values.Values)
						{
							List<string> conditions = new List<string>();
							conditions.Add("(");
							conditions.Add(att.Name);
							conditions.Add(" = ");
							conditions.Add(attDomain.Name);
							conditions.Add(".");
							conditions.Add(value.Name);
							conditions.Add(" and strsearch(\"");
							conditions.Add(value.Description.ToLowerInvariant());
							conditions.Add("\", &");
							conditions.Add(variableName);
							conditions.Add(".ToLower()) <> 0)");
							rowFilter.Add(string.Concat(conditions.ToArray()));
						}
						// Enumerated attributes get no like clause of their own.
						continue;
					}

					// Non-string attributes are converted with ToString() so that like can be
					// applied to them.
					if (Helpers.IsStringDataType(att.Type))
						rowFilter.Add(att.Name + " like \"%\" + &" + variableName + " + \"%\"");
					else
						rowFilter.Add(att.Name + ".ToString() like \"%\" + &" + variableName + " + \"%\"");
				}

				return string.Join(" or ", rowFilter.ToArray()) + " when not &" + variableName + ".IsEmpty()";
			}

			return null;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Writes a header section holding the Filters title, then a FilterContainerTable whose
		/// first cell holds the filter attributes. With Right layout the search button goes in a
		/// second cell of the same row; otherwise the row is closed and a new row opens for the
		/// button. In both cases the final closing tags close whichever cell is open.
		/// </summary>
		private void GenerateFiltersWebForm(string eventName, ref System.Text.StringBuilder sb, WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable("", "FilterContainerTable"));
			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");
			if (ShouldGenerateSearchButton())
			{
				string searchButton = GenerateSearchButtonWebForm(eventName, settings);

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
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		/// <summary>
		/// Both parameters are typed object and cast inside, so settings must be a
		/// WebPanelDesignerSettings and eventName a string. An image button is produced when
		/// SearchButtonImage is set, with alt added only for a non-empty tooltip; otherwise a text
		/// button captioned with settings.Search.
		/// </summary>
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			WebPanelDesignerSettings designerSettings = (WebPanelDesignerSettings)settings;
			string resultString;
			if (designerSettings.SearchButtonImage != null)
			{
				Dictionary<string, object> attribs = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(designerSettings.SearchButtonTooltip))
				{
					attribs.Add("alt", designerSettings.SearchButtonTooltip);
				}
				resultString = Jalnora.Genexus.Common.Helpers.WebForm.Image("", designerSettings.SearchButtonClass.ToString(), designerSettings.SearchButtonImage.ToString(), (string)eventName, designerSettings.SearchButtonTooltip, attribs);
			}
			else
			{
				resultString = Jalnora.Genexus.Common.Helpers.WebForm.Button("", designerSettings.SearchButtonClass.ToString(), designerSettings.Search, (string)eventName);
			}
			return resultString;
		}

		/// <summary>
		/// Passes the grid's GridSearch event only when the grid generates a grid search; otherwise
		/// the button gets an empty event name.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			BaseGridNode grid = Parent as BaseGridNode;
			if (grid.ShouldGenerateGridSearch())
				GenerateFiltersWebForm(grid.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
			else
				GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
			return sb.ToString();
		}

		/// <summary>
		/// Wraps the hidden form of each direct Variable child in one section.
		/// </summary>
		internal string GetHiddenWebForm(WebFormPart webFormPart)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			// Only the direct children that are variables are included; other children are
			// skipped.
			foreach (VariableNode variable in Children.OfType<VariableNode>())
			{
				sb.Append(variable.GetHiddenWebForm());
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			return sb.ToString();
		}


		/// <summary>
		/// Generates abstract form
		/// </summary>
		/// <param name="webFormPart">Web form part of the object</param>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			WebFormNode layout = FormDesignerPart.RootElement as WebFormNode;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			string container = (string)GetControlNameFromId("FilterContainerTable");
			// Registers the container table as non-deletable on the root layout before the
			// attributes are generated into it.
			layout.NonDeletableTables.Add(container);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(container, ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(WebLayoutHelper.EndTableCell());

			// The cell and row layout for the button matches the classic form: a second cell for
			// Right, a new row otherwise.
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
		/// Always wires the grid's GridSearch event, without the ShouldGenerateGridSearch check
		/// that GetWebForm applies. An image button always gets eventGX and title, and gets alt
		/// only for a non-empty tooltip.
		/// </summary>
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string result;
			string eventGX = (Parent as BaseGridNode).GetEventNameFromId("GridSearch");
			if (settings.SearchButtonImage != null)
			{
				Dictionary<string, object> attribs = new Dictionary<string, object>();
				attribs.Add("eventGX", eventGX);
				attribs.Add("title", settings.SearchButtonTooltip);
				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
				{
					attribs.Add("alt", settings.SearchButtonTooltip);
				}
				result = WebLayoutHelper.Image(GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), attribs);
			}
			else
			{
				result = WebLayoutHelper.Button(GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, eventGX);
			}
			return result;
		}

		/// <summary>
		/// Appends the AdvancedFilters child's before-load code first, if that child exists, then
		/// filter initialization for every Variable at any depth; the hidden form, by contrast,
		/// covers only direct children.
		/// </summary>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(System.Text.StringBuilder sbStart)
		{
			AdvancedFilters filter = GetChildByType<AdvancedFilters>();
			if (filter != null)
			{
				filter.AppendBeforeLoadGridStateInitializationCode(sbStart);
			}
			foreach (VariableNode var in SelectElements(".//Variable"))
			{
				var.AppendFilterInitializationCode(sbStart);
			}
		}

		internal void AppendStartEventAfterLoadStateInitializationCode(System.Text.StringBuilder sbStart)
		{
			AdvancedFilters filter = GetChildByType<AdvancedFilters>();
			if (filter != null)
			{
				filter.AppendAfterLoadGridStateInitializationCode(sbStart);
			}
			// Previous-value assignments are written only when the enclosing grid asks for them,
			// and for each variable they follow its multiple-filter start code.
			bool insideGrid = GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();

			foreach (VariableNode var in SelectElements(".//Variable"))
			{
				var.AppendMultipleFiltersStartCode(sbStart);
				if (insideGrid)
				{
					var.AppendPreviousValueFilterAssignment(sbStart);
				}
			}
		}


		/// <summary>
		/// The button is left out only when HideSearchButton is set and the form refreshes
		/// automatically. For example, hide set without automatic refresh still generates the
		/// button.
		/// </summary>
		public bool ShouldGenerateSearchButton()
		{
			return !FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().HideSearchButton || !(FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh();
		}

		/// <summary>
		/// Returns null when no BaseGridNode ancestor exists; otherwise it returns the grid's
		/// variable name for the GenericFilter id.
		/// </summary>
		private string GetGenericFilterVariableName()
		{
			BaseGridNode grid = GetParent<BaseGridNode>();
			if (grid == null)
			{
				return null;
			}

			return (string)grid.GetVariableNameFromId("GenericFilter");
		}

		/// <summary>
		/// Both the Tablet generator and the layout object's SupportsGenericFilters flag are
		/// required.
		/// </summary>
		private bool LayoutSupportsGenericFilters()
		{
			return ( FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Tablet &&
				( FormDesignerPart.RootElement as WebFormNode).GetLayoutObject().SupportsGenericFilters;
		}

		internal bool ShouldIncludeGenericFilter()
		{
			return IncludeGenericFilter && LayoutSupportsGenericFilters();
		}

		/// <summary>
		/// With generic filtering and visible detailed filters the result is Combined; with generic
		/// only, OnlyGeneric; with visible detailed only, OnlyDetailed; otherwise NoFilters.
		/// </summary>
		public FilterLayoutEnum GetFiltersLayout()
		{
			if (ShouldIncludeGenericFilter() && HasVisibleDetailedFilters())
			{
				return FilterLayoutEnum.Combined;
			}

			if (ShouldIncludeGenericFilter())
			{
				return FilterLayoutEnum.OnlyGeneric;
			}
			if (HasVisibleDetailedFilters())
			{
				return FilterLayoutEnum.OnlyDetailed;
			}
			return FilterLayoutEnum.NoFilters;
		}

		internal bool HasVisibleDetailedFilters()
		{
			// Counts descendant Variable nodes at any depth, and a single visible one is enough.
			return SelectElements(".//Variable").Any(v => (v as VariableNode).Visible);
		}

		public override int GetHelpPageId()
		{
			return 20000;
		}
	}
}
