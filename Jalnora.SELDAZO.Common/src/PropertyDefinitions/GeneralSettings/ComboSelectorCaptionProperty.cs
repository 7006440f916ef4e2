/*
 * An internal singleton string setting for the combo action selector caption, in the Actions\Combo
 * category. Its fixed default is the key-like string given in the constructor, and it has no
 * resolvers.
 */
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.GeneralSettings
{
	internal class ComboSelectorCaptionProperty : Property<string>
	{
		#region PropertyName 
		public const string PropertyName = "ComboSelectorCaption";
		#endregion

		#region Constructors
		public ComboSelectorCaptionProperty() : base(PropertyName)
		{
			DefaultValue = "K2BT_ComboActionSelector";
			Category = @"item\Actions\Combo";
		}
		#endregion

		#region Properties
		public static readonly ComboSelectorCaptionProperty Instance = new ComboSelectorCaptionProperty();
		#endregion
	}
}
