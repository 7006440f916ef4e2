/*
 * Singleton specialization of the common export-to-CSV property for this generator. A static field
 * initializer creates it once, and it is reached through Instance or PropertyDefinition. Its only
 * change to the base is a default value of false.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Udm.Framework;
using LanviRa.Utils;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.ExtendProperties
{
	public class ExportToCsvProperty : Common.ExtendProperties.ExportToCsvProperty
	{
		public static ExportToCsvProperty Instance
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return _instance;
			}
		}

		public static PropDefinition PropertyDefinition
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return Instance.Definition;
			}
		}

		/// <summary>
		/// Protected, so instances come only from this class's own singleton field or from
		/// subclasses.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected ExportToCsvProperty()
		{
			DefaultValue = false;
		}

		private static readonly ExportToCsvProperty _instance = new ExportToCsvProperty();
	}
}
