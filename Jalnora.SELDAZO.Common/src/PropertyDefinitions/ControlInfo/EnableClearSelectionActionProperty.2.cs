/*
 * Declares an abstract bool-valued property type with no members of its own beyond Property<bool>.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo {
  public abstract class EnableClearSelectionActionProperty : LanviRa.Utils.Property<bool> {
  }
}
