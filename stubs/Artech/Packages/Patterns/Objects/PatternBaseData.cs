// Stand-in for the host IDE SDK: what a pattern instance and a pattern's settings have in common: a KB object whose
// pattern part holds its element tree.
using Artech.Architecture.Common.Objects;

namespace Artech.Packages.Patterns.Objects
{
    public abstract class PatternBaseData : KBObject
    {
        protected PatternBaseData(KBModel model) : base(model)
        {
            PatternPart = new PatternInstancePart(this);
        }

        public PatternInstancePart PatternPart { get; }

        public PatternDefinition Definition => PatternPart.Definition;

        /// <summary>The object the instance (or settings) belongs to.</summary>
        public KBObject ParentObject => Parent;
    }
}
