/*
 * Makes a property visible only when the owning pattern instance has a responsive transaction
 * form. Subclasses such as ColumnsResponsiveSizesVisibleResolver extend its virtual members.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.ValriRex.Editor
{
	public class VisibleIfResponsiveResolver : IVisibleResolver
	{
		public virtual string[] GetDependencies()
		{
			return null;
		}

		public virtual bool IsVisible(IPropertyBag properties)
		{
			return ResponsivePropertiesVisibleResolverHelper.TrnFormInstanceIsResponsive(((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternInstance);
		}
	}
}
