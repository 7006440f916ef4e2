// Stand-in for the host IDE SDK: the instance generator with nothing of the pattern's own: the instance gets the
// root element its definition's instance structure names, with the structure's default attributes (a pattern's generator fills it).
using System.Collections.Generic;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.Custom
{
    public class DefaultInstanceGenerator : IDefaultInstanceGenerator
    {
        public virtual bool GetDependencies(IList<KBObjectDescriptor> dependencies) => false;

        public virtual void Generate(KBObject baseObject, PatternInstance instance)
        {
            if (instance.PatternPart.RootElement != null || instance.Definition?.InstanceStructure == null)
                return;
            instance.PatternPart.RootElement = new PatternInstanceElement(instance.Definition.InstanceStructure.ElementName ?? instance.Definition.InstanceStructure.Name) { Type = instance.Definition.InstanceStructure.Name, Instance = instance };
            foreach (KeyValuePair<string, string> attribute in instance.Definition.InstanceStructure.Defaults)
                instance.PatternPart.RootElement.Attributes.SetPropertyValue(attribute.Key, attribute.Value);
        }
    }
}
