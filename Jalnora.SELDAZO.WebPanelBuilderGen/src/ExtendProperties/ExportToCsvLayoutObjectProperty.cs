/*
 * Keeps one shared export-to-CSV layout object property for the web panel builder. It binds the
 * base class to this assembly's ExportToCsvProperty singleton, so the layout setting is resolved
 * against the local export property.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Artech.Genexus.Common;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.ExtendProperties
{
	public class ExportToCsvLayoutObjectProperty : Jalnora.SELDAZO.Common.ExtendProperties.ExportToCsvLayoutObjectProperty
	{
		public static ExportToCsvLayoutObjectProperty Instance { get { return s_Instance; } }
		
		protected override Jalnora.SELDAZO.Common.ExtendProperties.ExportToCsvProperty ExportToCsvProperty
		{
			get
			{
				return ExtendProperties.ExportToCsvProperty.Instance;
			}
		}

		static readonly ExportToCsvLayoutObjectProperty s_Instance = new ExportToCsvLayoutObjectProperty();
		
		/// <summary>
		/// The constructor is protected, so callers use Instance instead of creating separate
		/// copies.
		/// </summary>
		protected ExportToCsvLayoutObjectProperty()
			: base()
		{}
	}
}
