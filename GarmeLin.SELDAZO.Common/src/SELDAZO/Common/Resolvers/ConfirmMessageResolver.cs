/*
 * Takes the default confirmation message from the model's general settings property
 * "ConfirmMessage", reporting success only when it is not null, and lists "confirm" as its one
 * dependency.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Common.Collections;

namespace GarmeLin.SELDAZO.Common.Resolvers
{
	internal class ConfirmMessageResolver : IDefaultResolver
	{
		#region IDefaultResolver Members

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(ResolverHelper.GetModel(properties));
			value = settings.GetPropertyValue<string>("ConfirmMessage");

			return (value != null);
		}

		#endregion

		#region IResolver Members

		public string[] GetDependencies()
		{
			return new string[] { "confirm" };
		}

		#endregion
	}

}
