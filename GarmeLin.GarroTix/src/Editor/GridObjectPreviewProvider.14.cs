/*
 * Provides the grid-object variant of the GarroTix preview provider. It passes the given pattern
 * instance element to the base constructor, and each override returns a fixed string: a templates
 * folder path, a variables name and a web form name.
 */
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix.Editor
{
	public class GridObjectPreviewProvider : GarroTixPreviewProvider
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public GridObjectPreviewProvider(PatternInstanceElement e)
			: base(e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetTemplatesPath()
		{
			// This is a relative path with Windows backslash separators.
			return "Packages\\Patterns\\GarroTix\\Templates";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetVariablesDKT()
		{
			return "AllObjectVariables";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetWebFormDKT()
		{
			return "BaseGridObjectWebForm";
		}
	}
}
