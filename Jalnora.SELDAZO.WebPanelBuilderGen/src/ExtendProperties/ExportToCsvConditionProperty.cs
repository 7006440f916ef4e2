/*
 * Keeps one shared export-to-CSV condition property for the web panel builder. It binds the base
 * class to this assembly's ExportToCsvProperty singleton, so the condition is always evaluated
 * against the local export property.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Artech.Genexus.Common;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.ExtendProperties
{
	public class ExportToCsvConditionProperty : Jalnora.SELDAZO.Common.ExtendProperties.ExportToCsvConditionProperty
	{
		public static ExportToCsvConditionProperty Instance { get { return s_Instance; } }
		
		protected override Jalnora.SELDAZO.Common.ExtendProperties.ExportToCsvProperty ExportToCsvProperty
		{
			get
			{
				return ExtendProperties.ExportToCsvProperty.Instance;
			}
		}

		static readonly ExportToCsvConditionProperty s_Instance = new ExportToCsvConditionProperty();
		
		/// <summary>
		/// The constructor is protected, so outside code gets the shared object through Instance
		/// instead of building its own.
		/// </summary>
		protected ExportToCsvConditionProperty()
			: base()
		{}
	}
}
