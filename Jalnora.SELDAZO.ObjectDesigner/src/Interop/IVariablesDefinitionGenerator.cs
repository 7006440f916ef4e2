/*
 * Extends IVariablesGenerator, so implementers supply both GetVariables overloads: one taking a
 * VariablesPart, and one returning VariableDefinition items.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public interface IVariablesDefinitionGenerator : IVariablesGenerator
    {
        IEnumerable<VariableDefinition> GetVariables();
    }
}
