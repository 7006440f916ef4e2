/*
 * Supplies the default after-update message in English, Spanish and Portuguese as format
 * expressions. The <TrnDescription> and <DescriptionAttribute> tokens are kept in the text, and
 * the base class passes all three strings to the language resolver.
 */
namespace GarmeLin.GarroTix.Editor
{
    class AfterUpdateMessageSettingsResolver : GenericLabelResolver
    {

        protected override string EnglishLabel
        {
            get
            {
                return "format('The <TrnDescription> %1 was updated', <DescriptionAttribute>)";
            }
        }

        protected override string SpanishLabel
        {
            get
            {
                return "format('La <TrnDescription> %1 fue actualizada', <DescriptionAttribute>)";
            }
        }
        protected override string PortugueseLabel
        {
            get
            {
                return "format('A <TrnDescription> %1 foi atualizada', <DescriptionAttribute>)";
            }

        }
    }
}
