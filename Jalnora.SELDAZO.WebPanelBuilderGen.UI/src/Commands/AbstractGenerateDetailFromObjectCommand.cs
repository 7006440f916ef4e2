/*
 * Creates a web panel from a selected knowledge base object and opens it in the editor. Execute
 * first checks the model's resources with CommandHelpers.CheckResourcesVersion. It then shows a
 * layout dialog for the model's generator and, only for SDT data sources, a dialog that chooses
 * between attributes and variables for the grid fields. One local flag records a cancel, and a
 * cancel in either dialog skips creation. Subclasses supply the name, image, source object type
 * and data source, and the data source decides whether the second dialog appears.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using IGenerateFromKBObjectImplementation = Jalnora.SELDAZO.ObjectDesigner.UI.Commands.IGenerateFromKBObjectImplementation;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using System;
using System.Windows.Forms;

using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands
{

    internal abstract class AbstractGenerateDetailFromObjectCommand : IGenerateFromKBObjectImplementation
    {
        public void Execute(KBObject obj)
        {
            // Starts true so the first dialog runs; each cancelled dialog clears it, and every
            // later step checks it before going on.
            bool flag = true;
            // Stays Attribute for every non-SDT data source, because only the SDT branch below can
            // change it.
            GridFieldsType attType = GridFieldsType.Attribute;
            bool showUseStandardAttributes = true;
            DynamicLayoutDefinition layoutDefinition = null;

            // A declined resource update stops the command before anything is created.
            if (!CommandHelpers.CheckResourcesVersion(obj.Model))
                return;

            #region Select Generator
            // Responsive models get the responsive generator and all others the legacy one.
            WebFormGenerators_Enum generator = LanviRa.Utils.PropertiesDefinition.WebFormDefaultsProperty.IsResponsive(obj.Model) ? WebFormGenerators_Enum.Responsive : WebFormGenerators_Enum.Legacy;
            if (flag)
            {
                // The generator is passed to the constructor and also set on the property before
                // the dialog is shown.
                SelectAttributesRenderDialog d = new SelectAttributesRenderDialog(obj.Model, generator);
                d.WebFormGenerator = generator;
                d.ShowDialog();
                if (d.DialogResult == DialogResult.OK)
                {
                    flag = true;
                    // These values reach the creation call only when this dialog returned OK,
                    // since a cancel clears the flag.
                    showUseStandardAttributes = d.UseStandardAttributes;
                    layoutDefinition = d.SelectedLayout;
                }
                else
                {
                    flag = false;
                }
            }
            #endregion

            #region Select Domain or Grid Fields
            // Business components and other non-SDT sources skip this step and keep the Attribute
            // default.
            if (flag && SelectedDatasource == Datasource_Enum.SDT)
            {
                SelectGridFieldControl selectGridFieldControl = new SelectGridFieldControl();
                selectGridFieldControl.ShowDialog();
                if (selectGridFieldControl.DialogResult == DialogResult.OK)
                {
                    attType = selectGridFieldControl.UseAttributes ?
                        GridFieldsType.Attribute :
                        GridFieldsType.Variable;

                }
                else
                {
                    flag = false;
                }
            }
            #endregion

            if (flag)
            {
                // Receives the values gathered from the dialogs and the subclass's data source;
                // the returned panel is opened with default options.
                WebPanel webPanel = ObjectCreationService.CreateWebPanelWithAttributes(obj, attType, showUseStandardAttributes, layoutDefinition, SelectedDatasource);
                OpenDocumentOptions options = new OpenDocumentOptions();
                UIServices.DocumentManager.OpenDocument(webPanel, options);
            }
        }

        public abstract string Name
        {get;}

        public abstract string Image
        {get;}

        public abstract Guid ObjectFromType
        {get;}

        /// <summary>
        /// Decides whether the grid-field dialog appears and is passed on to the creation service.
        /// </summary>
        protected abstract Datasource_Enum SelectedDatasource
        {get;}
    }
}
