/*
 * Models the filter area of a grid-based web panel in the form designer: it stores its settings as
 * property-bag values, decides which of them are shown and what their defaults are, and emits the
 * filter section markup. Most defaults come from the WebPanelDesignerSettings of the form designer
 * part, while the generic filter's attribute list is derived from the parent grid and its
 * condition text is then generated from that list. Markup comes in two forms: GetWebForm builds a
 * classic HTML table, and GetAbstractWebForm builds a responsive table and registers its container
 * table on the root WebFormNode. Start-event code is gathered from an AdvancedFilters child and
 * the descendant Variable elements, in one pass before grid state is loaded and one after.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Interfaces;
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
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Udm.Framework;
using Artech.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Nodes;
using LanviRa.Utils;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
   
    /// <summary>
    /// The ControlDef entries declare the control ids that GetControlNameFromId resolves further
    /// down; each name template includes {InternalName}, so the generated control names vary with
    /// the node instance.
    /// </summary>
    [NodeDefinition("Filters"
        , false
        , "LanviRa.Resources.Icons, Filters"
        , typeof(Icons)
        , InternalNameVisible = false
        )]
    [ControlDef("FilterContainerTable", ControlType_Enum.HTMLNode, ControlVisibilityType_Enum.In, "FilterContainerTable_{InternalName}", true)]  
    [ControlDef("SearchButtonControl", ControlType_Enum.HTMLNode, ControlVisibilityType_Enum.In, "SearchButtonControl_{InternalName}", true)]
    [ControlDef("MainFilterResponsiveTable", ControlType_Enum.HTMLNode, ControlVisibilityType_Enum.In, "MainFilterResponsiveTable_{InternalName}", true)]
    public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {

        #region  IDescriptionsLayout Members

        /// <summary>
        /// Allowed values are Left and Top; the default is resolved by GetDefaultValue from
        /// FilterDescriptionLayout in the designer settings.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition(Values = "{Left;Top}")]
        public string DescriptionsLayout
        {
            get { return GetPropertyValue<string>("DescriptionsLayout"); }
            set { SetPropertyValue("DescriptionsLayout", value); }
        }
        #endregion
        #region Summary Properties
        /// <summary>
        /// Refers to a Procedure and may be set to none; its default is DefaultSummaryGenerator
        /// from the designer settings.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
        public KBObjectReference SummaryGenerator
        {
            get { return GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
            set { SetPropertyValue("SummaryGenerator", value); }
        }

        /// <summary>
        /// The default is read from SummaryEmptyStateMessage in the designer settings.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string SummaryEmptyStateMessage
        {
            get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); }
            set { SetPropertyValue("SummaryEmptyStateMessage", value); }
        }
        #endregion

        #region Generic filter
        /// <summary>
        /// Shown only when LayoutSupportsGenericFilters is true; ShouldIncludeGenericFilter also
        /// ANDs it with that check, so a true value has no effect under a layout without generic
        /// filter support.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Generic Filter")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool IncludeGenericFilter
        {
            get { return GetPropertyValue<bool>("IncludeGenericFilter"); }
            set { SetPropertyValue("IncludeGenericFilter", value); }
        }

        /// <summary>
        /// The default is computed by GetConditionAttributesDefaultValue from the parent grid's
        /// visible columns, and the property is shown only while IncludeGenericFilter is on and the
        /// layout supports generic filters.
        /// </summary>
        [KBObjectReferenceSettings(typeof(Attribute), AllowNone = true, AllowMissingObject = false)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition(NotNull =false)]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [Category("Generic Filter")]
        public AttributeReferenceList GenericFilterConditionAttributes
        {
            get { return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
            set { SetPropertyValue("GenericFilterConditionAttributes", value); }
        }

        /// <summary>
        /// The default resolver points at GenericFilterConditionAttributes, and the default text is
        /// generated from that list by GetGenericFilterConditionDefaultValue, so editing the list
        /// changes the derived default.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [Category("Generic Filter")]
        [NodePropertyDefinition]
        public ConditionType GenericFilterCondition
        {
            get { return GetPropertyValue<ConditionType>("GenericFilterCondition"); }
            set { SetPropertyValue("GenericFilterCondition", value); }
        }

        /// <summary>
        /// The default is GenericFilterInviteMessage from the designer settings.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Generic Filter")]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [BaseDesignerNodeDefaultValueResolver((string)null)]
        public string GenericFilterInviteMessage
        {
            get { return GetPropertyValue<string>("GenericFilterInviteMessage"); }
            set { SetPropertyValue("GenericFilterInviteMessage", value); }
        }

        /// <summary>
        /// The default is the fixed DefaultValue of true rather than a resolver, which is why
        /// GetDefaultValue has no case for this name.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        [Category("Generic Filter")]
        public bool GenericFilterSaveState
        {
            get { return GetPropertyValue<bool>("GenericFilterSaveState"); }
            set { SetPropertyValue("GenericFilterSaveState", value); }
        }

        #endregion
        #region Responsive

        /// <summary>
        /// Shown only when the root form uses the GXFlatResponsive generator; GetAbstractWebForm
        /// passes it on to lay out the filter attributes.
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
        /// <summary>
        /// Each property carrying a visible resolver needs a case here, because an unknown name
        /// throws WebPanelDesignerException. Example: under GXFlatResponsive with a layout that
        /// supports generic filters and IncludeGenericFilter false, IncludeGenericFilter itself is
        /// shown but the four generic filter properties are hidden.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "GenericFilterInviteMessage":
                case "GenericFilterSaveState":
                case "GenericFilterConditionAttributes":
                case "GenericFilterCondition":
                    return LayoutSupportsGenericFilters() && IncludeGenericFilter;
                case "IncludeGenericFilter":
                    return LayoutSupportsGenericFilters();
                case "ResponsiveSizes":
                    // This depends only on the generator of the root WebFormNode, not on generic
                    // filter support.
                    return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GXFlatResponsive;
                default:
                    throw new  WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented,propertyName, this.Path));
            }
        }

        /// <summary>
        /// Returns true with a value for most names; the ResponsiveSizes and
        /// GenericFilterConditionAttributes cases break out instead, and the method then reports
        /// whether the computed value is non-null. An unknown name throws, so each property with a
        /// default resolver must be listed here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            WebPanelDesignerSettings settings;
            settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            switch (propertyName)
            {
                case "DescriptionsLayout":
                    value = settings.FilterDescriptionLayout;
                    return true;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    // A null result here reaches the final check and makes the method return
                    // false.
                    break;
                case "GenericFilterConditionAttributes":
                    // GetConditionAttributesDefaultValue returns a list on every path (possibly
                    // empty), so this case yields true.
                    value = GetConditionAttributesDefaultValue(); 
                    break;
                case "GenericFilterCondition":
                    // The text is built from the current GenericFilterConditionAttributes and is
                    // null when that list is empty, yet the case still returns true.
                    value = GetGenericFilterConditionDefaultValue();
                    return true;
                case "SummaryGenerator":
                    value = (((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).DefaultSummaryGenerator;
                    return true;
                case "SummaryEmptyStateMessage":
                    value = (((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).SummaryEmptyStateMessage;
                    return true;
                case "IncludeGenericFilter":
                    value = (((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).IncludeGenericFilter;
                    return true;
                case "GenericFilterInviteMessage":
                    value = settings.GenericFilterInviteMessage;
                    return true;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            return value != null;
        }

        #region HTML

        /// <summary>
        /// Collects the visible grid attributes that are not formulas and are CHARACTER, VARCHAR,
        /// LONGVARCHAR or NUMERIC, followed by the visible grid variables loaded from an attribute
        /// whose based-on attribute is a non-formula string type. Entries keep grid order,
        /// duplicates by key are skipped, and an empty list comes back when the parent is not a
        /// BaseGridNode.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private AttributeReferenceList GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList conditionAttributes = new AttributeReferenceList();
            var grid = Parent as BaseGridNode;
            if (grid == null)
                return conditionAttributes;

            foreach (var gridAtt in grid.GridAttributes.Where(att => att.Visible))
            {
                Attribute attr = gridAtt.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
                // The formula flag is read from the property named idATTISFORMULA and cast to
                // bool.
                if (!((bool)attr.GetPropertyValue("idATTISFORMULA")) &&
                    (attr.Type == eDBType.CHARACTER
                    || attr.Type == eDBType.VARCHAR
                    || attr.Type == eDBType.LONGVARCHAR
                    || attr.Type == eDBType.NUMERIC)
                    && conditionAttributes.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                    conditionAttributes.ReferencedAttributes.Add(gridAtt.Attribute);
            }
            // Only variables that load from an attribute and are visible qualify; unlike grid
            // attributes, NUMERIC is not accepted here.
            foreach (var v in grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
            {
                Attribute attr = v.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Attribute;
                if (!((bool)attr.GetPropertyValue("idATTISFORMULA")) &&
                    (attr.Type == eDBType.CHARACTER
                    || attr.Type == eDBType.VARCHAR
                    || attr.Type == eDBType.LONGVARCHAR)
                    && conditionAttributes.ReferencedAttributes.All(refAtt => refAtt.EntityKey != v.BasedOn.ObjKey))
                    conditionAttributes.ReferencedAttributes.Add(new KBObjectReference(attr));
            }
            return conditionAttributes;
        }

        /// <summary>
        /// Builds one clause per condition attribute: a set of per-value clauses for enumerated
        /// domains, a like test for string types, and a like test on ToString() otherwise. Example:
        /// with a string attribute CustomerName, a numeric CustomerId and a grid variable named
        /// GenFilter, the result is CustomerName like "%" + &amp;GenFilter + "%" or
        /// CustomerId.ToString() like "%" + &amp;GenFilter + "%" when not &amp;GenFilter.IsEmpty().
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetGenericFilterConditionDefaultValue()
        {
            if (this.GenericFilterConditionAttributes.ReferencedAttributes.Count > 0)
            {
                // GetGenericFilterVariableName returns null when there is no grid ancestor, and
                // string concatenation then renders it as empty text.
                String conditionGridRef = GetGenericFilterVariableName();
                List<string> whereConditions = new List<string>();
                
                KBModel model = (KBModel)this.FormDesignerPart.Model;
                foreach (KBObjectReference refAtt in this.GenericFilterConditionAttributes.ReferencedAttributes)
                {
                    Attribute att = (Attribute)refAtt.GetKBObject(model);
                    if (att.DomainBasedOn != null && att.DomainBasedOn.IsEnumerated)
                    {
                         // Adds one clause per defined enum value, requiring the attribute to
                         // equal that value and strsearch of the lowered search variable within
                         // the value's description, lowered here, to be nonzero.
                         foreach (EnumValue v in att.DomainBasedOn.GetPropertyValue<EnumValues>("IDEnumDefinedValues").Values)
                         {
                             whereConditions.Add(string.Concat(new string[] { "(", att.Name , " = " , att.DomainBasedOn.Name, 
                                                                ".", v.Name, " and strsearch(\"", v.Description.ToLowerInvariant(), 
                                                                "\", &", conditionGridRef,".ToLower()) <> 0)" }));
                         }
                    }
                    else if (Helpers.IsStringDataType(att.Type)) 
                        whereConditions.Add(att.Name + " like \"%\" + &" + conditionGridRef + " + \"%\"");
                    else
                        whereConditions.Add(att.Name + ".ToString() like \"%\" + &" + conditionGridRef + " + \"%\"");
                }
                // The when suffix makes the whole or-joined disjunction apply only while the
                // search variable is not empty.
                return String.Join(" or ", whereConditions.ToArray()) + " when not &" + conditionGridRef + ".IsEmpty()";
            }
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        #region HTML

        /// <summary>
        /// Opens an outer section, a header section holding the title text block from
        /// settings.Filters, and a section holding FilterContainerTable with the attributes in the
        /// first cell. The three BeginSection calls are matched by the three EndSection calls, so
        /// the calls must stay balanced if steps are added. eventName is empty when the grid
        /// generates no search event.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
        {
            WebPanelDesignerSettings settings;
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
            sb.Append(WebForm.TextBlock("", "TextBlock_FilterTitleEDWPD", settings.Filters));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            sb.Append(WebForm.BeginTable("", "FilterContainerTable"));
            sb.Append("<TR><TD>");
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");
            if (ShouldGenerateSearchButton())
            {
                string searchHtml = GenerateSearchButtonWebForm(eventName, settings);
                // Any layout other than "Right" puts the search button in its own row below the
                // attributes.
                if (settings.SearchButtonLayout == "Right")
                {
                    sb.Append("</TD><TD class=\"SearchButtonCell\">");
                    sb.Append(searchHtml);
                }
                else
                {
                    sb.Append("</TD></TR>");
                    sb.Append("<TR><TD class=\"SearchButtonCell\">");
                    sb.Append(searchHtml);
                }
            }
            // Closes whichever cell was opened last: the attribute cell, or the search button cell
            // in either layout.
            sb.Append("</TD></TR>");
            sb.Append(WebForm.EndTable());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
        }



        /// <summary>
        /// Without a configured image, emits a text button labelled settings.Search; with an image,
        /// emits an image control whose "alt" entry is added only for a non-empty tooltip. Both
        /// parameters are cast back to WebPanelDesignerSettings and string before use.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GenerateSearchButtonWebForm(object eventName, object settings)
        {
            string searchHtml;
            Dictionary<string, object> parms;
            if (((WebPanelDesignerSettings)settings).SearchButtonImage == null)
            {
                searchHtml = Jalnora.Genexus.Common.Helpers.WebForm.Button("", ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).Search, (string)eventName);
            }
            else
            {
                parms = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
                    parms.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
                searchHtml = Jalnora.Genexus.Common.Helpers.WebForm.Image("", ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(), (string)eventName, ((WebPanelDesignerSettings)settings).SearchButtonTooltip, parms);
            }

            return searchHtml;
        }

        /// <summary>
        /// The node must sit directly under a BaseGridNode, since Parent is cast and used without a
        /// null check. The search button is bound to the grid's GridSearch event only when the grid
        /// generates a grid search; otherwise it gets an empty event name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
             
            BaseGridNode grid = Parent as BaseGridNode;
            if (grid.ShouldGenerateGridSearch())
                GenerateFiltersWebForm(grid.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
            else
                GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
            return sb.ToString();
        }

        /// <summary>
        /// Looks only at direct children, whereas the start-event methods below walk every
        /// descendant Variable element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetHiddenWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
            // Only VariableNode children contribute hidden controls; children of other types are skipped.
            foreach (object child in Children)
            {
                VariableNode v = child as VariableNode;
                if (v != null)
                    sb.Append(v.GetHiddenWebForm());
            }
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            return sb.ToString();
        }

        /// <summary>
        /// Builds an outer responsive table sized by settings.SearchButtonResponsiveSizes, with a
        /// first cell that holds the FilterContainerTable control laid out by this node's
        /// ResponsiveSizes. The search button follows the same rule as the classic form: a second
        /// cell for "Right", a new row otherwise.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            WebPanelDesignerSettings settings;
            settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            WebFormNode webForm = (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode);
            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            string controlName = GetControlNameFromId("FilterContainerTable");
            // Each call adds the container table's name to the root form's NonDeletableTables
            // list.
            webForm.NonDeletableTables.Add(controlName);     
            WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, this.ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(WebLayoutHelper.EndTableCell());
            if (ShouldGenerateSearchButton())
            {
                string searchHtml = GenerateSearchButtonAbstractForm(settings);
                if (settings.SearchButtonLayout == "Right")
                {
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(searchHtml);
                    sb.Append(WebLayoutHelper.EndTableCell());
                }
                else
                {
                    sb.Append(WebLayoutHelper.EndTableRow());
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(searchHtml);
                    sb.Append(WebLayoutHelper.EndTableCell());
                }
            }
            // Closes the first row for the "Right" layout, or the added search button row
            // otherwise.
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            return sb.ToString();
        }

         /// <summary>
         /// Unlike the classic version, the event name is always the parent grid's GridSearch
         /// event. In the image variant the event travels in the "eventGX" entry, "title" is always
         /// set, and "alt" is added only for a non-empty tooltip.
         /// </summary>
         private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
        {
            string searchHtml;

            string eventName = (Parent as BaseGridNode).GetEventNameFromId("GridSearch");
            Dictionary<string, object> parms;
            if (settings.SearchButtonImage == null)
            {
                searchHtml = WebLayoutHelper.Button(GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, eventName);
            }
            else
            {
                parms = new Dictionary<string, object>();
                parms.Add("eventGX", eventName);
                parms.Add("title", settings.SearchButtonTooltip);
                if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
                    parms.Add("alt", settings.SearchButtonTooltip);
                searchHtml = WebLayoutHelper.Image(GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), parms);
            }

            return searchHtml;
        }


        /// <summary>
        /// AdvancedFilters code is appended before any variable code. Each element matched by
        /// .//Variable is cast to VariableNode by the foreach, so every match must be a
        /// VariableNode.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
        { 
            AdvancedFilters node = this.GetChildByType<AdvancedFilters>();
            if (node != null)
                node.AppendBeforeLoadGridStateInitializationCode(sbStart);
            foreach (VariableNode v in SelectElements(".//Variable"))
            {
                v.AppendFilterInitializationCode(sbStart);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
        {
            AdvancedFilters node = this.GetChildByType<AdvancedFilters>();
            // Evaluated once through GetParent, so a BaseGridNode ancestor is required; it
            // decides, for every variable below, whether a previous-value assignment follows its
            // multiple-filter start code.
            bool b = this.GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();
            if (node != null)
                node.AppendAfterLoadGridStateInitializationCode(sbStart);
            foreach (VariableNode v in SelectElements(".//Variable"))
            {
                v.AppendMultipleFiltersStartCode(sbStart);
                if (b)
                    v.AppendPreviousValueFilterAssignment(sbStart);
            }
        }
        #endregion

        /// <summary>
        /// Returns true unless HideSearchButton is set and the form also has automatic refresh.
        /// Example: with HideSearchButton true and no automatic refresh, the button is still
        /// generated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldGenerateSearchButton()
        {
            return !((WebPanelDesignerSettings)(((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>())).HideSearchButton || !(((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).HasAutomaticRefresh();
        }

        /// <summary>
        /// Asks the nearest grid ancestor for the variable registered under the "GenericFilter" id,
        /// and returns null when there is none.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetGenericFilterVariableName()
        {
            var grid = this.GetParent<BaseGridNode>();
            if (grid == null)
                return null;
            return (string)grid.GetVariableNameFromId("GenericFilter");
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so GetLayoutObject is consulted only when the generator
        /// is GXFlatResponsive.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool LayoutSupportsGenericFilters()
        {
            WebFormNode webFormNode = ((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode;
            return webFormNode.WebFormGenerator == WebFormGenerators_Enum.GXFlatResponsive &&
                ((LayoutObject)webFormNode.GetLayoutObject()).SupportsGenericFilters;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ShouldIncludeGenericFilter()
        {
            return IncludeGenericFilter && LayoutSupportsGenericFilters();
        }

        /// <summary>
        /// The generic filter plus visible detailed filters gives Combined, the generic filter
        /// alone gives OnlyGeneric, detailed filters alone give OnlyDetailed, and neither gives
        /// NoFilters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FilterLayoutEnum GetFiltersLayout()
        {
            bool visibleDetailedFilters = this.HasVisibleDetailedFilters();
            if (ShouldIncludeGenericFilter() && visibleDetailedFilters)
                return FilterLayoutEnum.Combined;
            else if (ShouldIncludeGenericFilter())
                return FilterLayoutEnum.OnlyGeneric;
            else if  (visibleDetailedFilters)
                return FilterLayoutEnum.OnlyDetailed;
            else
                return FilterLayoutEnum.NoFilters;
        }

        /// <summary>
        /// Checks every descendant Variable element; matches that are not a VariableNode are
        /// ignored instead of failing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool HasVisibleDetailedFilters()
        {
            return this.SelectElements(".//Variable")
                     .Any(v => v is VariableNode && ((VariableNode)v).Visible);
        }

        #endregion

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 20000;
        }
    }
}
