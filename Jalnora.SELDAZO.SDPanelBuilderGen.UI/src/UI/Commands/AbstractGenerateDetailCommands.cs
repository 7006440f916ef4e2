/*
 * Creates a detail SD panel from a knowledge base object and opens it in the editor, and is
 * registered as a generate-from-object implementation. Execute checks resource versions, shows the
 * render and layout dialog, and shows the grid-field dialog only when the data source is a
 * transaction. If every shown dialog returns OK, ObjectCreationService.CreateDetailSDPanel builds
 * the panel from the object and the choices, and the document manager opens it. The concrete
 * transaction command supplies the name, the icon, the object class it applies to and the data
 * source.
 */
using System;
using Artech.Packages.Patterns.WorkWithDevices.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Services;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Core.UI.Dialogs;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.UI.Commands
{
    /// <summary>
    /// No object picker is shown, because the source object arrives as the Execute argument.
    /// </summary>
    abstract class AbstractGenerateDetailFromObjectCommand : IGenerateFromKBObjectImplementation
    {
        public abstract string Name { get; }

        public abstract string Image { get; }

        /// <summary>
        /// The object class this generator applies to, given as a Guid.
        /// </summary>
        public abstract Guid ObjectFromType { get; }

        protected abstract Datasource_Enum SelectedDatasource { get; }

        /// <summary>
        /// obj.Model drives both the resource check and the render dialog, so obj must be non-null.
        /// </summary>
        public void Execute(KBObject obj)
        {
            if (CommandHelpers.CheckResourcesVersion(obj.Model))
            {
                bool continueExecution = true;
                // Stays true for every non-transaction source, because only the transaction branch
                // below can change it.
                bool useAttributes = true;
                bool useStandardAttributes = true;

                DynamicLayoutDefinition selectedLayout = null;

                if (continueExecution)
                {
                    // A cancel here stops Execute before any panel is created.
                    SelectAttributesRenderDialog selectRenderDialog = new SelectAttributesRenderDialog(obj.Model);
                    selectRenderDialog.ShowDialog();
                    if (selectRenderDialog.DialogResult == DialogResult.OK)
                    {
                        continueExecution = true;
                        useStandardAttributes = selectRenderDialog.UseStandardAttributes;
                        selectedLayout = selectRenderDialog.SelectedLayout;
                    }
                    else
                    {
                        continueExecution = false;
                    }
                }

                // SelectedDatasource is read again here and in the creation call, so an override
                // must return the same value each time.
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
                    // The new panel is opened at once with default OpenDocumentOptions.
                    SDPanel panel = ObjectCreationService.CreateDetailSDPanel(obj, useAttributes, useStandardAttributes, selectedLayout, SelectedDatasource);
                    UIServices.DocumentManager.OpenDocument(panel, new OpenDocumentOptions());
                }
            }
        }

    }

    /// <summary>
    /// Applies to transactions, which makes Execute also ask the grid-field question.
    /// </summary>
    class GenerateDetailFromTransactionCommand : AbstractGenerateDetailFromObjectCommand
    {
        public override string Name
        {
            get { return "Create Detail SD Panel"; }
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
            get
            {
                return Datasource_Enum.Transaction;
            }
        }
    }
}
