/*
 * Lists the form variables the grid needs, chosen by the same GridType that picks the Load code,
 * so the variables that code references get declared. Results are yielded lazily under the ids
 * declared by the VariableDef attributes on the class, and one grid can yield several groups.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    public partial class BaseGridNode
    {
        #region IVariablesGenerator

        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            GridType_Enum gridType = this.GridType;
            // A data-provider grid gets an item variable typed on the provider's OutputSDT: the
            // whole SDT when OutputCollection is true, otherwise the level named by the SDT root's
            // CollectionItemName.
            if (gridType == GridType_Enum.DataProviderGrid)
            {
                KBModel model = this.FormDesignerPart.Model;
                DataProvider provider = this.DataProvider.GetKBObject(model) as DataProvider;
                SDT sdtObject = provider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
                bool outputIsCollection = provider.GetPropertyValue<bool>("OutputCollection");

                Variable varLoadCountOnSdt = new Variable(varsPart);
                if (outputIsCollection)
                {
                    VariableDefinitionHelper.DefineVariableOnSDT(varLoadCountOnSdt, sdtObject);
                }
                else
                {
                    string sdtLevelName = sdtObject.SDTStructure.Root.CollectionItemName;
                    VariableDefinitionHelper.DefineVariableOnSDTLevel(varLoadCountOnSdt, sdtObject, sdtLevelName);
                }

                yield return new FormVariable(varLoadCountOnSdt, "DataProviderSdtItem");
            }

            // LoadCount (integer) and LoadRow (boolean) are declared only for the two types whose
            // Load code uses them, the inferred for-each and data-provider loops.
            if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
            {
                Variable varLoadCount = new Variable(varsPart);
                varLoadCount.Type = eDBType.INT;
                yield return new FormVariable(varLoadCount, "LoadCount");

                Variable varLoadRow = new Variable(varsPart);
                varLoadRow.Type = eDBType.Boolean;
                yield return new FormVariable(varLoadRow, "LoadRow");
            }

            // The SDT variable exists only when GridDefinesSDT holds, meaning an SDT grid with no
            // LevelGridSDT; other grids reach their items through GetMainSDT.
            if (this.GridDefinesSDT())
            {
                Variable sdtVariable = new Variable(varsPart);
                SDT sdt = this.GridSDT.GetKBObject(FormDesignerPart.Model) as SDT;
                VariableDefinitionHelper.DefineVariableOnSDT(sdtVariable, sdt);
                yield return new FormVariable(sdtVariable, "SDTVariable");
            }

            if (this.ContainsSelectionVariableInLayout())
            {
                Variable varItemSelected = new Variable(varsPart);
                varItemSelected.Type = eDBType.Boolean;
                yield return new FormVariable(varItemSelected, "ItemSelected");
            }
        }

        #endregion
    }
}
