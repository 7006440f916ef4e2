/*
 * Abstract typed base for properties that hold ResponsiveSizes values; it adds no members of its
 * own.
 */
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Common.Exceptions;
using Artech.LanviRa.Utils;
using Artech.Common.Collections;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.Common
{
	public abstract class ResponsiveSizesProperty : Property<ResponsiveSizes>
	{
	}
}
