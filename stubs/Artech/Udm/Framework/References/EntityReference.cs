// Stand-in for the host IDE SDK: a reference from one entity to another.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;

namespace Artech.Udm.Framework.References
{
    public class EntityReference
    {
        public EntityReference(KBModel model, EntityKey from, EntityKey to, int linkType, ReferenceType referenceType)
        {
            Model = model;
            From = from;
            To = to;
            LinkType = linkType;
            ReferenceType = referenceType;
        }

        public KBModel Model { get; }
        public EntityKey From { get; }
        public EntityKey To { get; }
        public int LinkType { get; }
        public ReferenceType ReferenceType { get; }
    }
}
