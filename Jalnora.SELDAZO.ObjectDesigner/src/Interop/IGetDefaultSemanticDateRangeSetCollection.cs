/*
 * Contract whose single parameterless method returns a DefaultSemanticDateRangeSetCollection
 * instance.
 */
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public interface IGetDefaultSemanticDateRangeSetCollection
    {
        DefaultSemanticDateRangeSetCollection GetDefaultSemanticDateRangeSetCollection();
    }
}
