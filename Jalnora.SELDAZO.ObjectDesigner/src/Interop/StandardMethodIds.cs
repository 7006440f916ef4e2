/*
 * String constants for four standard method ids; each value equals its constant's own name.
 */
namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public static class StandardMethodIds
    {
        public const string Start = "Start";
        public const string Refresh = "Refresh";
        public const string Load = "Load";
        public const string ClientStart = "ClientStart";
    }
}
