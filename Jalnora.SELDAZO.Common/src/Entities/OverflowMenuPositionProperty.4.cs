/*
 * Declares an enum-valued property and, in its static constructor, sets its property name and
 * shared instance.
 */
using Artech.Architecture.UI.Framework.Services;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.Entities
{
	public class OverflowMenuPositionProperty : Property<OverflowMenuPositionEnum> {
		static OverflowMenuPositionProperty() {
			PropertyName = "OverflowMenuPosition";

			Instance = new OverflowMenuPositionProperty();
		}
	}
}
