// Stand-in for the host IDE SDK: the part of an object that lists the patterns applied to it (the part type 001's
// Compatibility.GetPatternVirtualPart looks up), one item per registered pattern: the object's instance of it, applied, or
// a new one, not applied. Saving the part saves the instances applied, then the object.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;

namespace Artech.Packages.Patterns.Objects
{
    public class PatternVirtualPart : KBObjectPart
    {
        public static readonly Guid PartType = new Guid("D8074EF1-17D8-0000-0002-B49C0F0C02F3");

        public PatternVirtualPart(KBObject obj) : base(PartType, obj) { }

        private List<PatternVirtualPartItem> m_items;

        public List<PatternVirtualPartItem> Items => m_items ?? (m_items = PatternEngine.GetPatternDefinitions().Select(NewItem).ToList());

        private PatternVirtualPartItem NewItem(PatternDefinition pattern)
        {
            PatternInstance instance = PatternInstance.Get(KBObject, pattern.Id);
            return new PatternVirtualPartItem { Pattern = pattern, ApplyPattern = instance != null, PatternInstance = instance ?? new PatternInstance(KBObject.Model, pattern.Id) { Name = KBObject.Name + "_" + pattern.Name, Parent = KBObject } };
        }

        public override void Save()
        {
            foreach (PatternVirtualPartItem item in Items.Where(i => i.ApplyPattern))
                item.PatternInstance.Save();
            base.Save();
        }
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
