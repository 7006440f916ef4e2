/*
 * Declares an internal string property with no members of its own; its single shared Instance is
 * created in the static constructor.
 */
using System.Runtime.CompilerServices;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	internal class GeneralSettingsComboSelectorCaptionProperty : Property<string>
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		static GeneralSettingsComboSelectorCaptionProperty()
		{
			Instance = new GeneralSettingsComboSelectorCaptionProperty();
		}
	}
}
