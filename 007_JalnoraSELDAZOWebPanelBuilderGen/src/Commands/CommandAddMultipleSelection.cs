using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Core.UI.Dialogs;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Jalnora.Genexus.Common;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands
{
	/// <summary>
	/// Adds multiple selection from one picked transaction. Nothing happens when the picker is
	/// cancelled or returns no object.
	/// </summary>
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
			// Reached on every path, whether or not an object was picked.
			selectObjectDialog.Dispose();
		}

		public bool IsAvailableForNode(BaseDesignerNode node)
		{
			return true;
		}
	}
}
