/*
 * Declares a class attribute that can be applied several times to one class and is inherited by
 * subclasses; it exposes an internal id and an image name through read-only getters and adds two
 * boolean helpers that return constants.
 */
namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple=true, Inherited=true)]
    [System.Diagnostics.DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]
    public sealed partial class IconDefAttribute : Jalnora.Architecture.Common.Descriptors.BaseDescriptor
    {
        public string InternalId
        { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return _internalId; } }
        public string ImageName
        { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return _imageName; } }
        /// <summary>
        /// NoInlining stops the JIT from inlining these helpers, so each call stays a real call and
        /// callers cannot fold its constant result away.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool AlwaysTrue() { return true; }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool AlwaysFalse() { return false; }
    }

}
