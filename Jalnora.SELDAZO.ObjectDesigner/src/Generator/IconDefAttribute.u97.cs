/*
 * Declares a class attribute, repeatable on one class and inherited by subclasses, that exposes an
 * icon's internal id and image name as read-only properties, plus two static helpers that return
 * constants.
 */
namespace Jalnora.SELDAZO.ObjectDesigner.Generator {
[System.Diagnostics.DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]
[System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public sealed partial class IconDefAttribute : Jalnora.Architecture.Common.Descriptors.BaseDescriptor {
	/// <summary>
	/// The property has only a getter, so callers can read the stored id but cannot change it
	/// through this property.
	/// </summary>
	public string InternalId
	{
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	get
		{
		return _internalId; }
	}

	public string ImageName
	{
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	get
		{
		return _imageName; }
	}
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	internal static bool AlwaysTrue() { return true; }
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	internal static bool AlwaysFalse() { return false; }
}
}
