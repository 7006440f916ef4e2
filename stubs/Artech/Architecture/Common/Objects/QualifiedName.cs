// Stand-in for the host IDE SDK: an object name with its module.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Architecture.Common.Objects
{
    public class QualifiedName : IEquatable<QualifiedName>
    {
        public const char Separator = '.';

        /// <summary>The qualified name of the object.</summary>
        public QualifiedName(KBObject obj) : this(obj.QualifiedNameString) { }

        public QualifiedName(string qualifiedName)
        {
            qualifiedName = qualifiedName ?? string.Empty;
            int i = qualifiedName.LastIndexOf(Separator);
            ModuleName = i < 0 ? string.Empty : qualifiedName.Substring(0, i);
            ObjectName = i < 0 ? qualifiedName : qualifiedName.Substring(i + 1);
        }

        public QualifiedName(Module module, string objectName) : this(module == null || module.IsRoot ? string.Empty : module.QualifiedNameString, objectName) { }

        /// <summary>The module the name is in (null when no such module exists; the root for an unqualified name).</summary>
        public Module GetModule(KBModel model) => string.IsNullOrEmpty(ModuleName) ? Module.GetRoot(model) : Module.Get(model, new QualifiedName(ModuleName));

        public QualifiedName(string moduleName, string objectName)
        {
            ModuleName = moduleName ?? string.Empty;
            ObjectName = objectName;
        }

        public string ModuleName { get; }
        public string ObjectName { get; }

        public override string ToString() => string.IsNullOrEmpty(ModuleName) ? ObjectName : ModuleName + Separator + ObjectName;
        public bool Equals(QualifiedName other) => other != null && string.Equals(ToString(), other.ToString(), StringComparison.OrdinalIgnoreCase);
        public override bool Equals(object obj) => Equals(obj as QualifiedName);
        public override int GetHashCode() => ToString().ToLowerInvariant().GetHashCode();
    }
}
