/*
 * Exposes one shared calendar description property instance. Its implicitly private constructor
 * passes no node proxy to the base.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.Calendar
{
	internal class DescriptionProperty : Common.PropertyDefinitions.Calendar.DescriptionProperty
	{
		DescriptionProperty() : base()
		{
		}

		public new static readonly DescriptionProperty Instance = new DescriptionProperty();	
	}
}
