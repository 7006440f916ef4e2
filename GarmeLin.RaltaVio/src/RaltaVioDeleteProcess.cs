/*
 * Declares the pattern's delete process and inherits all behavior from PatternDeleteProcess
 * unchanged.
 */
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;

namespace GarmeLin.RaltaVio
{
	internal class RaltaVioDeleteProcess : PatternDeleteProcess
	{
	}
}
