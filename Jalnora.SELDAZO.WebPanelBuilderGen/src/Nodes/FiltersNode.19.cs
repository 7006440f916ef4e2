/*
 * Represents the filter section of a grid in the web panel designer, from its stored property
 * values down to the markup and event code generated for it. Property values are kept through
 * GetPropertyValue and SetPropertyValue. IsVisibleProperty and GetDefaultValue answer the
 * designer's visibility and default resolvers by property name. Markup comes in two forms: classic
 * table HTML from GetWebForm, and responsive layout markup from GetAbstractWebForm. Start and
 * refresh event code is appended into caller-supplied StringBuilders. The parent grid's layout
 * object and variable and event names are read by most members, and they decide whether the
 * generic filter, the clean-filters action and the search button appear.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Registers the node and declares three controls whose names are built from the node's
    /// internal name. GetAbstractWebForm passes these same ids ("MainFilterResponsiveTable",
    /// "FilterContainerTable", "SearchButtonControl") to GetControlNameFromId. Most members below
    /// reach a BaseGridNode, through Parent or GetParent, for its layout object, event names and
    /// variable names.
    /// </summary>
    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.VISIBLE_CAN_CHANGE, "MainFilterResponsiveTable_{InternalName}", true)]
    [ControlDef("FilterContainerTable", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.VISIBLE_CAN_CHANGE, "FilterContainerTable_{InternalName}", true)]
    [ControlDef("SearchButtonControl", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.VISIBLE_CAN_CHANGE, "SearchButtonControl_{InternalName}", true)]
    public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells, IVariablesGenerator, IVariablesDefinitionGenerator, IDynamicVariablesGenerator, IFiltersComponent
    {
        /// <summary>
        /// Accepts only the listed values, Left and Top. GetDefaultValue answers this name with the
        /// designer settings' FilterDescriptionLayout.
        /// </summary>
        [NodePropertyDefinition(Values = "{Left;Top}")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string DescriptionsLayout
        {
            get { return GetPropertyValue<string>("DescriptionsLayout"); }
            set { SetPropertyValue("DescriptionsLayout", value); }
        }

        /// <summary>
        /// Holds a reference that may be none, and that must point to a Procedure. The explicit
        /// IFiltersComponent.SummaryGenerator resolves it to the Procedure itself. GetDefaultValue
        /// picks its default from the general settings.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
        [BaseDesignerNodeDefaultValueResolver("")]
        public KBObjectReference SummaryGenerator
        {
            get { return GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
            set { SetPropertyValue("SummaryGenerator", value); }
        }

        /// <summary>
        /// GetDefaultValue answers this name with the designer settings' SummaryEmptyStateMessage.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string SummaryEmptyStateMessage
        {
            get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); }
            set { SetPropertyValue("SummaryEmptyStateMessage", value); }
        }

        /// <summary>
        /// Setting this to true is not enough on its own. ShouldGenerateCleanFilterAction also
        /// requires a non-AbstractLayout form and support from the grid's layout object.
        /// IsVisibleProperty shows this property only when LayoutSupportsCleanFiltersAction is
        /// true.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool IncludeCleanFiltersAction
        {
            get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
            set { SetPropertyValue("IncludeCleanFiltersAction", value); }
        }
        
        /// <summary>
        /// The stored flag alone does not turn the generic filter on: ShouldIncludeGenericFilter
        /// ANDs it with LayoutSupportsGenericFilters, and every generator in this class checks
        /// ShouldIncludeGenericFilter rather than this property.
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
        /// Lists the attributes that the generic search text is matched against. When unset,
        /// GetConditionAttributesDefaultValue fills it from the grid's visible columns and the
        /// variables loaded from attributes. It is visible only while ShouldIncludeGenericFilter
        /// holds.
        /// </summary>
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
        [NodePropertyDefinition(NotNull=false)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]    
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [Category("Generic Filter")]
        public AttributeReferenceList GenericFilterConditionAttributes
        {
            get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
            set { SetPropertyValue("GenericFilterConditionAttributes", value); }
        }

        /// <summary>
        /// The getter does not use GetPropertyValue and reads through
        /// ConditionType.GetConditionTypePropertyValue over the node's Attributes. The default
        /// resolver names GenericFilterConditionAttributes. In GetDefaultValue, the default is
        /// built from the grid's generic search variable and those attributes.
        /// </summary>
        [Category("Generic Filter")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        public ConditionType GenericFilterCondition
        {
            get { return ConditionType.GetConditionTypePropertyValue(this.Attributes, "GenericFilterCondition"); }
            set { SetPropertyValue("GenericFilterCondition", value); }
        }

        /// <summary>
        /// GetDefaultValue answers this name with the designer settings'
        /// GenericFilterInviteMessage.
        /// </summary>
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
        /// The default of true comes from the DefaultValue attribute. GetDefaultValue has no case
        /// for this name.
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

        /// <summary>
        /// Responsive sizes of filters panel
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            // GetAbstractWebForm passes this value as the sizes of the inner filter container
            // table. IsVisibleProperty shows it only for ResponsiveDesigner forms.
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Maps each property that has a visibility resolver to the check that governs it. Any name
        /// without a case here throws WebPanelDesignerException with the property name and node
        /// path. A new property marked with BaseDesignerNodeVisibleResolver therefore needs a case
        /// in this switch.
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
                    // The four generic filter settings are shown only when the generic filter is
                    // effectively on, that is, when both the flag is set and the layout supports
                    // it.
                    return ShouldIncludeGenericFilter();
                case "IncludeCleanFiltersAction":
                    return LayoutSupportsCleanFiltersAction();
                case "ResponsiveSizes":
                    // Responsive sizes apply only when the root form uses the ResponsiveDesigner
                    // generator.
                    return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveDesigner; 
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        /// <summary>
        /// Sets the out value and returns true for each handled property. ResponsiveSizes is the
        /// one case that can return false, which happens when the helper yields null. Unhandled
        /// names throw. The designer settings are fetched once before the switch and shared by most
        /// cases.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            switch (propertyName)
            {
                case "SummaryGenerator":
                    value = null;
                    // The FilterSummaryRender value is read from the model's general settings. For
                    // any value other than Default, the default becomes a reference to a procedure
                    // looked up by a fixed qualified name; if the model lacks that procedure, the
                    // value stays null. For Default, the designer settings'
                    // DefaultSummaryGenerator is used.
                    if (((PropertiesObject)SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(Model)).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != FilterSummaryRender_Enum.Default)
                    {
                        Procedure tagCollectionProcedure = Procedure.Get(Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
                        if (tagCollectionProcedure != null)
                        {
                            value = new KBObjectReference(tagCollectionProcedure);
                        }
                    }
                    else
                    {
                        value = settings.DefaultSummaryGenerator;
                    }
                    return true;
                case "SummaryEmptyStateMessage":
                    value = settings.SummaryEmptyStateMessage;
                    return true;
                case "GenericFilterCondition":
                    // The default condition is computed from whichever
                    // GenericFilterConditionAttributes are current when it is resolved. If those
                    // attributes change, the condition's default changes with them.
                    value = Common.Helpers.ConditionsHelper.GetDefaultConditionForStringSearch(Model, Parent.GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
                    return true;
                case "IncludeCleanFiltersAction":
                    // This default is read from SELDAZOGeneralSettings.Instance, not from the
                    // model-specific settings used for SummaryGenerator above.
                    value = ((PropertiesObject)SELDAZOGeneralSettings.Instance).GetPropertyValue<bool>("IncludeCleanFiltersAction");
                    return true;
                case "GenericFilterConditionAttributes":
                    value = GetConditionAttributesDefaultValue();
                    return true;
                case "DescriptionsLayout":
                    value = settings.FilterDescriptionLayout;
                    return true;
                case "GenericFilterInviteMessage":
                    value = settings.GenericFilterInviteMessage;
                    return true;
                case "ResponsiveSizes":
                    // The helper may return null. In that case this method returns false, so the
                    // caller gets no default for ResponsiveSizes.
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    return value != null;
                case "IncludeGenericFilter":
                    value = settings.IncludeGenericFilter;
                    return true;
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));

        }

        /// <summary>
        /// Hidden grid columns are never added. A visible column counts only if its reference
        /// resolves in the given model to an Attribute that passes the type and formula check
        /// below.
        /// </summary>
        public static bool AddAttributeToGenericFilter(IGridAttributeNode gridAttributeNode, KBModel model)
        {
            if (gridAttributeNode.Visible)
            {
                Jalnora.Genexus.Common.Objects.Attribute att = gridAttributeNode.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
                if (att != null && AddAttributeToGenericFilter(att))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true if an attribute can be added to the generic filter.
        /// An attribute cannot be added if it has a formula
        /// </summary>
        public static bool AddAttributeToGenericFilter(Jalnora.Genexus.Common.Objects.Attribute att)
        {
            // Formula attributes are rejected first, based on the "idATTISFORMULA" property. A
            // formula attribute of any type therefore returns false.
            if (att.GetPropertyValue<bool>("idATTISFORMULA"))
                return false;

            // Only character, varchar, long varchar and numeric attributes qualify. For example, a
            // non-formula date attribute returns false.
            return att.Type == eDBType.CHARACTER ||
                   att.Type == eDBType.VARCHAR ||
                   att.Type == eDBType.LONGVARCHAR ||
                   att.Type == eDBType.NUMERIC;
        }

        /// <summary>
        /// Builds a new list on each call. It stays empty when Parent is not a BaseGridNode. Grid
        /// columns are added first, then attribute-based variables, and duplicates are skipped, so
        /// each attribute appears once in first-seen order.
        /// </summary>
        private AttributeReferenceList GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList attributeReferenceList = new AttributeReferenceList();
            if (this.Parent is BaseGridNode)
            {
                BaseGridNode grid = (this.Parent as BaseGridNode);
               
                foreach (IGridAttributeNode att in grid.GridAttributes.Where(gridAtt => AddAttributeToGenericFilter(gridAtt, grid.FormDesignerPart.Model)))
                {
                    // An attribute already in the list under the same EntityKey is skipped. For
                    // example, two visible columns showing the same attribute produce a single
                    // entry.
                    if (attributeReferenceList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != att.Attribute.EntityKey))
                        attributeReferenceList.ReferencedAttributes.Add(att.Attribute);
                }

                // Only visible variables that load from an attribute are considered. A variable
                // whose BasedOn does not resolve to an Attribute gives null and is skipped.
                foreach (IGridVariableNode var in grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
                {
                    Jalnora.Genexus.Common.Objects.Attribute att = var.BasedOn.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    if (att != null && AddAttributeToGenericFilter(att))
                        if (attributeReferenceList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
                            attributeReferenceList.ReferencedAttributes.Add(new KBObjectReference(att));
                }
            }
            return attributeReferenceList;
        }

        #region IGetRowsCells Members
        /// <summary>
        /// Delegates the row and cell layout entirely to WebFormHelper, passing this node.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
        #endregion

        /// <summary>
        /// The checks run in order. An AbstractLayout form returns false, then a cleared property
        /// returns false, then global layout support returns true. Otherwise the answer depends on
        /// the current filters layout. For example, a GenericAndDetailed layout without global
        /// support returns the layout's SupportsCleanFiltersActionCombined.
        /// </summary>
        internal bool ShouldGenerateCleanFilterAction()
        {
            if ((((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout)
                return false;
            if (!IncludeCleanFiltersAction)
                return false;

            // The layout object comes from the parent grid's ResponsiveLayoutObject reference,
            // resolved through LayoutObjectCache.
            LayoutObject layoutObject = (LayoutObject)LayoutObjectCache.GetLayoutObject(((KBObjectReference)GetParent<BaseGridNode>().ResponsiveLayoutObject).EntityKey, Model);
            if (layoutObject.SupportsCleanFiltersActionGlobal)
                return true;

            switch (GetFiltersLayout())
            {
                case FilterLayoutEnum.NoSection:
                    return false;
                case FilterLayoutEnum.GenericAndDetailed:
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
        /// The button is omitted only when the settings hide it and the root form also has
        /// automatic refresh. For example, HideSearchButton true with no automatic refresh still
        /// yields true.
        /// </summary>
        public bool ShouldGenerateSearchButton()
        {
            return !((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().HideSearchButton
                || !(((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).HasAutomaticRefresh();
        }
        
        #region private methods
        /// <summary>
        /// Builds classic table markup: an outer section, a header section with the settings'
        /// Filters title, and a second section holding FilterContainerTable. Its first cell holds
        /// the filter attributes. Every branch leaves exactly one cell open for the final
        /// "&lt;/TD&gt;&lt;/TR&gt;" to close. With Right layout this gives
        /// &lt;TR&gt;&lt;TD&gt;filters&lt;/TD&gt;&lt;TD&gt;button&lt;/TD&gt;&lt;/TR&gt;, with
        /// another layout
        /// &lt;TR&gt;&lt;TD&gt;filters&lt;/TD&gt;&lt;/TR&gt;&lt;TR&gt;&lt;TD&gt;button&lt;/TD&gt;&lt;/TR&gt;,
        /// and with no button &lt;TR&gt;&lt;TD&gt;filters&lt;/TD&gt;&lt;/TR&gt;.
        /// </summary>
        private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
        {
            sb.Append(Common.Helpers.WebFormHelper.BeginSection());
            WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            sb.Append(Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
            sb.Append(WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
            sb.Append(Common.Helpers.WebFormHelper.EndSection());
            sb.Append(Common.Helpers.WebFormHelper.BeginSection());
            sb.Append(WebForm.BeginTable("", "FilterContainerTable"));
            sb.Append("<TR><TD>");

            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

            if (ShouldGenerateSearchButton())
            {
                string searchButton = GenerateSearchButtonWebForm(eventName, settings);
                // The comparison is exact and case-sensitive. Any other value, null included, puts
                // the button on its own row.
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
            sb.Append(Common.Helpers.WebFormHelper.EndSection());
            // These two EndSection calls close the container section and then the outer section
            // opened at the start, so the section calls balance.
            sb.Append(Common.Helpers.WebFormHelper.EndSection());
        }
                
        /// <summary>
        /// With no image configured, renders a text button captioned with the settings' Search
        /// text. Otherwise it renders an image that also carries the tooltip, and adds an "alt"
        /// entry only for a non-empty tooltip. The event name may be empty, as GetWebForm passes
        /// when grid search is not generated.
        /// </summary>
        private static string GenerateSearchButtonWebForm(string eventName, WebPanelDesignerSettings settings)
        {
            string retValue;
            if (settings.SearchButtonImage == null)
            {
                retValue = WebForm.Button("", settings.SearchButtonClass.ToString(), settings.Search, eventName);
            }
            else
            {
                Dictionary<string, object> buttonParameters = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
                {
                    buttonParameters.Add("alt", settings.SearchButtonTooltip);
                }
                retValue = WebForm.Image("", settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), eventName, settings.SearchButtonTooltip, buttonParameters);
            }
            return retValue;
        }

        /// <summary>
        /// Wires the button to the parent grid's GridSearch event only when the grid generates a
        /// grid search. Otherwise the markup is built with an empty event name.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            BaseGridNode grid = this.Parent as BaseGridNode;
            if (grid.ShouldGenerateGridSearch())
            {
                GenerateFiltersWebForm(grid.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
            }
            else
            {
                GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Wraps the hidden markup of VariableNode children in a single section and skips other
        /// child types. It iterates Children directly rather than the ".//Variable" selection used
        /// by the other members.
        /// </summary>
        internal string GetHiddenWebForm(WebFormPart webFormPart)
        {
            StringBuilder
                retValue = new StringBuilder();
            retValue.Append(Common.Helpers.WebFormHelper.BeginSection());
                
            foreach (var node in this.Children)
            {
                VariableNode vn = node as VariableNode;
                if (vn != null)
                {
                    retValue.Append(vn.GetHiddenWebForm());
                }
            }
            retValue.Append(Common.Helpers.WebFormHelper.EndSection());
            return retValue.ToString();
        }
        #endregion

        #region IWebFormGenerator Members

        /// <summary>
        /// Responsive counterpart of GenerateFiltersWebForm. An outer responsive table, sized by
        /// the settings' SearchButtonResponsiveSizes, holds a first cell with the inner filter
        /// container sized by this node's ResponsiveSizes. The search button follows in a second
        /// cell (Right) or in a new row. The final EndTableRow closes whichever row is still open.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            WebFormNode rootElement = ((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode;
            StringBuilder htmlBuilder = new StringBuilder();
            htmlBuilder.Append(WebLayoutHelper.BeginResponsiveTable(
                settings.SearchButtonResponsiveSizes, GetControlNameFromId("MainFilterResponsiveTable"),
                "FilterContainerTable"));
            htmlBuilder.Append(WebLayoutHelper.BeginTableRow());
            htmlBuilder.Append(WebLayoutHelper.BeginTableCell()); //FiltersTableCell
            string filterContainerTable = GetControlNameFromId("FilterContainerTable");
            // The inner container table's generated name is added to the root form's
            // NonDeletableTables before its markup is produced.
            rootElement.NonDeletableTables.Add(filterContainerTable);
            WebFormHelper.GenerateResponsiveAttributesInFormSection(
                filterContainerTable, this.ResponsiveSizes, this, ref htmlBuilder, webFormPart);
            htmlBuilder.Append(WebLayoutHelper.EndTableCell()); //FiltersTableCell
            if (ShouldGenerateSearchButton())
            {
                string searchButtonCode = GenerateSearchButtonAbstractForm(settings);
                if (settings.SearchButtonLayout == "Right")
                {
                    htmlBuilder.Append(WebLayoutHelper.BeginTableCell()); //SearchButtonCell
                    htmlBuilder.Append(searchButtonCode);
                    htmlBuilder.Append(WebLayoutHelper.EndTableCell());
                }
                else
                {
                    htmlBuilder.Append(WebLayoutHelper.EndTableRow());
                    htmlBuilder.Append(WebLayoutHelper.BeginTableRow()); //SearchButtonRow
                    htmlBuilder.Append(WebLayoutHelper.BeginTableCell());
                    htmlBuilder.Append(searchButtonCode);
                    htmlBuilder.Append(WebLayoutHelper.EndTableCell());
                }
            }
            htmlBuilder.Append(WebLayoutHelper.EndTableRow());
            htmlBuilder.Append(WebLayoutHelper.EndTable());
            return htmlBuilder.ToString();
        }

        /// <summary>
        /// Always binds the button to the parent grid's GridSearch event, unlike GetWebForm, which
        /// first checks ShouldGenerateGridSearch. In the image variant the event travels in the
        /// "eventGX" parameter. "title" is always set, even to an empty or null tooltip, while
        /// "alt" is set only for a non-empty tooltip.
        /// </summary>
        private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
        {
            string searchButton;
            string eventNmField = (this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");
            if (settings.SearchButtonImage == null)
            {
                searchButton = WebLayoutHelper.Button(
                    GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(),
                    settings.Search, eventNmField);
            }
            else
            {
                Dictionary<string, object> searchButtonParameters = new Dictionary<string, object>();
                searchButtonParameters.Add("eventGX", eventNmField);
                searchButtonParameters.Add("title", settings.SearchButtonTooltip);
                if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
                {
                    searchButtonParameters.Add("alt", settings.SearchButtonTooltip);
                }
                searchButton = WebLayoutHelper.Image(
                    GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(),
                    settings.SearchButtonImage.ToString(), searchButtonParameters);
            }

            return searchButton;
        }

        /// <summary>
        /// Appends each filter variable's initialization code to the Start event builder, in the
        /// order SelectElements returns them.
        /// </summary>
        internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
        {
            foreach (VariableNode var in SelectElements<VariableNode>(".//Variable"))
            {
                var.AppendFilterInitializationCode(sbStart);
            }
        }

        /// <summary>
        /// Selects the variables again on every call and reports whether the given node is among
        /// them.
        /// </summary>
        public bool ContainsFilter(VariableNode var)
        {
            return SelectElements<VariableNode>(".//Variable").Contains(var);
        }

        /// <summary>
        /// The generic filter's previous-value assignment comes first, and only when the generic
        /// filter is effective and the grid generates previous-value filters. Then, for each
        /// variable, its multiple-filters start code is appended, followed by its previous-value
        /// assignment when that feature is on.
        /// </summary>
        internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
        {
            BaseGridNode grid = GetParent<BaseGridNode>();
            bool shouldGeneratePreviousValueFilters = grid.ShouldGeneratePreviousValueFilters();
            if (this.ShouldIncludeGenericFilter() && shouldGeneratePreviousValueFilters)
            {
                grid.AppendPreviousValueGenericFilterAssignment(sbStart);
            }
            foreach (VariableNode var in SelectElements<VariableNode>(".//Variable"))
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
        /// Emits collection initialization for the generic search field first, then for each
        /// Domain-type filter variable. Each call uses that variable's name and condition
        /// attributes, the same pairs that GetVariables() and GetDynamicVariables() use for their
        /// definitions.
        /// </summary>
        internal void AppendStringSearchDomainUpdateCode(StringBuilder sb)
        {
            if (this.ShouldIncludeGenericFilter())
            {
                Common.Helpers.ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(
                 sb, this.Model, GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes);
            }
            foreach (var var in SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.Domain))
            {
                Common.Helpers.ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(
                    sb, this.Model, var.GetVariableNameFromId("Variable"), var.ConditionAttributes);
            }
        }

        /// <summary>
        /// Wraps each column filter's active condition in parentheses and joins them with " or ".
        /// For example, conditions A and B give "(A) or (B)", and a column with no filters gives an
        /// empty string.
        /// </summary>
        internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
        {
            var vars = GetColumnFiltersForColumn(item);
            return string.Join(" or ", vars.Select(var => "(" + var.GetIsActiveFilterCondition() + ")").ToArray());
        }

        /// <summary>
        /// True when any VariableNode child is shown in a grid column header, whether or not it is
        /// Visible.
        /// </summary>
        internal bool ContainsColumnFilters()
        {
            return this.GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.GridColumnHeader);
        }

        public Common.FilterLayoutEnum GetFiltersLayout()
        {
            if (ShouldIncludeGenericFilter())
            {
                if (HasVisibleDetailedFilters())
                {
                    return FilterLayoutEnum.GenericAndDetailed;
                }
                else
                    return FilterLayoutEnum.OnlyGeneric;
            }
            else if (HasVisibleDetailedFilters())
                return FilterLayoutEnum.OnlyDetailed;
            else if (ContainsColumnFilters())
                return FilterLayoutEnum.OnlyOffSection;
            return FilterLayoutEnum.NoSection;
        }

        #endregion



        /// <summary>
        /// A column-header filter counts here even when it is not Visible, whereas section filters
        /// must be Visible.
        /// </summary>
        internal bool HasVisibleFilterVariables()
        {
            return this.SelectElements<VariableNode>(".//Variable").Any(v => v.Visible || v.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.GridColumnHeader);
        }

        /// <summary>
        /// Requires both Visible and display in the filter section. Visible column-header filters
        /// do not count.
        /// </summary>
        internal bool HasVisibleDetailedFilters()
        {
            return this.SelectElements<VariableNode>(".//Variable").Any(v => v.Visible && v.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.FilterSection);
        }

        #region IVariablesGenerator Members

        /// <summary>
        /// Contributes no form variables. The definitions this node needs come from the
        /// parameterless GetVariables.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            return Enumerable.Empty<FormVariable>();
        }

        #endregion

        #region IVariablesDefinitionGenerator Members

        /// <summary>
        /// An iterator, so ShouldIncludeGenericFilter and the variable selection are evaluated only
        /// when the result is enumerated, not at the call itself.
        /// </summary>
        public IEnumerable<LanviRa.Utils.VariableDefinition> GetVariables()
        {
            if (ShouldIncludeGenericFilter())
            {
                foreach (var varDef in Common.Helpers.ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes))
                {
                    yield return varDef;
                }
            }
            foreach (var varDef in this.SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.Domain).SelectMany(v => Common.Helpers.ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
            {
                yield return varDef;
            }
        }
        #endregion

        #region IDynamicVariablesGenerator Members       
        /// <summary>
        ///  Dynamic variable containing entire string search values
        /// </summary>
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            // Built eagerly from the same sources as GetVariables(), keeping only each
            // definition's NameNoAmp. Names are not de-duplicated, so every definition the helper
            // returns adds one entry.
            List<VariableDefAttribute> dynamickVariable = new List<VariableDefAttribute>();
            if (ShouldIncludeGenericFilter())
            {
                foreach (var varDef in Common.Helpers.ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes))
                {
                    dynamickVariable.Add(new VariableDefAttribute(varDef.NameNoAmp));
                }
            }
            foreach (var varDef in this.SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.Domain)
                .SelectMany(
                    new Func<VariableNode, IEnumerable<VariableDefinition>>(this.GetVariableDefinitions))
            )
            {
                dynamickVariable.Add(new VariableDefAttribute(varDef.NameNoAmp));
            }

            return dynamickVariable;
        }

        /// <summary>
        /// Holds the same helper call as the inline lambda in GetVariables(), as a named method so
        /// it can be passed as a Func to SelectMany.
        /// </summary>
        private IEnumerable<VariableDefinition> GetVariableDefinitions(VariableNode v)
        {
            return
                Common.Helpers.ConditionsHelper.GetEnumeratedDomainStringSearchVariables(Model,
                    v.GetVariableNameFromId("Variable"), v.ConditionAttributes);
        }
        #endregion

        /// <summary>
        /// Returns the VariableNode children that report themselves as filters for the given
        /// column. The result is evaluated lazily.
        /// </summary>
        internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
        {
            return this.GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
        }

        /// <summary>
        /// For example, a stored flag of true on a form that is not ResponsiveDesigner yields
        /// false.
        /// </summary>
        internal bool ShouldIncludeGenericFilter()
        {
            return IncludeGenericFilter && LayoutSupportsGenericFilters();
        }

        /// <summary>
        /// Returns true if the form and its layout support the generic filter
        /// </summary>
        /// <returns></returns>
        private bool LayoutSupportsGenericFilters()
        {
            // Forms that do not use ResponsiveDesigner never support the generic filter. After
            // that, a missing layout reference is looked up with a null key, and a missing layout
            // object also gives false.
            if ((((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveDesigner)
                return false;

            KBObjectReference layoutReference = (KBObjectReference)GetParent<BaseGridNode>().ResponsiveLayoutObject;
            LayoutObject layoutObject = (LayoutObject)LayoutObjectCache.GetLayoutObject(layoutReference != null ? layoutReference.EntityKey : null, Model);

            if (layoutObject == null)
                return false;
            return layoutObject.SupportsGenericFilters;
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so the layout object is looked up only for
        /// ResponsiveDesigner forms. It then requires at least one entry in the layout's
        /// CleanActionControlList.
        /// </summary>
        public bool LayoutSupportsCleanFiltersAction()
        {
            return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveDesigner 
                   && ((LayoutObject)LayoutObjectCache.GetLayoutObject(((KBObjectReference)GetParent<BaseGridNode>().ResponsiveLayoutObject).EntityKey, Model)).CleanActionControlList.Any(); 
        }

        #region IFiltersComponent Members
        Procedure IFiltersComponent.SummaryGenerator
        {
            // Gives null when no reference is set, or when the referenced object does not resolve
            // to a Procedure in this model.
            get { return this.SummaryGenerator == null ? (Procedure)null : this.SummaryGenerator.GetKBObject(this.Model) as Procedure; }
        }

        string IFiltersComponent.GenericFilterVariableName
        {
            // Uses the same variable id as the generic filter code and variable definitions above.
            get { return (this.Parent as BaseGridNode).GetVariableNameFromId("LanviRaGenericSearchField"); }
        }

        bool IFiltersComponent.IncludeGenericFilter
        {
            // Exposes the effective state, which also requires layout support, rather than the
            // stored IncludeGenericFilter flag.
            get { return ShouldIncludeGenericFilter(); }
        }

        IEnumerable<IFilterAttribute> IFiltersComponent.FilterAttributes
        {
            // Every nested VariableNode except those inside an AdvancedFilters node. Those are
            // exposed separately through AdvancedFilterAttributes.
            get { return this.GetNodesByType<VariableNode>().Where(f => !f.IsInsideParentType<AdvancedFilters>()); }
        }

        IEnumerable<IFilterAttribute> IFiltersComponent.AdvancedFilterAttributes
        {
            // Yields an empty sequence when there is no AdvancedFilters child.
            get { return this.GetChildByType<AdvancedFilters>()?.GetNodesByType<VariableNode>() ?? Enumerable.Empty<VariableNode>(); }
        }

        int IFiltersComponent.OptionalAdvancedFilterAttributesCount
        {
            // Gives 0 when there is no AdvancedFilters child.
            get { return this.GetChildByType<AdvancedFilters>()?.GetOptionalFilterCount() ?? 0; }
        }

        AttributeReferenceList IFiltersComponent.GenericFilterConditionAttributes
        {
            get { return this.GenericFilterConditionAttributes; }
        }
        #endregion

        public override int GetHelpPageId()
        {
            return 20000;
        }
        #region IFiltersComponent Members

        IEnumerable<IFilterAttribute> IFiltersComponent.GetColumnFiltersForColumn(IStandardGridDataColumn iGridItem)
        {
            // Converts the interface column type with an "as" cast to IGridItem and delegates to
            // the internal overload.
            return this.GetColumnFiltersForColumn(iGridItem as IGridItem);
        }

        string IFiltersComponent.GetContainsActiveFilterConditionForColumn(IStandardGridDataColumn iGridItem)
        {
            return this.GetContainsActiveFilterConditionForColumn(iGridItem as IGridItem);
        }

        #endregion
    }
}
