/*
 * Lets a user pick a dynamic layout for a layout content node through a selection dialog built
 * from the designer's model, and applies that layout to the node. Query always enables the
 * command, while Image, Text and Category supply its icon, label and grouping.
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
	public class CommandChangeLayout : IBaseDesignerNodeCommand
	{

		#region IBaseDesignerNodeCommand Implementation

		public void Exec(BaseDesignerNode node, CommandData cmdData)
		{
			KBObjectReference	dynamicLayoutReference = null;
			SelectAttributesRenderDialog  layoutSelector = new SelectAttributesRenderDialog(node.FormDesignerPart.Model);
			layoutSelector.ShowDialog();
			// Runs only when the dialog closed with OK. If the selected layout has a null dynamic
			// layout object, the reference stays null, which equals the selection, so the loop
			// ends without changing the node.
			while ((layoutSelector.DialogResult == System.Windows.Forms.DialogResult.OK) && dynamicLayoutReference != layoutSelector.SelectedLayout.DynamicLayoutObject)
			{
				dynamicLayoutReference = layoutSelector.SelectedLayout.DynamicLayoutObject;
				if (dynamicLayoutReference != null)
				{
					(node as Nodes.LayoutContentNode).DynamicLayout = dynamicLayoutReference;
					(node as Nodes.LayoutContentNode).OnDynamicLayoutChanged();
					break;
				}
			}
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
				return "Change Layout"; 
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
