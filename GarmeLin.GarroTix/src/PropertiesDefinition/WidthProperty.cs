/*
 * Exposes one shared width property whose base is built with SizeableHelper.Instance.
 */
using LanviRa.Utils;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Descriptors;
using GarmeLin.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix.PropertiesDefinition
{
    public class WidthProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.WidthProperty
    {
		[MethodImpl(MethodImplOptions.NoInlining)]
		static WidthProperty()
		{
			Instance = new WidthProperty();
		}

		private WidthProperty() : base(SizeableHelper.Instance)
		{
		}

        /// <summary>
        /// The new modifier hides the base Instance, so callers get this subclass type. The static
        /// constructor fills it once with the only object the private constructor creates.
        /// </summary>
        public static new WidthProperty Instance
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
            private set;
        }
    }
}
