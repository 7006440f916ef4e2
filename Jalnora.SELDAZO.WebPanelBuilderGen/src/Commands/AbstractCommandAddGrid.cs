/*
 * Base for designer commands that add a grid bound to a chosen knowledge-base object to a web
 * form. Exec takes the user through up to three modal dialogs in a fixed order. First the user
 * picks one object of the type the subclass names through SelectedDatasource. Next they choose the
 * grid render kind and its dynamic layout, and for transactions only, whether to use attributes. A
 * single showDialog flag carries the outcome forward, so cancelling any step skips every later one
 * and nothing is generated.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Core.UI.Dialogs;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
    abstract class AbstractCommandAddGrid : IBaseDesignerNodeCommand
    {
        /// <summary>
        /// Every subclass shares this same category string.
        /// </summary>
        public string Category { get { return "GridGeneration"; } }

        public abstract System.Drawing.Image Image { get; }

        public abstract string Text { get; }

        /// <summary>
        /// Each subclass fixes this to one source kind. It decides which object type the picker
        /// offers and whether the field dialog appears.
        /// </summary>
        protected abstract Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum SelectedDatasource { get; }
        

        public void Query(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node, CommandData cmdData, ref CommandStatus status)
        {
            // The command is enabled on every node; node and cmdData are not inspected.
            status.Enable(true);
        }
        public void Exec(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node, CommandData cmdData)
        {

            SelectGridFieldControl selGridFieldsControl;
            bool showDialog = true;
            // Stays true for every source but Transaction, where the field dialog may replace it.
            bool generateAttributes = true;
            GridRenderEnum gridRenderEnum;
            KBObject kbObjectSelected;
            Jalnora.SELDAZO.ObjectDesigner.DynamicLayoutDefinition gridDynamicLayoutSelected;
            Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum selectedSource;
            // If the model's resources fail the version check, Exec returns before any dialog is
            // shown.
            bool resourcesVersionOk = CommandHelpers.CheckResourcesVersion((KBModel)node.FormDesignerPart.Model);
            Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum webGeneratorObject = (node.FormDesignerPart.RootElement as Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode).WebFormGenerator;
            if (!resourcesVersionOk)
                return;

            // The default render kind, object and layout are overwritten when the picker and
            // render dialog are confirmed; if either is not confirmed, nothing is generated.
            selectedSource = SelectedDatasource;
            gridRenderEnum = GridRenderEnum.Grid;
            kbObjectSelected = null;
            gridDynamicLayoutSelected = null;

            Artech.Core.UI.Dialogs.SelectObjectDialog selOb = new Artech.Core.UI.Dialogs.SelectObjectDialog();
            SelectObjectOptions ops = new Artech.Core.UI.Dialogs.SelectObjectOptions();

            ops.MultipleSelection = false;
            // Limits the picker to the one object type matching the source. An unsupported source
            // throws here, before any dialog opens.
            ops.ObjectTypes.Add(GetSelectedKBObjectDescriptor(selectedSource));
            selOb.CreateDialog(ops);
            // uses show dialog because the creation dialog must wait until it's closed.
            selOb.ShowDialog();
            if (selOb.DialogResult != System.Windows.Forms.DialogResult.OK)
            {
                showDialog = false;
            }
            else
            {
                kbObjectSelected = (KBObject)selOb.SelectedObject;

                // An OK result with no selected object is treated like a cancel.
                if (kbObjectSelected == null)
                {
                    showDialog = false;
                }
                else
                {
                    showDialog = true;
                }
            }

            if (showDialog)
            {
                SelectGridRenderDialog gridRenderDialog = new SelectGridRenderDialog((KBModel)node.FormDesignerPart.Model, webGeneratorObject);
                gridRenderDialog.ShowDialog();
                if (gridRenderDialog.DialogResult != System.Windows.Forms.DialogResult.OK)
                {
                    showDialog = false;
                }
                else
                {
                    showDialog = true;
                    gridRenderEnum = gridRenderDialog.GridRenderEnum;
                    gridDynamicLayoutSelected = (Jalnora.SELDAZO.ObjectDesigner.DynamicLayoutDefinition)gridRenderDialog.SelectedLayout;
                }
            }

            // Only transaction sources get the field dialog. Its UseAttributes answer replaces the
            // default of true, and cancelling stops generation.
            if (showDialog && selectedSource == Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.Transaction)
            {
                selGridFieldsControl = new SelectGridFieldControl();
                selGridFieldsControl.ShowDialog();
                if (selGridFieldsControl.DialogResult == System.Windows.Forms.DialogResult.OK)
                    generateAttributes = selGridFieldsControl.UseAttributes;
                else
                    showDialog = false;
            }

            // showDialog is still true here only if the object picker, the render dialog and, for
            // transactions, the field dialog were all confirmed.
            if (showDialog)
                GridAdditionActionHelper.GenerateGridStructure(node, selectedSource, kbObjectSelected, generateAttributes, gridRenderEnum, gridDynamicLayoutSelected);



        }
        /// <summary>
        /// Maps each of the four supported sources to its object descriptor. Any other value raises
        /// WebPanelDesignerException with the unsupported-datasource message.
        /// </summary>
        private KBObjectDescriptor GetSelectedKBObjectDescriptor(Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum selectedSource)
        {
            switch (selectedSource)
            {
                case Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.Transaction:
                    return KBObjectDescriptor.Get(ObjClass.Transaction);
                case Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.DataProvider:
                    return KBObjectDescriptor.Get(ObjClass.DataProvider);
                case Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.SDT:
                    return KBObjectDescriptor.Get(ObjClass.SDT);
                case Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.Procedure:
                    return KBObjectDescriptor.Get(ObjClass.Procedure);
                default:
                    throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECUnsupportedDatasource);
            }
        }


    }



}
