// Stand-in for the host IDE SDK: keys of property definition sets.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Properties
{
    public static class DefinitionsHelper
    {
        public static string GetPropertiesDefinitionKey<T>() => typeof(T).FullName;
    }
}
