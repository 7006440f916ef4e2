/*
 * Designer node commands that add a grid to a panel's form designer, built from an object picked
 * in the knowledge base. Exec runs a fixed chain of modal steps: it checks for outdated resource
 * objects, then asks for one object of the type that matches the subclass's datasource, then for a
 * grid render and layout, and for transactions only, whether to use attributes. Cancelling any
 * step ends the command without generating anything. Only after every step succeeds are the
 * choices passed to GridAdditionActionHelper.GenerateGridStructure. Four subclasses each fix the
 * datasource, menu text and icon.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Controls.Basic;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Core.UI.Dialogs;
using LanviRa.Resources;
using System;
using System.Drawing;
using System.Windows.Forms;
using Jalnora.SELDAZO.SDPanelBuilderGen.Services;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Commands
{
    /// <summary>
    /// Subclasses supply only Image, Text and SelectedDatasource, and every one of them shares the
    /// "GridGeneration" category and the same Exec flow.
    /// </summary>
    internal abstract class AbstractCommandAddGrid : IBaseDesignerNodeCommand
    {
        public string Category { get { return "GridGeneration"; } }
        public abstract Image Image { get; }
        public abstract string Text { get; }
        protected abstract Datasource_Enum SelectedDatasource { get; }

        /// <summary>
        /// The command is enabled for any node and command data, with no condition checked.
        /// </summary>
        public void Query(BaseDesignerNode node, CommandData cmdData, ref CommandStatus status)
        {
            status.Enable(true);
        }
        
        public void Exec(BaseDesignerNode node, CommandData cmdData)
        {
            Datasource_Enum selectedSource;
            bool useAttributes;
            GridRenderEnum gridRender;
            KBObject selectedObject;
            DynamicLayoutDefinition pattern;

            // The resource check runs before any dialog opens, so declining the update shows no
            // object picker at all.
            if (!CheckResourcesVersion(node.FormDesignerPart.Model))
            {
                return;
            }

            selectedSource = SelectedDatasource;
            // These defaults matter only for useAttributes: non-transaction sources never get the
            // field prompt, so they always generate with attributes. The other values are
            // overwritten before generation, which needs the render dialog's OK.
            useAttributes = true;
            gridRender = GridRenderEnum.FreeStyleGrid;
            selectedObject = null;
            pattern = null;

            SelectObjectDialog searchDialog = new SelectObjectDialog();
            SelectObjectOptions options = new SelectObjectOptions();
            options.MultipleSelection = false;
            // The picker is limited to the single object type for this datasource. An unsupported
            // datasource throws here, before the dialog is shown.
            options.ObjectTypes.Add(GetSelectedKBObjectDescriptor(selectedSource));
            searchDialog.CreateDialog(options);
            searchDialog.ShowDialog();
            if (searchDialog.DialogResult == DialogResult.OK)
            {
                selectedObject = searchDialog.SelectedObject;
                // An OK result with no object selected ends the command silently.
                if (selectedObject != null)
                {
                    SelectGridRenderDialog choosePattern = new SelectGridRenderDialog(node.FormDesignerPart.Model);
                    choosePattern.ShowDialog();
                    if (choosePattern.DialogResult == DialogResult.OK)
                    {
                        gridRender = choosePattern.GridRender;
                        pattern = choosePattern.SelectedLayout;
                        bool generate = true;
                        // Only transactions get the field-control prompt. Cancelling it clears
                        // generate, so the render and layout already chosen are discarded.
                        if (selectedSource == Datasource_Enum.Transaction)
                        {
                            SelectGridFieldControl fieldControl = new SelectGridFieldControl();
                            fieldControl.ShowDialog();
                            if (fieldControl.DialogResult == DialogResult.OK)
                            {
                                useAttributes = fieldControl.UseAttributes;
                            }
                            else
                            {
                                generate = false;
                            }
                        }
                        if (generate)
                        {
                            GridAdditionActionHelper.GenerateGridStructure(node, selectedSource, selectedObject, useAttributes, gridRender, pattern);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when outdated resources exist and the user cancels the warning. For
        /// example, with outdated objects and OK, the objects are updated in the model and the
        /// method returns true. With nothing outdated, it returns true without asking.
        /// </summary>
        private bool CheckResourcesVersion(KBModel model)
        {
            Package package = PackageManager.Manager.GetPackage(Package.Guid) as Package;
            // The generator manager is looked up by the designer entry point's id in this
            // package's generator managers.
            IGeneratorManager generator = package.GetIGeneratorsManagers()
                                                 .GetGeneratorManager(SDPanelDesignerEntryPoint._Id);

            if (generator.ContainsOutdatedResources(model))
            {
                if (StandardMessageBox.WarningOkCancel("Web Panel Designer basic objects are outdated. If you choose to continue, these objects will be consolidated in the KB."))
                {
                    generator.UpdateOutdatedResourceObjects(model);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Maps each of the four datasources to the KB object descriptor that filters the selection
        /// dialog.
        /// </summary>
        private KBObjectDescriptor GetSelectedKBObjectDescriptor(Datasource_Enum selectedSource)
        {
            switch (selectedSource)
            {
                case Datasource_Enum.Transaction:
                    return KBObjectDescriptor.Get(ObjClass.Transaction);
                case Datasource_Enum.DataProvider:
                    return KBObjectDescriptor.Get(ObjClass.DataProvider);
                case Datasource_Enum.SDT:
                    return KBObjectDescriptor.Get(ObjClass.SDT);
                case Datasource_Enum.Procedure:
                    return KBObjectDescriptor.Get(ObjClass.Procedure);
                default:
                    // Any other enum value raises SDPanelDesignerException with the
                    // unsupported-datasource message.
                    throw new SDPanelDesignerException(Messages.PELRETECUnsupportedDatasource);
            }
        }
    }

    /// <summary>
    /// Of the four subclasses, only this one makes Exec ask whether to use attributes.
    /// </summary>
    internal class CommandAddGridFromTransaction : AbstractCommandAddGrid
    {
        public override string Text { get { return "Add Grid From Transaction"; } }
        /// <summary>
        /// A new bitmap is made from the icon each time the property is read.
        /// </summary>
        public override Image Image { get { return LanviRa.Resources.UI.Icons.Transaction.ToBitmap(); } }
        protected override Datasource_Enum SelectedDatasource { get { return Datasource_Enum.Transaction; } }
    }

    internal class CommandAddGridFromDataProvider : AbstractCommandAddGrid
    {
        public override string Text { get { return "Add Grid From Data Provider"; } }
        public override Image Image { get { return LanviRa.Resources.UI.Icons.DataProvider.ToBitmap(); } }
        protected override Datasource_Enum SelectedDatasource { get { return Datasource_Enum.DataProvider; } }
    }

    internal class CommandAddGridFromSDT : AbstractCommandAddGrid
    {
        public override string Text { get { return "Add Grid From SDT"; } }
        public override Image Image { get { return LanviRa.Resources.UI.Icons.SDT.ToBitmap(); } }
        protected override Datasource_Enum SelectedDatasource { get { return Datasource_Enum.SDT; } }
    }

    internal class CommandAddGridFromProcedure : AbstractCommandAddGrid
    {
        public override string Text { get { return "Add Grid From Procedure"; } }
        public override Image Image { get { return LanviRa.Resources.UI.Icons.Procedure.ToBitmap(); } }
        protected override Datasource_Enum SelectedDatasource { get { return Datasource_Enum.Procedure; } }
    }
}
