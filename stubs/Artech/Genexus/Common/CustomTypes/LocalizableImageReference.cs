// Stand-in for the host IDE SDK: a reference to an image object.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.CustomTypes
{
    [System.ComponentModel.TypeConverter(typeof(KBObjectReferenceConverter))]
    public class LocalizableImageReference : KBObjectReference
    {
        public new static readonly LocalizableImageReference None = new LocalizableImageReference(KBObjectReference.None.EntityKey);

        public LocalizableImageReference(EntityKey key) : base(key) { }

        public LocalizableImageReference(KBObject obj) : base(obj.Key) { }

        public EntityKey ObjKey => EntityKey;
        public string ObjName => NameKey?.Name?.ObjectName;

        /// <summary>The image's key as text, as EntityKey.TryParse reads it back.</summary>
        public string KeyString => EntityKey?.ToString();
    }
}
