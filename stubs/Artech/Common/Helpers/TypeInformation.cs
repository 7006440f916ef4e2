// Stand-in for the host IDE SDK: reflection helpers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Helpers
{
    public static class TypeInformation
    {
        public static T GetAttribute<T>(System.Reflection.Assembly assembly) where T : Attribute => (T)Attribute.GetCustomAttribute(assembly, typeof(T));
    }
}
