/*
 * Declares a singleton string property, which the static constructor creates.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.CollectionView
{
	public class TitleProperty : Property<string>
	{
		#region Fields

		//Singleton
		static TitleProperty() { Instance = new TitleProperty(); }
		#endregion
	}
}
