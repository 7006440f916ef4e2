/*
 * Holds a grid's filter variables and generic-filter settings. It renders them as web form markup,
 * both as a plain table and as a responsive panel layout. It also supplies the code fragments and
 * variable definitions that the filters need at generation time. Which properties are visible, and
 * what defaults they get, depends on the root WebFormNode's generator mode, the designer settings
 * and the parent grid's responsive layout object. Most members cast Parent to BaseGridNode and
 * RootElement to WebFormNode, so the node expects to sit under a grid inside a web form. The event
 * name, the generic search variable name and the layout object all come from that grid.
 */
#region

#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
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
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;
using LanviRa.Utils;
using LanviRa.Resources;

#endregion

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Declares the three panel control ids that this node later resolves with
    /// GetControlNameFromId. Each name pattern embeds the node's InternalName, for example
    /// FilterContainerTable_{InternalName}.
    /// </summary>
    [ControlDef("SearchButtonControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.UserVisible, "SearchButtonControl_{InternalName}", true)]
    [ControlDef("FilterContainerTable", ControlType_Enum.Panel, ControlVisibilityType_Enum.UserVisible, "FilterContainerTable_{InternalName}", true)]
    [ControlDef("MainFilterResponsiveTable", ControlType_Enum.Panel, ControlVisibilityType_Enum.UserVisible, "MainFilterResponsiveTable_{InternalName}", true)]
    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
    public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, 
        IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells, IVariablesGenerator, IVariablesDefinitionGenerator, 
        IDynamicVariablesGenerator, 
        IFiltersComponent
    {
        #region Public

        #region Properties

        /// <summary>
        /// Only Left or Top are offered. GetDefaultValue supplies the default from the designer
        /// settings' FilterDescriptionLayout.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition(Values = "{Left;Top}")]
        public string DescriptionsLayout
        {
            get { return GetPropertyValue<string>("DescriptionsLayout"); }
            set { SetPropertyValue("DescriptionsLayout", value); }
        }

        /// <summary>
        /// The default depends on the general FilterSummaryRender setting. With Text it is the
        /// designer settings' DefaultSummaryGenerator. Otherwise it is the
        /// SELDAZOGetTagCollectionForFilterValues procedure, or no value when that procedure is
        /// absent from the model.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
        public KBObjectReference SummaryGenerator
        {
            get { return GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
            set { SetPropertyValue("SummaryGenerator", value); }
        }

        /// <summary>
        /// The default text is taken from the designer settings' SummaryEmptyStateMessage.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string SummaryEmptyStateMessage
        {
            get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); }
            set { SetPropertyValue("SummaryEmptyStateMessage", value); }
        }

        /// <summary>
        /// Shown only when LayoutSupportsCleanFiltersAction holds. The default is read from the
        /// general settings. Setting it true is necessary but not enough:
        /// ShouldGenerateCleanFilterAction also checks the generator mode and the layout object.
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
        /// Shown only when the grid's layout supports generic filters. The value alone does not
        /// turn the generic filter on, because ShouldIncludeGenericFilter also requires layout
        /// support.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("")]
        [Category("Generic Filter")]
        public bool IncludeGenericFilter
        {
            get { return GetPropertyValue<bool>("IncludeGenericFilter"); }
            set { SetPropertyValue("IncludeGenericFilter", value); }
        }

        /// <summary>
        /// The attributes the generic search text is matched against. The default is built by
        /// GetConditionAttributesDefaultValue from the parent grid's visible string columns and
        /// variables.
        /// </summary>
        [NodePropertyDefinition(NotNull = false)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Generic Filter")]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [KBObjectReferenceSettings(typeof(Attribute), AllowNone = true, AllowMissingObject = false)]
        public AttributeReferenceList GenericFilterConditionAttributes
        {
            get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
            set { SetPropertyValue("GenericFilterConditionAttributes", value); }
        }

        /// <summary>
        /// The getter reads through ConditionType.GetConditionTypePropertyValue over the node's
        /// Attributes bag rather than GetPropertyValue. The default comes from ConditionsHelper,
        /// using the generic search field variable and the current
        /// GenericFilterConditionAttributes.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
        [Category("Generic Filter")]
        public ConditionType GenericFilterCondition
        {
            get
            {
                return (ConditionType)ConditionType.GetConditionTypePropertyValue(Attributes, "GenericFilterCondition");                
            }
            set { SetPropertyValue("GenericFilterCondition", value); }
        }

        /// <summary>
        /// Visible with the other generic-filter properties. When asked, GetDefaultValue returns
        /// the designer settings' GenericFilterInviteMessage.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [Category("Generic Filter")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver((string)null)]
        public string GenericFilterInviteMessage
        {
            get { return GetPropertyValue<string>("GenericFilterInviteMessage"); }
            set { SetPropertyValue("GenericFilterInviteMessage", value); }
        }

        /// <summary>
        /// Has no default resolver attribute, and GetDefaultValue has no case for it. Its default
        /// is the declared DefaultValue of true.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [Category("Generic Filter")]
        [DefaultValue(true)]
        public bool GenericFilterSaveState
        {
            get { return GetPropertyValue<bool>("GenericFilterSaveState"); }
            set { SetPropertyValue("GenericFilterSaveState", value); }
        }

        /// <summary>
        /// Visible only under the UsePanels generator. GetDefaultValue reports a default only when
        /// WebFormHelper returns a non-null value.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        #endregion

        #region methods

        /// <summary>
        /// Answers visibility for every property that carries a visible resolver. All four
        /// generic-filter detail properties follow ShouldIncludeGenericFilter, so they hide
        /// together whenever the flag is off or the layout lacks support.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.UsePanels;
                case "IncludeCleanFiltersAction":
                    return LayoutSupportsCleanFiltersAction();
                case "IncludeGenericFilter":
                    return LayoutSupportsGenericFilters();
                case "GenericFilterInviteMessage":
                case "GenericFilterCondition":
                case "GenericFilterSaveState":
                case "GenericFilterConditionAttributes":
                    return ShouldIncludeGenericFilter();
            }

            // Any property name without a case throws, naming the property and the node path, so a
            // resolver added to a property without a matching case fails loudly.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        /// <summary>
        /// Returns true with a value for each known property, even when that value is null. The
        /// only exception is ResponsiveSizes, which returns false when no default can be computed.
        /// Unknown names throw.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            switch (propertyName)
            {
                case "DescriptionsLayout":
                    value = settings.FilterDescriptionLayout;
                    return true;
                case "IncludeCleanFiltersAction":
                    value = SELDAZOGeneralSettings.Instance.GetPropertyValue<bool>("IncludeCleanFiltersAction");
                    return true;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    return value != null;
                case "GenericFilterConditionAttributes":
                    value = GetConditionAttributesDefaultValue();
                    return true;
                case "GenericFilterInviteMessage":
                    value = settings.GenericFilterInviteMessage;
                    return true;
                case "SummaryEmptyStateMessage":
                    value = settings.SummaryEmptyStateMessage;
                    return true;
                case "SummaryGenerator":
                    // The render mode is read from the model's general settings, while the
                    // Text-mode procedure comes from the designer settings.
                    if (SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(Model).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") == FilterSummaryRender_Enum.Text)
                    {
                        value = settings.DefaultSummaryGenerator;
                    }
                    else
                    {
                        // The tag procedure is looked up by name. If it is missing, value stays
                        // null, but the method still returns true, so the default is "no
                        // procedure".
                        Procedure tagsProcedure = Procedure.Get(Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
                        if (tagsProcedure != null)
                            value = new KBObjectReference(tagsProcedure);
                    }
                    return true;
                case "IncludeGenericFilter":
                    value = settings.IncludeGenericFilter;
                    return true;
                case "GenericFilterCondition":
                    // Uses the parent's generic search field variable and whatever list
                    // GenericFilterConditionAttributes currently holds, so the default condition
                    // follows that list.
                    value = ConditionsHelper.GetDefaultConditionForStringSearch(Model, (Parent as BaseDesignerNode).GetVariableNameFromId("LanviRaGenericSearchField"), GenericFilterConditionAttributes);
                    return true;
            }

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));

        }

        /// <summary>
        /// Hidden grid columns and columns whose attribute cannot be resolved in the model are
        /// rejected before the type check in the other overload.
        /// </summary>
        public static bool AddAttributeToGenericFilter(IGridAttributeNode gridAttributeNode, KBModel model)
        {
            if (!gridAttributeNode.Visible)
                return false;
            Attribute att = gridAttributeNode.Attribute.GetKBObject(model) as Attribute;
            if (att == null)
                return false;
            return AddAttributeToGenericFilter(att);
        }
        /// <summary>
        /// Formula attributes never qualify. Otherwise only character-like types do: CHARACTER,
        /// VARCHAR, LONGVARCHAR and GUID. A numeric or date attribute returns false.
        /// </summary>
        public static bool AddAttributeToGenericFilter(Attribute att)
        {
            if (att.GetPropertyValue<bool>("idATTISFORMULA"))
                return false;
            return att.Type == eDBType.CHARACTER || att.Type == eDBType.VARCHAR || att.Type == eDBType.LONGVARCHAR || att.Type == eDBType.GUID;
        }
        /// <summary>
        /// Returns an empty list when the parent is not a grid. Otherwise it collects qualifying
        /// grid attributes first, then qualifying attribute-based variables, and never adds an
        /// EntityKey twice.
        /// </summary>
        AttributeReferenceList GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList referenceList = new AttributeReferenceList();
            if(this.Parent is BaseGridNode)
            {
                BaseGridNode grid = this.Parent as BaseGridNode;
                foreach (IGridAttributeNode gridAtt in grid.GridAttributes.Where(att => AddAttributeToGenericFilter(att, grid.FormDesignerPart.Model)))
                {
                    // Skips an attribute already in the list, so two grid columns on the same
                    // attribute contribute one entry.
                    if (referenceList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                        referenceList.ReferencedAttributes.Add(gridAtt.Attribute);
                }
                // Only visible variables that load from an attribute are considered. The attribute
                // they are based on must itself pass the string-type test, and is deduplicated by
                // its ObjKey against entries already present.
                foreach (IGridVariableNode var in grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
                {
                    Attribute att = var.BasedOn.GetTypedObject(FormDesignerPart.Model) as Attribute;
                    if (att != null && AddAttributeToGenericFilter(att) && referenceList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
                        referenceList.ReferencedAttributes.Add(new KBObjectReference(att));
                }
            }
            return referenceList;
        }

        /// <summary>
        /// Row and cell layout is computed entirely by WebFormHelper from this node.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Builds nested sections: an outer section, a header section holding the title text block,
        /// then a section with the FilterContainerTable. That table has one row and one cell
        /// holding the filter attributes. The search button, when present, goes into a second cell
        /// or a second row.
        /// </summary>
        void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
        {
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
            sb.Append(WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));            
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            sb.Append(WebForm.BeginTable("", "FilterContainerTable"));
            sb.Append("<TR><TD>");
            WebFormHelper.GenerateAttributesInFormSection(this,ref sb, webFormPart, "Table_NoSkipFilters");

            // With the Right layout, the button gets a second cell in the same row. With any other
            // layout, the first row is closed and a new row is opened with one cell.
            if (ShouldGenerateSearchButton())
            {
                string searchButton = GenerateSearchButtonWebForm(eventName, settings);
                bool isLayoutRight = settings.SearchButtonLayout == "Right";

                if (isLayoutRight)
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

            // Closes whichever cell and row are open at this point: the attributes cell when there
            // is no button, otherwise the button cell.
            sb.Append("</TD></TR>");
            sb.Append(WebForm.EndTable());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            // The two EndSection calls close the container section and then the outer section
            // opened at the start, keeping the nesting balanced.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
        }

        /// <summary>
        /// With no image configured, the result is a plain button captioned with settings.Search.
        /// With an image, it is a clickable image whose alt property is added only when the tooltip
        /// is non-empty. eventName may be empty when the grid does not generate a search event.
        /// </summary>
        static string GenerateSearchButtonWebForm(string eventName, WebPanelDesignerSettings settings)
        {
            string ret;

            if (settings.SearchButtonImage == null)
            {
                ret = WebForm.Button("", settings.SearchButtonClass.ToString(), settings.Search, eventName);
            }
            else
            {
                Dictionary<string, object> imgProperties = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
                {
                    imgProperties.Add("alt", settings.SearchButtonTooltip);
                }
                ret = WebForm.Image("", settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), eventName, settings.SearchButtonTooltip, imgProperties);
            }
            return ret;
        }

        /// <summary>
        /// The search control is wired to the grid's GridSearch event only when the grid generates
        /// grid search. Otherwise an empty event name is passed.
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
        /// Wraps the hidden markup of each VariableNode child in a single section.
        /// </summary>
        internal string GetHiddenWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

            foreach (VariableNode node in Children.OfType<VariableNode>())
            {
                sb.Append(node.GetHiddenWebForm());
            }
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

            return sb.ToString();
        }

        /// <exclude/>
        /// <summary>
        /// Abstract web form
        /// </summary>
        /// <param name="webFormPart"></param>
        /// <returns>System.String.</returns>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // The responsive counterpart of GenerateFiltersWebForm. It has the same one-row layout
            // with an optional button cell or button row.
            var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            var webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
            StringBuilder sb = new StringBuilder();
            // The outer responsive table uses the SearchButtonResponsiveSizes from the designer
            // settings and is named after the MainFilterResponsiveTable control.
            sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, this.GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            string filterContainerName = this.GetControlNameFromId("FilterContainerTable");
            // Registers the filter container table's name in the root node's NonDeletableTables
            // before the attributes are generated into it.
            webFormNode.NonDeletableTables.Add(filterContainerName);
            // The node's own ResponsiveSizes sizes the attribute cells inside the container table.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(filterContainerName, ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(WebLayoutHelper.EndTableCell());
            // Uses the same placement rule as the table version: Right adds a cell to the current
            // row, and anything else ends the row and starts a new one.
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
            // Closes the row left open: the attributes row, or the button row when the button was
            // placed below.
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            return sb.ToString();
        }

        private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
        {
            // Unlike the table version, this always uses the grid's GridSearch event name, whether
            // or not grid search is generated.
            string searchEventName = (this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");
            string htmlsb;

            // The image branch passes the event through an eventGX property. It always sets the
            // title, and sets alt only when the tooltip is non-empty. The button branch passes the
            // event directly.
            if (settings.SearchButtonImage != null)
            {
                Dictionary<string, object> props = new Dictionary<string, object>();
                props.Add("eventGX", searchEventName);
                props.Add("title", settings.SearchButtonTooltip);
                if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
                {
                    props.Add("alt", settings.SearchButtonTooltip);
                }
                htmlsb = WebLayoutHelper.Image(GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), props);
            }
            else
            {
                htmlsb = WebLayoutHelper.Button(GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, searchEventName);
            }
            return htmlsb;
        }

        /// <exclude />
        /// <summary>
        /// Appends grid filter variables' start code
        /// </summary>
        /// <param name="sbStart"></param>
        internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
        {
            // Every variable matched by the ".//Variable" selection appends its initialization
            // code, in selection order.
            foreach (VariableNode var in this.SelectElements(".//Variable"))
            {
                var.AppendFilterInitializationCode(sbStart);
            }
        }

        /// <exclude />
        /// <summary>
        /// Returns true if the variable is a filter
        /// </summary>
        /// <param name="var"></param>
        /// <returns></returns>
        public bool ContainsFilter(VariableNode var)
        {
            // Membership is tested against the same ".//Variable" selection used by the
            // code-generation methods.
            return SelectElements(".//Variable").Contains<BaseDesignerNode>(var);
        }

        /// <exclude />
        /// <summary>
        /// Appends grid filter variables' start code after OnLoadState was called
        /// </summary>
        /// <param name="sbStart"></param>
        internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
        {
            // Evaluated once from the parent grid, before the loop. For each variable, its
            // multiple-filter start code is appended first, followed by its previous-value
            // assignment when required.
            bool shouldGeneratePreviousValueFilters = GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();

            foreach (VariableNode var in this.SelectElements(".//Variable"))
            {
                var.AppendMultipleFiltersStartCode(sbStart);

                if (shouldGeneratePreviousValueFilters)
                    var.AppendPreviousValueFilterAssignment(sbStart);
            }
        }

        internal void AppendGridRefreshEventInitializationCode(StringBuilder sb)
        {
            // The grid refresh code for filters consists only of the string-search domain updates.
            AppendStringSearchDomainUpdateCode(sb);
        }

        internal void AppendStringSearchDomainUpdateCode(StringBuilder sb)
        {
            // The generic filter's collection is initialized first, when it is included. Then one
            // collection is initialized for each String-typed filter variable. The name and
            // attribute pairs match those used by GetVariables and GetDynamicVariables.
            if (ShouldIncludeGenericFilter())
            {
                ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, this.Model, GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes);
            }

            foreach (VariableNode var in  this.SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.String))
            {
                ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, this.Model, var.GetVariableNameFromId("Variable"), var.ConditionAttributes);
            }
        }

        internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
        {
            // Wraps each column filter's active condition in parentheses and joins them with " or
            // ". Filters A and B give "(A) or (B)", and no filters give an empty string.
            return string.Join(" or ", GetColumnFiltersForColumn(item).Select(@var => "(" + @var.GetIsActiveFilterCondition() + ")"));
        }

        /// <exclude />
        /// <summary>
        /// Returns true if there are any filters that are in column filtering mode
        /// </summary>
        /// <returns></returns>
        internal bool ContainsColumnFilters()
        {
            // A filter counts as a column filter by its effective display location, not by its raw
            // setting.
            return GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
        }

        /// <exclude />
        /// <summary>
        /// Determines whether the Clean filters action needs to be generated
        /// </summary>
        /// <returns></returns>
        internal bool ShouldGenerateCleanFilterAction()
        {
            // Checks run in order. The table generator and a cleared IncludeCleanFiltersAction
            // both give false. Global layout support then gives true. Otherwise the answer depends
            // on the current filter layout. For example, with an OnlyGeneric layout and no global
            // support, the result is SupportsCleanFiltersActionOnlyGeneric.
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.UseTables)
            {
                return false;
            }

            if (!IncludeCleanFiltersAction)
            {
                return false;
            }

            // The layout object is fetched from the cache by the parent grid's responsive layout
            // object key.
            LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, Model);

            if (layoutObject.SupportsCleanFiltersActionGlobal)
            {
                return true;
            }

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
                case FilterLayoutEnum.OffSection:
                    return layoutObject.SupportsCleanFiltersActionOnlyOffSection;
            }

            // Reached only for a layout value that has no case above.
            return false;
        }

        /// <exclude />
        /// <summary>
        /// Determines whether the search button needs to be generated
        /// </summary>
        /// <returns></returns>
        public bool ShouldGenerateSearchButton()
        {
            // The button is left out only when HideSearchButton is set and the form also refreshes
            // automatically. With HideSearchButton set but no automatic refresh, the button is
            // still generated.
            var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            return !settings.HideSearchButton || !((FormDesignerPart.RootElement as WebFormNode).HasAutomaticRefresh());
        }

        /// <summary>
        /// Generic filters need the UsePanels generator and a layout object that supports them. A
        /// missing layout reference, or a null cache result, yields false.
        /// </summary>
        bool LayoutSupportsGenericFilters()
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.UsePanels)
            {
                return false;
            }

            var layObj = GetParent<BaseGridNode>().ResponsiveLayoutObject;

            LayoutObject obj = LayoutObjectCache.GetLayoutObject(layObj?.EntityKey, Model);

            if (obj == null)
                return false;

            return obj.SupportsGenericFilters;
        }

        public bool LayoutSupportsCleanFiltersAction()
        {
            // Requires the UsePanels generator and a layout object that lists at least one
            // clean-action control.
            return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.UsePanels &&
                   LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, Model).CleanActionControlList.Any();
        }

        internal bool ShouldIncludeGenericFilter()
        {
            // The effective generic-filter switch: the user's flag combined with layout support.
            // The interface and every generation path use this rather than the raw property.
            return IncludeGenericFilter && LayoutSupportsGenericFilters();
        }

        /// <exclude />
        /// <summary>
        /// Determines the filter layout type
        /// </summary>
        /// <returns></returns>
        public FilterLayoutEnum GetFiltersLayout()
        {
            // Priority order: Combined when there is a generic filter plus visible detail filters,
            // then OnlyGeneric, then OnlyDetailed, then OffSection when only column filters exist,
            // and otherwise None. With no generic filter, no visible detail filter and one column
            // filter, the result is OffSection.
            if (ShouldIncludeGenericFilter() && HasVisibleDetailedFilters())
            {
                return FilterLayoutEnum.Combined;
            }
            else if (ShouldIncludeGenericFilter())
            {
                return FilterLayoutEnum.OnlyGeneric;
            }
            else if (HasVisibleDetailedFilters())
            {
                return FilterLayoutEnum.OnlyDetailed;
            }
            else if (ContainsColumnFilters())
            {
                return FilterLayoutEnum.OffSection;
            }
            else
            {
                return FilterLayoutEnum.None;
            }
        }

        /// <exclude />
        /// <summary>
        /// Returns true if the filters node has any filter that is visible or displayed in a column
        /// </summary>
        /// <returns></returns>
        internal bool HasVisibleFilterVariables()
        {
            // A variable counts if it is visible, or if it is shown in a column even while not
            // visible.
            return SelectElements(".//Variable").Any(v => (v as VariableNode).Visible || (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
        }

        /// <exclude />
        /// <summary>
        /// Returns true if the filters node has any visible filter displayed in the detail section
        /// </summary>
        /// <returns></returns>
        internal bool HasVisibleDetailedFilters()
        {
            // A variable counts only if it is visible and also displayed in the detail section.
            return SelectElements(".//Variable").Any(v => (v as VariableNode).Visible && (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Detail);
        }

        IEnumerable<IFilterAttribute> IFiltersComponent.GetColumnFiltersForColumn(IStandardGridDataColumn iGridItem)
        {
            // Adapts the interface's column type by casting it to IGridItem before delegating.
            IGridItem item = iGridItem as IGridItem;
            return GetColumnFiltersForColumn(item);
        }

        string IFiltersComponent.GetContainsActiveFilterConditionForColumn(IStandardGridDataColumn iGridItem)
        {
            return GetContainsActiveFilterConditionForColumn(iGridItem as IGridItem);
        }

        internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
        {
            // Keeps the variable nodes that report themselves as filters for the given column.
            return GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
        }


        /// <exclude />
        /// <summary>
        /// Get summary procedure
        /// </summary>
        Procedure IFiltersComponent.SummaryGenerator
        {
            // Null when no procedure is referenced, or when the reference does not resolve to a
            // Procedure.
            get { return SummaryGenerator?.GetKBObject(Model) as Procedure; }
        }
        /// <exclude />
        /// <summary>
        /// Get summary variable name
        /// </summary>
        string IFiltersComponent.GenericFilterVariableName
        {
            // The same grid variable id used in GetDefaultValue, the code generators and
            // GetVariables.
            get { return (Parent as BaseGridNode).GetVariableNameFromId("LanviRaGenericSearchField"); }
        }
        /// <exclude />
        /// <summary>
        /// Returns true if there is a generic filter component
        /// </summary>
        bool IFiltersComponent.IncludeGenericFilter
        {
            // Exposes the effective value, so consumers see false whenever the layout lacks
            // generic-filter support.
            get { return ShouldIncludeGenericFilter(); }
        }

        IEnumerable<IFilterAttribute> IFiltersComponent.FilterAttributes
        {
            // Variables placed inside an AdvancedFilters node are excluded here and reported by
            // AdvancedFilterAttributes instead.
            get { return GetNodesByType<VariableNode>().Where(f => !f.IsInsideParentType<AdvancedFilters>()); }
        }

        IEnumerable<IFilterAttribute> IFiltersComponent.AdvancedFilterAttributes
        {
            // An empty sequence when there is no AdvancedFilters child.
            get { return GetChildByType<AdvancedFilters>()?.GetNodesByType<VariableNode>() ?? Enumerable.Empty<VariableNode>(); }
        }

        int IFiltersComponent.OptionalAdvancedFilterAttributesCount
        {
            // Zero when there is no AdvancedFilters child.
            get { return GetChildByType<AdvancedFilters>()?.GetOptionalFilterCount() ?? 0; }
        }

        AttributeReferenceList IFiltersComponent.GenericFilterConditionAttributes 
        {
            get { return GenericFilterConditionAttributes; }
        }

        public override int GetHelpPageId()
        {
            return 20000;
        }

        #endregion

        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// Returns a collection of variables to be generated, these might include temporary variables and any others that can be attached to the object being generated
        /// </summary>
        /// <param name="varPart">The part of the object code that should contain the generated varaibles.</param>
        /// <returns>Collection of variables</returns>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // This overload contributes nothing. The filter variables come from the parameterless
            // overload.
            return Enumerable.Empty<FormVariable>();
        }

        /// <summary>
        /// Returns a collection of variables to be generated, these might include temporary variables and any others that can be attached to the object being generated
        /// </summary>
        /// <returns>Collection of variables</returns>
        public IEnumerable<VariableDefinition> GetVariables()
        {
            // Yields lazily: the generic filter's domain variables first, when included, then
            // those of each String-typed filter variable, in selection order.
            if (ShouldIncludeGenericFilter())
            {
                foreach (VariableDefinition domain in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes))
                {
                    yield return domain;
                }
            }

            foreach (VariableNode node in SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.String))
            {
                foreach (VariableDefinition domain in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, node.GetVariableNameFromId("Variable"), node.ConditionAttributes))
                {
                    yield return domain;
                }
            }
        }

        /// <summary>
        /// Returns a collection of variables known at compile time
        /// </summary>
        /// <returns>Collection of dynamic variables</returns>
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            // Builds eagerly the same sequence as GetVariables, keeping only each variable's name
            // without the ampersand.
            List<VariableDefAttribute> returnSet = new List<VariableDefAttribute>();

            if (ShouldIncludeGenericFilter())
            {
                foreach (VariableDefinition domain in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, GetParent<BaseGridNode>().GetVariableNameFromId("LanviRaGenericSearchField"), this.GenericFilterConditionAttributes))
                {
                    returnSet.Add(new VariableDefAttribute(domain.NameNoAmp));
                }
            }

            foreach (VariableDefinition domain in SelectElements<VariableNode>(".//Variable").Where(v => v.Type == FilterType.String).SelectMany(v => ConditionsHelper.GetEnumeratedDomainStringSearchVariables(this.Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes)))
            {
                returnSet.Add(new VariableDefAttribute(domain.NameNoAmp));
            }

            return returnSet;
        }

        #endregion
    }
}
