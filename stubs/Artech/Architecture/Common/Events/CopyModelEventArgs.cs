// Stand-in for the host IDE SDK: arguments of the event raised after a model is copied.
using System;
using Artech.Architecture.Common.Objects;

namespace Artech.Architecture.Common.Events
{
    public class CopyModelEventArgs : EventArgs
    {
        public CopyModelEventArgs(KBModel fromModel, KBModel toModel)
        {
            FromModel = fromModel;
            ToModel = toModel;
        }

        public KBModel FromModel { get; }
        public KBModel ToModel { get; }
    }
}
