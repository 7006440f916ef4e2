// Stand-in for the host IDE SDK: a reference to an object, by key or by name.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Descriptors;
using Artech.Udm.Framework.References;

namespace Artech.Architecture.Common.Objects
{
    [System.ComponentModel.TypeConverter(typeof(KBObjectReferenceConverter))]
    public class KBObjectReference
    {
        public static readonly KBObjectReference None = new KBObjectReference(new EntityKey(Guid.Empty, 0));

        public KBObjectReference() : this(new EntityKey(Guid.Empty, 0)) { }

        public KBObjectReference(EntityKey key)
        {
            EntityKey = key;
        }

        public KBObjectReference(KBObjectNameKey nameKey)
        {
            NameKey = nameKey;
            KBObject obj = nameKey.Model?.Objects.Get(nameKey.Type, nameKey.Name);
            EntityKey = obj?.Key ?? new EntityKey(nameKey.Type, 0);
        }

        /// <summary>A reference to the object; one not saved yet gets here the key it is saved under.</summary>
        public KBObjectReference(KBObject obj) : this(obj.Key ?? (obj.Key = obj.Model.Objects.NewKey(obj.TypeGuid))) { }

        public EntityKey EntityKey { get; }
        public KBObjectNameKey NameKey { get; }
        public Guid Type => EntityKey.Type;
        public int Id => EntityKey.Id;

        /// <summary>The key written as text (type:id), as EntityKey.Parse reads it.</summary>
        public string KeyString => EntityKey.ToString();

        public KBObject GetObject(KBModel model) => KBObject.Get(model, EntityKey);

        public KBObject GetKBObject(KBModel model) => GetObject(model);
        public T GetKBObject<T>(KBModel model) where T : KBObject => GetObject(model) as T;

        public static bool IsNone(KBObjectReference reference) => reference == null || (reference.EntityKey.Id == 0 && reference.NameKey == null);

        public string GetFullQualifiedName(KBModel model) => GetObject(model)?.QualifiedNameString ?? NameKey?.Name?.ToString();

        public string GetName(KBModel model) => GetObject(model)?.Name ?? NameKey?.Name?.ObjectName;

        public override bool Equals(object obj) => obj is KBObjectReference r && r.EntityKey == EntityKey;
        public override int GetHashCode() => EntityKey.GetHashCode();
        public override string ToString() => EntityKey.ToString();

        public static bool operator ==(KBObjectReference a, KBObjectReference b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        public static bool operator !=(KBObjectReference a, KBObjectReference b) => !(a == b);
    }
}
