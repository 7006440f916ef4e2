// Stand-in for the host IDE SDK: the services registry, handing out the services the stand-in holds by their interface.
using System;
using System.Collections.Generic;

namespace Artech.Architecture.Common.Services
{
    public static class Services
    {
        private static readonly Dictionary<Type, Func<object>> s_services = new Dictionary<Type, Func<object>>
        {
            [typeof(Artech.Architecture.BL.Framework.Services.IKnowledgeManagerService)] = () => Artech.Architecture.BL.Framework.Services.BLServices.KnowledgeManager,
        };

        /// <summary>The service registered under T (default when none).</summary>
        public static T GetService<T>() => s_services.TryGetValue(typeof(T), out Func<object> service) ? (T)service() : default(T);
    }
}
