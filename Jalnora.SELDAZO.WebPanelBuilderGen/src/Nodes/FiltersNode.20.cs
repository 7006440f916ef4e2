/*
 * Provides the designer node for a grid's filter area in a web panel. Property getters and setters
 * store values in the node's property bag, and GetDefaultValue and IsVisibleProperty supply
 * defaults and visibility by property name. The node writes the filter markup in two forms: a
 * classic table form and a responsive abstract form. Both hold the filter attributes and an
 * optional search button. It also emits Start and Refresh event code and declares variables for
 * the generic search filter and for domain-string filters. Several members expect the parent to be
 * a BaseGridNode and the designer root to be a WebFormNode. ShouldIncludeGenericFilter combines
 * the IncludeGenericFilter property with layout support. That one check controls property
 * visibility, code generation and variable declarations.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Descriptors;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Edition.Packages.SELDAZOEditors.UI.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Edition.Packages.SELDAZOEditors.UI.Helpers.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.Edition.Packages.SELDAZOEditors.UI.Helpers.Layouts;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Object;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Edition.Packages.SELDAZOEditors.UI.Helpers.Descriptors;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Common;
using Jalnora.Common.Helpers;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The three ControlDef ids are resolved through GetControlNameFromId in GetAbstractWebForm and
    /// GenerateSearchButtonAbstractForm. Each name is built from its pattern by filling in the
    /// node's internal name, so an id renamed here must also be renamed at those call sites.
    /// </summary>
    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons),
	InternalNameVisible = false),
    ControlDef("MainFilterResponsiveTable", ControlType_Enum.TABLE, ControlVisibilityType_Enum.DEFAULT, "MainFilterResponsiveTable_{InternalName}", true),
    ControlDef("FilterContainerTable", ControlType_Enum.TABLE, ControlVisibilityType_Enum.DEFAULT, "FilterContainerTable_{InternalName}", true),
    ControlDef("SearchButtonControl", ControlType_Enum.TABLE, ControlVisibilityType_Enum.DEFAULT, "SearchButtonControl_{InternalName}", true)]
    public class FiltersNode : BaseDesignerNode, 
        IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells, IVariablesGenerator, IVariablesDefinitionGenerator, IDynamicVariablesGenerator, IFiltersComponent
    {
        /// <summary>
        /// Accepts Left or Top. The default is the designer settings' FilterDescriptionLayout, read
        /// in GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition(Values = "{Left;Top}")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string DescriptionsLayout
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<string>("DescriptionsLayout");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("DescriptionsLayout", value);
            }
        }

        /// <summary>
        /// Holds a reference to a procedure and allows none. GetDefaultValue picks the default
        /// according to the general FilterSummaryRender setting.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver(String.Empty)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Procedure), AllowMissingObject = false, AllowNone = true)]
        public KBObjectReference SummaryGenerator
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<KBObjectReference>("SummaryGenerator");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
				SetPropertyValue("SummaryGenerator", value);
            }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver(String.Empty)]
        public string SummaryEmptyStateMessage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<string>("SummaryEmptyStateMessage");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
				SetPropertyValue("SummaryEmptyStateMessage", value);
            }
        }

		/// <summary>
		/// Visibility comes from IsVisibleProperty, which shows this only when the layout has
		/// clean-action controls. The default is read from the general settings, not the designer
		/// settings.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool IncludeCleanFiltersAction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<bool>("IncludeCleanFiltersAction");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("IncludeCleanFiltersAction", value);
			}
		}



        /// <summary>
        /// Shown only when the parent grid's layout supports generic filters. Enabling it has no
        /// effect unless LayoutSupportsGenericFilters also holds, because every consumer goes
        /// through ShouldIncludeGenericFilter.
        /// </summary>
        [Category("Generic Filter")]
        [NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("")]
		public bool IncludeGenericFilter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<bool>("IncludeGenericFilter");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("IncludeGenericFilter", value);
			}
		}

        /// <summary>
        /// May be null. The default is computed by GetConditionAttributesDefaultValue from the
        /// parent grid's visible string-like attributes and attribute-based variables.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition(NotNull = false)]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [Category("Generic Filter")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowMissingObject = false, AllowNone = true)]
        public AttributeReferenceList GenericFilterConditionAttributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
				SetPropertyValue("GenericFilterConditionAttributes", value);
            }
        }

		/// <summary>
		/// The default depends on the resolved GenericFilterConditionAttributes and on the parent
		/// grid's generic search variable.
		/// </summary>
		[Category("Generic Filter")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
		public ConditionType GenericFilterCondition
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Reads the value through ConditionType.GetConditionTypePropertyValue over
                // Attributes rather than GetPropertyValue, while the setter stores it the ordinary
                // way.
                return ConditionType.GetConditionTypePropertyValue(Attributes, "GenericFilterCondition");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
				SetPropertyValue("GenericFilterCondition", value);
            }
        }

        [Category("Generic Filter")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [BaseDesignerNodeDefaultValueResolver((string)null)]
        public string GenericFilterInviteMessage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<string>("GenericFilterInviteMessage");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
				SetPropertyValue("GenericFilterInviteMessage", value);
            }
        }

        /// <summary>
        /// The default true comes from DefaultValue rather than a resolver, which is why
        /// GetDefaultValue has no case for this property.
        /// </summary>
        [Category("Generic Filter")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [DefaultValue(true)]
        public bool GenericFilterSaveState
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<bool>("GenericFilterSaveState");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("GenericFilterSaveState", value);
            }
        }

		/// <summary>
		/// Visible only under the VariableLayout generator. GetDefaultValue may report no default
		/// for it.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("ResponsiveSizes", value);
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Each property that declares a BaseDesignerNodeVisibleResolver must have a case here,
            // or the default branch throws.
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    // Responsive sizes apply only when the root web form uses the VariableLayout
                    // generator.
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.VariableLayout;
                case "IncludeGenericFilter":
                    return this.LayoutSupportsGenericFilters();
                case "GenericFilterConditionAttributes":
                case "GenericFilterCondition":
                case "GenericFilterInviteMessage":
                case "GenericFilterSaveState":
                    // The four generic filter settings appear only when the generic filter is both
                    // enabled and supported by the layout. If the layout hides
                    // IncludeGenericFilter, these settings are hidden as well.
                    return this.ShouldIncludeGenericFilter();
                case "IncludeCleanFiltersAction":
                    return LayoutSupportsCleanFiltersAction();
                default:
                    // An unhandled property name throws, with the name and the node path in the
                    // message.
                    throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Starts out null so that the out parameter is assigned on every path, including the
            // throwing default.
            value = null;
            // The designer settings are fetched once, before the switch, even though only some
            // cases read them.
            WebPanelDesignerSettings designerSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            switch (propertyName)
            {
                case "DescriptionsLayout":
                    value = designerSettings.FilterDescriptionLayout;
                    return true;
                case "IncludeCleanFiltersAction":
                    // Reads the global general settings instance, unlike the other cases, which
                    // read per-part designer settings.
                    value = SELDAZOGeneralSettings.Instance.GetPropertyValue<bool>("IncludeCleanFiltersAction");
                    return true;
                case "GenericFilterInviteMessage":
                    value = designerSettings.GenericFilterInviteMessage;
                    return true;
                case "SummaryEmptyStateMessage":
                    value = designerSettings.SummaryEmptyStateMessage;
                    return true;
                case "IncludeGenericFilter":
                    value = designerSettings.IncludeGenericFilter;
                    return true;
                case "GenericFilterCondition":
                    // Builds the condition from the parent grid's generic search variable and the
                    // current GenericFilterConditionAttributes value. A change in those attributes
                    // therefore changes this default.
                    value = ConditionsHelper.GetDefaultConditionForStringSearch(Model,
                        Parent.GetVariableNameFromId("LanviRaGenericSearchField"),
                        GenericFilterConditionAttributes);
                    return true;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    // Returns false when the helper yields null, which reports that the property
                    // has no default.
                    return value != null;
                case "SummaryGenerator":
                    value = null;
                    // For any summary render other than Text, the default points to a procedure
                    // found by name in the model. If that procedure is missing, value stays null
                    // but the method still returns true, so null becomes the resolved default. For
                    // Text, the designer settings' DefaultSummaryGenerator is used.
                    if (SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(Model).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != FilterSummaryRender_Enum.Text)
                    {
                        Jalnora.Genexus.Common.Objects.Procedure tagsProcedure = Jalnora.Genexus.Common.Objects.Procedure.Get(Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
                        if (tagsProcedure != null)
                        {
                            value = new KBObjectReference(tagsProcedure);
                        }
                    }
                    else
                    {
                        value = designerSettings.DefaultSummaryGenerator;
                    }
                    return true;
                case "GenericFilterConditionAttributes":
                    value = GetConditionAttributesDefaultValue();
                    return true;
                default:
                    // Reached for any property whose default resolver has no case above.
                    throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool AddAttributeToGenericFilter(IGridAttributeNode gridAttributeNode, KBModel model)
        {
            Jalnora.Genexus.Common.Objects.Attribute att = null;
            // Only visible grid attributes are resolved against the model, so a hidden column
            // never qualifies. One that does not resolve to an Attribute returns false too.
            bool value = gridAttributeNode.Visible;
            if (value)
            {
                att = gridAttributeNode.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
            }
            if (att != null)
            {
                return AddAttributeToGenericFilter(att);
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool AddAttributeToGenericFilter(Jalnora.Genexus.Common.Objects.Attribute att)
        {
            // Formula attributes are rejected before the type is checked, even when their type is
            // a string type.
            if (att.GetPropertyValue<bool>("idATTISFORMULA"))
            {
                return false;
            }
            // Only character-like types qualify. A CHARACTER attribute returns true, VARCHAR is
            // accepted by the final comparison, and a numeric or date attribute returns false.
            if (att.Type == eDBType.LONGVARCHAR || att.Type == eDBType.CHARACTER ||
                att.Type == eDBType.GUID)
            {
                return true;
            }
            return att.Type == eDBType.VARCHAR;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private AttributeReferenceList GetConditionAttributesDefaultValue()
        {
            // When the parent is not a BaseGridNode, the list comes back empty.
            AttributeReferenceList value = new AttributeReferenceList();
            // search attribute in all Grid blocks.
            BaseGridNode grid;
            if (Parent is BaseGridNode)
            {
                grid = Parent as BaseGridNode;

                foreach (IGridAttributeNode gridAtt in grid.GridAttributes.Where(att => AddAttributeToGenericFilter(att, FormDesignerPart.Model)))
                {
                    // Entries are kept unique by EntityKey, so a grid attribute listed twice is
                    // added once.
                    if (value.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                    {
                        value.ReferencedAttributes.Add(gridAtt.Attribute);
                    }
                }

                // A variable contributes only when it loads from an attribute and is visible. Its
                // BasedOn object must resolve to an Attribute that passes the same type filter.
                foreach (IGridVariableNode var in grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
                {
                    Jalnora.Genexus.Common.Objects.Attribute gridAtt;
                    gridAtt = var.BasedOn.GetTypedObject(FormDesignerPart.Model)
                        as Jalnora.Genexus.Common.Objects.Attribute;
                    if (gridAtt != null && AddAttributeToGenericFilter(gridAtt))
                    {
                        // Compares against BasedOn's ObjKey, so a variable based on an attribute
                        // that was already added from a grid column does not add it again. For
                        // example, with column X and a variable based on X, the list holds X once.
                        if (value.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
                        {
                            value.ReferencedAttributes.Add(new KBObjectReference(gridAtt));
                        }
                    }
                }
            }
            return value;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public string[][] GetRowsCells()
        {
            // Row and cell layout is computed by WebFormHelper from this node.
            return WebFormHelper.GetRowsCells(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GenerateFiltersWebForm(string eventName, ref System.Text.StringBuilder sb, WebFormPart webFormPart)
        {
            // Writes an outer section that holds a header section with the Filters title, then a
            // body section with the container table. Each Begin has a matching End at the bottom.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            WebPanelDesignerSettings designerSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
            sb.Append(WebForm.TextBlock(String.Empty, "TextBlock_FilterTitleEDWPD", designerSettings.Filters));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

            sb.Append(WebForm.BeginTable("", "FilterContainerTable"));
            sb.Append("<TR><TD>");

            // Filter attributes are written into the first cell of the container table's only row.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

            // SearchButtonLayout determines if button is on the right side of the filters or below them
            if (ShouldGenerateSearchButton())
            {
                string searchButtonWebForm = GenerateSearchButtonWebForm(eventName, designerSettings);
                // With Right, the button gets a second cell in the same row. With any other value,
                // the row is closed and the button goes into a new row.
                if (designerSettings.SearchButtonLayout == "Right")
                {
                    sb.Append("</TD><TD class=\"SearchButtonCell\">");
                    sb.Append(searchButtonWebForm);
                }
                else
                {
                    sb.Append("</TD></TR>");
                    sb.Append("<TR><TD class=\"SearchButtonCell\">");
                    sb.Append(searchButtonWebForm);
                }
            }

            // Closes whichever cell and row are open. This keeps the table balanced on all three
            // paths: no button, button to the right, button below.
            sb.Append("</TD></TR>");
            sb.Append(WebForm.EndTable());     // Close Filter container table
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GenerateSearchButtonWebForm(object eventName, object settings)
        {
            string buttonControl = null;
            // A configured image produces an image control carrying the event. Without one, a
            // button captioned with the Search setting is produced.
            if (((WebPanelDesignerSettings)settings).SearchButtonImage != null)
            {
                Dictionary<string, object> controlAttributes = new Dictionary<string, object>();
                if (!String.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
                {
                    // Alt is added only for a non-empty tooltip. The tooltip is passed as its own
                    // argument as well.
                    controlAttributes.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
                }
                buttonControl = WebForm.Image("", ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(),
                    ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(), (string)eventName,
                    ((WebPanelDesignerSettings)settings).SearchButtonTooltip, controlAttributes);
            }
            else
            {
                buttonControl = WebForm.Button("", ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(),
                    ((WebPanelDesignerSettings)settings).Search, (string)eventName);
            }
            return buttonControl;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            BaseGridNode baseGrid = Parent as BaseGridNode;
            // When the grid does not generate a grid search, the button is still rendered if
            // ShouldGenerateSearchButton allows it, but with an empty event name.
            if (baseGrid.ShouldGenerateGridSearch())
            {
                GenerateFiltersWebForm((string)baseGrid.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
            }
            else
            {
                GenerateFiltersWebForm(String.Empty, ref sb, webFormPart);
            }
            return sb.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetHiddenWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // All hidden inputs of the variable children are wrapped in one section.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            // Only variable nodes contribute; children of other types are not cast.
            foreach (VariableNode var in GetChildrenByType<VariableNode>())
            {
                sb.Append(var.GetHiddenWebForm());
            }
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            return sb.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            WebPanelDesignerSettings designerSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            WebFormNode webform = FormDesignerPart.RootElement as WebFormNode;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The outer responsive table is sized with the designer's SearchButtonResponsiveSizes,
            // while the filters inside use this node's ResponsiveSizes.
            sb.Append(WebLayoutHelper.BeginResponsiveTable(
                designerSettings.SearchButtonResponsiveSizes,
                this.GetControlNameFromId("MainFilterResponsiveTable"),
                "FilterContainerTable"));

            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            string cellName = this.GetControlNameFromId("FilterContainerTable");
            // The container's control name is added to the root web form's NonDeletableTables
            // before the filter attributes are written into it.
            webform.NonDeletableTables.Add(cellName);

            WebFormHelper.GenerateResponsiveAttributesInFormSection(cellName, ResponsiveSizes,
                    this, ref sb, webFormPart);
            sb.Append(WebLayoutHelper.EndTableCell());

            // SearchButtonLayout determines if button is on the right side of the filters or in a new row
            if (ShouldGenerateSearchButton())
            {
                string searchButtonWebForm = GenerateSearchButtonAbstractForm(designerSettings);
                // Right appends a sibling cell to the current row. Otherwise the row is closed and
                // the button gets its own row and cell.
                if (designerSettings.SearchButtonLayout == "Right")
                {
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(searchButtonWebForm);
                    sb.Append(WebLayoutHelper.EndTableCell());
                }
                else
                {
                    sb.Append(WebLayoutHelper.EndTableRow());
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(searchButtonWebForm);
                    sb.Append(WebLayoutHelper.EndTableCell());
                }
            }
            // Closes the last open row, whether that is the filter row or the button row, and then
            // the outer table.
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());

            return sb.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
        {
            string buttonControl = null;
            // Always takes the parent grid's GridSearch event. GetWebForm instead passes an empty
            // name when grid search is not generated.
            string eventName = (string)(Parent as BaseGridNode).GetEventNameFromId("GridSearch");
            if (settings.SearchButtonImage != null)
            {
                Dictionary<string, object> controlAttributes = new Dictionary<string, object>();
                // The image carries its event through the eventGX attribute. A title is always
                // set, and alt only when the tooltip is non-empty.
                controlAttributes.Add("eventGX", eventName);
                controlAttributes.Add("title", settings.SearchButtonTooltip);
                if (!String.IsNullOrEmpty(settings.SearchButtonTooltip))
                {
                    controlAttributes.Add("alt", settings.SearchButtonTooltip);
                }
                buttonControl = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("SearchButtonControl"),
                    settings.SearchButtonClass.ToString(),
                    settings.SearchButtonImage.ToString(),
                    controlAttributes);
            }
            else
            {
                // The button control takes its name from the SearchButtonControl id and its
                // caption from the Search setting.
                buttonControl = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(this.GetControlNameFromId("SearchButtonControl"),
                    settings.SearchButtonClass.ToString(), settings.Search, eventName);
            }

            return buttonControl;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
        {
            // The .//Variable path selects nested variable nodes as well as direct ones, so
            // variables in sub-groups also get initialization code.
            foreach (VariableNode variableNode in SelectElements<VariableNode>(".//Variable"))
            {
                variableNode.AppendFilterInitializationCode(sbStart);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ContainsFilter(VariableNode var)
        {
            // Membership is tested against the same nested selection, so a variable inside a
            // sub-group counts as contained.
            return SelectElements<VariableNode>(".//Variable").Contains(var);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
        {
            BaseGridNode grid = GetParent<BaseGridNode>();
            // Computed once and reused for the generic filter and for every variable.
            bool shouldGeneratePreviousValue = grid.ShouldGeneratePreviousValueFilters();
            if (ShouldIncludeGenericFilter() && shouldGeneratePreviousValue)
            {
                // The generic filter's previous-value assignment is emitted before any
                // per-variable code.
                grid.AppendPreviousValueGenericFilterAssignment(sbStart);
            }

            
            foreach (VariableNode variableNode in SelectElements<VariableNode>(".//Variable"))
            {
                // For each variable, the multiple-filter start code comes first, followed by its
                // previous-value assignment when enabled.
                variableNode.AppendMultipleFiltersStartCode(sbStart);

                if (shouldGeneratePreviousValue)
                {
                    variableNode.AppendPreviousValueFilterAssignment(sbStart);
                }
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendGridRefreshEventInitializationCode(StringBuilder sb)
        {
            // The Refresh initialization consists only of the string-search domain update.
            AppendStringSearchDomainUpdateCode(sb);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendStringSearchDomainUpdateCode(StringBuilder sb)
        {
            // The generic filter's collection code comes first, and only when the generic filter
            // is enabled and supported.
            if (ShouldIncludeGenericFilter())
            {
                ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb,
                    Model,
                    GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"),
                    GenericFilterConditionAttributes);
            }
            // Only DomainString variables are included. GetVariables and GetDynamicVariables make
            // the same selection in the same order, so the code emitted here refers to variables
            // those methods declare.
            foreach (VariableNode variableNode in SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.DomainString))
            {
                ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb,
                    Model,
                    variableNode.GetVariableNameFromId("Variable"),
                    variableNode.ConditionAttributes);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
        {
            // Wraps each filter's active condition in parentheses and joins them with or. Two
            // filters with conditions A and B give "(A) or (B)", and no filters give an empty
            // string.
            return String.Join(" or ", GetColumnFiltersForColumn(item).Select(var => "("+ var.GetIsActiveFilterCondition() + ")"));
        }

    
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ContainsColumnFilters()
        {
            // Tests the effective display value, not the raw property, so inherited settings
            // count.
            return GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.column);
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ShouldGenerateCleanFilterAction()
		{
			// The default_gx generator never gets a clean-filters action.
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.default_gx)
			{
				return false;
			}
			if (IncludeCleanFiltersAction)
			{
				// The layout comes from the parent grid's responsive layout object through the
				// cache.
				LayoutObject layout = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, Model);
				// Global support makes the filter layout irrelevant.
				if (layout.SupportsCleanFiltersActionGlobal)
				{
					return true;
				}
				// Otherwise support is checked per filter layout. For example, DetailedFilters
				// returns true only when SupportsCleanFiltersActionOnlyDetailed is set.
				switch (GetFiltersLayout())
				{
					case FilterLayoutEnum.NoFilters:
						return false;
					case FilterLayoutEnum.Responsive:
						return layout.SupportsCleanFiltersActionCombined;
					case FilterLayoutEnum.DetailedFilters:
						return layout.SupportsCleanFiltersActionOnlyDetailed;
					case FilterLayoutEnum.GenericFilter:
						return layout.SupportsCleanFiltersActionOnlyGeneric;
					case FilterLayoutEnum.ColumnFilters:
						return layout.SupportsCleanFiltersActionOnlyOffSection;
					default:
						return false;
				}
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldGenerateSearchButton()
		{
			// The button is left out only when the setting hides it and the form also refreshes
			// automatically. If the setting hides it but there is no automatic refresh, the button
			// is still generated.
			return !FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().HideSearchButton ||
				!(FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private bool LayoutSupportsGenericFilters()
		{
			// Under any other generator, or with a layout missing from the cache, generic filters
			// are reported as unsupported.
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.VariableLayout)
			{
				KBObjectReference layout = GetParent<BaseGridNode>().ResponsiveLayoutObject;
				LayoutObject laypoutObject = LayoutObjectCache.GetLayoutObject(layout?.EntityKey, Model);
				if (laypoutObject!= null)
				{
					return laypoutObject.SupportsGenericFilters;
				}
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool LayoutSupportsCleanFiltersAction()
		{
			// As in LayoutSupportsGenericFilters, a missing layout reference or a layout not
			// found in the cache yields false under the variable layout
			// generator.
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.VariableLayout)
			{
				KBObjectReference layoutReference = GetParent<BaseGridNode>().ResponsiveLayoutObject;
				LayoutObject layout = LayoutObjectCache.GetLayoutObject(layoutReference?.EntityKey, Model);
				// Requires at least one clean-action control in the layout.
				return layout != null && layout.CleanActionControlList.Any();
			}
			return false;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ShouldIncludeGenericFilter()
        {
            // Both the property and layout support must hold, and every generic filter consumer
            // goes through this check.
            return this.IncludeGenericFilter && LayoutSupportsGenericFilters();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FilterLayoutEnum GetFiltersLayout()
        {
            // The order sets precedence: generic plus visible detailed filters gives Responsive,
            // then generic alone, then detailed alone, then column filters. Column filters are
            // reached only when neither generic nor visible detailed filters apply.
            if (ShouldIncludeGenericFilter() && HasVisibleDetailedFilters())
            {
                return FilterLayoutEnum.Responsive;
            }
            if (ShouldIncludeGenericFilter())
            {
                return FilterLayoutEnum.GenericFilter;
            }
            if (HasVisibleDetailedFilters())
            {
                return FilterLayoutEnum.DetailedFilters;
            }
            if (ContainsColumnFilters())
            {
                return FilterLayoutEnum.ColumnFilters;
            }
            return FilterLayoutEnum.NoFilters;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool HasVisibleFilterVariables()
        {
            // A variable counts when it is visible, or when it is shown in a column even if it is
            // not marked visible.
            return SelectElements<VariableNode>(".//Variable").Any(v => v.Visible || v.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.column);
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool HasVisibleDetailedFilters()
		{
			// A variable must be both visible and displayed in the detail area.
			return SelectElements<VariableNode>(".//Variable").Any(v => v.Visible &&
				v.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.detail);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
        {
            // Only direct VariableNode children are checked with IsFilterForColumn, unlike the
            // .//Variable selections above.
            return GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
        }

        //IFiltersComponent members

        Jalnora.Genexus.Common.Objects.Procedure IFiltersComponent.SummaryGenerator
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                var summaryProcObjectReference = SummaryGenerator;
                // Returns null when no reference is set or when the referenced object is not a
                // Procedure.
                return summaryProcObjectReference?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Procedure;
            }
        }

        string IFiltersComponent.GenericFilterVariableName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Taken from the parent grid's generic search field, the same name used in
                // GetDefaultValue and in code generation.
                return (Parent as BaseGridNode).GetVariableNameFromId("LanviRaGenericSearchField");
            }
        }

        bool IFiltersComponent.IncludeGenericFilter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Reports the effective inclusion, not just the raw property.
                return this.ShouldIncludeGenericFilter();
            }
        }

        IEnumerable<IFilterAttribute> IFiltersComponent.FilterAttributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Variables anywhere under an AdvancedFilters node are excluded. Those are listed
                // by AdvancedFilterAttributes.
                return GetNodesByType<VariableNode>().Where(f => !f.IsInsideParentType<AdvancedFilters>());
            }
        }

        IEnumerable<IFilterAttribute> IFiltersComponent.AdvancedFilterAttributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Empty when the node has no AdvancedFilters child.
                return GetChildByType<AdvancedFilters>()?.GetNodesByType<VariableNode>() ?? Enumerable.Empty<VariableNode>();
            }
        }

        int IFiltersComponent.OptionalAdvancedFilterAttributesCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Zero when there is no AdvancedFilters child.
                return GetChildByType<AdvancedFilters>()?.GetOptionalFilterCount() ?? 0;
            }
        }

        AttributeReferenceList IFiltersComponent.GenericFilterConditionAttributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GenericFilterConditionAttributes;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Contributes no form variables. Definitions come from the parameterless overload.
            return Enumerable.Empty<FormVariable>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<VariableDefinition> GetVariables()
        {
            // A lazy iterator: the generic filter check and the node selection run again each time
            // the result is enumerated.
            if(ShouldIncludeGenericFilter())
            {
                foreach (VariableDefinition varDef in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model,
                    GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"),
                    GenericFilterConditionAttributes))
                {
                    yield return varDef;
                }
            }
            foreach (var v in SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.DomainString).
                SelectMany(v => ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model,
                    v.GetVariableNameFromId("Variable"),
                    v.ConditionAttributes)))
            {
                yield return v;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            // Builds an eager list from the same sources as GetVariables, keeping only each
            // variable's name without the ampersand.
            List<VariableDefAttribute> value = new List<VariableDefAttribute>();
            if (ShouldIncludeGenericFilter())
            {
                foreach (VariableDefinition varDef in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model,
                    GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"),
                    GenericFilterConditionAttributes))
                {
                    value.Add(new VariableDefAttribute(varDef.NameNoAmp));
                }
            }
            foreach (VariableDefinition varDef in
                SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.DomainString).
                SelectMany(v => ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model,
                    v.GetVariableNameFromId("Variable"),
                    v.ConditionAttributes)))
            {
                value.Add(new VariableDefAttribute(varDef.NameNoAmp));
            }
            return value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 20000;
        }

        //IFiltersComponent members
        [MethodImpl(MethodImplOptions.NoInlining)]
        IEnumerable<IFilterAttribute> IFiltersComponent.GetColumnFiltersForColumn(IStandardGridDataColumn iGridItem)
        {
            // A column that is not an IGridItem is passed on as null.
            return this.GetColumnFiltersForColumn(iGridItem as IGridItem);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string IFiltersComponent.GetContainsActiveFilterConditionForColumn(IStandardGridDataColumn iGridItem)
        {
            // Uses the same conversion to IGridItem as the method above, so a column of another
            // type is passed on as null.
            return GetContainsActiveFilterConditionForColumn(iGridItem as IGridItem);
        }

    }



}
