// Stand-in for the host IDE SDK: helpers on objects.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Helpers
{
    public static class KBObjectHelper
    {
        /// <summary>True for an object that has only its header (no parts with content).</summary>
        public static bool IsHeaderOnly(KBObject obj) => obj.Parts.Count == 0;
    }
}
