/*
 * Exposes the object generators that an implementer contributes.
 */
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common.Interop
{
    public interface IGenerateObject
    {
        IEnumerable<IObjectGenerator> GetObjectGenerators();
    }
}
