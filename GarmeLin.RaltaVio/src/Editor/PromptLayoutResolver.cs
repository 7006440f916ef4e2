/*
 * Defaults to a new reference to the prompt layout from RaltaVioSettings for the element's model.
 * Since a reference is always created, true is always returned. The property is visible only when
 * not generating responsive output.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.RaltaVio.Editor
{
	internal class PromptLayoutResolver : IDefaultResolver, IVisibleResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			PropertyManager pm = (properties) as PropertyManager;
			PatternInstanceElementAttributes attribute = pm.Owner as PatternInstanceElementAttributes;
			PatternInstance pi = attribute.Element.Instance as PatternInstance;
			value = new KBObjectReference(RaltaVioSettings.Get(pi.Model).Layout.PromptLayout);

			return value != null;
		}

		public string[] GetDependencies()
		{
			return null;
		}

		public bool IsVisible(IPropertyBag properties)
		{
			return !ResolversHelper.IsGeneratingResponsive(properties);
		}
	}
}
