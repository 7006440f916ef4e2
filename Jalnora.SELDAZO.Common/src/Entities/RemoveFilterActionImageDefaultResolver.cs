/*
 * Defaults an image property to a reference to the model's SELDAZOActionDelete image when one
 * exists, and otherwise reports no default.
 */
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.Common.Entities
{
	internal class RemoveFilterActionImageDefaultResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = null;

			// The image is looked up twice, once for this test and once to take its Key.
			if(Image.Get(ResolverHelper.GetModel(properties), "SELDAZOActionDelete") != null)
			{
				value = new Artech.Architecture.Common.Objects.KBObjectReference(Image.Get(ResolverHelper.GetModel(properties), "SELDAZOActionDelete").Key);
			}
			return value != null;
		}

		public string[] GetDependencies()
		{
			// Returns null rather than an empty array.
			return null;
		}
	}
}
