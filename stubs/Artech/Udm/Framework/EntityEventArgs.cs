// Stand-in for the host IDE SDK: the entity an event is about.
using System;

namespace Artech.Udm.Framework
{
    public class EntityEventArgs : EventArgs
    {
        public EntityEventArgs(Entity entity)
        {
            Entity = entity;
        }

        public Entity Entity { get; }
    }
}
