/*
 * Enum converter for the given enum type that adds nothing to the behaviour of the base
 * EnumConverter.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.TypeConverters
{
	using System;
	using System.ComponentModel;

	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

	public class DisableTypeEnumConverter : EnumConverter
	{
		public DisableTypeEnumConverter(Type type) : base(type)
		{ }
	}
}
