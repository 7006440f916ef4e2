/*
 * Checks whether the SD panel generator's resource objects in a model are outdated and, after an
 * OK/Cancel warning, updates them.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Common.Controls.Basic;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Services;
using LanviRa.Resources;
using System;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.UI.Commands
{
    static class CommandHelpers
    {
        /// <summary>
        /// Returns true when resources are current or have just been updated, and false when the
        /// user cancels; callers stop their command on false.
        /// </summary>
        public static bool CheckResourcesVersion(KBModel model)
        {
            // An as-cast to the object designer package; a null result is not checked before use.
            Jalnora.SELDAZO.ObjectDesigner.Package package = PackageManager.Manager.GetPackage(Jalnora.SELDAZO.ObjectDesigner.Package.Guid) as Jalnora.SELDAZO.ObjectDesigner.Package;
            Guid generatorId = Jalnora.SELDAZO.SDPanelBuilderGen.SDPanelDesignerEntryPoint._Id;
            IGeneratorManager generatorManager = package.GetIGeneratorsManagers().GetGeneratorManager(generatorId);
            // The check runs against the given model, so each knowledge base model is checked on
            // its own.
            if (generatorManager.ContainsOutdatedResources(model))
            {
                if (StandardMessageBox.WarningOkCancel("Web Panel Designer basic objects are outdated. If you choose to continue, these objects will be consolidated in the KB."))
                {
                    // Updating happens before returning true, so callers go on with current
                    // resources.
                    generatorManager.UpdateOutdatedResourceObjects(model);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
    }
}
