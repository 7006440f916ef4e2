// The base of ColumnsResponsiveSizesVisibleResolver (src/Editor/EditorResolvers.cs), like its sibling in 012
// (GarmeLin.ValriRex.Editor.VisibleIfResponsiveResolver), for the prompt instance.
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.RaltaVio.Editor
{
	/// <summary>
	/// Shows a property only when the owning prompt instance generates responsive output.
	/// </summary>
	public class VisibleIfResponsiveResolver : IVisibleResolver
	{
		public virtual string[] GetDependencies()
		{
			return null;
		}

		public virtual bool IsVisible(IPropertyBag properties)
		{
			PatternInstanceElementAttributes attributes = properties as PatternInstanceElementAttributes;
			return attributes != null && RaltaVioInstance.FastLoad(attributes.Element.Instance as PatternInstance).IsGeneratingResponsive;
		}
	}
}
