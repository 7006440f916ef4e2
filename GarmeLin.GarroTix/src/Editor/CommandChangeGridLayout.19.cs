/*
 * Lets the user switch a pattern element between a grid and a dynamic layout. Query decides
 * whether the command is enabled. Exec picks the web form generator from the root element's
 * "webFormDefaults" property and shows a SelectGridRenderDialog. It then calls the
 * PatternDynamicLayoutHelper conversion that matches the chosen render kind and the element's
 * type.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.K2B.Common;
using LanviRa.HelpersUtils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Objects;

namespace GarmeLin.GarroTix.Editor
{
    class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text
		{
			get { return Resources.Messages.CmdChangeGridLayout; }
        }

        public override void Exec(CommandData cmdData)
        {
            // Only the exact string "Responsive Web Design" selects ResponsiveWebDesign; any other
            // value selects PreviousVersionsCompatible.
            Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum webFormGenerator = ((Jalnora.Common.Properties.PropertiesObject)(this.BaseElement.Instance.PatternPart.RootElement.Attributes)).GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design"
                                                                                            ? Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.ResponsiveWebDesign
                                                                                            : Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.PreviousVersionsCompatible;
            // The fourth argument is true for an "Attributes" element, or for any element whose
            // parent has no "Attributes" child. For example, a "LayoutContent" element with an
            // "Attributes" sibling passes false.
            SelectGridRenderDialog dlg = new SelectGridRenderDialog(this.BaseElement.Instance.Model,
                                                                    webFormGenerator,
                                                                    false,
                                                                    this.BaseElement.Type == "Attributes" || System.Linq.Enumerable.All(this.BaseElement.Parent.Children, c => c.Type != "Attributes"),
                                                                    true);

            // If the dialog closes with any result other than OK, nothing is changed.
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (dlg.GridRenderEnum == GridRenderEnum.DFyRow)
                {
                    // When a dynamic layout is chosen, a LayoutContent element is updated to the
                    // selected layout's DynamicLayoutObject and an Attributes grid is converted
                    // into it. Elements of any other type are left untouched.
                    if (this.BaseElement.Type == "LayoutContent")
                    {
                        PatternDynamicLayoutHelper.UdpateFromDynamicLayoutToDynamicLayout(this.BaseElement, dlg.SelectedLayout.DynamicLayoutObject);
                    }
                    else if (this.BaseElement.Type == "Attributes")
                    {
                        PatternDynamicLayoutHelper.UpdateFromGridToDynamicLayout(this.BaseElement, dlg.SelectedLayout.DynamicLayoutObject);
                    }
                }
                else if (dlg.GridRenderEnum == GridRenderEnum.Grid)
                {
                    // When Grid is chosen, only a LayoutContent element is converted back; an
                    // Attributes element is left as it is, and render kinds other than these two
                    // do nothing.
                    if (this.BaseElement.Type == "LayoutContent")
                    {
                        PatternDynamicLayoutHelper.UpdateFromDynamicLayoutToGrid(this.BaseElement);
                    }
                }
            }
        }

        /// <summary>
        /// Every element whose type is not "Attributes" is enabled. An "Attributes" element is
        /// enabled only while its parent has no "LayoutContent" child, and is disabled otherwise.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
		{
            var patternElement = this.BaseElement.Parent;

            if (this.BaseElement.Type != "Attributes")
            {
                status.State = CommandState.Enabled;
                return;
            }

            if (!System.Linq.Enumerable.Any(patternElement.Children, c => c.Type == "LayoutContent"))
            {
                status.State = CommandState.Enabled;
                return;
            }
            status.State = CommandState.Disabled;
            return;
        }
    }
}
