/*
 * Adds a secondary grid view to a pattern instance element. Query enables the command only when
 * the target element has no child of type "LayoutContent". Exec shows a grid-render selection
 * dialog and passes the chosen layout's object to PatternDynamicLayoutHelper.AddSecondaryView.
 * Both methods first step up from an "Attributes" node to its parent, so the command behaves the
 * same when invoked on either node.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands;
using Artech.Packages.Patterns.Custom;
using System.Linq;
using System.Windows.Forms;
using LanviRa.Resources;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandAddSecondaryGridView : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return Messages.CmdAddSecondaryGridView;
            }
        }

        public override void Exec(CommandData cmdData)
        {
            PatternInstanceElement elem = (BaseElement as PatternInstanceElement);
            // Mobile is the fallback. It is replaced by Responsive only when the root element's
            // webFormDefaults property equals exactly "Responsive Web Design", so any other value,
            // including an unset one, keeps Mobile.
            WebFormGenerators_Enum subApp = PatternDynamicLayoutHelper.Mobile;
            if (elem.Type == "Attributes")
                elem = elem.Parent as PatternInstanceElement;

            if (((PropertiesObject)elem.Instance.PatternPart.RootElement.Attributes).GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
            {
                subApp = PatternDynamicLayoutHelper.Responsive;
            }
            var dialog = new SelectGridRenderDialog(elem.Instance.Model, subApp, false, false, true);
            // Cancelling or closing the dialog returns without adding a view, so the element is
            // left unchanged.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                DynamicLayoutDefinition selectedGridView = dialog.SelectedLayout;
                PatternDynamicLayoutHelper.AddSecondaryView(elem, selectedGridView.DynamicLayoutObject);
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            PatternInstanceElement elem = (BaseElement as PatternInstanceElement);
            if (elem.Type == "Attributes")
                elem = elem.Parent as PatternInstanceElement;

            if (!elem.Children.Any(c => c.Type == "LayoutContent"))
                status.State = CommandState.Enabled;
            else
                status.State = CommandState.Disabled;
        }
    }
}
