using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.Common.Resolvers
{
	/// <summary>
	/// Where a description sits relative to its control.
	/// </summary>
	public enum DescriptionLayoutValue { Left, Top,
		// Added for part 008 (GarmeLin.SELDAZO.Common), whose code uses these values.
		Simple, Tabular,
		// Added for part 009 (GarmeLin.GarroTix), whose code uses these values.
		Block, Vertical, Column, AboveControl, BOTTOM }
}
