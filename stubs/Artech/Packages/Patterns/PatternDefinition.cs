// Stand-in for the host IDE SDK: a pattern known to the IDE (its id, name and the objects it generates).
using System;
using System.Collections.Generic;

namespace Artech.Packages.Patterns
{
    public class PatternDefinition
    {
        public PatternDefinition(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        public Guid Id { get; }
        public string Name { get; }
        public string DefinitionFile { get; set; }
        public List<PatternObject> Objects { get; } = new List<PatternObject>();
        /// <summary>The resources (export files) the pattern ships.</summary>
        public List<Artech.Packages.Patterns.Definition.PatternResource> Resources { get; } = new List<Artech.Packages.Patterns.Definition.PatternResource>();
    }
}
