// The resolvers that show a property only for responsive (or only for classic) forms ask it
// whether the instance generates a responsive form. The instance says so itself
// (ValriRexInstance.IsGeneratingResponsive, which the preview and the transaction updater read too).
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.ValriRex.Editor
{
	public static class ResponsivePropertiesVisibleResolverHelper
	{
		public static bool TrnFormInstanceIsResponsive(PatternInstance instance)
		{
			return ValriRexInstance.Load(instance).IsGeneratingResponsive;
		}
	}
}
