/*
 * Implements a designer node command that lets the user pick one Transaction and add its
 * attributes under the clicked node. Exec shows a single-selection object dialog, then asks
 * whether the attributes should become variables, and passes that choice to the shared node
 * creation service. Query keeps the command enabled for every node.
 */
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

using Artech.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Core.UI.Dialogs;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Controls.Basic;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
    public class CommandAddAttributes : IBaseDesignerNodeCommand
	{
		#region IBaseDesignerNodeCommand Members

        public Image Image
        {
            get { return LanviRa.Resources.UI.Icons.Attributes.ToBitmap(); }
        }

        public string Text
        {
            get { return "Add Attributes from Transaction"; }
        }

        public string Category
        {
            get { return string.Empty; }
        }

		public void Exec(BaseDesignerNode node, CommandData cmdData)
		{
			SelectObjectDialog selectObjectDialog = new SelectObjectDialog();
			SelectObjectOptions selectObjectOptions = new SelectObjectOptions();
            bool attAsVar = true;
            selectObjectOptions.ObjectTypes.Add(KBObjectDescriptor.Get(ObjClass.Transaction));
            selectObjectOptions.MultipleSelection = false;
            // The options are filled before CreateDialog because the dialog is built from them, so
            // only Transaction objects can be picked, one at a time.
            selectObjectDialog.CreateDialog(selectObjectOptions);
            if (selectObjectDialog.ShowDialog() == DialogResult.OK)
            {
                KBObject selectedObject = (KBObject)selectObjectDialog.SelectedObject;
                if (selectedObject != null)
                {
                    DialogResult result = StandardMessageBox.YesNoCancel("Do you want to add Attributes as Variables?");
                    // Only an explicit Yes sets the flag. No and Cancel both leave it false, so
                    // Cancel does not stop the command and GenerateAttributes still runs with
                    // attAsVar false.
                    attAsVar = false;
                    if (result == DialogResult.Yes)
                        attAsVar = true;
                    Services.InstanceNodeCreationService.GenerateAttributes(node, selectedObject, attAsVar);
                }
            }
            selectObjectDialog.Dispose();
		}

        public void Query(BaseDesignerNode node, CommandData cmdData, ref CommandStatus status)
        {
            status.Enable(true);
        }
		#endregion
	}
}
