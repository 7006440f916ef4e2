/*
 * Implicit (0, the default) or Explicit decimal separator input.
 */
namespace Jalnora.SELDAZO.Common.Types
{
    public enum DecimalSeparatorInput
    {
        Implicit,
        Explicit
    }
}
