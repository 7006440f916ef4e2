/*
 * Designer-node command that opens the object referenced by the SDT property of a wizard main
 * node. Query makes the command visible only for such nodes with that reference set. Exec repeats
 * the check, resolves the reference against the node's model and opens the object in the document
 * manager.
 */
using System.Drawing;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
	internal class CommandOpenWizardSDT : IBaseDesignerNodeCommand
	{
		public Image Image { get { return LanviRa.Resources.UI.Icons.SDT.ToBitmap(); } }

		public string Text { get { return Messages.OpenWizardSDT; } }

		public string Category { get { return null; } }

		public void Exec(BaseDesignerNode node, CommandData cmdData)
		{
			WizardMainNode wizardNode = node as WizardMainNode;
			if (wizardNode != null && wizardNode.SDT != null)
			{
				KBObject kbObj = wizardNode.SDT.GetKBObject(node.Model);
				UIServices.DocumentManager.OpenDocument(kbObj, new OpenDocumentOptions());
			}
		}

		public void Query(BaseDesignerNode node, CommandData cmdData, ref CommandStatus status)
		{
			WizardMainNode wizardNode = node as WizardMainNode;
			// When the condition fails the entry is hidden, not disabled.
			status.Visible(wizardNode != null && wizardNode.SDT != null);
		}
	}
}
