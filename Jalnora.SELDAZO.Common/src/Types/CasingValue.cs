/*
 * Input casing: None (0, the default) or Uppercase.
 */
namespace Jalnora.SELDAZO.Common.Types
{
    public enum CasingValue
    {
        None,
        Uppercase
    }
}
