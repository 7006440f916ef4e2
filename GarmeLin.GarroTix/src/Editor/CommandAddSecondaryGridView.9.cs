/*
 * Editor command that adds a secondary grid view to a pattern element. The user picks a layout in
 * a dialog, and the dialog's default grid type comes from the root's "webFormDefaults" setting.
 * Query hides the command once the target element has a "LayoutContent" child.
 */
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Resources;

namespace GarmeLin.GarroTix.Editor
{    internal class CommandAddSecondaryGridView : PatternEditorCommand   { 
        public override string Text  
		{ 
			get
			{
				return Messages.CmdAddSecondaryGridView;
			}
		}  

		public override void Exec   (CommandData cmdData) 
		{ 
			PatternInstanceElement element;
			// An "Attributes" node is not itself the target; its parent receives the view, the
			// same resolution Query uses, so both agree on which element is checked and changed.
			if (this.BaseElement.Type == "Attributes")
			{ 
				element = ((PatternInstanceElement)this.BaseElement.Parent);
			} 
			else 
			{ 
				element = ((PatternInstanceElement)this.BaseElement); 
			} 

			WebFormGenerators_Enum selectedGridType; 
			// Only the exact string "Responsive Web Design" selects the responsive renderer; any
			// other value, including a missing one, falls back to legacy.
			if (this.BaseElement.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
			{ 
				selectedGridType = WebFormGenerators_Enum.Responsive; 
			} 
			else 
			{ 
				selectedGridType = WebFormGenerators_Enum.Legacy; 
			} 

			SelectGridRenderDialog gridRenderDialog = new SelectGridRenderDialog(
			   this.BaseElement.Instance.Model, selectedGridType, false, false, true);

			if (gridRenderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) 
			{ 
				// The as-cast yields null when the chosen layout is not a DynamicLayoutDefinition.
				DynamicLayoutDefinition selectedDefinition = gridRenderDialog.SelectedLayout as DynamicLayoutDefinition;  

				PatternDynamicLayoutHelper.AddSecondaryView(
  element, selectedDefinition.DynamicLayoutObject);
			}
		} 

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			PatternInstanceElement element;
			if (this.BaseElement.Type == "Attributes")
			{
				element = this.BaseElement.Parent;
			}
			else
			{
				element = this.BaseElement;
			}

			if (element.Children.Any(c => c.Type == "LayoutContent"))
			{
				status.State = CommandState.Invisible;
				return;
			}

			status.State = CommandState.Enabled;
		}
	}
}
