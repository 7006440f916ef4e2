/*
 * DefaultValue names Always, also the zero member, so the attribute and default(T) agree.
 */
using Artech.Common.Helpers.Structure;
using LanviRa.Resources;
using System.ComponentModel;

namespace Jalnora.SELDAZO.Common
{
	[DefaultValue(FreezeColumnTitlesEnum.Always)]
	public enum FreezeColumnTitlesEnum
	{
		Always,
		Runtime,
		Never,
		Freezeatstart,
		Off,
		DoNotFreezeColumnTitles
	}
}
