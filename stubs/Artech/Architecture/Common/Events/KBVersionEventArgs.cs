// Stand-in for the host IDE SDK: arguments of a version event (e.g. the active version changed).
using System;
using Artech.Architecture.Common.Objects;

namespace Artech.Architecture.Common.Events
{
    public class KBVersionEventArgs : EventArgs
    {
        public KBVersionEventArgs(KBVersion version, KBModel model)
        {
            Version = version;
            Model = model;
        }

        public KBVersion Version { get; }
        public KBModel Model { get; }
    }
}
