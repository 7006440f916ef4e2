// Stand-in for the host IDE SDK: arguments of a cancellable model event (e.g. before specifying).
using System;
using Artech.Architecture.Common.Objects;

namespace Artech.Architecture.Common.Events
{
    public class KBModelCancelEventArgs : EventArgs
    {
        public KBModelCancelEventArgs(KBModel model)
        {
            KBModel = model;
        }

        public KBModel KBModel { get; }
        public bool Cancel { get; set; }
    }
}
