/*
 * Wraps the calculated description property in a singleton. The static field is filled once when
 * the type initializes, and Instance returns that same object on every call; nothing else is
 * overridden.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.PropertyDefinitions.FilterAttribute;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
    public class CalculatedDescriptionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.CalculatedDescriptionProperty
    {
		#region Singleton

		private static CalculatedDescriptionProperty instance = new CalculatedDescriptionProperty();

		public static CalculatedDescriptionProperty Instance
		{
			get
			{
				return instance;
			}
		}

		#endregion
    }
}
