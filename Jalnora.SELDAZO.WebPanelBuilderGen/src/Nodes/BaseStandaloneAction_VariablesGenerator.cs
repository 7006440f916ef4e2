/*
 * Yields the two form variables each standalone action needs: an ActivityCS variable named by the
 * part's ActivityClassName and an ActionCS variable named by Constants.ActionVar. Being an
 * iterator, it creates them only as it is enumerated.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public partial class BaseStandaloneAction : IVariablesGenerator
    {
        public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
        {
            yield return new FormVariable(FormControls.CreateFormVariable<ActivityCS>(this, variablesPart.ActivityClassName));
            yield return new FormVariable(FormControls.CreateFormVariable<ActionCS>(this, Constants.ActionVar));
        }
    }
}
