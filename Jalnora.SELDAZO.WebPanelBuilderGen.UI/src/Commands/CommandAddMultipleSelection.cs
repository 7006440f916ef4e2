/*
 * Adds a multiple-selection structure for a transaction. The user picks one transaction, and if
 * the dialog returns OK with an object, InstanceNodeCreationService.AddMultipleSelection builds it
 * on the node. There is no resources version check and no extra dialog, and the command is offered
 * for any node.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Core.UI.Dialogs;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Artech.Genexus.Common;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands
{
	public class CommandAddMultipleSelection : IBaseDesignerNodeCommand
	{
		public string Image
		{
			get
			{
				return "WebPanel";
			}
		}

		public string Text
		{
			get
			{
				return "Add Multiple Selection from Transaction";
			}
		}

		public string Category
		{
			get
			{
				return string.Empty;
			}
		}

		public void Exec(BaseDesignerNode node, CommandData cmdData)
		{
			SelectObjectDialog selectObjectDialog = new SelectObjectDialog();
			SelectObjectOptions selectObjectOptions = new SelectObjectOptions();
			selectObjectOptions.MultipleSelection = false;
			selectObjectOptions.ObjectTypes.Add(KBObjectDescriptor.Get(ObjClass.Transaction));
			selectObjectDialog.CreateDialog(selectObjectOptions);
			selectObjectDialog.ShowDialog();
			if (selectObjectDialog.DialogResult == DialogResult.OK)
			{
				KBObject selectedObject = selectObjectDialog.SelectedObject;
				if (selectedObject != null)
				{
					InstanceNodeCreationService.AddMultipleSelection(node, selectedObject);
				}
			}
			// Disposed whether the user confirmed or cancelled, since every path reaches here.
			selectObjectDialog.Dispose();
		}

		public bool IsAvailableForNode(BaseDesignerNode node)
		{
			return true;
		}
	}
}
