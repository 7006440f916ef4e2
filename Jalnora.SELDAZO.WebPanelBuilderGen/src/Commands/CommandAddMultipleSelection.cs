/*
 * Implements a designer node command that builds a multiple selection block from one chosen
 * Transaction. Exec lets the user pick the Transaction, appends a new MultipleSelectionNode under
 * the clicked node and fills it with a grid through the node creation service. It then builds an
 * SDT from that grid and stores a reference to it on the new node. Query keeps the command
 * enabled.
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
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Controls.Basic;
using Image = System.Drawing.Image;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
    public class CommandAddMultipleSelection : IBaseDesignerNodeCommand
	{
		#region IBaseDesignerNodeCommand Members

		public Image Image
		{
            get { return LanviRa.Resources.UI.Icons.WebPanel.ToBitmap(); }
        }

        public string Text
        {
            get { return "Add Multiple Selection from Transaction"; }
        }

        public string Category
        {
            get { return string.Empty; }
        }

		public void Exec(BaseDesignerNode node, CommandData cmdData)
		{
			SelectObjectDialog selectObjectDialog = new SelectObjectDialog();

            SelectObjectOptions selectObjectOptions = new SelectObjectOptions();
            selectObjectOptions.ObjectTypes.Add(KBObjectDescriptor.Get(ObjClass.Transaction));
            selectObjectOptions.MultipleSelection = false;
            selectObjectDialog.CreateDialog(selectObjectOptions);
            if (selectObjectDialog.ShowDialog() == DialogResult.OK)
            {
                KBObject selectedObject = (KBObject)selectObjectDialog.SelectedObject;
                if (selectedObject != null)
                {
                    // The new node shares the parent's form designer part and is attached to the
                    // parent before anything is generated into it.
                    MultipleSelectionNode multipleSelectionNode = new MultipleSelectionNode(node, node.FormDesignerPart);
                    node.AddNewChild(multipleSelectionNode);
                    bool attAsVar = true;
                    // Grid values are always requested as variables here. Unlike the attributes
                    // command, the user is not asked.
                    Services.InstanceNodeCreationService.GenerateGrid(multipleSelectionNode, selectedObject, attAsVar);
                    // This step runs after GenerateGrid and builds the SDT from the BaseGridNode
                    // child found under the new node. The result is cast to SDT, so any other
                    // object type would throw InvalidCastException.
                    SDT intSDT = (SDT)CommandGenerateDataSDT.GenerateSDTFromGrid(multipleSelectionNode.GetChildByType<BaseGridNode>());
                    multipleSelectionNode.SDT = new KBObjectReference(intSDT);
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
