// Stand-in for the host IDE SDK: arguments of a cancellable object event (before an object is saved).
using Artech.Architecture.Common.Objects;

namespace Artech.Architecture.Common.Events
{
    public class KBObjectCancelEventArgs : KBObjectEventArgs
    {
        public KBObjectCancelEventArgs(KBObject obj) : base(obj)
        {
        }
    }
}
