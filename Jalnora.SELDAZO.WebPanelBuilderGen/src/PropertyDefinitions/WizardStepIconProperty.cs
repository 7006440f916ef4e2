/*
 * Declares a singleton property named StepIcon that references Picture objects. The static
 * constructor sets the name, the allowed object class and then the instance, in that order.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using KB = Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class WizardStepIconProperty : Property<KBObjectReference>
    {

        #region Fields
        static WizardStepIconProperty()
        {
            PropertyName = "StepIcon";
            // Only the Picture object class may be referenced.
            m_objectTypes = new Guid[] { Artech.Genexus.Common.ObjClass.Picture };
            // Created last, so the name and the allowed types are already set when the instance
            // exists.
            Instance = new WizardStepIconProperty();
        }

        #region Singleton
        public static WizardStepIconProperty Instance { get; private set; }
        #endregion

        #endregion
    }
}
