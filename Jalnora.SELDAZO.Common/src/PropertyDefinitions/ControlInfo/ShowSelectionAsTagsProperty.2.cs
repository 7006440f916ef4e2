/*
 * Declares an abstract bool-valued property type whose behaviour all comes from Property<bool>.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo {
  public abstract class ShowSelectionAsTagsProperty : LanviRa.Utils.Property<bool> {
  }
}
