/*
 * Exposes the shared notify-context-change property as one static Instance; unlike its siblings it
 * passes no resolver proxy to the base.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class NotifyContextChangeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NotifyContextChangeProperty
    {
        public static NotifyContextChangeProperty Instance { get; } = new NotifyContextChangeProperty();

        protected NotifyContextChangeProperty() { }
       
    }
}
