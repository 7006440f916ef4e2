/*
 * Supplies a custom creation step for a designer node: after a resources version check it shows a
 * dialog to pick an attributes layout for the form's generator, then builds an attributes
 * structure from data structures with that layout. It returns the new node, or null when the check
 * fails or the dialog is not confirmed.
 */
using System.Windows.Forms;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;

using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands
{
   	public class LayoutContentNodeCreationProcess : ICustomNodeCreationProcess
	{
		#region ICustomInstanceNodeCreationProcess Members

		public BaseDesignerNode Exec(BaseDesignerNode node)
		{
            bool resourcesVersionOk = CommandHelpers.CheckResourcesVersion(node.FormDesignerPart.Model);
            WebFormNode webForm = node.FormDesignerPart.RootElement as WebFormNode;
            // The generator of the form's root WebFormNode decides which layouts the dialog
            // offers.
            WebFormGenerators_Enum generatorType = webForm.WebFormGenerator;
            if (resourcesVersionOk)
            {
                bool continueWizard = true;
                DynamicLayoutDefinition selectedLayout = null;
                SelectAttributesRenderDialog dlg = new SelectAttributesRenderDialog(node.FormDesignerPart.Model, generatorType, "ROOT_NODE", false);
                dlg.ShowDialog();

                if (dlg.DialogResult == DialogResult.OK)
                {
                    continueWizard = true;
                    selectedLayout = dlg.SelectedLayout;
                }
                else
                    continueWizard = false;

                // No source object is passed; the attributes come from Data_Structures as
                // structure items.
                if (continueWizard)
                {
                    //Attributes wrapped in a <div>
                    return InstanceNodeCreationService.GenerateAttributesStructure(node, Datasource_Enum.Data_Structures, null, GridFieldsType.StructItem, false, selectedLayout);
                }
            }
            return null;
        }

		#endregion
	}

}
