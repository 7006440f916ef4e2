/*
 * Provides one shared activity-name property definition whose default value is fixed to
 * "BusinessAnalysisView", reached only through Instance because the constructor is private.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class ActivityNamePropertyBAV : ActivityNameProperty
    {
        private ActivityNamePropertyBAV()
        {
            DefaultValue = "BusinessAnalysisView";
        }

        public readonly static ActivityNamePropertyBAV Instance = new ActivityNamePropertyBAV();

    }
}
