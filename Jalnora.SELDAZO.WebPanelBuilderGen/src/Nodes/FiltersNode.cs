/*
 * Models the filter area of a grid in a web panel designer and produces both its form markup and
 * the event source code for it. Most decisions switch on GetFiltersLayout, which combines the
 * generic-search flag with the visibility and display target of the filter variables. Layout XML
 * is edited by removing the template sections of unused layouts and splicing in the responsive
 * filter table and summary control. Methods marked BaseDesignerNodeMethodImplementer return source
 * text for the subroutines and events declared in the MethodDef attributes, or null when the
 * matching Should… check is off. The parent must implement IFilterContext, which supplies the
 * layout object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Linq;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System.IO;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using LanviRa.Utils;
using static LanviRa.Utils.Variables;
using LanviRa.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;
using Messages = LanviRa.Resources.Messages;
using MethodCode = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodCode;
using FilterAttribute = Jalnora.SELDAZO.Common.PropertyDefinitions.FilterAttribute;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

	// The first argument of each definition is the id that later code passes to
	// GetVariableNameFromId, GetEventNameFromId or GetControlNameFromId. Most name templates embed
	// the parent's internal name, so the filters of two grids on one panel get distinct names.
	[VariableDef("LanviRaGenericSearchField", VariableVisibilityType_Enum.Internal, "GenericFilter_{ParentInternalName}")]

	[VariableDef("LanviRaGenericSearchField_PreviousValue", VariableVisibilityType_Enum.Internal, "GenericFilter_PreviousValue_{ParentInternalName}")]

	[MethodDef("GridSearch", MethodType_Enum.Data, MethodVisibilityType_Enum.Internal, "'Search({ParentInternalName})'")]

	[MethodDef("SubGridSearch", MethodType_Enum.Helper, MethodVisibilityType_Enum.Control, "'U_Search({ParentInternalName})'")]

	[MethodDef("UpdateFilterSummary", MethodType_Enum.Helper, MethodVisibilityType_Enum.Internal, "'UpdateFilterSummary({ParentInternalName})'")]		

	[MethodDef("CleanFilters", MethodType_Enum.Data, MethodVisibilityType_Enum.Internal, "'CleanFilters({ParentInternalName})'")]

	[MethodDef("FilterSummaryDeletedTag", MethodType_Enum.Data, MethodVisibilityType_Enum.Internal, "FilterTagsUserControl_{ParentInternalName}.TagDeleted")]

	[MethodDef("FixFilterValues", MethodType_Enum.Helper, MethodVisibilityType_Enum.Internal, "'FixFilterValues_{ParentInternalName}'")]

	[ControlDef("FilterTagsUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.External, "FilterTagsUserControl_{ParentInternalName}")]

	[ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "FilterContainerTable_{InternalName}")]

	[ControlDef("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "SearchButtonControl_{InternalName}")]

	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "MainFilterResponsiveTable_{InternalName}")]

	[ChildDefinition(typeof(VariableNode), true, true)]
	[ChildDefinition(typeof(GroupNode), true, true)]
	[ChildDefinition(typeof(ColumnsNode), true, true)]
	[ChildDefinition(typeof(TabsNode), true, true)]
	[ChildDefinition(typeof(LineSeparatorNode), true, true)]
	[ChildDefinition(typeof(ActionNode), true, true)]
	[ChildDefinition(typeof(ActionGroupNode), true, true)]
	[ChildDefinition(typeof(AdvancedFilters), false, true)]

	[VariableDef("FilterTagsCollection", VariableVisibilityType_Enum.Internal, "FilterTagsCollection_{ParentInternalName}")]

	[VariableDef("DeletedTag", VariableVisibilityType_Enum.Internal, "DeletedTag_{ParentInternalName}")]

	[NodeDefinition("Filters", false, "Filters", InternalNameVisible = false)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells, IVariablesDefinitionGenerator, IVariablesGenerator, IDynamicVariablesGenerator, IFiltersComponent, IMethodsGenerator
	{
		#region Controls User Id
		// These ids match the ControlDef attributes above and are resolved through
		// GetControlNameFromId.
		internal static class ControlsId
		{
			public const string FilterContainerTable = "FilterContainerTable";
			public const string SearchButtonControl = "SearchButtonControl";
			public const string MainFilterResponsiveTable = "MainFilterResponsiveTable";
			public const string FilterTagsUserControl = "FilterTagsUserControl";
		}
		#endregion

		#region Variables
		// These ids match the VariableDef attributes for the tag collection and the deleted-tag
		// variable that GetVariables(VariablesPart) yields when tag summaries are on.
		public static class VariablesInternalId
		{
			public const string FilterTagsCollection = "FilterTagsCollection";
			public const string DeletedTag = "DeletedTag";
		}
		#endregion

		#region Events
		// These ids match the MethodDef attributes; each one keys a
		// BaseDesignerNodeMethodImplementer method below and is turned into an event name by
		// GetEventNameFromId.
		public static class EventsInternalId
		{
			public const string UpdateFilterSummary = "UpdateFilterSummary";
			public const string CleanFilters = "CleanFilters";
			public const string FilterSummaryDeletedTag = "FilterSummaryDeletedTag";
			public const string GridSearch = "GridSearch";
			public const string SubGridSearch = "SubGridSearch";
			public const string FixFilterValues = "FixFilterValues";
		}
		#endregion

		// Slot names are the suffixes of the template markers removed in DeleteConditionalBlocks:
		// "Filters" pairs with "//+ If.Filters", "CombinedFilters" with "//+ If.CombinedFilters",
		// and so on.
		internal static class SlotIds
		{
			public const string GridWithFilters = "Filters";
			public const string OnlyGenericFilter = "OnlyGenericFilter";
			public const string OnlyDetailedFilter = "OnlyDetailedFilter";
			public const string CombinedFilters = "CombinedFilters";
			public const string OnlyOffSectionFilter = "OnlyOffSectionFilter";
		}
		// Reuses the parent's FormDesignerPart, so a child node shares the designer part of the
		// node that owns it.
		public FiltersNode(BaseDesignerNode parent)
			: this(parent, parent.FormDesignerPart)
		{
		}

		public FiltersNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		// Limited to Left or Top; when unset, GetDefaultValue takes it from the designer settings'
		// FilterDescriptionLayout.
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(Values = "{Left;Top}")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		// Procedure that builds the filter summary; it may be none. When it is null,
		// ShouldGenerateFilterSummary is false and no summary code or control is produced.
		[KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public KBObjectReference SummaryGenerator
		{
			get { return GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
			set { SetPropertyValue("SummaryGenerator", value); }
		}

		// When non-empty, the UpdateFilterSummary code only calls the summary generator while the
		// filter values collection holds entries, and otherwise shows this text.
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public string SummaryEmptyStateMessage
		{
			get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); }
			set { SetPropertyValue("SummaryEmptyStateMessage", value); }
		}

		// IsVisibleProperty shows this property only when the layout exposes clean-filter
		// controls; its default comes from the general settings.
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		public bool IncludeCleanFiltersAction
		{
			get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
			set { SetPropertyValue("IncludeCleanFiltersAction", value); }
		}

		// Unlike the properties above, the value is read and written through the property
		// definition's shared instance against the node's Attributes bag.
		[NodePropertyDefinition(Definition = typeof(IncludeGenericFilterProperty))]
		public bool IncludeGenericFilter
		{
			get { return IncludeGenericFilterProperty.Instance.GetValue(Attributes); }
			set { IncludeGenericFilterProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(GenericFilterConditionAttributesProperty))]
		public Jalnora.SELDAZO.Common.Types.AttributeReferenceList GenericFilterConditionAttributes
		{
			get { return GenericFilterConditionAttributesProperty.Instance.GetValue(Attributes); }
			set { GenericFilterConditionAttributesProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(GenericFilterConditionProperty))]
		public Jalnora.SELDAZO.Common.Types.ConditionType GenericFilterCondition
		{
			get { return GenericFilterConditionProperty.Instance.GetValue(Attributes); }
			set { GenericFilterConditionProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(GenericFilterInviteMessageProperty))]
		public string GenericFilterInviteMessage
		{
			get { return GenericFilterInviteMessageProperty.Instance.GetValue(Attributes); }
			set { GenericFilterInviteMessageProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(GenericFilterSaveStateProperty))]
		public bool GenericFilterSaveState
		{
			get { return GenericFilterSaveStateProperty.Instance.GetValue(Attributes); }
			set { GenericFilterSaveStateProperty.Instance.SetValue(Attributes, value); }
		}

		// Visible only when the root web form uses the GeneXus generator; the default is computed
		// by WebFormHelper for an attributes section.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		// Resolves visibility for the two properties that declare a visible resolver; any other
		// name throws, so a new resolver attribute needs a matching case here.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus;
                case "IncludeCleanFiltersAction":
                    return LayoutSupportsCleanFiltersAction();
            }
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		// Returns true with a value for each supported property, except ResponsiveSizes, which
		// returns false when the helper yields null. Unsupported names throw. SummaryGenerator has
		// two possible sources: in Description render mode it takes the settings'
		// DefaultSummaryGenerator, and otherwise it uses the fallback procedure below.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			WebPanelDesignerSettings settingsProperties = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return (value != null);
				case "DescriptionsLayout":
					value = settingsProperties.FilterDescriptionLayout;
					return true;
				case "SummaryGenerator":
					value = null;
					// Example: when FilterSummaryRender is Tag, this test fails, the switch
					// breaks, and the value becomes a reference to
					// SELDAZOGetTagCollectionForFilterValues, or stays null if the model lacks it;
					// true is returned either way.
					if (SELDAZOGeneralSettings.Get(Model).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") == FilterSummaryRender_Enum.Description)
					{
						value = settingsProperties.DefaultSummaryGenerator;
						return true;
					}
					break;
				case "SummaryEmptyStateMessage":
					value = settingsProperties.SummaryEmptyStateMessage;
					return true;
				case "IncludeCleanFiltersAction":
					value = SELDAZOGeneralSettings.Get(Model).GetPropertyValue<bool>("IncludeCleanFiltersAction");	
					return true;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
			// Only the SummaryGenerator case breaks out of the switch, and only when the render
			// mode is not Description; every other case returns or throws first. In that case the
			// default falls back to the SELDAZOGetTagCollectionForFilterValues procedure when the
			// model has it.
			Procedure getTagCollectionForFilterValuesProcedure = Procedure.Get(Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
			if (getTagCollectionForFilterValuesProcedure != null)
			{
				value = new KBObjectReference(getTagCollectionForFilterValuesProcedure);
			}


			return true;
			
		}

		// Hidden grid attributes, and references that do not resolve to an Attribute in the model,
		// are never added to the generic search.
		public static bool AddAttributeToGenericFilter(IGridAttributeNode gridAttributeNode, KBModel model)
		{
			if (gridAttributeNode.Visible)
			{
				if (gridAttributeNode.Attribute?.GetKBObject(model) is Attribute att)
				{
					return AddAttributeToGenericFilter(att);
				}
			}
			return false;

		}

		// Formula attributes are excluded, as is any type outside character, varchar, boolean,
		// long varchar and numeric. For example, a date attribute returns false.
		public static bool AddAttributeToGenericFilter(Attribute att)
		{
			return
				!att.GetPropertyValue<bool>("idATTISFORMULA") &&
				(
					att.Type == eDBType.CHARACTER ||
					att.Type == eDBType.VARCHAR ||
					att.Type == eDBType.BOOLEAN ||
					att.Type == eDBType.LONGVARCHAR ||
					att.Type == eDBType.NUMERIC
				);

		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		// Builds the plain web form as nested sections: a header section holding the title text
		// block, then a section holding a one-row table with the filter fields. With the "Right"
		// search layout the button shares that row in a second cell; with any other layout the row
		// is closed and a new row holds the button. The closing "</TD></TR>" after the branch ends
		// whichever row is still open.
		private void GenerateFiltersWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(WebForm.BeginTable("", "FilterContainerTable"));
			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, sb, webFormPart, "Table_NoSkipFilters");

			if (ShouldGenerateSearchButton())
			{
				string buttonContent = GenerateSearchButtonWebForm(settings);
				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append("</TD><TD class=\"SearchButtonCell\">");
					sb.Append(buttonContent);
				}
				else
				{
					sb.Append("</TD></TR>");
					sb.Append("<TR><TD class=\"SearchButtonCell\">");
					sb.Append(buttonContent);

				}
			}
			sb.Append("</TD></TR>");
			sb.Append(WebForm.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		// Without an image the search button is a captioned button; with an image it becomes a
		// clickable image. The "alt" attribute is set only when a tooltip exists. Both variants
		// fire the GridSearch event.
		private string GenerateSearchButtonWebForm(WebPanelDesignerSettings settings)
		{
			string buttonContent;
			if (settings.SearchButtonImage == null)
			{
				buttonContent = WebForm.Button("", settings.SearchButtonClass.ToString(), settings.Search, GetEventNameFromId(EventsInternalId.GridSearch));
			}
			else
			{
				var properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
				{
					properties.Add("alt", settings.SearchButtonTooltip);
				}
				buttonContent = WebForm.Image("", settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), GetEventNameFromId(EventsInternalId.GridSearch), settings.SearchButtonTooltip, properties);
			}

			return buttonContent;
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			GenerateFiltersWebForm(sb, webFormPart);
			return sb.ToString();
		}

		// Emits the hidden form of the VariableNode entries in Children, wrapped in a single
		// section.
		internal string GetHiddenWebForm()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			foreach (VariableNode var in Children.OfType<VariableNode>())
			{
				sb.Append(var.GetHiddenWebForm());
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			return sb.ToString();

		}

		// Binds the tag viewer's TagValues and DeletedTag properties to this grid's two tag
		// variables, with the "&" prefix. The result is parsed with LoadXml by the abstract form
		// update, so it must come back as a single-rooted XML fragment.
		internal string GenerateTagsCollectionUserControlForm()
		{
			var properties = new Dictionary<string, object>
			{
				["TagValues"] = "&" + GetVariableNameFromId(VariablesInternalId.FilterTagsCollection),
				["DeletedTag"] = "&" + GetVariableNameFromId(VariablesInternalId.DeletedTag),
			};

			return WebLayoutHelper.UserControl(Model, GetControlNameFromId(ControlsId.FilterTagsUserControl), "SELDAZOTagsViewer", properties);
		}

		// The steps run in a fixed order. Clean-filter controls are removed first when the action
		// is off, so the layout-specific edits never see them. After those edits, the controls
		// that remain are rewired to the CleanFilters event. Layout control ids are mapped to
		// their per-node names with InternalName before each lookup.
		internal void UpdateFiltersAbstractWebForm(XmlNode gridLayoutDoc, WebFormPart webFormPart)
		{
			LayoutObject layoutConditionHelper = FilterContext.GetLayoutObject();

			if (!ShouldGenerateCleanFilterAction())
			{
				foreach (string controlId in layoutConditionHelper.CleanActionControlList)
				{
					XmlHelpers.RemoveNode(gridLayoutDoc, ".//*[@controlName='" + WebFormHelper.GetLayoutDefiledControlNewControlName(controlId, InternalName) + "']");
				}
			}

			if (layoutConditionHelper.SupportsGenericFilters)
			{
				UpdateFiltersAbstractWebFormWithGenericFilterSupport(gridLayoutDoc, webFormPart);
			}
			else
			{
				UpdateFiltersAbstractWebFormWithNoGenericFilterSupport(gridLayoutDoc, webFormPart);
			}

			if (ShouldGenerateCleanFilterAction())
			{
				foreach (string controlId in layoutConditionHelper.CleanActionControlList)
				{
					XmlNode node = gridLayoutDoc.SelectSingleNode(".//*[@controlName='" + WebFormHelper.GetLayoutDefiledControlNewControlName(controlId, InternalName) + "']");
					if (node != null)
					{
						// Action elements carry the event in an onClickEvent attribute. Other
						// controls keep it inside serialized XML in
						// PATTERN_ELEMENT_CUSTOM_PROPERTIES, so that XML is parsed, the Value of
						// the Property named eventGX is replaced, and the result is written back.
						if (node.Name == "action")
						{
							node.Attributes["onClickEvent"].Value = GetEventNameFromId(EventsInternalId.CleanFilters);
						}
						else
						{
							XmlDocument doc = new XmlDocument();
							doc.LoadXml(node.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value);
							doc.SelectSingleNode("//Name[text() = 'eventGX']/parent::Property/Value").InnerText = GetEventNameFromId(EventsInternalId.CleanFilters);
							node.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = doc.OuterXml;
						}
					}
				}
			}

		}

		// Each layout deletes the template sections of the other layouts. Only OnlyDetailed and
		// Combined set divId, so only they get the generated filter table spliced in; OnlyGeneric
		// and Combined also rename the generic search variable. NoFilters removes the whole filter
		// container and skips the summary step.
		private void UpdateFiltersAbstractWebFormWithGenericFilterSupport(System.Xml.XmlNode gridLayoutDoc, Artech.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			string divId = null;
			FilterLayoutEnum layout = GetFiltersLayout();
			switch (layout)
			{
				case FilterLayoutEnum.NoFilters:
					RemoveFilterGlobalContainerFromLayout(gridLayoutDoc);
					break;

				case FilterLayoutEnum.OnlyGeneric:
					DeleteOnlyDetailedLayout(gridLayoutDoc);
					DeleteCombinedFiltersLayout(gridLayoutDoc);
					DeleteOnlyOffSectionFiltersLayout(gridLayoutDoc);
					UpdateGenericFilterVariableDefinition(gridLayoutDoc);
					break;

				case FilterLayoutEnum.OnlyDetailed:
					DeleteOnlyGenericLayout(gridLayoutDoc);
					DeleteCombinedFiltersLayout(gridLayoutDoc);
					DeleteOnlyOffSectionFiltersLayout(gridLayoutDoc);
					divId = "FiltersContainer_OnlyDetailed";
					break;

				case FilterLayoutEnum.Combined:
					DeleteOnlyDetailedLayout(gridLayoutDoc);
					DeleteOnlyGenericLayout(gridLayoutDoc);
					DeleteOnlyOffSectionFiltersLayout(gridLayoutDoc);
					UpdateGenericFilterVariableDefinition(gridLayoutDoc);
					divId = "FiltersContainer_Combined";
					break;

				case FilterLayoutEnum.OnlyOffSection:
					DeleteCombinedFiltersLayout(gridLayoutDoc);
					DeleteOnlyDetailedLayout(gridLayoutDoc);
					DeleteOnlyGenericLayout(gridLayoutDoc);
					break;
			}

			// The summary text block is removed when there is no summary and replaced by the tag
			// viewer when tags are used. Otherwise it is kept, and the UpdateFilterSummary code
			// sets its Caption.
			if (layout != FilterLayoutEnum.NoFilters)
			{
				if (!ShouldGenerateFilterSummary())
				{
					XmlHelpers.RemoveNode(gridLayoutDoc, "//textblock[@controlName='" + GetFilterSummaryContentControlName() + "']");
				}
				else if (ShouldGenerateFilterSummaryTags())
				{
					XmlDocument doc = new XmlDocument();
					doc.LoadXml(GenerateTagsCollectionUserControlForm());
					// ImportNode is needed because the fragment belongs to a separate XmlDocument
					// and cannot be inserted into the layout document directly.
					XmlNode node = gridLayoutDoc.OwnerDocument.ImportNode(doc.DocumentElement, true);
					WebFormNode.ReplaceNode(XPathExpression.Compile("//textblock[@controlName='" + GetFilterSummaryContentControlName() + "']"), node, gridLayoutDoc);
				}

				if (!string.IsNullOrEmpty(divId))
				{
					XmlDocument doc = new XmlDocument();
					doc.LoadXml(GetAbstractWebForm(webFormPart));
					XmlNode node = gridLayoutDoc.OwnerDocument.ImportNode(doc.DocumentElement, true);
					WebFormNode.ReplaceNode(XPathExpression.Compile("//table[@controlName=\"" + divId + "\"]"), node, gridLayoutDoc);
				}
			}
		}

		// Removes both the generic FiltersContainer table and the grid-specific global container
		// named after the parent.
		internal void RemoveFilterGlobalContainerFromLayout(XmlNode gridLayoutDoc)
		{
			XmlHelpers.RemoveNode(gridLayoutDoc, "//table[@controlName=\"FiltersContainer\"]");
			XmlHelpers.RemoveNode(gridLayoutDoc, "//table[@controlName=\"LayoutDefined_FilterGlobalContainer_" + Parent.InternalName + "\"]");
		}

		// The layout template binds its search field to the placeholder variable
		// &LanviRaGenericSearchField. This renames the binding to the per-grid variable from the
		// VariableDef template, and adds the invite message only when one is set.
		private void UpdateGenericFilterVariableDefinition(XmlNode xmlDocumentForm)
		{
			XmlNode genericFilterDataNode = xmlDocumentForm.SelectSingleNode("//data[@attribute='&LanviRaGenericSearchField']");
			XmlHelpers.SetXmlProperty(genericFilterDataNode, "attribute", "&" + GetVariableNameFromId("LanviRaGenericSearchField"));
			if (!string.IsNullOrEmpty(GenericFilterInviteMessage))
			{
				XmlHelpers.SetCustomXmlProperty(genericFilterDataNode, "inviteMessage", GenericFilterInviteMessage);
			}
		}

		// Layout sections carry the parent's internal name as a suffix. The detailed and combined
		// variants also own a detailed-filters section that must be removed together with the
		// table.
		private void DeleteOnlyDetailedLayout(XmlNode xmlDocumentForm)
		{
			XmlHelpers.RemoveNode(xmlDocumentForm, "//table[@controlName=\"LayoutDefined_OnlyDetailedFilterLayout_" + Parent.InternalName + "\"]");
			XmlHelpers.RemoveNode(xmlDocumentForm, "//section[@controlName='LayoutDefined_DetailedFiltersContainer_OnlyDetailed_" + Parent.InternalName + "']");
		}

		private void DeleteOnlyGenericLayout(XmlNode xmlDocumentForm)
		{
			XmlHelpers.RemoveNode(xmlDocumentForm, "//table[@controlName=\"LayoutDefined_OnlyGenericFilterLayout_" + Parent.InternalName + "\"]");
		}

		private void DeleteOnlyOffSectionFiltersLayout(XmlNode xmlDocumentForm)
		{
			XmlHelpers.RemoveNode(xmlDocumentForm, "//table[@controlName=\"LayoutDefined_OnlyOffSectionFilterLayout_" + Parent.InternalName + "\"]");
		}

		private void DeleteCombinedFiltersLayout(XmlNode xmlDocumentForm)
		{
			XmlHelpers.RemoveNode(xmlDocumentForm, "//table[@controlName=\"LayoutDefined_CombinedFilterLayout_" + Parent.InternalName + "\"]");
			XmlHelpers.RemoveNode(xmlDocumentForm, "//section[@controlName='LayoutDefined_DetailedFiltersContainer_Combined_" + Parent.InternalName + "']");
		}

		// Used when the layout has no generic-filter support, and requires a FiltersContainer
		// table, throwing otherwise. With visible filters that table is replaced by the generated
		// responsive form; with hidden filters it is removed along with the grid's global
		// container, if present.
		private void UpdateFiltersAbstractWebFormWithNoGenericFilterSupport(System.Xml.XmlNode gridLayoutDoc, Artech.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			XPathExpression xpath = XPathExpression.Compile("//table[@controlName=\"FiltersContainer\"]");
			if (gridLayoutDoc.SelectNodes(xpath.Expression).Count == 0)
			{
				throw new WebPanelDesignerException(Messages.PELRETECLayoutNotContainGlobalFiltersContainer);
			}

			switch (FiltersType())
			{
				case FiltersType_Enum.HasCommonFilters:
					XmlDocument doc = new XmlDocument();
					doc.LoadXml(GetAbstractWebForm(webFormPart));
					XmlNode node = gridLayoutDoc.OwnerDocument.ImportNode(doc.DocumentElement, true);
					WebFormNode.ReplaceNode(xpath, node, gridLayoutDoc);
					break;

				case FiltersType_Enum.NoFilters:
				case FiltersType_Enum.HiddenFilters:
					WebFormNode.RemoveNode(xpath, gridLayoutDoc);
					XmlNode divGenericFilter = gridLayoutDoc.SelectSingleNode("//table[@controlName=\"LayoutDefined_FilterGlobalContainer_" + Parent.InternalName + "\"]");
					if (divGenericFilter != null)
					{
						divGenericFilter.ParentNode.RemoveChild(divGenericFilter);
					}
					break;

			}
		}

		// Builds the responsive filter table used in layout-based forms. The inner filter table's
		// name is registered as non-deletable before the fields are generated into it. The search
		// button is placed like in GenerateFiltersWebForm: a second cell in the same row for
		// "Right", and a new row otherwise.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;

			StringBuilder sb = new StringBuilder();

			sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, GetControlNameFromId(ControlsId.MainFilterResponsiveTable), "FilterContainerTable"));

			sb.Append(WebLayoutHelper.BeginTableRow());

			sb.Append(WebLayoutHelper.BeginTableCell());

			string filterTableControlName = GetControlNameFromId(ControlsId.FilterContainerTable);
			webFormNode.NonDeletableTables.Add(filterTableControlName);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(filterTableControlName, ResponsiveSizes, this, ref sb, webFormPart);

			sb.Append(WebLayoutHelper.EndTableCell());

			if (ShouldGenerateSearchButton())
			{
				string buttonContent = GenerateSearchButtonAbstractForm(settings);

				if (settings.SearchButtonLayout == "Right")
				{
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(buttonContent);
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				else
				{
					sb.Append(WebLayoutHelper.EndTableRow());
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(buttonContent);
					sb.Append(WebLayoutHelper.EndTableCell());



				}
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			return sb.ToString();
		}

		// In the image variant the event travels in the eventGX property, and the title is always
		// set, possibly to an empty tooltip; "alt" is added only for a non-empty tooltip.
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			string gxEvent = GetEventNameFromId(EventsInternalId.GridSearch);
			string buttonContent;
			if (settings.SearchButtonImage == null)
			{
				buttonContent = WebLayoutHelper.Button(GetControlNameFromId(ControlsId.SearchButtonControl), settings.SearchButtonClass.ToString(), settings.Search, gxEvent);
			}
			else
			{
				var properties = new Dictionary<string, object>
				{
					{ "eventGX", gxEvent },
					{ "title", settings.SearchButtonTooltip }
				};
				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
				{
					properties.Add("alt", settings.SearchButtonTooltip);
				}
				buttonContent = WebLayoutHelper.Image(GetControlNameFromId(ControlsId.SearchButtonControl), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), properties);
			}

			return buttonContent;
		}

		// Returns the name of the summary text block the layout defines for the active layout. For
		// example, a Combined layout under a parent named Grid1 gives
		// "LayoutDefined_FilterSummary_Combined_Grid1". NoFilters has no summary control and
		// throws; layouts without generic support use a single unsuffixed name.
		public string GetFilterSummaryContentControlName()
		{
			if (FilterContext.GetLayoutObject().SupportsGenericFilters)
			{
				switch (GetFiltersLayout())
				{
					case FilterLayoutEnum.Combined:
						return "LayoutDefined_FilterSummary_Combined_" + Parent.InternalName;

					case FilterLayoutEnum.OnlyDetailed:
						return "LayoutDefined_FilterSummary_OnlyDetailed_" + Parent.InternalName;

					case FilterLayoutEnum.OnlyGeneric:
						return "LayoutDefined_FilterSummary_OnlyGeneric_" + Parent.InternalName;	

					case FilterLayoutEnum.OnlyOffSection:
						return "LayoutDefined_FilterSummary_OnlyOffSection_" + Parent.InternalName;
					
					default:
						throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotgetFilterSummaryControlForGrid, InternalName));
				}
			}
			else
			{
				return "LayoutDefined_FilterSummary_" + Parent.InternalName;
			}
		}

		// Uses the same guard as GenerateFixFilterValuesSubroutine, so a Do is emitted only when
		// the subroutine itself is generated.
		internal void AppendFixFilterValuesInvokation(StringBuilder sb)
		{
			if (ShouldGenerateFixFilterValues())
			{
				sb.AppendLine("Do " + GetEventNameFromId(EventsInternalId.FixFilterValues));
			}
		}

		// Uses the same guard as GenerateUpdateFilterSummarySubroutine, keeping the call and the
		// subroutine in step.
		internal void AppendUpdateFilterSummaryInvokation(StringBuilder sb)
		{
			if (ShouldGenerateFilterSummary())
			{
				sb.AppendLine("Do " + GetEventNameFromId(EventsInternalId.UpdateFilterSummary));
			}
		}

		// Can yield two slots. For example, a Combined layout always has visible detailed filters,
		// so it yields "Filters" and then "CombinedFilters", while OnlyGeneric yields only
		// "OnlyGenericFilter". AppendFilterEventCodeFromLayout selects template code by the same
		// rules.
		public IEnumerable<string> GetBasicLayoutSlotsToBeProcessed()
		{
			if (HasVisibleDetailedFilters())
			{
				yield return SlotIds.GridWithFilters;
			}
			if (this.FilterContext.GetLayoutObject().SupportsGenericFilters)
			{
				switch (GetFiltersLayout())
				{
					case FilterLayoutEnum.Combined:
						yield return SlotIds.CombinedFilters;
						break;
					case FilterLayoutEnum.OnlyGeneric:
						yield return SlotIds.OnlyGenericFilter;
						break;
					case FilterLayoutEnum.OnlyDetailed:
						yield return SlotIds.OnlyDetailedFilter;
						break;
					case FilterLayoutEnum.OnlyOffSection:
						yield return SlotIds.OnlyOffSectionFilter;
						break;
				}
			}

		}

		// None of the generated methods takes parameters, and for every method this node returns
		// null here and false from KeepUserParameters.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Auto-fix code is generated only with smooth UX, and only when at least one filter
		// variable can be validated from its control info; its call is made on the same terms.
		private bool ShouldGenerateFixFilterValues()
		{
			return (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX() && SelectElements<VariableNode>(".//Variable").Any(v => FilterHelper.CanBeValidatedBasedOnControlInfo(v));
		}

		// Once enabled, the helper is given every descendant filter variable.
		[BaseDesignerNodeMethodImplementer(EventsInternalId.FixFilterValues)]
		public string GenerateFixFilterValuesSubroutine()
		{

			if (!ShouldGenerateFixFilterValues())
			{
				return null;
			}

			StringBuilder sbFilterHelperInfo = new StringBuilder();

			foreach (VariableNode var in SelectElements<VariableNode>(".//Variable"))
			{
				FilterHelper.AppendFilterValidationAndAutofixCode(var, sbFilterHelperInfo);
			}


			return sbFilterHelperInfo.ToString();
		}

		// With tags and the empty message "None", the output resets the tag collection and the
		// values SDT, loads each visible filter into the SDT, sets the tag control's
		// EmptyStateMessage, and then assigns the generator's result inside "If &SDT.Count > 0 ...
		// EndIf". Without tags, the result goes to the summary text block's Caption, and an Else
		// branch sets the Caption to the message.
		[BaseDesignerNodeMethodImplementer(EventsInternalId.UpdateFilterSummary)]
		public string GenerateUpdateFilterSummarySubroutine()
		{
			if (ShouldGenerateFilterSummary())
			{
				StringBuilder sbInit = new StringBuilder();

				if (ShouldGenerateFilterSummaryTags())
				{
					sbInit.AppendLine("&" + GetVariableNameFromId(VariablesInternalId.FilterTagsCollection) + " = new()");
				}

				sbInit.AppendLine("&" + FormDesignerPart.RootElement.GetVariableNameFromId("SELDAZOFilterValuesSDT") + " = new()");

				foreach (VariableNode filter in SelectElements<VariableNode>(".//Variable").Where(v => v.Visible))
				{
					FilterHelper.AppendFilterValueSDTLoadCode(filter, sbInit);			
				}

				// SummaryGenerator is known to be non-null here, because
				// ShouldGenerateFilterSummary requires it.
				string summaryGeneratorName = this.SummaryGenerator.GetFullQualifiedName(this.FormDesignerPart.Model);
				if (!string.IsNullOrEmpty(SummaryEmptyStateMessage))
				{
					if (ShouldGenerateFilterSummaryTags())
					{
						sbInit.AppendLine(GetControlNameFromId(ControlsId.FilterTagsUserControl) + ".EmptyStateMessage = \"" + SummaryEmptyStateMessage + "\"");

					}
					sbInit.AppendLine("If &" + FormDesignerPart.RootElement.GetVariableNameFromId("SELDAZOFilterValuesSDT") + ".Count > 0");
				}


				// The generator is called with the program name, this node's internal name as a
				// literal, and the values SDT; its result feeds either the tag collection or the
				// caption.
				if (ShouldGenerateFilterSummaryTags())
				{
					sbInit.AppendLine("&" + GetVariableNameFromId(VariablesInternalId.FilterTagsCollection) + " = "
						+ summaryGeneratorName + ".Udp(&PgmName, !\"" + InternalName + "\", &"
						+ FormDesignerPart.RootElement.GetVariableNameFromId("SELDAZOFilterValuesSDT") + ")");
				}
				else
				{
					sbInit.AppendLine(GetFilterSummaryContentControlName() + ".Caption = " + summaryGeneratorName + ".Udp(&PgmName, !\"" + InternalName + "\", &"
						+ FormDesignerPart.RootElement.GetVariableNameFromId("SELDAZOFilterValuesSDT") + ")");
				}

				// The If opened above must be closed here. The tag variant needs no Else, because
				// the collection was reset to empty before the If and the viewer shows its own
				// empty message.
				if (!string.IsNullOrEmpty(SummaryEmptyStateMessage))
				{
					if (ShouldGenerateFilterSummaryTags())
					{
						sbInit.AppendLine("EndIf");
					}
					else
					{
						sbInit.AppendLine("Else");
						sbInit.AppendLine(GetFilterSummaryContentControlName() + ".Caption = \"" + SummaryEmptyStateMessage + "\"");
						sbInit.AppendLine("EndIf");
					}

				}

				return sbInit.ToString();
			}
			return null;
		}

		// The generated code runs in this order: the advanced filters' before-change hook,
		// clearing the generic search field, each filter's reset according to the
		// CleanFiltersActionBehavior setting, the after-change hook, and a forced refresh.
		[BaseDesignerNodeMethodImplementer(EventsInternalId.CleanFilters)]
		public string GenerateCleanFiltersEvent()
		{
			if (ShouldGenerateCleanFilterAction())
			{
				StringBuilder sbClean = new StringBuilder();
				CleanFiltersActionBehavior_Enum cleanFilerActionBehavior = SELDAZOGeneralSettings.Get(Model).GetPropertyValue<CleanFiltersActionBehavior_Enum>("CleanFiltersActionBehavior");

				GetChildByType<AdvancedFilters>()?.AppendBeforeFilterValueChangeInitializationCode(sbClean);

				if (ShouldIncludeGenericFilter())
				{
					sbClean.AppendLine("&" + GetVariableNameFromId("LanviRaGenericSearchField") + ".SetEmpty()");
				}

				foreach (VariableNode var in SelectElements<VariableNode>(".//Variable"))
				{
					var.AppendCleanFilterCode(sbClean, cleanFilerActionBehavior);
				}

				GetChildByType<AdvancedFilters>()?.AppendAfterFilterValueChangeInitializationCode(sbClean);

				FilterContext.AppendForceRefreshAfterFilterValueChange(sbClean);




				return sbClean.ToString();
			}
			return null;
		}

		// Produces a Do Case on the deleted tag. Each visible filter not marked Never for the
		// summary gets a case that compares the tag with the filter's internal name as a literal
		// and resets that filter to its initial value, whatever the clean-action setting says. The
		// block is wrapped by the advanced-filter hooks and ends with a refresh.
		[BaseDesignerNodeMethodImplementer(EventsInternalId.FilterSummaryDeletedTag)]
		public string GenerateFilterSummaryDeletedTagEvent()
		{
			if (ShouldGenerateFilterSummaryTags())
			{
				StringBuilder sbTagDeletedCode = new StringBuilder();

				GetChildByType<AdvancedFilters>()?.AppendBeforeFilterValueChangeInitializationCode(sbTagDeletedCode);

				sbTagDeletedCode.AppendLine("Do Case");

				foreach (VariableNode filter in SelectElements<VariableNode>(".//Variable").Where(v => v.Visible && v.IncludeInFilterSummary != FilterAttribute.IncludeInFilterSummary.Never))
				{
					sbTagDeletedCode.AppendLine("Case &" + GetVariableNameFromId(VariablesInternalId.DeletedTag) + " = !\"" + filter.InternalName + "\"");
					filter.AppendCleanFilterCode(sbTagDeletedCode, CleanFiltersActionBehavior_Enum.UseInitialValue);
				}

				sbTagDeletedCode.AppendLine("EndCase");

				GetChildByType<AdvancedFilters>()?.AppendAfterFilterValueChangeInitializationCode(sbTagDeletedCode);

				FilterContext.AppendForceRefresh(sbTagDeletedCode);
				return sbTagDeletedCode.ToString();
			}
			return null;
		}

		// Grid search exists only when some filter is shown and a search button is generated.
		public bool ShouldGenerateGridSearch()
		{
			return (FiltersType() == FiltersType_Enum.HasCommonFilters && ShouldGenerateSearchButton());
		}

		// The generated subroutine calls the SubGridSearch helper and then refreshes the parent,
		// but only when the parent is a grid node.
		[BaseDesignerNodeMethodImplementer(EventsInternalId.GridSearch)]
		public string GenerateGridSearchSubrutine()
		{
			if (ShouldGenerateGridSearch())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Do " + GetEventNameFromId(EventsInternalId.SubGridSearch));
				if (Parent is BaseGridNode gridNode)
				{
					gridNode.AppendForceRefresh(sb);
				}
				return sb.ToString();

			}
			return null;
		}

		// Returns string.Empty rather than null under the same condition
		// GenerateGridSearchSubrutine uses for its Do call.
		[BaseDesignerNodeMethodImplementer(EventsInternalId.SubGridSearch)]
		public string GenerateSubGridSearchMethod()
		{
			if (!ShouldGenerateGridSearch())
			{
				return null;
			}
			return string.Empty;
		}

		// Runs before the saved state is loaded, so the initial values written here can be
		// overwritten by the restored state.
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			foreach (VariableNode filter in SelectElements<VariableNode>(".//Variable"))
			{
				filter.AppendFilterInitializationCode(sbStart);
			}
		}

		// Searches all descendant Variable elements, not only direct children.
		public bool ContainsFilter(VariableNode var)
		{
			return SelectElements<VariableNode>(".//Variable")
				.Contains(var);
		}

		// Only grid parents get this code. Previous-value assignments are added only when the grid
		// generates previous-value filters. The generic field is assigned first, then each
		// filter's start code followed by its own previous-value assignment.
		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			if (Parent is not BaseGridNode parentGrid)
			{
				return;
			}

			bool hasPreviousValue = parentGrid.ShouldGeneratePreviousValueFilters();
			if (ShouldIncludeGenericFilter() && hasPreviousValue)
			{
				parentGrid.AppendPreviousValueGenericFilterAssignment(sbStart);
			}

			foreach (VariableNode filter in SelectElements<VariableNode>(".//Variable"))
			{
				filter.AppendStartCode(sbStart);

				if (hasPreviousValue)
				{
					filter.AppendPreviousValueFilterAssignment(sbStart);
				}
			}
		}

		// String-search collections are initialized before the filter values are fixed, the same
		// order the refresh event runs them in.
		internal void AppendGridRefreshEventInitializationCode(StringBuilder sb)
		{
			AppendStringSearchDomainUpdateCode(sb);
			AppendFixFilterValuesInvokation(sb);
		}

		// Only plain Variable filters, not ranges, get enumerated-domain search collections. The
		// generic field uses GenericFilterConditionAttributes, and each filter uses its own
		// ConditionAttributes.
		internal void AppendStringSearchDomainUpdateCode(StringBuilder sb)
		{
			if (ShouldIncludeGenericFilter())
			{
				ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, Model, GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
			}

			foreach (VariableNode filterVar in SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.Variable))
			{
				ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, Model, filterVar.GetVariableNameFromId("Variable"), filterVar.ConditionAttributes);

			}
		}

		// True when any filter is a range over a common date.
		internal bool IncludesSemanticDateRangeFilter()
		{
			return SelectElements<VariableNode>(".//Variable").Any(f => f.Type == FilterType.VariableRange && f.DateRangeType == DateRangeType_Enum.CommomDate);
		}

		// Tag summaries need three things: a summary, the Tag render mode in the general settings,
		// and a generator that FilterHelper recognizes as producing tags.
		internal bool ShouldGenerateFilterSummaryTags()
		{
			return (ShouldGenerateFilterSummary() && SELDAZOGeneralSettings.Get(Model).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") == FilterSummaryRender_Enum.Tag && FilterHelper.IsTagSummaryGenerator(SummaryGenerator, Model));
		}

		// Casts the parent on every access and throws when it does not implement IFilterContext;
		// the layout object and refresh code come through here.
		public IFilterContext FilterContext
		{
			get
			{
				return Parent as IFilterContext ?? throw new System.Exception("Filters parent must implement IFilterContext interface");
			}
		}

		// Resolves the reference in the model; the result is null when the property is unset or
		// the object is not a Procedure.
		Procedure IFiltersComponent.SummaryGenerator
		{
			get
			{
				return SummaryGenerator?.GetKBObject(Model) as Procedure;
			}
		}

		// Returns only HiddenFilters or HasCommonFilters. A variable counts as shown when it is
		// visible or is displayed in a grid column.
		internal FiltersType_Enum FiltersType()
		{
			if (!HasVisibleFilterVariables())
			{
				return FiltersType_Enum.HiddenFilters;
			}

			return FiltersType_Enum.HasCommonFilters;
		}

		// WebFormNode's layout code calls it. True when the node holds any filter: the generic
		// filter or a filter variable, visible or not.
		internal bool IncludesFilters()
		{
			return ShouldIncludeGenericFilter() || SelectElements<VariableNode>(".//Variable").Any();
		}
		
		// Requires shown filters, a summary generator, and a layout that supports a summary for
		// the current filter layout.
		internal bool ShouldGenerateFilterSummary()
		{
			return (FiltersType() == FiltersType_Enum.HasCommonFilters && SummaryGenerator != null && FilterContext.GetLayoutObject().SupportsFilterSummary(GetFiltersLayout()));
		}

		// Each column filter's active condition is parenthesized and joined with "or". For
		// example, two filters give "(c1) or (c2)", and a column without filters gives an empty
		// string.
		internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
		{
			return string.Join(" or ", (from var in GetColumnFiltersForColumn(item) select "(" + var.GetIsActiveFilterCondition() + ")"));

		}

		// Judged by the effective DisplayIn value alone; the Visible flag plays no part.
		internal bool ContainsColumnFilters()
		{
			return GetChildrenByType<VariableNode>().Any(v => v.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.GridColumn);
		}

		// The GAM generator and a disabled property both rule the action out. A layout with global
		// clean-action support allows it for any filter layout; otherwise the layout's flag for
		// the current filter layout decides, and NoFilters never gets it.
		internal bool ShouldGenerateCleanFilterAction()
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GAM)
			{
				return false;
			}

			if (!IncludeCleanFiltersAction)
			{
				return false;
			}

			LayoutObject layoutConditionHelper = FilterContext.GetLayoutObject();

			if (layoutConditionHelper.SupportsCleanFiltersActionGlobal)
			{
				return true;
			}

			switch (GetFiltersLayout())
			{
				case FilterLayoutEnum.NoFilters:
					return false;

				case FilterLayoutEnum.Combined:
					return layoutConditionHelper.SupportsCleanFiltersActionCombined;

				case FilterLayoutEnum.OnlyDetailed:
					return layoutConditionHelper.SupportsCleanFiltersActionOnlyDetailed;

				case FilterLayoutEnum.OnlyGeneric:
					return layoutConditionHelper.SupportsCleanFiltersActionOnlyGeneric;

				case FilterLayoutEnum.OnlyOffSection:
					return layoutConditionHelper.SupportsCleanFiltersActionOnlyOffSection;
			}

			return false;
		}

		// The button is dropped only when the settings hide it and the form refreshes
		// automatically. With automatic refresh off, it is generated even if HideSearchButton is
		// set.
		public bool ShouldGenerateSearchButton()
		{
			return !FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().HideSearchButton || !((FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh());
		}

		// Only the GeneXus generator qualifies, and the layout must list at least one clean-action
		// control; a missing layout object gives false.
		public bool LayoutSupportsCleanFiltersAction()
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus)
			{
				LayoutObject layoutConditionHelper = FilterContext.GetLayoutObject();
				if (layoutConditionHelper == null)
					return false;

				return layoutConditionHelper.CleanActionControlList.Any();
			}
			return false;
		}

		internal bool ShouldIncludeGenericFilter()
		{
			return IncludeGenericFilter;
		}

		// Covers the filter variables that are not inside the AdvancedFilters child.
		IEnumerable<IFilterAttribute> IFiltersComponent.FilterAttributes
		{
			get
			{
				return GetNodesByType<VariableNode>().Where(f => !f.IsInsideParentType<AdvancedFilters>());
			}
		}

		// Empty when the node has no AdvancedFilters child.
		IEnumerable<IFilterAttribute> IFiltersComponent.AdvancedFilterAttributes
		{
			get
			{
				return GetChildByType<AdvancedFilters>()?.GetNodesByType<VariableNode>() ?? Enumerable.Empty<VariableNode>();
			}
		}

		int IFiltersComponent.OptionalAdvancedFilterAttributesCount
		{
			get
			{
				return GetChildByType<AdvancedFilters>()?.GetOptionalFilterCount() ?? 0;
			}
		}


		// Checked in priority order. For example, the generic filter on with one visible variable
		// shown in Filters gives Combined. The generic filter off with only a grid-column variable
		// gives OnlyOffSection. No generic filter, no visible detailed filter and no column filter
		// gives NoFilters.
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
			if (ContainsColumnFilters())
			{
				return FilterLayoutEnum.OnlyOffSection;
			}
			return FilterLayoutEnum.NoFilters;

		}

		// Used by FiltersType; column-displayed variables count even when not marked Visible.
		internal bool HasVisibleFilterVariables()
		{
			return SelectElements<VariableNode>(".//Variable").Any(v => v.Visible || v.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.GridColumn);
		}

		// Detailed filters are visible variables shown in the filter area rather than in grid
		// columns.
		public bool HasVisibleDetailedFilters()
		{
			return SelectElements<VariableNode>(".//Variable").Any(v => v.Visible && v.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Filters);
		}

		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varPart)
		{
			// Filter tags are part of layout if the filter summary requires tags and filter is of tag summary generator
			if (ShouldGenerateFilterSummary() && ShouldGenerateFilterSummaryTags())
			{
				// The tag collection is typed by parsing the SELDAZOValueDescriptionCollection
				// data type. The deleted-tag variable that follows is a VARCHAR of length 30.
				Variable var = SetDefaultDescription(new Variable(varPart));
				DataType.ParseInto(Model, "SELDAZOValueDescriptionCollection", var);
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(var, VariablesInternalId.FilterTagsCollection);

				//Delete tag filter variable
				var = SetDefaultDescription(new Variable(varPart));
				var.Type = eDBType.VARCHAR;
				var.Length = 30;
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(var, VariablesInternalId.DeletedTag);

			}

			foreach (Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable var in GenerateGenericFilterVariable(varPart))
			{
				yield return var;
			}

		}

		// The generic search variable exists only in the Combined and OnlyGeneric layouts. A
		// second clone of it holds the previous value when the filter context generates
		// previous-value filters.
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GenerateGenericFilterVariable(VariablesPart varPart)
		{
			FilterLayoutEnum layoutType = GetFiltersLayout();
			if ((layoutType == FilterLayoutEnum.Combined) || (layoutType == FilterLayoutEnum.OnlyGeneric))
			{
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(GetGenericFilterVariableFromLayout(varPart), "LanviRaGenericSearchField");

				if (FilterContext.ShouldGeneratePreviousValueFilters())
				{
					yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(GetGenericFilterVariableFromLayout(varPart), "LanviRaGenericSearchField_PreviousValue");

				}
			}

		}

		private Variable GetGenericFilterVariableFromLayout(VariablesPart varPart)
		{
			// The generic search variable is copied from the layout object's own variables, so the
			// layout must define LanviRaGenericSearchField.
			return SetDefaultDescription(FilterContext.GetLayoutObject().Layout.Parts.Get<VariablesPart>().GetVariable("LanviRaGenericSearchField").Clone(varPart));
		}

		// The per-grid name of the generic search variable, resolved from the VariableDef
		// template.
		public string GenericFilterVariableName
		{
			get { return GetVariableNameFromId("LanviRaGenericSearchField"); }
		}

		// Yields the enumerated-domain search variables in the same order that GetDynamicVariables
		// and AppendStringSearchDomainUpdateCode walk them: the generic field first, then each
		// plain Variable filter. A change to one of these should be made in all three.
		public IEnumerable<VariableDefinition> GetVariables()
		{
			if (ShouldIncludeGenericFilter())
			{
				foreach (VariableDefinition variable in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes))
				{
					yield return variable;
				}
			}
			foreach (VariableDefinition variableDef in SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.Variable).SelectMany(v => ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
			{
				yield return variableDef;
			}
		}

		bool IFiltersComponent.IncludeGenericFilter
		{
			get
			{
				return ShouldIncludeGenericFilter();
			}
		}

		Jalnora.SELDAZO.Common.Types.AttributeReferenceList IFiltersComponent.GenericFilterConditionAttributes
		{
			get
			{
				return GenericFilterConditionAttributes;
			}
		}

		string IFiltersComponent.GenericFilterCondition
		{
			get { return GenericFilterCondition?.Data; }
		}

		// Same selection as GetVariables(), collected eagerly and reduced to names without the
		// ampersand.
		public IEnumerable<VariableDefAttribute> GetDynamicVariables()
		{
			List<VariableDefAttribute> dynamicVariables = new List<VariableDefAttribute>();
			if (ShouldIncludeGenericFilter())
			{

				foreach (VariableDefinition variable in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes))
				{
					dynamicVariables.Add(new VariableDefAttribute(variable.NameNoAmp));
				}
			}

			foreach (VariableDefinition variableDef in SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.Variable).SelectMany(v => ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
			{
				dynamicVariables.Add(new VariableDefAttribute(variableDef.NameNoAmp));
			}
			return dynamicVariables;
		}

		public override int GetHelpPageId()
		{
			return 20000;
		}

		// The column is cast with "as", so a column that is not an IGridItem is passed on as null.
		IEnumerable<IFilterAttribute> IFiltersComponent.GetColumnFiltersForColumn(IStandardGridDataColumn iGridItem)
		{
			return GetColumnFiltersForColumn(iGridItem as IGridItem);
		}

		string IFiltersComponent.GetContainsActiveFilterConditionForColumn(IStandardGridDataColumn iGridItem)
		{
			return GetContainsActiveFilterConditionForColumn(iGridItem as IGridItem);
		}

		internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
		{
			return GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
		}

		// The template's "If.Filters" blocks are copied only when there are visible detailed
		// filters. When the layout supports generic filters, the slot for the current filter
		// layout is copied as well, mirroring GetBasicLayoutSlotsToBeProcessed. Each copied block
		// has its control names remapped through controlMap.
		internal void AppendFilterEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod, Dictionary<string, string> controlMap)
		{
			string[] conditionalBlock = new LanviRa.Utils.Helpers.BasicParser(currentMethod.ToString())
				.GetBlocks(new string[] { "//+ If.Filters" }, new string[] { "//-" });

			if (HasVisibleDetailedFilters())
			{
				foreach (string block in conditionalBlock)
				{
					sb.AppendLine(LayoutObject.GetMappedSourceFromLayout(block, controlMap));
				}

			}
			if (FilterContext.GetLayoutObject().SupportsGenericFilters)
			{
				switch (GetFiltersLayout())
				{
					case FilterLayoutEnum.Combined:
						string combinedFilters = LayoutConditionalSlotHelper.GetSlotContent(SlotIds.CombinedFilters, currentMethod.ToString());
						sb.AppendLine(LayoutObject.GetMappedSourceFromLayout(combinedFilters, controlMap));
						break;
					case FilterLayoutEnum.OnlyGeneric:
						string onlyGenericFilter = LayoutConditionalSlotHelper.GetSlotContent(SlotIds.OnlyGenericFilter, currentMethod.ToString());
						sb.AppendLine(LayoutObject.GetMappedSourceFromLayout(onlyGenericFilter, controlMap));
						break;
					case FilterLayoutEnum.OnlyDetailed:
						string onlyDetailedFilter = LayoutConditionalSlotHelper.GetSlotContent(SlotIds.OnlyDetailedFilter, currentMethod.ToString());
						sb.AppendLine(LayoutObject.GetMappedSourceFromLayout(onlyDetailedFilter, controlMap));
						break;
					case FilterLayoutEnum.OnlyOffSection:
						string onlyOffSectionFilters = LayoutConditionalSlotHelper.GetSlotContent(SlotIds.OnlyOffSectionFilter, currentMethod.ToString());
						sb.AppendLine(LayoutObject.GetMappedSourceFromLayout(onlyOffSectionFilters, controlMap));
						break;
				}
			}
		}

		// This strips every conditional filter block from the template, including the
		// OnlyOffSectionFilter marker.
		internal static void DeleteConditionalBlocks(LanviRa.Utils.Helpers.BasicParser parser)
		{
			parser.DeleteBlocks(new string[] { "//+ If.Filters" }, new string[] { "//-" });
			parser.DeleteBlocks(new string[] { "//+ If.CombinedFilters" }, new string[] { "//-" });
			parser.DeleteBlocks(new string[] { "//+ If.OnlyDetailedFilter" }, new string[] { "//-" });
			parser.DeleteBlocks(new string[] { "//+ If.OnlyGenericFilter" }, new string[] { "//-" });
			parser.DeleteBlocks(new string[] { "//+ If.OnlyOffSectionFilter" }, new string[] { "//-" });
		}

	}
}
