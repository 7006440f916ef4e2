using Artech.Common.Helpers.Structure;
using LanviRa.Resources;
using System.ComponentModel;

namespace Jalnora.SELDAZO.Common
{
	/// <summary>
	/// The serialiser treats Always as the default, so that value may be left out of saved
	/// instances.
	/// </summary>
	[DefaultValue(FreezeColumnTitlesEnum.Always)]
	public enum FreezeColumnTitlesEnum
	{
		Always,
		Runtime,
		Never,
		// Added for part 008 (GarmeLin.SELDAZO.Common), whose code uses these values.
		Freezeatstart,
		// Added for part 006 (Jalnora.SELDAZO.WebPanelBuilderGen), whose code uses these values.
		Off,
		// Added for part 012 (GarmeLin.ValriRex), whose code uses these values.
		DoNotFreezeColumnTitles
	}
}
