// Stand-in for the host IDE SDK: builds the instance a pattern gets when it is applied to an object.
using System.Collections.Generic;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.Custom
{
    public interface IDefaultInstanceGenerator
    {
        /// <summary>Adds the object types the generation needs; false when it needs none.</summary>
        bool GetDependencies(IList<KBObjectDescriptor> dependencies);
        void Generate(KBObject baseObject, PatternInstance instance);
    }
}
