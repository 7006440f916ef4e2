/*
 * Models the filter area of a grid in a web panel designer. It exposes the filter properties,
 * decides which of them the property grid shows and what their defaults are, and emits markup for
 * the filter section. Visibility and generation share one chain of checks:
 * LayoutSupportsGenericFilters and LayoutSupportsCleanFiltersAction look up the parent grid's
 * responsive layout object through LayoutObjectCache, and ShouldIncludeGenericFilter,
 * GetFiltersLayout and ShouldGenerateCleanFilterAction build on those two. GetWebForm produces the
 * classic table markup and GetAbstractWebForm the responsive layout, and both put the search
 * button either beside or below the filter attributes. Start-event code is delegated to an
 * AdvancedFilters child and to the Variable nodes under this node.
 */
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Commands;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities.GridHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Types.Help;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The three control definitions register table controls whose names are built from the node's
    /// InternalName. GetAbstractWebForm and GenerateSearchButtonAbstractForm resolve those names
    /// through GetControlNameFromId with the ids "MainFilterResponsiveTable",
    /// "FilterContainerTable" and "SearchButtonControl".
    /// </summary>
    [NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [ControlDefAttribute("MainFilterResponsiveTable", ControlType_Enum.TableControl, ControlVisibilityType_Enum.VisibleByDefault, "MainFilterResponsiveTable_{InternalName}", true)]
    [ControlDef("SearchButtonControl", ControlType_Enum.TableControl, ControlVisibilityType_Enum.VisibleByDefault, "SearchButtonControl_{InternalName}", true)]    
    [ControlDefAttribute("FilterContainerTable", ControlType_Enum.TableControl, ControlVisibilityType_Enum.VisibleByDefault, "FilterContainerTable_{InternalName}", true)]
    public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        #region Properties

        /// <summary>
        /// Allowed values are Left and Top. When no value is set, GetDefaultValue takes the default
        /// from the designer settings' FilterDescriptionLayout.
        /// </summary>
        [NodePropertyDefinition(Values = "{Left;Top}")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string DescriptionsLayout
        {
            get { return GetPropertyValue<string>(nameof(DescriptionsLayout)); }
            set { SetPropertyValue(nameof(DescriptionsLayout), value); }
        }

        /// <summary>
        /// Only procedures are accepted, and None is allowed. GetDefaultValue picks the default
        /// from the general FilterSummaryRender setting.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
        public KBObjectReference SummaryGenerator
        {
            get { return GetPropertyValue<KBObjectReference>(nameof(SummaryGenerator)); }
            set { SetPropertyValue(nameof(SummaryGenerator), value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string SummaryEmptyStateMessage
        {
            get { return GetPropertyValue<string>(nameof(SummaryEmptyStateMessage)); }
            set { SetPropertyValue(nameof(SummaryEmptyStateMessage), value); }
        }

        /// <summary>
        /// The visible resolver routes through IsVisibleProperty, which shows this flag only when
        /// the layout declares clean-action controls. The flag alone does not produce the action;
        /// ShouldGenerateCleanFilterAction also checks the generator and the layout.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool IncludeCleanFiltersAction
        {
            get { return GetPropertyValue<bool>(nameof(IncludeCleanFiltersAction)); }
            set { SetPropertyValue(nameof(IncludeCleanFiltersAction), value); }
        }

        [NodePropertyDefinition]
        [Category("Generic Filter")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool IncludeGenericFilter
        {
            get { return GetPropertyValue<bool>(nameof(IncludeGenericFilter)); }
            set { SetPropertyValue(nameof(IncludeGenericFilter), value); }
        }

        /// <summary>
        /// Shown only while the generic filter applies, as decided by ShouldIncludeGenericFilter in
        /// IsVisibleProperty. When unset, the default is built by
        /// GetConditionAttributesDefaultValue from the parent grid's visible character attributes.
        /// </summary>
        [BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition(NotNull = false)]
        [Category("Generic Filter")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
        public AttributeReferenceList GenericFilterConditionAttributes
        {
            get { return GetPropertyValue<AttributeReferenceList>(nameof(GenericFilterConditionAttributes)); }
            set { SetPropertyValue(nameof(GenericFilterConditionAttributes), value); }
        }

        /// <summary>
        /// The default condition is computed from the current GenericFilterConditionAttributes
        /// value, so it follows whichever attributes are selected there.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Generic Filter")]
        [BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
        [BaseDesignerNodeDefaultValueResolver(nameof(GenericFilterConditionAttributes))]
        public ConditionType GenericFilterCondition
        {
            get { return GetPropertyValue<ConditionType>(nameof(GenericFilterCondition)); }
            set { SetPropertyValue(nameof(GenericFilterCondition), value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
        [Category("Generic Filter")]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public string GenericFilterInviteMessage
        {
            get { return GetPropertyValue<string>(nameof(GenericFilterInviteMessage)); }
            set { SetPropertyValue(nameof(GenericFilterInviteMessage), value); }
        }

        /// <summary>
        /// This is the only property here that uses a plain DefaultValue attribute instead of a
        /// default resolver, which is why GetDefaultValue has no case for it.
        /// </summary>
        [BaseDesignerNodeVisibleResolver(nameof(IncludeGenericFilter))]
        [NodePropertyDefinition]
        [Category("Generic Filter")]
        [DefaultValue(true)]
        public bool GenericFilterSaveState
        {
            get { return GetPropertyValue<bool>(nameof(GenericFilterSaveState)); }
            set { SetPropertyValue(nameof(GenericFilterSaveState), value); }
        }

        #endregion

        /// <summary>
        /// Visible only for the ThemeClassic generator. GetDefaultValue reports a default only when
        /// WebFormHelper returns one.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>(nameof(ResponsiveSizes)); }
            set { SetPropertyValue(nameof(ResponsiveSizes), value); }
        }


        /// <summary>
        /// determines if the property will be visible based on layout configurations
        /// </summary>
        /// <param name="propertyName">property name</param>
        /// <param name="propertyBag">property bag</param>
        /// <returns>true if the property can be visible or false if not</returns>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property in this class that carries a visible resolver attribute needs a case
            // here. A property without one reaches the default branch and throws
            // WebPanelDesignerException with the property name and node path.
            switch (propertyName)
            {
                case nameof(IncludeCleanFiltersAction):
                    return LayoutSupportsCleanFiltersAction();

                case nameof(ResponsiveSizes):
                    // Assumes the form's root element is a WebFormNode. If the cast yields null,
                    // reading WebFormGenerator throws.
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ThemeClassic;

                case nameof(IncludeGenericFilter):
                    return LayoutSupportsGenericFilters();

                case nameof(GenericFilterCondition):
                case nameof(GenericFilterConditionAttributes):
                case nameof(GenericFilterInviteMessage):
                case nameof(GenericFilterSaveState):
                    // The four generic-filter settings share one rule: they are shown only when
                    // the user enabled the generic filter and the layout supports it.
                    return ShouldIncludeGenericFilter();

                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }



        /// <summary>
        /// Gets default values for certain properties. Placeholders from Webpanel Designer Settings are replaced with our values.
        /// </summary>        
        /// <param name="propertyName">Property name.</param>
        /// <param name="properties">The property bag.</param>
        /// <param name="value">The default value.</param>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {

            // Designer settings are read once per call and supply most of the defaults below.
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

            // Each case sets the out value and returns true, except ResponsiveSizes, which returns
            // false when no default exists. A property name with no case throws instead of
            // returning false.
            switch (propertyName)
            {
                case nameof(SummaryGenerator):
                    // When the general FilterSummaryRender setting is DontShow, the default comes
                    // from the designer settings. Otherwise the default is a reference to the
                    // procedure looked up by qualified name in the model, or null when the model
                    // lacks it.
                    if (Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(this.Model).GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") == FilterSummaryRender_Enum.DontShow)
                    {
                        value = settings.DefaultSummaryGenerator;
                    }
                    else
                    {
                        Procedure seldazoGetTagCollectionForFilterValues = Procedure.Get(this.Model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
                        if (seldazoGetTagCollectionForFilterValues != null)
                        {
                            value = new KBObjectReference(seldazoGetTagCollectionForFilterValues);
                        }
                        else
                        {
                            value = null;
                        }
                    }
                    return true;

                case nameof(SummaryEmptyStateMessage):
                    value = settings.SummaryEmptyStateMessage;
                    return true;

                case nameof(DescriptionsLayout):
                    value = settings.FilterDescriptionLayout;
                    return true;

                case nameof(IncludeCleanFiltersAction):
                    // This default comes from the shared SELDAZOGeneralSettings instance, not from
                    // the model-specific lookup used for SummaryGenerator.
                    value = Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Instance.GetPropertyValue<bool>("IncludeCleanFiltersAction");
                    return true;

                case nameof(IncludeGenericFilter):
                    value = settings.IncludeGenericFilter;
                    return true;

                case nameof(GenericFilterConditionAttributes):
                    value = GetConditionAttributesDefaultValue();
                    return true;

                case nameof(GenericFilterCondition):
                    // The search field name is the parent's variable name for the id
                    // "LanviRaGenericSearchField". Reading GenericFilterConditionAttributes goes
                    // through the property getter, so its own default resolution applies first.
                    value = Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetDefaultConditionForStringSearch(this.Model, this.Parent.GetVariableNameFromId("LanviRaGenericSearchField"),
                        GenericFilterConditionAttributes);
                    return true;

                case nameof(GenericFilterInviteMessage):
                    value = settings.GenericFilterInviteMessage;
                    return true;

                case nameof(ResponsiveSizes):
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    // Returns false so the caller knows no default exists, while still leaving
                    // value as null.
                    return value != null;

                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Gets the default value for the ConditionAttributes property. It contains the visible character attributes of the grid that are not formulas
        /// </summary>
        /// <returns>AttributeReferenceList with the default condition attributes</returns>


        private AttributeReferenceList GetConditionAttributesDefaultValue()
        {
            // Both branches assign a fresh list, so callers never get null. A parent that is not a
            // grid produces an empty list.
            AttributeReferenceList attTypeList;

            // look for visible attributes with a character type that are not formulas, first among the grid attributes
            // and then among the grid variables loaded from attributes
            BaseGridNode grid = this.Parent as BaseGridNode;

            if (grid != null)
            {
                attTypeList = new AttributeReferenceList();

                // Only grid attributes with Visible set are considered. The KB object is resolved
                // against the designer part's model, and the as-cast leaves att null for anything
                // that is not an Attribute.
                IEnumerator<IGridAttributeNode> enumerator = grid.GridAttributes.Where(att => att.Visible).GetEnumerator();
                while (enumerator.MoveNext())
                {
                    IGridAttributeNode gridAtt = enumerator.Current;
                    Jalnora.Architecture.Common.Objects.KBObject att = gridAtt.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    // Duplicate check: the All call is true only when no collected reference has
                    // this EntityKey, so its negation skips an attribute already in the list.
                    if (!attTypeList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                    {
                        continue;
                    }
                    
                    // Formula attributes are excluded through the idATTISFORMULA property. Only
                    // the four character database types CHARACTER, VARCHAR, LONGVARCHAR and NCHAR
                    // are kept, so numeric or date attributes never become default search targets.
                    if (att != null && !att.GetPropertyValue<bool>("idATTISFORMULA"))
                    {
                        if ((att as Jalnora.Genexus.Common.Objects.Attribute).Type == Jalnora.Genexus.Common.eDBType.CHARACTER ||
                            (att as Jalnora.Genexus.Common.Objects.Attribute).Type == Jalnora.Genexus.Common.eDBType.VARCHAR ||
                            (att as Jalnora.Genexus.Common.Objects.Attribute).Type == Jalnora.Genexus.Common.eDBType.LONGVARCHAR ||
                            (att as Jalnora.Genexus.Common.Objects.Attribute).Type == Jalnora.Genexus.Common.eDBType.NCHAR)
                        {
                            attTypeList.ReferencedAttributes.Add(gridAtt.Attribute);
                        }
                    }
                }

                // Second pass: visible grid variables whose value is loaded from an attribute
                // contribute the attribute they are based on, under the same formula and type
                // rules.
                IEnumerator<IGridVariableNode> enumeratorVars = grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible).GetEnumerator();
                while (enumeratorVars.MoveNext())
                {
                    IGridVariableNode gridAtt = enumeratorVars.Current;
                    Jalnora.Architecture.Common.Objects.KBObject att = gridAtt.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    // Deduplicates against attributes added in either pass by comparing
                    // BasedOn.ObjKey with the stored EntityKey. For example, a visible VARCHAR
                    // attribute that appears both as a grid column and as the base of a loaded
                    // variable ends up in the list once.
                    if (!attTypeList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.BasedOn.ObjKey))
                    {
                        continue;
                    }
                    if (att != null && !att.GetPropertyValue<bool>("idATTISFORMULA"))
                    {
                        if ((att as Jalnora.Genexus.Common.Objects.Attribute).Type == Jalnora.Genexus.Common.eDBType.CHARACTER ||
                            (att as Jalnora.Genexus.Common.Objects.Attribute).Type == Jalnora.Genexus.Common.eDBType.VARCHAR ||
                            (att as Jalnora.Genexus.Common.Objects.Attribute).Type == Jalnora.Genexus.Common.eDBType.LONGVARCHAR ||
                            (att as Jalnora.Genexus.Common.Objects.Attribute).Type == Jalnora.Genexus.Common.eDBType.NCHAR)
                        {
                            // Unlike the first pass, which stores the grid's own reference, this
                            // adds a new reference built from the resolved attribute object.
                            attTypeList.ReferencedAttributes.Add(new KBObjectReference(att));
                        }
                    }
                }                                
               
            }
            else
            {
                attTypeList = new AttributeReferenceList();
            }

            return attTypeList;
        }


        #region IGetRowsCells Members

        public string[][] GetRowsCells()
        {
            // Row and cell layout is computed entirely by WebFormHelper from this node.
            return WebFormHelper.GetRowsCells(this);
        }

        #endregion

        #region IWebFormGenerator Members

        /// <summary>
        /// The resulting structure is a header section with the filter title text block, then a
        /// section holding FilterContainerTable. That table's first cell contains the filter
        /// attributes, and the search button is added when ShouldGenerateSearchButton allows it.
        /// </summary>
        private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
        {
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "FilterContainerTable"));
            // This cell is left open on purpose. Both button branches and the closing append below
            // rely on a TD being open.
            sb.Append("<TR><TD>");

            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");
            
            if (ShouldGenerateSearchButton())
            {
                string button = GenerateSearchButtonWebForm(eventName, settings);

                // With the "Right" layout the button gets a sibling cell in the same row. Any
                // other value closes the row and puts the button in a new row below the
                // attributes. Either way the final "</TD></TR>" closes the last open cell.
                if (settings.SearchButtonLayout == "Right")
                {
                    sb.Append("</TD><TD class=\"SearchButtonCell\">");
                    sb.Append(button);
                }
                else
                {
                    sb.Append("</TD></TR>");
                    sb.Append("<TR><TD class=\"SearchButtonCell\">");
                    sb.Append(button);
                }
            }

            sb.Append("</TD></TR>");
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            // Two section closes match the two BeginSection calls that are still open at this
            // point: the outer one and the one wrapping the table. The header section was already
            // closed.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
        }

        /// <summary>
        /// Parameters are typed as object and cast back to WebPanelDesignerSettings and string on
        /// each use, so callers must pass those exact types.
        /// </summary>
        private static string GenerateSearchButtonWebForm(object eventName, object settings)
        {
            string button;
            Dictionary<string, object> parameters;

            // Without a configured image, the button is a text button showing the settings' Search
            // caption.
            if ((settings as WebPanelDesignerSettings).SearchButtonImage == null)
            {
                button = Jalnora.Genexus.Common.Helpers.WebForm.Button(string.Empty,
                    ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(),
                    ((WebPanelDesignerSettings)settings).Search, (string)eventName);
            }
            else
            {
                // For an image button, the alt parameter is added only when a tooltip is set,
                // while the tooltip itself is still passed as a separate argument.
                parameters = new Dictionary<string, object>();

                if (!string.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
                {
                    parameters.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
                }

                button = Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Empty,
                    ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(),
                    ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(),
                    (string)eventName,
                    (string)((WebPanelDesignerSettings)settings).SearchButtonTooltip,
                    parameters);
            }

            return button;

        }

        /// <summary>
        /// Get web form of this element
        /// </summary>
        /// <param name="webFormPart">Web form in current context</param>
        public string GetWebForm(WebFormPart webFormPart)
        {
            // The parent grid decides the event. When it is a grid that generates grid search, the
            // button fires its "GridSearch" event; otherwise the event name is empty.
            StringBuilder sb = new StringBuilder();
            BaseGridNode grid = this.Parent as BaseGridNode;
            if (grid == null || !grid.ShouldGenerateGridSearch())
            {
                GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
            }
            else
            {
                GenerateFiltersWebForm(grid.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Get hidden web form containing controls defining attribute values
        /// to be sent data from client to server.
        /// </summary>
        /// <param name="webFormPart">Web form in current context</param>
        internal string GetHiddenWebForm(WebFormPart webFormPart)
        {
            // Only direct children that are VariableNode instances contribute hidden controls, and
            // other child types are skipped. Unlike the start-event methods, nested Variable
            // elements are not searched.
            StringBuilder sb = new StringBuilder();
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

            IEnumerator<BaseDesignerNode> enumerator = this.Children.GetEnumerator();
            while (enumerator.MoveNext())
            {
                VariableNode var = enumerator.Current as VariableNode;
                if (var != null)
                {
                    sb.Append(var.GetHiddenWebForm());
                }
            }

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            return sb.ToString();
        }




        #endregion

        #region Private Methods

        /// <summary>
        /// Responsive counterpart of GetWebForm. It opens a responsive table sized by the
        /// search-button responsive sizes and places the attributes in its first cell.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;
            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, this.GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            string filterContainerTable = this.GetControlNameFromId("FilterContainerTable");
            // The container table's control name is recorded in the web form's NonDeletableTables
            // before the attributes are generated into that table.
            webForm.NonDeletableTables.Add(filterContainerTable);
            WebFormHelper.GenerateResponsiveAttributesInFormSection(filterContainerTable, ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(WebLayoutHelper.EndTableCell());
            // Row and cell handling mirrors the classic form: with the "Right" layout the button
            // cell follows the attribute cell in the same row. Otherwise the row is closed and a
            // new row holds the button, and the closing EndTableRow finishes whichever row is
            // open.
            if (ShouldGenerateSearchButton())
            {
                string button = GenerateSearchButtonAbstractForm(settings);
                if (settings.SearchButtonLayout == "Right")
                {
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(button);
                    sb.Append(WebLayoutHelper.EndTableCell());
                }
                else
                {
                    sb.Append(WebLayoutHelper.EndTableRow());
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(button);
                    sb.Append(WebLayoutHelper.EndTableCell());
                }
            }
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            return sb.ToString();
        }

        /// <summary>
        /// The event name is taken from the parent grid's "GridSearch" event without the fallback
        /// GetWebForm has, so the parent is expected to be a BaseGridNode.
        /// </summary>
        private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
        {
            string button, eventName;
            Dictionary<string, object> parameters;

            eventName = (this.Parent as BaseGridNode).GetEventNameFromId("GridSearch");

            if (settings.SearchButtonImage == null)
            {
                button = WebLayoutHelper.Button(this.GetControlNameFromId("SearchButtonControl"),
                    settings.SearchButtonClass.ToString(),
                    settings.Search,
                    eventName);
            }
            else
            {
                // The image variant carries the event under "eventGX" and always sets title, even
                // when the tooltip is null or empty. The alt parameter is added only when a
                // tooltip is present.
                parameters = new Dictionary<string, object>();
                parameters.Add("eventGX", (object)eventName);
                parameters.Add("title", settings.SearchButtonTooltip);
                if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
                    parameters.Add("alt", settings.SearchButtonTooltip);

                button = WebLayoutHelper.Image(this.GetControlNameFromId("SearchButtonControl"),
                                    settings.SearchButtonClass.ToString(),
                                    settings.SearchButtonImage.ToString(),
                                    parameters);
            }

            return button;
        }

        /// <summary>
        /// Appends startup events commands, specifically the initialization of filter variables, 
        /// </summary>
        /// <param name="sbStart">Start events</param>
        internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
        {

            // Advanced filter initialization is appended before the per-variable initialization,
            // so code produced by the AdvancedFilters child comes first in the start event.
            AdvancedFilters advancedFilters = base.GetChildByType<AdvancedFilters>();

            if (advancedFilters != null)
            {
                advancedFilters.AppendBeforeFilterValueChangeInitializationCode(sbStart);
            }

            // The ".//Variable" query reaches nested Variable elements, not only direct children,
            // and each match is cast straight to VariableNode.
            IEnumerator<BaseDesignerNode> enumerator = this.SelectElements(".//Variable").GetEnumerator();
            while (enumerator.MoveNext())
            {
                ((VariableNode)enumerator.Current).AppendFilterInitializationCode(sbStart);
            }
        }

        /// <summary>
        /// Appends into the same start-event builder as
        /// AppendStartEventBeforeLoadStateFilterInitializationCode. Advanced filters again come
        /// first, followed by each variable's multiple-filter start code.
        /// </summary>
        internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
        {
            AdvancedFilters advancedFilters = base.GetChildByType<AdvancedFilters>();

            if (advancedFilters != null)
            {
                advancedFilters.AppendAfterFilterValueChangeInitializationCode(sbStart);
            }

            // Read once before the loop. When the parent grid generates previous-value filters,
            // each variable also appends its previous-value assignment right after its own start
            // code.
            bool previousValueLoad = this.GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();

            IEnumerator<BaseDesignerNode> enumerator = this.SelectElements(".//Variable").GetEnumerator();
            while (enumerator.MoveNext())
            {
                VariableNode variableNode = (VariableNode)enumerator.Current;
                variableNode.AppendMultipleFiltersStartCode(sbStart);
                
                if (previousValueLoad)
                {
                    variableNode.AppendPreviousValueFilterAssignment(sbStart);
                }                
            }
        }
        internal string GetContainsActiveFilterConditionForColumn(IGridItem item)
        {            
            // Each column filter's active condition is wrapped in parentheses and joined with " or
            // ". For two filters with conditions A and B the result is "(A) or (B)"; with no
            // filters for the column it is an empty string.
            return String.Join(" or ", GetColumnFiltersForColumn(item).Select(var => "(" + var.GetIsActiveFilterCondition() + ")"));
        }

        internal bool ContainsColumnFilters()
        {
            // Only direct VariableNode children count, and a filter counts only when its effective
            // display location is the action bar.
            return this.GetChildrenByType<VariableNode>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.InActionBar);
        }

        /// <summary>
        /// Checks run in order and the first one that fails returns false. The EdreamsClassic
        /// generator never gets the action, then the IncludeCleanFiltersAction flag must be on,
        /// then the parent grid's layout object must exist.
        /// </summary>
        internal bool ShouldGenerateCleanFilterAction()
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.EdreamsClassic)
            {
                return false;
            }

            if (!IncludeCleanFiltersAction)
            {
                return false;
            }


            LayoutObject layout = LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, this.Model);
            if (layout == null)
            {
                return false;
            }
            // A layout that supports the action globally wins regardless of which filters exist.
            // Otherwise support depends on the filter arrangement returned by GetFiltersLayout.
            if (layout.SupportsCleanFiltersActionGlobal)
            {
                return true;
            }

            FilterLayoutEnum layoutEnum = this.GetFiltersLayout();
            switch (layoutEnum)
            {
                case FilterLayoutEnum.AllSameSection:
                    return layout.SupportsCleanFiltersActionCombined;
                case FilterLayoutEnum.OnlyDetailFilters:
                    return layout.SupportsCleanFiltersActionOnlyDetailed;
                case FilterLayoutEnum.OnlyGenericFilter:
                    return layout.SupportsCleanFiltersActionOnlyGeneric;
                case FilterLayoutEnum.OnlyInActionBarFilters:
                    return layout.SupportsCleanFiltersActionOnlyOffSection;
                // With no filters at all there is nothing to clean, so the action is not
                // generated.
                case FilterLayoutEnum.None:
                default:
                    return false;
            }
        }

        public bool ShouldGenerateSearchButton()
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            WebFormNode webLayout = (this.FormDesignerPart.RootElement as WebFormNode);
            // The button is omitted only when the settings hide it and the form also refreshes
            // automatically. For example, HideSearchButton true with no automatic refresh still
            // shows the button.
            bool res = !settings.HideSearchButton || !webLayout.HasAutomaticRefresh();
            return res;
        }

        /// <summary>
        /// Determines if the layout (comparing with the parent grid's current layout) supports generic filters. 
        /// Used both for property is visible control and to generate the layout box.
        /// </summary>
        /// <returns>true if the layout supports the generic filter</returns>
        private bool LayoutSupportsGenericFilters()
        {
            // Generic filters exist only for the ThemeClassic generator, and the layout object
            // must also declare support. A grid without a responsive layout object passes a null
            // key through the null-conditional operator.
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ThemeClassic)
            {
                return false;
            }

            object layoutObj = LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, this.Model);
            if (layoutObj != null)
                return (layoutObj as LayoutObject).SupportsGenericFilters;
            else
                return false;
           
        }

        public bool LayoutSupportsCleanFiltersAction()
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ThemeClassic)
            {
                return false;
            }

            // Support here means the layout lists at least one clean-action control. A missing
            // layout or a null or empty list yields false.
            LayoutObject layoutObj = LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject?.EntityKey, this.Model) as LayoutObject;
            return layoutObj != null && layoutObj.CleanActionControlList != null && layoutObj.CleanActionControlList.Any();
        }

        internal bool ShouldIncludeGenericFilter()
        {
            // Combines the user's choice with layout support, so a stale true in
            // IncludeGenericFilter has no effect on a layout without generic filters.
            return IncludeGenericFilter && LayoutSupportsGenericFilters();
        }

        /// <summary>
        /// Returns filter layout based on the type of variables that include visible detailed filters and visible generic filters.
        /// </summary>
        /// <returns>FilterLayoutEnum element</returns>
        public FilterLayoutEnum GetFiltersLayout()
        {
            // Order matters because each branch assumes the earlier ones failed. Visible section
            // filters plus the generic filter give AllSameSection. Section filters alone give
            // OnlyDetailFilters, and the generic filter alone gives OnlyGenericFilter. Only when
            // neither applies do action-bar column filters give OnlyInActionBarFilters.
            if (HasVisibleDetailedFilters() && ShouldIncludeGenericFilter())
            {
                return FilterLayoutEnum.AllSameSection;
            }
            else if (HasVisibleDetailedFilters())
            {
                return FilterLayoutEnum.OnlyDetailFilters;
            }
            else if (ShouldIncludeGenericFilter())
            {
                return FilterLayoutEnum.OnlyGenericFilter;
            }
            else if (ContainsColumnFilters())
            {
                return FilterLayoutEnum.OnlyInActionBarFilters;
            }
            else
            {
                return FilterLayoutEnum.None;
            }
        }


        /// <summary>
        /// Check if there is any visible filters (visible property set to true)
        /// </summary>
        /// <returns>true if there is visible filters</returns>
        internal bool HasVisibleFilterVariables()
        {
            // True when any nested Variable element is visible or is displayed in the action bar.
            // An invisible action-bar filter therefore still counts.
            return this.SelectElements(".//Variable").Any(v => ((v as VariableNode) != null && (v as VariableNode).Visible)
                || (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.InActionBar);
        }

        /// <summary>
        /// Check if there is any visible detailed filters (visible property set to true and displayin set to Section)
        /// </summary>
        /// <returns>true if there is detailed visible filters</returns>
        internal bool HasVisibleDetailedFilters()
        {
            // Detailed filters are the nested visible Variable elements whose effective display
            // location is the filter section. Action-bar filters are excluded.
            return this.SelectElements(".//Variable").Any(v => ((v as VariableNode) != null) && (v as VariableNode).Visible
                && (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Section);
        }

        /// <summary>
        /// Returns all filters by column.
        /// </summary>
        /// <param name="item">IGridNode</param>
        internal IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem item)
        {
            // Only direct VariableNode children are tested, each deciding through
            // IsFilterForColumn whether it filters the given grid item.
            return this.GetChildrenByType<VariableNode>().Where(v => v.IsFilterForColumn(item));
        }

        public override int GetHelpPageId()
        {
            // Fixed help page identifier returned for this node type.
            return 20000;
        }
        #endregion
    }
}
