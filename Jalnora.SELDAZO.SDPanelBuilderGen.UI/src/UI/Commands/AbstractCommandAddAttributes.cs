/*
 * Adds the fields of a chosen knowledge base object to a designer node, with one command per data
 * source. Exec runs through a fixed chain of modal dialogs, each gated by a continueExecution
 * flag: a resource-version check, a single-object picker filtered to the source's object type, a
 * render and layout dialog, and a grid-field choice shown only for transactions. Cancelling any
 * step, or confirming without picking an object, ends the chain without changing anything. Only
 * when every step succeeds does InstanceNodeCreationService.GenerateAttributesStructure receive
 * the collected choices. Each subclass only supplies display text, an icon name and the data
 * source.
 */
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using System.Windows.Forms;
using Jalnora.SELDAZO.SDPanelBuilderGen.Services;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Artech.Core.UI.Dialogs;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Framework.Commands;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.UI.Commands
{
    /// <summary>
    /// Each concrete command fixes the data source through SelectedDatasource, and Exec reads it
    /// once at the start, so a subclass cannot change the source partway through the dialog chain.
    /// </summary>
    public abstract class AbstractCommandAddAttributes : IBaseDesignerNodeCommand
    {
        public abstract string Image { get; }

        public abstract string Text { get; }

        /// <summary>
        /// Decides which object type the picker offers and whether the grid-field dialog appears;
        /// it must be one of the four values GetSelectedKBObjectDescriptor maps, or Exec throws
        /// before any dialog opens.
        /// </summary>
        protected abstract Datasource_Enum SelectedDatasource { get; }

        public string Category
        {
            get
            {
                // le pasamos el nombre del wizard al que dispara el comando
                // para que, si hay mas de un comando generico y se abren wizards
                // se use el ultimo usado (sino abre siempre el mismo)

                return "AttributesGeneration";
            }
        }

        /// <summary>
        /// The command is offered on every node it is registered for; filtering happens only
        /// through the node names used at registration.
        /// </summary>
        public bool IsAvailableForNode(BaseDesignerNode node)
        {
            return true;
        }

        /// <summary>
        /// Stops at once if CommandHelpers.CheckResourcesVersion returns false, which happens when
        /// the user refuses to update outdated resource objects.
        /// </summary>
        public void Exec(BaseDesignerNode node, CommandData cmdData)
        {
            if (CommandHelpers.CheckResourcesVersion(node.FormDesignerPart.Model))
            {
                bool continueExecution = true;
                // Stays false unless the transaction-only grid-field dialog sets it, so data
                // provider and SDT sources always pass false to the generator.
                bool useAttributes = false;
                bool useStandardAttributes = true;

                KBObject selectedKbObject = null;
                DynamicLayoutDefinition selectedLayout = null;
                Datasource_Enum selectedSource = SelectedDatasource;

                if (continueExecution)
                {
                    SelectObjectDialog selectDialog = new SelectObjectDialog();
                    SelectObjectOptions options = new SelectObjectOptions();
                    options.MultipleSelection = false;
                    // Runs before the dialog is shown, so an unmapped data source throws
                    // SDPanelDesignerException without showing any UI.
                    options.ObjectTypes.Add(GetSelectedKBObjectDescriptor(selectedSource));
                    selectDialog.CreateDialog(options);
                    selectDialog.ShowDialog();

                    if (selectDialog.DialogResult == DialogResult.OK)
                    {
                        selectedKbObject = selectDialog.SelectedObject;
                        // An OK result with no selected object is treated as a cancel.
                        continueExecution = selectedKbObject != null;
                    }
                    else
                    {
                        continueExecution = false;
                    }
                }

                if (continueExecution)
                {
                    SelectAttributesRenderDialog selectRenderDialog = new SelectAttributesRenderDialog(node.FormDesignerPart.Model);
                    selectRenderDialog.ShowDialog();
                    if (selectRenderDialog.DialogResult == DialogResult.OK)
                    {
                        continueExecution = true;
                        // These two values are taken only on OK; on cancel the chain stops and the
                        // defaults set above are never used.
                        useStandardAttributes = selectRenderDialog.UseStandardAttributes;
                        selectedLayout = selectRenderDialog.SelectedLayout;
                    }
                    else
                    {
                        continueExecution = false;
                    }
                }

                if (continueExecution)
                {
                    // Only a transaction source asks whether to use attributes; for other sources
                    // this block changes nothing and continueExecution keeps its value.
                    if (selectedSource == Datasource_Enum.Transaction)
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
                }

                if (continueExecution)
                {
                    // Reached only when all earlier steps returned OK, so selectedKbObject is
                    // non-null here, while selectedLayout is whatever the render dialog returned.
                    InstanceNodeCreationService.GenerateAttributesStructure(node, selectedSource, selectedKbObject, useAttributes, useStandardAttributes, selectedLayout);
                }
            }
        }

        /// <summary>
        /// Maps the data source to the descriptor that restricts the object picker, for example
        /// Datasource_Enum.SDT to the SDT object class.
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

                // Any other enum value aborts Exec with SDPanelDesignerException carrying the
                // unsupported-datasource message.
                default:
                    throw new SDPanelDesignerException(Messages.PELRETECUnsupportedDatasource);
            }
        }
    }

    /// <summary>
    /// Shows "Add Attributes From Transaction" and is the only attributes command that also opens
    /// the grid-field dialog.
    /// </summary>
    class CommandAddAttributesFromTransaction : AbstractCommandAddAttributes
    {
        public override string Text
        {
            get { return "Add Attributes From Transaction"; }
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

    /// <summary>
    /// Fixes the source to DataProvider, so Exec shows only the object picker and the render
    /// dialog.
    /// </summary>
    class CommandAddAttributesFromDataProvider : AbstractCommandAddAttributes
    {
        public override string Text
        {
            get { return "Add Attributes From DataProvider"; }
        }

        public override string Image
        {
            get { return "DataProvider"; }
        }

        protected override Datasource_Enum SelectedDatasource
        {
            get
            {
                return Datasource_Enum.DataProvider;
            }
        }
    }

    /// <summary>
    /// Fixes the source to SDT; as with DataProvider, useAttributes stays false.
    /// </summary>
    class CommandAddAttributesFromSDT : AbstractCommandAddAttributes
    {
        public override string Text
        {
            get { return "Add Attributes From SDT"; }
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
}
