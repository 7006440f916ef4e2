// Stand-in for the host IDE SDK: makes a property read-only (or not), whatever the other values.
using Artech.Common.Properties;

namespace Artech.Common.Properties.Resolvers
{
    public class ReadOnlyResolver : IReadOnlyResolver
    {
        private readonly bool m_readOnly;

        public ReadOnlyResolver(bool readOnly)
        {
            m_readOnly = readOnly;
        }

        public bool IsReadOnly(IPropertyBag properties) => m_readOnly;
        public string[] GetDependencies() => new string[0];
    }
}
