// Stand-in for the host IDE SDK: the assemblies the IDE looks types up in (e.g. types named in stored data).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Artech.Common
{
    public static class TypeLoader
    {
        private static readonly List<Assembly> s_assemblies = new List<Assembly>();

        public static void AddAssembly(Assembly assembly)
        {
            if (assembly != null && !s_assemblies.Contains(assembly))
                s_assemblies.Add(assembly);
        }

        /// <summary>The type of that full name in the added assemblies (null when none has it).</summary>
        public static Type GetType(string fullName) => s_assemblies.Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
    }
}
