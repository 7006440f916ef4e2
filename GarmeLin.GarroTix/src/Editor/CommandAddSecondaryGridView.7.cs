/*
 * Adds a secondary grid view to a pattern instance element. It takes the layout that the user
 * picks in a render dialog and attaches it through the dynamic layout helper. Exec and Query
 * resolve their target the same way: an "Attributes" node is replaced by its parent.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Linq;

namespace GarmeLin.GarroTix.Editor
{
	class CommandAddSecondaryGridView : PatternEditorCommand
	{
		public override string Text { get { return LanviRa.Resources.Messages.CmdAddSecondaryGridView; } }

		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			PatternInstanceElement gridViewElement = BaseElement as PatternInstanceElement;
			DynamicLayoutDefinition layout = null;

			if (BaseElement.Type == "Attributes")
				gridViewElement = BaseElement.Parent;

			// The generator passed to the dialog depends on the root element's "webFormDefaults"
			// property. "Responsive Web Design" gives SinglePageInterface, and any other value
			// gives RedirectFrames.
			SelectGridRenderDialog selectForm = new SelectGridRenderDialog(BaseElement.Instance.Model, (BaseElement.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design" ? WebFormGenerators_Enum.SinglePageInterface : WebFormGenerators_Enum.RedirectFrames), false, false, true);
			if (selectForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// The layout is read and applied only when the dialog returns OK, so cancelling
				// leaves the element unchanged.
				layout = (DynamicLayoutDefinition)selectForm.SelectedLayout;
				PatternDynamicLayoutHelper.AddSecondaryView(gridViewElement, layout.DynamicLayoutObject);
			}
		}

		public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
		{
			PatternInstanceElement element = BaseElement;
			if (BaseElement.Type == "Attributes")
				element = BaseElement.Parent;

			// A target that already has a "LayoutContent" child hides the command instead of
			// disabling it.
			if (element.Children.Any(c => c.Type == "LayoutContent"))
			{
				status.State = Jalnora.Common.Framework.Commands.CommandState.Invisible;
				return;
			}
			status.State = Jalnora.Common.Framework.Commands.CommandState.Enabled;
		}
	}
}
