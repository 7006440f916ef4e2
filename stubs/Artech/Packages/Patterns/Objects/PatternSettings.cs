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

        /// <summary>The pattern's settings in the model; as the IDE has them for each registered pattern, they are made (with the definition's settings structure: its default attributes and its first elements, such as Objects) when the model has none.</summary>
        public static PatternSettings Get(KBModel model, Guid patternId)
        {
            PatternSettings settings = model?.Objects.OfType<PatternSettings>().FirstOrDefault(s => s.PatternId == patternId);
            PatternDefinition definition = PatternEngine.GetPatternDefinition(patternId);
            // The knowledge base file names no pattern: the settings read from it are the pattern's by the name they are made with.
            if (settings == null && definition != null)
                settings = model?.Objects.OfType<PatternSettings>().FirstOrDefault(s => s.PatternId == Guid.Empty && s.Name == definition.Name + "Settings");
            if (settings != null || model == null || definition?.SettingsStructure == null)
                return settings;
            settings = new PatternSettings(model) { Name = definition.Name + "Settings", PatternId = patternId };
            settings.RootElement = new PatternInstanceElement(definition.SettingsStructure.Name);
            foreach (System.Collections.Generic.KeyValuePair<string, string> attribute in definition.SettingsStructure.Defaults)
                settings.RootElement.Attributes.SetPropertyValue(attribute.Key, attribute.Value);
            foreach (Specification.SpecificationType child in definition.SettingsStructure.Children)
                settings.RootElement.Children.AddNewElement(child.ElementName);
            settings.Save();
            return settings;
        }

        public static PatternSettings Get(KBModel model, PatternDefinition pattern) => pattern == null ? null : Get(model, pattern.Id);
    }
}
