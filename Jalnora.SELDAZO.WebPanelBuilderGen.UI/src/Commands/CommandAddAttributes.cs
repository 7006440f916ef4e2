/*
 * Adds a transaction's attributes to the designer node. After one transaction is picked, a
 * Yes/No/Cancel prompt decides whether they are added as variables, and
 * InstanceNodeCreationService.GenerateAttributes does the work. Unlike the abstract attribute
 * commands, it skips the resources version check and the layout dialog.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Controls.Basic;
using Artech.Common.Framework.Commands;
using Artech.Core.UI.Dialogs;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Artech.Genexus.Common;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands
{
	public class CommandAddAttributes : IBaseDesignerNodeCommand
	{
		public string Image
		{
			get
			{
				return "Attributes";
			}
		}

		public string Text
		{
			get
			{
				return "Add Attributes from Transaction";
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
					// Yes adds them as variables, No adds them as attributes, and Cancel disposes
					// the dialog and returns without changes.
					DialogResult dialogResult = StandardMessageBox.YesNoCancel("Do you want to add Attributes as Variables?");
					bool addAsVariables = false;
					if (dialogResult == DialogResult.Yes)
					{
						addAsVariables = true;
					}
					else
					{
						if (dialogResult == DialogResult.Cancel)
						{
							selectObjectDialog.Dispose();
							return;
						}
					}
					InstanceNodeCreationService.GenerateAttributes(node, selectedObject, addAsVariables);
				}
			}
			// Reached on every path except Cancel, so the selection dialog is disposed once
			// whichever way the user leaves.
			selectObjectDialog.Dispose();
		}

		public bool IsAvailableForNode(BaseDesignerNode node)
		{
			return true;
		}
	}
}
