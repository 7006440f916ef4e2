/*
 * Static entry points that hand a model to resource and panel update helpers. UpdateAllResources
 * returns true whenever the check finishes without throwing, whatever it changed, while
 * UpdatePanels passes back the helper's own result.
 */
namespace LanviRa.KBUtilities
{
    using Artech.Architecture.Common.Objects;
    using Jalnora.SELDAZO.ObjectDesigner;
    using GarmeLin.SELDAZO.Common.Helpers;

    public static class AuditIntegration
    {
        public static bool UpdateAllResources(KBModel model)
        {
            ToolsResources.CheckAndUpdate(model);
            return true;
        }
        public static bool UpdatePanels(Artech.Architecture.Common.Objects.KBModel model, bool Cancelled)
        {
            return Jalnora.SELDAZO.ObjectDesigner.UpdatePanels.Do(Jalnora.SELDAZO.ObjectDesigner.Helpers.WebPanelGeneratorManager, model, Cancelled);
        } 
    }
}
