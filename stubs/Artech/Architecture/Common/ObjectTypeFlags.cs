// Stand-in for the host IDE SDK: the traits of an object type.
using System;

namespace Artech.Architecture.Common
{
    [Flags]
    public enum ObjectTypeFlags
    {
        None = 0,
        Normal = 1,
        Singleton = 2,
        Interface = 4,
        TemplateEditor = 8,
        Publicable = 16,
        ModuleAssociation = 32,
        Referenceable = 64,
        Enabled = 128,
        CanBeAdded = 256,
        CanBeExported = 512,
        HasDefinition = 1024,
        IsUserCreatable = 2048,
    }
}
