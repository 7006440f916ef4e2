// Stand-in for the host IDE SDK: the object events the host raises.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Descriptors;
using Artech.Udm.Framework.References;
using Artech.Architecture.Common.Events;

namespace Artech.Architecture.Common.Objects
{
    public static class KBObjectEvents
    {
        public static event EventHandler<KBObjectEventArgs> AfterSave;
        public static event EventHandler<KBObjectEventArgs> AfterDelete;

        public static void RaiseAfterSave(KBObject obj) => AfterSave?.Invoke(obj, new KBObjectEventArgs(obj));
        public static void RaiseAfterDelete(KBObject obj) => AfterDelete?.Invoke(obj, new KBObjectEventArgs(obj));
    }
}
