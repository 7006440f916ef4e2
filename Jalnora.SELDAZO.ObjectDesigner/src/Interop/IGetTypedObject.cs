/*
 * Contract whose single method returns an ITypedObject for the implementer.
 */
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public interface IGetTypedObject
    {
        ITypedObject GetTypedObject();
    }
}
