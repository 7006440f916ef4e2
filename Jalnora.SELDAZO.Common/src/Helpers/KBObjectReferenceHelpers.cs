/*
 * Turns image, web panel and procedure names into object references, and references back into
 * typed objects. Each lookup passes through one private helper that returns null when the object
 * is absent, so callers test for null instead of catching exceptions.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public static class KBObjectReferenceHelpers
	{
		public static TData GetKBObject<TData>(KBObjectReference kbObjectReference, KBModel model)
			where TData : KBObject
		{
			// Returns null when the reference is null or the resolved object is not of type TData.
			return kbObjectReference?.GetKBObject(model) as TData;
		}

		public static KBObjectReference GetImageReferenceIfItExists(KBModel model, string ImageName)
		{
			// Images are looked up by plain name, while web panels and procedures below are looked
			// up by qualified name.
			return GetKBObjectReferenceFromObject(Image.Get(model, ImageName));
		}

		public static KBObjectReference GetWebPanelReferenceIfItExists(KBModel model, string FullName)
		{
			return GetKBObjectReferenceFromObject(WebPanel.Get(model, new QualifiedName(FullName)));
		}

		public static KBObjectReference GetProcedureReferenceIfItExists(KBModel model, string FullName)
		{
			return GetKBObjectReferenceFromObject(Procedure.Get(model, new QualifiedName(FullName)));
		}

		private static KBObjectReference GetKBObjectReferenceFromObject(KBObject o)
		{
			if (o == null) return null;
			// The reference is built from the object's key.
			return new KBObjectReference(o.Key);
		}
	}
}
