// Stand-in for the host IDE SDK: arguments of the event raised after a build.
using System;
using Artech.Architecture.Common.Objects;

namespace Artech.Genexus.Common
{
    public class BuildResultEventArgs : EventArgs
    {
        public BuildResultEventArgs(KBModel model, bool succeeded)
        {
            Model = model;
            Succeeded = succeeded;
        }

        public KBModel Model { get; }
        public bool Succeeded { get; }
    }
}
