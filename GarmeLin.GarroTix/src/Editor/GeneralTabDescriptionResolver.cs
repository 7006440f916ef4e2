/*
 * Gives the default General tab caption for each language. Spanish reuses the English word, so
 * only Portuguese differs, and the base class chooses which one applies.
 */
namespace GarmeLin.GarroTix.Editor
{
    class GeneralTabDescriptionResolver : GenericLabelResolver
    {

        protected override string EnglishLabel
        {
            get
            {
                return "General";
            }
        }

        protected override string SpanishLabel
        {
            get
            {
                return "General";
            }
        }
        protected override string PortugueseLabel
        {
            get
            {
                return "Geral";
            }

        }
    }
}
