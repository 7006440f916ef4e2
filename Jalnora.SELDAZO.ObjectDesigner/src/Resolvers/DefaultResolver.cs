/*
 * Returns the default fixed at construction, whatever the property bag holds, and GetDefaultValue
 * returns true on every call. It has no dependencies, so the default never changes when other
 * properties change.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.ObjectDesigner.Resolvers
{
	public class DefaultResolver : IDefaultResolver
	{
		private readonly object _DefaultValue;
		public DefaultResolver(object defaultValue)
		{
			_DefaultValue = defaultValue;
		}

		#region IDefaultResolver Members

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = _DefaultValue;
			return true;
		}

		public string[] GetDependencies()
		{
			return ResolverHelper.NoDependencies;
		}
		#endregion
	}
}
