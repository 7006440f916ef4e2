/*
 * Exposes one shared data-source property instance. Its implicitly private constructor passes no
 * calendar node proxy to the base.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.Calendar
{
	internal class DataSourceFromProperty : Common.PropertyDefinitions.Calendar.DataSourceFromProperty
	{
		DataSourceFromProperty() : base()
		{

		}

		public new static readonly DataSourceFromProperty Instance = new DataSourceFromProperty();		
	}
}
