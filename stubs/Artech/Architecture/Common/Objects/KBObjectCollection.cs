// Stand-in for the host IDE SDK: the objects of a model.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Descriptors;

namespace Artech.Architecture.Common.Objects
{
    public class KBObjectCollection : IEnumerable<KBObject>
    {
        private readonly KBModel m_model;
        private readonly Dictionary<EntityKey, KBObject> m_objects = new Dictionary<EntityKey, KBObject>();
        private int m_lastId;

        public KBObjectCollection(KBModel model)
        {
            m_model = model;
        }

        internal EntityKey NewKey(Guid type) => new EntityKey(type, ++m_lastId);

        /// <summary>Adds an object that already carries a key (as a loader does).</summary>
        public void Add(KBObject obj)
        {
            if (obj.Key == null)
                obj.Key = NewKey(obj.TypeGuid);
            else if (obj.Key.Id > m_lastId)
                m_lastId = obj.Key.Id;
            m_objects[obj.Key] = obj;
        }

        public bool Remove(KBObject obj) => obj.Key != null && m_objects.Remove(obj.Key);

        public KBObject Get(EntityKey key) => key != null && m_objects.TryGetValue(key, out KBObject o) ? o : null;

        /// <summary>The object a reference points to (null when none or not in the model).</summary>
        public KBObject Get(KBObjectReference reference) => reference == null ? null : Get(reference.EntityKey);

        public KBObject Get(Guid type, QualifiedName name) => GetAll(type).FirstOrDefault(o => o.QualifiedName.Equals(name));

        /// <summary>The object of that name among the objects of the types that share the name space given (a type's descriptor Namespace): names are unique within one.</summary>
        public KBObject Get(string objectNamespace, QualifiedName name) =>
            m_objects.Values.FirstOrDefault(o => o.QualifiedName.Equals(name) && Artech.Architecture.Common.Descriptors.KBObjectDescriptor.Get(o.Type)?.Namespace == objectNamespace);

        public IEnumerable<KBObject> GetAll() => m_objects.Values.ToList();

        public IEnumerable<KBObject> GetAll(Guid type) => m_objects.Values.Where(o => o.Type == type).ToList();

        public IEnumerable<T> GetAll<T>() where T : KBObject => m_objects.Values.OfType<T>().ToList();

        public IEnumerable<KBObject> GetByName(string name) => m_objects.Values.Where(o => string.Equals(o.Name, name, StringComparison.OrdinalIgnoreCase)).ToList();

        public int Count => m_objects.Count;

        public IEnumerator<KBObject> GetEnumerator() => GetAll().GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
