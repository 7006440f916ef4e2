// Stand-in for the host IDE SDK: the resolvers of a property definition.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Properties
{
    public class ResolversCollection : List<IResolver>
    {
        public T Get<T>() where T : class, IResolver => this.OfType<T>().FirstOrDefault();
    }
}
