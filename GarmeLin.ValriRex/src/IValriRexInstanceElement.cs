// The interfaces that every element of the instance (and the instance itself) and every element of
// the settings implement; used in some 20 files of this part. The instance's extends 008's
// IK2BInstanceElement with this pattern's typed Instance, Parent and Clone, as 011's IRaltaVioInstanceElement does;
// the settings' gives the settings, the parent and a copy, as 011's IRaltaVioSettingsElement does.
using GarmeLin.SELDAZO.Common;

namespace GarmeLin.ValriRex
{
    public interface IValriRexInstanceElement : IK2BInstanceElement
    {
        new ValriRexInstance Instance { get; }

        new IValriRexInstanceElement Parent { get; }

        new IValriRexInstanceElement Clone();
    }

    public interface IValriRexSettingsElement
    {
        ValriRexSettings Settings { get; }

        IValriRexSettingsElement Parent { get; }

        IValriRexSettingsElement Clone();
    }
}
