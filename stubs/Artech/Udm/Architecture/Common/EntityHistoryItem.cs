// Stand-in for the host IDE SDK: an entry of an entity's history: the operation and when it happened.
using System;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;

namespace Artech.Udm.Architecture.Common
{
    public class EntityHistoryItem
    {
        public EntityHistoryItem(EntityKey key, KBModel model, HistoryOperation operation, DateTime timestamp)
        {
            Key = key;
            Model = model;
            Operation = operation;
            Timestamp = timestamp;
        }

        public EntityKey Key { get; }
        public KBModel Model { get; }
        public HistoryOperation Operation { get; }
        public DateTime Timestamp { get; }
    }
}
