/*
 * Declares the boolean GenerateConfirmNoSubroutine property. The static constructor sets the name
 * first, then creates the instance that the new Instance exposes.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    internal class GenerateConfirmNoSubroutineProperty : LanviRa.Utils.Property<bool>
    {
        public new static GenerateConfirmNoSubroutineProperty Instance { get; private set; }

        static GenerateConfirmNoSubroutineProperty()
        {
            PropertyName = "GenerateConfirmNoSubroutine";

            GenerateConfirmNoSubroutineProperty.Instance = new GenerateConfirmNoSubroutineProperty()
            {
            };
        }

    }
}
