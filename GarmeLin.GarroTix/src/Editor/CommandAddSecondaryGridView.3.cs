/*
 * Lets the user pick a grid layout in a dialog and adds it as a secondary view of a pattern
 * instance element. When the command runs on an "Attributes" node, its parent is used instead.
 * Query shows the command only while that root has no "LayoutContent" child. Exec offers
 * responsive or classic generators according to the root element's "webFormDefaults" property. It
 * then passes the chosen layout's object reference to PatternDynamicLayoutHelper.AddSecondaryView.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;

namespace GarmeLin.GarroTix.Editor
{
    /// <summary>
    /// Command for add secondary grid views on layout of panel
    /// </summary>
    internal class CommandAddSecondaryGridView : PatternEditorCommand
    {
        public override string Text
        {
            get { return LanviRa.Resources.Messages.CmdAddSecondaryGridView; }
        }


        public override void Exec(CommandData cmdData)
        {
            PatternInstanceElement rootElement = (this.BaseElement as PatternInstanceElement);
            // Mirrors Query, so the command acts on the same element it was shown for: an
            // "Attributes" node is replaced by its parent.
            if (((PatternInstanceElement)this.BaseElement).Type == "Attributes")
                rootElement = ((PatternInstanceElement)this.BaseElement).Parent;

            DynamicLayoutDefinition dynamicLayoutDefinition = null;
            bool IS_ENABLED_STRUCTURELESS_LAYOUT_PROCESS = true;


            #region OPEN FORM

            // generatorsAvailables
            bool onlyResponsiveWebDesign = false;
            WebFormGenerators_Enum generatorsAvailables;
            // Only the exact value "Responsive Web Design" selects the responsive generators; any
            // other value, including null, falls back to Classic.
            if ("Responsive Web Design" == rootElement.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults"))
                onlyResponsiveWebDesign = true;
            
            generatorsAvailables = (onlyResponsiveWebDesign) ? WebFormGenerators_Enum.Responsive : WebFormGenerators_Enum.Classic;
            
            SelectGridRenderDialog dlgSelectGrid = new SelectGridRenderDialog(rootElement.Instance.Model, generatorsAvailables, false, false, (IS_ENABLED_STRUCTURELESS_LAYOUT_PROCESS));

            // Cancelling or closing the dialog returns before any change is made to the instance.
            if (dlgSelectGrid.ShowDialog() != DialogResult.OK)
                return;

            dynamicLayoutDefinition = dlgSelectGrid.SelectedLayout as DynamicLayoutDefinition;

            #endregion OPEN FORM


            #region SET POSITION

            // Getting objects to work
            KBObjectReference dynamicLayoutObject = (dynamicLayoutDefinition as DynamicLayoutDefinition).DynamicLayoutObject as KBObjectReference;
            
            // The helper receives the resolved root element, not the clicked node, so the view is
            // attached at the parent level when an "Attributes" node was selected.
            PatternDynamicLayoutHelper.AddSecondaryView(rootElement, dynamicLayoutObject);
            
            #endregion SET POSITION
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            PatternInstanceElement rootElement = (this.BaseElement as PatternInstanceElement);

            // Viewable only for Layout part
            if (rootElement.Type == "Attributes")
                rootElement = rootElement.Parent;

            // The command is enabled only when no child of type "LayoutContent" exists; otherwise
            // it is hidden rather than disabled.
            if (!rootElement.Children.Any(c => c.Type == "LayoutContent"))
            {
                status.State = CommandState.Enabled;
                return;
            }
            else
                status.State = CommandState.Invisible;        
        }
    }
}
