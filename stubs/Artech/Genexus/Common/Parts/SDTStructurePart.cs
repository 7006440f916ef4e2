// Stand-in for the host IDE SDK: the structure part of a structured data type.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts.SDT;

namespace Artech.Genexus.Common.Parts
{
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-9000-000000000006")]
    public class SDTStructurePart : KBObjectPart
    {
        public SDTStructurePart(KBObject obj) : base(obj)
        {
            Root = new SDTLevel(this) { Name = obj?.Name };
        }

        public SDTLevel Root { get; set; }
    }
}
