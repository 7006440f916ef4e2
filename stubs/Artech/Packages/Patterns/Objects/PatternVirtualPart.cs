// Stand-in for the host IDE SDK: the part of an object that lists the patterns applied to it (the part type 001's
// Compatibility.GetPatternVirtualPart looks up), one item per pattern.
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;

namespace Artech.Packages.Patterns.Objects
{
    public class PatternVirtualPart : KBObjectPart
    {
        public static readonly Guid PartType = new Guid("D8074EF1-17D8-0000-0002-B49C0F0C02F3");

        public PatternVirtualPart(KBObject obj) : base(PartType, obj) { }

        public List<PatternVirtualPartItem> Items { get; } = new List<PatternVirtualPartItem>();
    }

    public class PatternVirtualPartItem
    {
        public PatternDefinition Pattern { get; set; }

        /// <summary>Whether the pattern is applied to the object.</summary>
        public bool ApplyPattern { get; set; } = true;

        /// <summary>The object's instance of the pattern.</summary>
        public PatternInstance PatternInstance { get; set; }
    }
}
