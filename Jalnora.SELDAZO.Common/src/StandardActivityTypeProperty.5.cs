/*
 * Supplies a shared property for standard activity types whose default is always None; the static
 * constructor builds the instance and the dependency list that the nested resolver returns.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.LanviRa.Utils;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.Common
{
	public partial class StandardActivityTypeProperty : LanviRa.Utils.Property<StandardActivityType>
	{
		public static StandardActivityTypeProperty Instance { get { return ir; } }
		public static PropDefinition PropertyDefinition
		{
			get
			{
				return Instance.Definition;
			}
		}

		static StandardActivityTypeProperty()
		{
			ir = new StandardActivityTypeProperty();
			dependencies = new string[] { "gxobject" };
		}

		private class LocalDefaultResolver : IDefaultResolver
		{
			public string[] GetDependencies()
			{
				return StandardActivityTypeProperty.dependencies;
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// Ignores the bag, so even a bag with no object gets None and the call always
				// reports success.
				value = StandardActivityType.None;
				return true;
			}
		}
	}
}
