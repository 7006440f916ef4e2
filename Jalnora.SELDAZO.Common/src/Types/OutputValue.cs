/*
 * Output with the mask (0, the default) or without it.
 */
namespace Jalnora.SELDAZO.Common.Types
{
    public enum OutputValue
    {
        WithMask,
        WithoutMask
    }
}
