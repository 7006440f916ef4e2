/*
 * Defines the designer node for a panel's filter area and produces the variables it needs. The
 * class attributes declare the variables, controls and events the node owns, each with a name
 * pattern containing {ParentInternalName} or {InternalName}. PropertiesNames reports which filter
 * arrangement is active: whether detailed filters are visible and, when the layout object supports
 * generic filters, which layout is chosen. The two generator methods yield FormVariable entries
 * keyed by the same names used in those attributes, so the generated variables line up with what
 * the attributes declare.
 */
using System.Collections.Generic;
using Artech.Common.Exceptions;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Models;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.BuildProviders;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Layout.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinitionAttribute("Filters", false, "Filters", InternalNameVisible = false)]
    [VariableDef("FilterTagsCollection", VariableVisibilityType_Enum.Private, "FilterTagsCollection_{ParentInternalName}", true)]
    [ControlDef("FilterTagsUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.UserControl, "FilterTagsUserControl_{ParentInternalName}", true)]
    [MethodDef("UpdateFilterSummary", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'UpdateFilterSummary({ParentInternalName})'", true)]
    [VariableDef("DeletedTag", VariableVisibilityType_Enum.Private, "DeletedTag_{ParentInternalName}", true)]
    [MethodDef("FilterSummaryDeletedTag", MethodType_Enum.OnEvent, MethodVisibilityType_Enum.Private, "FilterTagsUserControl_{ParentInternalName}.TagDeleted", true)]
    [ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "MainFilterResponsiveTable_{InternalName}", true)]
    [ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "FilterContainerTable_{InternalName}", true)]
    [ControlDef("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "SearchButtonControl_{InternalName}", true)]
    [VariableDef("LanviRaGenericSearchField_PreviousValue", VariableVisibilityType_Enum.Private, "GenericFilter_PreviousValue_{ParentInternalName}", true)]
    [VariableDef("LanviRaGenericSearchField", VariableVisibilityType_Enum.Private, "GenericFilter_{ParentInternalName}", true)]
    [MethodDef("CleanFilters", MethodType_Enum.OnEvent, MethodVisibilityType_Enum.Private, "'CleanFilters({ParentInternalName})'", true)]
    [MethodDef("GridSearch", MethodType_Enum.OnEvent, MethodVisibilityType_Enum.Private, "'Search({ParentInternalName})'", true)]
    [MethodDef("SubGridSearch", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_Search({ParentInternalName})'", true)]
    public partial class FiltersNode : BaseDesignerNode, IDescriptionsLayout,
        IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells, IVariablesDefinitionGenerator, IVariablesGenerator, IDynamicVariablesGenerator, IFiltersComponent, IMethodsGenerator
    {
        // Evaluated lazily as an iterator, so the checks run again on each enumeration. For
        // example, with visible detailed filters and a CombinedFilters layout it yields "Filters"
        // then "CombinedFilters".
        public IEnumerable<string> PropertiesNames
        {
            get
            {
                if (HasVisibleDetailedFilters())
                {
                    yield return "Filters";
                }

                // Layout names are reported only when the layout object supports generic filters;
                // otherwise at most "Filters" is yielded.
                LayoutObject layoutObject = FilterContext.GetLayoutObject();
                if (layoutObject.SupportsGenericFilters)
                {
                    FilterLayoutEnum filtersLayout = GetFiltersLayout();
                    // A layout value outside these four adds no name.
                    if(filtersLayout == FilterLayoutEnum.OnlyGenericFilter)
                    {
                        yield return "OnlyGenericFilter";
                    }else if(filtersLayout == FilterLayoutEnum.CombinedFilters)
                    {
                        yield return "CombinedFilters";
                    }else if(filtersLayout == FilterLayoutEnum.OnlyOffSectionFilter)
                    {
                        yield return "OnlyOffSectionFilter";
                    }else if(filtersLayout == FilterLayoutEnum.OnlyDetailedFilter)
                    {
                        yield return "OnlyDetailedFilter";
                    }
                }
            }
        }

        // Yields nothing unless the layout shows a generic search field, which happens with
        // OnlyGenericFilter or CombinedFilters.
        public IEnumerable<FormVariable> GenerateGridVariableDefinition(string varPart)
        {
            var layout = GetFiltersLayout();
            if (layout == FilterLayoutEnum.OnlyGenericFilter || layout == FilterLayoutEnum.CombinedFilters)
            {
                // The key "LanviRaGenericSearchField" matches the VariableDef attribute, so the
                // variable gets the GenericFilter_{ParentInternalName} name pattern.
                yield return new FormVariable(GetGenericFilterVariableFromLayout(varPart), "LanviRaGenericSearchField");

                // The previous-value copy is added only when the filter context asks for
                // previous-value filters. It is built by a second call to the same layout helper.
                if (FilterContext.ShouldGeneratePreviousValueFilters())
                    yield return new FormVariable(GetGenericFilterVariableFromLayout(varPart), "LanviRaGenericSearchField_PreviousValue");
            }
        }

        public IEnumerable<FormVariable> GenerateVariableDefinition(string varPart)
        {
            // Both checks must pass, meaning the filter summary is generated and shown as tags,
            // before the tag variables are produced.
            if (ShouldGenerateFilterSummary() && ShouldGenerateFilterSummaryTags())
            {
                //FilterTagsCollection variable definition
                Jalnora.Genexus.Common.Variable varDef = LanviRa.Utils.Variables.SetDefaultDescription(new Jalnora.Genexus.Common.Variable(varPart));
                // Sets the variable's type by parsing the type name
                // "K2BValueDescriptionCollection" against the model.
                DataType.ParseInto(Model, "K2BValueDescriptionCollection", varDef);
                yield return new FormVariable(varDef, "FilterTagsCollection");

                //DeletedTag variable definition
                varDef = LanviRa.Utils.Variables.SetDefaultDescription(new Jalnora.Genexus.Common.Variable(varPart));
                varDef.SetType(Jalnora.Genexus.Common.eDBType.VARCHAR);
                // DeletedTag is a 30-character VARCHAR.
                varDef.Length = 30;
                yield return new FormVariable(varDef, "DeletedTag");
            }

            // Generic filter variables are added whether or not the summary tags were produced.
            foreach (FormVariable formVariable in GenerateGenericFilterVariable(varPart))
            {
                yield return formVariable;
            }
        }

    }
}
