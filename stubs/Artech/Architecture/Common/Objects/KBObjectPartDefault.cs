// Stand-in for the host IDE SDK: the default (generated) content of a part: whether it can be calculated.
using System;

namespace Artech.Architecture.Common.Objects
{
    public class KBObjectPartDefault
    {
        public KBObjectPartDefault(KBObjectPart part)
        {
            Part = part;
        }

        public KBObjectPart Part { get; }
        public bool CanCalculate { get; set; }
        /// <summary>The content the pattern generated for the part (null: none kept).</summary>
        public string Content { get; set; }

        public bool CanCalculateDefault() => CanCalculate;
    }
}
