/*
 * Member names are lower case, while the Description attributes carry the capitalized labels.
 */
using System.ComponentModel;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public enum PhoneInputAutoPlaceholder
	{
		[Description("Polite")]
		polite,
		[Description("Aggressive")]
		aggresive,
		[Description("Off")]
		off
	}
}
