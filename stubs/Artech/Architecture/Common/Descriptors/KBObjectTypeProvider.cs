// Stand-in for the host IDE SDK: the provider of the object types of a package (names new objects of a type).
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;

namespace Artech.Architecture.Common.Descriptors
{
    public class KBObjectTypeProvider
    {
        /// <summary>A name for a new object: the name given (the type's name when none) when no object of the model has it, else the name followed by the first number that makes it free.</summary>
        public string GetDefaultName(KBModel model, string name, KBObjectDescriptor descriptor)
        {
            string baseName = string.IsNullOrEmpty(name) ? descriptor?.Name : name;
            if (model == null)
                return baseName;
            var taken = new System.Collections.Generic.HashSet<string>(model.Objects.GetAll().Select(o => o.Name), StringComparer.OrdinalIgnoreCase);
            if (!taken.Contains(baseName))
                return baseName;
            int n = 1;
            while (taken.Contains(baseName + n))
                n++;
            return baseName + n;
        }

        /// <summary>A name for a new object of the type (the type's name, numbered when taken).</summary>
        public string GetDefaultName(KBModel model, KBObjectDescriptor descriptor) => GetDefaultName(model, null, descriptor);
    }
}
