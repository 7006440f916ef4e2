using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Udm.Framework;

namespace Jalnora.SELDAZO.Common.Entities
{
	internal class RemoveFilterActionImageDefaultResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = null;

			// Leaves the default unset when the model has no image with this name; returning false
			// signals that no default was supplied.
			if(Image.Get(ResolverHelper.GetModel(properties), "SELDAZOActionDelete") != null)
			{
				value = new Jalnora.Architecture.Common.Objects.KBObjectReference(Image.Get(ResolverHelper.GetModel(properties), "SELDAZOActionDelete").Key);
			}
			return value != null;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
}
