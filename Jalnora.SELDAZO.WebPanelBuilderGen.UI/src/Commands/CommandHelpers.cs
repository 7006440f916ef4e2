/*
 * Checks whether the model holds outdated resource objects for this designer's generator and lets
 * the user update them before any work goes on.
 */
using Jalnora.SELDAZO.WebPanelBuilderGen;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands
{
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.Common.Packages;
    using Artech.Common.Controls.Basic;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Managers;
    using LanviRa.Resources;
    using System;
    public static class CommandHelpers
    {
        /// <summary>
        /// Returns true when resources are current or the user accepted the update, and false when
        /// the warning is cancelled. Callers stop on false.
        /// </summary>
        public static bool CheckResourcesVersion(KBModel model)
        {
            Package package = PackageManager.Manager.GetPackage(Package.Guid) as Package;
            Guid id = Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelDesignerEntryPoint._Id;
            // Finds the generator manager registered under the web panel designer's entry point
            // id.
            IGeneratorManager generatorManager = package.GetIGeneratorsManagers().GetGeneratorManager(id);
            if (generatorManager.ContainsOutdatedResources(model))
            {
                if (!StandardMessageBox.WarningOkCancel(Messages.PELRETECBasicObjectOutOfDateMessage))
                {
                    return false;
                }
                // Runs only after the user confirmed the warning.
                generatorManager.UpdateOutdatedResourceObjects(model);
            }
            return true;
        }
    }
}
