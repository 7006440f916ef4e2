/*
 * Builds the filter section of a designed web panel: it holds the section's settings as node
 * properties and renders the section's web form markup. The class attributes declare the events,
 * subroutines, variables and controls the node contributes, and the designer resolves defaults and
 * visibility by calling GetDefaultValue and IsVisibleProperty with a property name; both throw on
 * names they do not handle. GetWebForm drives the rendering: an outer div holds a title header,
 * then a table whose first cell receives the filter structure, plus an optional search button. The
 * static AddAttributeToGenericFilter overloads only report whether an attribute can take part in
 * the generic text filter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Common.Helpers.UI;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Types;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Entities;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Designer.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Artech.Genexus.Common.Parts.SDPanel;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts;
using Artech.Common.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Utils;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Designer.Handlers.Upgrade;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The event, subroutine, variable and FilterTagsUserControl name templates use
    // {ParentInternalName}, so those names are keyed to the parent node; the three DesignerApi
    // controls use the node's own {InternalName} instead.
    [NodeDefinition("Filters", false, "Filters", InternalNameVisible = false)]
    [MethodDef("CleanFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'CleanFilters({ParentInternalName})'", true)]
    [MethodDef("FilterSummaryDeletedTag", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, @"FilterTagsUserControl_{ParentInternalName}.TagDeleted", true)]    
    [VariableDef("FilterTagsCollection", VariableVisibilityType_Enum.Private, "FilterTagsCollection_{ParentInternalName}", true)]
    [VariableDef("DeletedTag", VariableVisibilityType_Enum.Private, "DeletedTag_{ParentInternalName}", true)]
    [MethodDef("GridSearch", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, @"'Search({ParentInternalName})'", true)]
    [MethodDef("SubGridSearch", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_Search({ParentInternalName})'", true)]
    [MethodDef("UpdateFilterSummary", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'UpdateFilterSummary({ParentInternalName})'", true)]
    [ControlDef("FilterTagsUserControl", ControlType_Enum.Autonomus, ControlVisibilityType_Enum.Default, "FilterTagsUserControl_{ParentInternalName}", true)]
    [ControlDef("FilterContainerTable", ControlType_Enum.DesignerApi, ControlVisibilityType_Enum.Private, "FilterContainerTable_{InternalName}", true)]
    [ControlDef("SearchButtonControl", ControlType_Enum.DesignerApi, ControlVisibilityType_Enum.Private, "SearchButtonControl_{InternalName}", true)]
    [ControlDef("MainFilterResponsiveTable", ControlType_Enum.DesignerApi, ControlVisibilityType_Enum.Private, "MainFilterResponsiveTable_{InternalName}", true)]
    [VariableDef("LanviRaGenericSearchField", VariableVisibilityType_Enum.Private, "GenericFilter_{ParentInternalName}", true)]
    [VariableDef("LanviRaGenericSearchField_PreviousValue", VariableVisibilityType_Enum.Private, "GenericFilter_PreviousValue_{ParentInternalName}", true)]
    public partial class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, 
        IGetRowsCells, IVariablesDefinitionGenerator, IVariablesGenerator, IDynamicVariablesGenerator, IFiltersComponent, IMethodsGenerator
    {
        // Chains with the parent's part, so the parent must not be null or parent.GetPart() throws
        // a NullReferenceException.
        public FiltersNode(BaseDesignerNode parent) : this(parent, parent.GetPart()) { }

        // Properties

        [NodePropertyDefinition(Values = "{Left;Top}")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string DescriptionsLayout
        {
            // Allowed values are Left and Top; the default comes from the panel settings through
            // GetDefaultValue, and GetRowsCells parses this value.
            get { return GetPropertyValue<string>("DescriptionsLayout"); }
            set { SetPropertyValue("DescriptionsLayout", value); }
        }
        
        // Accepts only a Procedure reference, or none; the default depends on the model's
        // FilterSummaryRender setting (see GetDefaultValue).
        [KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition()]
        public KBObjectReference SummaryGenerator
        {
            get { return GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
            set { SetPropertyValue("SummaryGenerator", value); }
        }

        // Defaults to the message configured in the panel settings.
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition()]
        public string SummaryEmptyStateMessage
        {
            get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); }
            set { SetPropertyValue("SummaryEmptyStateMessage", value); }
        }

        // Shown only when LayoutSupportsCleanFiltersAction holds; the default comes from the model
        // part, not from the panel settings.
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool IncludeCleanFiltersAction
        {
            get { return GetPropertyValue<bool>("IncludeCleanFiltersAction"); }
            set { SetPropertyValue("IncludeCleanFiltersAction", value); }
        }
        
        // These generic filter properties read and write through shared property-definition
        // instances instead of looking values up in the bag by name.
        public bool IncludeGenericFilter
        {
            get { return IncludeGenericFilterProperty.Instance.GetValue(this); }
            set { IncludeGenericFilterProperty.Instance.SetValue(this, value); }
        }
        public AttributeReferenceList GenericFilterConditionAttributes
        {
            get { return GenericFilterConditionAttributesProperty.Instance.GetValue(this); }
            set { GenericFilterConditionAttributesProperty.Instance.SetValue(this, value); }
        }
        public ConditionType GenericFilterCondition
        {
            get { return GenericFilterConditionProperty.Instance.GetValue(this); }
            set { GenericFilterConditionProperty.Instance.SetValue(this, value); }
        }
        public string GenericFilterInviteMessage
        {
            get { return GenericFilterInviteMessageProperty.Instance.GetValue(this); }
            set { GenericFilterInviteMessageProperty.Instance.SetValue(this, value); }
        }
        public bool GenericFilterSaveState
        {
            get { return GenericFilterSaveStateProperty.Instance.GetValue(this); }
            set { GenericFilterSaveStateProperty.Instance.SetValue(this, value); }
        }

        // Visible only under the ABC_BD layout engine; its default is HGridParent.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }
        
        // Methods
        
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The web form node is taken to be four levels up; if that ancestor is not a
            // WebFormNode, the 'as' cast passes null to the layout engine lookup.
            if (propertyName == "ResponsiveSizes")
            {
                return LayoutEngineProvider.GetLayoutEngine(Parent.Parent.Parent.Parent as WebFormNode) == WebFormGenerators_Enum.ABC_BD;
            }

            if (propertyName == "IncludeCleanFiltersAction")
            {
                return LayoutSupportsCleanFiltersAction();
            }

            // Only the two names above have visibility resolvers here, so any other name is
            // treated as a designer error.
            throw new WebPanelDesignerException(String.Format(Messages.PropertyNotProccessedIn_0_1, propertyName, this.PropertyBagName));
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Each case sets value before returning, so a null here only survives when a case
            // leaves it unset.
            value = null;
            WebPanelDesignerSettings settings = this.GetPart().GetSettingsProperties<WebPanelDesignerSettings>();
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    // Unlike the other cases this breaks instead of returning, so the result is
                    // true only when HGridParent is non-null.
                    value = HGridParent;
                    break;
                case "DescriptionsLayout":
                    value = settings.DescriptionsLayout;
                    return true;
                case "SummaryGenerator":
                    // In any render mode other than Text, the default points at a procedure looked
                    // up by fixed name; in Text mode it comes from the panel settings.
                    if (Model.GetPropertiesObject().GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") != FilterSummaryRender_Enum.Text)
                    {
                        // The direct cast throws if the name resolves to an object that is not a
                        // Procedure; if nothing is found, value stays null but the case still
                        // returns true.
                        Procedure tagCollectionGenerator = (Procedure)Model.Objects.Get(new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
                        if (tagCollectionGenerator != null)
                        {
                            value = new KBObjectReference(tagCollectionGenerator);
                        }
                    }
                    else
                    {
                        value = settings.SummaryGenerator;
                    }
                    return true;
                case "SummaryEmptyStateMessage":
                    value = settings.SummaryEmptyStateMessage;
                    return true;
                case "IncludeCleanFiltersAction":
                    value = ModelPart.GetPropertyValue<bool>("IncludeCleanFiltersAction");
                    return true;
                default:
                    // Unknown property names throw rather than returning false.
                    throw new WebPanelDesignerException(String.Format(Messages.PropertyNotProccessedIn_0_1, propertyName, this.PropertyBagName));
            }

            return value != null;

        }
        // Returns true only when the node is allowed as a generic filter, its referenced object is
        // an Attribute, and that attribute passes the type checks of the other overload; it adds
        // nothing itself.
        public static bool AddAttributeToGenericFilter(IGridAttributeNode gridAttributeNode, KBModel model)
        {
            if (IsAllowedAsGenericFilterAttribute(gridAttributeNode))
            {
                // The referenced object comes back untyped, and anything that is not an Attribute
                // leads to false.
                object attCandidate = gridAttributeNode.GetReferencedAttribute(model);
                if (attCandidate != null)
                {
                    Attribute att = attCandidate as Attribute;
                    if (att != null)
                    {
                        return AddAttributeToGenericFilter(att);
                    }
                }
            }
            return false;
        }

        public static bool AddAttributeToGenericFilter(Attribute att)
        {
            // Formula attributes are excluded whatever their type; this overload expects a
            // non-null attribute.
            if (att.GetPropertyValue<bool>("idATTISFORMULA"))
            {
                return false;
            }
            // Only text and date types qualify; for example, a numeric attribute returns false.
            return att.DataBaseType == eDBType.CHARACTER || att.DataBaseType == eDBType.VARCHAR
                || att.DataBaseType == eDBType.LONGVARCHAR || att.DataBaseType == eDBType.DATE;
        }

        // Turns DescriptionsLayout into the row and cell grid used to place descriptions beside
        // their fields.
        public string[][] GetRowsCells()
        {
            return FormatDescriptionLayoutHelper.GetRowsCells(DescriptionsLayout);
        }

        private void GenerateFiltersWebForm(StringBuilder sb, WebFormPart webFormPart)
        {
            // The outer div opened here is closed by the final DivEnd; the header div and the
            // table's wrapper div in between are each closed before it, so the markup stays
            // balanced.
            sb.Append(WebFormGeneratorHelper.DivStart());
            WebPanelDesignerSettings settings = this.GetPart().GetSettingsProperties<WebPanelDesignerSettings>();
            string searchButton = null;

            sb.Append(WebFormGeneratorHelper.DivStart("Section_FiltersHeader"));
            // The header's text comes from the panel settings' filter text.
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.GetFilterText()));
            sb.Append(WebFormGeneratorHelper.DivEnd());

            sb.Append(WebFormGeneratorHelper.DivStart());
            sb.Append(WebFormGeneratorHelper.TableStart("", "FilterContainerTable"));
            // This row and cell stay open while the filters are written; every path below ends
            // with the shared closing tags that follow the button block.
            sb.Append("<TR><TD>");
            // The filter structure is written into the open first cell.
            GenerateFilterStructure(sb, webFormPart, "Table_NoSkipFilters");

            // The search button goes in the same row when it is aligned to the right,
            // otherwise in a row of its own below the filters.
            if (ShouldGenerateSearchButton())
            {
                searchButton = GenerateSearchButtonWebForm(settings);
                // Compared exactly with "Right"; for example, "right" or a null position puts the
                // button on its own row. With Right the row reads
                // <TR><TD>filters</TD><TD>button</TD></TR>; otherwise the filters row is closed
                // and a second row holds the button.
                if (settings.SearchButtonPosition == "Right")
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
            sb.Append(WebFormGeneratorHelper.TableEnd());
            sb.Append(WebFormGeneratorHelper.DivEnd());
            sb.Append(WebFormGeneratorHelper.DivEnd());
        }

        private string GenerateSearchButtonWebForm(WebPanelDesignerSettings settings)
        {
            string webForm;
            Dictionary<string, object> imageAttributes;

            // Both branches wire the control to the generated GridSearch event name, so clicking
            // it raises the search event declared on the class.
            if (settings.SearchButtonImage == null)
            {
                //No image
                webForm = Jalnora.Genexus.Common.Helpers.WebForm.HTMLButton("", settings.SearchButtonName.ToString(), settings.SearchButtonStyle, GetMethodName("GridSearch"));
            }
            else
            {
                //Image, with alt text when there is one
                imageAttributes = new Dictionary<string, object>();
                // The alt attribute is added only when non-empty, while the alt value itself is
                // also passed as its own argument below.
                if (!string.IsNullOrEmpty(settings.SearchButtonImageAlt))
                {
                    imageAttributes.Add("alt", settings.SearchButtonImageAlt);
                }
                webForm = Jalnora.Genexus.Common.Helpers.WebForm.Image("", settings.SearchButtonName.ToString(), settings.SearchButtonImage.ToString(), GetMethodName("GridSearch"), settings.SearchButtonImageAlt, imageAttributes);
            }
            return webForm;
        }

        #region IWebFormGenerator Members

        // Uses a fresh builder on each call, so repeated calls return independent copies of the
        // section's markup.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder stringBuilder = new StringBuilder();
            GenerateFiltersWebForm(stringBuilder, webFormPart);
            return stringBuilder.ToString();
        }
        #endregion
    }
}
