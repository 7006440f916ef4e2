/*
 * Produces a sequence of FormVariable objects from a given VariablesPart.
 */
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public interface IVariablesGenerator
    {
        IEnumerable<FormVariable> GetVariables(VariablesPart varPart);
    }
}
