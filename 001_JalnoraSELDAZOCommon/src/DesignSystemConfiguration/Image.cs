using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.DesignSystemConfiguration
{
	/// <summary>
	/// Typed reference to an Image object, keyed by the Image type's GUID.
	/// </summary>
	public class Image : RefToXpz
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Image() : base(typeof(Jalnora.Genexus.Common.Objects.Image).GUID) {}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public new Jalnora.Genexus.Common.Objects.Image Get(Jalnora.Architecture.Common.Objects.KBModel model)
		{
			// Yields null when the referenced object is not an Image.
			return base.Get(model) as Jalnora.Genexus.Common.Objects.Image;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override Jalnora.Architecture.Common.Objects.KBObject GetNew(Jalnora.Architecture.Common.Objects.KBModel model)
		{
			return new Jalnora.Genexus.Common.Objects.Image(model);
		}

	}
}
