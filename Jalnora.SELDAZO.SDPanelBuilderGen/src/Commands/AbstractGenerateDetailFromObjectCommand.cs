/*
 * Creates a detail SD panel from an existing KB object and opens it in the editor. Execute first
 * checks the SD panel designer's resources. It then shows a dialog for attribute rendering
 * options, and a second dialog only for transaction sources. Cancelling at any point stops before
 * any object is built. The new panel gets the source's parent and a derived name, and its form is
 * filled from the source's structure. Subclasses supply only the command name, the icon, the
 * source object type and the datasource kind.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Packages.Patterns.WorkWithDevices.Objects;
using System;
using System.Windows.Forms;
using Artech.Common.Controls.Basic;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Descriptors;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Commands
{
    internal abstract class AbstractGenerateDetailFromObjectCommand : IGenerateFromKBObjectImplementation
    {
        public abstract string Name { get; }
        public abstract System.Drawing.Image Image { get; }
        public abstract Guid ObjectFromType { get; }
        /// <summary>
        /// Decides whether the grid-field dialog is shown, and it is passed on to the structure
        /// generator.
        /// </summary>
        protected abstract Datasource_Enum SelectedDatasource { get; }

        public void Execute(KBObject obj)
        {
            // If the user declines to consolidate outdated resources, no dialog is shown and
            // nothing is created.
            if (!CheckResourcesVersion(obj.Model))
                return;

            // These default to true, so sources that skip the transaction dialog still generate
            // attributes.
            bool continueGeneration = true;
            bool generateAttributes = true;
            bool useStandardAttributes = true;
            DynamicLayoutDefinition dynamicLayoutDefinition = null;

            SelectAttributesRenderDialog selectLayoutsForm = new SelectAttributesRenderDialog(obj.Model);

            if (selectLayoutsForm.ShowDialog() != DialogResult.OK)
            {
                continueGeneration = false;
            }
            else
            {
                useStandardAttributes = selectLayoutsForm.UseStandardAttributes;
                dynamicLayoutDefinition = selectLayoutsForm.SelectedLayout;
            }

            // Only transaction sources get this second dialog; for every other source
            // generateAttributes stays true.
            if (continueGeneration && this.SelectedDatasource == Datasource_Enum.Transaction)
            {
                SelectGridFieldControl selectGridFieldControl = new SelectGridFieldControl();

                if (selectGridFieldControl.ShowDialog() != DialogResult.OK)
                {
                    continueGeneration = false;
                }
                else
                {
                    generateAttributes = selectGridFieldControl.UseAttributes;
                }
            }

            if (!continueGeneration)
                return;

            SDPanel objectCandidate = new SDPanel(obj.Model);
            // The panel goes under the source object's parent and is handed to the document
            // manager rather than saved here.
            objectCandidate.Parent = obj.Parent;
            objectCandidate.Name = GenerateObjectCandidateName(obj);

            FormDesignerPart formDesignerPart = objectCandidate.Parts.Get<FormDesignerPart>();
            // Binds the form to the same generator manager, keyed by
            // SDPanelDesignerEntryPoint._Id, whose resources CheckResourcesVersion just checked.
            formDesignerPart.SetGeneratorManager(formDesignerPart.GeneratorManagers.GetGeneratorManager(SDPanelDesignerEntryPoint._Id));

            AttributesAdditionActionHelper.GenerateAttributesStructure(formDesignerPart.RootElement, SelectedDatasource, obj, generateAttributes, useStandardAttributes, dynamicLayoutDefinition);

            UIServices.DocumentManager.OpenDocument(objectCandidate, new OpenDocumentOptions());
        }

        /// <summary>
        /// Returns false only when resources are outdated and the user cancels the warning.
        /// Otherwise it updates any outdated resources and returns true.
        /// </summary>
        private bool CheckResourcesVersion(KBModel model)
        {
            IGeneratorManager gxSDManager;

            IGxPackageManager packageManager = PackageManager.Manager;

            Jalnora.SELDAZO.ObjectDesigner.Package package = packageManager.GetPackage(Jalnora.SELDAZO.ObjectDesigner.Package.Guid) as Jalnora.SELDAZO.ObjectDesigner.Package;

            Guid id = SDPanelDesignerEntryPoint._Id;

            gxSDManager = package.GetIGeneratorsManagers().GetGeneratorManager(id);

            if (gxSDManager.ContainsOutdatedResources(model))
            {
                const string warningMessage = "Web Panel Designer basic objects are outdated. If you choose to continue, these objects will be consolidated in the KB.";
                if (!StandardMessageBox.WarningOkCancel(warningMessage))
                    return false;

                gxSDManager.UpdateOutdatedResourceObjects(model);
            }

            return true;
        }

        private string GenerateObjectCandidateName(KBObject obj)
        {
            // A source named "Customer" gives "CustomerDetail", which GetDefaultName turns into
            // the SD panel name actually used in that model.
            string objectName = string.Format("{0}Detail", obj.Name);
            return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(obj.Model, objectName, KBObjectDescriptor.Get(ObjClass.SDPanel));
        }
    }
}
