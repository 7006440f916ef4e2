/*
 * Makes a property visible only when the pattern instance that owns the property's element does
 * not have a responsive transaction form. It declares no dependencies, and both members are
 * virtual.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.ValriRex.Editor
{
	public class VisibleIfNotResponsiveResolver : IVisibleResolver
	{
		public virtual string[] GetDependencies()
		{
			return null;
		}

		public virtual bool IsVisible(IPropertyBag properties)
		{
			return !ResponsivePropertiesVisibleResolverHelper.TrnFormInstanceIsResponsive(((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternInstance);
		}
	}
}
