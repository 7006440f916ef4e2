// Stand-in for the host IDE SDK: the object holding the global events of a model.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Architecture.Common.Objects
{
    public static class GlobalEventsHelper
    {
        public const string GlobalEventsName = "GlobalEvents";

        public static string GetGlobalEventsQualifiedName(KBModel model) => GlobalEventsName;
    }
}
