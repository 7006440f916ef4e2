/*
 * Declares a singleton boolean property named IsMinor. The static constructor sets the name before
 * it creates Instance.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class WizardStepIsMinorProperty : Property<bool>
    {
        #region Fields
        static WizardStepIsMinorProperty()
        {
            PropertyName = "IsMinor";            
            Instance = new WizardStepIsMinorProperty();
        }
        #region Singleton
        public static WizardStepIsMinorProperty Instance { get; private set; }
        #endregion
        #endregion
    }
}
