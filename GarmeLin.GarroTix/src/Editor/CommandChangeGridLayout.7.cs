/*
 * Lets the user switch a pattern instance element between a grid and a dynamic layout. Exec picks
 * a default generator from the root element's webFormDefaults property and shows
 * SelectGridRenderDialog. On OK it hands the element and the chosen layout to one of three
 * PatternDynamicLayoutHelper conversions, picked by the chosen render kind and the element's Type.
 * Query disables the command for an Attributes element whose parent also holds a LayoutContent
 * child.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Validation;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Services;

namespace GarmeLin.GarroTix.Editor
{
    #region Command ChangeGridLayout
    internal class CommandChangeGridLayout : PatternEditorCommand
    {

        override public string Text
        {
            get { return Resources.Messages.CmdChangeGridLayout; }
        }

        override public void Exec(CommandData cmdData)
        {
            bool bChange = true;
            GridRenderEnum selectedPanel = GridRenderEnum.Grid;
            DynamicLayoutDefinition ddd = null;
            PatternInstanceElement element = (PatternInstanceElement)BaseElement;

            // GeneXus is the default, and only the exact string "Responsive Web Design" in the
            // root element's webFormDefaults switches the dialog to AbstractLayout.
            WebFormGenerators_Enum defGenerator = WebFormGenerators_Enum.GeneXus;
            // Responsive Design Web
            if (((PropertiesObject)element.Instance.PatternPart.RootElement.Attributes).GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
                defGenerator = WebFormGenerators_Enum.AbstractLayout;

            // True when this element is itself Attributes, or when its parent has no Attributes
            // child. The first test short-circuits, so the parent is cast and scanned only for
            // elements of other types.
            bool attributesOnly = element.Type == "Attributes" || ((PatternInstanceElement)element.Parent).Children.All(c => c.Type != "Attributes");

            SelectGridRenderDialog dlg = new SelectGridRenderDialog(element.Instance.Model, defGenerator, false, attributesOnly, true);
            dlg.ShowDialog();
            if (dlg.DialogResult == DialogResult.OK)
            {
                ddd = (DynamicLayoutDefinition)dlg.SelectedLayout;
                selectedPanel = dlg.GridRenderEnum;
            }
            else
                bChange = false;//If we cancel do nothing

            // Only three combinations change anything: a dynamic layout on LayoutContent, a
            // dynamic layout on Attributes, and Grid on LayoutContent. Grid on Attributes, or any
            // other Type, leaves the element as it is.
            if (bChange)
            {
                //If the panel is a dynamic layout we call specific method to deal with dynamic layout
                //that will update grid and layout content to dynamic layout and set the dynamic layout 
                //reference as the layout
                if (selectedPanel == GridRenderEnum.selectDynamicLayout)
                {
                    // ddd is read only in this branch, which is reached only after the dialog
                    // returned OK and ddd was taken from SelectedLayout.
                    if (element.Type == "LayoutContent")
                        PatternDynamicLayoutHelper.UdpateFromDynamicLayoutToDynamicLayout(element, ddd.DynamicLayoutObject);
                    else if (element.Type == "Attributes")
                        PatternDynamicLayoutHelper.UpdateFromGridToDynamicLayout(element, ddd.DynamicLayoutObject);
                }
                else if (selectedPanel == GridRenderEnum.Grid && element.Type == "LayoutContent")
                    PatternDynamicLayoutHelper.UpdateFromDynamicLayoutToGrid(element);
            }
        }

        override public void Query(CommandData cmdData, CommandStatus status)
        {
            PatternInstanceElement patternInstanceElement = (PatternInstanceElement)((PatternInstanceElement)BaseElement).Parent;
            // For example, when a parent has both an Attributes and a LayoutContent child, the
            // Attributes element is Disabled while the LayoutContent element stays Enabled.
            if (((PatternInstanceElement)BaseElement).Type == "Attributes" && patternInstanceElement.Children.Any(c => (c.Type == "LayoutContent")))
                status.State = CommandState.Disabled;
            else
                status.State = CommandState.Enabled;
        }
    }
    #endregion
}
