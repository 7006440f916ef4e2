/*
 * Returns the layout helper, or the abstract web form layout helper, that the given object exposes
 * through its own properties.
 */
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;

namespace GarmeLin.GarroTix.Helpers.ObjectLayoutHelper
{
	public static class ObjectLayoutHelperFactory
	{
		public static BaseObjectLayoutHelper GetObjectLayoutHelper(IReplaceObjectLayoutObject baseobject)
		{
			return baseobject.ObjectLayoutHelper;
		}

		public static BaseObjectLayoutHelper GetAbstractWebFormLayoutHelper(IReplaceObjectLayoutObject baseobject)
		{
			return baseobject.AbstractWebFormLayoutHelper;
		}
	}
}
