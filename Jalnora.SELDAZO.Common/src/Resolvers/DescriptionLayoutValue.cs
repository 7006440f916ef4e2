/*
 * Eleven description layouts with Left at 0; BOTTOM is upper case, so Enum.Parse without
 * ignoreCase needs that exact spelling.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.Common.Resolvers
{
	public enum DescriptionLayoutValue { Left, Top,
		Simple, Tabular,
		Block, Vertical, Column, AboveControl, BOTTOM,
		Auto, NoDescriptionLayout }
}
