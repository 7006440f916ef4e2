// Stand-in for the host IDE SDK: the screen template (source) of a user control object.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;

namespace Artech.Genexus.Common.Parts
{
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-9000-000000000106")]
    public class UserControlScreenTemplatePart : SourcePart
    {
        public UserControlScreenTemplatePart(KBObject obj) : base(obj) { }
    }
}
