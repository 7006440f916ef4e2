/*
 * Declares an abstract string-valued property type that adds no members beyond Property<string>.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo {
  public abstract class ClearSelectionActionCaptionProperty : LanviRa.Utils.Property<string> {
  }
}
