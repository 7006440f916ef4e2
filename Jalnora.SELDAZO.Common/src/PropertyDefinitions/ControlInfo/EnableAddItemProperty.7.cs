/*
 * Declares an abstract boolean property that is stored under the "EnableAddItem" name.
 */
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class EnableAddItemProperty : Property<bool>
	{
		public static readonly string PropertyName = "EnableAddItem";
	}
}
