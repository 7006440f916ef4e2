/*
 * Contributes the layout's form variables: a Grid layout yields one Boolean variable tied to the
 * Selected id, and any other layout type yields none.
 */
using System.Collections.Generic;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    public partial class LayoutDefinitionRootNode
    {
        #region IVariablesGenerator Members

        // Return form variables
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Add selected variable only for Grid layouts
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
            {
                // Created against the passed part and given the Boolean type; no name is set here,
                // and the FormVariable pairs it with the Selected id declared on the class.
                Variable selectedVar = new Variable(varPart);
                selectedVar.Type = eDBType.BOOLEAN;
                yield return new FormVariable(selectedVar, "Selected");
            }
        }
        #endregion IVariablesGenerator Members
    }
}
