// Stand-in for the host IDE SDK: resolves the default theme class of a control's Class property.
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Resolvers
{
    public class ControlClassDefaultResolver : IDefaultResolver
    {
        /// <summary>The stand-in keeps no per-control default classes of a theme: no value is resolved, and the property's declared default stays.</summary>
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            value = null;
            return false;
        }

        public string[] GetDependencies() => ResolverHelper.NoDependencies;
    }
}
