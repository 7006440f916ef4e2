/*
 * Derives a default web user experience from the model's WebUX property.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.Common.Resolvers
{
	public class DefaultWebUserExperienceResolver: IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = null;

			KBModel model = ResolverHelper.GetModel(properties);
			// Without a model the value stays null; true is returned in every case.
			if (model != null)
			{
				// only check value of existing model
				if (model.GetPropertyValue<string>("WebUX") == "COMPATIBLE")
				{
					// Only the exact string COMPATIBLE selects Compatible; any other WebUX value,
					// null included, falls to Mobile below.
					value = MODEL.WebUserExperience_Enum.Compatible;
				}
				else
				{
					value = MODEL.WebUserExperience_Enum.Mobile;
				}
			}

			return true;
		}

		private readonly string[] _dependencies = new string[] { "Model" };

		public string[] GetDependencies()
		{
			return _dependencies;
		}
	}
}
