// Written for a gap: the interface that every element of the instance, and the instance itself, implements;
// used in some 20 files of this part and declared in none. It extends 008's IK2BInstanceElement with this
// pattern's typed Instance, Parent and Clone, as 011's IRaltaVioInstanceElement does.
using GarmeLin.SELDAZO.Common;

namespace GarmeLin.ValriRex
{
    public interface IValriRexInstanceElement : IK2BInstanceElement
    {
        new ValriRexInstance Instance { get; }

        new IValriRexInstanceElement Parent { get; }

        new IValriRexInstanceElement Clone();
    }
}
