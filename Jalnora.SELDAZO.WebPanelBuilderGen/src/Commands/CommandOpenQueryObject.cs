/*
 * Designer-node command that opens the query object referenced by a query object node. Query
 * enables the command only when the node carries a reference. Exec resolves that reference against
 * the node's model and opens the result only if it is a QueryObject.
 */
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.GXplorer.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using System.Drawing;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
	public class CommandOpenQueryObject : IBaseDesignerNodeCommand
	{
		public Image Image { get { return LanviRa.Resources.UI.Icons.QueryViewer.ToBitmap(); } }

		public string Text { get { return Messages.CmdOpenQueryObject; } }

		public string Category { get { return string.Empty; } }

		public void Exec(BaseDesignerNode node, CommandData cmdData)
		{
			QueryObjectNode queryObjectNode = node as QueryObjectNode;
			if (queryObjectNode != null)
			{
				KBObjectReference reference = queryObjectNode.QueryObject;
				// The as-cast yields null when the reference is missing or resolves to an object
				// of another type, and in either case the open below is skipped.
				QueryObject file = (reference != null ? reference.GetKBObject(node.Model) : null) as QueryObject;
				if (file != null)
				{
					UIServices.DocumentManager.OpenDocument(file, new OpenDocumentOptions());
				}
			}
		}

		public void Query(BaseDesignerNode node, CommandData cmdData, ref CommandStatus status)
		{
			QueryObjectNode queryObjectNode = node as QueryObjectNode;
			status.Enable(queryObjectNode != null && queryObjectNode.QueryObject != null);
		}
	}
}
