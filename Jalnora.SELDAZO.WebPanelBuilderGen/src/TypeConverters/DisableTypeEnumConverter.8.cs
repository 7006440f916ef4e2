/*
 * Wraps EnumConverter for a given enum type, leaving all conversion behavior to the base class.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.TypeConverters
{
	public class DisableTypeEnumConverter : EnumConverter
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DisableTypeEnumConverter(Type type): base(type) {}
	}
}
