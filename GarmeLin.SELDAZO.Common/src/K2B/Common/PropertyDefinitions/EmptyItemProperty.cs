/*
 * Exposes the empty-item control property through one instance, set up at static initialization.
 * The class adds nothing beyond Instance; its definition comes entirely from the base.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
    public class EmptyItemProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.EmptyItemProperty
    {
		#region Singleton

		private static EmptyItemProperty instance = new EmptyItemProperty();

		public static EmptyItemProperty Instance
		{
			get
			{
				return instance;
			}
		}

		#endregion
    }
}
