/*
 * Declares the hidden variables a grid needs, based on its grid type and layout. Each is yielded
 * as a FormVariable tagged with the id that the class attributes and the generated code use. Data
 * provider grids get an item variable typed from the provider's output SDT. They and inferred
 * for-each grids also get the numeric LoadCount and boolean LoadRow used by the paging loops. A
 * grid that owns its SDT gets a variable on that SDT, and a selection variable in the layout adds
 * a boolean ItemSelected.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator
    {
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            GridType_Enum gridType = GridType;
            if (gridType == GridType_Enum.DataProviderGrid)
            {
                KBModel model = FormDesignerPart.Model;
                DataProvider dataprov = (DataProvider)DataProvider.GetKBObject(model);
                SDT output = dataprov.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
                bool isCollection = dataprov.GetPropertyValue<bool>("OutputCollection");
                Variable variable = new Variable(varsPart);
                // When the data provider's OutputCollection is true, the item variable is defined
                // on the output SDT itself. Otherwise it is defined on the level named by the
                // root's CollectionItemName.
                if (isCollection)
                {
                    VariableDefinitionHelper.DefineVariableOnSDT(variable, output);
                }
                else
                {
                    string levelName = output.SDTStructure.Root.CollectionItemName;
                    VariableDefinitionHelper.DefineVariableOnSDTLevel(variable, output, levelName);
                }
                yield return new FormVariable(variable, "DataProviderSdtItem");
            }
            if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
            {
                // Each variable is a new instance, so reassigning variable after the first yield
                // leaves the LoadCount variable already yielded untouched.
                Variable variable = new Variable(varsPart);
                variable.Type = eDBType.NUMERIC;
                yield return new FormVariable(variable, "LoadCount");

                variable = new Variable(varsPart);
                variable.Type = eDBType.BOOLEAN;
                yield return new FormVariable(variable, "LoadRow");
            }
            // Only a grid that owns its SDT (an SDT grid with no LevelGridSDT) declares one.
            // Sub-level grids reuse the variable of their definer.
            if (GridDefinesSDT())
            {
                var variable = new Variable(varsPart);
                VariableDefinitionHelper.DefineVariableOnSDT(variable, GridSDT.GetKBObject(FormDesignerPart.Model) as SDT);
                yield return new FormVariable(variable, "SDTVariable");
            }
            if (ContainsSelectionVariableInLayout())
            {
                var variable = new Variable(varsPart);
                variable.Type = eDBType.BOOLEAN;
                yield return new FormVariable(variable, "ItemSelected");
            }
        }
    }
}
