/*
 * An EnumConverter for the given enum type that adds nothing to the base.
 */
using System;
using System.ComponentModel;

using Jalnora.SELDAZO.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.TypeConverters
{
	public class DisableTypeEnumConverter : EnumConverter
	{
		public DisableTypeEnumConverter(Type type) : base(type) { }
	}
}
