/*
 * Supplies the model-wide combo selector caption from the general settings as a default value,
 * reporting success only when that caption is not null; GetDependencies returns null rather than
 * an array of property names.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Common.Collections;

namespace GarmeLin.SELDAZO.Common.Resolvers
{
	public class ActionGroupCaptionResolver : IDefaultResolver
	{
		#region IDefaultResolver Members

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(ResolverHelper.GetModel(properties));
			value = settings.ComboSelectorCaption;

			return (value != null);
		}

		#endregion

		#region IResolver Members

		public string[] GetDependencies()
		{
			return null;
		}

		#endregion
	}
}
