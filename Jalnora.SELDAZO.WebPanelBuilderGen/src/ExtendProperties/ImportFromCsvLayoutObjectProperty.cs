/*
 * Keeps one shared import-from-CSV layout object property for the web panel builder. It binds the
 * base class to this assembly's ImportFromCsvProperty singleton, so the layout setting is resolved
 * against the local import property.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Artech.Genexus.Common;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.ExtendProperties
{
	public class ImportFromCsvLayoutObjectProperty : Jalnora.SELDAZO.Common.ExtendProperties.ImportFromCsvLayoutObjectProperty
	{
		public static ImportFromCsvLayoutObjectProperty Instance { get { return s_Instance; } }
		
		protected override Jalnora.SELDAZO.Common.ExtendProperties.ImportFromCsvProperty ImportFromCsvProperty
		{
			get
			{
				return ExtendProperties.ImportFromCsvProperty.Instance;
			}
		}

		static readonly ImportFromCsvLayoutObjectProperty s_Instance = new ImportFromCsvLayoutObjectProperty();
		
		/// <summary>
		/// The constructor is protected, so callers use Instance instead of creating separate
		/// copies.
		/// </summary>
		protected ImportFromCsvLayoutObjectProperty()
			: base()
		{}
	}
}
