/*
 * Generates the filters section of a web panel designer, exposing its settings as node properties
 * and rendering its HTML web form. Some properties are read and written by name in the node's
 * property bag, while the generic-filter ones go through PropertyDefinitions singletons. The
 * designer asks IsVisibleProperty and GetDefaultValue about properties by name, and most defaults
 * come from the root part's WebPanelDesignerSettings. GetWebForm builds a section header, a
 * container table holding the filter rows, and an optional search button. Two static helpers
 * decide whether an attribute may take part in the generic filter.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Helpers.Structure;
using Artech.Common.Services;
using Artech.Common.Properties;
using Artech.Common.Util.PropertyDescriptors;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Util;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Views;
using Jalnora.SELDAZO.ObjectDesigner.Util;
using Jalnora.SELDAZO.ObjectDesigner.Util.Widgets;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Util;
using Jalnora.SELDAZO.Common.NodeProperties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.AssemblyGenerator;
using Artech.Common.Helpers.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Util;
using Jalnora.SELDAZO.WebPanelBuilderGen.Util.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

using LanviRa.ResourceManagement;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The name patterns embed {ParentInternalName} or {InternalName}, so each generated variable,
	// control or method name is tied to the parent or to this node. GenerateSearchButtonWebForm
	// resolves the GridSearch entry declared here to get the event its button fires.
	[VariableDef("DeletedTag", VariableVisibilityType_Enum.Private, "DeletedTag_{ParentInternalName}", true)]
	[NodeDefinition("Filters", false, "Filters", InternalNameVisible = false)]
	[VariableDef("FilterTagsCollection", VariableVisibilityType_Enum.Private, "FilterTagsCollection_{ParentInternalName}", true)]
	[MethodDef("CleanFilters", MethodType_Enum.Abstract, MethodVisibilityType_Enum.Protected,
		"'CleanFilters({ParentInternalName})'", true)]
	[VariableDef("LanviRaGenericSearchField", VariableVisibilityType_Enum.Private, "GenericFilter_{ParentInternalName}", true)]
	[ControlDef("FilterTagsUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public,
		"FilterTagsUserControl_{ParentInternalName}", true)]
	[MethodDef("FilterSummaryDeletedTag", MethodType_Enum.Abstract, MethodVisibilityType_Enum.Protected,
		"FilterTagsUserControl_{ParentInternalName}.TagDeleted", true)]
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.HTML_STRUCTURE, ControlVisibilityType_Enum.Private,
		"MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDef("SearchButtonControl", ControlType_Enum.HTML_STRUCTURE, ControlVisibilityType_Enum.Private,
		"SearchButtonControl_{InternalName}", true)]
	[ControlDef("FilterContainerTable", ControlType_Enum.HTML_STRUCTURE, ControlVisibilityType_Enum.Private,
		"FilterContainerTable_{InternalName}", true)]
	[MethodDef("GridSearch", MethodType_Enum.Abstract, MethodVisibilityType_Enum.Protected, "'Search({ParentInternalName})'", true)]
	[VariableDef("LanviRaGenericSearchField_PreviousValue", VariableVisibilityType_Enum.Private, "GenericFilter_PreviousValue_{ParentInternalName}", true)]
	[MethodDef("SubGridSearch", MethodType_Enum.Handler, MethodVisibilityType_Enum.Public, "'U_Search({ParentInternalName})'", true)]
	[MethodDef("UpdateFilterSummary", MethodType_Enum.Handler, MethodVisibilityType_Enum.Protected, "'UpdateFilterSummary({ParentInternalName})'", true)]
	public partial class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells, IVariablesDefinitionGenerator, IVariablesGenerator, IDynamicVariablesGenerator, IFiltersComponent, IMethodsGenerator
	{
		// The root is cast to FormDesignerPart, so building this node under a root of any other
		// type throws InvalidCastException before the chained constructor runs.
		public FiltersNode(BaseDesignerNode parent) : this(parent, (FormDesignerPart)parent.GetRoot()) { }

		#region DescriptionsLayout
		// Values offers Left or Top; when nothing is set, GetDefaultValue takes the value from the
		// designer settings' DescriptionsLayout.
		[NodePropertyDefinition(Values="{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}
		#endregion

		#region SummaryGenerator
		// Only Procedure objects can be chosen, and None is allowed. The default is resolved in
		// GetDefaultValue by looking up a procedure by its qualified name.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
		public KBObjectReference SummaryGenerator
		{
			get { return GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
			set { SetPropertyValue("SummaryGenerator", value); }
		}
		#endregion
		#region Summary Empty State Message
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string SummaryEmptyStateMessage
		{
			get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); }
			set { SetPropertyValue("SummaryEmptyStateMessage", value); }
		}
		#endregion
		#region IncludeCleanFiltersAction
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool IncludeCleanFiltersAction
		{
			get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
			set { SetPropertyValue("IncludeCleanFiltersAction", value); }
		}
		#endregion
		#region IncludeGenericFilter
		// This property and the generic-filter properties after it are stored through
		// PropertyDefinitions singletons rather than by a property-name string, so renaming here
		// does not change the stored key.
		public bool IncludeGenericFilter
		{
			get { return PropertyDefinitions.IncludeGenericFilterProperty.Instance.GetValue(this); }
			set { PropertyDefinitions.IncludeGenericFilterProperty.Instance.SetValue(this, value); }
		}
		#endregion
		#region GenericFilterConditionAttributes
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get { return PropertyDefinitions.GenericFilterConditionAttributesProperty.Instance.GetValue(this); }
			set { PropertyDefinitions.GenericFilterConditionAttributesProperty.Instance.SetValue(this, value); }
		}
		#endregion
		#region GenericFilterCondition
		public ConditionType GenericFilterCondition
		{
			get { return PropertyDefinitions.GenericFilterConditionProperty.Instance.GetValue(this); }
			set { PropertyDefinitions.GenericFilterConditionProperty.Instance.SetValue(this, value); }
		}
		#endregion
		#region GenericFilterInviteMessage
		public string GenericFilterInviteMessage
		{
			get { return PropertyDefinitions.GenericFilterInviteMessageProperty.Instance.GetValue(this); }
			set { PropertyDefinitions.GenericFilterInviteMessageProperty.Instance.SetValue(this, value); }
		}
		#endregion


		#region GenericFilterSaveState
		public bool GenericFilterSaveState
		{
			get { return PropertyDefinitions.GenericFilterSaveStateProperty.Instance.GetValue(this); }
			set { PropertyDefinitions.GenericFilterSaveStateProperty.Instance.SetValue(this, value); }
		}
		#endregion

		#region ResponsiveSizes
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion

		#region IModelPropertyVisibleProperty Members
		// Only ResponsiveSizes and IncludeCleanFiltersAction are answered here. They are the only
		// properties in this class whose visibility has a resolver.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ResponsiveSizes")
			{
				// With no form found, the property stays visible. With a form, it shows only when
				// the form uses the HTML_STRUCTURE generator.
				WebFormNode parentForm = GetFormForEventsRegions();
				if (parentForm == null)
				{
					return true;
				}
				else
				{
					return parentForm.WebFormGenerator == WebFormGenerators_Enum.HTML_STRUCTURE;
				}
			}

			if (propertyName == "IncludeCleanFiltersAction")
			{
				return this.LayoutSupportsCleanFiltersAction();
			}
			
			// Any other name throws. A property that gains a visibility resolver must therefore
			// get its own branch above.
			throw new WebPanelDesignerException(StringResource.GetString("LanviRa.WebPanelBuilderGen.IsVisibleNotHandled", propertyName, GetKBObject()));
		}
		#endregion
		#region IModelPropertyGetDefaultValue Members
		// Returns true when a default was produced. The first three branches return true directly,
		// even if the setting they read is null. The last two fall through to the null check at
		// the end.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "IncludeCleanFiltersAction")
			{
				// The default here is the value already held in the node's property bag, not one
				// taken from the settings.
				value = Properties.GetPropertyValue<bool>("IncludeCleanFiltersAction");
				return true;
			}

			else if (propertyName == "ResponsiveSizes")
			{
				// ResponsiveSizes, DescriptionsLayout and SummaryEmptyStateMessage all read their
				// defaults from the same WebPanelDesignerSettings of the root FormDesignerPart.
				FormDesignerPart p = (FormDesignerPart)this.GetRoot();
				WebPanelDesignerSettings settingsProperties = p.GetSettingsProperties<WebPanelDesignerSettings>();
				value = settingsProperties.ResponsiveSizes;
				return true;
			}
			else if (propertyName == "DescriptionsLayout")
			{
				FormDesignerPart p = (FormDesignerPart)this.GetRoot();
				WebPanelDesignerSettings settingsProperties = p.GetSettingsProperties<WebPanelDesignerSettings>();
				value = settingsProperties.DescriptionsLayout;
				return true;
			}
			else if (propertyName == "SummaryGenerator")
			{
				// The cast to Procedure throws if an object with this name exists but is of
				// another type.
				Procedure prcSummaryGetFiltersData = (Procedure)KBObject.Get(KBModel, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
				value = new KBObjectReference(prcSummaryGetFiltersData);
			}
			else if (propertyName == "SummaryEmptyStateMessage")
			{
				FormDesignerPart p = (FormDesignerPart)this.GetRoot();
				WebPanelDesignerSettings settingsProperties = p.GetSettingsProperties<WebPanelDesignerSettings>();
				value = settingsProperties.FilterSummaryMessageWhenNoFilter;
			}
			else
			{
				value = null;
			}
			// Reached only from the SummaryGenerator, SummaryEmptyStateMessage and unknown-name
			// branches. For example, a null FilterSummaryMessageWhenNoFilter gives false, and so
			// does an unknown name.
			return value != null;
		}
		#endregion
		// An attribute qualifies only if the node is at prompt level and its parent is in a
		// prompt. The reference must also resolve to an Attribute in the model that is neither
		// IOutParameter nor ISimpleInExpression. The type rules are then delegated to the
		// single-argument overload.
		public static bool AddAttributeToGenericFilter(IGridAttributeNode gridAttributeNode, Architecture.Common.Objects.KBModel model)
		{
			AttributeAndVariableData attData = gridAttributeNode.GetAttributeOrVariableReferenced();
			// A node that references nothing, or that resolves to a non-attribute object, yields
			// null here and the method returns false.
			Attribute attribute = attData == null ? null : KBObject.Get(model, attData.QualifiedName) as Attribute;
			if (gridAttributeNode.InPromptLevel && gridAttributeNode.ParentInPrompt && 
				attribute != null && !(attribute is IOutParameter) && !(attribute is ISimpleInExpression))
			{
				return AddAttributeToGenericFilter(attribute);
			}
			return false;
		}
		// Formula attributes are rejected, as are the LONGVARCHAR, BLOB, MULTIMEDIA, BINARY and
		// BMP_UNCOMPRESSED types. For example, a plain non-formula character attribute returns
		// true. A null argument throws, and only the other overload guards against null.
		public static bool AddAttributeToGenericFilter(Attribute att)
		{
			if (att.GetPropertyValue<bool>("idATTISFORMULA") || att.Type == eDBType.LONGVARCHAR || att.Type == eDBType.BLOB ||
				att.Type == eDBType.MULTIMEDIA || att.Type == eDBType.BINARY || att.Type == eDBType.BMP_UNCOMPRESSED)
				return false;
			return true;
		}

		#region INodeGetRowsCells Members

		public string[][] GetRowsCells()
		{
			return GetCellsInRows();
		}

		#endregion

		// The fragment opens with <TR><TD>, so the caller must place it inside an existing table.
		// The container table opened at the CreateWebFormTable call is closed by the </TABLE> near
		// the end. Tags must stay paired across both button branches.
		private void GenerateFiltersWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			sb.Append("<TR><TD>");
			WebPanelDesignerSettings settings = ((FormDesignerPart)GetRoot()).GetSettingsProperties<WebPanelDesignerSettings>();
			sb.Append(CreateWebFormSection("Section_FiltersHeader"));
			sb.Append(CreateWebFormTextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.FiltersTitle));
			sb.Append("</TD></TR>");
			sb.Append("<TR><TD>");
			sb.Append(CreateWebFormTable("", "FilterContainerTable"));
			sb.Append("<TR><TD>");
			GenerateTableDefinition(sb, webFormPart, "Table_NoSkipFilters");
			// When ShouldGenerateSearchButton returns false, the single filter row is closed
			// directly at the shared </TD></TR> below.
			if (ShouldGenerateSearchButton())
			{
				string searchButtonCode = GenerateSearchButtonWebForm(settings);
				// Only the exact string Right puts the button in a second cell of the filter row.
				// Any other value, including null, closes that row and opens a new row for the
				// button. In both cases the shared </TD></TR> that follows closes whichever row is
				// open.
				if (settings.SearchButtonPosition == "Right")
				{
					sb.Append("</TD><TD class=\"SearchButtonCell\">");
					sb.Append(searchButtonCode);
				}
				else
				{
					sb.Append("</TD></TR>");
					sb.Append("<TR><TD class=\"SearchButtonCell\">");
					sb.Append(searchButtonCode);
				}
			}
			sb.Append("</TD></TR>");
			// The footer row is always emitted, even though it has no content.
			sb.Append(@"<TR class=""ContainerFooter""><TD class=""FiltersFooter"">");
			sb.Append("</TD></TR>");
			sb.Append("</TABLE>");
			sb.Append("</TD></TR>");
		}
		// An image button is used when the settings give an image source, and a text link
		// otherwise. Both fire the method name registered for GridSearch.
		private string GenerateSearchButtonWebForm(WebPanelDesignerSettings settings)
		{
			string searchButtonCode;
			if (settings.SearchButtonImageProperties.Source != null)
			{
				var htmlAttributes = new Dictionary<string, object>();
				// The alt attribute is added only for a non-empty caption, so an empty caption
				// leaves the dictionary empty.
				if (!string.IsNullOrEmpty(settings.SearchButtonCaption))
				{
					htmlAttributes.Add("alt", settings.SearchButtonCaption);
				}
				searchButtonCode = Jalnora.Genexus.Common.Helpers.WebForm.
					Image("", 
					settings.SearchLinkCSS.ToString(),
					settings.SearchButtonImageProperties.Source.ToString(),
					/*Event*/this.GetMethodNameDefinedInGeneratorAttribute("GridSearch"),
					settings.SearchButtonCaption, 
					/*htmlAttributes */htmlAttributes);
			}
			else
			{
				searchButtonCode = Jalnora.Genexus.Common.Helpers.WebForm.
					GridTextLink("", 
					settings.SearchLinkCSS.ToString(),
					settings.SearchLinkDisplayCSS,
					/*Event*/this.GetMethodNameDefinedInGeneratorAttribute("GridSearch"));
			}
			return searchButtonCode;
		}

		#region IWebFormGenerator Members

		// Each call uses a fresh builder, so repeated calls return independent copies of the same
		// markup for unchanged settings.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			this.GenerateFiltersWebForm(sb, webFormPart);
			return sb.ToString();
		}		
		#endregion
	}
}
