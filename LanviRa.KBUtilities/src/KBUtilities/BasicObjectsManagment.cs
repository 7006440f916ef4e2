/*
 * Refreshes a model's web panel designer resources and reports whether anything changed. It runs
 * the designer's check-and-update with the given style first. It then asks the designer's
 * generator manager, looked up in the package by the designer's id, to update outdated resource
 * objects, and runs a second resource check. A change from either update clears the cached
 * settings for the model.
 */
namespace LanviRa.KBUtilities
{
    using Artech.Architecture.Common.Objects;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.WebPanelBuilderGen;
    using GarmeLin.SELDAZO.Common;
    using GarmeLin.GarroTix;
    

    public static class BasicObjectsManagment
    {
        public static bool CheckAndUpdateAllResources(KBModel model, LanviRa.Utils.StyleTypes styleType, string styleName)
        {
            bool retval = false;
            WebPanelDesignerEntryPoint.CheckAndUpdateResources(model, styleType, styleName);
            Jalnora.SELDAZO.ObjectDesigner.Package package = Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage;
            var gp = package.GetIGeneratorsManagers().GetGeneratorManager(WebPanelDesignerEntryPoint._Id);
            if (gp.ContainsOutdatedResources(model))
            {
                // The |= accumulates, so once an update reports true the result stays true. The
                // result therefore means at least one step changed something.
                retval |= gp.UpdateOutdatedResourceObjects(model);
            }

            retval |= Helper.CheckAndUpdateK2BESResources(model);

            if (retval)
            {
                // When neither update reports a change, the cache is left untouched.
                GarroTixSettings.ResetCache(model);
            }

            return retval;
        }    
    }
}
