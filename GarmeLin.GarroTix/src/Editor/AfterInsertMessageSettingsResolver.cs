/*
 * Supplies the localized default message shown after a record is inserted. Each language gets a
 * format expression whose %1 is filled from <DescriptionAttribute>. GenericLabelResolver passes
 * all three strings to the language resolver.
 */
namespace GarmeLin.GarroTix.Editor
{
    class AfterInsertMessageSettingsResolver : GenericLabelResolver
    {

        protected override string EnglishLabel
        {
            get
            {
                return "format('The <TrnDescription> %1 was created', <DescriptionAttribute>)";
            }
        }

        protected override string SpanishLabel
        {
            get
            {
                return "format('La <TrnDescription> %1 fue creada', <DescriptionAttribute>)";
            }
        }
        protected override string PortugueseLabel
        {
            get
            {
                return "format('A <TrnDescription> %1 foi criada', <DescriptionAttribute>)";
            }

        }
    }
}
