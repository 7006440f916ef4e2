/*
 * Supplies the display title template to GenericLabelResolver. All three languages return the same
 * text: the transaction description, a colon, and the <DescriptionAttribute> value as %1.
 */
using Artech.Common.Properties;
using GarmeLin.SELDAZO.Common;

namespace GarmeLin.GarroTix.Editor
{
	class DisplayTitleSettingsResolver : GenericLabelResolver
	{
		protected override string EnglishLabel
		{
			get { return "format('<TrnDescription>: %1', <DescriptionAttribute>)"; }
		}
		protected override string SpanishLabel
		{
			get { return "format('<TrnDescription>: %1', <DescriptionAttribute>)"; }
		}
		protected override string PortugueseLabel
		{
			get { return "format('<TrnDescription>: %1', <DescriptionAttribute>)"; }
		}
	}
}
