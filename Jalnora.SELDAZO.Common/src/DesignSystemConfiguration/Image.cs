/*
 * Typed reference to an Image knowledge-base object, built on RefToXpz with the Image type's GUID
 * as its kind; Get narrows the base lookup and GetNew creates a blank Image in the model.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.DesignSystemConfiguration
{
	public class Image : RefToXpz
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Image() : base(typeof(Artech.Genexus.Common.Objects.Image).GUID) {}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public new Artech.Genexus.Common.Objects.Image Get(Artech.Architecture.Common.Objects.KBModel model)
		{
			// The as cast yields null when the base lookup finds nothing or finds an object of
			// another type.
			return base.Get(model) as Artech.Genexus.Common.Objects.Image;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override Artech.Architecture.Common.Objects.KBObject GetNew(Artech.Architecture.Common.Objects.KBModel model)
		{
			return new Artech.Genexus.Common.Objects.Image(model);
		}

	}
}
