// Stand-in for the host IDE SDK: a reference to a web panel object.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.CustomTypes
{
    [System.ComponentModel.TypeConverter(typeof(KBObjectReferenceConverter))]
    public class WebPanelReference : KBObjectReference
    {
        public new static readonly WebPanelReference None = new WebPanelReference(KBObjectReference.None.EntityKey);

        public WebPanelReference(EntityKey key) : base(key) { }

        public WebPanelReference(KBObject obj) : base(obj.Key) { }

        public EntityKey ObjKey => EntityKey;
        public string ObjName => NameKey?.Name?.ObjectName;

        /// <summary>A reference to no web panel.</summary>
        public WebPanelReference() : base() { }
    }
}
