/*
 * Contract whose single method returns a sequence of ControlDefAttribute control definitions.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public interface IDynamicControlsGenerator
    {
        IEnumerable<ControlDefAttribute> GetDynamicControls();
    }
}
