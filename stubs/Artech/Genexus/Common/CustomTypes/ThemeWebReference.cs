// Stand-in for the host IDE SDK: a reference to a theme object.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.CustomTypes
{
    [System.ComponentModel.TypeConverter(typeof(KBObjectReferenceConverter))]
    public class ThemeWebReference : KBObjectReference
    {
        public new static readonly ThemeWebReference None = new ThemeWebReference(KBObjectReference.None.EntityKey);

        public ThemeWebReference(EntityKey key) : base(key) { }

        public ThemeWebReference(KBObject obj) : base(obj.Key) { }

        public EntityKey ObjKey => EntityKey;
        public string ObjName => NameKey?.Name?.ObjectName;
    }
}
