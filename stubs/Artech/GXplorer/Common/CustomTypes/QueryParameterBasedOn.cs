// Stand-in for the host IDE SDK: what a query parameter is based on (an attribute or domain, by key).
using System;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;

namespace Artech.GXplorer.Common.CustomTypes
{
    public class QueryParameterBasedOn
    {
        public QueryParameterBasedOn(KBModel model, EntityKey key)
        {
            Model = model;
            Key = key;
        }

        public KBModel Model { get; }
        public EntityKey Key { get; }
    }
}
