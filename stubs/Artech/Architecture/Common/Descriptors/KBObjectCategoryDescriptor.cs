// Stand-in for the host IDE SDK: a category (folder) of objects declared by a package.
using System;
using System.Drawing;

namespace Artech.Architecture.Common.Descriptors
{
    public class KBObjectCategoryDescriptor
    {
        public KBObjectCategoryDescriptor(Guid id, string name, Icon icon)
        {
            Id = id;
            Name = name;
            Icon = icon;
        }

        public Guid Id { get; }
        public string Name { get; }
        public Icon Icon { get; }
    }
}
