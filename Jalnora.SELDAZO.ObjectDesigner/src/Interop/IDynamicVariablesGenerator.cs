/*
 * Contract whose single method returns VariableDefAttribute definitions, each with an id, pattern
 * name, visibility and optional flag.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public interface IDynamicVariablesGenerator
    {
        IEnumerable<VariableDefAttribute> GetDynamicVariables();
    }
}
