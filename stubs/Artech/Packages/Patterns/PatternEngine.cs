// Stand-in for the host IDE SDK: the registry of patterns and the entry that applies a pattern instance.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Packages.Patterns.Engine;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns
{
    public static class PatternEngine
    {
        private static readonly List<PatternDefinition> s_definitions = new List<PatternDefinition>();

        /// <summary>Called for each application; a pattern package sets it to generate the instance's objects.</summary>
        public static event Action<PatternInstance, ApplySettings> Applying;

        public static void Register(PatternDefinition definition)
        {
            s_definitions.RemoveAll(d => d.Id == definition.Id);
            s_definitions.Add(definition);
        }

        public static PatternDefinition GetPatternDefinition(Guid id) => s_definitions.FirstOrDefault(d => d.Id == id);

        public static void ApplyPattern(PatternInstance instance, ApplySettings settings) => Applying?.Invoke(instance, settings);
    }
}
