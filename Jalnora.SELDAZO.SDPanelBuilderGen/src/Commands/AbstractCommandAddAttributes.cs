/*
 * Adds attributes to a panel form from a knowledge-base object that the user picks. Exec runs a
 * fixed sequence of steps. First it makes sure the designer's resource objects in the model are
 * current. Then it shows an object picker limited to the one object class given by the subclass's
 * SelectedDatasource, then a render dialog for attribute style and layout, and, for transactions
 * only, a grid-field dialog. Cancelling any step ends the command with nothing generated, and only
 * when every step succeeds are the choices passed to
 * AttributesAdditionActionHelper.GenerateAttributesStructure.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Controls.Basic;
using Artech.Common.Framework.Commands;
using Artech.Core.UI.Dialogs;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Commands
{
    /// <summary>
    /// Subclasses supply only the menu text, the icon and the data source kind, while the dialog
    /// flow and the generation call live here.
    /// </summary>
    abstract public class AbstractCommandAddAttributes : IBaseDesignerNodeCommand
    {
        /// <summary>
        /// The value is the same for every subclass, so all the add-attributes commands share one
        /// category.
        /// </summary>
        public string Category
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "AttributesGeneration"; }
        }

        public abstract Image Image { get; }
        
        public abstract string Text { get; }
                
        protected abstract Datasource_Enum SelectedDatasource { get; }
        

        /// <summary>
        /// No condition is checked, so the command is enabled for any node and any command data.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Query(BaseDesignerNode node, CommandData cmdData, ref CommandStatus status)
        {
            status.Enable(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Exec(BaseDesignerNode node, CommandData cmdData)
        {
            //We first ask user for Resource version
            if (!CheckResourcesVersion(node.FormDesignerPart.Model))
                return;

            // This stays false unless the source is a transaction, because the grid dialog that
            // sets it is shown only then.
            bool generateAttributes = false;
            bool useStandardAttributes = true;
            DynamicLayoutDefinition gridStructure = null;
            KBObject selectedOjbect = null;

            //Show selection dialog    
            {
                SelectObjectDialog selectObj = new SelectObjectDialog();

                SelectObjectOptions options = new SelectObjectOptions();
                // The picker is limited to the single object class mapped from SelectedDatasource,
                // and a source with no mapping throws before any dialog appears.
                options.ObjectTypes.Add(GetSelectedKBObjectDescriptor(SelectedDatasource));

                options.MultipleSelection = false;

                selectObj.CreateDialog(options);

                if (selectObj.ShowDialog() != DialogResult.OK)
                    return;

                selectedOjbect = selectObj.SelectedObject;
                // An OK result with no object selected is handled like a cancel.
                if (selectedOjbect == null)
                    return;
            }

            {
                // The render dialog gets the form's model, and its two results replace the
                // defaults above because generation is reached only when this dialog returns OK.
                SelectAttributesRenderDialog renderDialog = new SelectAttributesRenderDialog(node.FormDesignerPart.Model);

                if (renderDialog.ShowDialog() != DialogResult.OK)
                    return;

                useStandardAttributes = renderDialog.UseStandardAttributes;
                gridStructure = renderDialog.SelectedLayout;
            }

            //Check if we also generate in the inferior part a grid field.
            if (SelectedDatasource == Datasource_Enum.Transaction)
            {
                SelectGridFieldControl generateStandardGrid = new SelectGridFieldControl();
                if (generateStandardGrid.ShowDialog() != DialogResult.OK)
                    return;

                generateAttributes = generateStandardGrid.UseAttributes;
            }

            // This runs only after every dialog shown has returned OK, and for sources other than
            // transactions generateAttributes is passed as false.
            AttributesAdditionActionHelper.GenerateAttributesStructure(node,
                                                                       SelectedDatasource,
                                                                       selectedOjbect,
                                                                       generateAttributes,
                                                                       useStandardAttributes,
                                                                       gridStructure);
        }

        /// <summary>
        /// Check if there is any new version for the resources
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CheckResourcesVersion(KBModel model)
        {
            // The package is found by its Guid, and the generator manager registered under the
            // designer entry point's id is asked whether the model holds outdated resources.
            Package sdPanelDesignerPackage = PackageManager.Manager.GetPackage(Package.Guid) as Package;

            IGeneratorManager generatorManager = sdPanelDesignerPackage.GetIGeneratorsManagers().GetGeneratorManager(SDPanelDesignerEntryPoint._Id);

            if (generatorManager.ContainsOutdatedResources(model))
            {
                // Declining the warning returns false, which stops Exec before any dialog opens,
                // and accepting updates the resources in the model first and then lets Exec
                // continue.
                if (StandardMessageBox.WarningOkCancel("Web Panel Designer basic objects are outdated. If you choose to continue, these objects will be consolidated in the KB."))
                {
                    generatorManager.UpdateOutdatedResourceObjects(model);
                    return true;
                }

                return false;
            }
            else
                return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private KBObjectDescriptor GetSelectedKBObjectDescriptor(Datasource_Enum selectedSource)
        {
            // Each of the four supported data sources maps to its object class descriptor, and any
            // other value raises SDPanelDesignerException.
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
                    throw new SDPanelDesignerException(Messages.PELRETECUnsupportedDatasource);
            }
        }
    }
}
