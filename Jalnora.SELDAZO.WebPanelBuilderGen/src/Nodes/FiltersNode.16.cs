/*
 * Holds the filter section of a grid in the web panel designer, along with its editable properties
 * and the code it generates. GetDefaultValue and IsVisibleProperty answer the designer's questions
 * about defaults and visibility. GetWebForm, GetAbstractWebForm and GetHiddenWebForm build the
 * form markup. The Append*Code methods and the variable generators emit the start-event code,
 * refresh-event code and variable definitions for the filter variables below this node. Most
 * decisions depend on three inputs: the form generator kind on the root WebFormNode, the
 * responsive layout object of the parent grid, and the designer settings. GetFiltersLayout
 * combines these into one layout category, which ShouldGenerateCleanFilterAction then uses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

using System.Text;

using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.LayoutTemplates;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// A designer node with three controls. The control names are built from "{InternalName}", so
    /// each instance of this node gets distinct table and button names. GetControlNameFromId
    /// resolves those names later in this file.
    /// </summary>
    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
    [ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Ignore, "MainFilterResponsiveTable_{InternalName}", true)]
    [ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Ignore, "FilterContainerTable_{InternalName}", true)]
    [ControlDef("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Ignore, "SearchButtonControl_{InternalName}", true)]
    public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells, IVariablesGenerator, IVariablesDefinitionGenerator, IDynamicVariablesGenerator, IFiltersComponent
    {
        /// <summary>
        /// Allowed values are Left and Top. When the parent changes, the default comes from the
        /// designer settings' FilterDescriptionLayout, through GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition(Values = "{Left;Top}")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string DescriptionsLayout
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("DescriptionsLayout"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("DescriptionsLayout", value); }
        }

        /// <summary>
        /// An optional reference to a Procedure. Its default comes from GetDefaultValue, and
        /// IFiltersComponent.SummaryGenerator turns it into the resolved Procedure object.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
        public KBObjectReference SummaryGenerator
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("SummaryGenerator", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string SummaryEmptyStateMessage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("SummaryEmptyStateMessage", value); }
        }

		/// <summary>
		/// Shown only when the parent grid's layout has clean-action controls
		/// (LayoutSupportsCleanFiltersAction). The default is read from the general settings
		/// singleton.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool IncludeCleanFiltersAction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("IncludeCleanFiltersAction", value); }
		}

		/// <summary>
		/// The raw user flag. Generation code checks ShouldIncludeGenericFilter instead, which also
		/// requires the layout to support generic filters.
		/// </summary>
		[Category("Generic Filter")]
        [NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("")]
		public bool IncludeGenericFilter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("IncludeGenericFilter"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("IncludeGenericFilter", value); }
        }

		/// <summary>
		/// The attributes that the generic search text is matched against. NotNull is false, so the
		/// value may be unset. The default is built by GetConditionAttributesDefaultValue from the
		/// parent grid's string-typed columns.
		/// </summary>
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
		[Category("Generic Filter")]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("GenericFilterConditionAttributes", value); }
		}

		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
		public ConditionType GenericFilterCondition
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (ConditionType)ConditionType.GetConditionTypePropertyValue(Attributes, "GenericFilterCondition");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("GenericFilterCondition", value); }
        }

        /// <summary>
        /// The resolver is given null. GetDefaultValue still returns the designer settings'
        /// GenericFilterInviteMessage for this property.
        /// </summary>
        [Category("Generic Filter")]
        [NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public string GenericFilterInviteMessage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("GenericFilterInviteMessage"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("GenericFilterInviteMessage", value); }
        }

        /// <summary>
        /// Uses a plain DefaultValue of true rather than a resolver, so GetDefaultValue does not
        /// handle this name.
        /// </summary>
        [Category("Generic Filter")]
        [NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[DefaultValue(true)]
		public bool GenericFilterSaveState
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("GenericFilterSaveState"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("GenericFilterSaveState", value); }
		}

		/// <summary>
		/// Visible only when the root form uses the abstract form generator. Its default comes from
		/// WebFormHelper and is recomputed when child nodes are added or removed.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
		{
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#region Visibility & defaults
		/// <summary>
		/// Determines the visibility condition of properties.
		/// </summary>
		/// <param name="propertyName">The name of the property.</param>
		/// <param name="propertyBag">The bag that contains the value of other properties that can determine the visibility condition</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Any property name not listed here throws, so a new property that uses a visible
			// resolver needs a case here.
			switch (propertyName)
			{
				case "IncludeGenericFilter":
					return LayoutSupportsGenericFilters();
				case "GenericFilterSaveState":
				case "GenericFilterCondition":
				case "GenericFilterConditionAttributes":
				case "GenericFilterInviteMessage":
					// The four generic-filter details are shown only when the generic filter is
					// both enabled and supported by the layout.
					return ShouldIncludeGenericFilter();
				case "IncludeCleanFiltersAction":
					return LayoutSupportsCleanFiltersAction();
				case "ResponsiveSizes":
                    return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.AbstractForm;
            }

            // Reaching this line means a property declared a visibility resolver without a
            // matching case above.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Returns the default value of the specified property that uses 
		/// BaseDesignerNodeDefaultValueResolver.OnParentChange.
		/// </summary>
		/// <param name="propertyName">The name of the property.</param>
		/// <param name="properties">The bag that contains the required values to determine the default value.</param>
		/// <param name="value">The default value to use.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The designer settings are fetched once and shared by most cases below.
			WebPanelDesignerSettings setting = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			switch (propertyName)
			{
				case "IncludeCleanFiltersAction":
                    // This value comes from the general settings singleton, not from the
                    // per-designer settings used by the other cases.
                    value = Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Instance.GetPropertyValue<bool>("IncludeCleanFiltersAction");
                    return true;
                case "DescriptionsLayout":
					value = setting.FilterDescriptionLayout;
					return true;
				case "GenericFilterInviteMessage":
					value = setting.GenericFilterInviteMessage;
					return true;
				case "GenericFilterConditionAttributes":
					value = GetConditionAttributesDefaultValue();
					return true;
				case "GenericFilterCondition":
					// The default condition depends on the parent grid's generic search variable
					// name and on the current GenericFilterConditionAttributes. Changing those
					// attributes therefore changes this default.
					value = Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetDefaultConditionForStringSearch(Model, Parent.GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
					return true;
				case "IncludeGenericFilter":
					value = setting.IncludeGenericFilter;
					return true;
				// value starts as null. It stays null if summary rendering is enabled but no
				// procedure with that qualified name exists in the model.
				case "SummaryGenerator":
					value = null;
					// Any FilterSummaryRender value other than the enum's default selects the
					// tag-collection procedure. The default value falls back to the settings'
					// DefaultSummaryGenerator.
					if (Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(Model).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != default(FilterSummaryRender_Enum))
					{
						Procedure tagsProcedure = Procedure.Get(Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
						if (tagsProcedure != null)
						{
							value = new KBObjectReference(tagsProcedure);
						}
					}
					else
					{
						value = setting.DefaultSummaryGenerator;
					}

					return true;
				case "SummaryEmptyStateMessage":
					value = setting.SummaryEmptyStateMessage;
					return true;
				case "ResponsiveSizes":
                    // Unlike the other cases, this one reports no default (returns false) when the
                    // helper returns null.
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    return value != null;
            }

			// Same contract as IsVisibleProperty: an unhandled property name with a default
			// resolver throws.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}
		#endregion
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool AddAttributeToGenericFilter(IGridAttributeNode gridAttributeNode, KBModel model)
		{
			// Hidden grid columns are never proposed for the generic filter. A column whose
			// reference does not resolve to an Attribute is also rejected.
			if (gridAttributeNode.Visible)
			{
				Genexus.Common.Objects.Attribute a = gridAttributeNode.Attribute.GetKBObject(model) as Genexus.Common.Objects.Attribute;

				if (a != null)
					return AddAttributeToGenericFilter(a);
			}

			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool AddAttributeToGenericFilter(Genexus.Common.Objects.Attribute att)
		{
			// Accepts only character-like types (CHARACTER, VARCHAR, LONGVARCHAR, GUID), and only
			// when the attribute is not a formula. For example, a VARCHAR attribute with
			// idATTISFORMULA false qualifies, while a numeric attribute or a VARCHAR formula does
			// not.
			return (att.Type == eDBType.CHARACTER || att.Type == eDBType.VARCHAR || att.Type == eDBType.LONGVARCHAR || att.Type == eDBType.GUID) && !att.GetPropertyValue<bool>("idATTISFORMULA");
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			// When the parent is not a grid, an empty list is returned rather than null.
			AttributeReferenceList result = new AttributeReferenceList();

			if (!(Parent is BaseGridNode grid))
				return result;
			
			// Visible grid attribute columns are taken first, in grid order. Each is added only if
			// its EntityKey is not already in the list, so an attribute shown in two columns
			// appears once.
			foreach (IGridAttributeNode gridAtt in grid.GridAttributes.Where((IGridAttributeNode att) => AddAttributeToGenericFilter(att, ((FormDesignerPart)FormDesignerPart).Model)))
			{
				if (result.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
				{
					result.ReferencedAttributes.Add(gridAtt.Attribute);
				}
			}
			// Next come visible variables loaded from an attribute. Their base attribute is added
			// if it qualifies and is not already present. For example, columns [A string, B
			// numeric] plus a variable based on A give the list [A].
			foreach (IGridVariableNode var in grid.GridVariables.Where((IGridVariableNode v) => v.ShouldLoadFromAttribute() && v.Visible))
			{
				Genexus.Common.Objects.Attribute att = var.BasedOn.GetTypedObject(Model) as Genexus.Common.Objects.Attribute;

				if (att != null && AddAttributeToGenericFilter(att) && result.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
				{
					result.ReferencedAttributes.Add(new KBObjectReference(att));
				}
			}

			return result;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			// Emits nested sections: an outer section, a header section with the title text block
			// (already closed), and a body section that holds the filter table. The three
			// EndSection calls at the end close them in reverse order.
			var settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            string searchButtonContent;

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "FilterContainerTable"));
            // The row is opened before the attribute cells are generated, and each branch below
            // closes it. The markup stays balanced whether or not a button is emitted.
            sb.Append("<TR><TD>");
            WebFormHelper.GenerateAttributesInFormSection((object)this, ref sb, (object)webFormPart, (object)"Table_NoSkipFilters");
            if (this.ShouldGenerateSearchButton())
            {
                searchButtonContent = GenerateSearchButtonWebForm(eventName, settings);

                // With "Right", the button goes in a second cell of the same row:
                // <TR><TD>fields</TD><TD class="SearchButtonCell">button</TD></TR>. Any other
                // value closes the row and puts the button in a new row below.
                if (settings.SearchButtonLayout == "Right")
                {
                    sb.Append("</TD><TD class=\"SearchButtonCell\">");
                }
                else
                {
                    sb.Append("</TD></TR>");
                    sb.Append("<TR><TD class=\"SearchButtonCell\">");
                }

                sb.Append(searchButtonContent);
                sb.Append("</TD></TR>");
            }
            else
            {
                sb.Append("</TD></TR>");
            }

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			string eventRef;

			// Without an image the button is captioned with the settings' Search text. With an
			// image the tooltip is used, and it is also added as alt only when it is non-empty.
			if (((WebPanelDesignerSettings)settings).SearchButtonImage == null)
			{
				eventRef = Jalnora.Genexus.Common.Helpers.WebForm.Button(string.Empty,
					((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(),
					((WebPanelDesignerSettings)settings).Search,
					(string)eventName);
			}
			else
			{
				Dictionary<string, object> optionalAttributes = new Dictionary<string, object>();

				if (!string.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
				{
					optionalAttributes.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
				}

				eventRef = Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Empty,
					((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(),
					((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(),
					(string)eventName,
					((WebPanelDesignerSettings)settings).SearchButtonTooltip,
					optionalAttributes);
            }

            return eventRef;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// The search event is wired only when the parent grid asks for a grid search.
			// Otherwise the markup is generated with an empty event name.
			if (this.Parent is BaseGridNode grid && grid.ShouldGenerateGridSearch())
			{
				GenerateFiltersWebForm((string)grid.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
			}
			else 
			{
				GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
			}

			return sb.ToString();
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetHiddenWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// The hidden variant emits each filter variable's hidden markup inside one section,
			// with no table or search button.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

			// Only the filter variables that are direct children are emitted; children of other
			// types are skipped.
			foreach (VariableNode child in GetChildrenByType<VariableNode>())
			{
				sb.Append(child.GetHiddenWebForm());
			}
            
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			return sb.ToString();
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            var settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            StringBuilder sb = new StringBuilder();
            string stringContent;
            // The root WebFormNode collects table names that must not be deleted. The filter
            // container table is registered there before its content is generated.
            WebFormNode webFormGenerator = FormDesignerPart.RootElement as WebFormNode;
            // The outer responsive table uses the settings' SearchButtonResponsiveSizes. The inner
            // field table uses this node's own ResponsiveSizes.
            sb.Append(Common.Helpers.WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
            sb.Append(Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            stringContent = GetControlNameFromId("FilterContainerTable");
            webFormGenerator.NonDeletableTables.Add(stringContent);
            WebFormHelper.GenerateResponsiveAttributesInFormSection(stringContent, this.ResponsiveSizes, this, ref sb, webFormPart);

            sb.Append(Common.Helpers.WebLayoutHelper.EndTableCell());
            // This mirrors GenerateFiltersWebForm: "Right" adds a cell in the current row, and any
            // other layout closes the row and starts a new one. The final EndTableRow closes
            // whichever row is open, with or without a button.
            if (ShouldGenerateSearchButton())
            {
                stringContent = GenerateSearchButtonAbstractForm(settings);

                if (settings.SearchButtonLayout == "Right")
                {
                    sb.Append(Common.Helpers.WebLayoutHelper.BeginTableCell());
                }
                else
                {
                    sb.Append(Common.Helpers.WebLayoutHelper.EndTableRow());
                    sb.Append(Common.Helpers.WebLayoutHelper.BeginTableRow());
                    sb.Append(Common.Helpers.WebLayoutHelper.BeginTableCell());
                }

                sb.Append(stringContent);
                sb.Append(Common.Helpers.WebLayoutHelper.EndTableCell());
            }

            sb.Append(Common.Helpers.WebLayoutHelper.EndTableRow());
            sb.Append(Common.Helpers.WebLayoutHelper.EndTable());
            return sb.ToString();
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			// The event name always comes from the parent grid's "GridSearch" id, because this
			// path does not check ShouldGenerateGridSearch.
			string eventName = (Parent as BaseGridNode).GetEventNameFromId("GridSearch");
			string content;
			Dictionary<string, object> optionalAttributes;
			if (settings.SearchButtonImage == null)
			{
				content = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(GetControlNameFromId("SearchButtonControl"),
					settings.SearchButtonClass.ToString(),
					settings.Search,
					eventName);
			}
			else
			{
				// For the image form, the event is passed through the "eventGX" attribute and
				// "title" is always set. "alt" is added only for a non-empty tooltip.
				optionalAttributes = new Dictionary<string, object>();
				optionalAttributes.Add("eventGX", eventName);
				optionalAttributes.Add("title", settings.SearchButtonTooltip);
				if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
				{
					optionalAttributes.Add("alt", settings.SearchButtonTooltip);
				}

				content = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId("SearchButtonControl"),
					settings.SearchButtonClass.ToString(),
					settings.SearchButtonImage.ToString(),
					optionalAttributes);
			}

			return content;
		}

        #region IVariablesDefinitionGenerator implementations
        [MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			// The ".//Variable" path, which in XPath notation reaches nested variables, not only
			// direct children, visits every filter variable under this node. That includes
			// variables inside nested containers.
			foreach (VariableNode var in SelectElements<VariableNode>(".//Variable"))
			{
				var.AppendFilterInitializationCode(sbStart);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ContainsFilter(VariableNode var)
		{
			// Uses the same ".//Variable" selection, so a variable nested below a child container
			// also counts as one of this node's filters.
			return SelectElements<VariableNode>(".//Variable").Contains(var);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			BaseGridNode grid = GetParent<BaseGridNode>();
			// Computed once and reused for the generic filter and for every variable.
			bool shouldGeneratePreviousValues = grid.ShouldGeneratePreviousValueFilters();

			// The generic filter's previous-value assignment is written before any per-variable
			// code.
			if (this.ShouldIncludeGenericFilter() && shouldGeneratePreviousValues)
			{
				grid.AppendPreviousValueGenericFilterAssignment(sbStart);
			}

			foreach (VariableNode var in this.SelectElements<VariableNode>(".//Variable"))
			{
				// For each variable, the multiple-filter start code comes before its
				// previous-value assignment. Both are appended in selection order.
				var.AppendMultipleFiltersStartCode(sbStart);
				if (shouldGeneratePreviousValues)
				{
					var.AppendPreviousValueFilterAssignment(sbStart);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendGridRefreshEventInitializationCode(StringBuilder sb)
		{
			// Refresh-event initialization currently consists only of the string-search domain
			// update.
			AppendStringSearchDomainUpdateCode(sb);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendStringSearchDomainUpdateCode(StringBuilder sb)
		{
			// The generic search variable is handled first, then each StaticString filter variable
			// with its own condition attributes. GetVariables and GetDynamicVariables use the same
			// sources in the same order.
			if (this.ShouldIncludeGenericFilter())
			{
				ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, Model, GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes);
			}

			foreach (var var in this.SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.StaticString))
			{
				ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, Model, var.GetVariableNameFromId("Variable"), var.ConditionAttributes);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
		{
			// Each active-filter condition is wrapped in parentheses and joined with " or ". For
			// example, two column filters with conditions X and Y give "(X) or (Y)". A column with
			// no filters gives an empty string.
			return string.Join(" or ", GetColumnFiltersForColumn(item).Select(var => "(" + var.GetIsActiveFilterCondition() + ")"));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ContainsColumnFilters()
		{
			// Only direct VariableNode children are checked here, unlike the ".//Variable"
			// selections used elsewhere in this file.
			return GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
		}
		#endregion

		#region ShouldGenerateCleanFilterAction & ShouldGenerateSearchButton
		[MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ShouldGenerateCleanFilterAction()
		{
            // The clean-filters action exists only for the abstract form generator, and only when
            // the user enabled it.
            if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.AbstractForm)
            {
                return false;
            }

            if (!IncludeCleanFiltersAction)
            {
                return false;
            }

			// Unlike LayoutSupportsGenericFilters, this lookup does not guard against a missing
			// parent grid or layout object.
			LayoutObject layout = (LayoutObject)LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.Model);

            // A layout that supports the action globally wins regardless of the filter layout.
            // Otherwise the layout's per-category flag decides.
            if (layout.SupportsCleanFiltersActionGlobal)
            {
                return true;
            }

			// For example, a generic filter plus visible detailed filters gives Combined, so the
			// result is layout.SupportsCleanFiltersActionCombined.
			FilterLayoutEnum layoutValue = GetFiltersLayout();

			switch (layoutValue)
			{
				case FilterLayoutEnum.None:
					return false;
				case FilterLayoutEnum.Combined:
					return layout.SupportsCleanFiltersActionCombined;
				case FilterLayoutEnum.Generic:
					return layout.SupportsCleanFiltersActionOnlyGeneric;
				case FilterLayoutEnum.Detailed:
					return layout.SupportsCleanFiltersActionOnlyDetailed;
				case FilterLayoutEnum.OffSection:
					return layout.SupportsCleanFiltersActionOnlyOffSection;

			}

			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldGenerateSearchButton()
		{
			// The button is generated unless the settings hide it and the root form also refreshes
			// automatically. For example, with HideSearchButton true and no automatic refresh, it
			// is still generated.
			return !((WebPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).HideSearchButton || !((WebFormNode)FormDesignerPart.RootElement).HasAutomaticRefresh();
		}
		#endregion

		#region GetFilterLayout
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool LayoutSupportsGenericFilters()
		{
			// Only the abstract form generator can host generic filters.
			if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.AbstractForm)
			{
				return false;
			}

			// The key stays null when there is no parent grid or the grid has no responsive layout
			// object. A null layout from the cache then yields false.
			EntityKey layoutKey = null;

			if(this.GetParent<BaseGridNode>()?.ResponsiveLayoutObject != null)
			{
				layoutKey = this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey;
			}

			LayoutObject layoutObject = (LayoutObject)LayoutObjectCache.GetLayoutObject(layoutKey, this.Model);
			if (layoutObject != null)
			{
				return layoutObject.SupportsGenericFilters;
			}

			return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LayoutSupportsCleanFiltersAction()
        {
            // True only for the abstract form generator when the parent grid's layout lists at
            // least one clean-action control. The IncludeCleanFiltersAction visibility depends on
            // this.
            return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.AbstractForm && ((LayoutObject)LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.Model)).CleanActionControlList.Any();
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ShouldIncludeGenericFilter()
		{
			// The effective generic-filter flag: the user property and layout support must both be
			// true. Most generation code calls this rather than reading IncludeGenericFilter
			// directly.
			return this.IncludeGenericFilter && this.LayoutSupportsGenericFilters();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public FilterLayoutEnum GetFiltersLayout()
		{
			// The checks run in priority order: Combined, then Generic, then Detailed, then
			// OffSection, then None. For example, with no generic filter, no visible detail
			// filters and one filter displayed in a column, the result is OffSection.
			if (this.ShouldIncludeGenericFilter() && this.HasVisibleDetailedFilters())
			{
				return FilterLayoutEnum.Combined;
			}
			else if (this.ShouldIncludeGenericFilter())
			{
				return FilterLayoutEnum.Generic;
			}
			else if (this.HasVisibleDetailedFilters())
			{
				return FilterLayoutEnum.Detailed;
			}
			else if (this.ContainsColumnFilters())
			{
				return FilterLayoutEnum.OffSection;
			}
			else
				return FilterLayoutEnum.None;

		}
		#endregion

		#region Auxiliary functions
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool HasVisibleFilterVariables()
		{
			// A variable displayed in a column counts even when it is not Visible.
			return SelectElements<VariableNode>(".//Variable").Any(v => v.Visible || v.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool HasVisibleDetailedFilters()
		{
			// Only variables that are visible and whose effective display location is Detail count
			// as detailed filters.
			return SelectElements<VariableNode>(".//Variable").Any(v => v.Visible && v.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Detail);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
		{
			// Only direct children are searched. Each variable decides for itself whether it
			// filters the given grid item.
			return GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
		}

        #endregion
        #region IFiltersComponent implementation
        Genexus.Common.Objects.Procedure IFiltersComponent.SummaryGenerator
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Resolves the stored reference in this node's model. The result is null when no
				// reference is set or when it does not resolve to a Procedure.
				KBObjectReference objRef = this.SummaryGenerator;
				return objRef?.GetKBObject(this.Model) as Genexus.Common.Objects.Procedure;
			}
		}

		string IFiltersComponent.GenericFilterVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (this.Parent as BaseGridNode).GetVariableNameFromId("LanviRaGenericSearchField"); }
		}

		bool IFiltersComponent.IncludeGenericFilter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{ 
				// Exposes the effective flag (the property and layout support) rather than the raw
				// property value.
				return ShouldIncludeGenericFilter();
			}
		}

		IEnumerable<IFilterAttribute> IFiltersComponent.FilterAttributes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetNodesByType<VariableNode>().Where((f) => !f.IsInsideParentType<AdvancedFilters>()); }
		}

		IEnumerable<IFilterAttribute> IFiltersComponent.AdvancedFilterAttributes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { 
				// Takes variables only from the first AdvancedFilters child. When there is none,
				// the result is an empty sequence instead of null.
				return this.GetChildByType<AdvancedFilters>()?.GetNodesByType<VariableNode>()
					?? Enumerable.Empty<VariableNode>();
			}
		}

		int IFiltersComponent.OptionalAdvancedFilterAttributesCount
		{
			// The count is 0 when there is no AdvancedFilters child.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetChildByType<AdvancedFilters>()?.GetOptionalFilterCount() ?? 0; }
		}

		AttributeReferenceList IFiltersComponent.GenericFilterConditionAttributes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GenericFilterConditionAttributes; }
		}

        #endregion
        #region IVariablesGenerator Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Contributes no form variables through this interface. The filter's extra variables
			// come from GetVariables() and GetDynamicVariables below.
			return Enumerable.Empty<FormVariable>();
		}

        #endregion
        #region IVariablesDefinitionGenerator Members
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<VariableDefinition> GetVariables()
		{
            // The sequence is lazy (yield), so the settings and layout are evaluated only when a
            // caller enumerates it. Generic-filter variables come first, then those of each
            // StaticString filter variable.
            if (this.ShouldIncludeGenericFilter())
			{
				foreach (var item in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes))
				{
					yield return item;
				}
			}

			foreach (var item in this.SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.StaticString).SelectMany(v => ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
			{
				yield return item;
			}
		}
        #endregion
        #region IDynamicVariablesGenerator Members
        [MethodImpl(MethodImplOptions.NoInlining)]
		public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            // Walks the same two sources as GetVariables() in the same order, but eagerly into a
            // list. Only each item's NameNoAmp is kept, wrapped as a VariableDefAttribute.
            var res = new List<VariableDefAttribute>();

            if (this.ShouldIncludeGenericFilter())
            {
                foreach (var item in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, this.GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes))
                {
                    res.Add(new VariableDefAttribute(item.NameNoAmp));
                }
            }

            foreach (var item in this.SelectElements<VariableNode>(".//Variable").
                Where(v => v.Type == FilterType.StaticString)
                .SelectMany(v => ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
            {
                res.Add(new VariableDefAttribute(item.NameNoAmp));
            }

            return res;
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 20000;
        }

        #region IFiltersComponent Members

		[MethodImpl(MethodImplOptions.NoInlining)]
		IEnumerable<IFilterAttribute> IFiltersComponent.GetColumnFiltersForColumn(IStandardGridDataColumn iGridItem)
		{
			// The column is passed on through an "as" cast to IGridItem, so a column that is not
			// an IGridItem reaches GetColumnFiltersForColumn as null.
			return GetColumnFiltersForColumn(iGridItem as IGridItem);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		string IFiltersComponent.GetContainsActiveFilterConditionForColumn(IStandardGridDataColumn iGridItem)
		{
			// Uses the same "as" cast as the method above before building the combined "or"
			// condition.
			return GetContainsActiveFilterConditionForColumn(iGridItem as IGridItem);
		}

		#endregion
	}
}
