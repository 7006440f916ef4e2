/*
 * Defaults rows per page to the Page value of the prompt grid in RaltaVioSettings, taken from the
 * model of the owner element's pattern instance. No dependencies are declared.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.RaltaVio.Editor
{
	internal class RowsPerPageResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			PropertyManager pm = (properties) as PropertyManager;
			PatternInstanceElementAttributes attribute = pm.Owner as PatternInstanceElementAttributes;
			PatternInstance pi = attribute.Element.Instance as PatternInstance;
			value = RaltaVioSettings.Get(pi.Model).Grid.PromptGrid.Page;
			return value != null;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
}
