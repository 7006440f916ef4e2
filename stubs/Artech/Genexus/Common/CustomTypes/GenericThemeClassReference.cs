// Stand-in for the host IDE SDK: a reference to a theme class object.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.CustomTypes
{
    [System.ComponentModel.TypeConverter(typeof(KBObjectReferenceConverter))]
    public class GenericThemeClassReference : KBObjectReference
    {
        public new static readonly GenericThemeClassReference None = new GenericThemeClassReference(KBObjectReference.None.EntityKey);

        public GenericThemeClassReference(EntityKey key) : base(key) { }

        public GenericThemeClassReference(KBObject obj) : base(obj?.Key ?? KBObjectReference.None.EntityKey) { }

        public EntityKey ObjKey => EntityKey;
        public string ObjName => NameKey?.Name?.ObjectName;
    }
}
