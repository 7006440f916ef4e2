/*
 * Updates the SD panels or web panels handled by one generator manager and reports the result in
 * an Output section. The section title is picked from the generator's object type. The actual work
 * is delegated to the package's UpdatePanelsForGenerator, which fills a failure list. Any failures
 * are then logged as one error, and the section is closed with the success flag. The method
 * returns true only when that list comes back empty.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    static public class UpdatePanels
    {
        /// <summary>
        /// Updates the SDPanels or WebPanels handled by the given generator manager.
        /// </summary>
        public static bool Do(IGeneratorManager genManager, KBModel designerModel, bool Cancelled)
        {
            // Indicate the panel type that we are processing in the Output window.
            if (genManager.GetGeneratedObjectGuid() == ObjClass.SDPanel)
            {
                // If the generated type is neither SD panel nor web panel, no section is opened or
                // closed, but the update below still runs.
                CommonServices.Output.StartSection(Messages.FormDesignerUpdateSDPanels);
            }
            else if (genManager.GetGeneratedObjectGuid() == ObjClass.WebPanel)
            {
                CommonServices.Output.StartSection(Messages.FormDesignerUpdateWebPanels);
            }

            // Update the panels.
            bool panelSuccess;
            var formDesignerPanelsFailures = new Artech.Common.Collections.BaseCollection<string>();
            // The collection receives a text entry for each panel that failed; the Cancelled flag
            // is passed through untouched.
            Package.GetPackage.UpdatePanelsForGenerator(genManager, designerModel, formDesignerPanelsFailures, Cancelled);

            // Report an error if any panel failed to be updated.
            if (formDesignerPanelsFailures.Count > 0)
            {
                // All failures go into a single error line: the header, then one failure per line,
                // then a trailing newline.
                CommonServices.Output.AddErrorLine(Messages.ApplyingLanviRaToSomeObjectsFailed + Environment.NewLine + string.Join(Environment.NewLine, formDesignerPanelsFailures.ToArray()) + Environment.NewLine);
                panelSuccess = false;
            }
            else
            {
                panelSuccess = true;
            }

            // End section.
            if (genManager.GetGeneratedObjectGuid() == ObjClass.SDPanel)
            {
                // The same type test as at the start, so each opened section is closed with its
                // matching message.
                CommonServices.Output.EndSection(Messages.FormDesignerUpdateSDPanels, panelSuccess);
            }
            else if (genManager.GetGeneratedObjectGuid() == ObjClass.WebPanel)
            {
                CommonServices.Output.EndSection(Messages.FormDesignerUpdateWebPanels, panelSuccess);
            }
            return panelSuccess;
        }
    }
}
