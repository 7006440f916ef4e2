// The list generators; their caller is SDPanelDesignerEntryPoint.GetGenerateFromKBObjectImplementation, and they end in ObjectCreationService.CreateListSDPanel (014).
using System;
using Artech.Packages.Patterns.WorkWithDevices.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Services;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.UI.Commands
{
    /// <summary>
    /// Base of generators that build a list SD panel from a given KB object, so no object picker
    /// is shown; same steps as the add-grid flow after the picker.
    /// </summary>
    abstract class AbstractGenerateListFromObjectCommand : IGenerateFromKBObjectImplementation
    {
        public abstract string Name { get; }

        public abstract string Image { get; }

        public abstract Guid ObjectFromType { get; }

        protected abstract Datasource_Enum SelectedDatasource { get; }

        public void Execute(KBObject obj)
        {
            if (CommandHelpers.CheckResourcesVersion(obj.Model))
            {
                bool continueExecution = true;
                // Stays true for every source except a transaction, where the user chooses.
                bool useAttributes = true;
                // Overwritten by the render dialog before it is ever passed on.
                GridRenderEnum renderMode = GridRenderEnum.FreeStyleGrid;
                DynamicLayoutDefinition selectedLayout = null;

                // Uses the model of the source object, as there is no designer node here.
                SelectGridRenderDialog renderDialog = new SelectGridRenderDialog(obj.Model);
                renderDialog.ShowDialog();
                if (renderDialog.DialogResult == DialogResult.OK)
                {
                    renderMode = renderDialog.GridRender;
                    selectedLayout = renderDialog.SelectedLayout;
                }
                else
                {
                    continueExecution = false;
                }

                // Only transactions show the field choice step.
                if (continueExecution && SelectedDatasource == Datasource_Enum.Transaction)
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
                    // The panel is created first and then opened as a document.
                    SDPanel panel = ObjectCreationService.CreateListSDPanel(obj, useAttributes, renderMode, selectedLayout, SelectedDatasource);
                    UIServices.DocumentManager.OpenDocument(panel, new OpenDocumentOptions());
                }
            }
        }
    }

    class GenerateListFromTransactionCommand : AbstractGenerateListFromObjectCommand
    {
        public override string Name
        {
            get { return "Create List SD Panel"; }
        }

        public override string Image
        {
            get { return "SDPanel"; }
        }

        public override Guid ObjectFromType
        {
            get { return ObjClass.Transaction; }
        }

        protected override Datasource_Enum SelectedDatasource
        {
            get { return Datasource_Enum.Transaction; }
        }
    }

    class GenerateListFromDataProviderCommand : AbstractGenerateListFromObjectCommand
    {
        public override string Name
        {
            get { return "Create List SD Panel"; }
        }

        public override string Image
        {
            get { return "SDPanel"; }
        }

        public override Guid ObjectFromType
        {
            get { return ObjClass.DataProvider; }
        }

        protected override Datasource_Enum SelectedDatasource
        {
            get { return Datasource_Enum.DataProvider; }
        }
    }

    class GenerateListFromSDTCommand : AbstractGenerateListFromObjectCommand
    {
        public override string Name
        {
            get { return "Create List SD Panel"; }
        }

        public override string Image
        {
            get { return "SDPanel"; }
        }

        public override Guid ObjectFromType
        {
            get { return ObjClass.SDT; }
        }

        protected override Datasource_Enum SelectedDatasource
        {
            get { return Datasource_Enum.SDT; }
        }
    }
}
