/*
 * Subclass of the common calculated-description property whose hiding static Instance returns an
 * object of this subclass.
 */
using Jalnora.Common.Attributes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{

	internal class CalculatedDescriptionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.CalculatedDescriptionProperty
	{
		static CalculatedDescriptionProperty()
		{
			// Inside this class the name Instance resolves to the hiding property below, so this
			// assignment fills that property.
			Instance = new CalculatedDescriptionProperty();
		}

		static public new CalculatedDescriptionProperty Instance { get; }
	}
}
