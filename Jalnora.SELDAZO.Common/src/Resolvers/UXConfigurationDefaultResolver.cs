/*
 * Picks a default property value from the default UX configuration setting. The value is one of
 * three given at construction: one for Orion, one for Flat, and one for any other setting.
 */
#region Using Directives

using LanviRa.Utils.PropertiesDefinition;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Architecture.Common.Objects;

#endregion
namespace Jalnora.SELDAZO.Common.Resolvers
{
	public class UXConfigurationDefaultResolver : IDefaultResolver
	{
        private readonly string[] _dependencies;
        private readonly object _orionValue;
        private readonly object _flatValue;
        private readonly object _modernValue;

        public UXConfigurationDefaultResolver(object orionValue, object flatValue, object modernValue)
		{
            _dependencies = new[] { "Model" };
            _orionValue = orionValue;
            _flatValue = flatValue;
            _modernValue = modernValue;
        }

		#region IDefaultResolver Members

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = null;

			// Without a model, value stays null but true is returned, so none of the three values
			// is used.
			KBModel model = ResolverHelper.GetModel(properties);
			if(model == null)
			{
				return true;
			}

			// Reads the setting from the same property bag. For example, Flat yields flatValue,
			// and anything other than Orion or Flat falls through to modernValue. A null choice
			// makes the method return false.
			if (DefaultUxConfigurationProperty.Instance.GetValue(properties) == LanviRa.Utils.PropertiesDefinition.DefaultUXConfiguration.SELDAZOOrion)
            {
                value = _orionValue;
            }
			else if(DefaultUxConfigurationProperty.Instance.GetValue(properties) == LanviRa.Utils.PropertiesDefinition.DefaultUXConfiguration.SELDAZOFlat)
			{
				value = _flatValue;
			}
			else
			{
				value = _modernValue;
			}
			return value != null;
		}

		public string[] GetDependencies()
		{
            return _dependencies;
		}

		#endregion
	}
}
