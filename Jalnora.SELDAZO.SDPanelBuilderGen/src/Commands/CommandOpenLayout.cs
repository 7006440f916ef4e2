/*
 * Opens the dynamic layout referenced by a layout content node in the document manager, using
 * default open options. The KB object is resolved against the node's designer model. Query always
 * enables the command, and it shares its icon and category with the change-layout command.
 */
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Framework.Commands;
using LanviRa.Resources;
using System.Drawing;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Commands
{
	public class CommandOpenLayout : IBaseDesignerNodeCommand
	{

		#region IBaseDesignerNodeCommand Implementation


		public void Exec(BaseDesignerNode node, CommandData cmdData)
		{
			Artech.Architecture.UI.Framework.Services.UIServices.DocumentManager.OpenDocument((node as Nodes.LayoutContentNode).DynamicLayout.GetKBObject(node.FormDesignerPart.Model), new Artech.Architecture.UI.Framework.Services.OpenDocumentOptions());
		}

		public void Query(BaseDesignerNode node, CommandData cmdData, 
							ref CommandStatus status)
		{
			status.Enable(true);
		}

		public Image Image
		{
			get
			{
				return LanviRa.Resources.UI.Icons.SDDynamicLayout.ToBitmap();
			}
		}

		public string Text
		{
			get
			{ 
				return "Open Dynamic Layout"; 
			}
		}

		public string Category
		{
			get
			{ 
				return "LayoutHandling"; 
			}
		}

		#endregion
	}
}
