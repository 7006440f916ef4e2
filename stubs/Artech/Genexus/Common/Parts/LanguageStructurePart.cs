// Stand-in for the host IDE SDK: the translations of a language object.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;

namespace Artech.Genexus.Common.Parts
{
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-9000-000000000105")]
    public class LanguageStructurePart : KBObjectPart
    {
        public LanguageStructurePart(KBObject obj) : base(obj) { }

        public List<Translation> Translations { get; } = new List<Translation>();
    }
}
