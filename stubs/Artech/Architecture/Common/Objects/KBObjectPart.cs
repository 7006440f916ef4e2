// Stand-in for the host IDE SDK: a part of an object (its form, variables, rules, source …).
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Descriptors;
using Artech.Udm.Framework.References;

namespace Artech.Architecture.Common.Objects
{
    public abstract class KBObjectPart : PropertiesObject
    {
        protected KBObjectPart(KBObject obj)
        {
            KBObject = obj;
            obj?.Parts.Add(this);
        }

        public KBObject KBObject { get; }
        public KBModel Model => KBObject?.Model;

        /// <summary>The .NET type's [Guid] is the part type.</summary>
        public virtual Guid Type => GetType().GUID;
        public virtual string Name => GetType().Name;
        public bool Dirty { get; set; }

        public string GetFullName() => KBObject?.QualifiedNameString + "." + Name;

        /// <summary>The part's content as text, for export files (null: the part has none to write).</summary>
        public virtual string SerializedContent { get => null; set { } }
    }
}
