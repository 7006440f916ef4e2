// Stand-in for the host IDE SDK: a reference to a language object.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.CustomTypes
{
    [System.ComponentModel.TypeConverter(typeof(KBObjectReferenceConverter))]
    public class LanguageReference : KBObjectReference
    {
        public new static readonly LanguageReference None = new LanguageReference(KBObjectReference.None.EntityKey);

        public LanguageReference(EntityKey key) : base(key) { }

        public LanguageReference(KBObject obj) : base(obj.Key) { }

        public EntityKey ObjKey => EntityKey;
        public string ObjName => NameKey?.Name?.ObjectName;
    }
}
