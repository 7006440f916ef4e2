// Stand-in for the host IDE SDK: the resolvers of a property definition (default, values, visible …).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Properties
{
    public class ResolversCollection : List<object>
    {
        public T Get<T>() where T : class => this.OfType<T>().FirstOrDefault();

        public IDefaultResolver DefaultValue { get => Get<IDefaultResolver>(); set => Set(value); }
        public IValuesResolver ValidValues { get => Get<IValuesResolver>(); set => Set(value); }
        public IVisibleResolver Visible { get => Get<IVisibleResolver>(); set => Set(value); }

        /// <summary>Replaces the resolver of that kind.</summary>
        private void Set<T>(T resolver) where T : class
        {
            RemoveAll(r => r is T);
            if (resolver != null)
                Add(resolver);
        }
    }
}
