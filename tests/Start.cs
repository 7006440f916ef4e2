using System;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Packages;

namespace Tests
{
    static class Start
    {
        // Creates a package as the start does: by its type, then Initialize and PostInitialize; the object types it declares are registered.
        public static T CreatePackage<T>() where T : AbstractPackage
        {
            var package = (T)Activator.CreateInstance(typeof(T));
            package.Initialize(null);
            package.PostInitialize();
            foreach (KBObjectDescriptor descriptor in package.GetKBObjectDescriptors())
                KBObjectDescriptor.Register(descriptor);
            return package;
        }
    }
}
