// Stand-in for the host IDE SDK: an object identified by type and qualified name.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Descriptors;

namespace Artech.Architecture.Common.Objects
{
    public class KBObjectNameKey
    {
        public KBObjectNameKey(KBModel model, Guid type, QualifiedName name)
        {
            Model = model;
            Type = type;
            Name = name;
        }

        public KBModel Model { get; }
        public Guid Type { get; }
        public QualifiedName Name { get; }
        public QualifiedName QualifiedName => Name;

        public override string ToString() => KBObjectDescriptor.Get(Type)?.Name + ":" + Name;

        /// <summary>Parses "TypeName:Module.Name" (or a bare name of an object present in the model).</summary>
        public static bool TryParse(string text, KBModel model, out KBObjectNameKey key)
        {
            key = null;
            if (string.IsNullOrWhiteSpace(text))
                return false;
            int i = text.IndexOf(':');
            if (i > 0)
            {
                KBObjectDescriptor d = KBObjectDescriptor.Get(text.Substring(0, i));
                if (d == null)
                    return false;
                key = new KBObjectNameKey(model, d.Id, new QualifiedName(text.Substring(i + 1)));
                return true;
            }
            var name = new QualifiedName(text);
            KBObject obj = model?.Objects.GetAll().FirstOrDefault(o => o.QualifiedName.Equals(name));
            if (obj == null)
                return false;
            key = new KBObjectNameKey(model, obj.Type, name);
            return true;
        }

        /// <summary>The key of an object: its model, type and qualified name.</summary>
        public KBObjectNameKey(KBObject obj) : this(obj.Model, obj.Type, obj.QualifiedName) { }
    }
}
