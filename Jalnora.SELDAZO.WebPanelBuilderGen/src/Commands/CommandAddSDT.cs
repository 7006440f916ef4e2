/*
 * Implements a designer node command that adds content to the clicked node from one user-chosen
 * SDT. Exec opens a single-selection object dialog limited to SDT objects. When the user confirms
 * with a non-null selection, it hands the node and the SDT to the node creation service's
 * GenerateFromSDT. Query keeps the command enabled for every node.
 */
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
    public class CommandAddSDT : IBaseDesignerNodeCommand
	{
		#region IBaseDesignerNodeCommand Members

        public Image Image
        {
            get { return LanviRa.Resources.UI.Icons.SDT.ToBitmap(); }
        }

        public string Text
        {
            get { return "Add SDT"; }
        }

        public string Category
        {
            get { return string.Empty; }
        }

		public void Exec(BaseDesignerNode node, CommandData cmdData)
		{
			SelectObjectDialog selectObjectDialog = new SelectObjectDialog();

            SelectObjectOptions selectObjectOptions = new SelectObjectOptions();
            selectObjectOptions.ObjectTypes.Add(KBObjectDescriptor.Get(ObjClass.SDT));
            selectObjectOptions.MultipleSelection = false;
            selectObjectDialog.CreateDialog(selectObjectOptions);
            if (selectObjectDialog.ShowDialog() == DialogResult.OK)
            {
                KBObject selectedObject = (KBObject)selectObjectDialog.SelectedObject;
                // A null selection after OK is skipped, so the service is only called with an
                // actual object.
                if (selectedObject != null)
                {
                    Services.InstanceNodeCreationService.GenerateFromSDT(node, selectedObject);
                }
            }
            // Dispose is reached on both the confirmed and the cancelled path, so the dialog is
            // released either way.
            selectObjectDialog.Dispose();

		}

        public void Query(BaseDesignerNode node, CommandData cmdData, ref CommandStatus status)
        {
            status.Enable(true);
        }

		#endregion
	}
}
