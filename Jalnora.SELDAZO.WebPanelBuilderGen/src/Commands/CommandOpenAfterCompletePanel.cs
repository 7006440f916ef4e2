/*
 * Designer-node command that opens the knowledge-base object a wizard main node references as its
 * after-complete panel. Query shows the command only for wizard main nodes that have this
 * reference set. Exec checks the same condition again, resolves the reference against the node's
 * model and opens the object in the document manager.
 */
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;
using System.Drawing;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
	internal class CommandOpenAfterCompletePanel : IBaseDesignerNodeCommand
	{
		public Image Image { get { return LanviRa.Resources.UI.Icons.WebPanel.ToBitmap(); } }

		public string Text { get { return Messages.OpenAfterCompletePanel; } }

		public string Category { get { return null; } }

		public void Exec(BaseDesignerNode node, CommandData cmdData)
		{
			WizardMainNode wizardNode = node as WizardMainNode;
			if (wizardNode != null && wizardNode.AfterCompletePanel != null)
			{
				KBObject kbObj = wizardNode.AfterCompletePanel.GetKBObject(node.Model);
				UIServices.DocumentManager.OpenDocument(kbObj, new OpenDocumentOptions());
			}
		}

		public void Query(BaseDesignerNode node, CommandData cmdData, ref CommandStatus status)
		{
			WizardMainNode wizardNode = node as WizardMainNode;
			// The command's visibility is set rather than its enablement, so on any other node, or
			// when the panel reference is null, the entry is hidden instead of greyed out.
			status.Visible(wizardNode != null && wizardNode.AfterCompletePanel != null);
		}
	}
}
