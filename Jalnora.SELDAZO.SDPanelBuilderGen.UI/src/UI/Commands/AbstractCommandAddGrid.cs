/*
 * Adds a grid built from a chosen knowledge base object to a designer node, with one command per
 * data source, including procedures. Exec runs a gated chain of modal dialogs: a resource-version
 * check, a single-object picker for the source type, a grid render and layout dialog, and, for
 * transactions only, the grid-field dialog. Cancelling or confirming without an object stops the
 * chain, and only a complete run calls InstanceNodeCreationService.GenerateGridStructure with the
 * collected object, render mode, layout and attribute choice. The class carries its own private
 * resource-version check, which shows the same prompt as CommandHelpers.CheckResourcesVersion.
 * Subclasses only provide text, icon name and data source.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common;
using System.ComponentModel;
using System.Windows.Forms;
using Jalnora.SELDAZO.SDPanelBuilderGen.Services;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Artech.Core.UI.Dialogs;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Architecture.Common.Packages;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Controls.Basic;
using Artech.Common.Framework.Commands;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.UI.Commands
{
    /// <summary>
    /// Unlike the attributes commands, a Procedure subclass exists here, so all four cases of
    /// GetSelectedKBObjectDescriptor can be reached.
    /// </summary>
    abstract class AbstractCommandAddGrid : IBaseDesignerNodeCommand
    {
        public abstract string Image { get; }

        public abstract string Text { get; }

        /// <summary>
        /// Read once into selectedSource; the picker filter and the transaction-only grid-field
        /// step both depend on it.
        /// </summary>
        protected abstract Datasource_Enum SelectedDatasource { get; }

        public string Category
        {
            get
            {
                // le pasamos el nombre del wizard al que dispara el comando
                // para que, si hay mas de un comando generico y se abren wizards
                // se use el ultimo usado (sino abre siempre el mismo)

                return "GridGeneration";
            }
        }

        public bool IsAvailableForNode(BaseDesignerNode node)
        {
            return true;
        }

        public void Exec(BaseDesignerNode node, CommandData cmdData)
        {
            // Uses the private CheckResourcesVersion below rather than CommandHelpers; a false
            // result ends Exec without opening any dialog.
            if (CheckResourcesVersion(node.FormDesignerPart.Model))
            {
                Datasource_Enum selectedSource = SelectedDatasource;
                // Defaults to true here, while the attributes commands default to false, so every
                // non-transaction grid is generated with useAttributes true.
                bool useAttributes = true;
                // Replaced by the render dialog's choice whenever that dialog returns OK, which
                // the chain requires before generation.
                GridRenderEnum renderMode = GridRenderEnum.FreeStyleGrid;
                KBObject selectedKbObject = null;
                DynamicLayoutDefinition selectedLayout = null;

                bool continueExecution = true;

                if (continueExecution)
                {
                    SelectObjectDialog selectDialog = new SelectObjectDialog();
                    SelectObjectOptions options = new SelectObjectOptions();
                    options.MultipleSelection = false;
                    // An unsupported source throws here before the picker is shown.
                    options.ObjectTypes.Add(GetSelectedKBObjectDescriptor(selectedSource));
                    selectDialog.CreateDialog(options);
                    selectDialog.ShowDialog();

                    if (selectDialog.DialogResult == DialogResult.OK)
                    {
                        continueExecution = true;
                        selectedKbObject = selectDialog.SelectedObject;
                        // Overrides the true set just above: an OK result without a selected
                        // object still stops the chain.
                        continueExecution = selectedKbObject != null;
                    }
                    else
                    {
                        continueExecution = false;
                    }
                }

                if (continueExecution)
                {
                    // The dialog receives the node's model, presumably to list layouts from the
                    // same knowledge base.
                    SelectGridRenderDialog renderDialog = new SelectGridRenderDialog(node.FormDesignerPart.Model);
                    renderDialog.ShowDialog();
                    if (renderDialog.DialogResult == DialogResult.OK)
                    {
                        continueExecution = true;
                        // Both values are read only on OK; a cancel leaves the defaults, which are
                        // then never used because the chain stops.
                        renderMode = renderDialog.GridRender;
                        selectedLayout = renderDialog.SelectedLayout;
                    }
                    else
                    {
                        continueExecution = false;
                    }
                }

                // Checked together with continueExecution, so the grid-field dialog never opens
                // after an earlier cancel, and it opens for transactions only.
                if (continueExecution && selectedSource == Datasource_Enum.Transaction)
                {
                    SelectGridFieldControl selectControl = new SelectGridFieldControl();
                    selectControl.ShowDialog();

                    if (selectControl.DialogResult == DialogResult.OK)
                    {
                        useAttributes = selectControl.UseAttributes;
                    }
                    else
                    {
                        continueExecution = false;
                    }
                }

                if (continueExecution)
                {
                    // Runs only after every shown dialog returned OK and a non-null object was
                    // picked.
                    InstanceNodeCreationService.GenerateGridStructure(node, selectedSource, selectedKbObject, useAttributes, renderMode, selectedLayout);
                }
            }
        }

        /// <summary>
        /// Returns true when the generator's resources are current or the user agrees to update
        /// them, and false only when the user cancels the warning.
        /// </summary>
        private bool CheckResourcesVersion(KBModel model)
        {
            // The as-cast gives null if the registered package is of another type, and the next
            // calls use package without a check.
            Jalnora.SELDAZO.ObjectDesigner.Package package = PackageManager.Manager.GetPackage(Jalnora.SELDAZO.ObjectDesigner.Package.Guid) as Jalnora.SELDAZO.ObjectDesigner.Package;
            Guid generatorId = Jalnora.SELDAZO.SDPanelBuilderGen.SDPanelDesignerEntryPoint._Id;
            IGeneratorManager generatorManager = package.GetIGeneratorsManagers().GetGeneratorManager(generatorId);
            // Finds the generator manager through the SD panel generator's fixed identifier, then
            // asks whether this model holds outdated resource objects.
            if (generatorManager.ContainsOutdatedResources(model))
            {
                if (StandardMessageBox.WarningOkCancel("Web Panel Designer basic objects are outdated. If you choose to continue, these objects will be consolidated in the KB."))
                {
                    // Updates the resources before returning true, so the grid is generated
                    // against current resource objects.
                    generatorManager.UpdateOutdatedResourceObjects(model);
                    return true;
                }
                else
                {
                    // Cancel leaves the resources untouched and makes Exec return without any
                    // change.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Maps each data source to the object-class descriptor the picker is filtered by, for
        /// example Procedure to ObjClass.Procedure.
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

                // Only reached by enum values outside the four mapped ones.
                default:
                    throw new SDPanelDesignerException(Messages.PELRETECUnsupportedDatasource);
            }
        }
    }

    /// <summary>
    /// Transaction source: the only grid command that shows the grid-field dialog.
    /// </summary>
    class CommandAddGridFromTransaction : AbstractCommandAddGrid
    {
        public override string Text
        {
            get { return "Add Grid From Transaction"; }
        }

        public override string Image
        {
            get { return "Transaction"; }
        }

        protected override Datasource_Enum SelectedDatasource
        {
            get
            {
                return Datasource_Enum.Transaction;
            }
        }
    }

    class CommandAddGridFromDataProvider : AbstractCommandAddGrid
    {
        public override string Text
        {
            get { return "Add Grid From Data Provider"; }
        }

        public override string Image
        {
            get { return "DataProvider"; }
        }

        protected override Datasource_Enum SelectedDatasource
        {
            get { return Datasource_Enum.DataProvider; }
        }
    }

    class CommandAddGridFromSDT : AbstractCommandAddGrid
    {
        public override string Text
        {
            get { return "Add Grid From SDT"; }
        }

        public override string Image
        {
            get { return "SDT"; }
        }

        protected override Datasource_Enum SelectedDatasource
        {
            get
            {
                return Datasource_Enum.SDT;
            }
        }
    }

    /// <summary>
    /// Procedure source: the picker is filtered to procedures, and useAttributes stays true.
    /// </summary>
    class CommandAddGridFromProcedure : AbstractCommandAddGrid
    {
        public override string Text
        {
            get { return "Add Grid From Procedure"; }
        }

        public override string Image
        {
            get { return "Procedure"; }
        }

        protected override Datasource_Enum SelectedDatasource
        {
            get
            {
                return Datasource_Enum.Procedure;
            }
        }
    }
}
