/*
 * Converts values of the given enum type, using only the standard EnumConverter behavior.
 */
using System;
using System.ComponentModel;
using Jalnora.Architecture.Common.Services;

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
