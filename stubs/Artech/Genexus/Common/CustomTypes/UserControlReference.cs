// Stand-in for the host IDE SDK: a reference to a user control object (a grid's custom render, for one).
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;

namespace Artech.Genexus.Common.CustomTypes
{
    [System.ComponentModel.TypeConverter(typeof(KBObjectReferenceConverter))]
    public class UserControlReference : KBObjectReference
    {
        public UserControlReference(EntityKey key) : base(key) { }

        public UserControlReference(KBObject obj) : base(obj.Key) { }
    }
}
