// Stand-in for the host IDE SDK: a pattern instance object, applied to a parent object.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;

namespace Artech.Packages.Patterns.Objects
{
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-000000000100")]
    public class PatternInstance : KBObject
    {
        public PatternInstance(KBModel model) : base(model) { }

        /// <summary>The object the instance applies to.</summary>
        public KBObject KBObject => Parent;
    }
}
