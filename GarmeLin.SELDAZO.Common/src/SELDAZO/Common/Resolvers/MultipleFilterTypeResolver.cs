/*
 * Defaults a multiple filter's type from where it is displayed: "MultipleList" when displayIn is
 * Inside, "MultipleCombo" for any other value. Both are non-null, so success is always reported.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.PropertyDefinitions;

namespace GarmeLin.SELDAZO.Common.Resolvers
{
	public class MultipleFilterTypeResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			FilterDisplayIn_Enum filterDisplayIn = properties.GetPropertyValue<FilterDisplayIn_Enum>("displayIn");

			if (filterDisplayIn == FilterDisplayIn_Enum.Inside)
			{
				value = "MultipleList";
			}
			else
			{
				value = "MultipleCombo";
			}

			return value != null;
		}

		public string[] GetDependencies()
		{
			return new string[] { "displayIn" };
		}
	}
}
