/*
 * Empty abstract BasedOnReference property; it declares no members and sets no name.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Types;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class ItemCategoryProperty : Property<BasedOnReference>
	{
	}
}
