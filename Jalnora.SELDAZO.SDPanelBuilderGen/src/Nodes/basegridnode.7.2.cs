/*
 * Declares, through attributes, the generated methods, client variables and grid controls of a
 * grid node, each named by a pattern built around {InternalName}. GetVariables adds further
 * variables at generation time when the grid is fed by a data provider, one for each parameter
 * that the helper reports as not predefined. GetListOfConditions returns one lazy sequence: filter
 * codes first, then the plain conditions, then the advanced ones.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Parameters;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    #region Methods
   
    // Event methods (E) here are public and user subroutines (U) are protected; among these method
    // definitions only PrepareDataProvider passes true as its last argument.
    [MethodDef(
        "DefaultAction",
        MethodType_Enum.E,
        MethodVisibilityType_Enum.PUBLIC,
        "'E_GridDefaultAction{InternalName}'",
        false
    )]
    [MethodDef(
        "UserDefaultAction",
        MethodType_Enum.U,
        MethodVisibilityType_Enum.PROTECTED,
        "'U_GridDefaultAction{InternalName}'",
        false
    )]
    [MethodDef(
        "SubLoadRowVars",
        MethodType_Enum.U,
        MethodVisibilityType_Enum.PROTECTED,
        "'U_LoadRowVars{InternalName}'",
        false
    )]
    [MethodDef(
        "Load",
        MethodType_Enum.E,
        MethodVisibilityType_Enum.PUBLIC,
        "{InternalName}.Load",
        false
    )]
    [MethodDef(
        "PrepareDataProvider",
        MethodType_Enum.U,
        MethodVisibilityType_Enum.PROTECTED,
        "'U_PrepareDataProvider({InternalName})'",
        true
   )]
    #endregion

    #region Client Variables
    [VariableDef(
        "SDTVariable",
        VariableVisibilityType_Enum.STANDARD,
        "{InternalName}_SDT",
        true
    )]
    [VariableDef(
        "ItemSelected",
        VariableVisibilityType_Enum.STANDARD,
        "ItemSelected_{InternalName}",
        true
    )]
    [VariableDef(
        "LoadCount",
        VariableVisibilityType_Enum.STANDARD,
        "LoadCount_{InternalName}",
        true
    )]
    [VariableDef(
        "LoadRow",
        VariableVisibilityType_Enum.STANDARD,
        "LoadRow_{InternalName}",
        true
    )]
    [VariableDef(
        "DataProviderSdtItem",
        VariableVisibilityType_Enum.STANDARD,
        "DP_SDT_ITEM_{InternalName}",
        true
    )]
    #endregion

    #region Controls
    [ControlDef(
        "Grid",
        ControlType_Enum.GRID,
        ControlVisibilityType_Enum.STANDARD,
        "{InternalName}",
        false
    )]
    [ControlDef(
        "GridFilter",
        ControlType_Enum.GRID,
        ControlVisibilityType_Enum.STANDARD,
        "GridFilter_{InternalName}",
        false
    )]
    [ControlDef(
        "GridSummary",
        ControlType_Enum.GRID,
        ControlVisibilityType_Enum.STANDARD,
        "GridSummary_{InternalName}",
        false
    )]
    #endregion
    public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty
    {
        // Iterator method: nothing runs until the result is enumerated, and any grid type other
        // than DataProviderGrid yields an empty sequence.
        public IEnumerable<VariableDefAttribute> GetVariables()
        {
            if (this.GridType == GridType_Enum.DataProviderGrid)
            {
                KBObjectReference dataProviderRef = this.DataProvider;
                // The reference is resolved against this node's Model, so the parameters read come
                // from the object in that model.
                KBObject dataProvider = dataProviderRef.GetKBObject(this.Model);
                // The as cast gives null when the referenced object is not a DataProvider, and
                // that null is passed straight on to the helper.
                DataProvider dataProviderAux = dataProvider as DataProvider;

                foreach (Parameter parameter in DataProviders.NotPredefinedParameters(dataProviderAux))
                {
                    // Each parameter becomes a STANDARD variable whose internal id and name
                    // pattern both come from the DataProviders helpers, matching the shape of the
                    // static VariableDef attributes above.
                    yield return new VariableDefAttribute(DataProviders.GetInternalId(parameter), VariableVisibilityType_Enum.STANDARD, DataProviders.GetParameterNamePattern(parameter), true);
                }
            }

        }

        /// <summary>
        /// Returns a list with the filter codes and all the Conditions (including advanced).
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetListOfConditions()
        {
            // The filters node is optional; when it is missing or has no children, no filter codes
            // are produced and enumeration moves on to the conditions.
            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();

            if (filtersNode != null && !Jalnora.Common.Collections.Enumerable.IsEmpty<BaseDesignerNode>(filtersNode.Children))
            {
                // Only children of type FilterNode contribute, in the order the filters node
                // returns them.
                IEnumerable<string> listStrCodes = from node in filtersNode.GetChildrenByType<FilterNode>()
                                                   select node.StrCode;

                // The using block disposes the enumerator even when the caller stops enumerating
                // early.
                using (IEnumerator<string> enumerator = listStrCodes.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        yield return enumerator.Current;
                    }
                }
            }

            // A null Conditions value is turned into a null argument rather than being
            // dereferenced.
            ConditionType conditions = this.Conditions;

            using (IEnumerator<string> enumerator = ConditionsHelper.GetConditionList(conditions == null ? null : conditions.Data).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    yield return enumerator.Current;
                }
            }

            // Advanced conditions are read from the code's StrCode text, whereas plain conditions
            // above use the Data of the condition object.
            Code advancedConditions = this.AdvancedConditions;

            using (IEnumerator<string> enumerator = ConditionsHelper.GetConditionList(advancedConditions == null ? null : advancedConditions.StrCode).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    yield return enumerator.Current;
                }
            }
        }
    }
}
