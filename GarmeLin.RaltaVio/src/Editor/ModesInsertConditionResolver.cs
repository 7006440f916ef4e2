/*
 * Shows the property only while the boolean "Insert" property is set. "Insert" is listed as the
 * one dependency, so visibility follows that flag.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common;


namespace GarmeLin.RaltaVio.Editor
{
	internal class ModesInsertConditionResolver : IVisibleResolver
	{
		public bool IsVisible(IPropertyBag properties)
		{
			bool isInsertSelected = properties.GetPropertyValue<bool>("Insert");
			return isInsertSelected;
		}

		public string[] GetDependencies()
		{
			return new string[]
			{
				"Insert",
			};
		}
	}
}
