/*
 * Base for resolvers whose default is the model-wide "GenerateGridSettings" flag and whose
 * visibility is left to subclasses through IsGeneratingResponsive. The boxed flag is never null,
 * so the default always reports success.
 */
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;

namespace GarmeLin.SELDAZO.Common.Resolvers
{
	public abstract class PatternGenerateGridSettingsResolver : IDefaultResolver, IVisibleResolver
	{
		#region IDefaultResolver Members

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(ResolverHelper.GetModel(properties));
			value = settings.GetPropertyValue<bool>("GenerateGridSettings");

			return value != null;
		}

		#endregion

		#region IResolver Members

		public string[] GetDependencies()
		{
			return null;
		}

		#endregion

		#region IVisibleResolver Members

		public bool IsVisible(IPropertyBag properties)
		{
			return this.IsGeneratingResponsive(properties);
		}

		#endregion

		/// <summary>
		/// Subclasses decide visibility on their own; returning false hides the property whatever
		/// the flag holds.
		/// </summary>
		public abstract bool IsGeneratingResponsive(IPropertyBag properties);
	}

}
