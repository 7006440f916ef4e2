/*
 * Declares an abstract int-valued property type that adds nothing to Property<int>; no range is
 * enforced here.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo {
  public abstract class HeaderMaxVisibleItemsProperty : LanviRa.Utils.Property<int> {
  }
}
