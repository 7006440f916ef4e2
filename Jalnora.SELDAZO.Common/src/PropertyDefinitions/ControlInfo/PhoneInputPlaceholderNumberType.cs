/*
 * Twelve phone number kinds for the PlaceholderNumberType setting, from FIXED_LINE at 0, the
 * default, through UNKNOWN at 11. Member names are upper case with underscores, and each
 * Description holds the readable label, such as Universal Access Number for UAN.
 */
using System.ComponentModel;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public enum PhoneInputPlaceholderNumberType
	{
		[Description("Fixed Line")]
		FIXED_LINE,
		[Description("Mobile")]
		MOBILE,
		[Description("Fixed Line or Mobile")]
		FIXED_LINE_OR_MOBILE,
		[Description("Toll Free")]
		TOLL_FREE,
		[Description("Premium Rate")]
		PREMIUM_RATE,
		[Description("Shared Cost")]
		SHARED_COST,
		[Description("VoIP")]
		VOIP,
		[Description("Personal Number")]
		PERSONAL_NUMBER,
		[Description("Pager")]
		PAGER,
		[Description("Universal Access Number")]
		UAN,
		[Description("Voicemail")]
		VOICEMAIL,
		[Description("Unknown")]
		UNKNOWN
	}
}
