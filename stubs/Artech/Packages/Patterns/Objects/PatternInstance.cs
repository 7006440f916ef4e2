// Stand-in for the host IDE SDK: a pattern instance object, applied to a parent object.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Packages.Patterns;

namespace Artech.Packages.Patterns.Objects
{
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-000000000100")]
    public class PatternInstance : PatternBaseData
    {
        public PatternInstance(KBModel model) : base(model) { }

        /// <summary>The element attribute set while an element is written (the elements' SaveTo sets and resets it).</summary>
        public const string PatternInstanceElementIsSerializing = "PatternInstanceElementIsSerializing";

        /// <summary>A new instance of the pattern with that id, holding the root element its definition names.</summary>
        public PatternInstance(KBModel model, Guid patternId) : this(model)
        {
            PatternPart.Definition = PatternEngine.GetPatternDefinition(patternId);
            new Custom.DefaultInstanceGenerator().Generate(null, this); // it holds the root element its definition names
        }

        /// <summary>The object the instance applies to.</summary>
        public KBObject KBObject => Parent;

        public enum OpenOptions
        {
            Open,
            NoOpen,
            Complete,
            IgnoreRedirections,
            NotOpenChildren,
            AutomaticFix,
        }

        public static IEnumerable<PatternInstance> GetInstances(KBModel model, PatternDefinition definition) => GetInstances(model, definition, OpenOptions.Open);

        public static IEnumerable<PatternInstance> GetInstances(KBModel model, PatternDefinition definition, OpenOptions options) =>
            model == null || definition == null ? Enumerable.Empty<PatternInstance>() : model.Objects.OfType<PatternInstance>().Where(i => i.Definition?.Id == definition.Id).ToList();

        /// <summary>The instance of the given pattern applied to an object, if any.</summary>
        public static PatternInstance Get(KBObject parent, Guid patternId) =>
            parent?.Model?.Objects.OfType<PatternInstance>().FirstOrDefault(i => i.Parent == parent && i.Definition?.Id == patternId);

        /// <summary>The key of the object the instance applies to.</summary>
        public EntityKey ParentKey => Parent?.Key;

        /// <summary>The key of the object the instance applies to, as set (the parent's key unless set otherwise).</summary>
        public EntityKey KBObjectKey
        {
            get { return m_KBObjectKey ?? ParentKey; }
            set { m_KBObjectKey = value; }
        }
        private EntityKey m_KBObjectKey;

        /// <summary>The object that holds the instance's data: the instance itself.</summary>
        public KBObject OwnerObject => this;
        /// <summary>The objects the instance's last build generated (none before it is built).</summary>
        public List<KBObject> GeneratedObjects { get; } = new List<KBObject>();
        /// <summary>When the instance was last built (read by patterns through reflection, as the IDE keeps it internal).</summary>
        internal TimestampData LastInstanceGeneration { get; } = new TimestampData();
    }
}

