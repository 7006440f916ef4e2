// Stand-in for the host IDE SDK: the settings object of a pattern in a model.
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;

namespace Artech.Packages.Patterns.Objects
{
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-000000000101")]
    public class PatternSettings : PatternBaseData
    {
        public PatternSettings(KBModel model) : base(model) { }

        private Guid m_patternId;

        /// <summary>The pattern the settings belong to (its definition, once registered).</summary>
        public Guid PatternId
        {
            get => Definition?.Id ?? m_patternId;
            set
            {
                m_patternId = value;
                PatternPart.Definition = PatternEngine.GetPatternDefinition(value);
            }
        }

        public PatternInstanceElement RootElement { get => PatternPart.RootElement; set => PatternPart.RootElement = value; }

        public static PatternSettings Get(KBModel model, Guid patternId) => model?.Objects.OfType<PatternSettings>().FirstOrDefault(s => s.PatternId == patternId);

        public static PatternSettings Get(KBModel model, PatternDefinition pattern) => pattern == null ? null : Get(model, pattern.Id);
    }
}
