/*
 * Converts values of the given enum type and adds nothing to EnumConverter's own behaviour.
 */
using System;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.TypeConverters
{
	public class DisableTypeEnumConverter : EnumConverter
	{
		public DisableTypeEnumConverter(Type type)
			: base(type)
		{
		}
	}
}
