// Stand-in for the host IDE SDK: arguments of an object event.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;

namespace Artech.Architecture.Common.Events
{
    public class KBObjectEventArgs : EventArgs
    {
        public KBObjectEventArgs(KBObject obj)
        {
            KBObject = obj;
        }

        public KBObject KBObject { get; }
        public KBModel Model => KBObject?.Model;
        public bool Cancel { get; set; }
    }
}
