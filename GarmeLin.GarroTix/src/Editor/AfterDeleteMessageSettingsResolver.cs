/*
 * Supplies the English, Spanish and Portuguese templates for the message shown after a deletion.
 * Each is a format() expression whose %1 takes the <DescriptionAttribute> value; the angle-bracket
 * tokens are placeholders.
 */
using Artech.Common.Properties;
using GarmeLin.SELDAZO.Common;

namespace GarmeLin.GarroTix.Editor
{
	class AfterDeleteMessageSettingsResolver : GenericLabelResolver
	{
		protected override string EnglishLabel
		{
			get { return "format('The <TrnDescription> %1 was deleted', <DescriptionAttribute>)"; }
		}
		protected override string SpanishLabel
		{
			get { return "format('La <TrnDescription> %1 fue eliminada', <DescriptionAttribute>)"; }
		}
		protected override string PortugueseLabel
		{
			get { return "format('A <TrnDescription> %1 foi deletada', <DescriptionAttribute>)"; }
		}
	}
}
