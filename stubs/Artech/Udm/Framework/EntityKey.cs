// Stand-in for the host IDE SDK: the key of a model entity: its type and id.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Udm.Framework
{
    public class EntityKey : IEquatable<EntityKey>, IComparable<EntityKey>
    {
        public EntityKey(Guid type, int id)
        {
            Type = type;
            Id = id;
        }

        public Guid Type { get; }
        public int Id { get; }

        public bool Equals(EntityKey other) => !ReferenceEquals(other, null) && other.Type == Type && other.Id == Id;
        public override bool Equals(object obj) => Equals(obj as EntityKey);
        public override int GetHashCode() => Type.GetHashCode() ^ Id;
        public int CompareTo(EntityKey other) => other == null ? 1 : (Type == other.Type ? Id.CompareTo(other.Id) : Type.CompareTo(other.Type));
        public override string ToString() => Type + ":" + Id;

        public static bool IsNullOrEmpty(EntityKey key) => key == null || (key.Type == Guid.Empty && key.Id == 0);

        public static bool TryParse(string text, out EntityKey key)
        {
            key = null;
            int i = text?.LastIndexOf(':') ?? -1;
            if (i <= 0 || !Guid.TryParse(text.Substring(0, i), out Guid type) || !int.TryParse(text.Substring(i + 1), out int id))
                return false;
            key = new EntityKey(type, id);
            return true;
        }

        public static EntityKey Parse(string text)
        {
            int i = text.LastIndexOf(':');
            return new EntityKey(new Guid(text.Substring(0, i)), int.Parse(text.Substring(i + 1)));
        }

        public static bool operator ==(EntityKey a, EntityKey b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        public static bool operator !=(EntityKey a, EntityKey b) => !(a == b);
    }
}
